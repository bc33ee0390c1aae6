/*
 * Builds a calibration certificate from a station's data and sends it either to a PDF file or to
 * the printer. BuildTestData gathers the model's name, serial, catch size, bucket figures and
 * tolerances, the rate and serial of five nozzles, and a DataTable with one row per test history
 * entry. AutoPDF hands that data to Report.GeneratePDF. AutoPrintReport hands the same data to
 * Report.Print once for each page the PrintDocument asks for. AutoPDF is static, while
 * AutoPrintReport needs an instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;

namespace JaldaTix
{
    /// <summary>
    /// Makes the calibration certificate of a station's last run, as a PDF file or on the printer.
    /// </summary>
    public class CalibReports
    {
        /// <summary>
        /// Saves the certificate as "Model_Serial.pdf" in the Reports folder of the data folder.
        /// </summary>
        public static void AutoPDF(StationData Data)
        {
            // CreateDirectory does no harm when the folder already exists, and FullName gives its
            // absolute path. A null name or serial formats as an empty part, so a missing name
            // with serial 123 gives "_123.pdf".
            string folder = Directory.CreateDirectory(FormMain.AppDataLoc + "\\Reports").FullName;
            new Report().GeneratePDF(BuildTestData(Data), Path.Combine(folder, String.Format("{0}_{1}.pdf", Data.Model.Name, Data.Model.Serial)));
        }

        /// <summary>
        /// Prints the certificate on the default printer.
        /// </summary>
        public void AutoPrintReport(StationData Data)
        {
            // The data is built once, before printing, and the same object is used by every page
            // handler call.
            ReportTestData testData = BuildTestData(Data);
            using (PrintDocument document = new PrintDocument())
            {
                document.PrintPage += (sender, e) =>
                {
                    // Mono reuses one Graphics for every page, so each page restores its state.
                    GraphicsState state = e.Graphics.Save();
                    new Report().Print(e, testData);
                    e.Graphics.Restore(state);
                };
                // PrintDocument.Print raises the PrintPage events during this call, so the handler
                // finishes before the using block disposes the document.
                document.Print();
            }
        }

        private static ReportTestData BuildTestData(StationData Data)
        {
            ReportTestData testData = new ReportTestData();
            BucketClass bucket = Data.Model.Bucket;
            // A null name or serial becomes an empty string on the certificate.
            testData.Model = Data.Model.Name ?? string.Empty;
            testData.SerialNumber = Data.Model.Serial ?? string.Empty;
            testData.CatchSize = Data.Model.CatchSize.ToString();
            testData.BucketSize = bucket.ToString();
            // The theoretical capacity is shown with two decimals, so 8.2416 gives "8.24 mL". The
            // practical capacity uses its default ToString.
            testData.BucketCapacityTheoretical = String.Format("{0:F2} mL", bucket.TheoreticalCapacity);
            testData.BucketCapacityPractical = bucket.PracticalCapacity.ToString() + " mL";
            testData.TipsTheoretical = String.Format("{0:F1}", bucket.TheoreticalTips);
            testData.Tolerances = StationData.TolerancesToString(Data.Model);

            // Station nozzles are read as 1 to 5, while the array rows are 0 to 4. A nozzle with
            // no rate shows "-", and a rate of 25 shows "25 mm/hr".
            testData.Nozzles = new string[5, 2];
            for (int i = 1; i <= 5; i++)
            {
                testData.Nozzles[i - 1, 0] = Data.Nozzles[i].Rate.HasValue ? Data.Nozzles[i].Rate.ToString() + " mm/hr" : "-";
                testData.Nozzles[i - 1, 1] = Data.Nozzles[i].Serial;
            }

            DataTable table = new DataTable();
            table.Columns.Add("TotalRate", typeof(float));
            table.Columns.Add("NozzleIndices", typeof(string));
            // D2 pads the pass number to two digits, so i = 3 adds Count03L and Count03R. This
            // makes 20 count columns, from Count01L to Count10R.
            for (int i = 1; i <= 10; i++)
            {
                table.Columns.Add(String.Format("Count{0:D2}L", i), typeof(int));
                table.Columns.Add(String.Format("Count{0:D2}R", i), typeof(int));
            }
            table.Columns.Add("Mean", typeof(float));
            table.Columns.Add("Deviation", typeof(float));
            table.Columns.Add("DeviationPct", typeof(float));
            table.Columns.Add("PassText", typeof(string));
            table.Columns.Add("FailReason", typeof(string));
            table.Columns.Add("TestDate", typeof(string));

            // Each history entry gives one row. Data.Tests is indexed in step with History, and a
            // history entry beyond the end of Tests gets an empty nozzle list.
            for (int h = 0; h < Data.History.Count; h++)
            {
                StationData.TestHistory hist = Data.History[h];
                DataRow row = table.NewRow();
                row["TotalRate"] = hist.ExpectedRate;
                List<string> indices = new List<string>();
                if (h < Data.Tests.Count)
                    for (int n = 0; n < 5; n++)
                        if (Data.Tests[h].Nozzles[n]) indices.Add((n + 1).ToString());
                row["NozzleIndices"] = String.Join(", ", indices);
                for (int i = 1; i <= 10; i++)
                {
                    // Passes beyond hist.Iterations are filled with -1. With Iterations = 3, the
                    // columns Count04L to Count10R all hold -1. TipCounts column 0 fills the L
                    // column and column 1 fills the R column.
                    row[String.Format("Count{0:D2}L", i)] = i <= hist.Iterations ? hist.TipCounts[i - 1, 0] : -1;
                    row[String.Format("Count{0:D2}R", i)] = i <= hist.Iterations ? hist.TipCounts[i - 1, 1] : -1;
                }
                // The mean and the deviation are rounded to one decimal; the deviation percentage
                // is stored unrounded.
                row["Mean"] = (float)Math.Round(hist.TipAverage, 1);
                row["Deviation"] = (float)Math.Round(hist.TipDeviation, 1);
                row["DeviationPct"] = hist.TipDeviationPct;
                row["PassText"] = hist.TestPassed ? "Pass" : "Fail";
                // Fail conditions are joined with spaces, and an empty list gives an empty string.
                row["FailReason"] = String.Join(" ", hist.FailConditions);
                // The invariant culture makes the date text the same on every machine: day and
                // month without leading zeros, then a four-digit year.
                row["TestDate"] = hist.TimeStampEnd.ToString("d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                table.Rows.Add(row);
            }
            testData.TableData = table;
            return testData;
        }
    }
}

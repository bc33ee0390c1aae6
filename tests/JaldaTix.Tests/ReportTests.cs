/*
 * Report tests on a station after two tested rates, the second of which is marked failed. The
 * first test writes the certificate PDF and reads its text back through the pdftotext tool. The
 * second draws a printed page onto a white bitmap and counts its dark pixels. The third writes a
 * PDF from report data with an empty field and an extra separator. The report data comes from
 * CalibReports' private static BuildTestData, reached by reflection.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using JaldaTix;
using Xunit;

public class ReportTests
{
    // A station after a run of two tests, the second failed on its reed switches.
    private static StationData TestedStation()
    {
        StationData data = new StationData();
        data.Model = FormMain.TbrgModels.DefaultModel.ToSelectModel();
        data.Model.Serial = "SN" + DateTime.Now.Ticks;
        data.Nozzles[3].Serial = "N3-SERIAL";
        foreach (float rate in new[] { 100f, 125f })
        {
            StationData.Test test = new StationData.Test { Iterations = 2, Rate = rate };
            test.Nozzles[2] = true;
            data.Tests.Add(test);
            StationData.TestHistory history = new StationData.TestHistory
            {
                ExpectedRate = rate, Iterations = 2, TipCounts = new int[,] { { 104, 104 }, { 105, 103 } },
                TimeStampEnd = new DateTime(2026, 3, 7)
            };
            // The fail reason and failed flag are set after ProcessTest, so they are what the
            // report sees, whatever ProcessTest decided.
            history.ProcessTest(data.Model);
            data.History.Add(history);
        }
        data.History[1].FailConditions.Add("Reed sw. mismatch - 125 mm/hr test 2 (105/103).");
        data.History[1].TestPassed = false;
        return data;
    }

    private static ReportTestData BuildTestData(StationData data)
    {
        return (ReportTestData)typeof(CalibReports).GetMethod("BuildTestData", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { data });
    }

    private static string PdfText(string file)
    {
        // The "-" argument sends the text to standard output. It is read to the end before
        // waiting, so a full pipe cannot stall the tool.
        Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
        string text = pdftotext.StandardOutput.ReadToEnd();
        pdftotext.WaitForExit();
        return text;
    }

    [Fact]
    public void TheCertificatePdfHoldsTheUnitAndEveryTestWithItsFailReason()
    {
        StationData data = TestedStation();
        CalibReports.AutoPDF(data);

        // The PDF is named after the model's name and serial. The ticks in the serial give each
        // run its own file.
        string text = PdfText(Path.Combine(FormMain.AppDataLoc, "Reports", data.Model.Name + "_" + data.Model.Serial + ".pdf"));
        Assert.Contains(data.Model.Serial, text);
        Assert.Contains("TB200", text);
        Assert.Contains("N3-SERIAL", text);
        Assert.Contains("125 mm/hr", text);
        Assert.Contains("104.5", text);
        Assert.Contains("Fail :", text);
        Assert.Contains("Reed sw. mismatch - 125 mm/hr test 2 (105/103).", text);
        Assert.Contains(new DateTime(2026, 3, 7).ToShortDateString(), text);
    }

    [Fact]
    public void ThePrintedPageIsDrawnOnTheGraphicsItIsGiven()
    {
        using (Bitmap page = new Bitmap(827, 1169))
        using (Graphics graphics = Graphics.FromImage(page))
        {
            graphics.Clear(Color.White);
            PageSettings settings = new PageSettings();
            new Report().Print(new PrintPageEventArgs(graphics, settings.Bounds, new Rectangle(0, 0, 827, 1169), settings), BuildTestData(TestedStation()));
            int dark = 0;
            // Every second pixel in each direction is sampled, a quarter of the page. A page left
            // blank after the white clear gives 0, so more than 2000 dark samples shows that text
            // and lines were drawn.
            for (int y = 0; y < page.Height; y += 2)
                for (int x = 0; x < page.Width; x += 2)
                    if (page.GetPixel(x, y).GetBrightness() < 0.5f) dark++;
            Assert.True(dark > 2000, dark.ToString());
        }
    }

    [Fact]
    public void TheTableIsDrawnWithNoTheoreticalTipsAndAToleranceLeftOver()
    {
        ReportTestData data = BuildTestData(TestedStation());
        // An empty theoretical-tips field and a trailing "|" on the tolerance list must still
        // produce a table holding the results.
        data.TipsTheoretical = string.Empty;
        data.Tolerances += "|";
        string file = Path.GetTempFileName();
        new Report().GeneratePDF(data, file);
        string text = PdfText(file);
        Assert.Contains("104.5", text);
        Assert.Contains("Reed sw. mismatch - 125 mm/hr test 2 (105/103).", text);
    }
}

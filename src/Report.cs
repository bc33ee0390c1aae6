/*
 * Draws a one-page calibration certificate through PdfSharp's XGraphics, which can sit on a PDF
 * page, a print preview or a printer page. GeneratePDF, GeneratePrintPreview and Print each build
 * an XGraphics sized to their target and hand it to GenerateReport, which lays the page out
 * section by section. Each Draw method gets the free rectangle, draws into it and returns the
 * rectangle it took. AdjustWorkSpace then cuts that rectangle off the top or bottom of the free
 * space, so the header and subheading use space from the top, while document control, disclaimer
 * and sign-off use it from the bottom. The static details and the readings table fill the middle,
 * and any layout exception is logged through Logger instead of being thrown.
 */
using PDF = PdfSharp.Pdf;
using PDFD = PdfSharp.Drawing;

using SD = System.Drawing;
using printing = System.Drawing.Printing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Text;

namespace JaldaTix
{
    /// <summary>
    /// Has no instance fields, only two static lengths, so one instance can draw any number of
    /// pages in sequence.
    /// </summary>
    class Report
    {
        /// <summary>
        /// Five millimetres in points, about 14.17 pt (5 / 25.4 × 72); it sets the gap under the
        /// sign-off line.
        /// </summary>
        private static readonly double _0_5CM_AS_PT = PDFD.XUnit.FromMillimeter(5).Point;
        /// <summary>
        /// One centimetre in points, about 28.35 pt; it pads the text header and sets the smallest
        /// shift before the details block and before the table.
        /// </summary>
        private static readonly double _1CM_AS_PT = PDFD.XUnit.FromCentimeter(1).Point;

        #region External
        /// <summary>
        /// Builds a single A4 page, draws the report on it and saves it to the full path of
        /// FileName. If that save throws UnauthorizedAccessException, it logs both paths and tries
        /// a random name in a Temp folder on the system drive. Any other exception from Save
        /// reaches the caller.
        /// </summary>
        public void GeneratePDF(ReportTestData Data, String FileName)
        {
            // Create a new PDF document, page and graphics
            PDF.PdfDocument document = new PDF.PdfDocument();
            // The size is set before XGraphics is created from the page, because GenerateReport
            // takes its margins from G.PageSize.
            PdfSharp.Pdf.PdfPage page = document.AddPage();
            page.Size = PdfSharp.PageSize.A4;
            PDFD.XGraphics gfx = PDFD.XGraphics.FromPdfPage(page);

            // Generate into gfx
            GenerateReport(ref gfx, Data);

            // GetFullPath resolves a relative name against the current directory, and it runs
            // outside the try, so an invalid name throws straight to the caller.
            string SaveFileName = Path.GetFullPath(FileName);
            try
            {
                // save the file
                document.Save(SaveFileName);
            }
            catch (UnauthorizedAccessException ex)
            {
                StringBuilder FailFileName = new StringBuilder();
                // With the system folder on drive C, the root is "C:\", so the fallback becomes
                // C:\Temp\ followed by an 11-character name.
                FailFileName.Append(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)));
                FailFileName.Append("Temp\\");
                // GetRandomFileName returns an 8.3 name such as "abcdefgh.ijk"; taking out the dot
                // gives 11 letters and digits, and ".pdf" is added after them.
                FailFileName.Append(Path.GetRandomFileName().Replace(".", "")).Append(".pdf");
                StringBuilder LogMessage = new StringBuilder();
                LogMessage.Append("Failed to save report with chosen name. Attempt to save to ").AppendLine(FailFileName.ToString());
                LogMessage.Append("\nPath: ").AppendLine(SaveFileName);
                LogMessage.AppendLine(ex.ToString());
                Logger.Log(LogMessage.ToString());
                try
                {
                    // If the fallback save also fails, the failure is only logged, so GeneratePDF
                    // returns normally whether or not any file was written.
                    document.Save(FailFileName.ToString());
                }
                catch (Exception ex2)
                {
                    Logger.Log("Failed to write temp PDF.\n" + ex2.ToString());
                }
            }
        }

        /// <summary>
        /// Draws the report into a print preview page. PageBounds is in hundredths of an inch and
        /// is an integer rectangle, so Width * 72 / 100 uses integer division: an A4 width of 827
        /// gives 595 and a height of 1169 gives 841, the page size in points.
        /// </summary>
        public void GeneratePrintPreview(printing.PrintPageEventArgs e, ReportTestData Data)
        {
            PDFD.XSize size = new PDFD.XSize();
            //I don't know why, but it was set 10x actual size, so this fixes
            size.Width = e.PageBounds.Width * 72 / 100;
            // 1.3888888 is close to 100 / 72, the inverse of the conversion above, so drawing in
            // points through the scaled Graphics covers about the PageBounds area.
            size.Height = e.PageBounds.Height * 72 / 100;
            //More fiddling based on observation: 1.388 used to be 13.88, but fitting to page, and 13.88 is approximately the multiple of HardMargin needed to fit as well
            float scale = 1.3888888F;
            // A translation of zero leaves the origin where it was. The preview therefore draws
            // from the page corner, while Print moves the origin by the hard margins.
            e.Graphics.TranslateTransform(0, 0);
            e.Graphics.ScaleTransform(scale, scale);
            // GenerateReport takes its page size from the size passed here, so its 2 cm margins
            // are measured against the point dimensions worked out above.
            PDFD.XGraphics gfx = PDFD.XGraphics.FromGraphics(e.Graphics, size);
            GenerateReport(ref gfx, Data);
        }


        /// <summary>
        /// Works like GeneratePrintPreview, except that the origin is first moved back by the
        /// printer's hard margins, which are in hundredths of an inch.
        /// </summary>
        public void Print(printing.PrintPageEventArgs e, ReportTestData Data)
        {
            PDFD.XSize size = new PDFD.XSize();
            //I don't know why, but it was set 10x actual size, so this fixes
            size.Width = e.PageBounds.Width * 72 / 100;
            size.Height = e.PageBounds.Height * 72 / 100;
            //More fiddling based on observation: 1.388 used to be 13.88, but fitting to page, and 13.88 is approximately the multiple of HardMargin needed to fit as well
            float scale = 1.3888888F;
            //Fiddling to get printer area with no real meaning, but is the distance that stops cropping below A4
            e.Graphics.TranslateTransform(-e.PageSettings.HardMarginX, -e.PageSettings.HardMarginY);
            // TranslateTransform and ScaleTransform both prepend by default. The translation made
            // just above therefore applies after this scaling, so the hard-margin shift is not
            // multiplied by 1.3888888.
            e.Graphics.ScaleTransform(scale, scale);
            PDFD.XGraphics gfx = PDFD.XGraphics.FromGraphics(e.Graphics, size);
            GenerateReport(ref gfx, Data);
        }
        #endregion External

        #region PDF Components
        /// <summary>
        /// Lays out the page top-down from a 2 cm inset. First the header and subheading, then the
        /// details block, moved to the 3/16 mark. Next the bottom-anchored document control,
        /// disclaimer and sign-off. Last the table, which fills what is left.
        /// </summary>
        public void GenerateReport(ref PDFD.XGraphics G, ReportTestData Data)
        {
            // Copy of data for modification if requred / incomplete
            ReportTestData TestData = new ReportTestData();
            // A blank request gets a fresh ReportTestData with only BlankRequest set, and every
            // Draw method then shows underscores. Otherwise the data is cloned, so writes such as
            // DrawSignOff_GetDate's update of DateOfTest go to TestData and not to the Data
            // reference.
            if (Data.BlankRequest)
            {
                TestData.BlankRequest = true;
            }
            else
            {
                TestData = (ReportTestData)Data.Clone();
            }

            // A failure anywhere in the layout is logged and stops the sections after it, but
            // whatever is already drawn stays on the page.
            try
            {
                // Work Dimensions and area definition
                PDFD.XUnit Margin = new PDFD.XUnit(2, PDFD.XGraphicsUnit.Centimeter);
                // Two centimetres is about 56.69 pt. On an A4 page of 595.28 × 841.89 pt,
                // PageSpace starts at 56.69 on both axes and is about 481.9 wide and 728.5 tall.
                PDFD.XRect PageSpace = new PDFD.XRect()
                {
                    X = Margin.Point,
                    Width = G.PageSize.Width - (2 * Margin.Point),
                    Y = Margin.Point,
                    Height = G.PageSize.Height - (2 * Margin.Point)
                };
                // XRect is a struct, so WorkingSpace is an independent copy. PageSpace keeps the
                // full inset area for the 3/16 calculations below.
                PDFD.XRect WorkingSpace = PageSpace;
                // Build Test report from the top
                PDFD.XRect UsedSpace = DrawHeader(ref G, WorkingSpace);
                WorkingSpace = AdjustWorkSpace(WorkingSpace, UsedSpace);
                UsedSpace = DrawSubHeading(ref G, WorkingSpace);
                WorkingSpace = AdjustWorkSpace(WorkingSpace, UsedSpace);
                // Force static details onto consistent area
                double Offset = PageSpace.Top + (PageSpace.Height * 3.0 / 16.0) - WorkingSpace.Top;
                if (Offset < _1CM_AS_PT)
                {
                    // less than 1cm or up already past 3/16, so just shift down 1cm
                    WorkingSpace.Y += _1CM_AS_PT;
                    WorkingSpace.Height -= _1CM_AS_PT;
                }
                else
                {
                    WorkingSpace.Y += Offset;
                    WorkingSpace.Height -= Offset;
                }
                UsedSpace = DrawStaticDetails(ref G, WorkingSpace, TestData);
                WorkingSpace = AdjustWorkSpace(WorkingSpace, UsedSpace);
                // These three sections draw against the bottom of the area, and AdjustWorkSpace
                // cuts each from below. Because of this order, the document control sits at the
                // very bottom, the disclaimer above it and the sign-off above that.
                UsedSpace = DrawDocumentControl(ref G, WorkingSpace);
                WorkingSpace = AdjustWorkSpace(WorkingSpace, UsedSpace);
                UsedSpace = DrawDisclaimer(ref G, WorkingSpace);
                WorkingSpace = AdjustWorkSpace(WorkingSpace, UsedSpace);
                UsedSpace = DrawSignOff(ref G, WorkingSpace, TestData);
                WorkingSpace = AdjustWorkSpace(WorkingSpace, UsedSpace);
                // Force table onto consistent area
                Offset = PageSpace.Top + (PageSpace.Height * 3.0 / 16.0) - WorkingSpace.Top;
                if (Offset < _1CM_AS_PT)
                {
                    // less than 1cm or up already past 3/16, so just shift down 1cm
                    WorkingSpace.Y += _1CM_AS_PT;
                    WorkingSpace.Height -= _1CM_AS_PT;
                }
                else
                {
                    WorkingSpace.Y += Offset;
                    WorkingSpace.Height -= Offset;
                }
                // The table is the last section, so the space it returns is not used.
                DrawTable(ref G, WorkingSpace, TestData);
            }
            catch (Exception ex)
            {
                Logger.Log(string.Format("Failed to generate report.\n{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Finds which end of WorkSpace the used rectangle sits against by comparing its gaps to
        /// the top and bottom edges. It returns the part on the other side and keeps WorkSpace's X
        /// and width.
        /// </summary>
        private PDFD.XRect AdjustWorkSpace(PDFD.XRect WorkSpace, PDFD.XRect UsedSpace)
        {
            // determine what part of WorkSpace is free, ignoring X dimension
            PDFD.XRect Free = new PDFD.XRect();
            double usedTop, usedBottom;
            // Worked example: WorkSpace runs from 56.7 to 785.2. A header covering 56.7 to 100 has
            // usedTop 0 and usedBottom 685.2, so the free space becomes 100 to 785.2. A footer
            // covering 775 to 785.2 has usedTop 718.5 and usedBottom 0, so the free space becomes
            // 56.7 to 775.
            usedTop = System.Math.Abs(UsedSpace.Top - WorkSpace.Top);
            usedBottom = System.Math.Abs(WorkSpace.Bottom - UsedSpace.Bottom);
            Free.X = WorkSpace.X;
            Free.Width = WorkSpace.Width;
            // When both gaps are equal, as with a rectangle that fills the whole area, the else
            // branch keeps the space above.
            if (usedBottom > usedTop)
            {
                //expect header
                Free.Y = UsedSpace.Bottom;
                Free.Height = WorkSpace.Bottom - Free.Y;
            }
            else
            {
                //expect subheader
                Free.Y = WorkSpace.Top;
                Free.Height = UsedSpace.Top - Free.Y;
            }
            return Free;
        }

        /// <summary>
        /// A setting chooses between an image header and a text header. The image path adds 1 cm
        /// below the picture itself, while DrawHeaderText already includes its 1 cm in the
        /// rectangle it returns.
        /// </summary>
        private PDFD.XRect DrawHeader(ref PDFD.XGraphics g, PDFD.XRect area)
        {
            PDFD.XRect UsedSpace = new PDFD.XRect();

            if (Properties.Settings.Default.CalibReports_HeaderUseImage)
            {
                //use pictures
                UsedSpace = DrawHeaderImage(ref g, area);
                UsedSpace.Height += _1CM_AS_PT;

            }
            else
            {
                //use text
                string Text = Properties.Settings.Default.CalibReports_HeaderTextValue;
                SD.Font font = Properties.Settings.Default.CalibReports_HeaderTextFont;
                // The cast of the System.Drawing style relies on XFontStyle using the same flag
                // values as FontStyle (Bold 1, Italic 2, and so on).
                PDFD.XFont f = new PDFD.XFont(font.Name, font.Size, (PDFD.XFontStyle)font.Style);
                UsedSpace = DrawHeaderText(ref g, area, Text, f);
            }
            return UsedSpace;
        }

        // PDF - header
        private PDFD.XRect DrawHeaderImage(ref PDFD.XGraphics g, PDFD.XRect area)
        {
            // Scales the header image to the full area width and keeps its aspect ratio. A missing
            // file, or any exception while loading or drawing, is replaced by a short 12 pt
            // message drawn through DrawHeaderText, and an exception is also logged.
            PDFD.XRect UsedSpace = new PDFD.XRect();

            try
            {
                // The path is FormMain.ImageDirectory and the configured file name joined with a
                // backslash. The same string is built again for loading.
                if (File.Exists(FormMain.ImageDirectory + "\\" + Properties.Settings.Default.CalibReports_HeaderImage))
                {
                    //draw the image
                    PDFD.XImage img = PDFD.XImage.FromFile(FormMain.ImageDirectory + "\\" + Properties.Settings.Default.CalibReports_HeaderImage);
                    // Example: an image 1000 × 200 pt in a 481.9 pt wide area gives a scale of
                    // 0.4819 and a height of 96.4 pt.
                    float scale = ((float)area.Width) / (float)img.PointWidth;
                    UsedSpace.X = area.X;
                    UsedSpace.Y = area.Y;
                    UsedSpace.Width = area.Width;
                    UsedSpace.Height = img.PointHeight * scale;
                    g.DrawImage(img, UsedSpace);
                    img.Dispose();
                }
                else
                {
                    //draw file not found
                    string Text = "File Not Found.";
                    PDFD.XFont f = new PDFD.XFont("Courier", 12);
                    UsedSpace = DrawHeaderText(ref g, area, Text, f);
                }
            }
            catch (Exception ex)
            {
                //draw error message
                Logger.Log(string.Format("Failed to draw image header.\n{0}", ex.ToString()));
                string Text = "Failed to draw header.";
                PDFD.XFont f = new PDFD.XFont("Courier", 12);
                UsedSpace = DrawHeaderText(ref g, area, Text, f);
            }
            return UsedSpace;
        }

        // PDF - header
        private PDFD.XRect DrawHeaderText(ref PDFD.XGraphics g, PDFD.XRect area, string text, PDFD.XFont font)
        {
            // Font
            PDFD.XSolidBrush tbrush = new PDFD.XSolidBrush(SD.Color.Black);
            // Register used space;
            PDFD.XSize HeaderSize = g.MeasureString(text, font);
            // The rectangle spans the full width and is 1 cm taller than the text. Centred
            // alignment on both axes then puts about half a centimetre above and below, and a 20
            // pt line gives a 48.35 pt band.
            PDFD.XRect UsedSpace = new PDFD.XRect()
            {
                X = area.X,
                Y = area.Y,
                Width = area.Width,
                Height = HeaderSize.Height + _1CM_AS_PT
            };
            // Alignment
            PDFD.XStringFormat format = new PDFD.XStringFormat();
            format.Alignment = PDFD.XStringAlignment.Center;
            format.LineAlignment = PDFD.XLineAlignment.Center;
            g.DrawString(text, font, tbrush, UsedSpace, format);
            return UsedSpace;
        }

        // PDF - sub-header
        private PDFD.XRect DrawSubHeading(ref PDFD.XGraphics g, PDFD.XRect area)
        {
            // Draws a fixed bold 12 pt title centred across the area. The rectangle it returns is
            // exactly one text line tall, with no padding.
            PDFD.XRect UsedSpace = new PDFD.XRect();

            //font
            string stext = "TBRG Certificate of Calibration";
            PDFD.XSolidBrush sbrush = new PDFD.XSolidBrush(SD.Color.Black);
            PDFD.XFont sfont = new PDFD.XFont("Calibri", 12, PDFD.XFontStyle.Bold);
            PDFD.XSize ssize = g.MeasureString(stext, sfont);
            //area
            UsedSpace.X = area.X;
            UsedSpace.Y = area.Y;
            UsedSpace.Width = area.Width;
            UsedSpace.Height = ssize.Height;
            //format
            PDFD.XStringFormat sformat = new PDFD.XStringFormat();
            sformat.Alignment = PDFD.XStringAlignment.Center;
            // Near line alignment puts the text at the top of a rectangle that is only as tall as
            // the text, so nothing is added below it.
            sformat.LineAlignment = PDFD.XLineAlignment.Near;
            g.DrawString(stext, sfont, sbrush, UsedSpace, sformat);

            return UsedSpace;
        }

        /// <summary>
        /// Draws two columns of label–value rows. The left half holds the gauge fields and the
        /// nozzle list, and the right half holds the capacities and tolerances. The height it
        /// returns runs from area.Y to the lower of the last nozzle row and the last tolerance row.
        /// If no tolerance row is drawn, TBottomRight keeps its zero default and the nozzle block
        /// alone sets the height.
        /// </summary>
        private PDFD.XRect DrawStaticDetails(ref PDFD.XGraphics g, PDFD.XRect area, ReportTestData Data)
        {
            // Variables for entire function
            PDFD.XRect UsedSpace = new PDFD.XRect();
            // Placeholders
            PDFD.XFont placefont = new PDFD.XFont("Calibri", 11, PDFD.XFontStyle.Bold);
            // The measured text does not matter; only the height of one bold 11 pt line is used as
            // the row step. line2 is one and a half steps and separates groups.
            double line1 = g.MeasureString("DummyString", placefont).Height;
            double line2 = (3 / 2.0) * g.MeasureString("DummyString", placefont).Height;
            // Coordinates
            PDFD.XPoint origin = new PDFD.XPoint(area.X, area.Y);
            // Labels start at 0 and 1/2 of the width and values at 1/4 and 3/4. A 481.9 pt area
            // puts them 120.5, 240.9 and 361.4 pt in from area.X.
            PDFD.XPoint PairT = new PDFD.XPoint(area.X + (area.Width / 4.0), area.Y);
            PDFD.XPoint LHB = new PDFD.XPoint(area.X + (area.Width / 2.0), area.Y);
            PDFD.XPoint RHTB = new PDFD.XPoint(area.X + (3 * area.Width / 4.0), area.Y);
            // Line spaces
            PDFD.XRect NozBlock = new PDFD.XRect();
            PDFD.XRect TBottomRight = new PDFD.XRect();
            #region TLeft
            // Serial Number
            if (Data.BlankRequest || Data.SerialNumber == string.Empty)
            {
                // A null field does not match string.Empty here and is passed through, but
                // DrawStatic_VarValPair then draws underscores for it.
                DrawStatic_VarValPair(ref g, "Serial Number", "________________", origin, PairT);
            }
            else {
                DrawStatic_VarValPair(ref g, "Serial Number", Data.SerialNumber, origin, PairT);
            }
            origin.Y += line1;
            PairT.Y += line1;
            // Model
            if (Data.BlankRequest || Data.Model == string.Empty)
            {
                DrawStatic_VarValPair(ref g, "Model", "________________", origin, PairT);
            }
            else {
                DrawStatic_VarValPair(ref g, "Model", Data.Model, origin, PairT);
            }
            origin.Y += line1;
            PairT.Y += line1;
            // Catch Size
            if (Data.BlankRequest || Data.CatchSize == string.Empty)
            {
                DrawStatic_VarValPair(ref g, "Catch Size", "________________", origin, PairT);
            }
            else
            {
                DrawStatic_VarValPair(ref g, "Catch Size", Data.CatchSize, origin, PairT);
            }
            origin.Y += line1;
            PairT.Y += line1;
            // Bucket Size
            if (Data.BlankRequest || Data.BucketSize == string.Empty)
            {
                DrawStatic_VarValPair(ref g, "Bucket Size", "________________", origin, PairT);
            }
            else
            {
                DrawStatic_VarValPair(ref g, "Bucket Size", Data.BucketSize, origin, PairT);
            }
            // The larger step opens a gap between the Bucket Size row and the Nozzles heading.
            origin.Y += line2;
            PairT.Y += line2;
            // Nozzles
            DrawStatic_Label(ref g, "Nozzles", origin);
            DrawStatic_Label(ref g, "Serial", PairT);
            // The Y step comes before each draw, so the first nozzle row sits one line below the
            // "Nozzles" and "Serial" headings.
            if (Data.BlankRequest || Data.Nozzles.Length < 1)
            {
                // Default as 5 lines of underscores
                for (int i = 1; i < 6; i++)
                {
                    origin.Y += line1;
                    PairT.Y += line1;
                    NozBlock = DrawStatic_Nozzles(ref g, string.Format("{0:D1}", i), "____________", "____________", origin, PairT);
                }
            }
            else
            {
                // Draw using Array
                for (int i = 0; i < (Data.Nozzles.Length / 2); i++)
                {
                    // For a Nozzles array of n × 2, Length is 2n, so Length / 2 gives n rows.
                    // Column 0 is drawn after the index number and column 1 under "Serial".
                    origin.Y += line1;
                    PairT.Y += line1;
                    // The D1 format pads to at least one digit, so the numbers print as 1, 2, … 10
                    // without leading zeros.
                    NozBlock = DrawStatic_Nozzles(ref g, string.Format("{0:D1}", (i + 1)), Data.Nozzles[i, 0], Data.Nozzles[i, 1], origin, PairT);
                }
            }
            #endregion TLeft
            #region TRight
            // Bucket Capacity
            DrawStatic_Label(ref g, "Bucket Capacity", LHB);
            LHB.Y += line1;
            RHTB.Y += line1;
            // The right column starts one step below its "Bucket Capacity" label, matching how the
            // left column steps before each row.
            if (Data.BlankRequest || Data.BucketCapacityTheoretical == string.Empty)
            {
                DrawStatic_VarValPair(ref g, "Theoretical", "________________", LHB, RHTB);
            }
            else
            {
                DrawStatic_VarValPair(ref g, "Theoretical", Data.BucketCapacityTheoretical, LHB, RHTB);
            }
            LHB.Y += line1;
            RHTB.Y += line1;
            if (Data.BlankRequest || Data.BucketCapacityPractical == string.Empty)
            {
                DrawStatic_VarValPair(ref g, "Practical", "________________", LHB, RHTB);
            }
            else
            {
                DrawStatic_VarValPair(ref g, "Practical", Data.BucketCapacityPractical, LHB, RHTB);
            }
            // The larger step separates the capacity group from the tips group.
            LHB.Y += line2;
            RHTB.Y += line2;
            // Tips per 653mL
            DrawStatic_Label(ref g, "Tips per 653mL of water", LHB);
            LHB.Y += line1;
            RHTB.Y += line1;
            if (Data.BlankRequest || Data.TipsTheoretical == string.Empty)
            {
                DrawStatic_VarValPair(ref g, "Theoretical", "________________", LHB, RHTB);
            }
            else
            {
                DrawStatic_VarValPair(ref g, "Theoretical", Data.TipsTheoretical, LHB, RHTB);
            }
            #region Parse Data
            // A blank request, or empty tolerances, gives three placeholder rows.
            if (Data.BlankRequest || Data.Tolerances == string.Empty)
            {
                for (int i = 0; i < 3; i++)
                {
                    LHB.Y += line1;
                    RHTB.Y += line1;
                    TBottomRight = DrawStatic_VarValPair(ref g, "________-________", "________(_______)", LHB, RHTB);
                }
            }
            else
            {
                // IndexOf and LastIndexOf differ only when the text holds at least two '|'
                // characters. With none or one, both return the same index and no tolerance row is
                // drawn.
                if (Data.Tolerances.IndexOf("|") != Data.Tolerances.LastIndexOf("|"))
                {
                    string[] tols = Data.Tolerances.Split('|');
                    // The tolerances are read in groups of three, drawn as label, then "third
                    // (second)". For example, "a|b|c" shows a with "c (b)". Parts left over after
                    // the last whole group are not drawn.
                    for (int i = 0; i + 2 < tols.Length; i = i + 3)
                    {
                        LHB.Y += line1;
                        RHTB.Y += line1;
                        string val = tols[i + 2] + " (" + tols[i + 1] + ")";
                        TBottomRight = DrawStatic_VarValPair(ref g, tols[i], val, LHB, RHTB);
                    }
                }
            }
            #endregion Parse Data
            #endregion TRight

            //Work out bottom right
            UsedSpace.X = area.X;
            UsedSpace.Y = area.Y;
            UsedSpace.Width = area.Width;
            // Bottom is Y + Height of the rectangle from the last draw on each side. Only the
            // final nozzle row and the final tolerance row count.
            double TLeftBottom = (NozBlock.Y + NozBlock.Height);
            double TRightBottom = (TBottomRight.Y + TBottomRight.Height);
            // Example: the last nozzle row ending at 330 and the last tolerance row ending at 300,
            // with area.Y at 193.3, give a height of 136.7.
            UsedSpace.Height = Math.Max(TLeftBottom, TRightBottom) - UsedSpace.Y;

            return UsedSpace;
        }

        /// <summary>
        /// Draws bold 11 pt text at a point and returns its measured box, starting at that point.
        /// </summary>
        private PDFD.XRect DrawStatic_Label(ref PDFD.XGraphics g, string text, PDFD.XPoint XY)
        {
            // Variables for entire function
            PDFD.XRect UsedSpace = new PDFD.XRect();
            // Local Variables
            PDFD.XFont boldFont = new PDFD.XFont("Calibri", 11, PDFD.XFontStyle.Bold);
            // The System.Drawing brush is assigned to XBrush through PdfSharp's implicit
            // conversion from GDI+ brushes.
            PDFD.XBrush black = new SD.SolidBrush(SD.Color.Black);
            PDFD.XSize size = new PDFD.XSize();

            // Actual Writing needed
            size = g.MeasureString(text, boldFont);
            UsedSpace.X = XY.X;
            UsedSpace.Y = XY.Y;
            UsedSpace.Width = size.Width;
            UsedSpace.Height = size.Height;
            // With PdfSharp's default format the point is the text baseline, so the glyphs sit
            // mostly above XY.Y while the returned box extends below it.
            g.DrawString(text, boldFont, black, XY);

            return UsedSpace;
        }

        /// <summary>
        /// Draws one nozzle row: the bold index at rateXY, then the rate 5 pt to the right of the
        /// index, and the serial at serialXY. The box it returns reaches from the row start to the
        /// end of the serial text and is as tall as the serial text.
        /// </summary>
        private PDFD.XRect DrawStatic_Nozzles(ref PDFD.XGraphics g, string index, string rate, string serial, PDFD.XPoint rateXY, PDFD.XPoint serialXY)
        {
            // Variables for entire function
            PDFD.XRect UsedSpace = new PDFD.XRect();
            // Local Variables
            PDFD.XFont boldFont = new PDFD.XFont("Calibri", 11, PDFD.XFontStyle.Bold);
            PDFD.XFont normalFont = new PDFD.XFont("Calibri", 11);
            PDFD.XBrush black = new SD.SolidBrush(SD.Color.Black);
            PDFD.XSize indexSize = new PDFD.XSize();
            PDFD.XSize serialSize = new PDFD.XSize();

            //"1: 1234"
            indexSize = g.MeasureString(index, boldFont);
            serialSize = g.MeasureString(serial, normalFont);

            UsedSpace.X = rateXY.X;
            UsedSpace.Y = rateXY.Y;
            // Example: the row starts at 56.7, the serial column at 177.2 and the serial text is
            // 40 wide, so the width is 160.5.
            UsedSpace.Width = (serialXY.X - rateXY.X) + serialSize.Width;
            UsedSpace.Height = serialSize.Height;

            g.DrawString(index, boldFont, black, rateXY);
            // rateXY is a struct passed by value, so this shift does not move the caller's origin.
            rateXY.X += indexSize.Width + 5;
            g.DrawString(rate, normalFont, black, rateXY);
            g.DrawString(serial, normalFont, black, serialXY);

            return UsedSpace;
        }

        /// <summary>
        /// Draws a bold label at varXY and a regular value at valXY, with underscores in place of a
        /// null or empty value. The box it returns reaches from the label start to the end of the
        /// value and is as tall as the label.
        /// </summary>
        private PDFD.XRect DrawStatic_VarValPair(ref PDFD.XGraphics g, string var, string val, PDFD.XPoint varXY, PDFD.XPoint valXY)
        {
            // Variables for entire function
            PDFD.XRect UsedSpace = new PDFD.XRect();
            // Local Variables
            if (val == null || val == string.Empty) val = "_______________";
            PDFD.XFont varFont = new PDFD.XFont("Calibri", 11, PDFD.XFontStyle.Bold);
            PDFD.XFont valFont = new PDFD.XFont("Calibri", 11);
            PDFD.XBrush black = new SD.SolidBrush(SD.Color.Black);

            double runningHeight = g.MeasureString(var, varFont).Height;
            // Example: the label at 56.7 and the value at 177.2, with the value 60 wide, give a
            // width of 180.5.
            double runningWidth = (valXY.X + g.MeasureString(val, valFont).Width) - varXY.X;

            UsedSpace.X = varXY.X;
            UsedSpace.Y = varXY.Y;
            UsedSpace.Width = runningWidth;
            UsedSpace.Height = runningHeight;

            // Both strings use the point as their baseline, so rows stepped by one line height do
            // not overlap.
            g.DrawString(var, varFont, black, varXY);
            g.DrawString(val, valFont, black, valXY);
            
            return UsedSpace;
        }

        /// <summary>
        /// Builds the readings table in four steps that share the same row and column indices: cell
        /// rectangles, cell text, grid lines, then the text placed in those cells. It returns the
        /// outer border rectangle.
        /// </summary>
        private PDFD.XRect DrawTable(ref PDFD.XGraphics g, PDFD.XRect area, ReportTestData data)
        {
            // Inner text info at 0,2 to 9,13 total

            System.Drawing.Font nmFont = new System.Drawing.Font("Calibri", 11, System.Drawing.FontStyle.Bold);
            string overview = string.Empty;

            // The table has two header rows, one row per data row and one summary row. A blank
            // request uses 8 rows, which is 2 + 5 + 1 and matches the five placeholder rows that
            // DrawTable_DefineText writes when TableData is null.
            var Rows = data.BlankRequest ? 8 : 3 + data.TableData.Rows.Count;
            // Column roles: 0 is the rate, 1 the nozzles, 2 to 11 the ten readings, 12 the mean,
            // 13 the deviation in percent and 14 the deviation in tips, which shares column 13's
            // cell. Column 15 is a zero-width marker at the right edge.
            var Columns = 16;

            // Define sizing and positioning
            var table = DrawTable_DefineSize(g, area, Rows, Columns, data);
            // Define content
            var text = DrawTable_DefineText(area, Rows, Columns, data);
            // Draw Borders
            var UsedSpace = DrawTable_Borders(ref g, area, Rows, Columns, table);
            // Draw Content
            DrawTable_Text(ref g, area, Rows, Columns, table, text);

            return UsedSpace;
        }

        /// <summary>
        /// Computes one rectangle per cell. Columns 0 and 1 share the left band, columns 13 and 14
        /// share the rightmost cell, and column 15 has zero width at the right edge. Before
        /// returning, column 2 of row 0 and of the last row is widened up to column 12, so "Table
        /// Readings" and the fail reason are centred across all ten reading columns.
        /// </summary>
        private PDFD.XRect[,] DrawTable_DefineSize(PDFD.XGraphics g, PDFD.XRect area, int rows, int cols, ReportTestData data)
        {
            PDFD.XFont textfont = new PDFD.XFont("Calibri", 11, PDFD.XFontStyle.Bold);
            // One bold 11 pt "Rainfall Rate" measurement sets both the width of the label column
            // and every row height in the table.
            PDFD.XSize size1 = g.MeasureString("Rainfall Rate", textfont);
            // Col widths - Quick calculations if necessary
            int[] widths = new int[] { 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 3, 4, 0 };
            int sum = 0;
            PDFD.XRect[,] table = new PDFD.XRect[rows, cols];
            // Actual Widths
            for (int r = 0; r < rows; r++)
            {
                // Columns 0 and 1 get the same X and width. They differ only in the vertical shift
                // that column 1 gets further down.
                for (int c = 0; c < 2; c++)
                {
                    table[r, c].X = area.X;
                    table[r, c].Width = (size1.Width * 11 / 10);
                }
            }
            for (int i = 0; i < widths.Length; i++)
            {
                sum += widths[i];
            }
            for (int r = 0; r < rows; r++)
            {
                for (int c = 2; c < cols; c++)
                {
                    table[r, c].X = area.X;
                    if (c < 14)
                    {
                        // The widths in widths[0..11] add up to 27, so columns 2 to 13 fill
                        // exactly the width left after column 0. Example: with a 481.9 pt area and
                        // a 66 pt column 0, each unit is 415.9 / 27 = 15.4 pt. That makes each
                        // reading 30.8 pt, the mean 46.2 pt and the deviation 61.6 pt.
                        table[r, c].Width = ((area.Width - table[r, 0].Width) * widths[c - 2] / (sum));
                        table[r, c].X = table[r, c - 1].X + table[r, c - 1].Width;
                    }
                    else
                    {
                        // From column 14 on, the width index is offset by one and X is taken from
                        // two columns back. Column 14 therefore copies column 13's X and its
                        // 4-unit width, and column 15 starts at column 13's right edge with
                        // widths[12] = 0.
                        table[r, c].Width = ((area.Width - table[r, 0].Width) * widths[c - 3] / (sum));
                        table[r, c].X = table[r, c - 2].X + table[r, c - 2].Width;
                    }
                }
            }

            // Header heights
            for (int r = 0; r < 2; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    table[r, c].Y = area.Y;
                    // Both header rows cover the same three-line band from area.Y. The line
                    // dividing them is drawn halfway down by DrawTable_Borders, not set by these
                    // heights.
                    table[r, c].Height = (size1.Height * 3);
                }
            }
            // Body - standard or hardcoded - set b4 and after corners
            for (int r = 2; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    // Body rows start every two lines below the header but are two and a half
                    // lines tall, so each row overlaps the next by half a line. Example with a 14
                    // pt line: row 2 runs from 42 to 77 and row 3 starts at 70.
                    table[r, c].Y = area.Y + ((size1.Height * 3) + ((size1.Height * 2) * (r - 2)));
                    table[r, c].Height = ((size1.Height * 5) / 2);
                }
            }

            // Tap off row 1
            table[0, 2].Width = table[0, 12].X - table[0, 2].X;

            // Tap off after
            for (int r = 2; r < (rows - 1); r++)
            {
                // This moves the nozzle text and the tips text three-quarters of a line lower
                // inside their shared cells, so they sit under the rate and the percentage. The
                // summary row is skipped.
                table[r, 1].Y += ((size1.Height * 3) / 4);
                table[r, 14].Y += ((size1.Height * 3) / 4);
            }

            // Tap off end row 1
            table[(rows - 1), 2].Width = table[(rows - 1), 12].X - table[(rows - 1), 2].X;

            // The same rectangles feed the border and text methods, so changing a width or X here
            // moves both the lines and the labels.
            return table;
        }

        /// <summary>
        /// Fills a rows × cols grid of strings. Rows before the summary row take values from the
        /// matching TableData row, or placeholders when there is none. The summary row gets the
        /// fail label, the fail reason, "Spread" and the spread percentage, while cells never set
        /// stay null and are skipped when drawing.
        /// </summary>
        private string[,] DrawTable_DefineText(PDFD.XRect area, int rows, int cols, ReportTestData data)
        {
            string[,] text = new string[rows, cols];
            string fail = string.Empty;
            string reason = string.Empty;

            // Default
            text[0, 0] = "Rainfall\nRate";
            // Every string in the header rows needs a '\n', because DrawTable_Text reads the
            // second part of the split without checking. A single space as the first part keeps
            // the top line blank, so a one-line label sits on the lower line.
            text[0, 2] = "Table Readings (Tips)\n ";
            text[0, 12] = " \nMean";
            text[0, 13] = " \nDeviation";
            text[1, 2] = " \n1";
            text[1, 3] = " \n2";
            text[1, 4] = " \n3";
            text[1, 5] = " \n4";
            text[1, 6] = " \n5";
            text[1, 7] = " \n6";
            text[1, 8] = " \n7";
            text[1, 9] = " \n8";
            text[1, 10] = " \n9";
            text[1, 11] = " \n10";

            // Get two values for determining spread max and min
            float devMin = 0.0f, devMax = 0.0f;
            // gotSpread becomes true once any data row is read. Without one, the summary row has
            // no spread percentage.
            bool gotSpread = false;

            // Mean and Deviation
            for (int r = 2; r < rows; r++)
            {
                // Exact iteration value to correspond data row collection and table content
                var dataHeight = data.TableData == null ? 5 : data.TableData.Rows.Count;
                // When TableData is null, five placeholder rows are filled. Rows at or beyond the
                // data height become the summary row.
                if ((r - 2) < dataHeight)
                {
                    // The (r - 2) index lines table row 2 up with data row 0.
                    var dataRow = data.TableData == null ? null : data.TableData.Rows[(r - 2)];
                    // rainfall rate
                    if (dataRow != null && dataRow["TotalRate"].ToString() != string.Empty)
                    {
                        // F0 rounds the rate to a whole number, so 12.6 is shown as "13 mm/hr".
                        text[r, 0] = string.Format("{0:F0} mm/hr", Convert.ToSingle(dataRow["TotalRate"]));
                    }
                    else
                    {
                        text[r, 0] = "_________";
                    }
                    // nozzles m and n
                    if (dataRow != null && dataRow["NozzleIndices"].ToString() != string.Empty)
                    {
                        text[r, 1] = "Nozzles: " + dataRow["NozzleIndices"].ToString();
                    }
                    else
                    {
                        text[r, 1] = "Nozzles: ________";
                    }
                    // all count L and R                    
                    if (dataRow != null)
                    {
                        // Tests 1 to 10 go into columns 2 to 11.
                        for (int c = 1; c <= 10; c++)
                        {
                            text[r, c + 1] = GetTestValue(dataRow, c);
                        }
                    }

                    // Fail Message & Reason
                    if (dataRow != null && ((string)dataRow["PassText"]) != "Pass")
                    {
                        // fail and reason are only ever overwritten, so the summary shows the
                        // reason from the last failing row. The casts need PassText and FailReason
                        // to hold strings.
                        fail = "Fail :";
                        reason = (string)dataRow["FailReason"];
                    }

                    // mean
                    if (dataRow != null)
                    {
                        // The mean is written with the column value's own ToString, not a fixed
                        // format.
                        text[r, 12] = dataRow["Mean"].ToString();
                    }

                    // deviation
                    if (dataRow != null)
                    {
                        // Casting a boxed column value to float only succeeds if Mean,
                        // DeviationPct and the like really hold float values; any other stored
                        // type throws InvalidCastException.
                        gotSpread = true;
                        // An empty TipsTheoretical, as the static details allow, is taken as 0.
                        var meanTheoretical = data.TipsTheoretical == string.Empty ? 0f : Convert.ToSingle(data.TipsTheoretical);
                        // The sign comes from comparing the row's mean with the theoretical tip
                        // count, and DeviationPct is shown without a sign as a fraction times 100.
                        // For example, 0.034 becomes "+3.4 %" or "-3.4 %".
                        if (((float)dataRow["Mean"]) >= meanTheoretical)
                        {
                            // devMax keeps the largest fraction among rows at or above the
                            // theoretical count, and devMin keeps the largest among rows below it.
                            // Both start at 0.
                            text[r, 13] = string.Format("+{0:F1} %", ((float)dataRow["DeviationPct"] * 100));
                            if (devMax < ((float)dataRow["DeviationPct"]))
                            {
                                devMax = (float)dataRow["DeviationPct"];
                            }
                            // Column 14 shares column 13's cell and holds the same sign with the
                            // deviation in tips.
                            text[r, 14] = "+" + dataRow["Deviation"].ToString() + " tips";
                        }
                        else
                        {
                            text[r, 13] = string.Format("-{0:F1} %", ((float)dataRow["DeviationPct"] * 100));
                            if (devMin < ((float)dataRow["DeviationPct"]))
                            {
                                devMin = (float)dataRow["DeviationPct"];
                            }
                            text[r, 14] = "-" + dataRow["Deviation"].ToString() + " tips";
                        }
                    }

                }
                else
                {
                    // Pass and fail
                    text[r, 0] = fail;
                    // In a blank or all-pass table, fail and reason are still empty, so these
                    // cells are not drawn.
                    text[r, 2] = reason;
                    // Spread
                    text[r, 12] = "Spread";
                    if (gotSpread)
                    {
                        // The spread adds the worst deviation above and the worst below. For
                        // example, +0.02 and -0.03 give "5.0 %". If every row is above, devMin
                        // stays 0 and only devMax counts.
                        text[r, 13] = string.Format("{0:F1} %", (devMin + devMax) * 100);
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Returns the larger of the left and right counts for one test, or an empty string when
        /// both are -1 or lower.
        /// </summary>
        private string GetTestValue(DataRow TableData, int TestNumber)
        {
            // The column names use two digits, so test 3 reads "Count03L" and "Count03R".
            Int32 L = Convert.ToInt32(TableData[string.Format("Count{0:D2}L", TestNumber)]);
            Int32 R = Convert.ToInt32(TableData[string.Format("Count{0:D2}R", TestNumber)]);
            // Examples: L = 12 and R = -1 give "12"; L = R = 5 gives "5" from the else branch; L =
            // R = -1 gives an empty string.
            if (L > -1 || R > -1) //if NOT invalid row
            {
                if (L > R)
                    return L.ToString();
                else
                    return R.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Draws a 0.5 pt grid from the cell rectangles: the outer frame, the line under the
        /// header, the reading dividers, and the mean, deviation and right-edge verticals. It
        /// returns the frame rectangle.
        /// </summary>
        private PDFD.XRect DrawTable_Borders(ref PDFD.XGraphics g, PDFD.XRect area, int rows, int cols, PDFD.XRect[,] table)
        {
            // Variables for entire function
            PDFD.XRect Occupied = new PDFD.XRect();
            // Local variables
            PDFD.XPen line = new PDFD.XPen(SD.Color.Black, 0.5);
            PDFD.XPoint st, en;

            // Outer Borders
            Occupied.X = area.X;
            Occupied.Y = area.Y;
            // Column 15 has zero width, so its X plus its width is the table's right edge.
            Occupied.Width = ((table[0, cols - 1].X + table[0, cols - 1].Width) - Occupied.X);
            // The frame stops at the bottom of the second-last row. The summary row lies below it,
            // closed only by the verticals and the bottom line drawn later.
            Occupied.Height = ((table[rows - 2, 0].Y + table[rows - 2, 0].Height) - Occupied.Y);
            g.DrawRectangle(line, Occupied);

            // Inner Lines
            st = new PDFD.XPoint(table[1, 0].X, (table[1, 0].Y + table[1, 0].Height));
            // Both header rows share one band, so the bottom of row 1 is three lines below area.Y.
            en = new PDFD.XPoint((table[1, cols - 1].X + table[1, cols - 1].Width), (table[1, cols - 1].Y + table[1, 0].Height));
            g.DrawLine(line, st, en);

            // This is the left edge of the readings block, from the top of the header down to the
            // frame bottom.
            st = new PDFD.XPoint(table[1, 2].X, table[1, 2].Y);
            en = new PDFD.XPoint(table[(rows - 2), 2].X, (table[(rows - 2), 2].Y + table[(rows - 2), 2].Height));
            g.DrawLine(line, st, en);

            // Essentially 1cm size fraction
            st.Y = table[1, 2].Y + (table[1, 2].Height / 2);
            // The dividers between readings start halfway down the header, leaving the top half
            // free for the spanning "Table Readings" title. Their lower end keeps the frame-bottom
            // Y from the previous line.
            for (int i = 3; i < 12; i++)
            {
                st.X = table[1, i].X;
                en.X = table[(rows - 2), i].X;
                g.DrawLine(line, st, en);
            }

            // "Mean"
            st.Y = table[1, 1].Y;
            // Column 1's Y is not shifted in the last row, so its bottom is the bottom of the
            // summary row. These verticals reach past the frame into the summary.
            st.X = table[1, 12].X;
            en.Y = table[(rows - 1), 1].Y + table[(rows - 1), 1].Height;
            en.X = table[(rows - 1), 12].X;
            g.DrawLine(line, st, en);
            // "Tolerance"
            st.X = table[1, 13].X;
            // Column 13's left edge separates the mean from the deviation cell.
            en.X = table[(rows - 1), 13].X;
            g.DrawLine(line, st, en);
            // "Status"
            st.X = table[1, 15].X;
            // Column 15's X is the right edge of the table, so this line extends the right border
            // down through the summary row.
            en.X = table[(rows - 1), 15].X;
            g.DrawLine(line, st, en);
            // Split the Mean and Tolerance in the bottom row
            st.Y = en.Y;
            // This bottom line runs only from the mean column to the right edge, closing the
            // "Spread" and percentage cells of the summary row.
            st.X = table[1, 12].X;
            en.X = table[(rows - 1), 15].X;
            g.DrawLine(line, st, en);

            return Occupied;
        }

        /// <summary>
        /// Places the cell strings centred in their rectangles. The header rows are split into two
        /// lines around the band's middle, the body rows use regular text with the nozzle and tips
        /// cells in 8 pt italic, and the summary row draws four named cells one by one.
        /// </summary>
        private void DrawTable_Text(ref PDFD.XGraphics g, PDFD.XRect area, int rows, int cols, PDFD.XRect[,] table, string[,] text)
        {

            // Configuration
            PDFD.XStringFormat textForm = new PDFD.XStringFormat() { Alignment = PDFD.XStringAlignment.Center, LineAlignment = PDFD.XLineAlignment.Center };
            // The name normalFont is used for the bold face; normalFont2 is the regular one.
            PDFD.XFont normalFont = new PDFD.XFont("Calibri", 11, PDFD.XFontStyle.Bold);
            PDFD.XFont normalFont2 = new PDFD.XFont("Calibri", 11);
            PDFD.XFont tinyItalicFont = new PDFD.XFont("Calibri", 8, PDFD.XFontStyle.Italic);
            PDFD.XBrush textBlack = new SD.SolidBrush(SD.Color.Black);

            // Top two rows always
            PDFD.XSize textSize = g.MeasureString("Dummy", normalFont);

            // Both header rows share one band, so row 0's middle serves as the split line for
            // every header cell.
            double Y1 = (table[0, 0].Top + table[0, 0].Bottom) / 2;
            for (int r = 0; r < 2; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    // Only if text
                    if (text[r, c] != null && text[r, c] != string.Empty)
                    {
                        // Every header string is expected to contain a '\n', because parse[1] is
                        // read without checking the length.
                        string[] parse = text[r, c].Split('\n');
                        PDFD.XRect l1 = new PDFD.XRect();

                        l1.Width = table[r, c].Width;
                        l1.Height = textSize.Height;
                        l1.X = table[r, c].X;
                        // The first line fills the line-high box that ends at the band's middle,
                        // and the second line fills the box that starts there.
                        l1.Y = Y1 - textSize.Height;
                        // skip because it is just to give top spacing
                        if (parse[0] != null && parse[0] != string.Empty)
                        {
                            //Line 1
                            g.DrawString(parse[0], normalFont, textBlack, l1, textForm);
                        }
                        l1.Y += textSize.Height;
                        if (parse[1] != null && parse[1] != string.Empty)
                        {
                            //Line 2
                            g.DrawString(parse[1], normalFont, textBlack, l1, textForm);
                        }
                    }
                }
            }

            // From row three, only detail; columns 1 and 14 in tiny italic
            for (int r = 2; r < rows - 1; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    if (text[r, c] != null && text[r, c] != string.Empty)
                    {
                        // Columns 1 and 14 are the shifted secondary texts, the nozzles and the
                        // deviation in tips, so they use the small italic font.
                        if (c == 1 || c == 14)
                        {
                            g.DrawString(text[r, c], tinyItalicFont, textBlack, table[r, c], textForm);
                        }
                        else
                        {
                            g.DrawString(text[r, c], normalFont2, textBlack, table[r, c], textForm);
                        }
                    }
                }
            }

            // Finish off individually to add some detail - Added:
            // Pass | Fail
            if (text[rows - 1, 0] != null && text[rows - 1, 0] != string.Empty)
            {
                // The summary row is drawn on its own so each of its cells can have its own font.
                // "Spread" in column 12 is drawn without a null check, because DrawTable_Text
                // always sets it for the last row.
                g.DrawString(text[rows - 1, 0], normalFont, textBlack, table[rows - 1, 0], textForm);
            }

            // Reason
            if (text[rows - 1, 2] != null && text[rows - 1, 2] != string.Empty)
            {
                // The reason is drawn in the column 2 rectangle, which DrawTable_DefineSize
                // widened across the ten reading columns.
                g.DrawString(text[rows - 1, 2], tinyItalicFont, textBlack, table[rows - 1, 2], textForm);
            }

            // Spread
            g.DrawString(text[rows - 1, 12], normalFont, textBlack, table[rows - 1, 12], textForm);

            // Percentage
            if (text[rows - 1, 13] != null && text[rows - 1, 13] != string.Empty)
            {
                g.DrawString(text[rows - 1, 13], normalFont2, textBlack, table[rows - 1, 13], textForm);
            }
        }

        /// <summary>
        /// Draws a single line at the bottom of the area: "Checked by" with the configured name,
        /// then the test date, starting halfway across. The rectangle it returns is that line's
        /// height plus a 0.5 cm gap below it.
        /// </summary>
        private PDFD.XRect DrawSignOff(ref PDFD.XGraphics g, PDFD.XRect area, ReportTestData data)
        {
            // Return
            PDFD.XRect UsedSpace = new PDFD.XRect();
            // misc
            PDFD.XBrush black = new SD.SolidBrush(SD.Color.Black);
            PDFD.XFont label = new PDFD.XFont("Calibri", 11, PDFD.XFontStyle.Bold);
            PDFD.XFont data1 = new PDFD.XFont("Calibri", 11);
            // When a checker name is set, it is drawn in a 16 pt script face; otherwise
            // underscores are drawn in regular text.
            PDFD.XFont script = new PDFD.XFont("Freestyle Script", 16);
            PDFD.XSize size = g.MeasureString("String", label);
            //XY
            PDFD.XPoint XY1 = new PDFD.XPoint();
            XY1.X = area.X;
            // Example: area bottom 740 and a 13.4 pt line give a top of 712.2, and the space
            // returned covers 712.2 to 740.
            XY1.Y = area.Bottom - size.Height - _0_5CM_AS_PT;
            PDFD.XPoint XY2 = new PDFD.XPoint();
            XY2.X = area.X + (area.Width / 2.0);
            XY2.Y = area.Bottom - size.Height - _0_5CM_AS_PT;
            // Used Space
            UsedSpace.X = area.X;
            UsedSpace.Y = XY1.Y;
            UsedSpace.Width = area.Width;
            UsedSpace.Height = size.Height + _0_5CM_AS_PT;
            // Offset for writing
            XY1.Y += size.Height;
            XY2.Y += size.Height;
            // Text Check
            string write = "Checked by: ";
            size = g.MeasureString(write, label);
            g.DrawString(write, label, black, XY1);
            // The name starts 5 pt after the measured width of the label.
            if (Properties.Settings.Default.CalibReports_CheckedByTextValue != null && Properties.Settings.Default.CalibReports_CheckedByTextValue != string.Empty)
            {
                write = Properties.Settings.Default.CalibReports_CheckedByTextValue;
                g.DrawString(write, script, black, XY1.X + size.Width + 5, XY1.Y);
            }
            else {
                write = "____________________";
                g.DrawString(write, data1, black, XY1.X + size.Width + 5, XY1.Y);
            }
            // Date of test
            write = "Date of test: ";
            size = g.MeasureString(write, label);
            g.DrawString(write, label, black, XY2);
            // Date
            write = DrawSignOff_GetDate(ref data);
            if (write == null || write == string.Empty)
            {
                write = "____/____/________";
            }
            else {
                // The parsed date is shown in the current culture's short date format, not in the
                // stored day-first form.
                write = DateTime.ParseExact(write, "d/M/yyyy", CultureInfo.InvariantCulture).ToShortDateString();
            }
            g.DrawString(write, data1, black, XY2.X + size.Width + 5, XY2.Y);

            return UsedSpace;
        }

        /// <summary>
        /// Sets data.DateOfTest to the latest TestDate in the table and returns it. An existing
        /// DateOfTest is the starting value, and any row that is strictly later replaces it.
        /// </summary>
        private string DrawSignOff_GetDate(ref ReportTestData data)
        {
            // Determine if right date exists
            try
            {
                // With no table rows, DateOfTest comes back unchanged, and an empty or null value
                // makes DrawSignOff draw underscores.
                if (data != null && data.TableData != null && data.TableData.Rows != null)
                {
                    foreach (DataRow row in data.TableData.Rows)
                    {
                        // An empty or null DateOfTest takes the first row's date without comparing
                        // it. From then on each row is compared with the value kept so far.
                        if (data.DateOfTest != string.Empty && data.DateOfTest != null)
                        {
                            // Select highest date
                            DateTime high = DateTime.ParseExact(data.DateOfTest, "d/M/yyyy", CultureInfo.InvariantCulture);
                            int dayresult;

                            // Both sides are parsed as d/M/yyyy with the invariant culture. Only
                            // NullReferenceException is caught, so a date in another format throws
                            // to the caller.
                            dayresult = DateTime.Compare(high, DateTime.ParseExact(row["TestDate"].ToString(), "d/M/yyyy", CultureInfo.InvariantCulture));

                            // If the row's date is later, take it
                            if (dayresult < 0)
                            {
                                // Compare returns a negative number when the kept date is earlier,
                                // so equal dates leave the value unchanged.
                                data.DateOfTest = row["TestDate"].ToString();
                            }
                        }
                        else {
                            // First go round may have data with null time - or possibility of error
                            data.DateOfTest = row["TestDate"].ToString();
                        }
                    }
                }
            }
            catch (NullReferenceException )
            {
                // A null reference during the scan clears the date, so the sign-off shows the
                // placeholder.
                data.DateOfTest = string.Empty;
            }

            return data.DateOfTest;
        }

        /// <summary>
        /// Wraps a fixed 8 pt notice word by word to the area width and places the lines so the
        /// block ends at the area's bottom. The rectangle it returns covers those lines.
        /// </summary>
        private PDFD.XRect DrawDisclaimer(ref PDFD.XGraphics g, PDFD.XRect area)
        {
            //setup returning rectangle
            PDFD.XRect UsedSpace = new PDFD.XRect();


            //font
            string text = "Disclaimer: Time elapsed from date of calibration as well as environmental factors after installation, can effect the performance of a Tipping Bucket Rain Gauge (TBRG). Therefore, regular maintanence of the TBRG, as well as field calibration checks should be performed to ensure satisfactory performance. Calibration will be void if the product is subjected to misuse, negligence, accidents, is misapplied, installed improperly or modified/repaired by unauthorised persons.";
            PDFD.XFont font = new PDFD.XFont("Calibri", 8);
            PDFD.XBrush brush = new PDFD.XSolidBrush(SD.Color.Black);
            //measurements
            PDFD.XSize size = g.MeasureString(text, font);
            // Words are split on single spaces, so a double space gives an empty word and adds an
            // extra space to the line.
            string[] parse = text.Split(' ');
            List<string> outStrings = new List<string>();
            StringBuilder testString = new StringBuilder();
            string FittingString = string.Empty;

            for (int i = 0; i < parse.Length; i++)
            {
                if (testString.Length > 0)testString.Append(" ");
                testString.Append(parse[i]);
                size = g.MeasureString(testString.ToString(), font);
                // A line grows while its measured width stays below the area width. The word that
                // overflows starts the next line, and a word that is too long alone stays
                // unwrapped on its own line.
                if (size.Width < area.Width)
                {
                    FittingString = testString.ToString();
                }
                else
                {
                    // If the very first word is already too wide, FittingString is still empty
                    // here and an empty first line is added.
                    outStrings.Add(FittingString);
                    testString = new StringBuilder();
                    testString.Append(parse[i]);
                    FittingString = parse[i];
                }
            }
            // The words left over after the loop form the last line.
            outStrings.Add(FittingString);

            UsedSpace.Width = area.Width;
            // size is the last measurement taken in the loop. Every string is in the same font, so
            // its height serves as the height of every line.
            UsedSpace.Height = size.Height * outStrings.Count;
            UsedSpace.X = area.X;
            // Anchoring the block to area.Bottom makes it grow upward, which lets AdjustWorkSpace
            // cut it off the bottom of the free space.
            UsedSpace.Y = area.Bottom - UsedSpace.Height;
            // The first baseline is one line below the block's top, so the first line's glyphs sit
            // inside the rectangle.
            double posY = UsedSpace.Y + size.Height;

            foreach (string st in outStrings)
            {
                g.DrawString(st, font, brush, UsedSpace.X, posY);
                posY += size.Height;
            }

            return UsedSpace;
        }

        /// <summary>
        /// Draws a short gray 8 pt code in the bottom-right corner of the area and returns a
        /// full-width strip one text line tall.
        /// </summary>
        private PDFD.XRect DrawDocumentControl(ref PDFD.XGraphics g, PDFD.XRect area)
        {
            //setup returning rectangle
            PDFD.XRect UsedSpace = new PDFD.XRect();

            //font
            string text = "D029-11.15";
            PDFD.XBrush brush = new PDFD.XSolidBrush(SD.Color.Gray);
            PDFD.XFont font = new PDFD.XFont("Calibri", 8);
            PDFD.XSize size = g.MeasureString(text, font);
            //format
            PDFD.XStringFormat format = new PDFD.XStringFormat();
            // Far alignment on both axes places the text against the right and bottom edges of the
            // strip, which is the bottom of the area.
            format.Alignment = PDFD.XStringAlignment.Far;
            format.LineAlignment = PDFD.XLineAlignment.Far;
            //draw
            UsedSpace.X = area.X;
            // Placing the strip at the area's bottom lets AdjustWorkSpace take it from below, so
            // the next footer section sits directly above it.
            UsedSpace.Y = area.Bottom - size.Height;
            UsedSpace.Width = area.Width;
            UsedSpace.Height = size.Height;

            g.DrawString(text, font, brush, UsedSpace, format);

            return UsedSpace;
        }
        #endregion
    }
}

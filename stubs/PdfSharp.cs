// Stand-in for the members of PdfSharp's GDI+ build that Report.cs calls, compiled into the
// program on non-Windows builds only (no registry serves that build). PDF output is handed on to
// PDFsharp 6.2.4 (referenced under the alias PdfCore); XGraphics.FromGraphics draws with
// System.Drawing on the Graphics it is given, for printing and print preview.
extern alias PdfCore;

using System;
using SD = System.Drawing;
using Core = PdfCore::PdfSharp.Drawing;

namespace PdfSharp
{
    /// <summary>
    /// Only A4 is defined here, while PDFsharp's PageSize enum has many more sizes; the setter
    /// below maps a value to PDFsharp 6 by its name.
    /// </summary>
    public enum PageSize
    {
        A4
    }
}

namespace PdfSharp.Pdf
{
    public class PdfPage
    {
        internal PdfCore::PdfSharp.Pdf.PdfPage Page;

        /// <summary>
        /// This property can only be set here, whereas PDFsharp's PdfPage.Size can also be read.
        /// </summary>
        public PageSize Size
        {
            set { Page.Size = (PdfCore::PdfSharp.PageSize)Enum.Parse(typeof(PdfCore::PdfSharp.PageSize), value.ToString()); }
        }
    }

    public class PdfDocument
    {
        private readonly PdfCore::PdfSharp.Pdf.PdfDocument _document = new PdfCore::PdfSharp.Pdf.PdfDocument();

        /// <summary>
        /// The GDI+ build finds fonts through the system, but the core build that does the work
        /// here needs a font resolver, so a fallback one is installed unless one was already set.
        /// </summary>
        static PdfDocument()
        {
            if (PdfCore::PdfSharp.Fonts.GlobalFontSettings.FontResolver == null)
                PdfCore::PdfSharp.Fonts.GlobalFontSettings.FontResolver = new PdfCore::PdfSharp.Snippets.Font.FailsafeFontResolver();
        }

        public PdfPage AddPage()
        {
            return new PdfPage { Page = _document.AddPage() };
        }

        public void Save(string path)
        {
            _document.Save(path);
        }
    }
}

namespace PdfSharp.Drawing
{
    /// <summary>
    /// Only three units are defined here, so Millimeter is 1 and Centimeter is 2, unlike PDFsharp's
    /// enum, which also has Inch and Presentation; PointsPerUnit is indexed by this order.
    /// </summary>
    public enum XGraphicsUnit
    {
        Point,
        Millimeter,
        Centimeter
    }

    /// <summary>
    /// PDFsharp's BoldItalic, Underline and Strikeout are missing here; the values that are kept
    /// are cast by number to the PDFsharp 6 and System.Drawing styles, which number them the same
    /// way.
    /// </summary>
    public enum XFontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2
    }

    public enum XStringAlignment
    {
        Near,
        Center,
        Far
    }

    /// <summary>
    /// PDFsharp's XLineAlignment also has BaseLine, which this stub lacks.
    /// </summary>
    public enum XLineAlignment
    {
        Near,
        Center,
        Far
    }

    public struct XUnit
    {
        private static readonly double[] PointsPerUnit = { 1, 72 / 25.4, 72 / 2.54 };

        public XUnit(double value, XGraphicsUnit unit)
        {
            Point = value * PointsPerUnit[(int)unit];
        }

        public double Point { get; }

        public static XUnit FromMillimeter(double value)
        {
            return new XUnit(value, XGraphicsUnit.Millimeter);
        }

        public static XUnit FromCentimeter(double value)
        {
            return new XUnit(value, XGraphicsUnit.Centimeter);
        }
    }

    public struct XPoint
    {
        public XPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct XSize
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct XRect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Top { get { return Y; } }
        public double Bottom { get { return Y + Height; } }

        internal Core.XRect ToCore()
        {
            return new Core.XRect(X, Y, Width, Height);
        }

        internal SD.RectangleF ToGdi()
        {
            return new SD.RectangleF((float)X, (float)Y, (float)Width, (float)Height);
        }
    }

    public class XStringFormat
    {
        public XStringAlignment Alignment { get; set; }
        public XLineAlignment LineAlignment { get; set; }
    }

    public class XBrush
    {
        internal SD.Color Color;

        public static implicit operator XBrush(SD.SolidBrush brush)
        {
            return new XSolidBrush(brush.Color);
        }
    }

    public class XSolidBrush : XBrush
    {
        public XSolidBrush(SD.Color color)
        {
            Color = color;
        }
    }

    public class XPen
    {
        internal readonly SD.Color Color;
        internal readonly double Width;

        public XPen(SD.Color color, double width)
        {
            Color = color;
            Width = width;
        }
    }

    public class XFont
    {
        internal readonly string Name;
        internal readonly double Size;
        internal readonly int Style;

        public XFont(string familyName, double emSize)
            : this(familyName, emSize, XFontStyle.Regular)
        {
        }

        public XFont(string familyName, double emSize, XFontStyle style)
        {
            Name = familyName;
            Size = emSize;
            Style = (int)style;
        }

        internal Core.XFont ToCore()
        {
            return new Core.XFont(Name, Size, (Core.XFontStyleEx)Style);
        }

        // One world unit of the page stands for one point, as in PDF.
        internal SD.Font ToGdi()
        {
            return new SD.Font(Name, (float)Size, (SD.FontStyle)Style, SD.GraphicsUnit.World);
        }
    }

    /// <summary>
    /// PDFsharp's XImage implements IDisposable, but this one only has a Dispose method, and that
    /// frees only the PDFsharp 6 image; ToGdi loads the file again at each draw.
    /// </summary>
    public class XImage
    {
        private string _path;
        private Core.XImage _image;

        public static XImage FromFile(string path)
        {
            return new XImage { _path = path, _image = Core.XImage.FromFile(path) };
        }

        public double PointWidth
        {
            get { return _image.PointWidth; }
        }

        public double PointHeight
        {
            get { return _image.PointHeight; }
        }

        public void Dispose()
        {
            _image.Dispose();
        }

        internal Core.XImage ToCore()
        {
            return _image;
        }

        internal SD.Image ToGdi()
        {
            return SD.Image.FromFile(_path);
        }
    }

    /// <summary>
    /// PDFsharp's XGraphics is IDisposable, but this one is not; it wraps either a PDFsharp 6 page
    /// or a System.Drawing surface, and each method picks a path by whether _pdf is set.
    /// </summary>
    public class XGraphics
    {
        private Core.XGraphics _pdf;
        private SD.Graphics _gdi;

        public XSize PageSize { get; private set; }

        public static XGraphics FromPdfPage(Pdf.PdfPage page)
        {
            Core.XGraphics gfx = Core.XGraphics.FromPdfPage(page.Page);
            return new XGraphics { _pdf = gfx, PageSize = new XSize { Width = gfx.PageSize.Width, Height = gfx.PageSize.Height } };
        }

        // Report scales its page by 100/72 for the hundredths of an inch of a Windows printer page;
        // libgdiplus draws a page in points, so the scale is undone and one unit is one point.
        public static XGraphics FromGraphics(SD.Graphics graphics, XSize size)
        {
            graphics.PageUnit = SD.GraphicsUnit.Point;
            graphics.ScaleTransform(0.72f, 0.72f);
            return new XGraphics { _gdi = graphics, PageSize = size };
        }

        public XSize MeasureString(string text, XFont font)
        {
            if (_pdf != null)
            {
                Core.XSize size = _pdf.MeasureString(text, font.ToCore());
                return new XSize { Width = size.Width, Height = size.Height };
            }
            using (SD.Font gdiFont = font.ToGdi())
            {
                SD.SizeF size = _gdi.MeasureString(text, gdiFont, SD.PointF.Empty, SD.StringFormat.GenericTypographic);
                return new XSize { Width = size.Width, Height = gdiFont.GetHeight(_gdi) };
            }
        }

        public void DrawString(string text, XFont font, XBrush brush, XRect rect, XStringFormat format)
        {
            if (_pdf != null)
            {
                Core.XStringFormat coreFormat = new Core.XStringFormat();
                coreFormat.Alignment = (Core.XStringAlignment)format.Alignment;
                coreFormat.LineAlignment = (Core.XLineAlignment)format.LineAlignment;
                _pdf.DrawString(text, font.ToCore(), new Core.XSolidBrush(ToCore(brush.Color)), rect.ToCore(), coreFormat);
                return;
            }
            using (SD.Font gdiFont = font.ToGdi())
            using (SD.SolidBrush gdiBrush = new SD.SolidBrush(brush.Color))
            using (SD.StringFormat gdiFormat = new SD.StringFormat())
            {
                gdiFormat.Alignment = (SD.StringAlignment)format.Alignment;
                gdiFormat.LineAlignment = (SD.StringAlignment)format.LineAlignment;
                _gdi.DrawString(text, gdiFont, gdiBrush, rect.ToGdi(), gdiFormat);
            }
        }

        public void DrawString(string text, XFont font, XBrush brush, XPoint point)
        {
            DrawString(text, font, brush, point.X, point.Y);
        }

        // The point is on the text's base line, as in PDFsharp.
        public void DrawString(string text, XFont font, XBrush brush, double x, double y)
        {
            if (_pdf != null)
            {
                _pdf.DrawString(text, font.ToCore(), new Core.XSolidBrush(ToCore(brush.Color)), x, y);
                return;
            }
            using (SD.Font gdiFont = font.ToGdi())
            using (SD.SolidBrush gdiBrush = new SD.SolidBrush(brush.Color))
            {
                SD.FontFamily family = gdiFont.FontFamily;
                double ascent = gdiFont.Size * family.GetCellAscent(gdiFont.Style) / family.GetEmHeight(gdiFont.Style);
                _gdi.DrawString(text, gdiFont, gdiBrush, (float)x, (float)(y - ascent), SD.StringFormat.GenericTypographic);
            }
        }

        public void DrawImage(XImage image, XRect rect)
        {
            if (_pdf != null)
            {
                _pdf.DrawImage(image.ToCore(), rect.ToCore());
                return;
            }
            using (SD.Image gdiImage = image.ToGdi())
            {
                _gdi.DrawImage(gdiImage, rect.ToGdi());
            }
        }

        public void DrawRectangle(XPen pen, XRect rect)
        {
            if (_pdf != null)
            {
                _pdf.DrawRectangle(new Core.XPen(ToCore(pen.Color), pen.Width), rect.ToCore());
                return;
            }
            using (SD.Pen gdiPen = new SD.Pen(pen.Color, (float)pen.Width))
            {
                _gdi.DrawRectangle(gdiPen, (float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
            }
        }

        public void DrawLine(XPen pen, XPoint start, XPoint end)
        {
            if (_pdf != null)
            {
                _pdf.DrawLine(new Core.XPen(ToCore(pen.Color), pen.Width), start.X, start.Y, end.X, end.Y);
                return;
            }
            using (SD.Pen gdiPen = new SD.Pen(pen.Color, (float)pen.Width))
            {
                _gdi.DrawLine(gdiPen, (float)start.X, (float)start.Y, (float)end.X, (float)end.Y);
            }
        }

        private static Core.XColor ToCore(SD.Color color)
        {
            return Core.XColor.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}

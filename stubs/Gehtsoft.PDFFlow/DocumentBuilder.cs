// Stand-in for the Gehtsoft.PDFFlow document builder, which no registry serves here: only the
// builder calls that VisualisationWindow.CreatePDFFile makes. PDFsharp writes the document: a page
// for each section with its size, orientation and margins, the header's paragraphs and rules at
// the top, then the section's images scaled to the width between the margins.
using System;
using System.Collections.Generic;
using Gehtsoft.PDFFlow.Models.Enumerations;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Gehtsoft.PDFFlow.Models.Enumerations
{
    public enum PaperSize
    {
        A5
    }

    public enum PageOrientation
    {
        Landscape
    }

    public enum NumerationStyle
    {
        Digits
    }

    public enum Stroke
    {
        Solid
    }

    public enum ScalingMode
    {
        FitAvailableWidth
    }

    public enum MeasurementUnit
    {
        Point
    }
}

namespace Gehtsoft.PDFFlow.Models.Shared
{
    /// <summary>
    /// A length; points are the only unit used.
    /// </summary>
    public struct XUnit
    {
        public XUnit(float value, MeasurementUnit unit)
        {
            Point = value;
        }

        public float Point { get; }
    }
}

namespace Gehtsoft.PDFFlow.Builder
{
    public class DocumentBuilder
    {
        private readonly List<SectionBuilder> sections = new List<SectionBuilder>();

        static DocumentBuilder()
        {
            // The program runs on Windows, whose system fonts draw the text.
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
        }

        public static DocumentBuilder New()
        {
            return new DocumentBuilder();
        }

        public SectionBuilder AddSection()
        {
            SectionBuilder section = new SectionBuilder(this);
            sections.Add(section);
            return section;
        }

        public void Build(string fileName)
        {
            using (PdfDocument document = new PdfDocument())
            {
                foreach (SectionBuilder section in sections)
                {
                    // Each section gets exactly one page here, so images that reach below the
                    // page's bottom edge are drawn off the page and lost, whereas PDFFlow flows a
                    // section's content onto as many pages as it needs.
                    section.Draw(document.AddPage());
                }
                document.Save(fileName);
            }
        }
    }

    public class SectionBuilder
    {
        private readonly DocumentBuilder document;
        private readonly List<string> images = new List<string>();
        private RepeatingAreaBuilder header;
        private PdfSharp.PageSize size = PdfSharp.PageSize.A4;
        private PdfSharp.PageOrientation orientation = PdfSharp.PageOrientation.Portrait;
        private float margins;

        internal SectionBuilder(DocumentBuilder document)
        {
            this.document = document;
        }

        public SectionBuilder SetMargins(float margins)
        {
            this.margins = margins;
            return this;
        }

        public SectionBuilder SetSize(PaperSize size)
        {
            this.size = Enum.Parse<PdfSharp.PageSize>(size.ToString());
            return this;
        }

        public SectionBuilder SetOrientation(PageOrientation orientation)
        {
            this.orientation = Enum.Parse<PdfSharp.PageOrientation>(orientation.ToString());
            return this;
        }

        /// <summary>
        /// Numbers show only where a page number is placed, and no caller places one.
        /// </summary>
        public SectionBuilder SetNumerationStyle(NumerationStyle style)
        {
            return this;
        }

        public RepeatingAreaBuilder AddHeaderToBothPages(float height)
        {
            // The header is drawn once, on the section's single page, rather than repeating on
            // each page as a PDFFlow header does.
            header = new RepeatingAreaBuilder(height);
            return header;
        }

        public ImageBuilder AddImage(string path, ScalingMode scalingMode)
        {
            images.Add(path);
            return new ImageBuilder(document);
        }

        internal void Draw(PdfPage page)
        {
            page.Size = size;
            page.Orientation = orientation;
            using (XGraphics graphics = XGraphics.FromPdfPage(page))
            {
                double width = page.Width.Point - 2 * margins;
                double top = header == null ? margins : header.Draw(graphics, margins, margins, width);
                foreach (string path in images)
                {
                    using (XImage image = XImage.FromFile(path))
                    {
                        double height = width * image.PixelHeight / image.PixelWidth;
                        graphics.DrawImage(image, margins, top, width, height);
                        top += height;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A header: its items one below the other, then at least its height.
    /// </summary>
    public class RepeatingAreaBuilder
    {
        private readonly List<AreaItem> items = new List<AreaItem>();
        private readonly float height;

        internal RepeatingAreaBuilder(float height)
        {
            this.height = height;
        }

        /// <summary>
        /// The text is drawn as it is; formatted text is not part of this stand-in.
        /// </summary>
        public ParagraphBuilder AddParagraph(string text, bool formatted)
        {
            return Add(new ParagraphBuilder(this, text));
        }

        public LineBuilder AddLine()
        {
            return Add(new LineBuilder(this));
        }

        private T Add<T>(T item) where T : AreaItem
        {
            items.Add(item);
            return item;
        }

        internal double Draw(XGraphics graphics, double left, double top, double width)
        {
            double bottom = top;
            foreach (AreaItem item in items)
            {
                bottom = item.Draw(graphics, left, bottom, width);
            }
            return Math.Max(bottom, top + height);
        }
    }

    public abstract class AreaItem
    {
        private readonly RepeatingAreaBuilder area;

        internal AreaItem(RepeatingAreaBuilder area)
        {
            this.area = area;
        }

        public RepeatingAreaBuilder ToArea()
        {
            return area;
        }

        /// <summary>
        /// Draws the item below top and returns where the next item begins.
        /// </summary>
        internal abstract double Draw(XGraphics graphics, double left, double top, double width);
    }

    public class ParagraphBuilder : AreaItem
    {
        private readonly string text;
        private float fontSize = 10;

        internal ParagraphBuilder(RepeatingAreaBuilder area, string text) : base(area)
        {
            this.text = text;
        }

        public ParagraphBuilder SetFontSize(float fontSize)
        {
            this.fontSize = fontSize;
            return this;
        }

        internal override double Draw(XGraphics graphics, double left, double top, double width)
        {
            XFont font = new XFont("Arial", fontSize);
            double height = font.GetHeight();
            // PDFsharp's DrawString does not wrap, so the paragraph stays on one line and longer
            // text runs past the right margin, whereas PDFFlow wraps paragraph text within the
            // area's width.
            graphics.DrawString(text, font, XBrushes.Black, new XRect(left, top, width, height), XStringFormats.TopLeft);
            return top + height;
        }
    }

    public class LineBuilder : AreaItem
    {
        private double width = 1;
        private XDashStyle dashStyle = XDashStyle.Solid;

        internal LineBuilder(RepeatingAreaBuilder area) : base(area)
        {
        }

        public LineBuilder SetWidth(Models.Shared.XUnit width)
        {
            this.width = width.Point;
            return this;
        }

        public LineBuilder SetStroke(Stroke stroke)
        {
            dashStyle = Enum.Parse<XDashStyle>(stroke.ToString());
            return this;
        }

        internal override double Draw(XGraphics graphics, double left, double top, double areaWidth)
        {
            XPen pen = new XPen(XColors.Black, width) { DashStyle = dashStyle };
            graphics.DrawLine(pen, left, top + width / 2, left + areaWidth, top + width / 2);
            return top + width;
        }
    }

    public class ImageBuilder
    {
        private readonly DocumentBuilder document;

        internal ImageBuilder(DocumentBuilder document)
        {
            this.document = document;
        }

        public DocumentBuilder ToDocument()
        {
            return document;
        }
    }
}

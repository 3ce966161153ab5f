/*
 * Checks how drawing objects in .xlsx and .xls sheets are read into ShapeInfo: type, fill, line,
 * text, pictures, anchors, rotation, flips, adjust values, arrow heads and gradients. It also
 * checks that a book with shapes and an extra CanvasImage still saves as a PDF. Read loads a built
 * book through Books.Read and returns the first sheet's shapeInfo after checking it against
 * shapeCount. Png supplies a small image so picture bytes can be compared. Options reaches the
 * .xls escher record to set properties that have no API setter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using JalvoRia.ExcelCreator.Xls;
using NPOI.DDF;
using NPOI.HSSF.UserModel;
using NPOI.OpenXmlFormats.Dml;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
    public class ShapeTests
    {
        private static List<ShapeInfo> Read(IWorkbook book, out Document document)
        {
            document = Books.Read(book);
            // shapeCount must agree with the list it counts.
            Assert.Equal(document.ViewData[0].shapeInfo.Count, document.ViewData[0].shapeCount);
            return document.ViewData[0].shapeInfo;
        }

        private static byte[] Png()
        {
            // This makes a 4 by 3 PNG with one red pixel. The test compares the bytes from two
            // separate calls, so encoding must give the same bytes each time.
            using (Bitmap bitmap = new Bitmap(4, 3))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.SetPixel(0, 0, Color.Red);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>The escher properties of an .xls shape (NPOI sets only some of them through its API).</summary>
        private static EscherOptRecord Options(HSSFShape shape)
        {
            return (EscherOptRecord)typeof(HSSFShape).GetMethod("GetOptRecord", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(shape, null);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ShapesPicturesAndTextAreReadAndPrinted(bool xlsx)
        {
            IWorkbook book = Books.Create(xlsx);
            ISheet sheet = book.CreateSheet("S");
            Books.Set(sheet, 0, 0, "x");
            IDrawing drawing = sheet.CreateDrawingPatriarch();
            int picture = book.AddPicture(Png(), PictureType.PNG);
            if (xlsx)
            {
                XSSFDrawing d = (XSSFDrawing)drawing;
                // The anchor takes four offsets, then the start column and row, then the end
                // column and row; this rectangle's fill, line and text are read back below.
                XSSFSimpleShape rect = d.CreateSimpleShape(new XSSFClientAnchor(0, 0, 0, 0, 1, 1, 3, 4));
                rect.ShapeType = (int)ST_ShapeType.rect;
                rect.SetFillColor(255, 255, 0);
                rect.SetLineStyleColor(255, 0, 0);
                rect.SetText("Hello");
                XSSFSimpleShape oval = d.CreateSimpleShape(new XSSFClientAnchor(0, 0, 0, 0, 5, 30, 7, 40));
                oval.ShapeType = (int)ST_ShapeType.ellipse;
                oval.SetFillColor(0, 128, 0);
                d.CreateConnector(new XSSFClientAnchor(0, 0, 0, 0, 1, 6, 4, 10)).GetCTConnector().spPr.prstGeom.prst = ST_ShapeType.line;
            }
            else
            {
                HSSFPatriarch p = (HSSFPatriarch)drawing;
                HSSFSimpleShape rect = p.CreateSimpleShape(new HSSFClientAnchor(0, 0, 0, 0, 1, 1, 3, 4));
                rect.ShapeType = HSSFSimpleShape.OBJECT_TYPE_RECTANGLE;
                rect.SetFillColor(255, 255, 0);
                rect.SetLineStyleColor(255, 0, 0);
                rect.String = new HSSFRichTextString("Hello");
                HSSFSimpleShape oval = p.CreateSimpleShape(new HSSFClientAnchor(0, 0, 0, 0, 5, 30, 7, 40));
                oval.ShapeType = HSSFSimpleShape.OBJECT_TYPE_OVAL;
                oval.SetFillColor(0, 128, 0);
                p.CreateSimpleShape(new HSSFClientAnchor(0, 0, 0, 0, 1, 6, 4, 10)).ShapeType = HSSFSimpleShape.OBJECT_TYPE_LINE;
                // The .xls comment is also a drawing object, yet it is not among the four shapes
                // that are read.
                p.CreateComment(new HSSFClientAnchor(0, 0, 0, 0, 9, 1, 11, 4)).String = new HSSFRichTextString("not printed");
            }
            // The picture is added in both formats and is read back as the fourth shape.
            drawing.CreatePicture(drawing.CreateAnchor(0, 0, 0, 0, 1, 12, 3, 15), picture);

            Document document;
            List<ShapeInfo> shapes = Read(book, out document);

            Assert.Equal(4, shapes.Count);
            // Shape types keep each format's own numbering, in drawing order: rectangle, oval,
            // line, picture; only the picture's number is the same in both.
            Assert.Equal(xlsx ? new[] { 5, 35, 1, 0x4B2 } : new[] { 0x12, 0x32, 0x142, 0x4B2 }, shapes.ConvertAll(s => s.shapeType).ToArray());
            Assert.Equal(Color.FromArgb(255, 255, 0).ToArgb(), shapes[0].shapeFill.foreColor.ToArgb());
            // A plain solid fill reads as style 0.
            Assert.Equal(0u, shapes[0].shapeFill.style);
            Assert.Equal(Color.Red.ToArgb(), shapes[0].shapeLine.foreColor.ToArgb());
            Assert.Equal(Color.FromArgb(0, 128, 0).ToArgb(), shapes[1].shapeFill.foreColor.ToArgb());
            // shapeText.pos is a position in the document's stream: Seek goes there, then
            // GetTextInfoCount and ReadTextInfo read the text runs.
            document.Seek(shapes[0].shapeText.pos, SeekOrigin.Begin);
            TextInfo[] text = { new TextInfo() };
            Assert.Equal(1, document.GetTextInfoCount());
            document.ReadTextInfo(text);
            Assert.Equal("Hello", text[0].text);
            // A position of -1 marks a shape without text.
            Assert.Equal(-1, shapes[1].shapeText.pos);
            Assert.Equal(Png(), shapes[3].image);
            Assert.Equal(typeof(Bitmap), shapes[3].imageType);
            // Only A1 holds a value, yet the row heights reach past row 39, which covers the rows
            // the oval spans.
            Assert.True(document.ViewData[0].heightOrg.Length > 39);

            using (PdfCreator creator = new PdfCreator(Books.Save(book)))
            {
                // This adds one more image to sheet 0 at a given position and size, and the save
                // must still succeed with it.
                CanvasImage image = new CanvasImage { sheetNo = 0, x = 2, y = 20, width = 40, height = 30, imageBinary = Png(), imageType = typeof(Bitmap) };
                creator.CanvasImages = new List<CanvasImage> { image };
                Assert.Equal(ErrorNo.OK, creator.SaveAs(new MemoryStream()));
            }
        }

        [Fact]
        public void AnchorOffsetsAreInPixelsForXlsxAndInCellPartsForXls()
        {
            IWorkbook xbook = Books.Create(true);
            ((XSSFDrawing)xbook.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new XSSFClientAnchor(9525 * 20, 9525 * 5, 9525 * 10, 0, 1, 2, 3, 4));
            IWorkbook hbook = Books.Create(false);
            ((HSSFPatriarch)hbook.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new HSSFClientAnchor(300, 50, 0, 0, 1, 2, 3, 4));

            Document document;
            ShapeInfo x = Read(xbook, out document)[0];
            ShapeInfo h = Read(hbook, out document)[0];

            // rect holds first column, first row, last column and last row, and rectRelative holds
            // the four offsets.
            Assert.Equal(new Rectangle(1, 2, 3, 4), x.rect);
            Assert.Equal(new Rectangle(20, 5, 10, 0), x.rectRelative);
            // an end on a cell's top left corner is the far corner of the cell before
            Assert.Equal(new Rectangle(1, 2, 2, 3), h.rect);
            // An end at offset 0, 0 of column 3, row 4 becomes the far corner of column 2, row 3:
            // 1024 across and 255, the last part down.
            Assert.Equal(new Rectangle(300, 50, 1024, 255), h.rectRelative);
        }

        [Fact]
        public void RotationFlipAndAdjustValuesAreRead()
        {
            IWorkbook xbook = Books.Create(true);
            XSSFSimpleShape shape = ((XSSFDrawing)xbook.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new XSSFClientAnchor(0, 0, 0, 0, 1, 1, 3, 3));
            // DrawingML angles are in 60000ths of a degree, so this is 30 degrees.
            shape.GetCTShape().spPr.xfrm.rot = 30 * 60000;
            shape.GetCTShape().spPr.xfrm.flipV = true;
            // an arrow's head stretched past the box: adj2 = 150000 (1/100000), 32400 in 1/21600
            shape.GetCTShape().spPr.prstGeom.avLst = new CT_GeomGuideList { gd = new List<CT_GeomGuide> { new CT_GeomGuide { name = "adj2", fmla = "val 150000" } } };
            IWorkbook hbook = Books.Create(false);
            HSSFPatriarch patriarch = (HSSFPatriarch)hbook.CreateSheet("S").CreateDrawingPatriarch();
            // The .xls rotation is given in whole degrees and reads back as the same 30.
            patriarch.CreateSimpleShape(new HSSFClientAnchor(0, 0, 0, 0, 1, 1, 3, 3)).RotationDegree = 30;
            // The line runs from column 2 with offsets 10, 20 to column 5 with offsets 30, 40.
            HSSFSimpleShape line = patriarch.CreateSimpleShape(new HSSFClientAnchor(10, 20, 30, 40, 2, 1, 5, 3));
            line.ShapeType = HSSFSimpleShape.OBJECT_TYPE_LINE;
            line.IsFlipHorizontal = true;

            Document document;
            ShapeInfo x = Read(xbook, out document)[0];
            List<ShapeInfo> h = Read(hbook, out document);

            Assert.Equal(30, x.angle);
            Assert.True(x.flipV);
            Assert.False(x.flipH);
            Assert.Equal(32400, x.yellowPoint2);
            Assert.Equal(new Rectangle(1, 1, 3, 3), x.rect);
            Assert.Equal(30, h[0].angle);
            // a line drawn from right to left starts at the right: the anchor is turned round
            Assert.True(h[1].flipH);
            Assert.Equal(new Rectangle(5, 1, 2, 3), h[1].rect);
            // Turning it round swaps start column 5 with dx 30 and end column 2 with dx 10, while
            // the rows keep their order.
            Assert.Equal(new Rectangle(30, 20, 10, 40), h[1].rectRelative);
        }

        [Fact]
        public void ArrowHeadsKeepTheirKindAndSize()
        {
            IWorkbook xbook = Books.Create(true);
            XSSFConnector connector = ((XSSFDrawing)xbook.CreateSheet("S").CreateDrawingPatriarch()).CreateConnector(new XSSFClientAnchor(0, 0, 0, 0, 1, 1, 3, 3));
            connector.SetLineStyleColor(0, 0, 255);
            // The tail end is read as the E arrow, and stealth with large width and length gives
            // style 2 and size 0x80 | 0x20.
            connector.GetCTConnector().spPr.ln.tailEnd = new CT_LineEndProperties { type = ST_LineEndType.stealth, w = ST_LineEndWidth.lg, len = ST_LineEndLength.lg };
            // The head end is read as the S arrow; an oval with no width or length set gives style
            // 4 and size 0x40 | 0x10.
            connector.GetCTConnector().spPr.ln.headEnd = new CT_LineEndProperties { type = ST_LineEndType.oval };
            IWorkbook hbook = Books.Create(false);
            HSSFSimpleShape line = ((HSSFPatriarch)hbook.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new HSSFClientAnchor(0, 0, 0, 0, 1, 1, 3, 3));
            line.ShapeType = HSSFSimpleShape.OBJECT_TYPE_LINE;
            // The .xls arrow head value 5 is read unchanged, and width 0 comes out as size 0x40;
            // with no start arrow set, the start style is 0.
            Options(line).SetEscherProperty(new EscherSimpleProperty(EscherProperties.LINESTYLE__LINEENDARROWHEAD, 5));
            Options(line).SetEscherProperty(new EscherSimpleProperty(EscherProperties.LINESTYLE__LINEENDARROWWIDTH, 0));

            Document document;
            ShapeLine x = Read(xbook, out document)[0].shapeLine;
            ShapeLine h = Read(hbook, out document)[0].shapeLine;

            Assert.Equal(2, x.arrowStyleE);
            Assert.Equal(0x80 | 0x20, x.arrowSizeE);
            Assert.Equal(4, x.arrowStyleS);
            Assert.Equal(0x40 | 0x10, x.arrowSizeS);
            Assert.Equal(5, h.arrowStyleE);
            Assert.Equal(0x40, h.arrowSizeE);
            Assert.Equal(0, h.arrowStyleS);
        }

        [Fact]
        public void LinearGradientGivesDirectionVariantAndColors()
        {
            IWorkbook book = Books.Create(true);
            XSSFSimpleShape shape = ((XSSFDrawing)book.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new XSSFClientAnchor(0, 0, 0, 0, 1, 1, 3, 3));
            CT_GradientFillProperties gradient = new CT_GradientFillProperties();
            gradient.gsLst = new CT_GradientStopList { gs = new List<CT_GradientStop>() };
            gradient.gsLst.gs.Add(new CT_GradientStop { pos = 0, srgbClr = new CT_SRgbColor { val = new byte[] { 255, 0, 0 } } });
            gradient.gsLst.gs.Add(new CT_GradientStop { pos = 100000, srgbClr = new CT_SRgbColor { val = new byte[] { 0, 0, 255 } } });
            // The angle of 270 degrees is given in 60000ths of a degree.
            gradient.lin = new CT_LinearShadeProperties { ang = 270 * 60000 };
            // solidFill is cleared so that only the gradient fill remains on the shape.
            shape.GetCTShape().spPr.solidFill = null;
            shape.GetCTShape().spPr.gradFill = gradient;

            Document document;
            ShapeFill fill = Read(book, out document)[0].shapeFill;

            // bottom to top: horizontal bands, the first colour at the bottom
            Assert.Equal(4u | 0x10u | (uint)GradationType.Horizontal | (uint)GradationType.BottomRightCorner, fill.style);
            // The stop at position 0 gives foreColor, and the stop at 100000 gives backColor.
            Assert.Equal(Color.Red.ToArgb(), fill.foreColor.ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), fill.backColor.ToArgb());
        }
    }
}

/*
 * Converts the workbook named by the first argument into the output named by the second, choosing
 * the route by the output's extension: .html goes through HtmlCreator, .png through
 * PdfCreator.SaveImage with one image file per page, and any other name through PdfCreator.SaveAs.
 * The process exits with 2 for a wrong argument count, 0 when the result is ErrorNo.OK and 1
 * otherwise.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using JalvoRia.ExcelCreator.Xls;

namespace ExcelToPdf
{
    /// <summary>
    /// Turns a workbook (.xls or .xlsx) into a PDF file, into one PNG image per page,
    /// or its current sheet into an HTML page.
    /// Usage: ExcelToPdf.exe book.xlsx out.pdf | out.png | out.html
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ExcelToPdf.exe <book.xls|book.xlsx> <out.pdf|out.png|out.html>");
                return 2;
            }
            ErrorNo result;
            if (args[1].EndsWith(".html", StringComparison.OrdinalIgnoreCase))
            {
                using (HtmlCreator html = new HtmlCreator(args[0]))
                {
                    result = html.SaveAs(args[1]);
                }
            }
            else
            {
                using (PdfCreator creator = new PdfCreator(args[0]))
                {
                    if (args[1].EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                    {
                        // out.png gives out1.png, out2.png, ... at 96 dpi
                        string stem = Path.ChangeExtension(args[1], null);
                        // PdfQuality is the resolution in dpi used for the page images.
                        creator.PdfQuality = 96;
                        // The handler must be attached before SaveImage runs, because each page's
                        // image reaches this program only through this event; the stem has the
                        // extension removed, so "out.png" and page 3 give "out3.png".
                        creator.View.ImagePageSaved += (sender, e) =>
                        {
                            e.Image.Save(stem + e.PageNumber + ".png", ImageFormat.Png);
                            Console.WriteLine("page {0} of {1}", e.PageNumber, e.TotalPage);
                        };
                        result = creator.SaveImage();
                    }
                    else
                    {
                        // Here the event only reports progress; SaveAs writes the PDF file itself.
                        creator.View.PDFPageSaved += (sender, e) => Console.WriteLine("page {0} of {1}", e.PageNumber, e.TotalPage);
                        result = creator.SaveAs(args[1]);
                    }
                }
            }
            // The enum result is printed by name before it is mapped to an exit code.
            Console.WriteLine(result);
            return result == ErrorNo.OK ? 0 : 1;
        }
    }
}

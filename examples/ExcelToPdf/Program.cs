using System;
using JalvoRia.ExcelCreator.Xls;

namespace ExcelToPdf
{
    /// <summary>
    /// Turns a workbook (.xls or .xlsx) into a PDF file, or its current sheet into an HTML page.
    /// Usage: ExcelToPdf.exe book.xlsx out.pdf (or out.html)
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ExcelToPdf.exe <book.xls|book.xlsx> <out.pdf|out.html>");
                return 2;
            }
            if (args[1].EndsWith(".html", StringComparison.OrdinalIgnoreCase))
            {
                using (HtmlCreator html = new HtmlCreator(args[0]))
                {
                    ErrorNo saved = html.SaveAs(args[1]);
                    Console.WriteLine(saved);
                    return saved == ErrorNo.OK ? 0 : 1;
                }
            }
            using (PdfCreator creator = new PdfCreator(args[0]))
            {
                creator.View.PDFPageSaved += (sender, e) => Console.WriteLine("page {0} of {1}", e.PageNumber, e.TotalPage);
                ErrorNo result = creator.SaveAs(args[1]);
                Console.WriteLine(result);
                return result == ErrorNo.OK ? 0 : 1;
            }
        }
    }
}

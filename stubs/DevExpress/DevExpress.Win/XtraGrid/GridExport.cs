// Part of the stand-in for the DevExpress WinForms suite (not served here): the file writers behind
// GridView.ExportToCsv/Html/Mht/Pdf/Rtf/Text/Xls/Xlsx. Each is handed the shown columns' captions
// and the shown rows' display text and writes one file of its format with them.
// CSV, tab-separated text, HTML, MHT (a MIME multipart/related web archive holding that HTML) and
// RTF are written here by hand; xls and xlsx are handed to NPOI 2.7.2 (HSSFWorkbook, XSSFWorkbook)
// and pdf to PDFsharp 6.2.4, both of which load and work under Mono. Off Windows PDFsharp finds no
// fonts by itself, so it is given the Segoe WP faces that its own package ships (PdfSharp.WPFonts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.WPFonts;

namespace DevExpress.XtraPrinting
{
    internal static class GridExport
    {
        internal static void ToCsv(string path, string[] headers, List<string[]> rows)
        {
            WriteDelimited(path, headers, rows, ",", s => s.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0
                ? s : "\"" + s.Replace("\"", "\"\"") + "\"");
        }

        internal static void ToText(string path, string[] headers, List<string[]> rows)
        {
            // A tab or line break inside a cell would break the layout: it becomes a space.
            WriteDelimited(path, headers, rows, "\t", s => s.Replace("\r\n", " ").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '));
        }

        internal static void ToHtml(string path, string[] headers, List<string[]> rows)
        {
            File.WriteAllText(path, Html(headers, rows), new UTF8Encoding(false));
        }

        internal static void ToMht(string path, string[] headers, List<string[]> rows)
        {
            const string boundary = "----=_NextPart_GridExport";
            string body = Convert.ToBase64String(Encoding.UTF8.GetBytes(Html(headers, rows)), Base64FormattingOptions.InsertLineBreaks);
            string mht = "MIME-Version: 1.0\r\n"
                + "Content-Type: multipart/related; boundary=\"" + boundary + "\"; type=\"text/html\"\r\n\r\n"
                + "--" + boundary + "\r\n"
                + "Content-Type: text/html; charset=\"utf-8\"\r\n"
                + "Content-Transfer-Encoding: base64\r\n"
                + "Content-Location: file:///" + Path.GetFileNameWithoutExtension(path) + ".htm\r\n\r\n"
                + body + "\r\n\r\n--" + boundary + "--\r\n";
            File.WriteAllText(path, mht, Encoding.ASCII);
        }

        internal static void ToRtf(string path, string[] headers, List<string[]> rows)
        {
            var sb = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss Arial;}}\f0\fs20" + "\r\n");
            string cells = string.Concat(headers.Select((h, i) => @"\cellx" + (i + 1) * 2000));
            foreach (string[] line in new[] { headers }.Concat(rows))
            {
                sb.Append(@"\trowd\trgaph108").Append(cells).Append(@"\pard\intbl");
                foreach (string s in line)
                    sb.Append(line == headers ? @"{\b " : "{").Append(Rtf(s ?? "")).Append(@"}\cell");
                sb.Append("\\row\r\n");
            }
            File.WriteAllText(path, sb.Append(@"\pard\par}").ToString(), Encoding.ASCII);
        }

        internal static void ToPdf(string path, string[] headers, List<string[]> rows)
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new PackagedFontResolver();
            const double margin = 40, lineHeight = 13;
            var font = new XFont("Segoe WP", 9);
            var bold = new XFont("Segoe WP", 9, XFontStyleEx.Bold);
            using (var doc = new PdfDocument())
            {
                XGraphics g = null;
                double y = 0, colWidth = 0, bottom = 0;
                int r = 0;
                do
                {
                    if (g == null || y > bottom)
                    {
                        // Each page starts with the header line; an empty grid still gets one page.
                        g?.Dispose();
                        PdfPage page = doc.AddPage();
                        g = XGraphics.FromPdfPage(page);
                        colWidth = (page.Width.Point - 2 * margin) / Math.Max(1, headers.Length);
                        bottom = page.Height.Point - margin - lineHeight;
                        DrawLine(g, headers, bold, margin, margin, colWidth);
                        g.DrawLine(XPens.Black, margin, margin + lineHeight - 2, page.Width.Point - margin, margin + lineHeight - 2);
                        y = margin + lineHeight;
                    }
                    if (r < rows.Count) DrawLine(g, rows[r], font, margin, y, colWidth);
                    y += lineHeight;
                } while (++r < rows.Count);
                g.Dispose();
                doc.Save(path);
            }
        }

        internal static void ToXls(string path, string[] headers, List<string[]> rows)
        {
            WriteWorkbook(new HSSFWorkbook(), path, headers, rows);
        }

        internal static void ToXlsx(string path, string[] headers, List<string[]> rows)
        {
            WriteWorkbook(new XSSFWorkbook(), path, headers, rows);
        }

        static void WriteDelimited(string path, string[] headers, List<string[]> rows, string separator, Func<string, string> field)
        {
            var sb = new StringBuilder();
            foreach (string[] line in new[] { headers }.Concat(rows))
                sb.Append(string.Join(separator, line.Select(s => field(s ?? "")))).Append("\r\n");
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        static string Html(string[] headers, List<string[]> rows)
        {
            Func<string, string> enc = s => WebUtility.HtmlEncode(s ?? "").Replace("\r\n", "<br>").Replace("\n", "<br>");
            var sb = new StringBuilder("<!DOCTYPE html>\r\n<html><head><meta charset=\"utf-8\"><title>Export</title></head><body>\r\n");
            sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">\r\n<tr>");
            foreach (string h in headers) sb.Append("<th>").Append(enc(h)).Append("</th>");
            sb.Append("</tr>\r\n");
            foreach (string[] row in rows)
            {
                sb.Append("<tr>");
                foreach (string s in row) sb.Append("<td>").Append(enc(s)).Append("</td>");
                sb.Append("</tr>\r\n");
            }
            return sb.Append("</table>\r\n</body></html>\r\n").ToString();
        }

        static string Rtf(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s.Replace("\r\n", "\n"))
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append(@"\line ");
                else if (c == '\t') sb.Append(@"\tab ");
                else if (c > 127) sb.Append(@"\u").Append((short)c).Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }

        static void DrawLine(XGraphics g, string[] line, XFont font, double x, double y, double colWidth)
        {
            for (int i = 0; i < line.Length; i++)
            {
                // Text wider than its column is cut short so that columns do not run together.
                string s = (line[i] ?? "").Replace("\r\n", " ").Replace('\n', ' ').Replace('\t', ' ');
                if (s.Length > colWidth) s = s.Substring(0, (int)colWidth);
                while (s.Length > 0 && g.MeasureString(s, font).Width > colWidth - 4) s = s.Substring(0, s.Length - 1);
                g.DrawString(s, font, XBrushes.Black, new XRect(x + i * colWidth, y, colWidth, font.Height), XStringFormats.TopLeft);
            }
        }

        static void WriteWorkbook(IWorkbook wb, string path, string[] headers, List<string[]> rows)
        {
            ISheet sheet = wb.CreateSheet("Sheet1");
            ICellStyle headerStyle = wb.CreateCellStyle();
            IFont bold = wb.CreateFont();
            bold.IsBold = true;
            headerStyle.SetFont(bold);
            for (int r = 0; r <= rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r);
                string[] line = r == 0 ? headers : rows[r - 1];
                for (int c = 0; c < line.Length; c++)
                {
                    ICell cell = row.CreateCell(c);
                    // Every cell is written as text, numbers and dates included. DevExpress's
                    // export keeps the values' types in the sheet.
                    cell.SetCellValue(line[c] ?? "");
                    if (r == 0) cell.CellStyle = headerStyle;
                }
            }
            using (FileStream fs = File.Create(path))
                wb.Write(fs);
            wb.Close();
        }

        // Every family resolves to Segoe WP (bold or regular), the faces that PDFsharp's package ships.
        sealed class PackagedFontResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo(isBold ? "SegoeWPBold" : "SegoeWP");
            }

            public byte[] GetFont(string faceName)
            {
                return faceName == "SegoeWPBold" ? FontDataHelper.SegoeWPBold : FontDataHelper.SegoeWP;
            }
        }
    }
}

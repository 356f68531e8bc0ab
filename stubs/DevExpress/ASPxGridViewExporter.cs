// Stand-in for DevExpress's ASPx web controls (DevExpress.Web.ASPxGridView.Export): the grid exporter
// as this site's pages use it. Written from the pages' calls, not from DevExpress's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;

namespace DevExpress.Web.ASPxGridView.Export
{
    /// <summary>
    /// Writes the grid named by GridViewID (its bound rows, visible data columns) to the response as
    /// a download in PDF, XLS (an HTML table Excel opens), RTF or CSV, then ends the response.
    /// </summary>
    public class ASPxGridViewExporter : Control
    {
        public string GridViewID { get; set; }

        protected override void Render(HtmlTextWriter writer) { }

        private ASPxGridView Grid
        {
            get
            {
                for (Control c = NamingContainer; c != null; c = c.NamingContainer)
                {
                    var g = c.FindControl(GridViewID ?? "") as ASPxGridView;
                    if (g != null) return g;
                }
                throw new HttpException("ASPxGridViewExporter: grid '" + GridViewID + "' not found.");
            }
        }

        public void WritePdfToResponse() { Write("pdf", "application/pdf", Pdf); }
        /// <summary>
        /// DevExpress writes a native binary Excel workbook here, but this stub sends an HTML table
        /// under the Excel content type.
        /// </summary>
        public void WriteXlsToResponse() { Write("xls", "application/vnd.ms-excel", Xls); }
        public void WriteRtfToResponse() { Write("rtf", "application/rtf", Rtf); }
        public void WriteCsvToResponse() { Write("csv", "text/csv", Csv); }

        private void Write(string ext, string contentType, Func<string[], List<string[]>, byte[]> format)
        {
            string[] captions;
            List<string[]> rows;
            Grid.GetExportData(out captions, out rows);
            byte[] body = format(captions, rows);
            string name = !string.IsNullOrEmpty(GridViewID) ? GridViewID : "export";
            HttpResponse r = HttpContext.Current.Response;
            r.Clear();
            r.ContentType = contentType;
            r.AddHeader("Content-Disposition", "attachment; filename=\"" + name + "." + ext + "\"");
            r.BinaryWrite(body);
            r.Flush();
            r.SuppressContent = true;   // nothing of the page follows, even where End() does not abort
            HttpContext.Current.ApplicationInstance.CompleteRequest();
            r.End();
        }

        private static IEnumerable<string[]> All(string[] captions, List<string[]> rows)
        {
            yield return captions;
            foreach (var row in rows) yield return row;
        }

        private static byte[] Csv(string[] captions, List<string[]> rows)
        {
            var sb = new StringBuilder();
            foreach (var line in All(captions, rows))
            {
                for (int i = 0; i < line.Length; i++)
                {
                    string v = line[i] ?? "";
                    if (v.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0) v = "\"" + v.Replace("\"", "\"\"") + "\"";
                    sb.Append(i > 0 ? "," : "").Append(v);
                }
                sb.Append("\r\n");
            }
            return new UTF8Encoding(true).GetPreamble().Concat(Encoding.UTF8.GetBytes(sb.ToString()));
        }

        private static byte[] Xls(string[] captions, List<string[]> rows)
        {
            var sb = new StringBuilder("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /></head><body><table border=\"1\">");
            bool header = true;
            foreach (var line in All(captions, rows))
            {
                sb.Append("<tr>");
                foreach (var v in line) sb.Append(header ? "<th>" : "<td>").Append(HttpUtility.HtmlEncode(v ?? "")).Append(header ? "</th>" : "</td>");
                sb.Append("</tr>");
                header = false;
            }
            return Encoding.UTF8.GetBytes(sb.Append("</table></body></html>").ToString());
        }

        private static byte[] Rtf(string[] captions, List<string[]> rows)
        {
            var sb = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs18 ");
            bool header = true;
            foreach (var line in All(captions, rows))
            {
                if (header) sb.Append(@"{\b ");
                for (int i = 0; i < line.Length; i++)
                {
                    if (i > 0) sb.Append(@"\tab ");
                    foreach (char c in line[i] ?? "")
                    {
                        if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                        else if (c > 127) sb.Append(@"\u").Append((int)(short)c).Append('?');
                        else if (c >= ' ') sb.Append(c);
                    }
                }
                sb.Append(header ? @"}\par " : @"\par ");
                header = false;
            }
            return Encoding.ASCII.GetBytes(sb.Append("}").ToString());
        }

        /// <summary>A minimal PDF: Helvetica 9pt, one line per row (cells four spaces apart), 60 lines a page.</summary>
        private static byte[] Pdf(string[] captions, List<string[]> rows)
        {
            // DevExpress lays the grid out in the PDF as a table with headers and styles. This
            // stub writes each row as one plain text line, so its columns do not line up, and it
            // turns characters outside Latin-1 into '?'.
            var lines = new List<string>();
            foreach (var line in All(captions, rows)) lines.Add(string.Join("    ", line));
            const int perPage = 60;
            int pages = Math.Max(1, (lines.Count + perPage - 1) / perPage);
            var objs = new List<string>();   // object n is objs[n-1]
            objs.Add("<< /Type /Catalog /Pages 2 0 R >>");
            var kids = new StringBuilder();
            for (int p = 0; p < pages; p++) kids.Append(4 + 2 * p).Append(" 0 R ");
            objs.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " >>");
            objs.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int p = 0; p < pages; p++)
            {
                var content = new StringBuilder("BT /F1 9 Tf 11 TL 36 806 Td\n");
                for (int i = p * perPage; i < Math.Min(lines.Count, (p + 1) * perPage); i++)
                {
                    var esc = new StringBuilder();
                    foreach (char c in lines[i])
                    {
                        if (c == '\\' || c == '(' || c == ')') esc.Append('\\').Append(c);
                        else if (c >= ' ' && c < 256) esc.Append(c);
                        else esc.Append('?');
                    }
                    content.Append('(').Append(esc).Append(") Tj T*\n");
                }
                content.Append("ET");
                objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objs.Add("<< /Length " + Latin1.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
            }
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            foreach (var o in objs)
            {
                offsets.Add(Latin1.GetByteCount(pdf.ToString()));
                pdf.Append(offsets.Count).Append(" 0 obj\n").Append(o).Append("\nendobj\n");
            }
            int xref = Latin1.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objs.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int off in offsets) pdf.Append(off.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objs.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Latin1.GetBytes(pdf.ToString());
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");
    }

    internal static class ByteArrayExtensions
    {
        internal static byte[] Concat(this byte[] a, byte[] b)
        {
            var r = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, r, 0, a.Length);
            Buffer.BlockCopy(b, 0, r, a.Length, b.Length);
            return r;
        }
    }
}

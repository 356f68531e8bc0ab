// Stand-in for the Crystal Reports engine (CrystalDecisions.CrystalReports.Engine / CrystalDecisions.Shared).
// It is not the real engine: there is no layout engine and no report designer format. It holds only the
// members the batch print calls; the exported PDF shows the "@feild" parameter as its heading and the
// data source's columns and rows as plain text lines.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web;

namespace CrystalDecisions.Shared
{
    public enum ExportFormatType { PortableDocFormat }
}

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument
    {
        DataTable data;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void Load(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Load report failed.", fileName);
        }

        public void SetDataSource(DataTable dataTable) { data = dataTable; }

        // The stand-in reads its data from SetDataSource only; the logon is accepted as given.
        public void SetDatabaseLogon(string user, string password, string server, string database, bool ignoreCase) { }

        public void SetParameterValue(string name, object value) { parameters[name] = value; }

        // The stand-in holds only the data and parameters it was given: closing lets them go.
        public void Close()
        {
            data = null;
            parameters.Clear();
        }

        public void Dispose() { Close(); }

        public void ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType formatType, HttpResponse response, bool asAttachment, string attachmentName)
        {
            var lines = new List<string>();
            foreach (object value in parameters.Values) lines.Add(Convert.ToString(value));
            if (data != null)
            {
                var cells = new List<string>();
                foreach (DataColumn column in data.Columns) cells.Add(column.ColumnName);
                lines.Add(string.Join(" | ", cells));
                foreach (DataRow row in data.Rows)
                    lines.Add(string.Join(" | ", Array.ConvertAll(row.ItemArray, v => Convert.ToString(v))));
            }
            byte[] pdf = Pdf(lines);
            response.Clear();
            response.ContentType = "application/pdf";
            response.AddHeader("Content-Disposition", (asAttachment ? "attachment" : "inline") + ";filename=" + attachmentName + ".pdf");
            response.BinaryWrite(pdf);
            response.End();
        }

        // One page per 50 lines, Helvetica 9pt text.
        static byte[] Pdf(List<string> lines)
        {
            var objects = new List<string>();
            int pageCount = Math.Max(1, (lines.Count + 49) / 50);
            var kids = new StringBuilder();
            for (int p = 0; p < pageCount; p++) kids.Append(4 + 2 * p).Append(" 0 R ");
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pageCount + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
            for (int p = 0; p < pageCount; p++)
            {
                var text = new StringBuilder("BT /F1 9 Tf 30 810 Td 12 TL\n");
                for (int i = p * 50; i < Math.Min(lines.Count, p * 50 + 50); i++)
                    text.Append("(").Append(lines[i].Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
                text.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + Encoding.ASCII.GetByteCount(text.ToString()) + " >>\nstream\n" + text + "\nendstream");
            }
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}

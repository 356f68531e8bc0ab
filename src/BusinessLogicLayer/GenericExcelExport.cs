/*
 * The rows of a single worksheet are built as SpreadsheetML XML in memory. They are packed with
 * four fixed package parts into a zip file on disk, and that file is sent back as the HTTP
 * response. Row numbers run on through the header lines, the column captions, the data rows and
 * the footer lines, so each group starts right after the one before. Row chooses number or
 * inline-text cells by the value's CLR type, and Part writes each zip entry with an XML
 * declaration.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;
using System.Web;

namespace BusinessLogicLayer
{
    // Writes a table under its header lines as an Excel workbook (.xlsx, the "2007" format) in a
    // folder and sends it to the browser as a download.
    public class GenericExcelExport
    {
        public void ExportToExcel(string[] columnTypes, string[] widths, string[] aligns, DataTable table, string physicalFolder,
            string excelVersion, string fileName, string[] headerLines, string[] footer)
        {
            StringBuilder rows = new StringBuilder();
            // rowNumber is 1-based and shared by all groups, e.g. two header lines put the
            // captions in row 3 and the first data row in row 4.
            int rowNumber = 0;
            foreach (string line in headerLines ?? new string[0])
                rows.Append(Row(++rowNumber, new object[] { line }));
            object[] captions = new object[table.Columns.Count];
            for (int i = 0; i < captions.Length; i++) captions[i] = table.Columns[i].ColumnName;
            rows.Append(Row(++rowNumber, captions));
            foreach (DataRow row in table.Rows)
                rows.Append(Row(++rowNumber, row.ItemArray));
            foreach (string line in footer ?? new string[0])
                rows.Append(Row(++rowNumber, new object[] { line }));

            string path = Path.Combine(physicalFolder, fileName + ".xlsx");
            // ZipArchiveMode.Create makes a new file, so ZipFile.Open throws if a file of that
            // name is already in the folder.
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // The content-types part tells Excel the type of every part: defaults for the
                // .rels and .xml extensions, and overrides for the workbook and the sheet.
                Part(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                    + "<Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                    + "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                // The package relationship points to the workbook, and the workbook relationship
                // below points to the sheet; the Id rId1 must match the sheet's r:id.
                Part(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Part(zip, "xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
                    + "<sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Part(zip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                // sheetData needs rows in ascending r order, which the running rowNumber gives.
                Part(zip, "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>"
                    + rows + "</sheetData></worksheet>");
            }

            HttpResponse response = HttpContext.Current.Response;
            // Clear drops any page output already buffered, so the download holds only the file.
            response.Clear();
            response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            response.AddHeader("Content-Disposition", "attachment;filename=" + fileName + ".xlsx");
            // TransmitFile streams the file from disk; End then stops the page so nothing is
            // written after it.
            response.TransmitFile(path);
            response.End();
        }

        /// <summary>
        /// Cells carry no reference, so Excel lays them out left to right in order. Numeric types
        /// are written in invariant culture, so 1234.5 stays "1234.5" under any locale. Everything
        /// else, including dates and DBNull (which gives empty text), goes in as XML-escaped inline
        /// text.
        /// </summary>
        static string Row(int number, object[] values)
        {
            StringBuilder row = new StringBuilder("<row r=\"" + number + "\">");
            foreach (object value in values)
            {
                if (value is int || value is long || value is decimal || value is double || value is short)
                    row.Append("<c><v>").Append(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)).Append("</v></c>");
                else
                    row.Append("<c t=\"inlineStr\"><is><t>").Append(SecurityElement.Escape(Convert.ToString(value))).Append("</t></is></c>");
            }
            return row.Append("</row>").ToString();
        }

        static void Part(ZipArchive zip, string name, string xml)
        {
            // UTF8Encoding(false) writes no byte order mark. Disposing the writer closes the entry
            // stream, which must happen before the next entry is created, since a zip in Create
            // mode allows only one open entry.
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
        }
    }
}

/*
 * Exercises the IFS grid page. One test adds a record through the grid's edit form and deletes it
 * by id through a callback, checking both the grid HTML and the table with SQL. The other
 * downloads the grid in four export formats and the client information workbook. Sheet opens a
 * downloaded xlsx as a zip and returns its first worksheet's XML as text so it can be searched.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    public class IfsTests
    {
        const string Name = "IFS Test Fund";

        [Fact]
        public async Task ListsAddsThroughTheEditFormAndDeletes()
        {
            // Removes any row a failed run left under Name, so the lookup by name finds only this
            // test's row.
            Db.Execute("delete from Master_IFS where IFS_Name = @n", ("n", Name));
            var site = await Site.SignIn();
            await site.Get("management/IFS.aspx");
            Assert.Contains("Bharat Growth Fund", site.Html);
            Assert.Contains("Indian Rupee[INR]", site.Html);

            await site.Post(new() { ["btnAdd"] = "Add" });
            Assert.Contains("IFSGrid$EF$txtName", site.Html);
            Assert.DoesNotContain("data-tab-name=\"IFS\"", site.Html);   // addnew hides the IFS tab
            // The USD code comes back shown as its name with the code in brackets.
            await site.PostBack("IFSGrid", "UPDATE", new()
            {
                ["IFSGrid$EF$txtName"] = Name, ["IFSGrid$EF$txtCode"] = "ITF9", ["IFSGrid$EF$txtDOInc"] = "05-06-2020",
                ["IFSGrid$EF$txtFace_Value"] = "10", ["IFSGrid$EF$txtCurrency"] = "USD", ["IFSGrid$EF$txtUnits_Issued"] = "1000",
                ["IFSGrid$EF$txtFund_Invested"] = "10000", ["IFSGrid$EF$txtFund_Value"] = "12500", ["IFSGrid$EF$TextCurrent_NAV"] = "12.5",
            });
            Assert.Contains(Name, site.Html);
            Assert.Contains("US Dollar[USD]", site.Html);
            Assert.Contains("05-06-2020", site.Html);
            // The id found by name, NAV and creating user is passed to the delete callback as
            // CB|Delete~id.
            object id = Db.Scalar("select IFS_ID from Master_IFS where IFS_Name = @n and IFS_NAV = 12.5 and IFS_CreateUser = 1", ("n", Name));
            Assert.NotNull(id);

            await site.PostBack("IFSGrid", "CB|Delete~" + id);
            Assert.Equal(0L, Db.Scalar("select count(*) from Master_IFS where IFS_Name = @n", ("n", Name)));
            Assert.DoesNotContain(Name, site.Html);
            Assert.Contains("Bharat Growth Fund", site.Html);
        }

        [Fact]
        public async Task ExportsTheGridAndTheClientInformation()
        {
            var site = await Site.SignIn();
            string[] extensions = { "pdf", "xls", "rtf", "csv" };
            // The posted value i picks the format, and extensions must follow the same order: 0
            // pdf, 1 xls, 2 rtf, 3 csv. The page is reloaded every round because the previous
            // response is a file, not the page.
            for (int i = 0; i < 4; i++)
            {
                await site.Get("management/IFS.aspx");
                await site.Post(new() { ["cmbExport"] = i.ToString() });
                Assert.Contains("." + extensions[i], site.Response.Content.Headers.ContentDisposition.FileName);
                Assert.Contains("Bharat Growth Fund", Encoding.UTF8.GetString(site.Body));
            }

            await site.Get("management/IFS.aspx");
            // The ALL callback only reports Export in cpIsSpData; the workbook itself comes from
            // the Excel button post that follows.
            await site.PostBack("IFSGrid", "CB|ClientInfo~ALL");
            Assert.Contains("o[\"cpIsSpData\"]=\"Export\"", site.Html);
            await site.Post(new() { ["btnExcelExport"] = "Excel" });
            Assert.StartsWith("ClientInfo_", site.Response.Content.Headers.ContentDisposition.FileName);
            string sheet = Sheet(site.Body);
            Assert.Contains("Demo Securities Ltd - NSE-CM", sheet);
            Assert.Contains("Asha Mehta", sheet);
            Assert.Contains("Sunrise Traders Pvt Ltd", sheet);

            await site.Get("management/IFS.aspx");
            await site.PostBack("IFSGrid", "CB|ClientInfo~NOSUCH");
            Assert.Contains("o[\"cpIsSpData\"]=\"NoData\"", site.Html);
        }

        static string Sheet(byte[] xlsx)
        {
            using var zip = new ZipArchive(new MemoryStream(xlsx));
            // GetEntry returns null when the archive has no such entry, so a workbook without a
            // first sheet fails here.
            using var reader = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open());
            return reader.ReadToEnd();
        }
    }
}

/*
 * Exercises the client-related QBR report page: Clients seeds a run of clients under an id prefix,
 * Show posts the grid's Show callback with a date range and a topic, and the tests read the
 * returned HTML. One test checks the registration and dormancy topics, the empty-result message
 * and the four export formats. The other checks that a large result is held for an Excel export
 * instead of being drawn in the grid, the Branch callback's quoting, and the return to sign-in
 * after the session ends. Each test removes its rows in a finally by calling Clients with a count
 * of zero.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    public class QbrClientRelatedTests
    {
        const string Page = "management/frmNSECM_QBR_ClientRelated.aspx";

        /// <summary>
        /// Deletes every trade, exchange link and contact whose id starts with the prefix, then
        /// inserts count clients registered on the given date; with count 0 it only cleans up,
        /// which is how the finally blocks use it.
        /// </summary>
        static void Clients(string prefix, string name, int count, string registered)
        {
            // The || concatenation builds a LIKE pattern such as 'QBD%' from the parameter; trades
            // and exchange rows are removed before the contacts they name.
            Db.Execute("delete from trans_CustomerTrades where CustomerTrades_CustomerID like @p || '%'", ("p", prefix));
            Db.Execute("delete from tbl_master_contactExchange where crg_cntId like @p || '%'", ("p", prefix));
            Db.Execute("delete from tbl_master_contact where cnt_internalId like @p || '%'", ("p", prefix));
            for (int i = 1; i <= count; i++)
            {
                // D7 pads the counter to seven digits, so prefix QBD and i = 2 give QBD0000002,
                // the client given a trade in the first test.
                string id = prefix + i.ToString("D7");
                Db.Execute("insert into tbl_master_contact (cnt_internalId, cnt_firstName, cnt_UCC, cnt_contactType, cnt_legalStatus, cnt_RegistrationDate)"
                    + " values (@id, @n, @id, 'Client', 1, @d::timestamp)", ("id", id), ("n", name + " " + i), ("d", registered));
                Db.Execute("insert into tbl_master_contactExchange values (@id, 'COR0000001', 'NSE-CM', @id, @d::timestamp)", ("id", id), ("d", registered));
            }
        }

        /// <summary>
        /// ddltopic takes a zero-based index, so topic 1 posts 0; legal status is fixed at 1 and
        /// the dormancy window at 30 days.
        /// </summary>
        static Task<string> Show(Site site, int topic, string from, string to) =>
            site.PostBack("grdReportQuery", "CB|Show", new()
            {
                ["ASPxDateEdit1"] = from, ["ASPxDateEdit2"] = to, ["cmbLegalStatus"] = "1",
                ["txtdormantday"] = "30", ["ddltopic"] = (topic - 1).ToString(),
            });

        [Fact]
        public async Task EachTopicListsItsClientsAndTheGridExports()
        {
            Clients("QBD", "QBR Dormant", 2, "2030-01-10");
            Db.Execute("insert into trans_CustomerTrades (CustomerTrades_CompanyID, CustomerTrades_ExchangeSegment, CustomerTrades_TradeDate,"
                + " CustomerTrades_CustomerID, CustomerTrades_ProductID, CustomerTrades_BuySell, CustomerTrades_Quantity, CustomerTrades_Price)"
                + " values ('COR0000001', 11, '2031-03-10', 'QBD0000002', 1, 'B', 1, 100)");
            try
            {
                var site = await Site.SignIn();
                await site.Get(Page);
                // The page's first load carries the segment ids and names into its form.
                Assert.Contains("name=\"HdnBranch\" value=\"11,14\"", site.Html);
                Assert.Contains("NSE-CM,BSE-CM", site.Html);

                await Show(site, 1, "01-01-2026", "31-03-2026");
                Assert.Contains("Asha Mehta", site.Html);
                Assert.DoesNotContain("Ravi Kumar", site.Html);

                // No trade in the 30 days up to 15-03-2031: the first client, not the second (traded 10-03-2031).
                await Show(site, 2, "01-01-2031", "15-03-2031");
                Assert.Contains("QBR Dormant 1", site.Html);
                Assert.DoesNotContain("QBR Dormant 2", site.Html);
                // With the end date at 15-04-2031 the window reaches back only to 16-03-2031, so
                // the 10-03-2031 trade falls outside it and the second client counts as dormant
                // too.
                await Show(site, 2, "01-01-2031", "15-04-2031");
                Assert.Contains("QBR Dormant 2", site.Html);

                await Show(site, 1, "01-01-1990", "31-01-1990");
                Assert.Contains("No Data Found!!!", site.Html);

                string[] extensions = { "pdf", "xls", "rtf", "csv" };
                // The cmbExport index picks the format, 0 to 3 matching pdf, xls, rtf and csv; the
                // page is reloaded and the query re-run before each export so every export starts
                // from a fresh grid.
                for (int i = 0; i < 4; i++)
                {
                    await site.Get(Page);
                    await Show(site, 1, "01-01-2026", "31-03-2026");
                    await site.Post(new() { ["cmbExport"] = i.ToString() });
                    Assert.Contains("." + extensions[i], site.Response.Content.Headers.ContentDisposition.FileName);
                    // Reading the raw bytes as UTF-8 text is enough to find the client's name in
                    // each format's output.
                    Assert.Contains("Asha Mehta", Encoding.UTF8.GetString(site.Body));
                }
            }
            finally { Clients("QBD", "", 0, null); }
        }

        [Fact]
        public async Task ThirtyOneRowsComeAsExcelAndTheCallbackQuotesThePickedList()
        {
            // Thirty-one clients on one date make the callback answer cpExcel = Y and leave their
            // rows out of the grid.
            Clients("QBX", "QBR Bulk", 31, "2002-02-02");
            try
            {
                var site = await Site.SignIn();
                await site.Get(Page);
                await Show(site, 1, "02-02-2002", "02-02-2002");
                Assert.Contains("o[\"cpExcel\"]=\"Y\"", site.Html);
                Assert.DoesNotContain("QBR Bulk 1", site.Html);
                await site.Post(new() { ["btnExport"] = "Excel" });
                Assert.EndsWith(".xlsx", site.Response.Content.Headers.ContentDisposition.FileName);
                // An .xlsx is a zip archive; the first worksheet's XML must hold all 31 names and
                // the report's heading.
                using var zip = new ZipArchive(new MemoryStream(site.Body));
                string sheet = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()).ReadToEnd();
                Assert.Equal(31, Regex.Matches(sheet, "QBR Bulk \\d+").Count);
                Assert.Contains("Clients registered between the dates", sheet);

                // A later query of a few rows leaves nothing for the Excel export to send.
                await site.Get(Page);
                await Show(site, 1, "03-02-2002", "03-02-2002");
                // The few-row query replaces the held result, so the export answers with a page
                // and no attachment header.
                await site.Post(new() { ["btnExport"] = "Excel" });
                Assert.Null(site.Response.Content.Headers.ContentDisposition);

                await site.Get(Page);
                // A page callback whose items are text;value pairs separated by commas; the answer
                // quotes each item's text after the Branch~ tag, so a;1,b;2 gives 'a','b'.
                await site.Post(new() { ["__CALLBACKID"] = "__Page", ["__CALLBACKPARAM"] = "Branch~a;1,b;2" });
                Assert.EndsWith("Branch~'a','b'", site.Html);

                await site.Get(Page);
                site.EndSession();
                await Show(site, 1, "02-02-2002", "02-02-2002");
                Assert.EndsWith("/Login.aspx", site.Url.AbsolutePath);
            }
            finally { Clients("QBX", "", 0, null); }
        }
    }
}

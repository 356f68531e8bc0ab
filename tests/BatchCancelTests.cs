/*
 * Drives the batch cancel page once per DP value through a signed-in Site, with SQL seeding rows
 * beforehand and checking them afterwards. The cancel theory lists one date, checks that an empty
 * selection only alerts, then cancels one batch and checks its status, reason and slips. The print
 * theory posts the grid's Print and Download commands by row index. Every step acts on the page
 * the previous Get or Post left, so the calls must keep their order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    // management/batch_cancel.aspx?DP=NSDL or CDSL. The cancel test makes its own batches 7001-7003
    // (NSDL) and 8001-8003 (CDSL); print and download read the seed batches of db/dp_batches.sql.
    public class BatchCancelTests
    {
        /// <summary>
        /// Only "NSDL" picks the NSDL table; any other string, "CDSL" included, picks the CDSL one.
        /// </summary>
        static string Table(string dp) => dp == "NSDL" ? "Trans_NsdlBatch" : "Trans_CdslBatch";

        // An NSDL batch file line with the fields where the page reads them.
        static string BatchLine(int line, string client, string isin, int quantity, string slip) =>
            "IN300999" + line.ToString("D6") + "904" + "01062026" + client + isin + quantity.ToString("D12") + "000" + new string(' ', 68) + slip.PadRight(20);

        /// <summary>
        /// With b = 7000 the rows are 7001, open on the listed date, 7002 with status 2 on that
        /// date, and 7003, open on the next date, so only 7001 may appear in the listing.
        /// </summary>
        [Theory]
        [InlineData("NSDL", 7000)]
        [InlineData("CDSL", 8000)]
        public async Task ListingADateShowsItsOpenBatchesAndCancellingOneFreesItsSlips(string dp, int b)
        {
            string t = Table(dp), p = dp == "NSDL" ? "NsdlBatch_" : "CdslBatch_";
            // Deleting the three numbers first lets the theory run again after a previous run has
            // left b+1 cancelled.
            Db.Execute($"delete from {t} where {p}Number between {b + 1} and {b + 3}");
            Db.Execute($"insert into {t} ({p}Number, {p}DetailRecords, {p}UploadDateTime, {p}Status) values" +
                $" ({b + 1}, 2, '2026-06-01 09:30', 1), ({b + 2}, 1, '2026-06-01 10:00', 2), ({b + 3}, 1, '2026-06-02 10:00', 1)");
            // Both slip tables are cleared by prefix in each run, because the checks after the
            // cancel count rows in both; 'T70%' covers T7001 and T7002.
            Db.Execute("delete from Trans_nsdlOffline where NsdlOffline_SlipNumber like 'T70%'");
            Db.Execute("delete from Trans_CdslOffline where CdslOffline_SlipNumber like 'T80%'");
            // These slips belong to batch 7001 in either run, so in the CDSL run they never match
            // b+1 = 8001.
            Db.Execute("insert into Trans_nsdlOffline (NsdlOffline_DPID, NsdlOffline_ClientID, NsdlOffline_SlipNumber, NsdlOffline_ISIN, NsdlOffline_Quantity, NsdlOffline_BatchNumber)" +
                " values ('IN300999', '10000001', 'T7001', 'INE002A01018', 100, 7001), ('IN300999', '10000002', 'T7002', 'INE009A01021', 5, 7001)");
            Db.Execute("insert into Trans_CdslOffline (CdslOffline_DPID, CdslOffline_BenAccountNumber, CdslOffline_SlipNumber, CdslOffline_ISIN, CdslOffline_Quantity, CdslOffline_BatchNumber)" +
                " values ('12088800', '00000001', 'T8001', 'INE002A01018', 100, 8001)");

            var site = await Site.SignIn(dp);
            await site.Get("management/batch_cancel.aspx?DP=" + dp);
            await site.Post(new() { ["dtexec"] = "01-06-2026", ["Button1"] = "Show" });
            Assert.Contains($">{b + 1}<", site.Html);
            Assert.DoesNotContain($">{b + 2}<", site.Html);   // cancelled already
            Assert.DoesNotContain($">{b + 3}<", site.Html);   // another date

            // The grid generates the checkbox's full name, so it is read from the listing: the
            // first input name that ends in chb1.
            string box = Regex.Match(site.Html, "name=\"([^\"]*chb1)\"").Groups[1].Value;
            await site.Post(new() { ["txtreason"] = "none ticked", ["cmdcancel"] = "Cancel batches" });
            Assert.Equal("Select the batches to cancel", site.Alert());
            Assert.Contains($">{b + 1}<", site.Html);
            var cancel = new Dictionary<string, string> { [box] = "on", ["txtreason"] = "wrong ISIN", ["cmdcancel"] = "Cancel batches" };
            // Only the NSDL cancel also uploads a response file and the batch file it answers.
            if (dp == "NSDL")
            {
                // The response names line 2 of the batch file: slip T7002 is rejected.
                string response = "000000007001OK\n00000000700102REJ\n";
                string batch = "IN300999000000BH 010620267001\n" + BatchLine(1, "10000001", "INE002A01018", 100, "T7001") + "\n" + BatchLine(2, "10000002", "INE009A01021", 5, "T7002") + "\n";
                await site.Post(cancel, ("flout", "response.txt", Encoding.ASCII.GetBytes(response)), ("fltext", "batch.txt", Encoding.ASCII.GetBytes(batch)));
                Assert.Equal(1, Db.Scalar("select NsdlOffline_Rejected from Trans_nsdlOffline where NsdlOffline_SlipNumber = 'T7002'"));
                Assert.Equal(0, Db.Scalar("select NsdlOffline_Rejected from Trans_nsdlOffline where NsdlOffline_SlipNumber = 'T7001'"));
            }
            else
                await site.Post(cancel);
            Assert.Equal("Cancelled successfully", site.Alert());
            // Status and reason are joined with || into one scalar, so "2 wrong ISIN" checks
            // status 2 and the posted reason at once.
            Assert.Equal("2 wrong ISIN", Db.Scalar($"select {p}Status || ' ' || {p}CancelReason from {t} where {p}Number = {b + 1}"));
            // Both tables are counted whichever DP ran, so no slip row in either may keep the
            // cancelled batch number.
            Assert.Equal(0L, Db.Scalar($"select count(*) from Trans_nsdlOffline where NsdlOffline_BatchNumber = {b + 1}"));
            Assert.Equal(0L, Db.Scalar($"select count(*) from Trans_CdslOffline where CdslOffline_BatchNumber = {b + 1}"));

            await site.Post(new() { ["Button1"] = "Show" });
            Assert.DoesNotContain($">{b + 1}<", site.Html);
        }

        [Theory]
        [InlineData("NSDL", "1001", "NS0002")]
        [InlineData("CDSL", "2001", "CD0002")]
        public async Task PrintGivesThePdfOfTheBatchsSlipsAndDownloadSendsItsExportedFile(string dp, string batch, string slip)
        {
            var site = await Site.SignIn(dp);
            // Print answers with a PDF and Download with a file, so the page is fetched and the
            // date listed again before each postback. The result is the zero-based index of the
            // batch among the four-digit cells: "0" when it is listed first, "-1" when it is
            // absent.
            async Task<string> Show()
            {
                await site.Get("management/batch_cancel.aspx?DP=" + dp);
                await site.Post(new() { ["dtexec"] = "10-12-2026", ["Button1"] = "Show" });
                var numbers = Regex.Matches(site.Html, "<td>(\\d{4})</td>").Select(m => m.Groups[1].Value).ToList();
                return numbers.IndexOf(batch).ToString();
            }

            await site.PostBack("gridSummary", "Print$" + await Show());
            Assert.Equal("application/pdf", site.Response.Content.Headers.ContentType.MediaType);
            Assert.StartsWith("%PDF", site.Html);
            Assert.Contains("Demo Securities Ltd", site.Html);
            Assert.Contains(slip, site.Html);

            if (dp != "NSDL") return;   // the download takes no DP branch: once is enough
            await site.PostBack("gridSummary", "Download$" + await Show());
            Assert.Contains("NSDL_1001.txt", site.Response.Content.Headers.ContentDisposition.ToString());
            Assert.Contains(slip, site.Html);
        }
    }
}

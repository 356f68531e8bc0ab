/*
 * Drives the demat request page. Show looks an account up and fills its fields, and grid callbacks
 * add, delete, cancel and save requests, which stay in the grid until Save stores them. Request
 * builds the fields of one request around a slip number, and Rows counts the grid's data rows by
 * their class. The tests cover the unknown-account alert, the dormancy message and a save, then
 * deleting, cancelling, an empty save and an ended session.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    // management/Cdsl_Demat_Transfer.aspx on the CDSL DP segment: the dormant seed account 00000091 of
    // db/demat_transfer.sql, and the seed account 00000002.
    public class DematTransferTests
    {
        /// <summary>
        /// The drf value is stored as the slip number with a "Demat-" prefix, which the queries
        /// look for.
        /// </summary>
        static Dictionary<string, string> Request(string account, string drf) => new()
        {
            ["txtAccountNo"] = account, ["ddltran"] = "1", ["txtIsin"] = "INE002A01018", ["aspxQuantity"] = "25",
            ["txtDRFNumber"] = drf, ["txtNoOfCertificate"] = "2", ["txtDispatchDocId"] = "AWB1", ["txtDispatchName"] = "Courier",
        };

        static int Rows(string html) => Regex.Matches(html, "class=\"dxgvDataRow\"").Count;

        [Fact]
        public async Task ShowFillsTheAccountAndSaveStoresTheAddedRequest()
        {
            Db.Execute("delete from Trans_DematRequests where DematRequests_SlipNumber = 'Demat-T901'");
            var site = await Site.SignIn("CDSL");
            await site.Get("management/Cdsl_Demat_Transfer.aspx");

            await site.Post(new() { ["txtAccountNo"] = "99999999", ["btnSave"] = "Show" });
            Assert.Equal("Record Not Exist", site.Alert());

            await site.Post(new() { ["txtAccountNo"] = "00000091", ["btnSave"] = "Show" });
            var fields = site.Fields();
            // The client field joins the DP id and the account: 12088800 + 00000091 gives
            // 1208880000000091.
            Assert.Equal("1208880000000091", fields["txtClient"]);
            Assert.Equal(779.75m, decimal.Parse(fields["txtBal"]));
            Assert.Contains("Mohan Rao", site.Html);
            // The expected day count comes from the database's current date, so the check does not
            // depend on the test machine's clock.
            int days = Convert.ToInt32(Db.Scalar("select current_date - date '2026-02-10'"));
            Assert.Contains("This Account is Dormant for " + days + " Days", site.Html);

            // Cancel first empties the grid of any requests it already holds before adding.
            await site.PostBack("DetailsGrid", "CB|Cancel");
            await site.PostBack("DetailsGrid", "CB|Add", Request("00000091", "T901"));
            Assert.Equal(1, Rows(site.Html));
            await site.PostBack("DetailsGrid", "CB|Save");
            // The save message arrives as the grid's cpsavemsg callback property in the response
            // script.
            Assert.Contains("\"cpsavemsg\"]=\"Successfully saved\"", site.Html);
            Assert.Equal(0, Rows(site.Html));
            // Quantity 25 reads back as 25.000, with three decimals.
            Assert.Equal("CDSL 12088800 00000091 INE002A01018 25.000 2",
                Db.Scalar("select concat_ws(' ', DematRequests_Segment, DematRequests_DPID, DematRequests_BenAccountNumber, DematRequests_ISIN," +
                          " DematRequests_Quantity, DematRequests_NoOfCertificates) from Trans_DematRequests where DematRequests_SlipNumber = 'Demat-T901'"));
        }

        [Fact]
        public async Task DeletingARequestLeavesTheOtherAndCancelDropsThemAll()
        {
            var site = await Site.SignIn("CDSL");
            await site.Get("management/Cdsl_Demat_Transfer.aspx");
            await site.Post(new() { ["txtAccountNo"] = "00000002", ["btnSave"] = "Show" });
            await site.PostBack("DetailsGrid", "CB|Cancel");
            await site.PostBack("DetailsGrid", "CB|Add", Request("00000002", "T902"));
            await site.PostBack("DetailsGrid", "CB|Add", Request("00000002", "T903"));
            Assert.Equal(2, Rows(site.Html));

            // DEL|1 removes T902, the first request added, and leaves T903.
            await site.PostBack("DetailsGrid", "DEL|1");
            Assert.Equal(1, Rows(site.Html));
            Assert.Contains("Demat-T903", site.Html);
            Assert.DoesNotContain("Demat-T902", site.Html);

            await site.PostBack("DetailsGrid", "CB|Cancel");
            Assert.Equal(0, Rows(site.Html));
            await site.PostBack("DetailsGrid", "CB|Save");
            Assert.Contains("\"cpsavemsg\"]=\"No data exists\"", site.Html);
            await site.Post(new() { ["btnSave"] = "Show" });
            Assert.Equal(0, Rows(site.Html));   // Show lists the entered requests: none are left

            site.EndSession();
            await site.Get("management/Cdsl_Demat_Transfer.aspx");
            Assert.True(site.Response.IsSuccessStatusCode);
            // After the session ends, this page still answers with success and a SignOff script
            // instead of redirecting to Login.aspx.
            Assert.Contains("<script>SignOff();</script>", site.Html);
        }
    }
}

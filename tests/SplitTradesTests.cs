/*
 * Drives the split trades page on the seed rows. The grid's Show callback is posted with a client
 * or a trade category picked and the listed trades are checked; a callback on cmbcalback carrying
 * a trade's id must clear that trade's lock. The second test posts a page callback of picked items
 * and checks their ids come back quoted.
 */
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    // management/splittrades.aspx on the split-trade seed rows (db/split_trades.sql): ST1001 and ST1002
    // of client CLA0000001, ST1003 of CLA0000002, on NSE-CM settlement 2026240 N.
    public class SplitTradesTests
    {
        [Fact]
        public async Task ShowListsTheChosenClientsOrCategorysTradesAndPickingATradeReleasesItsLock()
        {
            var site = await Site.SignIn("NSE-CM");
            await site.Get("management/splittrades.aspx");
            Assert.Contains("10-12-2026", site.Html);   // the settlement's end date

            await site.PostBack("grdSplittrades", "CB|Show", new() { ["txtClient_hidden"] = "'CLA0000001'" });
            Assert.Contains("ST1001", site.Html);
            Assert.Contains("ST1002", site.Html);
            Assert.DoesNotContain("ST1003", site.Html);

            // ALL as the client, with the first category box dropped and SQ ticked, shows ST1002
            // but not ST1001.
            await site.PostBack("grdSplittrades", "CB|Show", new() { ["txtClient_hidden"] = "ALL", ["chktradecategory$0"] = null, ["chktradecategory$2"] = "SQ" });
            Assert.Contains("ST1002", site.Html);
            Assert.DoesNotContain("ST1001", site.Html);

            await site.PostBack("grdSplittrades", "CB|Show", new() { ["chktradecategory$0"] = "ALL", ["chktradecategory$2"] = null });
            Assert.Contains("ST1001", site.Html);
            Assert.Contains("ST1003", site.Html);

            // The lock is set directly first, so the callback's effect shows as a null flag rather
            // than a false one.
            Db.Execute("update trans_CustomerTrades set CustomerTrades_IsLocked = true where CustomerTrades_TradeNumber = 'ST1003'");
            object id = Db.Scalar("select CustomerTrades_ID from trans_CustomerTrades where CustomerTrades_TradeNumber = 'ST1003'");
            await site.PostBack("cmbcalback", "CB|" + id);
            Assert.Equal(true, Db.Scalar("select CustomerTrades_IsLocked is null from trans_CustomerTrades where CustomerTrades_ID = @id", ("id", id)));
        }

        [Fact]
        public async Task TheScripByClientCallbackAnswersThePickedItemsIdsQuoted()
        {
            var site = await Site.SignIn("NSE-CM");
            await site.Get("management/splittrades.aspx");
            // Items are separated by commas; each item's part before the hyphen is quoted, so
            // A-1;Asha Mehta gives 'A'.
            await site.Post(new() { ["__CALLBACKID"] = "__Page", ["__CALLBACKPARAM"] = "ScripRespectToClient~A-1;Asha Mehta,B-2;Ravi Kumar" });
            Assert.Contains("ScripRespectToClient~'A','B'", site.Html);
        }
    }
}

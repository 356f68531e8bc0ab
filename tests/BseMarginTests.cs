/*
 * Imports a margin file through the import page, signing in afresh on each call, then counts the
 * stored rates with SQL for one company, segment and date, plus any extra condition given. The
 * tests cover a second import replacing a date's rates, a file refused for a bad date, and an
 * empty file.
 */
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    public class BseMarginTests
    {
        static async Task<Site> Import(string text)
        {
            var site = await Site.SignIn("BSE-CM");
            await site.Get("management/ImportMargin_BSECOMM.aspx");
            await site.Post(new() { ["BtnSave"] = "Import" }, ("MarketStatsSelectFile", "bsecomm_margin.csv", Encoding.ASCII.GetBytes(text)));
            return site;
        }

        // The rates stored for the signed-in company and segment (BSE-CM is its row 14) on that date.
        static object Rates(string date, string extra = "") => Db.Scalar("select count(*) from Trans_MarginBSECOMM where MarginBSECOMM_CompanyID = 'COR0000001'"
            + " and MarginBSECOMM_ExchangeSegment = 14 and MarginBSECOMM_Date = @date::date" + extra, ("date", date));

        /// <summary>
        /// The second import has one line for the same date, and the count drops from 2 to 1 with
        /// the new rate 7, so an import replaces its date's rows rather than adding to them.
        /// </summary>
        [Fact]
        public async Task TheFileStoresItsRatesAndASecondImportOfItsDateReplacesThem()
        {
            Db.Execute("delete from Trans_MarginBSECOMM where MarginBSECOMM_Date = '2031-01-17'");
            var site = await Import("17-01-2031,GOLDM05FEB2031,6.5,1\r\n17-01-2031,SILVERM28FEB2031,7.25,1.5\r\n");
            Assert.Equal("Margin File Imported Successfully!", site.Alert());
            Assert.Equal(2L, Rates("2031-01-17"));
            Assert.Equal(1L, Rates("2031-01-17", " and MarginBSECOMM_Contract = 'SILVERM28FEB2031' and MarginBSECOMM_InitialMargin = 7.25 and MarginBSECOMM_ELM = 1.5"));

            site = await Import("17-01-2031,GOLDM05FEB2031,7,1\r\n");
            Assert.Equal("Margin File Imported Successfully!", site.Alert());
            Assert.Equal(1L, Rates("2031-01-17"));
            Assert.Equal(1L, Rates("2031-01-17", " and MarginBSECOMM_Contract = 'GOLDM05FEB2031' and MarginBSECOMM_InitialMargin = 7"));
        }

        [Fact]
        public async Task AFileTheImportRejectsShowsTheErrorAndLeavesNoCopy()
        {
            Db.Execute("delete from Trans_MarginBSECOMM where MarginBSECOMM_Date = '2031-01-18'");
            // The second line's day 32 does not exist; the whole file is refused, so even the
            // valid first line's date keeps no rows.
            var site = await Import("18-01-2031,GOLDM05FEB2031,6.5,1\r\n32-01-2031,SILVERM28FEB2031,7.25,1.5\r\n");
            Assert.Contains("out of range", site.Alert());
            Assert.Empty(Uploads.Left("bsecomm_margin.csv"));
            Assert.Equal(0L, Rates("2031-01-18"));
        }

        [Fact]
        public async Task AnEmptyFileGivesTheBlankFileAlertAndStoresNothing()
        {
            // The whole table is counted before and after, since an empty file carries no date to
            // check.
            object before = Db.Scalar("select count(*) from Trans_MarginBSECOMM");
            var site = await Import("");
            Assert.Equal("Selected File Cannot Be Blank!", site.Alert());
            Assert.Equal(before, Db.Scalar("select count(*) from Trans_MarginBSECOMM"));
        }
    }
}

/*
 * Uploads ISIN master files through the import page, with or without the commodity checkbox, and
 * counts the stored rows with SQL. Count takes a comma-separated list that string_to_array splits,
 * so one parameter can match several numbers. The tests cover the commodity filter and the update
 * of a known ISIN, an upload after the session ended, and a file of another layout.
 */
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    public class CdslIsinMasterTests
    {
        static async Task Import(Site site, string fileName, string text, bool commodities)
        {
            await site.Get("management/cdslISINMaster.aspx");
            await site.Post(new() { ["CheckBox1"] = commodities ? "on" : null, ["BtnSave"] = "Import" }, ("OFDSelectFile", fileName, Encoding.ASCII.GetBytes(text)));
        }

        static object Count(string isins) => Db.Scalar("select count(*) from Master_CDSLISIN where CDSLISIN_Number = any(string_to_array(@isins, ','))", ("isins", isins));

        [Fact]
        public async Task TheFileStoresItsIsinsKeepsCommoditiesOnlyWhenCheckedAndUpdatesAKnownIsin()
        {
            const string isins = "INTEST000171,INTEST000172,INTEST000173";
            Db.Execute("delete from Master_CDSLISIN where CDSLISIN_Number = any(string_to_array(@isins, ','))", ("isins", isins));
            var site = await Site.SignIn("CDSL");
            string file = "INTEST000171,ALPHA LTD,EQUITY,ACTIVE,10\r\nINTEST000172,BETA LTD,EQUITY,ACTIVE,1\r\nINTEST000173,GOLD WR,COMMODITY,ACTIVE,1\r\n";

            // With the box unticked, the COMMODITY line is skipped: two of the three numbers are
            // stored.
            await Import(site, "isin_a.txt", file, false);
            Assert.Contains("File isin_a.txt Successfully Updated", site.Html);
            Assert.Empty(Uploads.Left("isin_a.txt"));
            Assert.Equal(2L, Count(isins));
            Assert.Equal(0L, Count("INTEST000173"));

            // Re-importing the same file with the box ticked stores the third line and the count
            // reaches exactly 3, so the two rows already stored are not duplicated.
            await Import(site, "isin_a.txt", file, true);
            Assert.Equal(3L, Count(isins));

            // A known number is updated in place: the count stays 3 while its name changes.
            await Import(site, "isin_b.txt", "INTEST000171,ALPHA NEW LTD,EQUITY,ACTIVE,10\r\n", true);
            Assert.Contains("File isin_b.txt Successfully Updated", site.Html);
            Assert.Equal(3L, Count(isins));
            Assert.Equal("ALPHA NEW LTD", Db.Scalar("select CDSLISIN_Name from Master_CDSLISIN where CDSLISIN_Number = 'INTEST000171'"));
        }

        [Fact]
        public async Task AnUploadAfterTheSessionEndedGoesToSignInAndStoresNothing()
        {
            Db.Execute("delete from Master_CDSLISIN where CDSLISIN_Number = 'INTEST000175'");
            var site = await Site.SignIn("CDSL");
            await site.Get("management/cdslISINMaster.aspx");
            // The session ends after the page has loaded, so the upload still carries the page's
            // form but lands on the sign-in page.
            site.EndSession();
            await site.Post(new() { ["BtnSave"] = "Import" }, ("OFDSelectFile", "isin_late.txt", Encoding.ASCII.GetBytes("INTEST000175,EPSILON LTD,EQUITY,ACTIVE,10\r\n")));
            Assert.EndsWith("/Login.aspx", site.Url.AbsolutePath);
            Assert.Empty(Uploads.Left("isin_late.txt"));
            Assert.Equal(0L, Count("INTEST000175"));
        }

        [Fact]
        public async Task AFileOfAnotherLayoutShowsTheFormatMessageAndStoresNothing()
        {
            Db.Execute("delete from Master_CDSLISIN where CDSLISIN_Number = 'INTEST000174'");
            var site = await Site.SignIn("CDSL");
            // The second line has three fields where the first has five; the whole file is
            // refused, its valid first line included.
            await Import(site, "isin_c.txt", "INTEST000174,DELTA LTD,EQUITY,ACTIVE,10\r\nIN300999,10000001,Y\r\n", true);
            Assert.Contains("File Format is different", site.Html);
            Assert.Equal(0L, Count("INTEST000174"));
        }
    }
}

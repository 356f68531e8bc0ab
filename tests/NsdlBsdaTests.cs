/*
 * Drives the BSDA flag import page through Site with a small three-line CSV and checks the effect
 * in the database through Db. The signed-in segment decides which client master gets its flag set;
 * the page alerts the count of updated accounts and lists the account it could not match. Other
 * cases cover an upload after the session has ended, a flag too long for its column, and the debug
 * setting that makes the import write its exec text to a file. Uploads.Left confirms that a
 * refused upload leaves no copy behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    public class NsdlBsdaTests
    {
        // The file names two accounts this test makes (flagged N) and one the master does not hold.
        static async Task<Site> Import(string segment, string dp, string fileName, string flag = "Y")
        {
            // Both masters are reset to the two accounts with flag N, so each run starts from the
            // same state and a count of Y rows shows which master the import touched.
            Db.Execute("delete from Master_NsdlClients where NsdlClients_BenAccountID in ('80000081', '80000082')");
            Db.Execute("delete from Master_CDSLClients where CdslClients_BenAccountNumber in ('80000081', '80000082')");
            Db.Execute("insert into Master_NsdlClients (NsdlClients_DPID, NsdlClients_BenAccountID, NsdlClients_BSDA) values ('IN300999', '80000081', 'N'), ('IN300999', '80000082', 'N')");
            Db.Execute("insert into Master_CDSLClients (CDSLClients_DPID, CdslClients_BenAccountNumber, cdslclients_boid, CdslClients_BSDA) values"
                + " ('12088800', '80000081', '1208880080000081', 'N'), ('12088800', '80000082', '1208880080000082', 'N')");
            var site = await Site.SignIn(segment);
            await site.Get("management/NSDLBSDA.aspx");
            // The first row's flag comes from the caller, so a value such as "Yes" can be fed into
            // the one-letter column; the third account exists in neither master.
            string file = dp + ",80000081," + flag + "\r\n" + dp + ",80000082,Y\r\n" + dp + ",80000089,Y\r\n";
            // Post keeps the page's view state and sends the bytes as a multipart part named
            // OFDSelectFile, as the browser's file field would.
            await site.Post(new() { ["BtnSave"] = "Import" }, ("OFDSelectFile", fileName, Encoding.ASCII.GetBytes(file)));
            return site;
        }

        [Fact]
        public async Task AnNsdlFileFlagsTheKnownAccountsAlertsTheCountAndListsTheUnknownOne()
        {
            var site = await Import("NSDL", "IN300999", "bsda_nsdl.csv");
            Assert.Equal("2 Accounts Updated Successfully", site.Alert());
            Assert.Equal(2L, Db.Scalar("select count(*) from Master_NsdlClients where NsdlClients_BenAccountID in ('80000081', '80000082') and NsdlClients_BSDA = 'Y'"));
            // The CDSL copies of the same accounts keep N, so on the NSDL segment only the NSDL
            // master changes.
            Assert.Equal(0L, Db.Scalar("select count(*) from Master_CDSLClients where CdslClients_BenAccountNumber in ('80000081', '80000082') and CdslClients_BSDA = 'Y'"));
            Assert.Contains("<td>80000089</td>", site.Html);
            Assert.Contains("HideShowGrid('1')", site.Html);
        }

        [Fact]
        public async Task OnTheCdslSegmentTheCdslMasterIsFlagged()
        {
            var site = await Import("CDSL", "12088800", "bsda_cdsl.csv");
            Assert.Equal("2 Accounts Updated Successfully", site.Alert());
            Assert.Equal(2L, Db.Scalar("select count(*) from Master_CDSLClients where CdslClients_BenAccountNumber in ('80000081', '80000082') and CdslClients_BSDA = 'Y'"));
            Assert.Equal(0L, Db.Scalar("select count(*) from Master_NsdlClients where NsdlClients_BenAccountID in ('80000081', '80000082') and NsdlClients_BSDA = 'Y'"));
        }

        [Fact]
        public async Task AnUploadAfterTheSessionEndedGoesToSignInAndAFileTheImportRejectsIsReportedAndRemoved()
        {
            var site = await Site.SignIn("NSDL");
            await site.Get("management/NSDLBSDA.aspx");
            // The cookies expire after the page loaded, so the post still carries the page's
            // fields but no session.
            site.EndSession();
            await site.Post(new() { ["BtnSave"] = "Import" }, ("OFDSelectFile", "bsda_late.aspx", Encoding.ASCII.GetBytes("IN300999,80000081,Y\r\n")));
            Assert.EndsWith("/Login.aspx", site.Url.AbsolutePath);
            // Left matches the name's stem with any extension, so no bsda_late file of any kind
            // may remain in either upload folder.
            Assert.Empty(Uploads.Left("bsda_late.aspx"));

            // "Yes" where the flag takes one letter: the procedure fails.
            site = await Import("NSDL", "IN300999", "bsda_yes.csv", "Yes");
            Assert.Contains("value too long", site.Alert());
            Assert.Empty(Uploads.Left("bsda_yes.csv"));
        }

        [Fact]
        public async Task TheDebugSettingWritesTheExecTextToServerDebugging()
        {
            // Climbs from the test binaries' folder to the site's source tree, where the test
            // expects the debug file.
            string folder = Path.Combine(AppContext.BaseDirectory, "../../../../src/ExportFiles/ServerDebugging");
            var before = Directory.GetFiles(folder, "Import_NSDL_BSDA*.txt");
            // The setting is keyed by the DP id and removed in the finally, so a failing import
            // still leaves the table as before.
            Db.Execute("insert into Config_globalSettings values ('GS_DEBUGSTATE', 'IN300999', '1')");
            try { await Import("NSDL", "IN300999", "bsda_debug.csv"); }
            finally { Db.Execute("delete from Config_globalSettings where GlobalSettings_Name = 'GS_DEBUGSTATE' and GlobalSettings_segmentID = 'IN300999'"); }
            // Single requires exactly one new file compared with the snapshot taken before the
            // import.
            string written = Directory.GetFiles(folder, "Import_NSDL_BSDA*.txt").Except(before).Single();
            Assert.StartsWith("exec Import_NSDL_BSDA @Segment='9', @CompanyID='COR0000001', @FilePath=", File.ReadAllText(written));
            File.Delete(written);
        }
    }
}

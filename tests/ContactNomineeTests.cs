/*
 * Opens a seed contact's nominee page through the contact-opening redirect, fills nominees by
 * postbacks, saves, and reads the stored row with SQL. Open deletes the contact's nominee row
 * before signing in, so each test starts without nominees. CheckTwo's postbacks fill the nominee
 * lists that the saved values are chosen from. The tests cover saving two nominees and reloading
 * them, four refused saves that store nothing, and removing the row by unchecking every nominee.
 */
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    // Contact_Nominee.aspx, opened for a seed contact through OpenContact.aspx. Each test uses its own
    // contact and clears its nominee row first.
    public class ContactNomineeTests
    {
        /// <summary>
        /// The user name also serves as the password; the assertion makes sure the redirect reached
        /// the nominee page before any test step runs.
        /// </summary>
        static async Task<Site> Open(string contact, string user = "admin")
        {
            Db.Execute("delete from tbl_master_contactNominee where Nominee_CntInternalId = @c", ("c", contact));
            var site = await Site.SignIn("NSE-CM", user, user);
            await site.Get("management/OpenContact.aspx?id=" + contact);
            Assert.EndsWith("/management/Contact_Nominee.aspx", site.Url.AbsolutePath);
            return site;
        }

        static object Stored(string contact, string column)
        {
            return Db.Scalar("select " + column + " from tbl_master_contactNominee where Nominee_CntInternalId = @c", ("c", contact));
        }

        // Checks the first two nominees (each check posts back and fills that nominee's lists).
        static async Task CheckTwo(Site site)
        {
            // Nominee 2 is checked after nominee 1, each on the page the previous postback
            // returned.
            await site.PostBack("chkNominee1", "", new() { ["chkNominee1"] = "on" });
            await site.PostBack("chkNominee2", "", new() { ["chkNominee2"] = "on" });
        }

        [Fact]
        public async Task SavesTwoNomineesAndShowsThemWhenReopened()
        {
            var site = await Open("CLA0000001");
            Assert.Contains("Asha Mehta", site.Html);
            await CheckTwo(site);
            // Country 1 (India) reloads the states, state 1 (Maharashtra) the cities.
            await site.PostBack("CmbNomineeCountry1", "", new() { ["CmbNomineeCountry1"] = "1" });
            Assert.Contains(">Maharashtra</option>", site.Html);
            await site.PostBack("cmbNomineeState1", "", new() { ["cmbNomineeState1"] = "1" });
            Assert.Contains(">Pune</option>", site.Html);
            // Shares 60 and 40 add up to exactly 100; nominee 1 uses ID type 2 and nominee 2 ID
            // type 1.
            await site.Post(new()
            {
                ["txtNomenee1"] = "Kiran Mehta", ["txtShareNominee1"] = "60", ["CmbNomineeRelation1"] = "2", ["cmbNomineeCity1"] = "2",
                ["CmbNomineeID1"] = "2", ["txtNomineeID1"] = "ABCPK1111K",
                ["txtNomenee2"] = "Meena Mehta", ["txtShareNominee2"] = "40", ["CmbNomineeID2"] = "1", ["txtNomineeID2"] = "PS-2231", ["btnSave"] = "Save",
            });
            Assert.Equal("Updated Succesfully", site.Alert());
            // Shares are stored as the numbers 60 and 40 and reload with two decimals, as 60.00.
            Assert.Equal(60m, Stored("CLA0000001", "Nominee_Share1"));
            Assert.Equal(40m, Stored("CLA0000001", "Nominee_Share2"));

            await site.Get("management/OpenContact.aspx?id=CLA0000001");
            var fields = site.Fields();
            Assert.Equal("on", fields["chkNominee1"]);
            Assert.Equal("on", fields["chkNominee2"]);
            // An unticked third nominee gives no key at all in the read-back fields.
            Assert.False(fields.ContainsKey("chkNominee3"));
            Assert.Equal("Kiran Mehta", fields["txtNomenee1"]);
            Assert.Equal("60.00", fields["txtShareNominee1"]);
            Assert.Equal("Meena Mehta", fields["txtNomenee2"]);
            Assert.Equal("40.00", fields["txtShareNominee2"]);
            Assert.Equal("2", fields["CmbNomineeRelation1"]);
            Assert.Equal("1", fields["CmbNomineeCountry1"]);
            Assert.Equal("1", fields["cmbNomineeState1"]);
            Assert.Equal("2", fields["cmbNomineeCity1"]);
            Assert.Equal("2", fields["CmbNomineeID1"]);
            Assert.Equal("ABCPK1111K", fields["txtNomineeID1"]);
            // This selected option is checked in the HTML, where the ampersand of its text appears
            // as &amp;.
            Assert.Contains("<option selected=\"selected\" value=\"1\">Photograph &amp; Signature</option>", site.Html);
            Assert.Equal("1", fields["CmbNomineeID2"]);
            Assert.Equal("PS-2231", fields["txtNomineeID2"]);
        }

        [Fact]
        public async Task RefusesSharesOver100AnEmptyNameAGuardianWithoutIDAndAUserWhoMayNotSave()
        {
            const string contact = "CLA0000002";
            var site = await Open(contact);
            await CheckTwo(site);
            // 60 and 50 make 110, above 100, so the save is refused and no row is written.
            await site.Post(new() { ["txtNomenee1"] = "Arun Kumar", ["txtShareNominee1"] = "60", ["txtNomenee2"] = "Usha Kumar", ["txtShareNominee2"] = "50", ["btnSave"] = "Save" });
            Assert.Equal("Nominee Share should not more than 100%.", site.Alert());
            Assert.Null(Stored(contact, "Nominee_Name1"));

            // Nominee 2's share drops to 40, so only the empty first name can cause this refusal.
            await site.Post(new() { ["txtNomenee1"] = "", ["txtShareNominee2"] = "40", ["btnSave"] = "Save" });
            Assert.Equal("Please Enter atleast one Nominee Details of 1st Nominee.", site.Alert());
            Assert.Null(Stored(contact, "Nominee_Name1"));

            // A minor's guardian with ID type PAN (2) and no PAN.
            await site.PostBack("chkNomineeMinor1", "", new() { ["txtNomenee1"] = "Arun Kumar", ["chkNomineeMinor1"] = "on" });
            await site.Post(new() { ["txtNomineeMinorGurdianName1"] = "Usha Kumar", ["CmbNomineeMinorGurdianID1"] = "2", ["btnSave"] = "Save" });
            // The expected text keeps the backslash before the apostrophe, as Alert returns it.
            Assert.Equal("Enter valid PAN for 1st Minor\\'s Guardian !", site.Alert());
            Assert.Null(Stored(contact, "Nominee_Name1"));

            // A second session signs in as viewer on the same contact; its 100% share is valid, so
            // only the missing save right can refuse it.
            var viewer = await Open(contact, "viewer");
            await viewer.PostBack("chkNominee1", "", new() { ["chkNominee1"] = "on" });
            await viewer.Post(new() { ["txtNomenee1"] = "Arun Kumar", ["txtShareNominee1"] = "100", ["btnSave"] = "Save" });
            Assert.Equal("You have no Rights to Save.", viewer.Alert());
            Assert.Null(Stored(contact, "Nominee_Name1"));

            // After the viewer's session ends, even a bare save post ends on the sign-in page.
            viewer.EndSession();
            await viewer.Post(new() { ["btnSave"] = "Save" });
            Assert.EndsWith("/Login.aspx", viewer.Url.AbsolutePath);
        }

        [Fact]
        public async Task UncheckingEveryNomineeDeletesTheStoredRow()
        {
            const string contact = "CLA0000003";
            var site = await Open(contact);
            // The stored procedure writes a one-nominee row directly, without the page, so the
            // reload shows the stored name.
            Db.Execute("select PRC_CONTACTNOMINEEINSERTUPDATEFETCH(Action => 'AddOREdit', Cnt_internalId => @c, USERID => '1'," +
                " Nominee_IsDetails1 => true, Nominee_Name1 => 'Vikram Shah', Nominee_Share1 => '100')", ("c", contact));
            await site.Get("management/OpenContact.aspx?id=" + contact);
            Assert.Equal("Vikram Shah", site.Fields()["txtNomenee1"]);

            // Passing null unticks the only nominee; saving then deletes the whole row rather than
            // blanking it.
            await site.PostBack("chkNominee1", "", new() { ["chkNominee1"] = null });
            await site.Post(new() { ["btnSave"] = "Save" });
            Assert.Equal("Updated Succesfully", site.Alert());
            Assert.Equal(0L, Db.Scalar("select count(*) from tbl_master_contactNominee where Nominee_CntInternalId = @c", ("c", contact)));
        }
    }
}

/*
 * Signs in through Site against the running site and checks both outcomes: a correct sign-in lands
 * under /management/ with a session a management page can read, and a wrong password shows an
 * error and starts no session.
 */
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    public class LoginTests
    {
        [Fact]
        public async Task SigningInOpensAPageUnderManagementWithTheSessionFilled()
        {
            var site = await Site.SignIn("CDSL");
            Assert.Contains("/management/", site.Url.AbsolutePath);
            // batch_cancel reads the company and the DP id from the session on its first load.
            await site.Get("management/batch_cancel.aspx?DP=CDSL");
            Assert.Equal(200, (int)site.Response.StatusCode);
            Assert.Contains("dtexec", site.Html);
        }

        [Fact]
        public async Task AWrongPasswordIsRefusedAndStartsNoSession()
        {
            var site = await Site.SignIn("NSE-CM", "admin", "wrong");
            Assert.Contains("Wrong user id or password.", site.Html);
            await site.Get("management/IFS.aspx");
            // Without a session the request is redirected, and Url holds the final address, so it
            // ends on the sign-in page.
            Assert.EndsWith("/Login.aspx", site.Url.AbsolutePath);
        }
    }
}

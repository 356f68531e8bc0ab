/*
 * Uploads daily VaR files through the import page and checks the rows stored per date with SQL.
 * VarFile builds a header line holding the date and two data lines, with the first symbol's margin
 * given as a parameter. The tests show that a name without the date is refused. They also show
 * that a date already stored brings a prompt, whose No keeps the rows and whose Yes replaces them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    // management/DailyVariframe.aspx: the daily VaR margin file, C_VAR1_ddMMyyyy_n, into Trans_DailyVar.
    public class DailyVarTests
    {
        /// <summary>
        /// The margin fills DVTAAA's fifth and seventh fields and the last is margin + 5, so 10.25
        /// gives 15.25, just as DVTBBB's 12.50 + 5.00 + 2.00 gives 19.50.
        /// </summary>
        static byte[] VarFile(string ddMMyyyy, decimal margin) => Encoding.ASCII.GetBytes(
            $"10,{ddMMyyyy},1\r\n20,DVTAAA,EQ,INE000D01011,{margin},0.00,{margin},5.00,0.00,{margin + 5}\r\n"
            + "20,DVTBBB,EQ,INE000D01029,12.50,1.00,12.50,5.00,2.00,19.50\r\n");

        static async Task<Site> Import(Site site, string name, byte[] file)
        {
            await site.Post(new() { ["BtnSave"] = "Import" }, ("OFDSelectFile", name, file));
            return site;
        }

        static long Rows(string date) => (long)Db.Scalar("select count(*) from Trans_DailyVar where DailyVar_Date = @d::date", ("d", date));
        static decimal Margin(string date) => (decimal)Db.Scalar(
            "select DailyVar_VarMargin from Trans_DailyVar where DailyVar_Date = @d::date and DailyVar_Symbol = 'DVTAAA'", ("d", date));

        [Fact]
        public async Task AFileForANewDateStoresItsRowsAndANameWithoutADateIsRefused()
        {
            Db.Execute("delete from Trans_DailyVar where DailyVar_Date in ('2031-07-21', '2031-07-22')");
            var site = await Site.SignIn("NSE-CM");
            await site.Get("management/DailyVariframe.aspx");

            await Import(site, "C_VAR1_21072031_1.DAT", VarFile("21072031", 10.25m));
            Assert.Contains("C_VAR1_21072031_1.DATFile Successfully Uploded", site.Html);
            Assert.Equal(2, Rows("2031-07-21"));
            Assert.Equal(10.25m, Margin("2031-07-21"));
            Assert.Equal(1, (int)Db.Scalar("select DailyVar_ExchangeSegmentID from Trans_DailyVar where DailyVar_Date = '2031-07-21' limit 1"));

            // The name carries no date while the content does; the file is refused, no copy
            // remains, and the content's date gets no rows.
            await Import(site, "VARFILE.DAT", VarFile("22072031", 10.25m));
            Assert.Contains("Error importing. Please try again", site.Html);
            Assert.Empty(Uploads.Left("VARFILE.DAT"));
            Assert.Equal(0, Rows("2031-07-22"));
        }

        [Fact]
        public async Task TheSameDateAgainAsksAndYesReplacesTheRowsWhileNoLeavesThem()
        {
            Db.Execute("delete from Trans_DailyVar where DailyVar_Date = '2031-07-23'");
            var site = await Site.SignIn("NSE-CM");
            await site.Get("management/DailyVariframe.aspx");
            await Import(site, "C_VAR1_23072031_1.DAT", VarFile("23072031", 10m));

            await Import(site, "C_VAR1_23072031_2.DAT", VarFile("23072031", 11m));
            // The prompt shows the date month first.
            Assert.Contains("Rates For Date  07-23-2031  Already Exists ! Import Again?", site.Html);
            // No dismisses the prompt and keeps the first import's margin of 10.
            await site.Post(new() { ["btnNo"] = "No" });
            Assert.DoesNotContain("Already Exists", site.Html);
            Assert.Equal(10m, Margin("2031-07-23"));

            await Import(site, "C_VAR1_23072031_3.DAT", VarFile("23072031", 12m));
            Assert.Contains("Already Exists ! Import Again?", site.Html);
            // Yes replaces rather than adds: there are still 2 rows, now with margin 12.
            await site.Post(new() { ["btnYes"] = "Yes" });
            Assert.Contains("File Successfully Uploded", site.Html);
            Assert.Equal(2, Rows("2031-07-23"));
            Assert.Equal(12m, Margin("2031-07-23"));
        }
    }
}

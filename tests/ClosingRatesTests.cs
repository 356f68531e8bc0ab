/*
 * Switches the page's file kind by posting back the drop-down, which changes the page's
 * description text, then uploads a file of that kind and checks the stored rows with SQL. Bhavcopy
 * builds a comma-separated file with a header and two rows; MsReport builds a fixed-width report
 * from MsLine rows. The tests cover a bhavcopy imported twice, an MS report, a bhavcopy with a bad
 * value, and a NAV file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace BackOffice.Tests
{
    // management/Closingrateiframe.aspx: closing rates by file kind into Trans_DailyStatistics / Trans_DailyNAV.
    public class ClosingRatesTests
    {
        /// <summary>
        /// The drop-down's new value travels as a form field; the event argument is empty.
        /// </summary>
        static async Task Choose(Site site, string kind) => await site.PostBack("ddlFiles", "", new() { ["ddlFiles"] = kind });
        static Task Import(Site site, string name, string text) =>
            site.Post(new() { ["BtnSave"] = "Import" }, ("OFDSelectFile", name, Encoding.ASCII.GetBytes(text)));
        /// <summary>
        /// Close reads segment 1 only, while Count counts every segment on the date.
        /// </summary>
        static decimal? Close(string date, string symbol) => (decimal?)Db.Scalar("select DailyStat_Close from Trans_DailyStatistics"
            + " where DailyStat_Date = @d::date and DailyStat_ExchangeSegmentID = 1 and DailyStat_Symbol = @s", ("d", date), ("s", symbol));
        static long Count(string date) => (long)Db.Scalar("select count(*) from Trans_DailyStatistics where DailyStat_Date = @d::date", ("d", date));

        static string Bhavcopy(decimal close) => "SYMBOL,SERIES,OPEN,HIGH,LOW,CLOSE,LAST,PREVCLOSE,TOTTRDQTY,TOTTRDVAL,TIMESTAMP,TOTALTRADES,ISIN,\r\n"
            + $"CRTAAA,EQ,100,110,95,{close},105,99,1000,105000,08-AUG-2031,50,INE000C01011,\r\n"
            + "CRTBBB,EQ,200,210,195,205.25,205,199,500,102500,08-AUG-2031,20,INE000C01029,\r\n";

        // The admin terminal's market statistics report: its date at line 6, columns 65 to 75; data lines with a digit at column 21.
        static string MsReport() => "NATIONAL STOCK EXCHANGE\nMARKET STATISTICS REPORT\n\n\n\n"
            + "Capital Market Segment".PadRight(64) + "07-AUG-2031\n"
            + "SYMBOL      SERIES  PREV CLOSE  OPEN        HIGH        LOW         CLOSE       QTY         VALUE\n"
            + MsLine("CRTAAA", "101.50") + MsLine("CRTBBB", "203.75") + "\nEND OF REPORT\n";
        /// <summary>
        /// Symbol and series take 12 and 8 columns, so the first value starts at column 21 and each
        /// value takes 12 more; the close, fifth, fills columns 69 to 80.
        /// </summary>
        static string MsLine(string symbol, string close) => symbol.PadRight(12) + "EQ".PadRight(8)
            + string.Concat(new[] { "99.00", "100.00", "110.00", "95.00", close, "1000" }.Select(v => v.PadRight(12))) + "105000\n";

        [Fact]
        public async Task ABhavcopyReplacesItsDaysClosePricesAndAnMsReportStoresItsDaysClosingRates()
        {
            Db.Execute("delete from Trans_DailyStatistics where DailyStat_Date in ('2031-08-07', '2031-08-08')");
            var site = await Site.SignIn("NSE-CM");
            await site.Get("management/Closingrateiframe.aspx");
            await Choose(site, "2");
            Assert.Contains("MD Files from www.nseindia.com", site.Html);
            await Choose(site, "1");
            Assert.Contains("CM-UDiFF Common Bhavcopy File", site.Html);

            // Only CRTAAA's close varies between the two imports, 105.50 then 106.75; two rows
            // holding the later close show that the second import replaced the first.
            await Import(site, "cm08AUG2031bhav.csv", Bhavcopy(105.50m));
            await Import(site, "cm08AUG2031bhav.csv", Bhavcopy(106.75m));
            Assert.Contains("File cm08AUG2031bhav.csvSuccessfully Updated", site.Html);
            Assert.Equal(2, Count("2031-08-08"));
            Assert.Equal(106.75m, Close("2031-08-08", "CRTAAA"));

            await Choose(site, "3");
            Assert.Contains("MS Files Admin Terminal", site.Html);
            // The report's rows are counted on the date in its header line.
            await Import(site, "ms07082031.txt", MsReport());
            Assert.Contains("File ms07082031.txt has been imported successfully.", site.Html);
            Assert.Equal(2, Count("2031-08-07"));
            Assert.Equal(203.75m, Close("2031-08-07", "CRTBBB"));
        }

        [Fact]
        public async Task ABhavcopyTheImportRejectsShowsTheErrorAndLeavesNoCopy()
        {
            var site = await Site.SignIn("NSE-CM");
            await site.Get("management/Closingrateiframe.aspx");
            await Choose(site, "1");
            // With the name ending in .aspx and CRTBBB's close replaced by n/a, the import fails.
            // The date is moved so that the zero count covers only this file, CRTAAA's valid row
            // included.
            await Import(site, "cm11AUG2031bhav.aspx", Bhavcopy(105.50m).Replace("08-AUG-2031", "11-AUG-2031").Replace("205.25", "n/a"));
            Assert.Contains("Error importing. Please try again", site.Html);
            Assert.Empty(Uploads.Left("cm11AUG2031bhav.aspx"));
            Assert.Equal(0, Count("2031-08-11"));
        }

        [Fact]
        public async Task ANavFileStoresItsNavs()
        {
            Db.Execute("delete from Trans_DailyNAV where DailyNAV_Date = '2031-08-09'");
            var site = await Site.SignIn("NSE-CM");
            await site.Get("management/Closingrateiframe.aspx");
            await Choose(site, "4");
            Assert.Contains("MF Scheme daily NAV files from MFSS", site.Html);

            // The NAV keeps four decimals: 12.3456 is read back exactly.
            await Import(site, "nav09082031.csv", "Scheme Code,ISIN,Scheme Name,NAV,Date\r\n"
                + "CRT001,INF000C01011,Alpha Growth Fund,12.3456,09-AUG-2031\r\nCRT002,INF000C01029,Beta Income Fund,20.50,09-AUG-2031\r\n");
            Assert.Contains("Successfully Updated", site.Html);
            Assert.Equal(12.3456m, (decimal)Db.Scalar("select DailyNAV_NAV from Trans_DailyNAV where DailyNAV_Date = '2031-08-09'"
                + " and DailyNAV_ExchangeSegmentID = 1 and DailyNAV_SchemeCode = 'CRT001' and DailyNAV_ISIN = 'INF000C01011'"));
            Assert.Equal(2L, (long)Db.Scalar("select count(*) from Trans_DailyNAV where DailyNAV_Date = '2031-08-09'"));
        }
    }
}

/*
 * Tests the two trade import pages and the database functions behind them. Through a page, an
 * upload with the shared CSV header is posted: the seed licence answers EXPIRED, a non-numeric
 * quantity is reported and its copy removed, and the Galaxy page stores and sums opening trades.
 * The last theory calls each import function directly through Call, which opens a transaction,
 * reads the cursor names the function returns and fetches each cursor. It takes one file through
 * missing masters, a first import, a refused repeat, a re-import, opening trades, a lock and a
 * delete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Npgsql;
using Xunit;

namespace BackOffice.Tests
{
    // management/Frm_INRXTRADES.aspx (RJO Brien) and management/Frm_INGXTRADES.aspx (Galaxy).
    public class TradeImportTests
    {
        /// <summary>
        /// Both the uploaded files and the files written for direct calls start with this header.
        /// </summary>
        const string Header = "Date,TradeNo,Client,Product,BuySell,Qty,Price\n";

        [Theory]
        [InlineData("Frm_INRXTRADES.aspx", "TIP-R1")]
        [InlineData("Frm_INGXTRADES.aspx", "TIP-G1")]
        public async Task ThroughThePageAnImportAnswersExpiredUnderTheSeedLicence(string page, string tradeNo)
        {
            var site = await Site.SignIn("NSE-CM");
            await site.Get("management/" + page);
            // Trades dated before the expiry: the expired licence refuses them all the same.
            byte[] file = Encoding.ASCII.GetBytes(Header + "2023-07-17," + tradeNo + ",C001,RELIANCE,B,10,2500\n");
            await site.Post(new() { ["BtnSave"] = "Import" }, ("OFDSelectFile", tradeNo + ".csv", file));
            Assert.Contains("EXPIRED", site.Alert());
            // Nothing is stored under the trade number, so the refusal leaves no partial rows.
            Assert.Equal(0L, Db.Scalar("select count(*) from trans_CustomerTrades where CustomerTrades_TradeNumber = @n", ("n", tradeNo)));
        }

        [Theory]
        [InlineData("Frm_INRXTRADES.aspx", "TIP-RX")]
        [InlineData("Frm_INGXTRADES.aspx", "TIP-GX")]
        public async Task AFileTheProcedureRejectsShowsTheErrorAndLeavesNoCopy(string page, string name)
        {
            var site = await Site.SignIn("NSE-CM");
            await site.Get("management/" + page);
            byte[] file = Encoding.ASCII.GetBytes(Header + "2023-07-17," + name + ",C001,RELIANCE,B,ten,2500\n");
            // With ComboChooseFile at 1, the choice the opening-trades test stores, the file
            // reaches the procedure, and its error naming the bad quantity ten comes back as the
            // alert.
            await site.Post(new() { ["ComboChooseFile"] = "1", ["BtnSave"] = "Import" }, ("OFDSelectFile", name + ".csv", file));
            Assert.Contains("ten", site.Alert());
            Assert.Empty(Uploads.Left(name + ".csv"));
        }

        [Fact]
        public async Task ThroughTheGalaxyPageOpeningTradesAreStoredAndSummed()
        {
            Db.Execute("delete from trans_CustomerTrades where CustomerTrades_TradeNumber like 'TIP-GO%'");
            var site = await Site.SignIn("NSE-CM");
            await site.Get("management/Frm_INGXTRADES.aspx");
            byte[] file = Encoding.ASCII.GetBytes(Header + "2023-07-17,TIP-GO1,C001,RELIANCE,B,10,2500\n2023-07-17,TIP-GO2,C001,INFY,S,4,1500\n");
            await site.Post(new() { ["ComboChooseFile"] = "1", ["BtnSave"] = "Import" }, ("OFDSelectFile", "TIP-GO.csv", file));
            Assert.Null(site.Alert());
            // Summed per date and client: two trades, quantity 10 + 4 = 14, value 10×2500 + 4×1500
            // = 31000; the optional decimals accept either numeric format.
            Assert.Matches("17-07-2023</td><td>C001</td><td>2</td><td>14(\\.0+)?</td><td>31000(\\.0+)?<", site.Html);
            Assert.Equal(2L, Db.Scalar("select count(*) from trans_CustomerTrades where CustomerTrades_TradeNumber like 'TIP-GO%' and CustomerTrades_IsOpening and CustomerTrades_Source = 'Galaxy'"));
            Db.Execute("delete from trans_CustomerTrades where CustomerTrades_TradeNumber like 'TIP-GO%'");
        }

        // Behind the licence check: the procedure called with a later expiry.
        [Theory]
        [InlineData("Import_RJOBrien_Trades", "timestamp", "RJOBrien", "2031-03-03")]
        [InlineData("Import_Galaxy_Trades", "varchar", "Galaxy", "2031-03-04")]
        public void AFileIsCheckedForMastersStoredRefusedTwiceReimportedAndDeleted(string procedure, string dateType, string source, string date)
        {
            // Only this source's rows on this date are cleared, so each theory row uses its own
            // date.
            Db.Execute("delete from trans_CustomerTrades where CustomerTrades_Source = @s and CustomerTrades_TradeDate = @d::timestamp", ("s", source), ("d", date));
            // Counts the day's trades that are not openings, as text so it compares with string
            // literals.
            string Count() => Db.Scalar("select count(*) from trans_CustomerTrades where CustomerTrades_Source = @s and CustomerTrades_TradeDate = @d::timestamp and not CustomerTrades_IsOpening",
                ("s", source), ("d", date)).ToString();
            string good = File(source, date + ",T1,C001,RELIANCE,B,10,100\n" + date + ",T2,C001,INFY,S,4,50\n" + date + ",T3,C002,INFY,B,1,20\n");
            string unknown = File(source, date + ",T1,ZZ9,RELIANCE,B,10,100\n" + date + ",T2,C001,NOSUCHSCRIP,S,4,50\n");
            // Passes the file path, fixed arguments for segment and company, the lock date, a
            // far-off second date, and the re-import and delete flags; dateType casts both dates
            // to the type each function takes.
            List<List<object[]>> Import(string path, string lockDate, string reImport, string delete) => Call(
                "select * from " + procedure + "(@f, '1', 11, 'COR0000001', @l::" + dateType + ", '2099-12-31'::" + dateType + ", @r, @x)",
                ("f", path), ("l", lockDate), ("r", reImport), ("x", delete));

            // An unknown client and an unknown scrip yield three cursors: an empty summary, the
            // missing clients and the missing scrips; no trade is stored.
            var missing = Import(unknown, "1900-01-01", "N", "N");
            Assert.Empty(missing[0]);
            Assert.Equal("ZZ9", Assert.Single(missing[1])[0]);
            Assert.Equal("NOSUCHSCRIP", Assert.Single(missing[2])[0]);
            Assert.Equal("0", Count());

            var summary = Import(good, "1900-01-01", "N", "N")[0];
            // Per client: C001 has 2 trades, quantity 10 + 4 = 14, value 10×100 + 4×50 = 1200;
            // C002 has 1 trade of quantity 1 at 20.
            Assert.Equal(new[] { "C001 2 14 1200", "C002 1 1 20" }, summary.Select(r => $"{r[1]} {r[2]} {r[3]:0} {r[4]:0}"));
            Assert.Equal("3", Count());

            // Importing the same file again without re-import is refused with an ERROR row; with
            // re-import Y it goes through, returns two summary rows and leaves the count at 3.
            Assert.Contains("ERROR", (string)Import(good, "1900-01-01", "N", "N")[0][0][0]);
            Assert.Equal(2, Import(good, "1900-01-01", "Y", "N")[0].Count);
            Assert.Equal("3", Count());

            // Opening positions go in flagged as such, beside (not instead of) the day's trades.
            Assert.Equal(2, Call("select * from Import_OpeningTrades_" + source + "(@f, 'COR0000001', 11, 1)", ("f", good))[0].Count);
            Assert.Equal(3L, Db.Scalar("select count(*) from trans_CustomerTrades where CustomerTrades_Source = @s and CustomerTrades_TradeDate = @d::timestamp and CustomerTrades_IsOpening",
                ("s", source), ("d", date)));
            Assert.Equal("3", Count());

            // A lock date equal to the trade date refuses the delete; with an early lock date the
            // delete removes the three day trades and reports them in a single row.
            Assert.Contains("LOCKED", (string)Import(good, date, "N", "Y")[0][0][0]);
            Assert.Equal("3 trade(s) deleted", Assert.Single(Import(good, "1900-01-01", "N", "Y"))[0][0]);
            Assert.Equal("0", Count());
            System.IO.File.Delete(good); System.IO.File.Delete(unknown);
        }

        static string File(string source, string lines)
        {
            // A new GUID per call keeps each call's file apart from the others.
            string path = Path.Combine("/tmp/backoffice-run/SaveCSVsql", "test-" + source + "-" + Guid.NewGuid().ToString("N") + ".csv");
            System.IO.File.WriteAllText(path, Header + lines);
            return path;
        }

        // The rows of each cursor the procedure returns, in order.
        static List<List<object[]>> Call(string sql, params (string name, object value)[] parameters)
        {
            using var connection = new NpgsqlConnection(Db.Connection);
            connection.Open();
            // The function returns cursor names, and those cursors exist only inside the
            // transaction, so every fetch must run in it before the commit.
            using var transaction = connection.BeginTransaction();
            var cursors = new List<string>();
            using (var command = new NpgsqlCommand(sql, connection, transaction))
            {
                foreach (var p in parameters) command.Parameters.AddWithValue(p.name, p.value);
                using var reader = command.ExecuteReader();
                while (reader.Read()) cursors.Add(reader.GetString(0));
            }
            var sets = new List<List<object[]>>();
            foreach (string cursor in cursors)
            {
                // The name is double-quoted because PostgreSQL's generated cursor names, such as
                // <unnamed portal 1>, contain spaces.
                using var fetch = new NpgsqlCommand("fetch all from \"" + cursor + "\"", connection, transaction);
                using var reader = fetch.ExecuteReader();
                var rows = new List<object[]>();
                // GetValues fills one array per row, so each cursor becomes a list of its rows in
                // order.
                while (reader.Read()) { var row = new object[reader.FieldCount]; reader.GetValues(row); rows.Add(row); }
                sets.Add(rows);
            }
            // Committing keeps what the function wrote and closes the cursors along with the
            // transaction.
            transaction.Commit();
            return sets;
        }
    }
}

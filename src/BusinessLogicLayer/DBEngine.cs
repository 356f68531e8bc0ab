/*
 * Each page call becomes one SQL command run on a fresh connection built from the stored
 * connection string. The private Fill loads a DataTable and disposes its connection, and every
 * reader here goes through it. SetFieldValue opens its own connection to run an update.
 * GetFieldValue and AddDataToDropDownList share one rule: an "n" at [0,0] marks no rows, and the
 * list filler then adds nothing. The session check reads only the current HTTP context.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;

namespace BusinessLogicLayer
{
    // The pages' access to the database: queries built from the table, field and where fragments
    // the pages hand in, plus the session check every page makes first.
    public class DBEngine
    {
        readonly string connectionString;

        public DBEngine(string connectionString)
        {
            // A null or empty argument falls back to the DBConnectionDefault app setting, so new
            // DBEngine(string.Empty) uses the default database.
            this.connectionString = string.IsNullOrEmpty(connectionString)
                ? ConfigurationManager.AppSettings["DBConnectionDefault"] : connectionString;
        }

        // Sends a browser with nobody signed in to the sign-in page, to come back to this page.
        public void Call_CheckPageaccessebility(string url)
        {
            HttpContext context = HttpContext.Current;
            // Redirect ends the response by default, so the calling page's code after this call
            // does not run when no user id is in session. RawUrl keeps both path and query, so the
            // sign-in page can send the browser back to the same view.
            if (context.Session == null || context.Session["userid"] == null)
                context.Response.Redirect("~/Login.aspx?ReturnUrl=" + HttpUtility.UrlEncode(context.Request.RawUrl));
        }

        /// <summary>
        /// SqlDataAdapter.Fill opens a closed connection itself and closes it again, so no explicit
        /// Open is needed here.
        /// </summary>
        DataTable Fill(SqlCommand command)
        {
            DataTable table = new DataTable();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                command.Connection = connection;
                new SqlDataAdapter(command).Fill(table);
            }
            return table;
        }

        /// <summary>
        /// An empty where or orderBy drops its clause, e.g. ("t", "a,b", "x=1", null) gives "select
        /// a,b from t where x=1".
        /// </summary>
        static string Select(string table, string fields, string where, string orderBy)
        {
            return "select " + fields + " from " + table
                + (string.IsNullOrEmpty(where) ? "" : " where " + where)
                + (string.IsNullOrEmpty(orderBy) ? "" : " order by " + orderBy);
        }

        public DateTime GetDate()
        {
            // The time comes from the database server's clock, not the web server's.
            return Convert.ToDateTime(Fill(new SqlCommand("select getdate()")).Rows[0][0]);
        }

        public string GetDate(int style)
        {
            // style is a SQL Server convert style number, placed in the text as given; the result
            // is the first cell as text.
            return Fill(new SqlCommand("select convert(varchar, getdate(), " + style + ")")).Rows[0][0].ToString();
        }

        public DataTable GetDataTable(string table, string fields, string where)
        {
            return Fill(new SqlCommand(Select(table, fields, where, null)));
        }

        public string[,] GetFieldValue(string table, string fields, string where, int columnCount)
        {
            return GetFieldValue(table, fields, where, columnCount, null);
        }

        // The rows as text; a single "n" at [0,0] when no row matches.
        public string[,] GetFieldValue(string table, string fields, string where, int columnCount, string orderBy)
        {
            // columnCount must not exceed the selected columns, or reading a row throws; selected
            // columns beyond it are left out.
            DataTable data = Fill(new SqlCommand(Select(table, fields, where, orderBy)));
            if (data.Rows.Count == 0)
            {
                // The marker array still has columnCount columns, so callers can test [0,0]
                // without checking the size.
                string[,] none = new string[1, columnCount];
                none[0, 0] = "n";
                return none;
            }
            string[,] values = new string[data.Rows.Count, columnCount];
            for (int row = 0; row < data.Rows.Count; row++)
                for (int column = 0; column < columnCount; column++)
                    values[row, column] = data.Rows[row][column].ToString();
            return values;
        }

        public int SetFieldValue(string table, string setClause, string where)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // Returns the number of rows changed. Unlike Select, the where clause is not
                // dropped when empty.
                return new SqlCommand("update " + table + " set " + setClause + " where " + where, connection).ExecuteNonQuery();
            }
        }

        // First column the value, second the text.
        public void AddDataToDropDownList(string[,] data, DropDownList list)
        {
            // When there are rows, each becomes one item after any items the list already holds.
            if (data[0, 0] == "n")
                return;
            for (int row = 0; row < data.GetLength(0); row++)
                list.Items.Add(new ListItem(data[row, 1], data[row, 0]));
        }

        // The sub-account's ledger balance (debit less credit) up to that date, as a one-cell table.
        public DataTable OpeningBalance(string mainAccount, string subAccount, DateTime date, string segment, string company)
        {
            // coalesce turns no matching entries into 0, so the table always has one row with one
            // cell. Entries dated on or before date count, e.g. debits of 500 and credits of 200
            // give 300.
            SqlCommand command = new SqlCommand("select coalesce(sum(AccountsLedger_AmountDr - AccountsLedger_AmountCr), 0) from Trans_AccountsLedger"
                + " where AccountsLedger_MainAccountID = @main and AccountsLedger_SubAccountID = @sub and AccountsLedger_TransactionDate <= @date"
                + " and AccountsLedger_ExchangeSegmentID = @segment and AccountsLedger_CompanyID = @company");
            command.Parameters.AddWithValue("@main", mainAccount);
            command.Parameters.AddWithValue("@sub", subAccount);
            command.Parameters.AddWithValue("@date", date);
            command.Parameters.AddWithValue("@segment", segment);
            command.Parameters.AddWithValue("@company", company);
            return Fill(command);
        }
    }
}

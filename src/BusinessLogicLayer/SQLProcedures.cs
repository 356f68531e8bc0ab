/*
 * Builds a stored procedure's parameters from three arrays read at the same index and returns its
 * results as a DataSet, or as just the first table. SelectProcedureArr wraps SelectProcedureArrDS.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace BusinessLogicLayer
{
    // Runs a stored procedure from parallel arrays of parameter names, types ("V" text, "I" integer,
    // "D" date) and values. The arrays may be longer than the parameters in use: a null or empty
    // name ends the list.
    public static class SQLProcedures
    {
        public static DataTable SelectProcedureArr(string name, string[] names, string[] types, string[] values)
        {
            DataSet data = SelectProcedureArrDS(name, names, types, values);
            // A procedure that returns no result set leaves the DataSet with no tables; callers
            // then get an empty table instead of an index error.
            return data.Tables.Count > 0 ? data.Tables[0] : new DataTable();
        }

        public static DataSet SelectProcedureArrDS(string name, string[] names, string[] types, string[] values)
        {
            DataSet data = new DataSet();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            {
                SqlCommand command = new SqlCommand(name, connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 0;
                // types and values must be at least as long as the names in use, or indexing
                // throws.
                for (int i = 0; i < names.Length && !string.IsNullOrEmpty(names[i]); i++)
                {
                    object value = values[i];
                    SqlDbType type = SqlDbType.VarChar;
                    // Type codes other than "I" and "D" send the value as varchar, and a null
                    // value becomes DBNull for every type.
                    if (types[i] == "I")
                    {
                        type = SqlDbType.Int;
                        value = values[i] == null ? (object)DBNull.Value : Convert.ToInt32(values[i]);
                    }
                    else if (types[i] == "D")
                    {
                        type = SqlDbType.DateTime;
                        value = values[i] == null ? (object)DBNull.Value : Convert.ToDateTime(values[i]);
                    }
                    // A leading @ is optional: "@id" and "id" both give parameter @id.
                    command.Parameters.Add("@" + names[i].TrimStart('@'), type).Value = value ?? DBNull.Value;
                }
                new SqlDataAdapter(command).Fill(data);
            }
            return data;
        }
    }
}

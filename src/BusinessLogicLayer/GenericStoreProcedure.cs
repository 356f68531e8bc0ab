/*
 * Each "Name|DBType|Size|Value|Direction" string becomes a SqlParameter for a stored procedure
 * run, or a piece of an exec statement's text. Both paths skip null or empty entries and read the
 * type with Enum.Parse, so a name not in ParamDBType throws. SqlType and Value hold the shared
 * mapping: Int, Bigint and DateCompulsaory get their SQL types and parsed values, and every other
 * name is sent as varchar text.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace BusinessLogicLayer
{
    // Runs a stored procedure from parameters written as "Name|DBType|Size|Value|Direction".
    public class GenericStoreProcedure
    {
        public enum ParamDBType { String, StringType, Varchar, QuoteString, Int, Bigint, DateCompulsaory }
        public enum ParamType { Input }

        public DataSet Procedure_DataSet(string[] parameters, string name)
        {
            DataSet data = new DataSet();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            {
                SqlCommand command = new SqlCommand(name, connection);
                command.CommandType = CommandType.StoredProcedure;
                // A timeout of 0 lets the procedure run with no time limit.
                command.CommandTimeout = 0;
                foreach (string parameter in parameters)
                {
                    if (string.IsNullOrEmpty(parameter)) continue;
                    // Parts 0 to 3 are read, so an entry with fewer than four parts throws.
                    string[] part = parameter.Split('|');
                    ParamDBType type = (ParamDBType)Enum.Parse(typeof(ParamDBType), part[1]);
                    SqlParameter sqlParameter = command.Parameters.Add("@" + part[0], SqlType(type));
                    // Size is set only on varchar parameters and only when given, e.g.
                    // "Name|Varchar|50|abc|Input" gives size 50.
                    if (part[2] != "" && SqlType(type) == SqlDbType.VarChar) sqlParameter.Size = int.Parse(part[2]);
                    sqlParameter.Value = Value(type, part[3]);
                }
                new SqlDataAdapter(command).Fill(data);
            }
            return data;
        }

        static SqlDbType SqlType(ParamDBType type)
        {
            switch (type)
            {
                case ParamDBType.Int: return SqlDbType.Int;
                case ParamDBType.Bigint: return SqlDbType.BigInt;
                case ParamDBType.DateCompulsaory: return SqlDbType.DateTime;
                default: return SqlDbType.VarChar;
            }
        }

        static object Value(ParamDBType type, string value)
        {
            // An empty value for Int, Bigint or DateCompulsaory throws when parsed; text types
            // pass it on as an empty string.
            if (value == null) return DBNull.Value;
            switch (type)
            {
                case ParamDBType.Int: return int.Parse(value);
                case ParamDBType.Bigint: return long.Parse(value);
                case ParamDBType.DateCompulsaory: return Convert.ToDateTime(value);
                default: return value;
            }
        }

        // The "exec name @p='v', ..." text of the call, for the debug files.
        public string PrepareExecuteSpContent(string[] parameters, string name)
        {
            StringBuilder text = new StringBuilder("exec " + name);
            string separator = " ";
            foreach (string parameter in parameters)
            {
                if (string.IsNullOrEmpty(parameter)) continue;
                string[] part = parameter.Split('|');
                ParamDBType type = (ParamDBType)Enum.Parse(typeof(ParamDBType), part[1]);
                // Numbers are written bare, and everything else is quoted with inner quotes
                // doubled. For example, "Id|Int||7|Input" and "Nm|Varchar|10|O'K|Input" with name
                // p give "exec p @Id=7, @Nm='O''K'".
                bool number = type == ParamDBType.Int || type == ParamDBType.Bigint;
                text.Append(separator).Append("@").Append(part[0]).Append("=")
                    .Append(number ? part[3] : "'" + part[3].Replace("'", "''") + "'");
                separator = ", ";
            }
            return text.ToString();
        }
    }
}

/*
 * Small helpers the pages call directly: a scalar SQL function call with positional parameters,
 * file writes and folder checks on paths mapped from the current request, an empty-DataSet test,
 * and the server date through DBEngine. Each database call opens its own connection from the
 * DBConnectionDefault setting.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;

namespace BusinessLogicLayer
{
    public class GenericMethod
    {
        // Calls the database's scalar function with the "~"-separated arguments.
        public int CallGeneric_ScalerFunction_Int(string functionName, string arguments)
        {
            string[] values = arguments.Split('~');
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            {
                SqlCommand command = new SqlCommand("", connection);
                string list = "";
                for (int i = 0; i < values.Length; i++)
                {
                    // e.g. arguments "a~b" give "select fn(@p0,@p1)" with both values sent as
                    // strings. The function name goes into the text as given.
                    list += (i == 0 ? "" : ",") + "@p" + i;
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                command.CommandText = "select " + functionName + "(" + list + ")";
                connection.Open();
                object result = command.ExecuteScalar();
                // A null or DBNull result comes back as 0, the same as a real 0.
                return result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result);
            }
        }

        // The path is virtual, relative to the requesting page.
        public void WriteFile(string text, string path, bool append)
        {
            // With append false the file's text is replaced; a missing file is created, but a
            // missing folder is not.
            using (StreamWriter writer = new StreamWriter(HttpContext.Current.Server.MapPath(path), append))
                writer.Write(text);
        }

        // True when the DataSet is null or its first table has no rows.
        public bool isObjNull(string kind, DataSet data, int tables)
        {
            return data == null || data.Tables.Count == 0 || data.Tables[0].Rows.Count == 0;
        }

        public bool IsDirectoryExist(string virtualPath, bool create)
        {
            string path = HttpContext.Current.Server.MapPath(virtualPath);
            if (!Directory.Exists(path) && create)
                Directory.CreateDirectory(path);
            // This is false only when the folder is absent and create is false.
            return Directory.Exists(path);
        }

        public string GetDate(int style)
        {
            return new DBEngine(string.Empty).GetDate(style);
        }
    }
}

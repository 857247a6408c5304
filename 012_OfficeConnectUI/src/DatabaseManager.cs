/*
 * Reads a stored md5 value for a file path from a SQLite journal file opened read-only. GetETag is
 * the entry point: under a lock it calls LoadDataBase, then GetDBETag, then always CloseDataBase.
 * LoadDataBase opens the file through SetConnection and then checks that the "metadata" table can
 * be queried. The class keeps one shared connection and one default table name as static state.
 * GetDBETag and IsTableExists rely on that connection already being open. Errors are logged rather
 * than thrown, so callers see false or an empty string.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace OfficeConnectUI
{
    public static class DatabaseManager
    {
        /// <summary>
        /// Shared by every method here. SetConnection replaces it on each load, and only
        /// CloseDataBase closes it.
        /// </summary>
        private static SQLiteConnection sql_con;
        /// <summary>
        /// Default table for GetDBETag. LoadDataBase sets it to "metadata" before the table check
        /// runs, so it keeps that value even when the check fails; CloseDataBase resets it.
        /// </summary>
        private static string tableName = "";
        /// <summary>
        /// Only GetETag takes this lock, so the load, query and close steps of one GetETag call do
        /// not interleave with those of another call on the shared connection.
        /// </summary>
        private static object obj = new object();

        /// <summary>
        /// This function will Load the database if found in path
        /// </summary>
        /// <param name="CSyncJournalFilePath">path of the Database File</param>
        /// <returns></returns>
        public static bool LoadDataBase(string CSyncJournalFilePath)
        {
            try
            {
                if (SetConnection(CSyncJournalFilePath))
                {
                    tableName = "metadata";
                    // Returns true only when the file exists, the connection opens and the table
                    // can be queried. If the table check fails, a connection opened by
                    // SetConnection stays open until CloseDataBase runs.
                    if (IsTableExists(tableName))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OfficeConnectUI DatabaseManager.cs LoadDataBase :: " + ex.Message, SeldaTra.LoggingLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Closing the Database connection
        /// </summary>
        public static void CloseDataBase()
        {
            try
            {
                tableName = "";
                if (sql_con != null)
                {
                    sql_con.Close();
                    sql_con.Dispose();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OfficeConnectUI DatabaseManager.cs CloseDataBase :: " + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// This function will check the table is available or not
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static bool IsTableExists(string tableName)
        {
            try
            {
                DataSet ds = new DataSet();
                sql_con.CreateCommand();
                // The WHERE 1=2 condition yields no rows, so Fill succeeds only if the table name
                // resolves. A missing table throws, which is logged and turns into false. Doubling
                // quotes keeps a name such as a"b inside one identifier, written as "a""b".
                string sql = "SELECT * FROM \"" + tableName.Replace("\"", "\"\"") + "\" WHERE 1=2";
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, sql_con);
                adapter.Fill(ds);
                return true;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OfficeConnectUI DatabaseManager.cs IsTableExists :: " + ex.Message, SeldaTra.LoggingLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// This function will create the connection to database
        /// </summary>
        /// <param name="CSyncJournalFilePath"></param>
        /// <returns></returns>
        private static bool SetConnection(string CSyncJournalFilePath)
        {
            try
            {
                string DataBaseFilePath = CSyncJournalFilePath;
                // A missing file returns false without an exception and without touching the
                // current connection.
                if (File.Exists(DataBaseFilePath))
                {
                    // The connection is read-only with pooling enabled, and the path is placed
                    // directly in the connection string.
                    sql_con = new SQLiteConnection("Data Source=" + DataBaseFilePath + ";Version=3;Read Only=True;Pooling=True;Max Pool Size=100");
                    sql_con.Open();
                    return true;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("DatabaseManager.cs OfficeConnectUI SetConnection :: " + ex.Message, SeldaTra.LoggingLevel.Error);
            }
            return false;
        }
        /// <summary>
        /// This function will return the File ETag based upon the Path
        /// </summary>
        /// <param name="rootPath"></param>
        /// <returns></returns>
        public static string GetDBETag(string rootPath, string dbName = "")
        {
            string etag = string.Empty;
            try
            {
                // An empty dbName falls back to the table chosen by LoadDataBase.
                if (dbName == "")
                {
                    dbName = tableName;
                }
                using (SQLiteCommand cmd = sql_con.CreateCommand())
                {
                    cmd.CommandText = "select md5 from \"" + dbName.Replace("\"", "\"\"") + "\" where path = @path";
                    // Backslashes become forward slashes before the comparison, so a path like
                    // docs\a.docx is looked up as docs/a.docx.
                    rootPath = rootPath.Replace("\\", "/");
                    cmd.Parameters.AddWithValue("@path", rootPath);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // Returns at the first matching row, so only one md5 is returned even if
                        // several rows share the path. With no match, the method returns the empty
                        // string.
                        while (reader.Read())
                        {
                            return reader.GetString(reader.GetOrdinal("md5"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OfficeConnectUI DatabaseManager.cs GetDBETag " + ex.Message, SeldaTra.LoggingLevel.Error);
            }
            return etag;
        }
        /// <summary>
        /// This Method is used to return Etag based upon FilePath
        /// </summary>
        /// <param name="CSyncJournalFilePath"></param>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public static string GetETag(string CSyncJournalFilePath, string FilePath)
        {
            lock (obj)
            {
                try
                {
                    string Etag = string.Empty;
                    if (LoadDataBase(CSyncJournalFilePath))
                    {
                        Etag = GetDBETag(FilePath);
                    }
                    // Runs whether or not the load succeeded, which also releases a connection
                    // left open by a failed table check.
                    CloseDataBase();
                    return Etag;
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("OfficeConnectUI DatabaseManager.cs GetETag " + ex.Message, SeldaTra.LoggingLevel.Error);
                }
                return string.Empty;
            }
        }
    }
}

/*
 * Keeps a SQLite table of ignored sync paths in a database file under the app-data folder. A
 * static connection field and a static table name are shared by every method. LoadDataBase opens
 * the connection and creates the syncignore table when neither ignoresync nor syncignore exists.
 * It then picks ignoresync if that table is present, otherwise syncignore. UnLinkDB,
 * AddToIgnoreDB, ClearDataBase and the two ProcessForDB methods each open, run one operation and
 * close, in that order; the other helpers use sql_con and tableName_Ignore directly and assume
 * LoadDataBase has already run. Errors are logged or swallowed rather than thrown, so callers see
 * empty lists or unchanged data on failure.
 */
#region NameSpaces

using SeldaTra;
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Linq;
using System.Security.Permissions;
using System.Data.SQLite;
#endregion NameSpaces

namespace DorteVan
{
    public static class DatabaseManager
    {
        /// <summary>
        /// Name of the ignore table chosen by LoadDataBase. It is concatenated into SQL text, so it
        /// stays empty and unusable until LoadDataBase has run.
        /// </summary>
        static string tableName_Ignore= "";
        /// <summary>
        /// Replaced on every SetConnection call and closed by CloseDataBase; every method that uses
        /// it directly needs it to be open.
        /// </summary>
        static SQLiteConnection sql_con;
        /// <summary>
        /// Opens the database, deletes the ignore entries through UnLinkIgnoreStatus, then closes.
        /// An exception is logged, and the close step is skipped if an earlier step throws.
        /// </summary>
        public static void UnLinkDB()
        {
            try
            {
                LoadDataBase();
                UnLinkIgnoreStatus();
                CloseDataBase();

             }
            catch(Exception exp)
            {
                Helper.WriteToLogFile("DatabaseManager.cs UnLinkDB :: " + exp.Message, LoggingLevel.Error);
            }
        }

        static private void UnLinkIgnoreStatus()
        {
            // Deletes rows whose path is not the empty string; rows with an empty or NULL path
            // stay because the comparison is not true for them.
            string sqlcmd = "DELETE FROM " + tableName_Ignore + " where path != \"\"";
            Execute(sqlcmd);
        }
        /// <summary>
        /// Returns the path values from table dbName that contain rootPath anywhere; for example,
        /// rootPath Docs matches both C:\Docs\a and C:\MyDocs. A % or _ inside rootPath acts as a
        /// LIKE wildcard. It uses sql_con as is, so the connection must already be open. Any
        /// failure, including the default empty dbName, yields an empty or partly filled list.
        /// </summary>
        public static List<string> GetDBPaths(string rootPath,string dbName="")
        {
            List<string> paths = new List<string>();
            try
            {
                using (SQLiteCommand command = sql_con.CreateCommand())
                {
                    command.CommandText = "select path from " + dbName + " where path like @path";
                    command.Parameters.AddWithValue("@path", "%" + rootPath + "%");
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            paths.Add(reader.GetString(reader.GetOrdinal("path")));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return paths;
        }

        /// <summary>
        /// Probes the table with a WHERE clause that is always false, so no rows are read. Success
        /// means the table exists; any exception (missing table, closed or null connection) maps to
        /// false.
        /// </summary>
        public static bool IsTableExists(string tableName)
        {
            try
            {
                DataSet ds = new DataSet();
                SQLiteCommand sql_cmd = sql_con.CreateCommand();
                string sqlcmd = "SELECT * FROM " + tableName + " WHERE 1=2";
                SQLiteDataAdapter adapter1 = new SQLiteDataAdapter(sqlcmd, sql_con);
                adapter1.Fill(ds);
                return true;
            }
            catch (Exception exp)
            {
                return false;
            }
        }

        /// <summary>
        /// Must run before any method that uses tableName_Ignore; ignoresync wins when both tables
        /// exist. If the connection fails to open, IsTableExists returns false and the name falls
        /// back to syncignore.
        /// </summary>
        public static void LoadDataBase()
        {
            SetConnection();
            if (DatabaseManager.IsTableExists("ignoresync"))
            {
                tableName_Ignore = "ignoresync";
            }
            else
            {
                tableName_Ignore = "syncignore";
            }
        }

        /// <summary>
        /// Close failures, including a null connection, are swallowed, so the wrapper methods can
        /// call this last without extra checks.
        /// </summary>
        public static void CloseDataBase()
        {
            try
            {
                sql_con.Close();
            }
            catch (Exception exp)
            {

            }
        }

        /// <summary>
        /// Both branches open the same file; the second adds New=True for a file that does not
        /// exist yet. CreateTable runs right after opening so that a table is present before
        /// LoadDataBase picks its name. An open failure is logged and CreateTable is skipped.
        /// </summary>
        static void SetConnection()
        {
            try
            {
                string database_path = Constants.FENRODOR_APPDATA_PATH + @"\FenroDor for Windows\MangoSync.db";
                if (File.Exists(database_path))
                {
                    sql_con = new SQLiteConnection("Data Source=" + database_path + ";Version=3;Pooling=True;Max Pool Size=100");
                    sql_con.Open();
                }
                else
                {
                    sql_con = new SQLiteConnection("Data Source=" + database_path + ";Version=3;New=True;Pooling=True;Max Pool Size=100");
                    sql_con.Open();
                }
                CreateTable();
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("DatabaseManager.cs MAngoapppsforwindows SetConnection :: " + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Creates syncignore only when neither table name exists, so an existing ignoresync table
        /// is left alone. The PRIMARY KEY on path lets the later insert or ignore statements skip
        /// duplicates in this table.
        /// </summary>
        public static void CreateTable()
        {
            string sqlcmd = string.Empty;
            if (DatabaseManager.IsTableExists("syncignore") == false && DatabaseManager.IsTableExists("ignoresync") == false)
            {
                sqlcmd = "create table syncignore (path varchar(2000) PRIMARY KEY)";
                DatabaseManager.Execute(sqlcmd);
            }

        }

        

        /// <summary>
        /// Deletes the row whose path equals the argument exactly. It needs an open connection and
        /// a chosen table name, and errors are logged together with the path.
        /// </summary>
        public static void RemovePathfromIgnoreTable(string path)
        {
            try
            {
                using (SQLiteCommand sql_cmd = sql_con.CreateCommand())
                {
                    sql_cmd.CommandText = "delete from " + tableName_Ignore + " where path = @path";
                    sql_cmd.Parameters.AddWithValue("@path", path);
                    sql_cmd.ExecuteNonQuery();
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("DatabaseManager.cs RemovePathfromIgnoreTable :: " + exp.Message + path, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Opens the database, removes the exact FolderPath entry from the ignore table and closes
        /// again; the file-name arguments play no part here.
        /// </summary>
        public static void RenameFolderPathProcessForDB(string FolderPath, string OldFilename, string RenameNewFilename)
        {            
            try
            {
                LoadDataBase();
                DatabaseManager.RemovePathfromIgnoreTable(FolderPath);
                CloseDataBase();
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("RenameRootFolderHadlerForDBTable " + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Opens the database, rewrites the ignore paths under FolderPath through
        /// ChangeConfigPathIgnoreTable, then closes.
        /// </summary>
        public static void ChangeConfigPathProcessForDB(string FolderPath, string OldFilename, string RenameNewFilename)
        {
            try
            {
                LoadDataBase();
                DatabaseManager.ChangeConfigPathIgnoreTable(FolderPath,OldFilename,RenameNewFilename);
                CloseDataBase();
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("ChangeConfigPathProcessForDB " + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Updates every row whose path starts with path and replaces all occurrences of
        /// Oldfilename inside it, not just the first. For example, with path C:\A, Oldfilename A
        /// and Newfilename B, the row C:\A\A.txt becomes C:\B\B.txt. It needs an open connection,
        /// and errors are logged with the path.
        /// </summary>
        public static void ChangeConfigPathIgnoreTable(string path, string Oldfilename,string Newfilename)
        {
            try
            {
                using (SQLiteCommand sql_cmd = sql_con.CreateCommand())
                {
                    sql_cmd.CommandText = "update  " + tableName_Ignore + " set  path = REPLACE(path, @Oldfilename, @Newfilename) where path like @path";
                    sql_cmd.Parameters.AddWithValue("@path", path + "%");
                    sql_cmd.Parameters.AddWithValue("@Oldfilename", Oldfilename);
                    sql_cmd.Parameters.AddWithValue("@Newfilename", Newfilename);
                    sql_cmd.ExecuteNonQuery();
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("DatabaseManager.cs ChangeConfigPathIgnoreTable :: " + exp.Message + path, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Reads all stored ignore paths into a list. On error it logs and returns whatever was
        /// collected, normally an empty list.
        /// </summary>
        private static List<string> GetIgnorePaths()
        {
            List<string> retPaths = new List<string>();
            try
            {
                string sqlcmd = @"select path from " + tableName_Ignore;
                SQLiteDataAdapter ad = new SQLiteDataAdapter(sqlcmd, sql_con);
                DataTable dt = new DataTable();
                ad.Fill(dt); //fill the datasource
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        retPaths.Add(dr["path"].ToString());
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("DatabaseManager.cs GetIgnorePaths :: " + exp.Message, LoggingLevel.Error);
            }
            return retPaths;
        }
        /// <summary>
        /// Runs a statement without parameters and logs its text at debug level first. Failures are
        /// logged and not rethrown, so callers cannot tell whether it ran.
        /// </summary>
        static void Execute(string txtQuery)
        {
            try
            {
                Helper.WriteToLogFile("DatabaseManager.cs Execute value :: " + txtQuery, LoggingLevel.Debug);
                using (SQLiteCommand cmd = sql_con.CreateCommand())
                {
                    cmd.CommandText = txtQuery;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("DatabaseManager.cs Execute :: " + exp.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Makes the ignore table match errorPaths and returns only the paths that were not stored
        /// before. Example: stored {a, b} and errorPaths [b, c]. Then b is removed from errorPaths,
        /// a is deleted from the table and c is inserted, so the table ends as {b, c} and [c] is
        /// returned. The caller's list is changed in place and is the returned object. List.Remove
        /// drops only one occurrence, so [b, b, c] returns [b, c]. A null list makes Intersect
        /// throw; this is logged and null is returned.
        /// </summary>
        public static List<string> AddToIgnoreDB(List<string> errorPaths)
        {
            try
            {
                DatabaseManager.LoadDataBase();
                try
                {
                    List<string> ignore_paths = GetIgnorePaths();
                    // Both set operations are computed before errorPaths is changed, so the
                    // removals below do not affect which stored rows get deleted.
                    List<string> intersectPaths = errorPaths.Intersect(ignore_paths).ToList();
                    List<string> exceptPaths = ignore_paths.Except(errorPaths).ToList();
                    foreach (var intr in intersectPaths)
                    {
                        errorPaths.Remove(intr);
                    }
                    // Each delete and each insert has its own try block, so a failing row is
                    // skipped silently and the loop goes on.
                    foreach (var extr in exceptPaths)
                    {
                        using (SQLiteCommand sql_cmd = sql_con.CreateCommand())
                        {
                            try
                            {
                                sql_cmd.CommandText = "delete from " + tableName_Ignore + " where path = @path";
                                sql_cmd.Parameters.AddWithValue("@path", extr);
                                sql_cmd.ExecuteNonQuery();
                            }
                            catch
                            {
                            }
                        }
                    }
                    foreach (string path in errorPaths)
                    {
                        using (SQLiteCommand sql_cmd = sql_con.CreateCommand())
                        {
                            try
                            {
                                sql_cmd.CommandText = "insert or ignore into " + tableName_Ignore + " (path) values (@path)";
                                sql_cmd.Parameters.AddWithValue("@path", path);
                                sql_cmd.ExecuteNonQuery();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    Helper.WriteToLogFile("DatabaseManager.cs AddToIgnoreDB :: " + exp.Message, LoggingLevel.Error);
                }
                DatabaseManager.CloseDataBase();
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("DatabaseManager.cs AddToIgnoreDB :: " + exp.Message, LoggingLevel.Error);
            }
            return errorPaths;
        }

        /// <summary>
        /// Deletes every row whose path is not exactly one space; for example, C:\a is removed
        /// while a single-space entry stays. All errors are swallowed without logging.
        /// </summary>
        public static void ClearDataBase()
        {
            try
            {
                DatabaseManager.LoadDataBase();
                try
                {
                    string tempPath = " ";
                    string sqlcmd = "delete from  " + tableName_Ignore + " where path != '" + tempPath + "'";
                    DatabaseManager.Execute(sqlcmd);
                }
                catch
                {
                }

                DatabaseManager.CloseDataBase();
            }
            catch
            {
            }
        }

    }
}

/*
 * Answers whether a path is listed in the syncignore table of a SQLite database, which is opened
 * read-only. All state is static and shared: one connection, one prepared command and one
 * parameter object. OpenSQLConnection must run before lookups. When the connection is missing or
 * not open, a lookup closes and reopens it but still returns false for that call. Every exception
 * is swallowed, so failures show up only as false.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Data.SQLite;

namespace DorteVan
{
    public static class DatabaseManager
    {
        private static SQLiteConnection sqlConnection;
        private static SQLiteCommand sqlCommand;
        /// <summary>
        /// The prepared command reuses this one parameter object, and each lookup overwrites its
        /// Value, so callers must serialize lookups.
        /// </summary>
        private static SQLiteParameter queryParam = new SQLiteParameter("@path");
        /// <summary>
        /// Resolved once, during static initialization, so later registry or folder changes are not
        /// seen.
        /// </summary>
        private static string databasePath = DataBasePath();

        public static string DataBasePath()
        {
            string dbPath = string.Empty;
            // Only an InstallationType of exactly "Server" selects the machine-wide common data
            // folder. A missing key, a missing value or any other value falls through to the
            // per-user roaming folder.
            var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            if (key != null)
            {
                string InstallationType = key.GetValue("InstallationType")?.ToString();
                if (InstallationType == "Server")
                {
                    dbPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                }
            }
            if (dbPath == string.Empty)
            {
                dbPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            return dbPath + @"\FenroDor for Windows\MangoSync.db";
        }

        public static void OpenSQLConnection()
        {
            try
            {
                // When the file is absent, the connection stays null and every lookup retries
                // opening it.
                if (File.Exists(databasePath))
                {
                    string conString = "Data Source=" + databasePath + ";Version=3;Read Only=True;Pooling=True;Max Pool Size=100";
                    sqlConnection = new SQLiteConnection(conString);
                    sqlConnection.Open();
                    // Prepared once and reused by every lookup until CloseSQLConnection disposes
                    // it.
                    sqlCommand = new SQLiteCommand("select path from syncignore where path = @path", sqlConnection);
                    sqlCommand.Parameters.Add(queryParam);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public static void CloseSQLConnection()
        {
            try
            {
                sqlCommand?.Dispose();
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                    // Nulling the field is what makes IsPresentInSyncIgnoreTable detect the closed
                    // state and trigger a reopen.
                    sqlConnection = null;
                }
            }
            catch (Exception)
            {
                //ignored
            }
        }

        private static void ReEstablishSQLConnection()
        {
            CloseSQLConnection();
            OpenSQLConnection();
        }

        public static bool IsPresentInSyncIgnoreTable(string path)
        {
            try
            {
                if (sqlConnection != null)
                {
                    if (sqlConnection.State == System.Data.ConnectionState.Open)
                    {
                        queryParam.Value = path;
                        using (SQLiteDataReader sqlReader = sqlCommand.ExecuteReader())
                        {
                            // Any returned row counts as a match, so the first Read that succeeds
                            // returns true.
                            while (sqlReader.Read())
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // The reconnect only helps later calls, because this call still ends in
                        // false.
                        ReEstablishSQLConnection();
                    }
                }
                else
                {
                    ReEstablishSQLConnection();
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return false;
        }
    }
}

/*
 * These tests check the sync-ignore database against a real SQLite file that sits in a new
 * temporary app-data folder for each test. The constructor points Constants.FENRODOR_APPDATA_PATH
 * at that folder. Dispose clears the connection pools and then deletes the database file and the
 * folder. Each test drives DatabaseManager's static calls (add, move the sync root, rename,
 * unlink, clear) and reads the stored rows back through StoredPaths. StoredPaths loads the
 * database, queries one table and closes the database again around each read. The path is a static
 * setting, so the collection attribute stops these tests from running at the same time as others
 * that set it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using DorteVan;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.DorteVanFiles
{
    /// <summary>
    /// The client's sync-ignore database (MangoSync.db under the app data folder) on a real SQLite file.
    /// </summary>
    // Constants.FENRODOR_APPDATA_PATH is shared with the SeldaTra tests of the data folder.
    [Collection("SeldaTra data folder")]
    public class DatabaseManagerTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder name: a GUID in "N" format (32 hex digits, no
        /// dashes) after "dv-db-". Runs therefore never open each other's database.
        /// </summary>
        private readonly string appDataPath;

        public DatabaseManagerTests()
        {
            appDataPath = Path.Combine(Path.GetTempPath(), "dv-db-" + Guid.NewGuid().ToString("N"));
            // The database lives at appDataPath\FenroDor for Windows\MangoSync.db, as Dispose and
            // the third test build the path, so that subfolder exists before any test touches the
            // database.
            Directory.CreateDirectory(Path.Combine(appDataPath, "FenroDor for Windows"));
            Constants.FENRODOR_APPDATA_PATH = appDataPath;
        }

        public void Dispose()
        {
            // Pooled connections can keep MangoSync.db open after CloseDataBase, which would make
            // the File.Delete below fail on Windows, so the pools are released first.
            SQLiteConnection.ClearAllPools();
            string dbFile = appDataPath + @"\FenroDor for Windows\MangoSync.db";
            if (File.Exists(dbFile))
            {
                File.Delete(dbFile);
            }
            // The recursive delete also removes anything else DatabaseManager left in the folder.
            Directory.Delete(appDataPath, true);
        }

        /// <summary>
        /// DatabaseManager must be loaded before GetDBPaths and closed after it. The sort lets the
        /// tests compare lists whatever order the rows come back in.
        /// </summary>
        private static List<string> StoredPaths(string table)
        {
            DatabaseManager.LoadDataBase();
            List<string> paths = DatabaseManager.GetDBPaths(string.Empty, table);
            DatabaseManager.CloseDataBase();
            return paths.OrderBy(p => p).ToList();
        }

        [Fact]
        public void AddingErrorPathsKeepsExactlyThoseAndReturnsTheNewOnes()
        {
            List<string> added = DatabaseManager.AddToIgnoreDB(new List<string> { @"C:\Sync\a.txt", @"C:\Sync\b.txt" });
            Assert.Equal(new[] { @"C:\Sync\a.txt", @"C:\Sync\b.txt" }, added.OrderBy(p => p));

            // AddToIgnoreDB returns only paths that were not stored before, so b is not returned
            // again. The assertions below show the table then holds exactly this latest list:
            // a.txt is gone and only b and c remain.
            added = DatabaseManager.AddToIgnoreDB(new List<string> { @"C:\Sync\b.txt", @"C:\Sync\c.txt" });
            Assert.Equal(new[] { @"C:\Sync\c.txt" }, added);
            Assert.Equal(new[] { @"C:\Sync\b.txt", @"C:\Sync\c.txt" }, StoredPaths("syncignore"));
        }

        [Fact]
        public void MovingTheSyncRootRewritesOnlyPathsUnderIt_RenameDropsThePath_ClearAndUnlinkEmpty()
        {
            DatabaseManager.AddToIgnoreDB(new List<string> { @"C:\Old\Sync\x.doc", @"C:\Old\Sync\Team\y.doc", @"E:\Other\z.doc" });

            // Only paths under the old root get the new prefix. For example,
            // C:\Old\Sync\Team\y.doc becomes D:\New\FenroDorSync\Team\y.doc, while E:\Other\z.doc
            // stays as it is.
            DatabaseManager.ChangeConfigPathProcessForDB(@"C:\Old\Sync", @"C:\Old\Sync", @"D:\New\FenroDorSync");
            Assert.Equal(new[] { @"D:\New\FenroDorSync\Team\y.doc", @"D:\New\FenroDorSync\x.doc", @"E:\Other\z.doc" }, StoredPaths("syncignore"));

            // A rename removes the renamed path from the table instead of rewriting it to w.doc.
            DatabaseManager.RenameFolderPathProcessForDB(@"D:\New\FenroDorSync\x.doc", "x.doc", "w.doc");
            Assert.Equal(new[] { @"D:\New\FenroDorSync\Team\y.doc", @"E:\Other\z.doc" }, StoredPaths("syncignore"));

            DatabaseManager.UnLinkDB();
            Assert.Empty(StoredPaths("syncignore"));

            DatabaseManager.AddToIgnoreDB(new List<string> { @"C:\Sync\again.txt" });
            // ClearDataBase, like UnLinkDB above, leaves the table with no rows.
            DatabaseManager.ClearDataBase();
            Assert.Empty(StoredPaths("syncignore"));
        }

        [Fact]
        public void AnExistingIgnoresyncTableIsTheOneUsed()
        {
            string dbFile = appDataPath + @"\FenroDor for Windows\MangoSync.db";
            // The database is created with the table named ignoresync before DatabaseManager ever
            // opens it, so the add below finds that table already there.
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbFile + ";Version=3;New=True"))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand("create table ignoresync (path varchar(2000) PRIMARY KEY)", connection))
                {
                    command.ExecuteNonQuery();
                }
            }

            DatabaseManager.AddToIgnoreDB(new List<string> { @"C:\Sync\old-client.txt" });

            Assert.Equal(new[] { @"C:\Sync\old-client.txt" }, StoredPaths("ignoresync"));
            DatabaseManager.LoadDataBase();
            // The assertions show that the add went into ignoresync and that no syncignore table
            // was created alongside it. IsTableExists is only asked while the database is loaded.
            Assert.False(DatabaseManager.IsTableExists("syncignore"));
            DatabaseManager.CloseDataBase();
        }
    }
}

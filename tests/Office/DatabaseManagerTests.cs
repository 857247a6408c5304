/*
 * These tests build small csync journal SQLite files in the temp folder and check
 * DatabaseManager.GetETag. It returns the md5 column of the metadata row whose path matches. It
 * returns an empty string when the row, the metadata table or the file is missing. Every test
 * class that opens SQLite joins the SQLite collection, so xunit never runs two of them at once.
 */
using System.Data.SQLite;
using System.IO;
using OfficeConnectUI;
using Xunit;

namespace FenroDor.Tests.Office
{
    /// <summary>
    /// The test classes that open SQLite: under Mono, two threads making the first call into the
    /// native library at once can fail with DllNotFoundException (its dllmap is read by one of them).
    /// </summary>
    [CollectionDefinition(Name)]
    public class SQLiteCollection
    {
        /// <summary>
        /// The collection name is a constant so that the definition and each [Collection] attribute
        /// use the same text.
        /// </summary>
        public const string Name = "SQLite";
    }

    [Collection(SQLiteCollection.Name)]
    public class DatabaseManagerTests
    {
        private static string CreateJournal(bool withMetadata)
        {
            // A random file name means repeated or parallel runs never open the same journal.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csync_journal.db");
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + path + ";Version=3"))
            {
                connection.Open();
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    // With metadata, the file holds two rows with paths using forward slashes.
                    // Without it, the file holds only an unrelated table named "other".
                    command.CommandText = withMetadata
                        ? "CREATE TABLE metadata (path TEXT, md5 TEXT); INSERT INTO metadata VALUES (@path1, @md51), (@path2, @md52);"
                        : "CREATE TABLE other (path TEXT);";
                    command.Parameters.AddWithValue("@path1", "Team/Plans/Deck.pptx");
                    command.Parameters.AddWithValue("@md51", "etag-1");
                    command.Parameters.AddWithValue("@path2", "Team/Notes.docx");
                    command.Parameters.AddWithValue("@md52", "etag-2");
                    command.ExecuteNonQuery();
                }
            }
            return path;
        }

        [Fact]
        public void GetETag_FindsTheFileByItsPathWithBackslashes()
        {
            string journal = CreateJournal(true);
            try
            {
                // The lookup path uses backslashes but still finds the row stored as
                // "Team/Plans/Deck.pptx", so separators are matched either way.
                Assert.Equal("etag-1", DatabaseManager.GetETag(journal, "Team\\Plans\\Deck.pptx"));
                Assert.Equal("etag-2", DatabaseManager.GetETag(journal, "Team/Notes.docx"));
                Assert.Equal(string.Empty, DatabaseManager.GetETag(journal, "Team/Missing.docx"));
            }
            finally
            {
                // Pooled connections can keep the journal open, so they are released before the
                // delete.
                SQLiteConnection.ClearAllPools();
                File.Delete(journal);
            }
        }

        [Fact]
        public void GetETag_IsEmptyWithoutAJournalOrItsMetadataTable()
        {
            string journal = CreateJournal(false);
            try
            {
                Assert.Equal(string.Empty, DatabaseManager.GetETag(journal, "Team/Notes.docx"));
                // A path to a file that does not exist gives an empty string as well, not an
                // exception.
                Assert.Equal(string.Empty, DatabaseManager.GetETag(journal + ".missing", "Team/Notes.docx"));
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
                File.Delete(journal);
            }
        }
    }
}

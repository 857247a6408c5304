extern alias overlay;
using System;
using System.Data.SQLite;
using System.IO;
using System.Runtime.CompilerServices;
using overlay::DorteVan;
using overlay::MyIconOverlayHandlerError;
using SharpShell.Interop;
using Xunit;

namespace FenroDor.Tests.Overlay
{
    public class OverlayHandlerTests
    {
        private const int S_OK = 0;

        /// <summary>
        /// Writes the client's sync database with one ignored path where the overlay looks for it
        /// (the application data folder, here XDG_CONFIG_HOME under Mono; the file path is built the
        /// overlay's way) and creates the handler there.
        /// </summary>
        private static IShellIconOverlayIdentifier CreateHandlerOverDatabase(string ignoredPath)
        {
            string appData = Path.Combine(Path.GetTempPath(), "overlay-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(appData, "FenroDor for Windows"));
            using (var connection = new SQLiteConnection("Data Source=" + appData + @"\FenroDor for Windows\MangoSync.db;Version=3"))
            {
                connection.Open();
                using (var command = new SQLiteCommand("create table syncignore (path text); insert into syncignore (path) values (@path)", connection))
                {
                    command.Parameters.AddWithValue("@path", ignoredPath);
                    command.ExecuteNonQuery();
                }
            }

            string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            try
            {
                // The database path is fixed when DatabaseManager is first used.
                return new AFenroDorIgnoreIconHandler();
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
            }
        }

        /// <summary>
        /// Kept out of the test method: Mono may set up DatabaseManager (and fix its database path)
        /// as soon as a method naming it is compiled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CloseConnection()
        {
            DatabaseManager.CloseSQLConnection();
        }

        [Fact]
        public void ShowsTheOverlayExactlyOnIgnoredPaths()
        {
            IShellIconOverlayIdentifier handler = CreateHandlerOverDatabase(@"C:\Users\ann\FenroDor\Sales\draft.docx");

            Assert.Equal(S_OK, handler.IsMemberOf(@"C:\Users\ann\FenroDor\Sales\draft.docx", FILE_ATTRIBUTE.FILE_ATTRIBUTE_NORMAL));
            Assert.NotEqual(S_OK, handler.IsMemberOf(@"C:\Users\ann\FenroDor\Sales\final.docx", FILE_ATTRIBUTE.FILE_ATTRIBUTE_NORMAL));
            Assert.NotEqual(S_OK, handler.IsMemberOf(@"C:\Users\ann\FenroDor\Sales", FILE_ATTRIBUTE.FILE_ATTRIBUTE_DIRECTORY));

            // After the connection is closed the next question reopens it.
            CloseConnection();
            handler.IsMemberOf(@"C:\Users\ann\FenroDor\Sales\draft.docx", FILE_ATTRIBUTE.FILE_ATTRIBUTE_NORMAL);
            Assert.Equal(S_OK, handler.IsMemberOf(@"C:\Users\ann\FenroDor\Sales\draft.docx", FILE_ATTRIBUTE.FILE_ATTRIBUTE_NORMAL));
        }
    }
}

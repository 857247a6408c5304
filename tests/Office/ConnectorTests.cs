/*
 * These tests run OfficeConnectUI's Connector against LoopbackHttpServer, which records each
 * request's path with its query and its cookie and answers through the handler it is given. xunit
 * builds a new instance for each test, so the constructor sets SoldaFenWrapper's network and
 * online flags before every test. The tests check the addresses built for co-author polling,
 * locking and unlocking, downloads and file details, plus how JSON replies become tables.
 */
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using OfficeConnectUI;
using Xunit;

namespace FenroDor.Tests.Office
{
    public class ConnectorTests
    {
        public ConnectorTests()
        {
            SoldaFenWrapper.mblnIsNetWorkConnected = true;
            SoldaFenWrapper.mblnIsOnlineMode = true;
        }

        [Fact]
        public void CoAuthorCheckStatus_AsksFromTheLastPollAndReadsTheNextPollTimeAndEditors()
        {
            string json = "{\"ms_response\":{\"next_poll_time\":\"1700000130\",\"users\":[{\"user_id\":\"5\",\"coauthor_name\":\"Ann\"},{\"user_id\":\"9\",\"coauthor_name\":\"Bo\"}]}}";
            using (LoopbackHttpServer server = new LoopbackHttpServer((request, response) => LoopbackHttpServer.Write(response, json)))
            {
                string nextPoll;
                // The third argument becomes last_poll_time and the last one client_version_no.
                // The session string goes out as the Cookie header, and nextPoll is filled from
                // next_poll_time in the reply.
                DataSet status = new Connector(server.Url, true).CoAuthorCheckStatus(server.Url, "42", "1700000100", "_felix_session_id=s1", out nextPoll, "3");

                Assert.Equal("/api/files/42/check_coauthor_status.json?last_poll_time=1700000100&client_version_no=3", server.Requests[0].PathAndQuery);
                Assert.Equal("_felix_session_id=s1", server.Requests[0].Cookie);
                Assert.Equal("1700000130", nextPoll);
                Assert.Equal(2, status.Tables["users"].Rows.Count);
                Assert.Equal("Bo", status.Tables["users"].Rows[1]["coauthor_name"]);
            }
        }

        [Fact]
        public void UnLockDocument_ChecksInAModifiedDocument()
        {
            using (LoopbackHttpServer server = new LoopbackHttpServer((request, response) => LoopbackHttpServer.Write(response, "{\"ms_response\":{\"success\":true}}")))
            {
                Connector connector = new Connector(server.Url);
                // Lock and unlock share one address pattern. Unlock with false has no query, and
                // with true it adds ?checkin=1.
                connector.LockDocument("42", "_felix_session_id=s1");
                connector.UnLockDocument("42", "_felix_session_id=s1", false);
                connector.UnLockDocument("42", "_felix_session_id=s1", true);

                Assert.Equal("/api/files/42/lock.json", server.Requests[0].PathAndQuery);
                Assert.Equal("/api/files/42/unlock.json", server.Requests[1].PathAndQuery);
                Assert.Equal("/api/files/42/unlock.json?checkin=1", server.Requests[2].PathAndQuery);
            }
        }

        [Fact]
        public void DownloadFile_FetchesTheCoAuthorCopyWithTheSessionAndReadsItsVersion()
        {
            byte[] content = Encoding.UTF8.GetBytes("deck bytes");
            using (LoopbackHttpServer server = new LoopbackHttpServer((request, response) =>
            {
                // The version is sent in a file_version_no response header, and DownloadFile reads
                // it from there into its out parameter.
                response.Headers.Add("file_version_no", "7");
                response.ContentLength64 = content.Length;
                response.OutputStream.Write(content, 0, content.Length);
            }))
            {
                string localPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pptx");
                try
                {
                    int version;
                    // The session is appended to the download address as a query after
                    // coauthor=office, giving "/s/AbC?coauthor=office&_felix_session_id=s1". An
                    // empty result means the download worked.
                    string result = new Connector(server.Url).DownloadFile(server.Url + "/s/AbC", localPath, "_felix_session_id=s1", out version);

                    Assert.Equal(string.Empty, result);
                    Assert.Equal("/s/AbC?coauthor=office&_felix_session_id=s1", server.Requests[0].PathAndQuery);
                    Assert.Equal(7, version);
                    Assert.Equal("deck bytes", File.ReadAllText(localPath));
                }
                finally
                {
                    File.Delete(localPath);
                }
            }
        }

        [Fact]
        public void DownloadFile_ReportsAnErrorWhenTheFileCannotBeWritten()
        {
            using (LoopbackHttpServer server = new LoopbackHttpServer((request, response) => LoopbackHttpServer.Write(response, "deck bytes")))
            {
                // The random folder in this path is never created, so the file cannot be written.
                // Only a non-empty result is required, not its text.
                string localPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "deck.pptx");
                int version;
                string result = new Connector(server.Url).DownloadFile(server.Url + "/s/AbC", localPath, "_felix_session_id=s1", out version);

                Assert.NotEqual(string.Empty, result);
            }
        }

        [Fact]
        public void GetDataSetFromJSON_ReadsAnUploadConflict()
        {
            // The reply has no ms_response wrapper, and the second argument names the table its
            // object lands in.
            DataSet result = new Connector("http://127.0.0.1").GetDataSetFromJSON("{\"status\":\"409\",\"info\":\"A newer version of this file exists.\"}", "UploadError");

            DataTable error = result.Tables["UploadError"];
            Assert.Equal("409", error.Rows[0]["status"]);
            Assert.Equal("A newer version of this file exists.", error.Rows[0]["info"]);
        }

        [Fact]
        public void GetFileDetails_GivesTheFileAndRoleTables()
        {
            string json = "{\"ms_response\":{\"file\":{\"id\":\"42\",\"version_no\":\"4\",\"is_checkedout\":\"true\",\"checkout_user_id\":\"9\"},\"role\":{\"can_edit\":\"true\"}}}";
            using (LoopbackHttpServer server = new LoopbackHttpServer((request, response) => LoopbackHttpServer.Write(response, json)))
            {
                string response = null;
                // After a successful call the ref response is set to empty, and the tables "file"
                // and "role" come from the objects inside ms_response.
                DataSet details = new Connector(server.Url).GetFileDetails("42", "_felix_session_id=s1", ref response);

                Assert.Equal("/api/files/42.json", server.Requests[0].PathAndQuery);
                Assert.Equal(string.Empty, response);
                Assert.Equal("4", details.Tables["file"].Rows[0]["version_no"]);
                Assert.Equal("9", details.Tables["file"].Rows[0]["checkout_user_id"]);
                Assert.Equal("true", details.Tables["role"].Rows[0]["can_edit"]);
            }
        }
    }
}

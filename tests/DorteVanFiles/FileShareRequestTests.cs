using System;
using System.Collections.Concurrent;
using DorteVan;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.DorteVanFiles
{
    /// <summary>
    /// The share window's requests, through the connector's request queue to a server on this
    /// machine that does not answer; the answer event carries the request that was sent: the link
    /// lookup for paths picked in the sync tab (Helper.GetRelativePath, then
    /// getMLinkMultipleORSingle) and the share itself (sendShareFile).
    /// </summary>
    // Constants.loggedInState, the queue's gate, is also set by the chat connector tests.
    [Collection("DorteVan chat")]
    public class FileShareRequestTests
    {
        private const string SyncFolder = @"C:\Users\ann\FenroDorSync\";

        private static SoldaFen Send(Action<FenroDorJsonConnector, BlockingCollection<SoldaFen>> send)
        {
            int loggedInState = Constants.loggedInState;
            string syncFolder = Constants.FENRODORSYNCFOLDERPATH;
            Constants.loggedInState = (int)Constants.ControlStatus.NormalLogin;
            Constants.FENRODORSYNCFOLDERPATH = SyncFolder;
            try
            {
                BlockingCollection<SoldaFen> answers = new BlockingCollection<SoldaFen>();
                send(new FenroDorJsonConnector("https://127.0.0.1:1"), answers);
                SoldaFen answer;
                Assert.True(answers.TryTake(out answer, 20000), "the answer event did not come");
                return answer;
            }
            finally
            {
                Constants.loggedInState = loggedInState;
                Constants.FENRODORSYNCFOLDERPATH = syncFolder;
            }
        }

        private static string LinkLookup(string localPaths)
        {
            return Send((connector, answers) =>
            {
                connector.getMLinkResponseEvent += sender => answers.Add((SoldaFen)sender);
                connector.getMLinkMultipleORSingle(Helper.GetRelativePath(localPaths), false, false);
            }).RequestURL;
        }

        [Fact]
        public void ASyncedFileAndTwoJoinedPathsAreLookedUpByTheirPathInTheSyncFolder()
        {
            Assert.Equal("https://127.0.0.1:1/api/files/get_mlink.json?path=Docs%2FPlan%201.docx", LinkLookup(SyncFolder + @"Docs\Plan 1.docx"));
            Assert.Equal("https://127.0.0.1:1/api/files/get_mlink.json?path=Docs%2Fa.docx%7CDeck.pptx", LinkLookup(SyncFolder + @"Docs\a.docx|" + SyncFolder + "Deck.pptx"));
        }

        [Fact]
        public void SharingWithColleaguesOnlyPostsJson()
        {
            SoldaFen answer = Send((connector, answers) =>
            {
                connector.ShareFile1ResponseEvent += sender => answers.Add((SoldaFen)sender);
                connector.sendShareFile("https://127.0.0.1:1/api/files/42/permissions.json", "\"12,34\"", "2", string.Empty, "See \"this\"");
            });

            Assert.Equal("POST", answer.requestData.strRequestMethod);
            Assert.Equal("{\"ms_request\":{\"user_ids\":\"12,34\",\"role_id\":\"2\",\"conv_ids\":\"\",\"message\":\"See &#34;this&#34;\"}}", answer.requestData.strRequestText);
        }
    }
}

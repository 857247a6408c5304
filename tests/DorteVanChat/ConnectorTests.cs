/*
 * Runs FenroDorJsonConnector with the network flag off and a normal-login state. Each response
 * event adds its request's name to a blocking queue, so a test can read back the order in which
 * requests were answered. The mark-all-read handler holds the queue's worker on a gate until the
 * test has queued more requests, so those requests are still waiting when the ordering is checked.
 * The constructor saves and overrides two shared statics and subscribes the handlers. Dispose
 * opens the gate first, then unsubscribes and puts the statics back.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Threading;
using DorteVan;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.DorteVanChat
{
    /// <summary>
    /// The connector's reading of server JSON into tables, and its request queue: requests run one
    /// after another, sign-in and the colleague list go ahead of waiting requests, sign-out drops
    /// them. The queue runs without a network here, so every request ends at once in its event.
    /// </summary>
    [Collection(ChatCollection.Name)]
    public class ConnectorTests : IDisposable
    {
        /// <summary>
        /// This is the upper bound for every wait in these tests, so a queue that never answers
        /// fails an assert instead of hanging the run.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        private readonly FenroDorJsonConnector connector;
        /// <summary>
        /// Holds the names of answered requests in the order their events fired; Next takes them
        /// out one at a time.
        /// </summary>
        private readonly BlockingCollection<string> answered = new BlockingCollection<string>();
        /// <summary>
        /// The first reply sets this once the worker is inside it, so a test knows the queue is
        /// busy before it queues more requests.
        /// </summary>
        private readonly ManualResetEventSlim firstEntered = new ManualResetEventSlim();
        /// <summary>
        /// The first reply waits on this gate. The test sets it after queuing the rest, and Dispose
        /// sets it as well, so a failed test does not leave the worker held.
        /// </summary>
        private readonly ManualResetEventSlim releaseFirst = new ManualResetEventSlim();
        /// <summary>
        /// These statics outlive this instance, so their old values are kept here and restored in
        /// Dispose.
        /// </summary>
        private readonly int oldLoggedInState;
        private readonly bool oldNetworkState;

        public ConnectorTests()
        {
            connector = new FenroDorJsonConnector("https://localhost");
            oldNetworkState = SoldaFenWrapper.mblnIsNetWorkConnected;
            // Set before any request is queued, because a request queued with the flag still on
            // would try the network.
            SoldaFenWrapper.mblnIsNetWorkConnected = false;
            oldLoggedInState = Constants.loggedInState;
            // The login state gates the queue, and NormalLogin lets the requests through.
            Constants.loggedInState = (int)Constants.ControlStatus.NormalLogin;
            connector.MarkEverythingAsReadResponseEvent += OnMarkEverythingAsRead;
            connector.HashTagResponseEvent += OnHashTags;
            connector.SpecialFeedListResponseEvent += OnSpecialFeeds;
            connector.FollowerListResponseEvent += OnFollowers;
            connector.LogoutResponseEvent += OnLogout;
        }

        public void Dispose()
        {
            // Opened before the handlers are detached, so a worker still held in the first reply
            // returns first.
            releaseFirst.Set();
            connector.MarkEverythingAsReadResponseEvent -= OnMarkEverythingAsRead;
            connector.HashTagResponseEvent -= OnHashTags;
            connector.SpecialFeedListResponseEvent -= OnSpecialFeeds;
            connector.FollowerListResponseEvent -= OnFollowers;
            connector.LogoutResponseEvent -= OnLogout;
            Constants.loggedInState = oldLoggedInState;
            SoldaFenWrapper.mblnIsNetWorkConnected = oldNetworkState;
        }

        // The first reply holds the queue's worker until the test has queued the rest.
        private void OnMarkEverythingAsRead(object sender)
        {
            answered.Add("mark all read");
            firstEntered.Set();
            // The wait is bounded by Wait, so the worker returns even if the test never opens the
            // gate.
            releaseFirst.Wait(Wait);
        }

        private void OnHashTags(object sender) { answered.Add("hash tags"); }
        private void OnSpecialFeeds(object sender) { answered.Add("special feeds"); }
        private void OnFollowers(object sender) { answered.Add("colleagues"); }
        private void OnLogout(object sender) { answered.Add("logout"); }

        private string Next()
        {
            string name;
            // Fails the test if no event arrives within Wait, instead of blocking.
            Assert.True(answered.TryTake(out name, Wait));
            return name;
        }

        [Fact]
        public void Server_json_becomes_tables_named_by_its_objects()
        {
            string json = "{\"ms_response\":{\"user\":{\"id\":\"7\",\"name\":\"Ann\",\"push_url\":\"push.example:5222\"},"
                + "\"configurations\":[{\"name\":\"min_password_length\",\"value\":\"8\"},{\"name\":\"password_complexity\",\"value\":\"high\"}]}}";
            string error = "{\"ms_errors\":{\"error\":{\"error_code\":\"40322\",\"message\":\"Sync limit\"}}}";

            DataSet reply = connector.GetDataSetFromJSON(json);
            // The static overload takes a root name. Here it reads an ms_errors reply, and the
            // inner error object becomes a table of its own.
            DataSet errors = FenroDorJsonConnector.GetDataSetFromJSON(error, "root");

            Assert.Equal("Ann", reply.Tables["user"].Rows[0]["name"]);
            Assert.Equal("push.example:5222", reply.Tables["user"].Rows[0]["push_url"]);
            // The configurations array becomes one table with one row per element, in array order,
            // so row 1 is the second element.
            Assert.Equal(2, reply.Tables["configurations"].Rows.Count);
            Assert.Equal("high", reply.Tables["configurations"].Rows[1]["value"]);
            Assert.Equal("40322", errors.Tables["error"].Rows[0]["error_code"]);
            // A bare "OK" is no JSON and gives an empty set.
            Assert.Empty(connector.GetDataSetFromJSON("OK").Tables);
        }

        [Fact]
        public void The_colleague_list_goes_ahead_of_requests_already_waiting()
        {
            connector.markEverythingAsRead();
            // Waits until the worker is inside the first reply, so the next three requests are all
            // still waiting when they are queued.
            Assert.True(firstEntered.Wait(Wait));

            connector.GetHashTagList();
            connector.getSpecialFeedList();
            // Queued last, yet expected to be answered right after the held request.
            connector.getOnlineColleaguesList(string.Empty);
            // Releases the worker; from here on the queue drains in its own order.
            releaseFirst.Set();

            Assert.Equal("mark all read", Next());
            Assert.Equal("colleagues", Next());
            Assert.Equal("hash tags", Next());
            Assert.Equal("special feeds", Next());
        }

        [Fact]
        public void Signing_out_drops_the_requests_still_waiting()
        {
            connector.markEverythingAsRead();
            Assert.True(firstEntered.Wait(Wait));

            connector.GetHashTagList();
            connector.getSpecialFeedList();
            // Queued behind two waiting requests, which the test then expects never to answer.
            connector.LogoutSession("https://localhost/api/logout.json");
            releaseFirst.Set();

            Assert.Equal("mark all read", Next());
            Assert.Equal("logout", Next());
            string more;
            // Half a second without any event is taken to mean the dropped requests did not run.
            Assert.False(answered.TryTake(out more, TimeSpan.FromMilliseconds(500)));
        }

        [Fact]
        public void A_relogin_given_up_after_three_tries_is_not_left_running()
        {
            int oldCounter = FenroDorJsonConnector.loginRequestRetryCounter;
            // With three tries already spent, ReAuthenticate is expected to give up at once,
            // returning an empty string and clearing the reauthentication flag.
            FenroDorJsonConnector.loginRequestRetryCounter = 3;
            try
            {
                Assert.Equal(string.Empty, connector.ReAuthenticate());
                Assert.False(Constants.isInReauthenticationProcess);
            }
            finally
            {
                // The static counter and flag are put back so that later tests see their earlier
                // values.
                FenroDorJsonConnector.loginRequestRetryCounter = oldCounter;
                Constants.isInReauthenticationProcess = false;
            }
        }
    }
}

/*
 * These tests check how the JSONConnector FenroDorJsonConnector turns server replies into tables.
 * The instance GetDataFromJSON gives the list table inside ms_response. The static
 * GetDataSetFromJSON gives an "error" table for an ms_errors reply. A plain reply, an empty reply
 * or a reply that is not JSON gives null from GetDataFromJSON and a DataSet with no tables from
 * GetDataSetFromJSON.
 */
using System.Data;
using JSONConnector;
using Xunit;

namespace FenroDor.Tests.JSONConnector
{
    public class JsonToDataSetTests
    {
        [Fact]
        public void AListReplyGivesTheListTable()
        {
            string json = "{\"ms_response\":{\"folders\":[{\"id\":\"11\",\"name\":\"Reports\"},{\"id\":\"12\",\"name\":\"Plans\"}],\"total_count\":\"2\"}}";

            // The folders array becomes a table named "folders" with one row per element (two
            // here). The single value total_count is not what comes back.
            DataTable folders = new FenroDorJsonConnector("127.0.0.1").GetDataFromJSON(json);

            Assert.Equal("folders", folders.TableName);
            Assert.Equal(2, folders.Rows.Count);
            Assert.Equal("Plans", folders.Rows[1]["name"]);
        }

        [Fact]
        public void AnErrorReplyGivesTheErrorTable()
        {
            string json = "{\"ms_errors\":{\"error\":{\"error_code\":\"401\",\"message\":\"Session expired\"}}}";

            DataSet ds = FenroDorJsonConnector.GetDataSetFromJSON(json, string.Empty);

            Assert.True(ds.Tables.Contains("error"));
            Assert.Equal("401", ds.Tables["error"].Rows[0]["error_code"]);
            Assert.Equal("Session expired", ds.Tables["error"].Rows[0]["message"]);
        }

        [Fact]
        public void EmptyAndPlainRepliesGiveNothingToShow()
        {
            // The cases are: plain text, a reply whose list is empty next to a null, a reply
            // holding only a zero count, and text that is not JSON.
            string[] replies =
            {
                "OK",
                "{\"ms_response\":{\"transaction_id\":null,\"folders\":[]}}",
                "{\"ms_response\":{\"total_count\":\"0\"}}",
                "not json",
            };
            foreach (string reply in replies)
            {
                Assert.Null(FenroDorJsonConnector.GetDataFromJSON(reply, string.Empty));
                Assert.Empty(FenroDorJsonConnector.GetDataSetFromJSON(reply, string.Empty).Tables);
            }
        }
    }
}

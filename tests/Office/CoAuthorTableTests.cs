using System.Data;
using OfficeConnectUI;
using OfficeConnectUI.MSOffice;
using Xunit;

namespace FenroDor.Tests.Office
{
    /// <summary>
    /// OfficeDocument keeps the server's co-author list and the lock holder for the ribbons, which read
    /// user_id, coauthor_name and CheckedOutUser's name and e-mail. OfficeDocument itself holds WPF
    /// windows in its fields and does not load under Mono; these tests take the server's answer through
    /// the Connector call and the CoAuthorTable steps it makes.
    /// </summary>
    public class CoAuthorTableTests
    {
        private const string FileEditors = "{\"ms_response\":{\"can_remove\":\"true\",\"users\":["
            + "{\"id\":\"5\",\"name\":\"Ann Lee\",\"email\":\"ann@example.com\",\"role\":\"OWNER\",\"photo\":\"/p/5.png\",\"status\":\"\"},"
            + "{\"id\":\"9\",\"name\":\"Bo Chan\",\"email\":\"bo@example.com\",\"role\":\"EDITOR\",\"photo\":\"/p/9.png\",\"status\":\"EDIT_STARTED\"}]}}";

        public CoAuthorTableTests()
        {
            SoldaFenWrapper.mblnIsNetWorkConnected = true;
            SoldaFenWrapper.mblnIsOnlineMode = true;
        }

        private static DataTable LoadCoAuthors()
        {
            using (LoopbackHttpServer server = new LoopbackHttpServer((request, response) => LoopbackHttpServer.Write(response, FileEditors)))
            {
                DataSet users = new Connector(server.Url, true).CoAuthorList(server.Url, "42", "_felix_session_id=s1");
                return CoAuthorTable.ForRibbon(users.Tables["users"]);
            }
        }

        [Fact]
        public void TheCoAuthorListGivesTheRibbonEachCollaboratorsIdAndName()
        {
            DataTable coAuthors = LoadCoAuthors();

            Assert.Equal(2, coAuthors.Rows.Count);
            Assert.Equal("9", coAuthors.Rows[1]["user_id"].ToString());
            Assert.Equal("Bo Chan", coAuthors.Rows[1]["coauthor_name"].ToString());
        }

        [Fact]
        public void TheLockHolderTakesNameAndEmailFromTheCoAuthorList()
        {
            DataTable coAuthors = LoadCoAuthors();
            User holder = new User { id = 9 };
            User stranger = new User { id = 7, name = "Cy Dee" };

            CoAuthorTable.FillUser(holder, coAuthors);
            CoAuthorTable.FillUser(stranger, coAuthors);

            Assert.Equal("Bo Chan", holder.name);
            Assert.Equal("bo@example.com", holder.email);
            Assert.Equal("Cy Dee", stranger.name);
        }
    }
}

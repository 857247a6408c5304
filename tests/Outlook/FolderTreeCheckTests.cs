/*
 * Builds a DataSet shaped like a folder listing, turns it into TreeViewModel nodes and checks that
 * checking a folder cascades to its sub-folders.
 */
using System.Collections.Generic;
using System.Data;
using BrisaTix;
using Xunit;

namespace FenroDor.Tests.OutlookAddIn
{
    public class FolderTreeCheckTests
    {
        /// <summary>
        /// Checking a folder checks its sub-folders; one over its sync limit turns itself off again
        /// once the view listens, and the sub-folders after it are still checked.
        /// </summary>
        [Fact]
        public void CheckingAFolderChecksTheSubFoldersAfterOneOverItsSyncLimit()
        {
            DataSet folders = new DataSet();
            DataTable root = folders.Tables.Add("root");
            root.Columns.Add("name");
            root.Columns.Add("path");
            root.Rows.Add("Cloud", "/");
            DataTable children = folders.Tables.Add("children");
            foreach (string column in new[] { "name", "root_id", "folderType", "privacyType", "path", "id", "isSyncLimitExceeded" })
            {
                children.Columns.Add(column);
            }
            // Rows are tied by these two integer columns: Projects carries 1 and 0, while A, B and
            // C carry 1 in children_id_0, which places them under Projects.
            children.Columns.Add("children_id", typeof(int));
            children.Columns.Add("children_id_0", typeof(int));
            children.Rows.Add("Projects", "0", "u", "private", "/Projects", "10", "false", 1, 0);
            children.Rows.Add("A", "1", "u", "private", "/Projects/A", "11", "false", 2, 1);
            // B's isSyncLimitExceeded is "true", so B is the one expected to uncheck itself.
            children.Rows.Add("B", "1", "u", "private", "/Projects/B", "12", "true", 3, 1);
            children.Rows.Add("C", "1", "u", "private", "/Projects/C", "13", "false", 4, 1);

            TreeViewModel projects = TreeViewModel.SetTree(folders)[0].Children[0];
            // Empty handlers give each node a listener; without one, B's reset would not happen
            // and the middle value would stay true.
            projects.PropertyChanged += (sender, e) => { };
            foreach (TreeViewModel folder in projects.Children)
            {
                folder.PropertyChanged += (sender, e) => { };
            }
            // Setting false first makes the following true a real change that cascades down,
            // whatever state the nodes started in.
            projects.IsChecked = false;
            projects.IsChecked = true;

            List<TreeViewModel> subFolders = projects.Children;
            // A and C checked and B back to false shows that the cascade went on past B.
            Assert.Equal(new bool?[] { true, false, true }, new[] { subFolders[0].IsChecked, subFolders[1].IsChecked, subFolders[2].IsChecked });
        }
    }
}

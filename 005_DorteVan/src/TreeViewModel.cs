/*
 * Builds a tri-state checkbox tree of folders from a DataSet and later turns the user's choices
 * back into rows. SetTree reads the root row and the children table, builds two levels of nodes,
 * presets each check state from the synced-folder list, then links parents through Initialize. The
 * root and the DataSet live in static fields, so GetTree reports on the most recent SetTree call.
 * Checking a node pushes its state down to every descendant and recomputes each ancestor as true,
 * false, or null when its children differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using SeldaTra;

namespace DorteVan
{
    public class TreeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// treeView, tv and _ldsListData are shared by every instance and replaced on each SetTree
        /// call; GetTree and ProcessNode read them.
        /// </summary>
        private static List<TreeViewModel> treeView = null;
        private static TreeViewModel tv = null;
        private static DataSet _ldsListData = new DataSet();
        private TreeViewModel _parent;
        /// <summary>
        /// null marks a mixed state, and it is also forced for the unselectable node name.
        /// </summary>
        private bool? _isChecked = false;
        private string _isVisible = "Visible";
        private const string UnselectableNodeName = "Network Drive";
        private TreeViewModel(string name)
        {
            this.Name = name;
            this.Children = new List<TreeViewModel>();
            this.IsRoot = false;
            this.Type = "u";
            this.Path = string.Empty;
            this.IsInitiallyExpanded = false;
            this.IsInitiallyVisibility = true;
        }

        public string Name { get; private set; }
        public List<TreeViewModel> Children { get; private set; }
        public bool IsInitiallySelected { get; private set; }
        public bool IsInitiallyExpanded { get; private set; }
        public bool IsInitiallyVisibility { get; private set; }
        public bool IsRoot { get; private set; }
        public string Type { get; private set; }
        public string Path { get; private set; }
        public string privacyType { get; private set; }
        public bool isSyncLimitExceeded { get; private set; }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { SetIsChecked(value, true, true); }
        }

        public string IsVisible
        {
            get { return _isVisible; }
            set { SetIsVisible(value); }
        }

        /// <summary>
        /// A notification is raised only on an actual change, so setting the same value twice is
        /// silent.
        /// </summary>
        private void SetIsVisible(string value)
        {
            if (value.Equals(_isVisible))
                return;
            _isVisible = value;
            this.NotifyPropertyChanged("IsVisible");
        }
        /// <summary>
        /// The early return on an unchanged value is what stops the child-parent recursion from
        /// looping. Children are updated with updateParent false, so the parent is recomputed once
        /// rather than once per child. A null value is never pushed down, so marking a node mixed
        /// leaves its children as they are.
        /// </summary>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _isChecked)
                return;
            // The node with this name can never be checked or unchecked; it is only held as null.
            if (this.Name.Equals(UnselectableNodeName))
                value = null;
            _isChecked = value;

            if (updateChildren && _isChecked.HasValue)
                this.Children.ForEach(c => c.SetIsChecked(_isChecked, true, false));

            // _parent is set only by Initialize, so changes made while the tree is being built do
            // not travel upward.
            if (updateParent && _parent != null)
                _parent.VerifyCheckedState();

            this.NotifyPropertyChanged("IsChecked");
        }

        /// <summary>
        /// All-true children give true, all-false children give false, and any mix or no children
        /// gives null. For example, children true, true, false end at null on the third child. The
        /// result is applied without touching the children, but it still continues upward.
        /// </summary>
        private void VerifyCheckedState()
        {
            bool? state = null;
            for (int i = 0; i < this.Children.Count; ++i)
            {
                bool? current = this.Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            this.SetIsChecked(state, false, true);
        }

        private void VerifyVisibleStateState()
        {
        }

        /// <summary>
        /// Links every descendant to its parent recursively. Upward propagation in SetIsChecked
        /// depends on these links, so this runs only after the whole tree exists.
        /// </summary>
        private void Initialize()
        {
            foreach (TreeViewModel child in this.Children)
            {
                child._parent = this;
                child.Initialize();
            }
        }

        /// <summary>
        /// Expects a root table whose first row holds name and path, plus a children table. On an
        /// exception the error is logged and the list is returned as it stands; a failure before
        /// the new list is made returns the previous list, or null on the first call.
        /// </summary>
        public static List<TreeViewModel> SetTree(DataSet ldsListData)
        {
            try
            {

                _ldsListData = ldsListData;
                DataTable root = ldsListData.Tables["root"];
                DataRow[] rootList = root.Select();
                string rootName = rootList[0]["name"].ToString();
                rootName = SeldaTra.Helper.GetSpecialCharactersFromString(rootName);
                treeView = new List<TreeViewModel>();
                tv = new TreeViewModel(rootName);
                tv.IsRoot = true;
                tv.IsChecked = false;
                tv.IsVisible = "Collapsed";
                tv.Path = SeldaTra.Helper.GetSpecialCharactersFromString(rootList[0]["path"].ToString());
                string name = tv.Path;
                name = name.TrimStart('/').Replace('/', '_');

                tv.Type = "root";
                tv.IsInitiallyExpanded = true;
                tv.IsInitiallyVisibility = false;
                treeView.Add(tv);
                DataTable children = ldsListData.Tables["children"];
                // Only rows whose root_id is 0 become first-level nodes, and CreateSubTree adds
                // one further level below them.
                var formatedTreeData = createSortedTree(children);
                tv = CreateSubTree(tv, formatedTreeData, children, 0);
                tv.Initialize();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetTree" + ex.Message, SeldaTra.LoggingLevel.Normal, null, true);
            }
            return treeView;
        }

        /// <summary>
        /// Copies the rows whose root_id column equals the string 0 into a table with the children
        /// schema and returns them as an array in table order. When no row matches, the array is
        /// empty.
        /// </summary>
        private static DataRow[] createSortedTree(DataTable dtChildren)
        {
            DataTable sortedTable, res2;
            sortedTable = dtChildren.Clone();
            res2 = dtChildren.Clone();
            string root_id = "root_id";
            string root_zero = "0";
            DataRow[] rows_root = dtChildren.Select("[" + root_id + "]='" + root_zero + "'");
            for (int i = 0; i < rows_root.Length; i++)
            {
                DataRow newRow = res2.NewRow();
                newRow.ItemArray = rows_root[i].ItemArray;
                res2.Rows.Add(newRow);
            }
            res2 = res2.DefaultView.ToTable();
            sortedTable.Merge(res2);
            DataRow[] dataRows = new DataRow[sortedTable.Rows.Count];
            sortedTable.Rows.CopyTo(dataRows, 0);
            return dataRows;
        }

        /// <summary>
        /// For each first-level row with a non-empty name, finds the rows whose children_id_0
        /// equals that row's children_id, ordered by name. If any exist, the row becomes a branch
        /// with those rows as leaves; otherwise it becomes a leaf under tv. A failing row is logged
        /// and skipped while the rest still load.
        /// </summary>
        private static TreeViewModel CreateSubTree(TreeViewModel tv, DataRow[] childrens, DataTable children, int level)
        {
            foreach (DataRow row in childrens)
            {
                try
                {
                    if (row != null)
                    {
                        if (row["name"].ToString() != string.Empty)
                        {
                            string child_name = SeldaTra.Helper.GetSpecialCharactersFromString(row["name"].ToString());
                            string child_id = row["children_id"].ToString();
                            var rows = children.Select("children_id_0=" + child_id, "name ASC");
                            if (rows.Count() > 0)
                            {
                                TreeViewModel childTV = new TreeViewModel(child_name);
                                childTV.IsRoot = true;
                                childTV.Type = row["folderType"].ToString();
                                childTV.privacyType = row["privacyType"].ToString();
                                childTV.isSyncLimitExceeded = false;
                                // The column is optional. When it is present, only a value reading
                                // TRUE in any letter case sets the flag.
                                if (row.Table.Columns.Contains("isSyncLimitExceeded"))
                                    childTV.isSyncLimitExceeded = row["isSyncLimitExceeded"].ToString().ToUpper() == "TRUE" ? true : false;

                                string childName = SeldaTra.Helper.GetSpecialCharactersFromString(row["path"].ToString());
                                childTV.Path = childName;
                                // Set before the child has a parent link, so tv is not recomputed
                                // here; IsCheckedInFenroDorSync may mark tv indeterminate itself.
                                childTV.IsChecked = IsCheckedInFenroDorSync(tv, childTV, childName);
                                tv.Children.Add(childTV);
                                foreach (DataRow subRows in rows)
                                {
                                    if (subRows != null)
                                    {
                                        if (subRows["name"].ToString() != string.Empty)
                                        {
                                            TreeViewModel subChildTV = new TreeViewModel(SeldaTra.Helper.GetSpecialCharactersFromString(subRows["name"].ToString()));
                                            subChildTV.IsRoot = false;
                                            string subChildpath = SeldaTra.Helper.GetSpecialCharactersFromString(subRows["path"].ToString());                                           
                                            subChildTV.Path = subChildpath;
                                            subChildTV.Type = subRows["folderType"].ToString();
                                            subChildTV.privacyType = subRows["privacyType"].ToString();
                                            if (subRows.Table.Columns.Contains("isSyncLimitExceeded"))
                                                subChildTV.isSyncLimitExceeded = subRows["isSyncLimitExceeded"].ToString().ToUpper() == "TRUE" ? true : false;
                                            // The branch node's state, which an earlier sibling
                                            // may just have set to null, decides this child's
                                            // state.
                                            subChildTV.IsChecked = IsCheckedInFenroDorSync(childTV, subChildTV, subChildpath);
                                            childTV.Children.Add(subChildTV);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                TreeViewModel childTV = new TreeViewModel(child_name);
                                childTV.IsRoot = false;
                                string childName = SeldaTra.Helper.GetSpecialCharactersFromString(row["path"].ToString());
                                childTV.Path = childName;
                                childTV.Type = row["folderType"].ToString();
                                childTV.privacyType = row["privacyType"].ToString();
                                if (row.Table.Columns.Contains("isSyncLimitExceeded"))
                                    childTV.isSyncLimitExceeded = row["isSyncLimitExceeded"].ToString().ToUpper() == "TRUE" ? true : false;
                                childTV.IsChecked = IsCheckedInFenroDorSync(tv, childTV, childName);
                                tv.Children.Add(childTV);
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("CreateSubTree" + ex.Message, SeldaTra.LoggingLevel.Normal, null, true);
                }
            }
            return tv;

        }

        /// <summary>
        /// Gives a new node its initial state from its parent's current state and from whether its
        /// path is in the synced-folder list. The path is first normalised to one leading slash, so
        /// Docs/A and //Docs/A both become /Docs/A.
        /// </summary>
        private static bool? IsCheckedInFenroDorSync(TreeViewModel tvParent, TreeViewModel tvChild, string path)
        {
            try
            {
                path = "/" + path.TrimStart('/');
                // Under a mixed parent, the child is checked only when its own path is synced.
                if (tvParent.IsChecked == null)
                {
                    if (FileUtilities.FenrodorSyncedFolderList.ContainsKey(path))
                        return true;
                    else
                        return false;
                }
                if (tvParent.IsChecked != null)
                {
                    // The first synced child under an unchecked parent turns the parent mixed, and
                    // later siblings then take the branch above.
                    if (tvParent.IsChecked == false)
                    {
                        if (FileUtilities.FenrodorSyncedFolderList.ContainsKey(path))
                        {
                            // The parent has no parent link yet and a null value is not pushed
                            // down, so this changes only the parent itself.
                            tvParent.IsChecked = null;
                            return true;
                        }
                    }
                    if (tvParent.IsChecked == true)
                        return true;

                    // When nothing is synced, any path containing /My Drive starts checked.
                    if (path.Contains("/My Drive") && FileUtilities.FenrodorSyncedFolderList.Count==0)
                        return true;
                }
            }            
            catch(Exception)
            {
            }
            // Every other case, and any exception, leaves the child unchecked.
            return false;
        }


        /// <summary>
        /// Reports on the root from the most recent SetTree. The returned table has the children
        /// table's columns.
        /// </summary>
        public static DataTable GetTree()
        {
            DataTable checkdItems = GetCheckedItems(tv);
            return checkdItems;
        }
        /// <summary>
        /// Handlers exist only once something has subscribed, so this check never runs while
        /// SetTree builds fresh nodes. When a node flagged isSyncLimitExceeded becomes checked, the
        /// event is raised and the node is reset to false. That reset sends its own notification,
        /// and the notification for true is dropped.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                if (info.ToUpper() == "ISCHECKED")
                {
                    if (this.IsChecked == true && this.isSyncLimitExceeded)
                    {
                        InvalidSessionHandler.RaiseSyncLimitExceededEvent();
                        this.IsChecked = false;
                        return;
                    }
                }
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// On failure the error is logged and the table is returned as far as it was filled.
        /// </summary>
        private static DataTable GetCheckedItems(TreeViewModel node)
        { 
           DataTable dt = new DataTable();
        try
        {
            dt = _ldsListData.Tables["children"].Clone();
            ProcessNode(node, dt);
            return dt;
        }
        catch(Exception ex)
        {
            SeldaTra.Helper.WriteToLogFile(ex.Message, true, SeldaTra.LoggingLevel.Normal, null, true);
        }
        return dt;
    }

        /// <summary>
        /// A checked child contributes the children-table rows with the same path, and its
        /// descendants are not visited. A mixed child is searched recursively. An unchecked child
        /// and its subtree are skipped.
        /// </summary>
        private static void ProcessNode(TreeViewModel node, DataTable table)
        {
            try
            {
                foreach (TreeViewModel child in node.Children)
                {
                    if (child.IsChecked != null)
                    {
                        if (child.IsChecked == true)
                        {
                            var path = child.Path;
                            // Single quotes are doubled for the filter expression, so O'Brien
                            // becomes O''Brien.
                            if (path.Contains('\''))
                            {
                                path = path.Replace("'", "''");
                            }
                            var results = _ldsListData.Tables["children"].Select("path='" + path + "'");
                            try
                            {
                                // Rows already in the output with the same children_Id, and rows
                                // named as the unselectable node, are left out, so a path matched
                                // twice is added once.
                                var filteredResult = results.Select(row => new { row, rows1 = table.Select("children_Id='" + row["children_Id"] + "'") })
                                    .Where(b => b.rows1.Length == 0 && (!b.row["Name"].Equals(UnselectableNodeName)))
                                    .Select(b => b.row);
                                foreach (var row in filteredResult)
                                {
                                    table.NewRow();
                                    table.ImportRow(row);
                                }
                            }
                            catch (Exception ex)
                            {
                                SeldaTra.Helper.WriteToLogFile("ProcessNode 1" + ex.Message, SeldaTra.LoggingLevel.Normal, null, true);
                            }
                        }
                    }
                    if (child.IsChecked == null)
                    {
                        if (child.Children.Any())
                            ProcessNode(child, table);
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ProcessNode 2" + ex.Message, SeldaTra.LoggingLevel.Normal, null, true);
            }
        }

    }
}

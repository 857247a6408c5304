/*
 * Builds a tri-state checkbox tree of folders from a DataSet with "root" and "children" tables,
 * then turns the user's checks back into rows of "children". SetTree stores the DataSet and the
 * new root in static fields. GetTree reads both, so it reflects only the latest SetTree call. A
 * check change flows down to the children and then up through VerifyCheckedState, so a parent is
 * true or false only when all its children agree. Parent links exist only after Initialize.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;
using Microsoft.Win32;
using BrisaTix;
using SeldaTra;

namespace BrisaTix
{
    public class TreeViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Nodes with this name are forced to the indeterminate state, and ProcessNode never
        /// exports their rows.
        /// </summary>
        private const string UnselectableNodeName = "Network Drive";

        /// <summary>
        /// treeView is the list returned to callers, tv is the root from the latest SetTree, and
        /// _ldsListData is the DataSet queried by GetTree; all three are shared by every instance.
        /// </summary>
        private static List<TreeViewModel> treeView = null;
        private static TreeViewModel tv = null;
        private static DataSet _ldsListData = new DataSet();

        private TreeViewModel(string name)
        {
            this.Name = name;
            this.Children = new List<TreeViewModel>();
            IsRoot = false;
            Type = "u";
            Path = string.Empty;
            IsInitiallyExpanded = false;
            IsInitiallyVisibility = true;
            folderID = string.Empty;
            sendFolderRequest = false;
        }
        public string Name { get; private set; }

        public List<TreeViewModel> Children { get;  private set; }
        public bool IsInitiallySelected { get; private set; }
        public bool IsInitiallyExpanded { get; private set; }
        public bool IsInitiallyVisibility { get; private set; }
        public bool IsRoot { get; private set; }
        public string Type { get; private set; }
        public string Path { get; private set; }
        public string privacyType { get; private set; }
        public bool isSyncLimitExceeded { get; private set; }
        public string folderID { get; private set; }

        public bool sendFolderRequest { get; private set; }
        /// <summary>
        /// Set only by Initialize; until then, check changes do not reach the parent.
        /// </summary>
        private TreeViewModel _parent;
        private bool? _isChecked = false;
        private string _isVisible = "Visible";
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
        /// Repeated values raise no notification. A null value throws, because Equals is called on
        /// it.
        /// </summary>
        private void SetIsVisible(string value)
        {
            if (value.Equals(_isVisible))
                return;
            _isVisible = value;
            NotifyPropertyChanged("IsVisible");
        }

        /// <summary>
        /// The equality test runs before the name rule, so Network Drive nodes end up null whatever
        /// value is requested. A true or false is pushed to every descendant with updateParent off,
        /// and the parent is then checked once. A null is not pushed down, so children keep a mixed
        /// state.
        /// </summary>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _isChecked)
                return;
            if (Name.Equals(UnselectableNodeName))
            {
                value = null;
            }
            _isChecked = value;
            bool? pushedValue = _isChecked;
            if (updateChildren && pushedValue.HasValue)
                this.Children.ForEach(c => c.SetIsChecked(pushedValue, true, false));
            if (updateParent && _parent != null)
                _parent.VerifyCheckedState();
            NotifyPropertyChanged("IsChecked");
        }

        /// <summary>
        /// All children equal gives that value; any difference gives null; no children gives null.
        /// Example: true, true, false gives null. Passing updateParent as true repeats the check up
        /// to the root.
        /// </summary>
        private void VerifyCheckedState()
        {
            bool? state = null;
            for (int i = 0; i < this.Children.Count; ++i)
            {
                bool? current = this.Children[i].IsChecked;
                if (i == 0)
                    state = current;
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
        /// Must run after the tree is complete, or upward propagation does nothing.
        /// </summary>
        private void Initialize()
        {
            foreach (TreeViewModel child in Children)
            {

                child._parent = this;
                child.Initialize();
            }
        }


        /// <summary>
        /// Builds a new root from the first row of "root" and attaches the "children" rows under
        /// it. A null pselectedItem replaces the returned list with one holding the new root.
        /// Otherwise the list is left as it was, and the root is kept only in tv. Any exception,
        /// such as an empty "root" table, is logged and the current list is returned; that list is
        /// null if no earlier call created it.
        /// </summary>
        public static List<TreeViewModel> SetTree(DataSet ldsListData, TreeViewModel pselectedItem=null)
        {
            try
            {
                _ldsListData = ldsListData;

                DataTable dtRoot = ldsListData.Tables["root"];
                DataRow[] rootnodes = dtRoot.Select();

                string name = rootnodes[0]["name"].ToString();
                name = Helper.GetSpecialCharactersFromString(name);
                if (pselectedItem == null)
                {
                    treeView = new List<TreeViewModel>();
                }
                
                 tv = new TreeViewModel(name);
                tv.IsRoot = true;
                // The new node already holds false, so this returns early.
                tv.IsChecked = false;
                tv.IsVisible = "Collapsed";
                tv.Path = Helper.GetSpecialCharactersFromString(rootnodes[0]["path"].ToString());
                string tvs = tv.Path;
                tvs = tvs.TrimStart('/').Replace('/','_');
                
                tv.Type = "root";
                tv.IsInitiallyExpanded = true;
                tv.sendFolderRequest = true;
                tv.IsInitiallyVisibility = false;
               
                if (pselectedItem == null)
                {
                    treeView.Add(tv);
                }

                DataTable dtChildren = ldsListData.Tables["children"];

                DataRow[] childrens = createSortedTree(dtChildren);
                tv = CreateSubTree(tv, childrens, dtChildren, 0);
                // Check values set during CreateSubTree are not yet reconciled with parents.
                tv.Initialize();
               
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetTree" + ex.Message, LoggingLevel.Error);
            }
            return treeView;
        }

        /// <summary>
        /// Copies the rows whose root_id is "0" into a table with the same schema and returns them
        /// as an array. Deeper rows are found later through children_id_0.
        /// </summary>
        private static DataRow[] createSortedTree(DataTable dtChildren)
        {
            DataTable results = dtChildren.Clone();
            DataTable childRoots = dtChildren.Clone();
            string root_id_condname = "root_id";
            string root_id_condval = "0";
            DataRow[] childNodes = dtChildren.Select("[" + root_id_condname + "]='" + root_id_condval + "'");
            for (int i = 0; i < childNodes.Length; i++)
            {
                DataRow dr = childRoots.NewRow();
                dr.ItemArray = childNodes[i].ItemArray;
                childRoots.Rows.Add(dr);
            }
            childRoots = childRoots.DefaultView.ToTable();
            results.Merge(childRoots);
            DataRow[] tmprow = new DataRow[results.Rows.Count];
            results.Rows.CopyTo(tmprow, 0);
            return tmprow;
        }

        /// <summary>
        /// Adds one node per non-empty-named row to tv. A row whose children_id is matched by the
        /// children_id_0 of other rows becomes a folder node with IsRoot and sendFolderRequest set,
        /// and those rows, ordered by name, become its children. Deeper levels are not visited. An
        /// exception is logged and abandons only that row.
        /// </summary>
        private static TreeViewModel CreateSubTree(TreeViewModel tv, DataRow[] childrens, DataTable children, int level)
        {
            foreach (DataRow child in childrens)
            {
                try
                {
                    if (child != null)
                    {
                        if (child["name"].ToString() != string.Empty)
                        {

                            string childname = Helper.GetSpecialCharactersFromString(child["name"].ToString());
                            string child_id = child["children_id"].ToString();
                            // The id is placed unquoted in the filter; an empty id makes the
                            // expression invalid, and the row goes to the catch.
                            DataRow[] fchildren = children.Select("children_id_0=" + child_id, "name ASC");

                            if (fchildren.Count() > 0)
                            {
                                TreeViewModel fchildtv = new TreeViewModel(childname);
                                fchildtv.IsRoot = true;

                                fchildtv.Type = child["folderType"].ToString();
                                fchildtv.privacyType = child["privacyType"].ToString();   
                                fchildtv.isSyncLimitExceeded = false;
                                if (child.Table.Columns.Contains("isSyncLimitExceeded"))
                                {
                                    // Any casing of "true" sets the flag; other text, or a missing
                                    // column, leaves it false.
                                    fchildtv.isSyncLimitExceeded = (child["isSyncLimitExceeded"].ToString().ToUpper() == "TRUE" ? true : false);
                                }


                                string fchildtvpath = Helper.GetSpecialCharactersFromString(child["path"].ToString());

                                fchildtv.Path = fchildtvpath;
                                fchildtv.folderID = child["id"].ToString();   

                                // Set while the node has no children and no parent link, so
                                // nothing propagates yet.
                                fchildtv.IsChecked = IsCheckedInFenroDorSync(tv, fchildtv, fchildtvpath);
                                tv.Children.Add(fchildtv);

                                fchildtv.sendFolderRequest = true;
                                foreach (DataRow fchild in fchildren)
                                {
                                    if (fchild != null)
                                    {
                                        if (fchild["name"].ToString() != string.Empty)
                                        {
                                            TreeViewModel ffchildtv = new TreeViewModel(Helper.GetSpecialCharactersFromString(fchild["name"].ToString()));

                                            ffchildtv.IsRoot = false;

                                            string ffchildtvpath = Helper.GetSpecialCharactersFromString(fchild["path"].ToString());

                                            ffchildtv.Path = ffchildtvpath;
                                            ffchildtv.folderID = fchild["id"].ToString();
                                            ffchildtv.Type = fchild["folderType"].ToString();
                                            ffchildtv.privacyType = fchild["privacyType"].ToString();


                                            if (fchild.Table.Columns.Contains("isSyncLimitExceeded"))
                                            {
                                                ffchildtv.isSyncLimitExceeded = (fchild["isSyncLimitExceeded"].ToString().ToUpper() == "TRUE" ? true : false);
                                            }
                                            ffchildtv.IsChecked = IsCheckedInFenroDorSync(fchildtv, ffchildtv, ffchildtvpath);
                                            fchildtv.Children.Add(ffchildtv);
                                        }
                                    }

                                }
                            }
                            else
                            {

                                TreeViewModel fchildtv = new TreeViewModel(childname);
                                fchildtv.IsRoot = false;
                                string fchildtvpath = Helper.GetSpecialCharactersFromString(child["path"].ToString());
                                fchildtv.Path = fchildtvpath;
                                fchildtv.folderID = child["id"].ToString();
                                fchildtv.Type = child["folderType"].ToString();
                                fchildtv.privacyType = child["privacyType"].ToString();

                                if (child.Table.Columns.Contains("isSyncLimitExceeded"))
                                {
                                    fchildtv.isSyncLimitExceeded = (child["isSyncLimitExceeded"].ToString().ToUpper() == "TRUE" ? true : false);
                                }

                                fchildtv.IsChecked = IsCheckedInFenroDorSync(tv, fchildtv, fchildtvpath);
                                tv.Children.Add(fchildtv);
                            }

                        }
                    }

                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("CreateSubTree" + ex.Message, LoggingLevel.Error);
                }

            }
            return tv;
        }


        private static bool? IsCheckedInFenroDorSync(TreeViewModel tvParent, TreeViewModel tvChild, string path)
        {
            try
            {
               
                
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }


        /// <summary>
        /// Requires an earlier SetTree, since it reads the stored root and DataSet.
        /// </summary>
        public static DataTable GetTree()
        {
            List<String> folderIds = new List<String>();
            DataTable dt = GetCheckedItems(tv);
            return dt;
        }
        
        /// <summary>
        /// //Notify if there are any updates to the Treeview
        /// </summary>
        /// <param name="info"></param>
        private void NotifyPropertyChanged(String info)
        {
            // The guard runs only when a handler is attached, so values set while the tree is
            // being built are kept. An IsChecked change to true on a node over its sync limit is
            // replaced by setting false. That nested set pushes false down, rechecks the parent
            // and raises the only notification.
            if (PropertyChanged != null)
            {
                // To Disable the CheckBox click
                if (info.ToUpper().Equals("ISCHECKED") && IsChecked.GetValueOrDefault(false) && isSyncLimitExceeded)
                {
                    IsChecked = false;
                    return;
                }
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only the schema of "children" is cloned. If that table is missing, the error is logged
        /// and an empty table without columns is returned.
        /// </summary>
        private static DataTable GetCheckedItems(TreeViewModel node)
        {
            DataTable dt = new DataTable();
            try
            {
                List<TreeViewModel> nodesProc = new List<TreeViewModel>();
                dt = _ldsListData.Tables["children"].Clone();
                ProcessNode(node, dt);
                return dt;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Error);
            }
            return dt;
        }

        /// <summary>
        /// For each direct child: true adds the rows matching its Path and stops there; null with
        /// children recurses; false adds nothing. Example: A true, and B null with B1 true and B2
        /// false, yields the rows of A and B1.
        /// </summary>
        private static void ProcessNode(TreeViewModel node, DataTable table)
        {
            try
            {
                foreach (TreeViewModel tvnode in node.Children)
                {
                    if (tvnode.IsChecked.HasValue)
                    {
                        if (tvnode.IsChecked.Value)
                        {
                            //probably won't need this check for root folder but just for sanity.
                            string tvpath = tvnode.Path;
                            //add quote to the text so that when we compare in DataRow.Select of C#, quotes inside the path is ok
                            if (tvpath.Contains('\''))
                            {
                                tvpath = tvpath.Replace("'", "''");
                            }
                            DataRow[] drs = _ldsListData.Tables["children"].Select("path='" + tvpath + "'");
                            try
                            {
                                // A row is imported only if its children_Id is not already in the
                                // result and it is not the unselectable node, so a path reached
                                // twice adds no duplicates.
                                foreach (DataRow dr in from c in from row in drs
                                                       select new { row, rows1 = table.Select("children_Id='" + row["children_Id"] + "'") }
                                                       where c.rows1.Length == 0 && !c.row["Name"].Equals(UnselectableNodeName)
                                                       select c.row)
                                {
                                    var newRow = table.NewRow();
                                    table.ImportRow(dr);
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("ProcessNode 1" + ex.Message, LoggingLevel.Error);
                            }
                        }
                    }

                    // Network Drive nodes are always null, so any that have children are always
                    // descended into.
                    if (!tvnode.IsChecked.HasValue && tvnode.Children.Any())
                    {
                        ProcessNode(tvnode, table);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ProcessNode 2" + ex.Message, LoggingLevel.Error);
            }
        }

    }
}

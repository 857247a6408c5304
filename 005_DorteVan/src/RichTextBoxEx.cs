/*
 * Extends the WPF rich text box with an in-place mention picker. Typing a trigger character ('@'
 * by default) enters assist mode, and each later character is collected in sbLastWords. Once the
 * query has two or more characters, ContentAssistSource is filtered by name and a background
 * server search adds more matches. A list box, injected into the parent Grid on load and placed
 * near the caret, shows the matches. Picking one by keyboard or mouse replaces the typed trigger
 * and query with a coloured chip and records the member in MentionTags, which Text later uses to
 * turn each chip back into "@" plus its UserMention.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DorteVan.WPFWindow;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// This Control is having WPF-RichTextbox-Control functionalities(Bold,Italic,etc) + Assist For Mentions
    /// </summary>
    public class RichTextBoxEx : RichTextBox
    {
        /// <summary>
        /// Created on the first Loaded and added to the parent Grid beside this editor; shown,
        /// hidden or collapsed as matches come and go.
        /// </summary>
        private ListBox AssistListBox;
        /// <summary>
        /// Every member inserted as a chip, in insertion order. GetMessageText finds chips here by
        /// HumanMention, so a chip with no matching entry drops out of Text. Entries are only ever
        /// added.
        /// </summary>
        private List<WPFWindow.TeamOrFollowerMember> MentionTags;
        /// <summary>
        /// Registered, but the Text wrapper below neither reads nor writes this property's value;
        /// it goes straight to the document.
        /// </summary>
        public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RichTextBoxEx), new UIPropertyMetadata(""));


        /// <summary>
        /// The default list in the metadata is one instance shared by every RichTextBoxEx that
        /// leaves this property unset.
        /// </summary>
        public static readonly DependencyProperty ContentAssistSourceProperty =
            DependencyProperty.Register("ContentAssistSource", typeof(IList<WPFWindow.TeamOrFollowerMember>), typeof(RichTextBoxEx), new UIPropertyMetadata(new List<WPFWindow.TeamOrFollowerMember>()));

        /// <summary>
        /// The default list is shared too, so when RichTextBoxEx_Loaded adds '@' to an unset
        /// property, every instance using the default sees it.
        /// </summary>
        public static readonly DependencyProperty ContentAssistTriggersProperty =
            DependencyProperty.Register("ContentAssistTriggers", typeof(IList<char>), typeof(RichTextBoxEx), new UIPropertyMetadata(new List<char>()));

        public RichTextBoxEx()
            : base()
        {
            // List box setup waits for Loaded because it needs the parent Grid and resources
            // looked up from the element tree.
            this.Loaded += RichTextBoxEx_Loaded;
        }

        public string Text
        {
            // Returns the serialized form with mentions expanded, not the visible chip text.
            get { return GetMessageText(); }
            // Replaces the whole document with plain text, removing any chips while MentionTags
            // keeps its entries.
            set
            { new TextRange(Document.ContentStart, Document.ContentEnd).Text = value; }
        }
        /// <summary>
        /// True from typing a trigger until assist mode ends; while false, OnPreviewKeyDown passes
        /// every key straight to the base control.
        /// </summary>
        private bool _isAssistKeyPressed = false;
        /// <summary>
        /// The query typed after the trigger, without the trigger itself; its length also sets how
        /// many characters InsertText erases.
        /// </summary>
        private readonly StringBuilder sbLastWords = new StringBuilder();

        /// <summary>
        /// Content-Assist's source
        /// </summary>
        public IList<WPFWindow.TeamOrFollowerMember> ContentAssistSource
        {
            get { return (IList<WPFWindow.TeamOrFollowerMember>)GetValue(ContentAssistSourceProperty); }
            set { SetValue(ContentAssistSourceProperty, value); }
        }

        /// <summary>
        /// Content-Assist's triggers
        /// </summary>
        public IList<char> ContentAssistTriggers
        {
            get { return (IList<char>)GetValue(ContentAssistTriggersProperty); }
            set { SetValue(ContentAssistTriggersProperty, value); }
        }

        /// <summary>
        /// Gets Index of the World, userunderMouseCorusr
        /// </summary>
        private int IndexUnderMouseCursor
        {
            // Hit-tests each item container against the mouse and returns the first hit. It
            // returns -1 when nothing is hit, when there is no list box yet, or when containers
            // aren't generated (GetListViewItem then gives null and IsMouseOver false).
            get
            {
                int lintIndex = -1;
                if (AssistListBox != null)
                {
                    for (int i = 0; i < AssistListBox.Items.Count; i++)
                    {
                        ListBoxItem lviItem = GetListViewItem(i);
                        if (IsMouseOver(lviItem))
                        {
                            lintIndex = i;
                            break;
                        }
                    }
                }
                return lintIndex;
            }
        }

        /// <summary>
        /// Current matches. Each filter pass assigns a new list, and server results are then
        /// appended to it before rebinding.
        /// </summary>
        public List<WPFWindow.TeamOrFollowerMember> FilteredMemberControls { get; set; }
        /// <summary>
        /// Index that AssistListBox_MouseMove last found under the mouse. Mouse-down selects this
        /// index, so a value of -1 means nothing is inserted.
        /// </summary>
        private int _lintCurrentListItemIndex = -1;

        /// <summary>
        /// Message's text
        /// </summary>
        /// <returns>Returns the texbox's message</returns>
        private string GetMessageText()
        {
            // Blocks are joined with CRLF. Inside a paragraph, Runs add their text and chips add
            // "@" + UserMention + " ". Example: a paragraph with Run "Hi " and a chip, then a
            // paragraph with Run "Bye", gives "Hi @" + that UserMention + " \r\nBye".
            StringBuilder sbTextString = new StringBuilder();
            int rtbblock_count = 0;
            foreach (Block rtbBlock in Document.Blocks)
            {
                //Skip Enter For Frist Time.
                if (rtbblock_count > 0)
                {
                    sbTextString.Append("\r\n");
                }

                //Iteration For All Paragraph
                if (rtbBlock is Paragraph)
                {
                    Paragraph paragraph = (Paragraph)rtbBlock;
                    foreach (Inline _inline in paragraph.Inlines)
                    {
                        //if Inline is Mention Control
                        if (_inline is InlineUIContainer)
                        {
                            InlineUIContainer inlineUIContainer = (InlineUIContainer)_inline;
                            if (inlineUIContainer.Child is Border)
                            {
                                Border childControl = (Border)inlineUIContainer.Child;
                                if (childControl.Child is TextBlock)
                                {
                                    TextBlock tb = (TextBlock)childControl.Child;
                                    // A chip adds nothing when no tag matches its text or when no
                                    // chip has ever been inserted. If several tags share a
                                    // HumanMention, the first one wins.
                                    if (MentionTags != null)
                                    {
                                        var data = MentionTags.FirstOrDefault(e => e.HumanMention == tb.Text);
                                        if (data != null)
                                        {
                                            string youMentionString = data.UserMention;
                                            sbTextString.Append("@" + youMentionString);
                                            sbTextString.Append(" ");
                                        }
                                    }
                                }
                            }
                        }
                        //For Normal Text
                        else if (_inline is Run)
                        {
                            Run run = (Run)_inline;
                            sbTextString.Append(run.Text);
                        }
                    }
                }
                rtbblock_count += 1;
            }
            return sbTextString.ToString();
        }

        #region List-Box Binding
        /// <summary>
        /// Control is loaded
        /// </summary>
        private void RichTextBoxEx_Loaded(object sender, RoutedEventArgs e)
        {
            // The list box is positioned by a Margin inside the parent Grid, so any other parent
            // throws. The test is on the exact type, so a Grid subclass is rejected as well, and a
            // null Parent fails on GetType.
            if (this.Parent.GetType() != typeof(Grid))
                throw new Exception("this control must be put in Grid control");

            // Supplies '@' when the trigger set is empty. An exception from Add is swallowed,
            // which leaves the set empty so that no character starts assist mode.
            if (ContentAssistTriggers.Count == 0)
                try
                {
                    ContentAssistTriggers.Add('@');
                }
                catch (Exception ex)
                {

                }

            /// <summary>
            /// Binding with List Box
            /// </summary>
            #region List-Box-Binding
            if (AssistListBox == null)
            {
                // Built only once, so handlers aren't attached twice if Loaded fires again.
                // FindResource throws if any of the three named resources can't be found.
                // ItemsSource starts as FilteredMemberControls, which stays null until the first
                // filter pass.
                AssistListBox = new ListBox
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    Visibility = Visibility.Hidden,
                    Style = (Style)FindResource("MentionListView"),
                    ItemContainerStyle = (Style)FindResource("BorderedListViewItemStyle"),
                    SelectedIndex = -1,
                    ItemTemplate = FindResource("TeamMemberDataTemplate") as DataTemplate,
                    ItemsSource = FilteredMemberControls
                };
                AssistListBox.PreviewKeyDown += AssistListBox_PreviewKeyDown;
                AssistListBox.MouseMove += AssistListBox_MouseMove;
                AssistListBox.SelectionChanged += AssistListBox_SelectionChanged;


                // Selection happens on mouse-down, not on a double click, and relies on MouseMove
                // having already recorded the hovered index.
                AssistListBox.PreviewMouseDown += AssistListBox_MouseDoubleClick;
            }
            #endregion List-Box-Binding

            #region List-Box-Binding-Part 1
            // On a repeated Loaded the list box is already a child of the Grid and Add throws; the
            // catch ignores that and any other failure here.
            try
            {
                (this.Parent as Grid).Children.Add(AssistListBox);
            }
            catch (Exception ev)
            {
                //This is just copy-paste situation. no need to throw an exception
            }
            #endregion List-Box-Binding-Part 1



        }


        private void AssistListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // Keeps the hovered index current so a following mouse-down can select it without
            // hit-testing again.
            _lintCurrentListItemIndex = IndexUnderMouseCursor;
        }

        private void AssistListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks the routed event handled so ancestors' normal handlers don't react to
            // selection changes in the picker.
            e.Handled = true;
        }

        /// <summary>
        /// Gets IsMouse Hover or Not
        /// </summary>
        private bool IsMouseOver(Visual potarget)
        {
            if (potarget != null)
            {
                // Compares the item's descendant bounds with the mouse position obtained for the
                // same element; a null item counts as not hovered.
                Rect bounds = VisualTreeHelper.GetDescendantBounds(potarget);
                Point mousePos = MouseUtilities.GetMousePosition(potarget);
                return bounds.Contains(mousePos);
            }
            return false;
        }

        /// <summary>
        /// Gets Content from List Box
        /// </summary>
        private ListBoxItem GetListViewItem(int pintIndex)
        {
            // Returns null rather than forcing generation while containers aren't ready;
            // ContainerFromIndex also returns null for an item with no realized container.
            if (AssistListBox.ItemContainerGenerator.Status !=System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                return null;

            return AssistListBox.ItemContainerGenerator.ContainerFromIndex(pintIndex) as ListBoxItem;
        }

        /// <summary>
        /// On Mouse Down on List Box Content
        /// </summary>
        private void AssistListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With no hovered index this sets -1, and InsertAssistWord then only closes the
            // picker.
            AssistListBox.SelectedIndex = _lintCurrentListItemIndex;
            InsertAssistWord();
        }

        /// <summary>
        /// When user pressing key on AssistListBox
        /// </summary>
        private void AssistListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter, Tab and Space commit the selected item and are consumed; with nothing
            // selected the picker just closes.
            if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Space)
            {
                InsertAssistWord();
                e.Handled = true;
            }
            else if (e.Key == Key.Back)
            {
                // Backspace drops the last query character and returns focus to the editor; the
                // list is not refiltered here.
                if (sbLastWords.Length >= 1)
                {
                    sbLastWords.Remove((sbLastWords.Length - 1), 1);
                }
                this.Focus();
            }
        }

        /// <summary>
        /// When Used Pressed Enter inside the Content
        /// </summary>
        private bool InsertAssistWord()
        {
            // Hides the picker and leaves assist mode whether or not anything was inserted, and
            // returns true only when a selected item was inserted.
            bool pblnIsInsertAssitWord = false;
            if (AssistListBox.SelectedIndex != -1)
            {
                object text = AssistListBox.SelectedItem;
                // InsertText reads sbLastWords, so the query must still be intact here; it is
                // cleared only afterwards.
                InsertText(text);
                pblnIsInsertAssitWord = true;
            }
            AssistListBox.Visibility = Visibility.Hidden;
            sbLastWords.Clear();
            _isAssistKeyPressed = false;
            return pblnIsInsertAssitWord;
        }

        /// <summary>
        /// Makes sure there is a document with at least one block, adding an empty paragraph when
        /// there is none.
        /// </summary>
        private void CheckMyDocumentAvailable()
        {
            if (this.Document == null)
            {
                this.Document = new FlowDocument();
            }
            if (this.Document.Blocks.Count == 0)
            {
                Paragraph paragraph = new Paragraph();
                this.Document.Blocks.Add(paragraph);
            }
        }

        /// <summary>
        /// Lock shared by FetchFromServer callers so that one server search starts at a time.
        /// </summary>
        private object _tempLockObj = new object();
        public void InsertText(object text)
        {
                // Anything that isn't a TeamOrFollowerMember is ignored.
                if (text is WPFWindow.TeamOrFollowerMember)
                {
                    //Gets Focus 
                    this.Focus();

                    //Gets Mention Control
                    var data = text as WPFWindow.TeamOrFollowerMember;
                    // GetMentionControl throws if the member's ID is null.
                    Border textBox = GetMentionControl(data.HumanMention, data.ID);

                    //Create Inline UI Container
                    TextPointer REnd = CaretPosition.GetInsertionPosition(LogicalDirection.Forward);
                    InlineUIContainer inlineUIContainer = new InlineUIContainer(textBox, REnd)
                    { BaselineAlignment = BaselineAlignment.Center };

                    //Moves Caret Inside the Mention Control.
                    CaretPosition = inlineUIContainer.ElementStart;

                    // With the caret just before the chip, each synthesized Backspace key-down
                    // removes one character in front of it: the query plus one for the trigger.
                    // Example: after "@ann", sbLastWords is "ann", so four Backspaces remove
                    // "@ann". They are raised as KeyDown, not PreviewKeyDown, so OnPreviewKeyDown
                    // doesn't trim sbLastWords for them.
                    for (int i = 0; i < sbLastWords.Length + 1; i++)
                    {
                        Keyboard.FocusedElement.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice,
                            PresentationSource.FromVisual(this), 0, Key.Back) { RoutedEvent = Keyboard.KeyDownEvent });
                    }

                    //Moves Caret After Of the Mention Control
                    this.CaretPosition = inlineUIContainer.ElementEnd;

                    //Add Mention Tags
                    if (MentionTags == null) MentionTags = new List<WPFWindow.TeamOrFollowerMember>();
                    // Recorded so GetMessageText can map the chip back; inserting the same member
                    // twice adds it twice.
                    MentionTags.Add(data);
                }
            
        }

        /// <summary>
        /// Gets Mention Control
        /// </summary>
        private Border GetMentionControl(string humanMention, string id)
        {
            // The logged-in user's chip gets its own pair of brushes. All four resources must be
            // SolidColorBrush, or the casts throw.
            TextBlock textBlock = GetNewTextBlock(humanMention);
            var isLoggedInUser = id.Equals(Constants.LOGGED_IN_USER_ID);
            var bgColor = (SolidColorBrush)(isLoggedInUser ? FindResource("MentionText_BackgroundColor_ForLoggedInUser") : FindResource("MentionText_BackgroundColor_ForUser"));
            var fgColor = (SolidColorBrush)(isLoggedInUser ? FindResource("MentionText_ForegroundColor_ForLoggedInUser") : FindResource("MentionText_ForegroundColor_ForUser"));
            textBlock.Foreground = fgColor;
            // GetMessageText recognises a chip only by this exact Border-with-TextBlock shape.
            Border b = new Border()
            {
                CornerRadius = new CornerRadius(3),
                Padding = new Thickness(3, 2, 3, 2),
                Background = bgColor,
                Child = textBlock
            };
            return b;
        }

        private static TextBlock GetNewTextBlock(string textBlock)
        {
            // WrapWithOverflow breaks a long name at spaces, but lets a single long word overflow
            // instead of splitting it.
            return new TextBlock()
            {
                TextWrapping = TextWrapping.WrapWithOverflow,
                Text = textBlock,
            };
        }

        /// <summary>
        /// The main part of Mention @ UserName.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Outside assist mode every key goes to the base control unchanged.
            if (!_isAssistKeyPressed)
            {
                base.OnPreviewKeyDown(e);
                return;
            }

            // A non-Backspace key with text selected ends assist mode and hides the picker; the
            // key still reaches the base control below.
            if (e.Key != Key.Back && !string.IsNullOrEmpty(Selection.Text))
            {
                sbLastWords.Clear();
                _isAssistKeyPressed = false;
                AssistListBox.Visibility = Visibility.Hidden;
            }

            // Remove from Mention List
            if (e.Key == Key.Back)
            {
                // Backspace shortens the query and refilters. When the query is already empty, the
                // Backspace deletes the trigger itself and assist mode ends. Refiltering only acts
                // above one character, so going from two characters to one leaves the previous
                // matches showing.
                if (sbLastWords.Length > 0)
                {
                    sbLastWords.Remove((sbLastWords.Length - 1), 1);
                    FilterAssistBoxItemsSource();
                }
                else
                {
                    _isAssistKeyPressed = false;
                    sbLastWords.Clear();
                    AssistListBox.Visibility = Visibility.Hidden;
                }
            }

            // SelectedIndex is cleared first, so InsertAssistWord inserts nothing and returns
            // false. These keys close the picker and then pass through as normal input.
            if (e.Key == Key.Return || e.Key == Key.Space || e.Key == Key.Tab)
            {
                AssistListBox.SelectedIndex = -1;
                if (InsertAssistWord())
                {
                    e.Handled = true;

                }
            }

            // Down moves focus into the list box, whose own PreviewKeyDown then handles commit and
            // Backspace.
            if (e.Key == Key.Down)
            {
                AssistListBox.Focus();
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Filter Member List
        /// </summary>
        private void FilterAssistBoxItemsSource()
        {
            // Does nothing until the query has at least two characters. Matching is a
            // case-insensitive substring test on Name; for example, query "an" matches both "Dan"
            // and "Anna".
            if (ContentAssistSource != null && sbLastWords.ToString().Length > 1)
            {
                if (FilteredMemberControls == null) { FilteredMemberControls = new List<WPFWindow.TeamOrFollowerMember>(); }
                if (FilteredMemberControls.Count > 0) { FilteredMemberControls.Clear(); }
                AssistListBox.ItemsSource = null;
                // A new list is assigned, and server results are later appended to it.
                this.FilteredMemberControls = ContentAssistSource
                    .Where(s => s.Name.ToUpper().Contains(sbLastWords.ToString().ToUpper())).ToList();
                BindDataToListBox();

                //Get Data From Server
                var pobjAriaContent2 = ContentAssistSource.ToList();
                // Runs the network call off the UI thread; results are applied through the
                // dispatcher.
                Task.Run(() =>
                {
                    FetchFromServer(pobjAriaContent2);
                });
            }
        }

        private void BindDataToListBox()
        {
            // ItemsSource is a deferred view sorted by HumanMention over FilteredMemberControls;
            // Refresh re-enumerates it so the list shows the latest additions.
            AssistListBox.ItemsSource = FilteredMemberControls.OrderBy(e => e.HumanMention);
            AssistListBox.Visibility = FilteredMemberControls.Any() ? Visibility.Visible : Visibility.Collapsed;
            AssistListBox.Items.Refresh();
            // A single match gets the extra downward offset from ResetAssistListBoxLocation when
            // the caret is in the lower half.
            if (AssistListBox.Items.Count == 1)
            {
                ResetAssistListBoxLocation(true);
            }
            else
            {
                ResetAssistListBoxLocation();
            }
        }

        /// <summary>
        /// Set while a server search runs; keystrokes in the meantime skip fetching until the
        /// dispatcher callback clears it.
        /// </summary>
        private bool _fetchFromServer;
        private void FetchFromServer(IList<WPFWindow.TeamOrFollowerMember> excludeMembersToAvoidDuplicates)
        {
            // Double-checked: the outer test skips the lock while a search is running, and the
            // inner one lets just one thread start.
            if (!_fetchFromServer)
            lock (_tempLockObj)
                if (!_fetchFromServer)
                {
                    _fetchFromServer = true;
                    AccountConfiguration objAccountConfig = new AccountConfiguration(false);

                    // get the account details for the logged in user
                    AccountDocument mobjAccDocument = objAccountConfig.GetDocumentDetails();
                    if (mobjAccDocument == null)
                    {
                        return;
                    }

                    FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(mobjAccDocument.pstrURL);
                    // The query is read on the background thread now. More may be typed before the
                    // callback runs, so the results are filtered again against the query as it is
                    // then.
                    string lstrFilesJson = lobjConnector.getSearchColleaguesList(sbLastWords.ToString());

                    // Invoke runs on the UI thread, so FilteredMemberControls, the list box and
                    // the flag are changed there.
                    this.Dispatcher.Invoke(() =>
                     {
                         List<WPFWindow.TeamOrFollowerMember> lobjTOFMemberlist = new List<WPFWindow.TeamOrFollowerMember>();

                         if (mobjAccDocument == null)
                         {
                             return;
                         }

                         // An empty response, a missing "users" table or no name match ends the
                         // fetch with the flag cleared and the list unchanged.
                         if (lstrFilesJson == string.Empty)
                         {
                             _fetchFromServer = false;
                             return;
                         }


                         DataSet mobjDataSet = lobjConnector.GetDataSetFromJSON(lstrFilesJson);

                         if (mobjDataSet.Tables["users"] == null)
                         {
                             _fetchFromServer = false;
                             return;
                         }

                         DataTable users = mobjDataSet.Tables["users"];
                         // Same substring rule as the local filter, compared in lower case.
                         var data = users.AsEnumerable().Where(dr =>
                                 dr.Field<String>("name").ToLower().Contains(sbLastWords.ToString().ToLower()));

                         if (data.Count() == 0)
                         {
                             _fetchFromServer = false;
                             return;
                         }


                         // Reached only with at least one row, since CopyToDataTable throws on an
                         // empty sequence.
                         users = data.CopyToDataTable();

                         for (int i = 0; i < users.Rows.Count; i++)
                         {
                             // Users whose id is already in the local snapshot are skipped so they
                             // aren't listed twice.
                             if (excludeMembersToAvoidDuplicates != null)
                             {
                                 if (excludeMembersToAvoidDuplicates.Any(e => e.ID == users.Rows[i].Field<string>("id")))
                                 {
                                     continue;
                                 }
                             }
                             WPFWindow.TeamOrFollowerMember otofmTeamOrFollowerMember = new WPFWindow.TeamOrFollowerMember();

                             otofmTeamOrFollowerMember.ID = users.Rows[i].Field<string>("id");
                             otofmTeamOrFollowerMember.userType = users.Rows[i].Field<string>("user_type");
                             otofmTeamOrFollowerMember.Name = users.Rows[i].Field<string>("name");
                             otofmTeamOrFollowerMember.ImageFilePath = users.Rows[i].Field<string>("photo");
                             otofmTeamOrFollowerMember.UserMention = users.Rows[i].Field<string>("user_mention");
                             otofmTeamOrFollowerMember.HumanMention = users.Rows[i].Field<string>("human_mention");
                             // For user type "G" in any case, " (Guest)" is added to Name only,
                             // not to the mention strings.
                             if (otofmTeamOrFollowerMember.userType.ToUpper() == "G")
                                 otofmTeamOrFollowerMember.Name += " (Guest)";
                             // has_default_photo is optional; every other column is read
                             // unconditionally.
                             if (users.Columns.Contains("has_default_photo"))
                             {
                                 otofmTeamOrFollowerMember.HasDefaultPhoto = users.Rows[i].Field<string>("has_default_photo");
                             }
                             lobjTOFMemberlist.Add(otofmTeamOrFollowerMember);

                         }
                         if (lobjTOFMemberlist != null)
                         {
                             lobjTOFMemberlist.ForEach(n =>
                             {
                                 // Appended to the list the local filter produced, then rebound
                                 // and re-sorted.
                                 FilteredMemberControls.Add(n);
                             });
                         }
                         BindDataToListBox();
                         _fetchFromServer = false;

                     });
                }

        }
        #endregion List-Box Binding

        /* List box's location */
        #region List-Box-Location
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            // Runs after base input, so the trigger is already in the document. Only a
            // single-character trigger outside assist mode counts; inside assist mode a trigger
            // character simply becomes part of the query.
            if (!_isAssistKeyPressed && e.Text.Length == 1 && ContentAssistTriggers.Contains(Char.Parse(e.Text)))
            {
                ResetAssistListBoxLocation();
                _isAssistKeyPressed = true;
                FilterAssistBoxItemsSource();
            }
            else
            {
                // Each further input in assist mode extends the query, multi-character input
                // included, and refilters.
                if (_isAssistKeyPressed)
                {
                    sbLastWords.Append(e.Text);
                    FilterAssistBoxItemsSource();
                }
            }
        }

        /// <summary>
        /// Gets characters location and List bos location
        /// </summary>
        /// <param name="singleItemPresent"></param>
        private void ResetAssistListBoxLocation(bool singleItemPresent=false)
        {
            #region New(To Avoid List Box Overflow)
            // y holds the left offset, taken from the caret's X, and x the top offset, taken from
            // its Y. Each is at least 20, the top sits 20 below the caret line, and padding is
            // added to both.
            Rect rect = CaretPosition.GetCharacterRect(LogicalDirection.Forward);
            double y=rect.X >= 20 ? rect.X : 20;
            double x = rect.Y >= 20 ? rect.Y + 20 :20;
            y += this.Padding.Left;
            x += this.Padding.Top;
            // In the lower half the top is pinned at the middle, plus 48 for a single match.
            // Example: ActualHeight 200, caret Y 150, Padding 5 gives x = 175, which is at least
            // 100, so x becomes 105.
            if (x >= this.ActualHeight / 2)
            {
                x = (this.ActualHeight / 2) + this.Padding.Top;
                if (singleItemPresent)                
                    x += 48;
            }

            // Moves the list left by its own width only when it is in the right half and would
            // pass the right edge. Example: width 400, list width 150, caret X 300, Padding 5
            // gives y = 305, and 305 + 150 > 400, so y = 160.
            if (y >= this.ActualWidth / 2)
            {
                if (y + AssistListBox.ActualWidth > this.ActualWidth)
                {
                    y = y - AssistListBox.ActualWidth + this.Padding.Left;
                }
            }
            #endregion

            Console.WriteLine("this.Height::"+ this.ActualHeight+ ", this.Widht::"+this.ActualWidth + ", (left, top)::"+y+"::"+x);

            Vector offset = VisualTreeHelper.GetOffset(this);
            // The caret rectangle is relative to this editor, but the margin offsets the list box
            // within the parent Grid; SetCurrentValue leaves any binding on Margin in place.
            AssistListBox.SetCurrentValue(MarginProperty, new Thickness(y, x, 0, 0));
            AssistListBox.MaxHeight = 96;
        }
        #endregion List-Box-Location

        /// <summary>
        /// Clear the message box
        /// </summary>
        internal void Clear()
        {
            // Sets empty text and then removes every block, leaving a document with none;
            // MentionTags keeps its entries.
            this.Text = string.Empty;
            this.Document.Blocks.Clear();
        }
    }
}

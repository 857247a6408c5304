/*
 * Partial class for a WPF user control that shows one conversation and handles the user's actions
 * on it. The constructor builds one helper object per concern, each given this control. It then
 * applies settings, creates timers and adds the conversation id to the shared
 * ChatManager.conversationList under a lock. Finally it starts background threads to load messages
 * and sets DataContext to itself, so XAML bindings reach the Configured* properties, whose setters
 * raise PropertyChanged. The marker "#NEW#" in the conversation id or userID switches the view to
 * the new-conversation header and disables sending and attachments.
 */
#region Using Directives

using FenroDor.Engine;
using DorteVan.Data;
using DorteVan.WPFWindow.ChatScreen_SubHelper;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Web;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

#endregion Using Directives

namespace DorteVan
{
    ///<summary>
    /// Class to represent Chat UI
    /// and Perform action on it
    ///</summary>
    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {

        #region  MAIN VARIABLES - PUBLIC

        public BitmapImage ChatImageSource = new BitmapImage();
        public List<string> listFileToUpload = new List<string>();
        public string removeIDs = string.Empty;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        public string txtuserorgroupname = string.Empty;
        public string uniqueChatId = string.Empty;
        public List<TeamOrFollowersList> teamMembers = new List<TeamOrFollowersList>();
        public string addedOrRemoveIDs = string.Empty;
        public bool sendFailMessage;
        /// <summary>
        /// These three dictionaries are readonly, so the references never change for the life of
        /// the control, but callers can add and remove entries freely.
        /// </summary>
        public readonly Dictionary<string, string> sentAttachmentMessages = new Dictionary<string, string>();
        public readonly Dictionary<string, UC_ChatSendMessageControl> sentMessages = new Dictionary<string, UC_ChatSendMessageControl>();
        public readonly Dictionary<string, UC_ChatReceiveMessageControl> ReceiveMessages = new Dictionary<string, UC_ChatReceiveMessageControl>();
        public List<ImageThumbnail> backdownloadthred = new List<ImageThumbnail>();
        public List<Thread> downloadthread = new List<Thread>();
        public Queue<FileUploadInfo> uploadQueue = new Queue<FileUploadInfo>();
        public string groupType = string.Empty;
        public string AddMemeberToGroup = "N";
        public string subgroupType = string.Empty;
        public List<MessageData> yetToBeSentMessages = new List<MessageData>();
        public string currentChangeSetString = string.Empty;
        public bool DeleteSelectAll = true;
        public WPFWindow.ChatScreen_SubHelper.ChatScreen_Search chatScreen_Search;
        public ChatScreen_AckMessage chatScreen_AckMessage;
        public ChatScreen_ChatEngine chatScreen_ChatEngine;
        public HandleOutlookChatInvitation OutlookChatInvitation;
        public HandleConversationcs handleConversationcs;
        public HyperRealTime hyperRealTime;
        public SetPresenceData setPresenceData;
        public ChatScreen_FetchChatMessages chatScreen_FetchChatMessages;
        public ChatScreenProcessData chatScreenProcessData;
        public UploadChatFile_Media uploadChatFile_Media;
        public DownloadChat_Files_Media downloadChat_Files_Media;
        public Sub_ChatScreen sub_ChatScreen;
        public UpdateChatMessage updateChatMessage;
        public UpdateChatMessages updateChatMessages;
        public ReceiveChatMessageControl receiveChatMessageControl;
        public SendChatMessageControl sendChatMessageControl;
        public MenuActions menuActions;
        public SetVideoThumbnailForControl setVideoThumbnailControl;

        #endregion  MAIN VARIABLES - PUBLIC

        #region TIMERS - PUBLIC

        /// <summary>
        /// Both hide timers are created with a 5000 ms interval in InitTimer and are not started
        /// there.
        /// </summary>
        public DispatcherTimer ChatMessageGridHideTimer;
        public DispatcherTimer ChatStatusMessageGridHideTimer;

        #endregion TIMERS - PUBLIC

        #region VARIABLE - PRIVATE

        private BrushConverter bc = new BrushConverter();
        private string chatTextbox_Text = string.Empty;

        //This string is used to record the Current string
        //Before the text changed in textbox happened
        private string strCurrentTextBoxString = string.Empty;

        //This string keeps the differences in string Between the textchanged from pervious to the
        //current text it is updated in the ChatTextBox_TextChanged which checks whether the text is
        //empty or not then it updates the strTextChanged to last charater if text changed happened due to key
        // presses
        private string strTextChanged = string.Empty;

        private string time = string.Empty;
        /// <summary>
        /// Assigned in the constructor after InitTimer and FenroDorSettings have run, so any code
        /// called before that point sees the value passed as a parameter, not this field.
        /// </summary>
        public ConversationData conversation;
        public bool Isdirtyflagforwidth;
        /// <summary>
        /// Assigned before CheckConvoType runs, which matters because ChkPrivateMessageSetting
        /// reads MainFrameControl.CurrentSite from it.
        /// </summary>
        public MainFrame MainFrameControl;
        private bool firstTimeFetch = true;
        public int messageRecieveRefreshCounter;
        public int messageSendRefreshCounter;
        /// <summary>
        /// Created in InitTimer with a 100 ms interval; when it is not started there,
        /// gridPleaseWait is collapsed instead.
        /// </summary>
        public DispatcherTimer showPleaseWaitAnimationTimer;
        public UC_ChatPreviousMessageControl ucChatPreviousMessageControl;
        public int Unreadchatcount;
        public int deleteMessgaeCount;
        public bool EnabledeleteMessage;
        public bool tempFlagIsNewChat;
        private string _isAcknowledgementRequired;
        public BackgroundWorker uploadworker;
        /// <summary>
        /// StartThread can assign up to three threads to this field in turn, so it only keeps a
        /// reference to the last one started.
        /// </summary>
        public Thread lthrFetchThread;
        public bool isUploadCancel;
        public bool IsuploadisinProcess;
        public FileUploadInfo currentqinfo;
        public DateTime fileDownloadStartTime;

        public Thread lthrThread;
        public int revisionCount;
        /// <summary>
        /// Null until the constructor creates it, after the fetch threads have already been started
        /// by StartThread.
        /// </summary>
        public Queue<List<object>> hyperRealtimeQueue;
        public int currentRevision;
        /// <summary>
        /// One-shot 60-second timer created at the end of the constructor's try block, so it stays
        /// null if any earlier constructor step throws.
        /// </summary>
        public readonly Timer inactiveDisplayTypingTimer;
        /// <summary>
        /// Created in the constructor with bwHyperRealtime_DoWork wired to DoWork, but not started
        /// there.
        /// </summary>
        public BackgroundWorker BWHyperRealtime;
        public FenroDorJsonConnector lobjConnector; //Added for jsonparsing
        public Thread lthrThread_search;
        public DataRow[] ldrDataRow_Masterlist;
        public MessageData currentMessage { get; set; }

        #endregion VARIABLE - PRIVATE

        #region VARIABLE - PUBLIC

        public bool IsChatCalliuguelistPresent;
        public bool searchExecuted;
        public bool scrollToBottom;

        #endregion VARIABLE - PUBLIC

        #region VARIABLE - PRIVATE

        /// <summary>
        /// One-shot 5-second timer; like inactiveDisplayTypingTimer it is only created if the
        /// constructor gets that far without an exception.
        /// </summary>
        private readonly Timer inactiveTypingTimer;
        private bool isKeyEnterUsed;
        private bool IsPasteDone;
        private bool isTyping;
        private bool isViewHistoryClick;
        private int prevPercentage;
        private bool TeamChatTooltipPopupIsOpen;
        public bool leaveConfirmation;
        private BackgroundWorker mobjBackgroundWorker;
        private EmojiBoard emojiBoard;

        #endregion VARIABLE - PRIVATE

        #region HELPER PROPERTY - PUBLIC

        /// <summary>
        /// Reads the user document setting each time it is accessed; a null setting counts as
        /// enabled, so spell check is on unless the setting is explicitly false.
        /// </summary>
        public bool IsSpellCheckEnabled
        {
            get
            {
                return DocUserConfig.document.IsSpellCheckEnabled ?? true;
            }
        }

        /// <summary>
        /// The five Configured* properties are bound through DataContext = this; each setter stores
        /// the value and raises PropertyChanged with the property name so bound elements refresh.
        /// </summary>
        public int ConfiguredFontSize
        {
            get
            {
                return _configuredFontSize;
            }
            set
            {
                _configuredFontSize = value;
                OnPropertyChanged("ConfiguredFontSize");
            }
        }

        public string ConfiguredChatSendBubbleColor
        {
            get
            {
                return _configuredChatSendBubbleColor;
            }
            set
            {
                _configuredChatSendBubbleColor = value;
                OnPropertyChanged("ConfiguredChatSendBubbleColor");
            }
        }

        public string ConfiguredChatSendBubbleForegroundColor
        {
            get
            {
                return _configuredChatSendBubbleForegroundColor;
            }
            set
            {
                _configuredChatSendBubbleForegroundColor = value;
                OnPropertyChanged("ConfiguredChatSendBubbleForegroundColor");
            }
        }

        public string ConfiguredChatReceiveBubbleColor
        {
            get
            {
                return _configuredChatReceiveBubbleColor;
            }
            set
            {
                _configuredChatReceiveBubbleColor = value;
                OnPropertyChanged("ConfiguredChatReceiveBubbleColor");
            }
        }

        public string ConfiguredChatReceiveBubbleForegroundColor
        {
            get
            {
                return _configuredChatReceiveBubbleForegroundColor;
            }
            set
            {
                _configuredChatReceiveBubbleForegroundColor = value;
                OnPropertyChanged("ConfiguredChatReceiveBubbleForegroundColor");
            }
        }

        public bool IsDirty { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so these backing fields take their
        /// starting values from DocUserConfig.document when the control is created and do not
        /// follow later changes to the document unless the setters are called.
        /// </summary>
        private int _configuredFontSize = DocUserConfig.document.ConfiguredFontSize;
        private string _configuredChatSendBubbleColor = DocUserConfig.document.ConfiguredChatSendBubbleColor;
        private string _configuredChatSendBubbleForegroundColor = DocUserConfig.document.ConfiguredChatSendBubbleForegroundColor;
        private string _configuredChatReceiveBubbleColor = DocUserConfig.document.ConfiguredChatReceiveBubbleColor;
        private string _configuredChatReceiveBubbleForegroundColor = DocUserConfig.document.ConfiguredChatReceiveForegroundBubbleColor;
        #endregion HELPER PROPERTY - PUBLIC

        #region GLOBAL PROPERTY - PUBLIC

        /// <summary>
        /// Static and not cached here: every access calls SocketEngine.GetInstance again.
        /// </summary>
        public static FenroDor.Engine.SocketEngine MySocketEngine
        {
            get
            {
                return FenroDor.Engine.SocketEngine.GetInstance();
            }
        }

        #endregion GLOBAL PROPERTY - PUBLIC

        #region CONSTRUCTOR
       
        //ChatScreen is the main Class that is invoked to process the Chat UI
        //All the initialization takes place here

        public ChatScreen(ConversationData conversation, MainFrame mainFrameControl)
        {
            // The order of these steps matters: InitializeComponent must come first so the named
            // XAML elements exist, and InitSubClasses must come before CheckMenu and
            // UpdateChatMessage, which work through the helper objects.
            try
            {
                InitializeComponent();
                InitSubClasses();
                
                // Takes the conversation as a parameter because the conversation field is not
                // assigned until a few lines later.
                FenroDorSettings(conversation);
                refreshResourceBundleUI();
                messageSendRefreshCounter = 0;
                messageRecieveRefreshCounter = 0;
                // Subscription is only done later, in StartThread, and only for conversations that
                // are not "#NEW#".
                UnSubscribeForChatEvents();
                InitTimer();
                this.conversation = conversation;
                MainFrameControl = mainFrameControl;
                InitStrings();
                Settings();
                CheckConvoType();
                // Group chats and huddles have userID cleared only after CheckConvoType has run,
                // so CheckConvoType still sees the original userID, while StartThread and the
                // later "#NEW#" checks see an empty string.
                if (conversation.type == "groupchat" || conversation.type == "huddle")
                {
                    conversation.userID = string.Empty;
                }
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire ChatScreen conversationList", LoggingLevel.Debug);
                AddIntoChatManager();
                // When the conversation arrives with exactly one message, it becomes
                // currentMessage and is applied to the view right away; with zero or several
                // messages this step is skipped and the fetch thread fills the list.
                if (conversation.messageList != null && conversation.messageList.Count == 1)
                {
                    currentMessage = conversation.messageList[0];
                    this.UpdateChatMessage(conversation.messageList[0], false);
                }
                StartThread(mainFrameControl);
                CheckMenu(conversation, mainFrameControl);
                // The queue and worker are created after StartThread has already launched its
                // threads, so anything on those threads that touches them before this point finds
                // them null.
                hyperRealtimeQueue = new Queue<List<object>>();
                BWHyperRealtime = new BackgroundWorker();
                BWHyperRealtime.DoWork += bwHyperRealtime_DoWork;
                // Guest sites (userType "G") get their menus disabled after CheckMenu has set them
                // up, so the restriction applies last.
                if (mainFrameControl.CurrentSite.userType == "G")
                {
                    DisableMenu();
                }
                // System.Timers.Timer raises Elapsed on a thread-pool thread, not on the UI
                // thread; AutoReset false makes each Start fire Elapsed once.
                inactiveTypingTimer = new Timer(5000);
                inactiveTypingTimer.Elapsed += InActive_Timer_Elapsed;
                inactiveTypingTimer.AutoReset = false;
                inactiveDisplayTypingTimer = new Timer(60000);
                inactiveDisplayTypingTimer.Elapsed += inactiveDisplayTypingTimer_Elapsed;
                inactiveDisplayTypingTimer.AutoReset = false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen constructor" + ex.Message);
            }
            // Set outside the try block so bindings are attached even when a constructor step
            // throws and the error is only logged.
            this.DataContext = this;
        }

        private void FenroDorSettings(ConversationData conversation)
        {
            try
            {
                // The && short-circuits, so user_type is only read for plain "chat" conversations;
                // a null user_type there throws, the exception is logged and the Follow menu stays
                // visible.
                if (conversation.type == "chat" && conversation.user_type.ToUpper() == "G")
                {
                    mnuFollow.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen FenroDorSettings" + ex.Message);
            }
        }
        private void AddIntoChatManager()
        {
            try
            {
                // The list is shared by every ChatScreen instance, so access is serialised by
                // locking on the list itself; the Contains check keeps each conversation id in it
                // at most once, even when the same conversation is opened twice.
                lock (ChatManager.conversationList)
                {
                    // The inner try lets the finally log the lock release before the lock
                    // statement exits, whatever happens inside.
                    try
                    {
                        Helper.WriteToLogFileForLock("Lock  ChatScreen conversationList", LoggingLevel.Debug);
                        if (!ChatManager.conversationList.Contains(conversation.id))
                        {
                            ChatManager.conversationList.Add(conversation.id);
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChatScreen ex=Lock" + ex.Message);
                    }
                    finally
                    {
                        Helper.WriteToLogFileForLock("Released Lock ChatScreen conversationList", LoggingLevel.Debug);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen AddIntoChatManager" + ex.Message);
            }
        }
        private void CheckConvoType()
        {
            try
            {
                // Outlook chats take their own branch. They show the previous-messages row only
                // when the user already has an entry in FenrodorUniqueChatID, and they skip the
                // private-message setup.
                if (conversation.type != ChatMode.outlookchat)
                {
                    // Existing conversations get the "previous messages" row inserted at index 0,
                    // so it sits above every message added later; for example, 12 loaded messages
                    // make it visible, while 9 keep it collapsed but still in the list.
                    if (conversation.id != "#NEW#" && conversation.userID != "#NEW#")
                    {
                        ChkPrivateMessageSetting();
                        ucChatPreviousMessageControl = new UC_ChatPreviousMessageControl(this);
                        if (conversation.messageList.Count >= 10)
                        {
                            ucChatPreviousMessageControl.SetVisible();
                        }
                        else
                        {
                            ucChatPreviousMessageControl.SetCollapsed();
                        }
                        ChatListBox.Items.Insert(0, ucChatPreviousMessageControl);
                        // Only group chats and huddles get the More menu shown; one-to-one chats
                        // have it hidden.
                        if (conversation.type == "groupchat" || conversation.type == "huddle")
                        {
                            setMoreMenuVisibility(true);
                        }
                        else
                        {
                            setMoreMenuVisibility(false);
                        }
                    }
                    else
                    {
                        // A "#NEW#" conversation shows the new-conversation header in place of the
                        // normal one and blocks sending and attachments; the attachment area is
                        // also drawn at half opacity so it looks disabled.
                        gridNewHeader.Visibility = Visibility.Visible;
                        gridHeader.Visibility = Visibility.Collapsed;
                        gridChatAttachment.IsEnabled = false;
                        gridChatAttachment.Opacity = 0.5;
                        btnSendMessage.IsEnabled = false;
                    }
                }
                else
                {
                    if (conversation.id != "#NEW#" && conversation.userID != "#NEW#")
                    {
                        // For Outlook chats the row is only added when FenrodorUniqueChatID is
                        // non-null and contains the user's ID, the same test StartThread uses
                        // before fetching messages.
                        if (FileUtilities.FenrodorUniqueChatID != null && FileUtilities.FenrodorUniqueChatID.Keys.Contains(conversation.userID))
                        {
                            ucChatPreviousMessageControl = new UC_ChatPreviousMessageControl(this);
                            if (conversation.messageList.Count >= 10)
                            {
                                ucChatPreviousMessageControl.SetVisible();
                            }
                            else
                            {
                                ucChatPreviousMessageControl.SetCollapsed();
                            }
                            ChatListBox.Items.Insert(0, ucChatPreviousMessageControl);
                        }
                    }
                    else
                    {
                        gridNewHeader.Visibility = Visibility.Visible;
                        gridHeader.Visibility = Visibility.Collapsed;
                        btnSendMessage.IsEnabled = false;
                        gridChatAttachment.Opacity = 0.5;
                        gridChatAttachment.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen CheckConvoType" + ex.Message);
            }
        }

        private void ChkPrivateMessageSetting()
        {
            try
            {
                // Group chats and huddles show the update button unless their sub_type is "ADHOC";
                // every other conversation type shows it only when the site enables messages.
                if (conversation.type == ChatMode.groupchat || conversation.type == ChatMode.huddle)
                {
                    if (conversation.sub_type != "ADHOC")
                    {
                        imgUpdate.ToolTip = "Share an update";
                        gridUpdate.Visibility = Visibility.Visible;
                        // The name margins are only shifted when gridUpdate is made visible; when
                        // it is collapsed they keep their XAML values.
                        ChangeTextUserNameMargin();
                    }
                    else
                    {
                        gridUpdate.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    if (MainFrameControl.CurrentSite.domain_enable_messages)
                    {
                        imgUpdate.ToolTip = "Send Private Message";
                        gridUpdate.Visibility = Visibility.Visible;
                        ChangeTextUserNameMargin();
                    }
                    else
                    {
                        gridUpdate.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen ChkPrivateMessageSetting" + ex.Message);
            }
        }

        private void ChangeTextUserNameMargin()
        {
            try
            {
                // Both the user name and the active-at text get the same 45-pixel left margin, so
                // the two lines stay aligned.
                txtChatUserName.Margin = new Thickness(45, 0, 0, 0);
                txtChatUserActiveAt.Margin = new Thickness(45, 0, 0, 0);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen ChangeTextUserNameMargin" + ex.Message);
            }
        }

        private void StartThread(MainFrame mainFrameControl)
        {
            try
            {
                // Non-Outlook conversations always get a fetch thread: an empty id triggers
                // FetchConversationData, and any other id stores itself in uniqueChatId on the
                // worker thread and then fetches messages with the third argument set to true.
                if (conversation.type != ChatMode.outlookchat)
                {
                    if (conversation.id == string.Empty)
                    {
                        lthrFetchThread = new Thread(() =>
                        {
                            try
                            {
                                FetchConversationData();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("FetchConversationData thread() ex::" + ex.Message);
                            }
                        });
                        lthrFetchThread.Start();
                    }
                    else
                    {
                        lthrFetchThread = new Thread(() =>
                            {
                                uniqueChatId = conversation.id;
                                FetchChatMessages(string.Empty, null, true, false);
                                GoogleAnalyticsLogger.LogEvent("Message", "Auto Refresh");
                            });
                        lthrFetchThread.Start();
                    }
                }
                else
                {
                    // Outlook conversations only fetch when their userID is a key in
                    // FenrodorUniqueChatID, and they pass false as the third argument where the
                    // non-Outlook path passes true.
                    if (FileUtilities.FenrodorUniqueChatID != null && FileUtilities.FenrodorUniqueChatID.Keys.Contains(conversation.userID))
                    {
                        lthrFetchThread = new Thread(() =>
                        {
                            uniqueChatId = conversation.id;
                            FetchChatMessages(string.Empty, null, false, false);
                        });
                        lthrFetchThread.Start();
                    }
                }
                if (conversation.id != "#NEW#" && conversation.userID != "#NEW#")
                {
                    SubscribeForChatEvents();
                }

                // ChatScreenProcess runs on the calling thread right after the fetch thread is
                // started, so the two can run at the same time.
                ChatScreenProcess();
                // The team list button gets references back to the main frame and to this screen.
                btnTeamList.MainFrameControl = mainFrameControl;
                btnTeamList.ChatScreenObject = this;
                // This thread is started for every existing conversation, but it only calls
                // GetAddMemberSetting for ADHOC group chats; for any other conversation it exits
                // without doing anything.
                if (conversation.id != "#NEW#" && conversation.userID != "#NEW#")
                {
                    lthrFetchThread = new Thread(() =>
                    {
                        if (conversation.type == "groupchat" && conversation.sub_type == "ADHOC")
                        {
                            try
                            {
                                GetAddMemberSetting();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("ChatScreen() ex::" + ex.Message);
                            }
                        }
                    });
                    lthrFetchThread.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen StartThread" + ex.Message);
            }
        }

        private void InitTimer()
        {
            try
            {
                // DispatcherTimer raises Tick on the dispatcher thread, so the handlers can change
                // UI elements directly.
                ChatMessageGridHideTimer = new DispatcherTimer();
                ChatMessageGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
                ChatMessageGridHideTimer.Tick += ChatMessageGridHideTimer_Tick;
                ChatStatusMessageGridHideTimer = new DispatcherTimer();
                ChatStatusMessageGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
                ChatStatusMessageGridHideTimer.Tick += ChatStatusMessageGridHideTimer_Tick;
                showPleaseWaitAnimationTimer = new DispatcherTimer();
                showPleaseWaitAnimationTimer.Interval = TimeSpan.FromMilliseconds(100);
                showPleaseWaitAnimationTimer.Tick += showPleaseWaitAnimationTimer_Tick;

                if (conversation != null && conversation.id != "#NEW#" && conversation.userID != "#NEW#")
                {
                    showPleaseWaitAnimationTimer.Start();
                }
                else
                {
                    gridPleaseWait.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen InitTimer" + ex.Message);
            }
        }

        /// <summary>
        /// Each helper receives this control. If one constructor throws, the helpers after it stay
        /// null; the wrappers below check menuActions for null, which covers that case.
        /// </summary>
        private void InitSubClasses()
        {
            try
            {
                chatScreen_Search = new WPFWindow.ChatScreen_SubHelper.ChatScreen_Search(this);
                sub_ChatScreen = new Sub_ChatScreen(this);
                updateChatMessage = new UpdateChatMessage(this);
                updateChatMessages = new UpdateChatMessages(this);
                receiveChatMessageControl = new ReceiveChatMessageControl(this);
                sendChatMessageControl = new SendChatMessageControl(this);
                menuActions = new MenuActions(this);
                setVideoThumbnailControl = new SetVideoThumbnailForControl(this);
                downloadChat_Files_Media = new DownloadChat_Files_Media(this);
                uploadChatFile_Media = new UploadChatFile_Media(this);
                chatScreenProcessData = new ChatScreenProcessData(this);
                chatScreen_FetchChatMessages = new ChatScreen_FetchChatMessages(this);
                setPresenceData = new SetPresenceData(this);
                hyperRealTime = new HyperRealTime(this);
                handleConversationcs = new HandleConversationcs(this);
                OutlookChatInvitation = new HandleOutlookChatInvitation(this);
                chatScreen_ChatEngine = new ChatScreen_ChatEngine(this);
                chatScreen_AckMessage = new ChatScreen_AckMessage(this);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen InitSubClasses" + ex.Message);
            }
        }

        #endregion CONSTRUCTOR

        #region MEMBER METHOD - PUBLIC

        /// <summary>
        /// The setter also updates the delete button and must run on the UI thread because it
        /// writes to a WPF control. A value of 0 shows "Delete Selected" with the button disabled,
        /// while 3 shows "Delete Selected (3)" with it enabled; any non-zero value, negative
        /// included, enables it.
        /// </summary>
        public int DeleteMessgaeCount
        {
            get
            {
                return deleteMessgaeCount;
            }

            set
            {
                deleteMessgaeCount = value;
                if (deleteMessgaeCount == 0)
                {
                    btnDeleteSelction.Content = "Delete Selected";
                    btnDeleteSelction.IsEnabled = false;
                }
                else
                {
                    btnDeleteSelction.Content = "Delete Selected (" + deleteMessgaeCount + ")";
                    btnDeleteSelction.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Delegates to MenuActions; when menuActions is null nothing happens, and exceptions are
        /// only logged.
        /// </summary>
        public void CheckMenu(ConversationData conversation, MainFrame mainFrameControl)
        {
            try
            {
                if (menuActions != null)
                {
                    menuActions.CheckMenu(conversation, mainFrameControl);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen CheckMenu" + ex.Message);
            }
        }

        /// <summary>
        /// Returns MenuActions' answer; a null menuActions or an exception makes it return false,
        /// so callers cannot tell "not allowed" apart from a failure.
        /// </summary>
        public bool CheckDeleteMenuChatSetting()
        {
            try
            {
                if (menuActions != null)
                {
                    bool result = menuActions.CheckDeleteMenuChatSetting();
                    return result;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen CheckDeleteMenuChatSetting" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Same pattern as CheckDeleteMenuChatSetting: false is returned both when MenuActions says
        /// no and when menuActions is null or throws.
        /// </summary>
        public bool CheckDeleteMenuGroupSetting()
        {
            try
            {
                if (menuActions != null)
                {
                    bool result = menuActions.CheckDeleteMenuGroupSetting();
                    return result;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen CheckDeleteMenuGroupSetting" + ex.Message);
            }
            return false;
        }

        #endregion MEMBER METHOD - PUBLIC
    }
}

/*
 * Shows one user's profile in a window, lets the signed-in user edit their own, and lets others
 * follow, activate or deactivate the shown user. ShowProfile starts a background request whose
 * handler hands the parsed DataSet to GetData, which fills every field on the UI thread. Saving,
 * state changes and follow requests each build a fresh JSON connector whose response handler
 * detaches itself, checks for a suspended domain, updates the UI through the Dispatcher and clears
 * the request. The posted values live in _name, _email, _number and _about, shared by GetData and
 * the edit handlers. ShowProfile must run before any response arrives, since it creates the
 * message timer, and closing the window runs Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using SeldaTra;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace DorteVan {
  /// <summary>
  /// Interaction logic for ProfileWindow.xaml
  /// </summary>
  public partial class ProfileWindow : Window, IDisposable {
    /// <summary>
    /// When true, WithOutSave leaves the custom status box and the save/discard panel open with the
    /// grayed custom status text instead of returning to the read-only view; both the discard and
    /// the save handler reset it to false.
    /// </summary>
    public bool EditOnlyCustomStatus;
    /// <summary>
    /// Set true by GetData only when the badge table has rows; the save and discard handlers reshow
    /// the progress and badge sections from it after Edit has hidden them.
    /// </summary>
    public bool HasBadges { get; set; }
    /// <summary>
    /// Set true when the reply carries a level_badges table, so the level progress grid is shown
    /// even when there are no badges.
    /// </summary>
    public bool HasLevels { get; set; }
    BrushConverter _converter=new BrushConverter();   // Converts color names to brush.
    /// <summary>
    /// Conversation the window was opened from; when set, GetData pushes the shown user's presence
    /// and active time back to the chat screen for that conversation.
    /// </summary>
    public string conversationID = string.Empty;
    private bool _editable;
    private string _profileImagePreviewUrl = string.Empty;
    /// <summary>
    /// Main window: supplies the current site (URL, user type, plan, labels) and is told about
    /// presence, follow and logout changes; Dispose sets it to null.
    /// </summary>
    private MainFrame _mainFrameControl;
    private bool _group;
    /// <summary>
    /// Created in ShowProfile with a 5000 ms interval, started whenever a success message is put in
    /// gridMessage and stopped by its own Tick, so each message stays up for one interval.
    /// </summary>
    public DispatcherTimer MessageGridHideTimer;
    /// <summary>
    /// Id of the profile being shown; it is sent with the profile, state and follow requests and
    /// compared with the signed-in user's id to decide which menu items appear.
    /// </summary>
    public string _userid = string.Empty;
    /// <summary>
    /// GetData stores the display form of the about text from the server here; the save handler
    /// overwrites it with the encoded form that SetData posts.
    /// </summary>
    private string _about;
    /// <summary>
    /// Created per upload in UploadFile and passed by ref to the connector; Dispose disposes
    /// whichever worker is current.
    /// </summary>
    private BackgroundWorker _uploadworker;
    /// <summary>
    /// Downloads badge images and returns their local paths, which are written into the bound badge
    /// rows.
    /// </summary>
    private BadgeUriToImageConverter _badgeUriToImageConverter = new BadgeUriToImageConverter();

    public bool IsSpellCheckEnabled {
      get {
        // Read by XAML bindings through DataContext; a missing setting (null) counts as enabled.
        return SeldaTra.DocUserConfig.document.IsSpellCheckEnabled ?? true;
      }
    }

    /// <summary>
    /// constructor
    /// </summary>
    public ProfileWindow(MainFrame mainFrameControl, string strConversationID = null) {
      InitializeComponent();

      _mainFrameControl = mainFrameControl;
      // The window is its own binding source, so XAML can read IsSpellCheckEnabled, HasBadges and
      // HasLevels.
      DataContext = this;
      // Left null when no conversation is given, in which case GetData skips the chat screen
      // update.
      this.conversationID = strConversationID;
    }

    #region Modern UI Methods
    /// <summary>
    /// Method to initialize all the variables.
    /// </summary>
    public void ShowProfile(bool editable, string id, bool group, bool directEditMode, string pname = "") {
      // Cleared first so the badge sections stay hidden unless the new reply contains badges.
      HasBadges = false;
      // The timer must exist before any response handler runs, because the success paths of the
      // state and follow handlers call Start on it.
      MessageGridHideTimer = new DispatcherTimer();
      MessageGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
      MessageGridHideTimer.Tick += MessageGridHideTimer_Tick;
      // Stored for GetData, which opens the edit form once the data is on screen and then clears
      // this flag.
      _directEditMode = directEditMode;
      _userid = id;
      _group = group;

      // A passed name is kept in _name so a deactivation message can name the user before any data
      // has loaded; GetData later replaces it with the server's name.
      if (pname != string.Empty) {
        _name = pname;
      }

      // The content stays hidden behind the progress bar until GetData or one of the error paths
      // makes MainGrid visible again.
      MainGrid.Visibility = Visibility.Collapsed;
      ProgressBar.Visibility = Visibility.Visible;

      // Get the profile data.
      DoWorkOneArgDelegate requestDelegate = SendRequest;
      // BeginInvoke runs SendRequest on a thread-pool thread so the window is not blocked while
      // the connector fetches the profile; the reply comes back through OnGetProfileDateResponse.
      requestDelegate.BeginInvoke(null, null);

      // Read by GetData and the picture hover handlers; false means the profile belongs to someone
      // else.
      _editable = editable;

      // Don't show the image edit and file upload features for a non editable profile.
      if (!_editable) {
        // Another user's profile never offers picture or detail editing.
        imageEdit.Visibility = Visibility.Collapsed;
        gridProfileEditImage.Visibility = Visibility.Collapsed;

        // Users of type G on this site do not get the more menu on other profiles.
        if (_mainFrameControl.CurrentSite.userType!="G")
        {
          gridMoreMenu.Visibility = Visibility.Visible;
        }
      }

      txtCustomStatus.Visibility = Visibility.Visible;
      txtBxCustomStatus.Visibility = Visibility.Collapsed;
      Show();
    }

    /// <summary>
    /// Callback after upload and resize.
    /// </summary>
    public void AfterUpload(string lstrFullDestinationFilePath) {
      // Queued on the Dispatcher so a caller on any thread can supply the new image path.
      Dispatcher.BeginInvoke(new UpdateUiDelegate(() => {
        try
        {
          // Dispose clears profileImage on the Dispatcher, so a callback arriving after close
          // finds null and leaves it alone.
          if(profileImage != null)
            profileImage.Source = SeldaTra.Helper.GetBitmapImage(lstrFullDestinationFilePath, UriKind.RelativeOrAbsolute);
        }
        catch (Exception ex)
        {

          SeldaTra.Helper.WriteToLogFile("AfterUpload"+ex.Message, LoggingLevel.Error);
        }
      }));
    }

    /// <summary>
    /// Fill in all the data after loading from the dataset.
    /// </summary>
    public void GetData(DataSet dataSet) {
      // The whole fill runs on the UI thread because its callers are connector response handlers;
      // any exception is logged and the rest of the fill is skipped, leaving whatever was already
      // set.
      Dispatcher.BeginInvoke(new UpdateUiDelegate(() => {
        try {
          DataTable dt = null;
          DataTable dtPhone = null;
          // Kept as a string and compared upper-case, so both "False" and "false" select the
          // real-picture path below.
          string hasDefaultImage = "False";                   // Flag indicating whether it has default photo.
          string userId = string.Empty;                       // User ID.
          string userType = string.Empty;                     // User type.
          string strActiveAt = String.Empty;                  // Active at string.
          string strUserName = String.Empty;                  // User Name string.
          string presence = String.Empty;                     // User presence string.

          // Get user details.
          if (dataSet != null && dataSet.Tables.Contains("user")) {
            // Only the first row of each table is read; the reply is expected to carry one user
            // row.
            dt = dataSet.Tables["user"];
            strUserName = SeldaTra.Helper.GetSpecialCharactersFromString(dt.Rows[0]["name"].ToString());

            txtblockName.Text = strUserName;
            txtblockName.ToolTip = strUserName;
            string customStatusString = dt.Rows[0]["custom_status"].ToString();
            hasDefaultImage = dt.Rows[0]["has_default_photo"].ToString();
            userId = dt.Rows[0]["id"].ToString();
            presence = dt.Rows[0]["presence_string"].ToString();
            userType = dt.Rows[0]["user_type"].ToString();
            // An empty presence counts as Offline, and an empty custom status then shows the
            // presence text, which is why Edit treats the presence words as meaning no custom
            // status.
            if (string.IsNullOrEmpty(presence))
              presence = "Offline";
            if (string.IsNullOrEmpty(customStatusString))
              customStatusString = presence;
            strActiveAt = dt.Rows[0]["active_at"].ToString();
            // The status arrives URL-escaped, so it is unescaped before the helper converts
            // special characters for display.
            txtCustomStatus.Text = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(customStatusString));
            txtCustomStatus.ToolTip = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(customStatusString));

            // Only the editable view is the signed-in user's own profile, so only then is the name
            // written to the stored account.
            if (_editable) {
              SaveDataToAccount(txtblockName.Text);
            }

            // Show all the user info in the proper places.
            if (dt.Rows[0]["email"].ToString().Length > 0) {
              txtblockEmail.Text = SeldaTra.Helper.GetSpecialCharactersFromString(dt.Rows[0]["email"].ToString());
              txtblockEmail.ToolTip = SeldaTra.Helper.GetSpecialCharactersFromString(dt.Rows[0]["email"].ToString());
            }
            else {
              // With no email the line is hidden; the save handler then builds a fallback name
              // from this empty text.
              txtblockEmail.Visibility = Visibility.Collapsed;
            }

            // Guests cannot be followed, so the follow item is hidden and the guest label shown.
            if (userType.ToUpper() == "G") {
              txtblockGuest.Visibility = Visibility.Visible;
              mnuFollow.Visibility = Visibility.Collapsed;
            } else {
              txtblockGuest.Visibility = Visibility.Collapsed;
              mnuFollow.Visibility = Visibility.Visible;
            }

            // Fill in the default picture if user has no picture.
            if (!_editable) {
              // Another user's real picture is downloaded to a local file by the thumbnail helper
              // and shown only if a path comes back.
              if (hasDefaultImage.ToUpper() == "FALSE") {
                string strImageUrl = dt.Rows[0]["image_url"].ToString();
                if (strImageUrl != string.Empty) {
                  string path = ImageThumbnail.DownlodChatImage(dt.Rows[0]["id"].ToString(), strImageUrl);
                  if (!string.IsNullOrEmpty(path)) {
                    profileImage.Source = SeldaTra.Helper.GetBitmapImage(path, UriKind.RelativeOrAbsolute);
                  }
                }

                gridProfile.Visibility = Visibility.Visible;
                gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
              }
              else {
                // Without a real picture a colored placeholder is shown; the color resource is
                // picked by the value getSumOfDigits returns for the numeric id, so a return of 3
                // picks profilePlaceHolderGridColor3. The id must parse as Int64 and the value
                // must fit Int16, or the catch below logs it.
                Int64 sum = SeldaTra.Helper.getSumOfDigits(Convert.ToInt64(userId));
                gridProfile.Visibility = Visibility.Collapsed;
                gridProfilePlaceHolder.Visibility = Visibility.Visible;
                gridProfilePlaceHolder.Background = (SolidColorBrush)this.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sum));
                // The placeholder text comes from the user name through the helper.
                string name = SeldaTra.Helper.GetUserNameForPlaceHolder(strUserName, "chat");
                ProfileNameForPlaceholder.Text = name;
              }
            }
            else {
              // For one's own profile the picture is taken from the header control instead of
              // being downloaded again.
              if (hasDefaultImage.ToUpper() == "FALSE") {
                // Copy image from ProfileScreen if it is currently it is not a default image.
                string currentImagePath = _mainFrameControl.headertabUserControl.imgUser.Source.ToString();
                // If the header still shows one of the bundled default user images, the larger
                // default_250 image is shown instead of copying the header's.
                if (currentImagePath.ToUpper().Contains("/Resources/UserControl/user.png".ToUpper()) || currentImagePath.ToUpper().Contains("/Resources/UserControl/chat_defaultuser.png".ToUpper())) {
                  profileImage.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/ProfileWindow/default_250.png", UriKind.Absolute);
                }
                else {
                  // Otherwise the header's ImageSource object is reused directly.
                  profileImage.Source = _mainFrameControl.headertabUserControl.imgUser.Source;
                }

                gridProfile.Visibility = Visibility.Visible;
                gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
              }
              else {
                // Same placeholder rule as for other users.
                Int64 sum = SeldaTra.Helper.getSumOfDigits(Convert.ToInt64(userId));
                gridProfile.Visibility = Visibility.Collapsed;
                gridProfilePlaceHolder.Visibility = Visibility.Visible;
                gridProfilePlaceHolder.Background = (SolidColorBrush)this.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sum));
                string name = SeldaTra.Helper.GetUserNameForPlaceHolder(strUserName, "chat");
                ProfileNameForPlaceholder.Text = name;
              }
            }

            // The raw about text is decoded for display and kept in _about.
            _about = dt.Rows[0]["about_me"].ToString();
            _about = SeldaTra.Helper.GetSpecialCharactersFromString(_about);

            txtblockAboutTxt.Text = _about;
            txtblockAboutTxt.Opacity = 1.0;

            // Set an empty string if there is no information.
            if (_about == string.Empty && _editable) {
              // The editable view shows a half-opaque hint; Edit recognizes this exact text,
              // ignoring case, and turns it into a gray placeholder.
              txtblockAboutTxt.Text = "Enter your profile details here...";
              txtblockAboutTxt.Opacity = 0.5;
            }

            // Store the temporary values.
            _id = dt.Rows[0]["id"].ToString();
            // _id and _name feed later uploads and saves; _id is the server's id, kept apart from
            // _userid.
            _name = dt.Rows[0]["name"].ToString();
          }

          // Get phone number if any.
          if (dataSet.Tables.Contains("phone_number")) {
            // Only the first phone row is used; an empty number hides the line.
            dtPhone = dataSet.Tables["phone_number"];
            txtblockNumber.Text = SeldaTra.Helper.GetSpecialCharactersFromString(dtPhone.Rows[0]["mobile_number"].ToString());
            txtblockNumber.ToolTip = SeldaTra.Helper.GetSpecialCharactersFromString(dtPhone.Rows[0]["mobile_number"].ToString());
            if (txtblockNumber.Text.Length == 0) {
              txtblockNumber.Visibility = Visibility.Collapsed;
            }
            else {
              txtblockNumber.Visibility = Visibility.Visible;
            }
          }

          // Check for profile header badges.
          if (dataSet.Tables.Contains("level_badges")) {
            DataTable levelTable = dataSet.Tables["level_badges"];
            // Level, points and progress fields come from the first row of level_badges.
            TxtCurrentLevel.Text = levelTable.Rows[0]["current_level"].ToString();
            TxtTotalPoints.Text = levelTable.Rows[0]["total_points"].ToString();

            // last_level is compared with "TRUE" ignoring case; below the last level the text is
            // current over needed, so 40 and 100 give "40/100 Points".
            if (!levelTable.Rows[0]["last_level"].ToString().ToUpper().Equals(true.ToString().ToUpper())) {
              TxtProgressPoints.Text = string.Format("{0}/{1} Points", levelTable.Rows[0]["current_points"], levelTable.Rows[0]["points_to_clear_next_level"]);
            }

            //Progress Bar Logic

            if (!levelTable.Rows[0]["last_level"].ToString().ToUpper().Equals(true.ToString().ToUpper())) {
              // The same pair drives the bar, Maximum 100 and Value 40 in that example; at the
              // last level the bar shows full at 100 of 100. Both fields must parse as doubles.
              ProgressBarPoints.Maximum = Convert.ToDouble(levelTable.Rows[0]["points_to_clear_next_level"].ToString());
              ProgressBarPoints.Value = Convert.ToDouble(levelTable.Rows[0]["current_points"].ToString());
            }
            else {
              ProgressBarPoints.Maximum = 100;
              ProgressBarPoints.Value = 100;
            }
            HasLevels = true;

            // Show all the badges too.
            if (dataSet.Tables.Contains("badge")) {
              // Badges are read only when the level table exists.
              DataTable badgeTable = dataSet.Tables["badge"];

              if (badgeTable.Rows.Count > 0) {
                // The list binds to the table's DefaultView, so writing local_image_url into a row
                // later updates the shown item.
                ContentsListView.ItemsSource = badgeTable.DefaultView;
                HasBadges = true;
                if (!badgeTable.Columns.Contains("local_image_url")) {
                  // The column is added when missing so the background loop below has somewhere to
                  // write each downloaded path.
                  badgeTable.Columns.Add("local_image_url", typeof(string), "");
                }

                // The badge downloads run on a pool thread so the UI does not wait for them; each
                // path is written into the bound DataTable on the UI thread.
                System.Threading.Tasks.Task.Run(() => {
                  for (int i = 0; i < badgeTable.Rows.Count; i++) {
                    // Each badge image is downloaded in turn on the pool thread before its path is
                    // queued to the UI thread.
                    object localPath = DownloadBadgeImageAndGetLocalPath(badgeTable.Rows[i]["image_url"].ToString());
                    // The loop index is copied because the queued lambda would otherwise read i
                    // after the loop had moved on; with the copy, row 2's path lands in row 2.
                    int row = i;
                    Dispatcher.BeginInvoke(new Action(() => { badgeTable.Rows[row]["local_image_url"] = localPath; }));
                  }
                });
              }
            }
          }

          // This string will contain the latest state value of the profile.
          string profileState = "A";
          // Without a State column the user counts as active (A).
          if (dt != null && dt.Columns.Contains("State")) {
            profileState = dt.Rows[0]["State"].ToString();
          }

          bool bMultipleMenus = false;

          // Management portal users can only see the activate/deactivate options.
          if (_mainFrameControl.CurrentSite.userType == "S" && _userid != SeldaTra.Constants.LOGGED_IN_USER_ID) {
            // Only site users of type S viewing someone else get the activate/deactivate items, so
            // then the menu holds several entries.
            bMultipleMenus = true;

            // State A offers De-activate and any other state offers Activate; the header uses the
            // first space-separated word of the shown name, so a name text "x y" gives
            // "De-activate x".
            if (profileState.ToUpper() == "A") {

              mnuActivate.Visibility = Visibility.Collapsed;
              mnuDeactivate.Visibility = Visibility.Visible;
              string[] user_name1 = txtblockName.Text.Split(new char[] { ' ' });
              mnuDeactivate.Header = "De-activate " + user_name1[0];
            }
            else {
              mnuActivate.Visibility = Visibility.Visible;
              mnuDeactivate.Visibility = Visibility.Collapsed;
              string[] user_name2 = txtblockName.Text.Split(new char[] { ' ' });
              mnuActivate.Header = "Activate " + user_name2[0];
            }

            if (userType.ToUpper() == "G") {
              mnuFollow.Visibility = Visibility.Collapsed;
            }
           
          }
          else {
            // Hide the activate/deactivate for normal mode.
            bMultipleMenus = false;
            // For other users the state items stay hidden and a guest's more menu is hidden
            // altogether; one's own profile never shows the more menu here.
            if (_userid != SeldaTra.Constants.LOGGED_IN_USER_ID) {
              mnuActivate.Visibility = Visibility.Collapsed;
              mnuDeactivate.Visibility = Visibility.Collapsed;

              if (userType.ToUpper() == "G") {
                mnuFollow.Visibility = Visibility.Collapsed;
                gridMoreMenu.Visibility = Visibility.Collapsed;
              }
            } else {
              gridMoreMenu.Visibility = Visibility.Collapsed;
            }
            
           
          }

          // For normal user mode update the status flag menu item to follow or unfollow.
          string follow_singular = string.Empty;
          if (_mainFrameControl.CurrentSite != null && !string.IsNullOrEmpty(_mainFrameControl.CurrentSite.profile_label_singular))
            follow_singular = _mainFrameControl.CurrentSite.profile_label_singular;

          // Follow/Unfollow option
          bool lblnfollow = DorteVan.HelperClasses.ContactCardHelper.GetFollow(_userid, _mainFrameControl);
          // The header text itself is the follow state that mnuFollow_Click reads back.
          if (lblnfollow == false) {
            mnuFollow.Header = "Follow";
          }
          else {
            mnuFollow.Header = "Unfollow";
          }

          /* Set menus to rounded corner styles since they have icons. */
          if (bMultipleMenus) {
            // With several items, top and bottom styles are used; a lone follow item gets the
            // single style.
            mnuActivate.Style = System.Windows.Application.Current.FindResource("SimpleTopMenuItem") as Style;
            mnuDeactivate.Style = System.Windows.Application.Current.FindResource("SimpleTopMenuItem") as Style;
            mnuFollow.Style = System.Windows.Application.Current.FindResource("SimpleBottomMenuItem") as Style;
          }
          else {
            mnuFollow.Style = System.Windows.Application.Current.FindResource("SimpleSingleMenuItem") as Style;
          }

          
          scrolltxtblock.Visibility = Visibility.Visible;
          scrolltxtbox.Visibility = Visibility.Collapsed;

          MainGrid.Visibility = Visibility.Visible;
          ProgressBar.Visibility = Visibility.Collapsed;

          // Returns every field to read-only mode, which also ends edit mode after a save, since
          // OnSetProfileResponse calls GetData again.
          WithOutSave();

          // Directly show the edit form.
          if (_directEditMode) {
            // Opens the edit form as if the pencil had been clicked; the flag is cleared so the
            // refresh after a save does not reopen it.
            imageEdit_MouseLeftButtonUp(null, null);
            _directEditMode = false;
          }

          // Hide the edit option if the user is not allowed to edit their profile.
          if (!_editable) {
            imageEdit.Visibility = Visibility.Collapsed;
            gridProfileEditImage.Visibility = Visibility.Collapsed;
          }

          // Edit hides these sections; they are shown again here and in the save and discard
          // handlers.
          if (HasBadges) {
            grdProgressBar.Visibility = Visibility.Visible;
            BadgeHeader.Visibility = Visibility.Visible;
            BadgeContent.Visibility = Visibility.Visible;
          }

          if (HasLevels) {
            grdProgressBar.Visibility = Visibility.Visible;
          }
          //Set Last Seen at of user
          strActiveAt = dt.Rows[0]["active_at"].ToString();
          // An active_at that is empty or "0" hides the line; otherwise the helper formats it
          // behind the word Active.
          if (string.IsNullOrEmpty(strActiveAt) || strActiveAt == "0") {
            txtChatUserActiveAt.Visibility = Visibility.Collapsed;
          }
          else {
            txtChatUserActiveAt.Visibility = Visibility.Visible;
            txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(strActiveAt));
          }
          //Check with Presence string
          if(presence.ToUpper()=="Online".ToUpper() || presence.ToUpper()=="Online On Mobile".ToUpper())
          {
            // Online presences always show the line, even when the active time is "0".
            txtChatUserActiveAt.Visibility = Visibility.Visible;
            txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(strActiveAt));
          }

          // Sets the presence icon from the defaulted presence string.
          setUserPresenceStatusImage(presence);

          //Update Presence to User face widget
          if (!string.IsNullOrEmpty(conversationID)) {
            // Keeps the chat screen and colleague table in step with the presence just fetched,
            // only when the window was opened for a conversation.
            _mainFrameControl.updateChatScreenAndColleaguesDataTableValues(userId, strActiveAt, conversationID, presence);
          }

        }
        catch (Exception ex) {
          SeldaTra.Helper.WriteToLogFile("Profile Window - Get Data Ex::" + ex.Message, LoggingLevel.Error);
        }
      }));
    }

    private object DownloadBadgeImageAndGetLocalPath(string webPath) {
      // Called on the badge pool thread; the returned path is written into the bound row on the UI
      // thread.
      return _badgeUriToImageConverter.DownloadBadgeImages(webPath);
    }

    /// <summary>
    /// This method sets the image of the presence.
    /// </summary>
    public void setUserPresenceStatusImage(string strPresenceString) {
      // Compared ignoring case; any presence other than the four named ones, Offline included,
      // shows the offline icon.
      if (strPresenceString.ToLower() == "Online".ToLower()) {
        imgStatus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_online.png"));
        imgStatus.Style = (Style)this.FindResource("Image14StyleHighQuality");
      }
      else if (strPresenceString.ToLower() == "Online On Mobile".ToLower()) {
        imgStatus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_mobile.png"));
        imgStatus.Style = (Style)this.FindResource("Image14StyleHighQuality");
      }
      else if (strPresenceString.ToLower() == "Busy".ToLower()) {
        imgStatus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_busy.png"));
        imgStatus.Style = (Style)this.FindResource("Image14StyleHighQuality");
      }
      else if (strPresenceString.ToLower() == "Idle".ToLower()) {
        imgStatus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_idle.png"));
        imgStatus.Style = (Style)this.FindResource("Image14StyleHighQuality");
      }
      else {
        imgStatus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_offline.png"));
        imgStatus.Style = (Style)this.FindResource("Image14StyleHighQuality");
      }

      imgStatus.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Event handler for the user data update.
    /// </summary>
    public void OnSetProfileResponse(object sender) {
      // UI work below goes through the Dispatcher, and GetData queues its own.
      SoldaFen request = (SoldaFen)sender;

      // Remove the registered handler.
      request.mobjConnector.SetProfileResponseEvent -= OnSetProfileResponse;

      string strResult = request.requestData.strResponse;
      if (strResult != string.Empty) {
        // A reply with an error table is first checked for a suspended domain or deactivated user;
        // if so the window closes, the main frame logs out in the background, the server's message
        // is shown over the main window and nothing else runs.
        if ((request.mobjConnector.GetDataSetFromJSON(strResult).Tables["error"] != null)) {
          var tempDataSet = request.mobjConnector.GetDataSetFromJSON(strResult);
          bool isDomainSuspended = _mainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
          if (isDomainSuspended) {
            this.Dispatcher.BeginInvoke(new Action(() => {
              // Closing the window disposes it, so keep the main frame reference.
              MainFrame mainFrame = _mainFrameControl;
              this.Close();
              ProfileWindow.UpdateNotificationUIDelegate logoutDelegate = mainFrame.footerUserControl.doLogout;
              logoutDelegate.BeginInvoke(null, null);

              string strMessage = mainFrame.getErrorMessageString(tempDataSet);
              SeldaTra.ConnectorHelper.ShowMessage(strMessage, "FenroDor for Windows", "OK", "Error", mainFrame.mainApplicationWindowObject);
            }));
            return;
          }
        }
      }

      // Any other non-empty reply except ERROR is taken as the updated profile: the new name goes
      // to the current site and GetData redraws the window, leaving edit mode.
      if (strResult != string.Empty && strResult != null && strResult.ToUpper() != "ERROR") {
        DataSet dataSet = request.mobjConnector.GetDataSetFromJSON(strResult);
        _mainFrameControl.CurrentSite.UserName = _name;
        GetData(dataSet);
        SeldaTra.GoogleAnalyticsLogger.LogEvent("Profile Updated", "Details changed");
      }
      else {
        // On failure the content hidden by the save handler comes back together with an error box.
        this.Dispatcher.BeginInvoke(new Action(() => {
          MainGrid.Visibility = Visibility.Visible;
          ProgressBar.Visibility = Visibility.Collapsed;
          SeldaTra.ConnectorHelper.ShowMessage("Unable to save data. Please try again.", "FenroDor for Windows", "OK", "Error", this);
        }));
      }

      // Runs on every path except the early suspended-domain return.
      request.nullifySoldaFenDataObject(request);  // Set null to release memory.
    }

    /// <summary>
    /// Method to send the update request to the server.
    /// </summary>
    public void SetData() {
      // Runs on a pool thread started by the save handler; the handler is attached before
      // SetProfile so the reply reaches OnSetProfileResponse, which detaches it.
      FenroDorJsonConnector objConnector = new FenroDorJsonConnector(_mainFrameControl.CurrentSite.URL);
      objConnector.SetProfileResponseEvent += new FenroDorJsonConnector.NotifySetProfileResponseEvent(OnSetProfileResponse);
      // Posts the values prepared by the save handler; the number and about text go in their
      // encoded forms.
      objConnector.SetProfile(_name, _email, _number, _profileImagePreviewUrl, _about);
    }

    /// <summary>
    /// Method to set user state response
    /// </summary>
    public void OnSetUserStateResponse(object sender) {
      // All handling is queued on the main frame's Dispatcher at Background priority, so it runs
      // on the UI thread after pending input and rendering work.
      _mainFrameControl.Dispatcher.BeginInvoke(new Action(() => {
        SoldaFen request = (SoldaFen)sender;
        request.mobjConnector.SetUserStateResponseEvent -= OnSetUserStateResponse;
        string strResult = request.requestData.strResponse;
        if (strResult != string.Empty) {
          // A suspended domain or deactivated user triggers logout and the server message; the
          // return leaves only this queued lambda.
          if ((request.mobjConnector.GetDataSetFromJSON(strResult).Tables["error"] != null)) {
            var tempDataSet = request.mobjConnector.GetDataSetFromJSON(strResult);
            bool isDomainSuspended = _mainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
            if (isDomainSuspended) {
              this.Dispatcher.BeginInvoke(new Action(() => {
                ProfileWindow.UpdateNotificationUIDelegate logoutDelegate = _mainFrameControl.footerUserControl.doLogout;
                logoutDelegate.BeginInvoke(null, null);

                string strMessage = _mainFrameControl.getErrorMessageString(tempDataSet);
                SeldaTra.ConnectorHelper.ShowMessage(strMessage, "FenroDor for Windows", "OK", "Error", _mainFrameControl.mainApplicationWindowObject);
              }));
              return;
            }
          }
        }

        // updateUI decides which state item follows a success: false shows Activate and hides
        // De-activate, true does the reverse.
        bool updateUI = request.requestData.updateUI;

        // The generic error text is the default; a success table replaces it with the server
        // message.
        string message = SeldaTra.Constants.UNEXPECTED_ERROR_MESSAGE;
        bool isSuccess = false;

        if (!string.IsNullOrEmpty(strResult)) {
          DataSet objDataSet = request.mobjConnector.GetDataSetFromJSON(strResult);

          if (objDataSet.Tables.Contains("success")) {
            message = objDataSet.Tables["success"].Rows[0]["message"].ToString();
            isSuccess = true;
          }
          else if (objDataSet.Tables.Contains("error")) {
            message = objDataSet.Tables["error"].Rows[0]["message"].ToString();
          }
        }

        if (isSuccess) {
          // Either way the spinner started by the menu click is hidden and the more menu comes
          // back.
          ProgressBarUpload1.Visibility = Visibility.Collapsed;
          gridMoreMenu.Visibility = Visibility.Visible;

          if (updateUI == false) {
            mnuActivate.Visibility = Visibility.Visible;
            mnuDeactivate.Visibility = Visibility.Collapsed;
            string[] user_name1 = txtblockName.Text.Split(new char[] { ' ' });
            mnuActivate.Header = "Activate " + user_name1[0];
          }
          else {
            mnuActivate.Visibility = Visibility.Collapsed;
            mnuDeactivate.Visibility = Visibility.Visible;
            string[] user_name2 = txtblockName.Text.Split(new char[] { ' ' });
            mnuDeactivate.Header = "De-activate " + user_name2[0];
          }

          // The success message is shown in the message strip, and the timer hides it after 5000
          // ms.
          gridMessage.Visibility = Visibility.Visible;
          txtMessage.Text = message;
          MessageGridHideTimer.Start();
        }
        else {
          ProgressBarUpload1.Visibility = Visibility.Collapsed;
          gridMoreMenu.Visibility = Visibility.Visible;
          // A failed request shows the generic error text.
          SeldaTra.ConnectorHelper.ShowMessage(SeldaTra.Constants.UNEXPECTED_ERROR_MESSAGE, "FenroDor for Windows", "OK", "Error", this);
        }

        request.nullifySoldaFenDataObject(request);  // Set null to release memory.
      }), System.Windows.Threading.DispatcherPriority.Background);
    }

    public void SetUserState(bool pflag) {
      // Maps the flag to the state code sent: true sends A, the code GetData treats as active, and
      // false sends S.
      string lstrState = "S";

      if (pflag) {
        lstrState = "A";
      }

      // Called on a pool thread from the activate/deactivate handlers; the reply arrives in
      // OnSetUserStateResponse.
      FenroDorJsonConnector objConnector = new FenroDorJsonConnector(_mainFrameControl.CurrentSite.URL);
      objConnector.SetUserStateResponseEvent += new FenroDorJsonConnector.NotifySetUserStateResponseEvent(OnSetUserStateResponse);
      objConnector.SetUserState(_userid, lstrState, pflag);
    }

    public void Dispose() {
      // Stopping and nulling the timer means later handlers find no timer;
      // MessageGridHideTimer_Tick checks for null.
      if (MessageGridHideTimer != null) {
        MessageGridHideTimer.Stop();
        MessageGridHideTimer.IsEnabled = false;
        MessageGridHideTimer = null;
      }

      if (_uploadworker != null) {
        _uploadworker.Dispose();
        _uploadworker = null;
      }

      // Control references are cleared on the Dispatcher so this can be called from any thread;
      // clearing ItemsSource first detaches the badge table from the list.
      this.Dispatcher.BeginInvoke(new Action(() => {
        if (ContentsListView != null)
          ContentsListView.ItemsSource = null;
        ContentsListView = null;
        profileImage = null;
      }));

      // After this, handlers that reach the main frame through this field find null;
      // OnFollowUnFollowClicked checks for it.
      _mainFrameControl = null;
      _converter = null;
    }
    #endregion

    // Method to check if the response is a logout or deactivate notification
    private bool checkForDeactivateResponse(string lstrMessagesJson, FenroDorJsonConnector lobjConnector) {
      bool isDeactiveResponse = false;

      // Returns true only when the reply has an error table whose first row status is
      // USER_DEACTIVATED, compared ignoring case.
      DataSet dataSet = lobjConnector.GetDataSetFromJSON(lstrMessagesJson);

      if (dataSet.Tables.Contains("error")) {
        string strStatus = dataSet.Tables["error"].Rows[0]["status"].ToString();
        if (strStatus.ToUpper() == "USER_DEACTIVATED".ToUpper()) {
          isDeactiveResponse = true;
        }
      }

      return isDeactiveResponse;
    }

    /// <summary>
    /// Common numeric text box input check method
    /// </summary>
    private bool CheckIfNumericKey(Key k, bool isDecimalPoint) {
      // Decides whether a key may reach the phone box: true lets it through, false makes
      // txtboxnumber_KeyDown mark the key handled.
      bool blnCtrl = false;
      bool blnCheckData = false;
      bool blnCtrlv = false;

      /* Allow the users to use Ctrl or Alt or Shift. */
      if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
        Keyboard.IsKeyDown(Key.RightCtrl) ||
        Keyboard.IsKeyDown(Key.LeftAlt) ||
        Keyboard.IsKeyDown(Key.RightAlt) ||
        Keyboard.IsKeyDown(Key.LeftShift) ||
        Keyboard.IsKeyDown(Key.RightShift)) {
        // Any held Ctrl, Alt or Shift is recorded, which narrows the digit row and sign keys
        // below.
        blnCtrl = true;
      }

      // Ctrl with V is treated as a paste and handled by the clipboard branch instead of the key
      // rules.
      if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (k == Key.V)) {
        blnCtrlv = true;
      }

      if (blnCtrlv == false) {
        /* Allow Tab, Decimal and Backspace, Numbers and Numpad numbers. */
        if ((k == Key.Back)) {
          // Backspace always passes.
          blnCheckData = true;
        }
        else if (k == Key.OemPeriod || (k == Key.Decimal)) {
          // A period passes only when the text has none yet: with 12.5 in the box a second period
          // is refused.
          blnCheckData = (isDecimalPoint) ? false : true;
        }
        else if (k == Key.OemMinus || k == Key.Add || k == Key.OemPlus || k == Key.Subtract) {
          // Sign keys pass without modifiers; with a modifier held only OemPlus passes.
          if (!blnCtrl || k == Key.OemPlus)
            blnCheckData = true;
        }
        else if ((k >= Key.D0 && k <= Key.D9)) {
          // Top-row digits pass without modifiers; with one held only D0 and D9 pass. Numpad
          // digits always pass.
          if (!blnCtrl || k == Key.D0 || k == Key.D9)
            blnCheckData = true;
        }
        else if ((k >= Key.NumPad0 && k <= Key.NumPad9)) {
          blnCheckData = true;
        }
        else {
          // Every other key is refused.
          blnCheckData = false;
        }
      }
      else {
        // A paste keeps only the clipboard's digits.
        string strOldValue = Clipboard.GetText();
        //Accept only INT
        string strNewValue = "";
        for (int i = 0; i < strOldValue.Length; i++) {
          if (Char.IsDigit(strOldValue[i]))
            strNewValue = strNewValue + strOldValue[i];

        }

        // When that removed anything, the digits replace the selection by hand and the key is
        // refused so the raw text is not pasted too: with 9 in the box, the caret after it and
        // 12-34 on the clipboard, the text becomes 91234 and the caret moves to 5.
        if (strNewValue != strOldValue) {
          int textPointer = txtboxnumber.SelectionStart;
          string text = txtboxnumber.Text;
          text = text.Remove(txtboxnumber.SelectionStart, txtboxnumber.SelectionLength);
          text = text.Insert(txtboxnumber.SelectionStart, strNewValue);
          txtboxnumber.Text = text;
          //Move the point correctly.
          txtboxnumber.SelectionStart = textPointer + strNewValue.Length;
          blnCheckData = false;
        }
      }

      return blnCheckData;
    }

    #region Functions
    // Function to set up the edit form.
    private void Edit() {
      // The level and badge sections are hidden while editing and come back through the save or
      // discard handlers or GetData.
      grdProgressBar.Visibility = Visibility.Collapsed;
      BadgeHeader.Visibility = Visibility.Collapsed;
      BadgeContent.Visibility = Visibility.Collapsed;

      txtboxName.Text = txtblockName.Text;
      // In an AD domain the name is not editable: the read-only name stays and focus goes to the
      // custom status box instead.
      if (!_mainFrameControl.CurrentSite.isADDomain) {
        txtblockName.Visibility = Visibility.Collapsed;
        txtboxName.Visibility = Visibility.Visible;
      }

      txtboxnumber.Text = txtblockNumber.Text;
      txtblockNumber.Visibility = Visibility.Collapsed;
      txtboxnumber.Visibility = Visibility.Visible;

      txtboxAboutTxt.Text = txtblockAboutTxt.Text;
      txtblockAboutTxt.Visibility = Visibility.Collapsed;
      txtboxAboutTxt.Visibility = Visibility.Visible;

      // Gray foreground marks placeholder text; the focus handlers clear it and the save handler
      // ignores it.
      if (txtboxName.Text.Length == 0) {
        txtboxName.Text = "Enter Your Name.";
        txtboxName.Foreground = Brushes.Gray;
      }

      if (txtboxnumber.Text.Length == 0) {
        txtboxnumber.Text = "Enter your phone number.";
        txtboxnumber.Foreground = Brushes.Gray;
      }

      // The about hint set by GetData is matched ignoring case and turned into a gray placeholder.
      if (txtboxAboutTxt.Text.Length == 0 || txtboxAboutTxt.Text.ToUpper() == "Enter your profile details here...".ToUpper()) {
        txtboxAboutTxt.Text = "Enter your profile details here...";
        txtboxAboutTxt.Foreground = Brushes.Gray;
      }

      scrolltxtblock.Visibility = Visibility.Collapsed;
      scrolltxtbox.Visibility = Visibility.Visible;

      // The presence icon is hidden while editing; WithOutSave shows it again.
      imgStatus.Visibility = Visibility.Collapsed;

      if (!_mainFrameControl.CurrentSite.isADDomain) {
        txtboxName.Focus();
      }
      else {
        txtBxCustomStatus.Focus();
      }

      txtboxName.SelectionStart = (txtboxName.Text.Length + 1);
      txtCustomStatus.Visibility = Visibility.Collapsed;
      #region Custom Status
      // A status equal to a presence word means no custom status was set, since GetData shows the
      // presence there in that case, so the box gets the gray prompt instead.
      if (txtCustomStatus.Text == "Online" || txtCustomStatus.Text == "Online On Mobile" || txtCustomStatus.Text == "Offline" || txtCustomStatus.Text == "Idle") {
        txtBxCustomStatus.Text = "\"Click to set your custom status\"";
        txtBxCustomStatus.Foreground = Brushes.Gray;
      }
      else {
        txtBxCustomStatus.Text = txtCustomStatus.Text;
      }

      txtBxCustomStatus.Visibility = Visibility.Visible;
      #endregion
    }
    #endregion

    #region Event Handling
    // Event to show the edit icon on the top left corner. Called from the mouse_enter event of the main profile image.
    private void gridProfile_MouseEnter(object sender, MouseEventArgs e) {
      // The picture edit icon appears on hover only for an editable profile and not while an
      // upload is in progress.
      if (_editable && gridProfileEditImage.Visibility == Visibility.Collapsed && ProgressBarUpload.Visibility == Visibility.Collapsed) {
        gridProfileEditImage.Visibility = Visibility.Visible;
      }
    }

    // Event to hide the top left edit icon. Called from the mouse_leave event of the main profile image.
    private void gridProfile_MouseLeave(object sender, MouseEventArgs e) {
      // Leaving the picture keeps the icon while the pointer has entered the icon itself.
      if (_editable && gridProfileEditImage.Visibility == Visibility.Visible && !_isOnEditProfileGrid) {
        gridProfileEditImage.Visibility = Visibility.Collapsed;
      }
    }

    // Event to update flag stating that the mouse pointer is over the profile image.
    private void gridProfileEditImage_MouseEnter(object sender, MouseEventArgs e) {
      if (!_isOnEditProfileGrid) {
        _isOnEditProfileGrid = true;
      }
    }

    private void gridProfileEditImage_MouseLeave(object sender, MouseEventArgs e) {
    }

    // Event called on clicking the edit icon. Opens a file browser.
    private void gridProfileEditImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      // Hides the icon and opens the same file picker as the upload menu item.
      gridProfileEditImage.Visibility = Visibility.Collapsed;
      mnuUploadImage_Click(null, null);
    }

    // The edit icon next to the name. Called mouse_enter event of icon.
    private void imageEdit_MouseEnter(object sender, MouseEventArgs e) {
      // The name pencil and the picture icon are not shown together.
      if (gridProfileEditImage.Visibility == Visibility.Visible) {
        gridProfileEditImage.Visibility = Visibility.Collapsed;
      }
    }

    // Can disable edit or enter edit mode.
    private void imageEdit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      // Swaps the pencil for the save/discard panel before building the edit form; GetData calls
      // this with null arguments for direct edit mode.
      editYesNoPanel.Visibility = Visibility.Visible;
      imageEdit.Visibility = Visibility.Collapsed;
      Edit();
    }

    // Discard changes event.
    private void imageEditNo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      // Discarding ends status-only editing and returns all fields to read-only; typed values are
      // dropped because the read-only text was never changed.
      EditOnlyCustomStatus = false;
      WithOutSave();

      if (HasBadges) {
        grdProgressBar.Visibility = Visibility.Visible;
        BadgeHeader.Visibility = Visibility.Visible;
        BadgeContent.Visibility = Visibility.Visible;
      }
    }

    // Save changes and update the user profile UI.
    private void imageEditYes_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      // Set values for post to server:
      // Names.
      if (txtboxName.Foreground == Brushes.Gray || txtboxName.Text.Length == 0) {
        // A placeholder or empty name falls back to the text before @ in the shown email, so an
        // email of the form prefix@domain saves the name prefix.
        string[] emailPrefix = txtblockEmail.Text.Split(new char[] { '@' });
        _name = SeldaTra.Helper.SetSpecialCharactersFromString(emailPrefix[0]);
      }
      else {
        _name = SeldaTra.Helper.SetSpecialCharactersFromString(txtboxName.Text);
      }

      // Email.
      _email = txtblockEmail.Text;

      // Number.
      if (txtboxnumber.Foreground == Brushes.Gray || txtboxnumber.Text.Length == 0) {
        // A gray placeholder or empty box posts an empty number.
        _number = "";
      }
      else {
        _number = SeldaTra.Helper.SetSpecialCharactersFromString(txtboxnumber.Text);
      }

      // About me.
      if (txtboxAboutTxt.Foreground == Brushes.Gray || txtboxAboutTxt.Text.Length == 0) {
        // A gray placeholder or empty box posts empty about text and also empties the box.
        _about = txtboxAboutTxt.Text = "";
      }
      else {
        // Quotes become "&#34;" and both CRLF and LF become a literal backslash-n, in that order,
        // so a CRLF is not turned into two breaks.
        _about = txtboxAboutTxt.Text.Replace("\"", "&#34;");
        _about = _about.Replace("\r\n", "\\n");
        _about = _about.Replace("\n", "\\n");
      }

      // Custom status update.
      string lstrCustomStatus = txtBxCustomStatus.Text.Trim();

      // Presence words cannot be used as a custom status; the warning leaves the form in edit mode
      // and nothing is posted.
      if (lstrCustomStatus == "Offline" || lstrCustomStatus == "Idle" || lstrCustomStatus == "Online" || lstrCustomStatus == "Online On Mobile") {
        string strBoxMessage = string.Format("{0} is a reserved word. Please enter a different custom status.",
          lstrCustomStatus);
        SeldaTra.ConnectorHelper.ShowMessage(strBoxMessage, "Warning", "OK", "Exclamation", this);
      }
      else {
        // The custom status is sent only if it differs from the shown one ignoring case and is not
        // the gray prompt; it goes through the main frame, separate from the profile post.
        if (txtCustomStatus.Text.Trim().ToUpper() != lstrCustomStatus.ToUpper() && txtBxCustomStatus.Text.Trim() != "\"Click to set your custom status\"") {
          _mainFrameControl.SetCustomStatus(lstrCustomStatus);
          txtCustomStatus.Text = lstrCustomStatus;
          txtCustomStatus.ToolTip = lstrCustomStatus;
        }

        // The content stays hidden until OnSetProfileResponse redraws it through GetData or shows
        // the error box.
        MainGrid.Visibility = Visibility.Collapsed;
        ProgressBar.Visibility = Visibility.Visible;

        DoWorkOneArgDelegate saveDelegate = new DoWorkOneArgDelegate(SetData);
        // SetData runs on a pool thread so the window stays responsive during the post.
        saveDelegate.BeginInvoke(null, null);

        EditOnlyCustomStatus = false;
        editYesNoPanel.Visibility = Visibility.Collapsed;
        imageEdit.Visibility = Visibility.Visible;
        txtCustomStatus.Visibility = Visibility.Visible;
        txtBxCustomStatus.Visibility = Visibility.Collapsed;
      }

      // The sections hidden by Edit come back whether or not the post was started.
      if (HasBadges) {
        grdProgressBar.Visibility = Visibility.Visible;
        BadgeHeader.Visibility = Visibility.Visible;
        BadgeContent.Visibility = Visibility.Visible;
      }
    }

    private void MessageGridHideTimer_Tick(object sender, EventArgs e) {
      // One-shot: hides the message strip and stops the timer, so each Start shows the message for
      // one interval.
      SeldaTra.Helper.WriteToLogFile("Inside profile Window MessageGridHideTimer_Tick ProfileWindoe ----", LoggingLevel.Info, null, false);
      gridMessage.Visibility = Visibility.Collapsed;
      if (MessageGridHideTimer != null)
        MessageGridHideTimer.Stop();
    }

    public void OnFollowUnFollowClicked(object sender) {
      // All handling runs on the UI thread; any exception inside is swallowed, so the request is
      // still cleared at the end.
      this.Dispatcher.BeginInvoke(new Action(() => {
        SoldaFen request = (SoldaFen)sender;
        request.mobjConnector.FollowProfileScreenResponseEvent -= OnFollowUnFollowClicked;
        string strResult = request.requestData.strResponse;
        try {
          // An error table leads only to the suspended-domain check; the menu header is not
          // changed in that branch.
          if ((strResult != string.Empty) && (request.mobjConnector.GetDataSetFromJSON(strResult).Tables["error"] != null)) {
            var tempDataSet = request.mobjConnector.GetDataSetFromJSON(strResult);
            if (_mainFrameControl != null) {
              bool isDomainSuspended = _mainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
              if (isDomainSuspended) {
                this.Dispatcher.BeginInvoke(new Action(() => {
                  ProfileWindow.UpdateNotificationUIDelegate logoutDelegate = _mainFrameControl.footerUserControl.doLogout;
                  logoutDelegate.BeginInvoke(null, null);

                  string strMessage = _mainFrameControl.getErrorMessageString(tempDataSet);
                  SeldaTra.ConnectorHelper.ShowMessage(strMessage, "FenroDor for Windows", "OK", "Error", _mainFrameControl.mainApplicationWindowObject);
                }));
              }
            }
          }
          else {

            if (_mainFrameControl != null) {
              string follow_singular = string.Empty;
              if (_mainFrameControl.CurrentSite != null && !string.IsNullOrEmpty(_mainFrameControl.CurrentSite.profile_label_singular))
                follow_singular = _mainFrameControl.CurrentSite.profile_label_singular;
              // Success is recognized by the exact server text, compared ignoring case; Followed
              // switches the header to Unfollow, refreshes the colleague list, shows the text for
              // 5000 ms and tells chat windows the user is followed, and Unfollowed does the
              // reverse.
              if (strResult.ToUpper() == "Successfully Followed!".ToUpper()) {
                mnuFollow.Header = "Unfollow";

                /* Update Colleague List */
                SeldaTra.Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---19", LoggingLevel.Error, null, false);
                _mainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);

                gridMessage.Visibility = Visibility.Visible;
                txtMessage.Text = strResult;
                MessageGridHideTimer.Start();

                _mainFrameControl.updateChatWindowMenu(_userid, true);
              }

              if (strResult.ToUpper() == "Successfully Unfollowed!".ToUpper()) {
                mnuFollow.Header = "Follow";

                /* Update Colleague List */
                SeldaTra.Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---20", LoggingLevel.Error, null, false);
                _mainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);

                gridMessage.Visibility = Visibility.Visible;
                txtMessage.Text = strResult;
                MessageGridHideTimer.Start();

                _mainFrameControl.updateChatWindowMenu(_userid, false);
              }

            }
          }
        }
        catch (Exception) {
        }

        request.nullifySoldaFenDataObject(request);  // Set null to release memory.
      }));
    }

    private void mnuFollow_Click(object sender, RoutedEventArgs e) {
      string follow_singular = string.Empty;
      if (_mainFrameControl.CurrentSite != null && !string.IsNullOrEmpty(_mainFrameControl.CurrentSite.profile_label_singular))
        follow_singular = _mainFrameControl.CurrentSite.profile_label_singular;
      // The current header is the state: Follow sends a follow request and any other header an
      // unfollow; Loading. stays until OnFollowUnFollowClicked sets the new header.
      if (mnuFollow.Header.ToString().ToUpper() == "Follow".ToUpper()) {
        mnuFollow.Header = "Loading.";

        // Each request runs on its own STA thread; the handler is attached before the request so
        // the reply reaches OnFollowUnFollowClicked, which detaches it.
        var thread = new Thread(() => {
          FenroDorJsonConnector objConnector = new FenroDorJsonConnector(_mainFrameControl.CurrentSite.URL);
          objConnector.FollowProfileScreenResponseEvent += new FenroDorJsonConnector.NotifyFollowProfileScreenResponseEvent(OnFollowUnFollowClicked);
          objConnector.setFollowUnFollowFlag(_userid, true, string.Empty, "ProfileScreen");
        });

        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
      }
      else {
        mnuFollow.Header = "Loading.";
        var thread = new Thread(() => {
          FenroDorJsonConnector objConnector = new FenroDorJsonConnector(_mainFrameControl.CurrentSite.URL);
          objConnector.FollowProfileScreenResponseEvent += new FenroDorJsonConnector.NotifyFollowProfileScreenResponseEvent(OnFollowUnFollowClicked);
          objConnector.setFollowUnFollowFlag(_userid, false, string.Empty, "ProfileScreen");
        });

        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
      }
    }

    private void mnuActivate_Click(object sender, RoutedEventArgs e) {
      // The action needs a domain plan that supports ActivateUser or a premium account; otherwise
      // the upgrade message is shown.
      if (SeldaTra.Helper.CheckFeatureIsSupportedByDomainPlan(_mainFrameControl.CurrentSite.domain_plan, "ActivateUser") || _mainFrameControl.ISPremiumAccount) {
        bool confirmed = false;
        string lstrMessage = string.Format("Upon activation, the user will be able to get access to {0}. Are you sure you want to activate the user?", "FenroDor");
        // The Yes/No answer is read from ConnectorHelper.mstrResult after ShowMessage returns;
        // anything but YES, in any case, cancels.
        SeldaTra.ConnectorHelper.ShowMessage(lstrMessage, "FenroDor for Windows", "YesNo", "Question", this);
        if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES") {
          confirmed = true;
        }

        if (confirmed) {
          // The spinner replaces the more menu until OnSetUserStateResponse restores it;
          // SetUserState(true) runs on a pool thread.
          this.ProgressBarUpload1.Visibility = Visibility.Visible;
          this.gridMoreMenu.Visibility = Visibility.Collapsed;

          DoWorkUserActionDelegate stateDelegate = new DoWorkUserActionDelegate(SetUserState);
          stateDelegate.BeginInvoke(true, null, null);
        }
      }
      else {

        _mainFrameControl.showUpgradeToEnterpriserVersionMessage(this);
      }
    }

    private void mnuDeactivate_Click(object sender, RoutedEventArgs e) {
      // Same plan gate and confirmation as activation, but SetUserState(false) is sent.
      if (SeldaTra.Helper.CheckFeatureIsSupportedByDomainPlan(_mainFrameControl.CurrentSite.domain_plan, "ActivateUser") || _mainFrameControl.ISPremiumAccount) {
        bool confirmed = false;
        string lstrMessage = string.Format("De-activating the user will stop the user from getting access to {0}. Are you sure you want to de-activate the user?", "FenroDor");
        SeldaTra.ConnectorHelper.ShowMessage(lstrMessage, "FenroDor for Windows", "YesNo", "Question", this);
        if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES") {
          confirmed = true;
        }
        if (confirmed) {
          this.ProgressBarUpload1.Visibility = Visibility.Visible;
          this.gridMoreMenu.Visibility = Visibility.Collapsed;
          DoWorkUserActionDelegate stateDelegate = new DoWorkUserActionDelegate(SetUserState);
          stateDelegate.BeginInvoke(false, null, null);
        }
      }
      else {
        _mainFrameControl.showUpgradeToEnterpriserVersionMessage(this);
      }
    }

    // Show the file upload dialog and start the upload.
    private void mnuUploadImage_Click(object sender, RoutedEventArgs e) {
      // If the account's storage_location and user_logged_into_box fields show the file store is
      // not logged in, the user is told to log in and no picker opens.
      SeldaTra.AccountConfiguration lobjAccConfig = new SeldaTra.AccountConfiguration(false);
      if ((lobjAccConfig != null)) {
        var doc = lobjAccConfig.GetDocumentDetails();
        if (doc != null) {
          if (doc.storage_location.ToUpper() == "BOX") {
            if (doc.user_logged_into_box.ToUpper() == "FALSE") {
              SeldaTra.ConnectorHelper.ShowMessage(SeldaTra.Constants.LOGINBOX, "FenroDor for Windows", "OK", "Question", this);
              return;
            }
          }
        }
      }

      // Network state is read before the dialog opens, so it reflects the moment of the click.
      bool isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();

      // Create OpenFileDialog to select the file to be uploaded.
      OpenFileDialog file = new OpenFileDialog();
      file.Multiselect = false;
      file.Filter = "JPeg Image(*.JPG)|*.jpg|Bitmap Image(*.BMP)|*.bmp|Png Image(*.PNG)|*.png|Gif Image(*.GIF)|*.gif";
      // Cancelling the dialog does nothing.
      if (file.ShowDialog().Value) {
        string filepath = file.FileName;
        // The upload carries an empty conversation id with the _id and _name that GetData set.
        SeldaTra.FileUploadInfo lobjFileInfo = new SeldaTra.FileUploadInfo(filepath, "", _id, _name);
        this.ProgressBarUpload.Visibility = Visibility.Visible;
        if (isNetworkAvailable) {
          DoWorkDownLoadImage uploadDelegate = new DoWorkDownLoadImage(UploadFile);
          // UploadFile runs on a pool thread and hides the upload spinner on each of its outcomes.
          uploadDelegate.BeginInvoke(lobjFileInfo, null, null);
        }
        else {
          SeldaTra.ConnectorHelper.ShowMessage("No network available!!! Try again.", "FenroDor for Windows", "OK", "Error", this);
        }
      }
    }

    // Stores the user name in the account configuration.
    private void SaveDataToAccount(string userName) {
      // The in-memory site name is updated first; then the stored account entry is rewritten with
      // every field copied from the current document except the user name, with the cookie and
      // session id taken from Constants.
      if ((_mainFrameControl != null) && (_mainFrameControl.CurrentSite != null)) {
        _mainFrameControl.CurrentSite.UserName = userName;
      }

      SeldaTra.AccountConfiguration objAccount = new SeldaTra.AccountConfiguration(false);
      SeldaTra.AccountDocument objAccDoc = objAccount.GetDocumentDetails();
      if (objAccount != null) {
        objAccount.Add(
          objAccDoc.pstrName,
          objAccDoc.pstrURL,
          objAccDoc.pstrUserID,
          objAccDoc.pstrPassword,
          objAccDoc.pstrDomain,
          objAccDoc.pstrAuthenticationKey,
          objAccDoc.pintRank,
          objAccDoc.pblnStatus,
          objAccDoc.pblnisAD,
          objAccDoc.pblnIsInviteSetting,
          objAccDoc.pblnemployeeInvitFlag,
          objAccDoc.pblnemployeeModeratorFlag,
          SeldaTra.Constants.COOKIE,
          objAccDoc.pblnisFenroDorite,
          objAccDoc.puserPhoto,
          userName,
          objAccDoc.pUserPrimaryID,
          SeldaTra.Constants.SESSION_ID,
          objAccDoc.ppushURL,
          objAccDoc.EmailID,
          objAccDoc.userType,
          objAccDoc.domain_email_name,
          objAccDoc.domain_plan,
          objAccDoc.domainenable_sync,
          objAccDoc.has_default_photo,
          objAccDoc.userenable_sync,
          objAccDoc.psecondaryPushUrl,
          objAccDoc.lastSuccessPushURL,
          objAccDoc.ISPremiumAccount,
          objAccDoc.pstrUsersDomainURLS,
          objAccDoc.domain_setting_delete_chat,
          objAccDoc.domain_setting_delete_team,
          objAccDoc.domain_enable_messages,
          objAccDoc.domain_enable_poll,
          objAccDoc.domain_enable_question,
          objAccDoc.enable_status_update,
          objAccDoc.profile_label_singular,
          objAccDoc.profile_label_plural,
          objAccDoc.msg_settings,
          objAccDoc.huddle_enabled,
          objAccDoc.storage_location,
          objAccDoc.user_logged_into_box
          );
      }
    }

    public void OnGetProfileDateResponse(object sender) {
      SoldaFen request = (SoldaFen)sender;

      // Remove the registered handler.
      request.mobjConnector.GetProfileDatePSResponseEvent -= OnGetProfileDateResponse;

      // Replies are handled in order: suspended domain, deactivated user, then profile data.
      string strResult = request.requestData.strResponse;
      if (strResult != string.Empty) {
        // A suspended domain or deactivated user closes the window, logs out in the background and
        // shows the server's message over the main window.
        if ((request.mobjConnector.GetDataSetFromJSON(strResult).Tables["error"] != null)) {
          var tempDataSet = request.mobjConnector.GetDataSetFromJSON(strResult);
          bool isDomainSuspended = _mainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
          if (isDomainSuspended) {
            this.Dispatcher.BeginInvoke(new Action(() => {
              // Closing the window disposes it, so keep the main frame reference.
              MainFrame mainFrame = _mainFrameControl;
              this.Close();
              ProfileWindow.UpdateNotificationUIDelegate logoutDelegate = mainFrame.footerUserControl.doLogout;
              logoutDelegate.BeginInvoke(null, null);

              string strMessage = mainFrame.getErrorMessageString(tempDataSet);
              SeldaTra.ConnectorHelper.ShowMessage(strMessage, "FenroDor for Windows", "OK", "Error", mainFrame.mainApplicationWindowObject);
            }));
            return;
          }
        }
      }

      // A deactivated user gets a message naming _name, which at this point is the name passed to
      // ShowProfile, and the error grid instead of profile data.
      bool isDeactivatedResponse = checkForDeactivateResponse(strResult, request.mobjConnector);
      if (isDeactivatedResponse) {
        this.Dispatcher.BeginInvoke(new Action(() => {
          string message = string.Format("{0} has been de-activated.", _name);
          SeldaTra.ConnectorHelper.ShowMessage(message, "FenroDor for Windows", "OK", "Exclamation", this);

          this.MainGrid.Visibility = Visibility.Visible;
          this.ProgressBar.Visibility = Visibility.Collapsed;
          this.ErrorMsgGrid.Visibility = Visibility.Visible;
        }));
        return;
      }
      else {
        DataSet dataSet = request.mobjConnector.GetDataSetFromJSON(strResult);
        // Only a reply with a user table goes to GetData; any other reply shows the error grid.
        if (dataSet.Tables.Contains("user")) {
          GetData(dataSet);
        }
        else {
          this.Dispatcher.BeginInvoke(new Action(() => {
            this.MainGrid.Visibility = Visibility.Visible;
            this.ProgressBar.Visibility = Visibility.Collapsed;
            this.ErrorMsgGrid.Visibility = Visibility.Visible;
          }));
        }
      }

      request.nullifySoldaFenDataObject(request);  // Set null to release memory.
    }

    private void SendRequest() {
      // Runs on a pool thread from ShowProfile; the handler is attached before GetProfileDate so
      // the reply reaches OnGetProfileDateResponse, which detaches it.
      FenroDorJsonConnector objConnector = new FenroDorJsonConnector(_mainFrameControl.CurrentSite.URL);
      objConnector.GetProfileDatePSResponseEvent += new FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent(OnGetProfileDateResponse);
      objConnector.GetProfileDate(_userid, _group, "ProfileWindow");
    }

    // Opens the mail client for the shown email address.
    private void txtblockEmail_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      try {
        // Only another user's email opens a mailto link; on one's own profile a click does
        // nothing, and a failure to start the mail client is logged.
        if (!_editable) {
          string strUrl = "mailto:" + (sender as System.Windows.Controls.TextBlock).Text;
          SeldaTra.Helper.StartProcess(strUrl);
        }
      }
      catch (Exception ex) {
        SeldaTra.Helper.WriteToLogFile("txtblockEmail_MouseLeftButtonUp::" + ex, SeldaTra.LoggingLevel.Error);
      }
    }

    #region Edit Box Clear Contents
    private void txtboxAboutTxt_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
      // Gray marks the placeholder; focus clears it and switches to black typing color.
      if (txtboxAboutTxt.Foreground == System.Windows.Media.Brushes.Gray) {
        txtboxAboutTxt.Text = ""; txtboxAboutTxt.Foreground = System.Windows.Media.Brushes.Black;
      }
    }

    private void txtboxAboutTxt_LostFocus(object sender, RoutedEventArgs e) {
      // Leaving an empty box restores the gray hint, which the save handler posts as an empty
      // string.
      if (txtboxAboutTxt.Text.Length == 0) {
        txtboxAboutTxt.Text = "Enter your profile details here...";
        txtboxAboutTxt.Foreground = System.Windows.Media.Brushes.Gray;
      }
    }

    private void txtboxName_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
      // Focus clears the gray placeholder and switches to the ARGB typing color through the brush
      // converter.
      if (txtboxName.Foreground == System.Windows.Media.Brushes.Gray) {
        txtboxName.Text = ""; txtboxName.Foreground = _converter.ConvertFromString("#FF420584") as Brush;
      }
    }

    private void txtboxName_LostFocus(object sender, RoutedEventArgs e) {
      // Leaving an empty box restores the gray hint, so a save falls back to the email prefix.
      if (txtboxName.Text.Length == 0) {
        txtboxName.Text = "Enter Your Name.";
        txtboxName.Foreground = System.Windows.Media.Brushes.Gray;
      }
    }

    private void txtboxnumber_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
      // Same placeholder clearing as the name box.
      if (txtboxnumber.Foreground == System.Windows.Media.Brushes.Gray) {
        txtboxnumber.Text = ""; txtboxnumber.Foreground = _converter.ConvertFromString("#FF420584") as Brush;
      }
    }

    /* Key event to handle typing numbers */
    private void txtboxnumber_KeyDown(object sender, KeyEventArgs e) {
      // Whether the box already holds a period decides if another is accepted; a refused key is
      // marked handled so it never reaches the box.
      TextBox senderTextBox = (TextBox)sender;
      _numberEntered = CheckIfNumericKey(e.Key, senderTextBox.Text.Contains(@"."));
      if (!_numberEntered) {
        e.Handled = true;
      }
    }

    private void txtboxnumber_LostFocus(object sender, RoutedEventArgs e) {
      // Leaving an empty box restores the gray hint, so a save posts an empty number.
      if (txtboxnumber.Text.Length == 0) {
        txtboxnumber.Text = "Enter your phone number.";
        txtboxnumber.Foreground = System.Windows.Media.Brushes.Gray;
      }
    }
    #endregion

    /// <summary>
    /// Lets the activate/deactivate handlers run SetUserState on a pool thread through BeginInvoke.
    /// </summary>
    delegate void DoWorkUserActionDelegate(bool pflag);

    // File upload function. Uploaded in another thread.
    private void UploadFile(SeldaTra.FileUploadInfo info) {
      try {
        FenroDorJsonConnector objFileConnector = new FenroDorJsonConnector(_mainFrameControl.CurrentSite.URL);
        // A new worker per upload, passed by ref to UploadImage; Dispose disposes whichever worker
        // is current.
        _uploadworker = new System.ComponentModel.BackgroundWorker();
        _uploadworker.WorkerReportsProgress = true;
        _uploadworker.WorkerSupportsCancellation = true;
        string strUsername = info.UserName;
        string lstrResult = objFileConnector.UploadImage(info.FilePath, info.ConversationID, info.UserID, strUsername, false, ref _uploadworker);
        // A reply of ERROR, in any case, or an empty reply means the upload failed.
        if (lstrResult.ToUpper() != "ERROR" && lstrResult != string.Empty) {
          // The JSON reply is turned into XML under a root element so its SUCCESS value can be
          // read; success needs the exact text true.
          XmlDocument localXmlDoc = JsonConvert.DeserializeXmlNode(lstrResult, "root");
          XmlElement localRootElement = localXmlDoc.DocumentElement;
          string strsuccess = localRootElement["SUCCESS"].InnerText;
          if (strsuccess == "true") {
            this.Dispatcher.BeginInvoke(new Action(() => {
              ProgressBarUpload.Visibility = Visibility.Collapsed;

              // A placeholder picture is swapped for the picture grid, and if the header also
              // shows a placeholder the main frame clears its default-photo flag.
              if (gridProfilePlaceHolder.Visibility == Visibility.Visible) {
                gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                gridProfile.Visibility = Visibility.Visible;
              }

              if (_mainFrameControl != null) {
                if (_mainFrameControl.headertabUserControl.gridProfilePlaceHolder.Visibility == Visibility.Visible) {
                  _mainFrameControl.setHasDefaultPhotoFlagToFalse();
                }
              }
            }));
            SeldaTra.GoogleAnalyticsLogger.LogEvent("Profile Updated", "Details changed");
          }
          else {
            // A non-empty errorMsg from the server is shown; otherwise the generic upload message.
            XmlNode nodeError = localRootElement["errorMsg"];
            if ((nodeError != null && nodeError.InnerText.Length > 0)) {
              this.Dispatcher.BeginInvoke(new Action(() => {
                ProgressBarUpload.Visibility = Visibility.Collapsed;
                SeldaTra.ConnectorHelper.ShowMessage(nodeError.InnerText, "FenroDor for Windows", "OK", "Error", this);
              }));
            }
            else {
              this.Dispatcher.BeginInvoke(new Action(() => {
                ProgressBarUpload.Visibility = Visibility.Collapsed;
                SeldaTra.ConnectorHelper.ShowMessage("Unable to upload image. Please try again.", "FenroDor for Windows", "OK", "Error", this);
              }));
            }
          }
        }
        else {
          this.Dispatcher.BeginInvoke(new Action(() => {
            ProgressBarUpload.Visibility = Visibility.Collapsed;
            SeldaTra.ConnectorHelper.ShowMessage("Unable to upload image. Please try again.", "FenroDor for Windows", "OK", "Error", this);
          }));
        }
      }
      catch (Exception ex) {
        // Any exception, including a missing SUCCESS element, is logged and ends with the spinner
        // hidden and the generic message.
        SeldaTra.Helper.WriteToLogFile("Profile Window - UploadFile Ex::" + ex.Message, LoggingLevel.Error);
        this.Dispatcher.BeginInvoke(new Action(() => {
          ProgressBarUpload.Visibility = Visibility.Collapsed;
          SeldaTra.ConnectorHelper.ShowMessage("Unable to upload image. Please try again.", "FenroDor for Windows", "OK", "Error", this);
        }));
      }
    }

    #region Dispatcher Delegates
    /// <summary>
    /// Signatures used with BeginInvoke to run work on pool threads: upload, request, save and
    /// logout.
    /// </summary>
    private delegate void DoWorkDownLoadImage(SeldaTra.FileUploadInfo info);
    private delegate void DoWorkOneArgDelegate();
    private delegate void UpdateNotificationUIDelegate();
    private delegate void UpdateUiDelegate();
    #endregion

    #endregion

    private void Window_KeyDown(object sender, KeyEventArgs e) {
    }

    #region MyRegion
    // Variables that will be sent over during an update.
    private bool _numberEntered = false;
    /// <summary>
    /// Set when the pointer enters the picture edit icon; gridProfile_MouseLeave keeps the icon
    /// visible while it is true.
    /// </summary>
    private bool _isOnEditProfileGrid = false;
    private string _email;
    /// <summary>
    /// _email, _name and _number hold the values SetData posts; _name also names the user in
    /// messages and uploads.
    /// </summary>
    private string _name;
    private string _number;
    /// <summary>
    /// Server id of the shown user from GetData, sent with uploads.
    /// </summary>
    private string _id;
    /// <summary>
    /// Set by ShowProfile and cleared by GetData after it opens the edit form once.
    /// </summary>
    private bool _directEditMode = false;

    private void WithOutSave() {
      // Name.
      txtblockName.Visibility = Visibility.Visible;
      // Puts every field back in read-only mode without touching the read-only text, so unsaved
      // edits vanish.
      txtboxName.Visibility = Visibility.Collapsed;

      // Number.
      if (txtblockNumber.Text.Length == 0) {
        // The number line stays hidden while it is empty.
        txtblockNumber.Visibility = Visibility.Collapsed;
      }
      else {
        txtblockNumber.Visibility = Visibility.Visible;
      }
      txtboxnumber.Visibility = Visibility.Collapsed;

      // About me.
      txtblockAboutTxt.Visibility = Visibility.Visible;
      txtboxAboutTxt.Visibility = Visibility.Collapsed;
      scrolltxtblock.Visibility = Visibility.Visible;
      scrolltxtbox.Visibility = Visibility.Collapsed;

      editYesNoPanel.Visibility = Visibility.Collapsed;
      imageEdit.Visibility = Visibility.Visible;

      // Status-only editing keeps the status box and save/discard panel open with the grayed
      // custom status text.
      if (!EditOnlyCustomStatus) {
        txtCustomStatus.Visibility = Visibility.Visible;
        txtBxCustomStatus.Visibility = Visibility.Collapsed;
      }
      else {
        editYesNoPanel.Visibility = Visibility.Visible;
        imageEdit.Visibility = Visibility.Collapsed;
        txtCustomStatus.Visibility = Visibility.Collapsed;
        txtBxCustomStatus.Visibility = Visibility.Visible;
        /* The Grayed out text - CUSTOM STATUS */
        txtBxCustomStatus.Text = SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT;
      }
      // The presence icon hidden by Edit is shown again in both cases.
      imgStatus.Visibility = Visibility.Visible;
    }

    #endregion

    private void ProfileWindow_OnClosed(object sender, EventArgs e) {
      // Closing releases the timer, upload worker and held references through Dispose.
      Dispose();
    }



    private void txtBxCustomStatus_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
      // Focus clears the gray prompt and switches to the ARGB typing color.
      if (txtBxCustomStatus.Foreground == System.Windows.Media.Brushes.Gray) {
        txtBxCustomStatus.Text = ""; txtBxCustomStatus.Foreground = _converter.ConvertFromString("#FF420584") as Brush;
      }
    }

    private void txtBxCustomStatus_LostFocus(object sender, RoutedEventArgs e) {
      // An empty status box gets the gray prompt back, which the save handler does not send.
      if (txtBxCustomStatus.Text.Length == 0) {
        txtBxCustomStatus.Text = "\"Click to set your custom status\"";
        txtBxCustomStatus.Foreground = System.Windows.Media.Brushes.Gray;
      }
    }

    private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
      try {
        // Leaves 120 units beside the custom status: a window 400 wide caps it at 280.
        txtCustomStatus.MaxWidth = this.ActualWidth - 120;
      }
      catch (Exception ex) {
        SeldaTra.Helper.WriteToLogFile("Profile Window - Window_SizeChanged Ex::" + ex.Message, LoggingLevel.Error);
      }
    }
  }
}

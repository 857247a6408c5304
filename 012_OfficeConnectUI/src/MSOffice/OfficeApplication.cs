/*
 * Supplies the shared base for the Office host wrappers, tracking network and online state,
 * refreshing the ribbon and offering helpers for progress text, ribbon tab access, temp cleanup,
 * recent-file lists and link parsing. The constructor subscribes to NetworkChange and seeds static
 * connectivity flags here and on Connector and SoldaFenWrapper. Each availability change updates
 * those flags, resets this application's stored no-network state in the settings file, invalidates
 * ribbon controls and then calls the subclass's UpdateTimerStatus. Ribbon tabs are found by
 * walking the MSAA accessibility tree of the process main window. GetRepositoryDetails also issues
 * a GET request for reference metadata.
 */
using SeldaTra;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;

namespace OfficeConnectUI.MSOffice
{
	public abstract class OfficeApplication
	{
		/// <summary>
		/// Selects which per-application no-network setting the network handler reads and clears:
		/// Excel, Word, and any other value falls through to the PowerPoint setting.
		/// </summary>
		public ApplicationType mobjApplicationType;
		protected bool mblnIsServerDocument;
		public IRibbonUI CurrentRibbon;
		public bool mblnISAlldocClose;
		public bool mblnIsOpenCalled;
		public bool mblnIsSaveClick;
		public bool mblnIsSaveLocalClicked;
		public bool mblnIsFileFromRecentList;
		/// <summary>
		/// Static, so one value is shared by every instance in the process and is overwritten by
		/// whichever instance handles a network event.
		/// </summary>
		public static bool mblnIsNetworkAvailable;
		/// <summary>
		/// Only set to true by the network handler and to false by InitializeRibbonTab when the
		/// user is logged out; nothing in this class reads it.
		/// </summary>
		public static bool mblnIsOnlineMode;
		/// <summary>
		/// Recreated on every network change rather than kept from construction.
		/// </summary>
		private Serializer lobjSerializer;
		private SettingsConfig lobjSettingsConfig;
		public IAccessible mobjDocumentTab;
		/// <summary>
		/// When true, InitializeRibbonTab skips auto-locking even if every other lock condition
		/// holds.
		/// </summary>
		public bool doNotLockDocument;
		private delegate void FillTaskPaneDataDelegate();
		private delegate void GetNewCookiesDelegate();
		protected delegate void UpdaterDelegate();
		public abstract OfficeApplication Application
		{
			get;
		}
		public abstract OfficeDocument CurrentDocument
		{
			get;
		}
		public abstract void Open(string pstrFileURL, DocumentProperties pobjProperties, bool IsExcelReview = false);
		public abstract void AddFirstDocument();
		public abstract void UpdateTimerStatus();
		/// <summary>
		/// Path of a file that DeleteFolder removes together with its parent directory; empty means
		/// nothing is pending.
		/// </summary>
		public string deleteFilePath = string.Empty;
		/// <summary>
		/// The three availability flags are each read from a separate GetIsNetworkAvailable call;
		/// SoldaFenWrapper starts in online mode regardless of connectivity.
		/// </summary>
		public OfficeApplication()
		{
			NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(this.NetworkChange_NetworkAvailabilityChanged);
			Connector.mblnIsNetWorkConnected = NetworkInterface.GetIsNetworkAvailable();
			SoldaFenWrapper.mblnIsNetWorkConnected = NetworkInterface.GetIsNetworkAvailable();
			SoldaFenWrapper.mblnIsOnlineMode = true;
			OfficeApplication.mblnIsNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
		}
		/// <summary>
		/// Runs on every availability change; any failure, including a missing or unreadable
		/// settings file, is logged and leaves the flags already assigned above in place.
		/// </summary>
		private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
		{
			try
			{
				OfficeApplication.mblnIsNetworkAvailable = e.IsAvailable;
				Connector.mblnIsNetWorkConnected = e.IsAvailable;
				SoldaFenWrapper.mblnIsNetWorkConnected = e.IsAvailable;
				this.lobjSerializer = new Serializer();
				this.lobjSettingsConfig = this.lobjSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());
				// A stored state of "OnLine" forces online mode back on; any other stored value
				// leaves the online flags as they were.
				if (this.mobjApplicationType == ApplicationType.Excel)
				{
					if (this.lobjSettingsConfig.MOCSettings.ExcelNoNetWorkState == "OnLine")
					{
						OfficeApplication.mblnIsOnlineMode = true;
						SoldaFenWrapper.mblnIsOnlineMode = true;
					}
					// The stored state is cleared after one use, so only the first network change
					// after it was written can act on it.
					this.lobjSettingsConfig.MOCSettings.ExcelNoNetWorkState = string.Empty;
				}
				else if (this.mobjApplicationType == ApplicationType.Word)
				{
					if (this.lobjSettingsConfig.MOCSettings.WordNoNetWorkState == "OnLine")
					{
						OfficeApplication.mblnIsOnlineMode = true;
						SoldaFenWrapper.mblnIsOnlineMode = true;
					}
					this.lobjSettingsConfig.MOCSettings.WordNoNetWorkState = string.Empty;
				}
				else
				{
					if (this.lobjSettingsConfig.MOCSettings.PowerPointNoNetWorkState == "OnLine")
					{
						OfficeApplication.mblnIsOnlineMode = true;
						SoldaFenWrapper.mblnIsOnlineMode = true;
					}
					this.lobjSettingsConfig.MOCSettings.PowerPointNoNetWorkState = string.Empty;
				}
				// The cleared state must be written back before the ribbon refresh so the file
				// matches the flags the ribbon callbacks see.
				this.lobjSerializer.SaveSettingsConfig(this.lobjSettingsConfig, Helper.GetSettingsConfigFile());
				this.UpdateOnNetworkAvailability(e.IsAvailable);
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("OfficeApplication.cs -  NetworkChange_NetworkAvailabilityChanged " + ex.Message + " " + ex.StackTrace, LoggingLevel.Error, null, true);
			}
		}
		/// <summary>
		/// Ribbon refresh and timer update both run inside one try block, so an exception from the
		/// ribbon skips UpdateTimerStatus.
		/// </summary>
		public void UpdateOnNetworkAvailability(bool pblnNetWorkAvailable)
		{
			try
			{
				// With no ribbon loaded yet, only the timer status is updated.
				if (this.CurrentRibbon != null)
				{
					this.CurrentRibbon.InvalidateControl("tglbtnSocial");
					this.CurrentRibbon.InvalidateControl("menuDashboard");
					this.CurrentRibbon.InvalidateControl("menuUpdate");
					this.CurrentRibbon.InvalidateControl("btnSaveandPublish");
					this.CurrentRibbon.InvalidateControl("btnSaveandPublish1");
					this.CurrentRibbon.InvalidateControl("btnSaveAs");
					this.CurrentRibbon.InvalidateControl("btnOpen");
					this.CurrentRibbon.InvalidateControl("menuOnLineOffLine");
					this.CurrentRibbon.InvalidateControl("btnOnLineOffLine");
					this.CurrentRibbon.InvalidateControl("btnSettings");
					this.CurrentRibbon.InvalidateControl("glrCollaborators");
					// InvalidateControl marks the named controls, and Invalidate then asks Office
					// to re-query callbacks for every control on the ribbon.
					this.CurrentRibbon.Invalidate();
				}
				this.UpdateTimerStatus();
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("OfficeApplication.cs -  UpdateOnNetworkAvailability " + ex.Message + " " + ex.StackTrace, LoggingLevel.Error, null, true);
			}
		}
		public void FillTaskPaneData(OfficeDocument pobjOfficeDocument)
		{
			if (pobjOfficeDocument != null)
			{
				pobjOfficeDocument.FillTaskpaneData();
			}
		}
		/// <summary>
		/// The width is reset to 320 on every call, including when hiding, so a pane the user
		/// resized returns to that width next time it is shown.
		/// </summary>
		public void SetCustomTaskPaneVisibility(CustomTaskPane pobjCustomTaskPane, bool pblIsVisible)
		{
			if (pobjCustomTaskPane != null)
			{
				pobjCustomTaskPane.Width = 320;
				pobjCustomTaskPane.Visible = pblIsVisible;
			}
		}
		public void GetNewCookies()
		{
		}
		/// <summary>
		/// plngarrProgressdata must hold at least two entries: index 0 is the total size and index
		/// 1 the amount done, both in bytes.
		/// </summary>
		public static void SetProgressBarStatus(string pstrUploadOrDownload, ProgressBarWindow pobjProgressBarWindow, int pintProgressPercentage, long[] plngarrProgressdata)
		{
			double totalRemainder = 0.0;
			string totalFraction = string.Empty;
			// The percentage is assigned directly, so it must lie within the ProgressBar's Minimum
			// and Maximum.
			pobjProgressBarWindow.ProgressBar.Value = pintProgressPercentage;
			string doneUnit;
			double doneSize;
			// Integer division before the double assignment means the done size is always a whole
			// number, e.g. 1,500,000 bytes gives 1500000 / 1048576 = 1 and " MB of ".
			if (plngarrProgressdata[1] < 1024L)
			{
				doneUnit = " Bytes of ";
				doneSize = plngarrProgressdata[1];
			}
			else if (plngarrProgressdata[1] >= 1024L && plngarrProgressdata[1] < 1048576L)
			{
				doneUnit = " KB of ";
				doneSize = plngarrProgressdata[1] / 1024L;
			}
			else if (plngarrProgressdata[1] >= 1048576L && plngarrProgressdata[1] < 1073741824L)
			{
				doneUnit = " MB of ";
				doneSize = plngarrProgressdata[1] / 1048576L;
			}
			else
			{
				doneUnit = " GB of ";
				doneSize = plngarrProgressdata[1] / 1073741824L;
			}
			string totalUnit;
			double totalSize;
			// The total uses the same thresholds but also keeps the remainder, whose first two
			// digits become the shown fraction.
			if (plngarrProgressdata[0] < 1024L)
			{
				totalUnit = " Bytes";
				totalSize = plngarrProgressdata[0];
			}
			else if (plngarrProgressdata[0] >= 1024L && plngarrProgressdata[0] < 1048576L)
			{
				totalUnit = " KB";
				totalSize = plngarrProgressdata[0] / 1024L;
				totalRemainder = plngarrProgressdata[0] % 1024L;
			}
			else if (plngarrProgressdata[0] >= 1048576L && plngarrProgressdata[0] < 1073741824L)
			{
				totalUnit = " MB";
				totalSize = plngarrProgressdata[0] / 1048576L;
				totalRemainder = plngarrProgressdata[0] % 1048576L;
			}
			else
			{
				totalUnit = " GB";
				totalSize = plngarrProgressdata[0] / 1073741824L;
				totalRemainder = plngarrProgressdata[0] % 1073741824L;
			}
			// Worked case: total 5,000,000 bytes gives 4 MB with remainder 805,696, so the
			// fraction is "80" and, with 1,500,000 done, the text reads "<prefix> 1.0 MB of 4.80
			// MB".
			if (totalRemainder.ToString().Length >= 2)
			{
				totalFraction = totalRemainder.ToString().Substring(0, 2);
			}
			else
			{
				totalFraction = totalRemainder.ToString();
			}
			// totalSize is 0 only when the total is 0 or less, since any positive total under 1024
			// stays in bytes and larger totals give at least 1.
			if (totalSize > 0.0)
			{
				if (pobjProgressBarWindow.prgBarStatus1.Visibility == Visibility.Visible)
				{
					pobjProgressBarWindow.prgBarStatus1.Visibility = Visibility.Collapsed;
				}
				if (pobjProgressBarWindow.prgBarStatus.Visibility == Visibility.Collapsed)
				{
					pobjProgressBarWindow.prgBarStatus.Visibility = Visibility.Visible;
				}
				pobjProgressBarWindow.ProgressStatus.Text = string.Format("{0} {1}.{2} {3}{4}.{5}{6}", new object[]
				{
					pstrUploadOrDownload,
					doneSize,
					0,
					doneUnit,
					totalSize,
					totalFraction,
					totalUnit
				});
				return;
			}
			if (pobjProgressBarWindow.prgBarStatus.Visibility == Visibility.Visible)
			{
				pobjProgressBarWindow.prgBarStatus.Visibility = Visibility.Collapsed;
			}
			if (pobjProgressBarWindow.prgBarStatus1.Visibility == Visibility.Collapsed)
			{
				pobjProgressBarWindow.prgBarStatus1.Visibility = Visibility.Visible;
			}
			// Without a total, the trailing "of " is cut from the done unit, e.g. " KB of "
			// becomes " KB ".
			pobjProgressBarWindow.ProgressStatus.Text = string.Format("{0} {1}.{2} {3}", new object[]
			{
				pstrUploadOrDownload,
				doneSize,
				0,
				doneUnit.Substring(0, doneUnit.Length - 3)
			});
		}
		/// <summary>
		/// Returns true once any child of a ribbon tab element named pstrRibbonName has a state
		/// text without "invisible"; it returns false when no such element is found.
		/// </summary>
		public static bool GetRibbonState(string pstrRibbonName)
		{
			bool result = false;
			// The search starts from the current process main window, so it fails when that handle
			// does not expose the expected "Ribbon" property page.
			IAccessible accessibleObjectFromHandle = RibbonAccessibility.MSAAHelper.GetAccessibleObjectFromHandle(Process.GetCurrentProcess().MainWindowHandle);
			IAccessible accessibleObjectByNameAndRole = RibbonAccessibility.MSAAHelper.GetAccessibleObjectByNameAndRole(accessibleObjectFromHandle, new Regex("Ribbon"), "property page", false);
			IAccessible[] accessibleChildren = RibbonAccessibility.MSAAHelper.GetAccessibleChildren(RibbonAccessibility.MSAAHelper.GetAccessibleObjectByNameAndRole(accessibleObjectByNameAndRole, new Regex("Ribbon Tabs"), "page tab list", true));
			for (int i = 0; i < accessibleChildren.Length; i++)
			{
				IAccessible accessible = accessibleChildren[i];
				if (accessible.accChildCount > 0)
				{
					IAccessible[] accessibleChildren2 = RibbonAccessibility.MSAAHelper.GetAccessibleChildren(accessible);
					for (int j = 0; j < accessibleChildren2.Length; j++)
					{
						IAccessible accessible2 = accessibleChildren2[j];
						if (accessible2[0] == pstrRibbonName)
						{
							IAccessible[] accessibleChildren3 = RibbonAccessibility.MSAAHelper.GetAccessibleChildren(accessible2);
							for (int k = 0; k < accessibleChildren3.Length; k++)
							{
								IAccessible accessible3 = accessibleChildren3[k];
								string stateText = RibbonAccessibility.MSAAHelper.GetStateText((RibbonAccessibility.MSAAStateConstants)accessible3.get_accState(0));
								// The break leaves only the child loop; the outer loops keep
								// scanning, and result is never reset to false.
								if (!stateText.Contains("invisible"))
								{
									result = true;
									break;
								}
							}
							// Stops at the first element with the matching name within this tab
							// group, whether or not a visible child was found.
							break;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Selects the named tab, loads user config if needed, switches to offline mode when logged
		/// out, may lock the current server document, and shows a "Saved to" pop-up when
		/// doLockDocuement is false; any exception is logged.
		/// </summary>
		public void InitializeRibbonTab(string pstrRibbonName, bool doLockDocuement = true)
		{
			try
			{
				Helper.ShowFenroDorfromOffice();
				IAccessible accessibleObjectFromHandle = RibbonAccessibility.MSAAHelper.GetAccessibleObjectFromHandle(Process.GetCurrentProcess().MainWindowHandle);
				IAccessible accessibleObjectByNameAndRole = RibbonAccessibility.MSAAHelper.GetAccessibleObjectByNameAndRole(accessibleObjectFromHandle, new Regex("Ribbon"), "property page", false);
				IAccessible[] accessibleChildren = RibbonAccessibility.MSAAHelper.GetAccessibleChildren(RibbonAccessibility.MSAAHelper.GetAccessibleObjectByNameAndRole(accessibleObjectByNameAndRole, new Regex("Ribbon Tabs"), "page tab list", true));
				for (int i = 0; i < accessibleChildren.Length; i++)
				{
					IAccessible accessible = accessibleChildren[i];
					if (accessible.accChildCount > 0)
					{
						IAccessible[] accessibleChildren2 = RibbonAccessibility.MSAAHelper.GetAccessibleChildren(accessible);
						for (int j = 0; j < accessibleChildren2.Length; j++)
						{
							IAccessible accessible2 = accessibleChildren2[j];
							string stateText = RibbonAccessibility.MSAAHelper.GetStateText((RibbonAccessibility.MSAAStateConstants)accessible2.get_accState(0));
							// Every visible element with the matching name gets its default
							// action, and mobjDocumentTab keeps the last one found.
							if (!stateText.Contains("invisible") && accessible2[0] == pstrRibbonName)
							{
								this.mobjDocumentTab = accessible2;
								if (this.mobjDocumentTab != null)
								{
									this.mobjDocumentTab.accDoDefaultAction(0);
								}
							}
						}
					}
				}
				// DocUserConfig.document is static, so the publishing config file is read only
				// while it is still null.
				if (DocUserConfig.document == null)
				{
					DocUserConfig docUserConfig = new DocUserConfig();
					docUserConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
				}
				// LoggedInState 0 forces online mode off for this process.
				if (this.CurrentRibbon != null && DocUserConfig.document.LoggedInState == 0)
				{
					OfficeApplication.mblnIsOnlineMode = false;
					this.CurrentRibbon.Invalidate();
				}
				// Locks only when auto-lock is on, the document is a server document, its
				// properties exist and it is not already checked, and doNotLockDocument is false;
				// doLockDocuement is passed through as the lock argument.
				if (DocUserConfig.document.autoLockOfficeDocument && this.CurrentDocument != null && this.CurrentDocument.mobjProperties != null && !this.CurrentDocument.mobjProperties.isChecked && this.CurrentDocument.mblnIsServerDocument && !this.doNotLockDocument)
				{
					this.CurrentDocument.LockDocument(doLockDocuement);
					this.CurrentRibbon.Invalidate();
				}
				if (!doLockDocuement)
				{
					string message = string.Format("Saved to {0}", "FenroDor");
					this.CurrentDocument.DisplayTaskbarPopUp(message, string.Empty, false, false);
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("OfficeApplication.cs- InitializeRibbonTab() : " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
			}
		}
		public void DeleteTempFolder()
		{
		}
		/// <summary>
		/// Pauses 100 ms, deletes the file, then deletes its parent directory.
		/// </summary>
		public void DeleteFolder()
		{
			Thread.Sleep(100);
			if (this.deleteFilePath != string.Empty)
			{
				try
				{
					File.Delete(this.deleteFilePath);
					// The directory is found by cutting at the last backslash; a path without one,
					// or a folder that still holds other entries, throws, and the failure is
					// logged while deleteFilePath is kept for a later call.
					Directory.Delete(this.deleteFilePath.Substring(0, this.deleteFilePath.LastIndexOf("\\")));
					this.deleteFilePath = string.Empty;
				}
				catch (Exception ex)
				{
					Helper.WriteToLogFile("OfficeApplication.cs-  DeleteFolder " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Fatal, null, false);
				}
			}
		}
		/// <summary>
		/// Looks fileID up in a freshly built DraftsList and returns that draft entry, or a new
		/// empty RecentFile when the ID is not found.
		/// </summary>
		public RecentFile GetRecentFile(string fileType, string fileID)
		{
			DraftsList draftsList = new DraftsList();
			RecentFile recentFile = new RecentFile();
			int draftIndex = -1;
			if (draftsList != null)
			{
				draftsList.IsIDExists(fileID, ref draftIndex);
				if (draftIndex > -1)
				{
					recentFile = draftsList.DraftsFiles[draftIndex];
				}
			}
			return recentFile;
		}
		/// <summary>
		/// Adds the file to the recent list for fileType unless an entry for the same local path
		/// already has the same site URL.
		/// </summary>
		public void AddToRecentList(string fileType, string url, string siteName, string localFilePath, string fileID, string fileName, bool Isonlinemode, string FileDestiPath, bool isNewVersionAvailable, bool isSaveToDrafts)
		{
			bool isListed = false;
			RecentFileList recentFileList = new RecentFileList(fileType);
			RecentFile recentFile = new RecentFile();
			recentFile = recentFileList.GetRecentFile(localFilePath);
			// URLs are compared trimmed and upper-cased, so differences in case or surrounding
			// spaces still count as the same entry; an entry for the same path but another URL
			// leads to a second entry.
			if (recentFile != null && url.Trim().ToUpper() == recentFile.SiteURL.Trim().ToUpper())
			{
				isListed = true;
			}
			if (!isListed)
			{
				recentFileList.AddRecentFiles(fileID, fileName, localFilePath, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, siteName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, url, Isonlinemode, FileDestiPath, isNewVersionAvailable, isSaveToDrafts);
			}
		}
		/// <summary>
		/// Parses fileID, folderID and fileName from the query part of a link after unescaping it;
		/// folderID defaults to "CLOUD" and the others to empty.
		/// </summary>
		public void GetFenroDorDetails(string filePath, out string fileID, out string fileName, out string folderID)
		{
			filePath = Uri.UnescapeDataString(filePath);
			fileName = string.Empty;
			fileID = string.Empty;
			folderID = "CLOUD";
			// When there is no '?', IndexOf returns -1 and the whole string is treated as the
			// query.
			filePath = filePath.Substring(filePath.IndexOf('?') + 1, filePath.Length - (filePath.IndexOf('?') + 1));
			string[] parts = filePath.Split(new char[]
			{
				'&'
			});
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				// Values are read by cutting the key's length from the start, so the key is
				// expected at the start of its part; an empty "folderID=" keeps the default.
				if (part.Contains("fileID="))
				{
					fileID = part.Substring("fileID=".Length, part.Length - "fileID=".Length);
				}
				else if (part.Contains("folderID=") && part != "folderID=")
				{
					folderID = part.Substring("folderID=".Length, part.Length - "folderID=".Length);
				}
			}
			// fileName takes everything after "fileName=" to the end, so later '&' text stays in
			// it: "?fileID=42&folderID=&fileName=a&b.docx" gives fileID "42", folderID "CLOUD" and
			// fileName "a&b.docx".
			if (filePath.Contains("fileName="))
			{
				fileName = filePath.Substring(filePath.IndexOf("fileName=") + 9, filePath.Length - (filePath.IndexOf("fileName=") + 9));
			}
		}
		/// <summary>
		/// Returns false without a request unless fullPath carries both a session id and an
		/// attachment reference id; otherwise it fetches the reference metadata and returns true
		/// only when the response has the three expected columns and at least one row.
		/// </summary>
		public bool GetRepositoryDetails(SiteOffice site, string fullPath, out string pathUrl, out string fileName, out string repositoyryID)
		{
			string response = string.Empty;
			pathUrl = string.Empty;
			fileName = string.Empty;
			repositoyryID = string.Empty;
			string sessionCookie = string.Empty;
			string attachmentRefID = string.Empty;
			if (fullPath.Contains("_felix_session_id=") && fullPath.Contains("attachmentRefId="))
			{
				// 16 and 18 below are the lengths of "attachmentRefId=" and "_felix_session_id=";
				// each value runs to the next '&' or the end of the string.
				int startIndex = fullPath.IndexOf("attachmentRefId=") + 16;
				attachmentRefID = fullPath.Substring(startIndex, fullPath.Length - startIndex);
				if (attachmentRefID.Contains("&"))
				{
					attachmentRefID = attachmentRefID.Substring(0, attachmentRefID.IndexOf('&'));
				}
				startIndex = fullPath.IndexOf("_felix_session_id=") + 18;
				sessionCookie = fullPath.Substring(startIndex, fullPath.Length - startIndex);
				if (sessionCookie.Contains("&"))
				{
					sessionCookie = sessionCookie.Substring(0, sessionCookie.IndexOf('&'));
				}
			}
			else
			{
				return false;
			}
			// The key is put back so the value can be appended directly as a query parameter and
			// passed on as the session cookie.
			sessionCookie = "_felix_session_id=" + sessionCookie;
			SoldaFenWrapper soldaFenWrapper = new SoldaFenWrapper(false, site.URL, site.URL + "/api/files/references/" + attachmentRefID + ".json?" + sessionCookie);
			response = soldaFenWrapper.GetResponse("GET", string.Empty, ref sessionCookie, false);
			if (response != string.Empty)
			{
				DataTable dataTable = Connector.GetDataFromJSON(response, "ms_response");
				// Only the first row of the "ms_response" table is used.
				if (dataTable != null && dataTable.Columns.Contains("filename") && dataTable.Columns.Contains("parent_url") && dataTable.Columns.Contains("repository_id") && dataTable.Rows.Count > 0)
				{
					pathUrl = (dataTable.Rows[0]["parent_url"] as string);
					// When parent_url holds a path parameter, only its value is kept, e.g.
					// "...?path=%2FDocs%2FQ1&r=2" becomes "/Docs/Q1" after unescaping.
					if (pathUrl.Contains("path="))
					{
						pathUrl = pathUrl.Substring(pathUrl.IndexOf("path=") + 5, pathUrl.Length - (pathUrl.IndexOf("path=") + 5));
						if (pathUrl.Contains('&'))
						{
							pathUrl = pathUrl.Substring(0, pathUrl.IndexOf('&'));
						}
					}
					pathUrl = Uri.UnescapeDataString(pathUrl);
					fileName = (dataTable.Rows[0]["filename"] as string);
					repositoyryID = (dataTable.Rows[0]["repository_id"] as string);
					return true;
				}
			}
			return false;
		}
	}
}

/*
 * Sends colleague invitations for a set of email ids to the current site and handles the
 * asynchronous reply. CallInvitecollService builds a connector, subscribes the response handler
 * and sends the request; when the connector raises its response event, the handler moves onto the
 * UI dispatcher, unsubscribes itself and reads the reply. A reply reporting a suspended domain or
 * deactivated user triggers logout and an error box and stops there. Otherwise an error message is
 * folded into lstrInviteUserJSON, the request's email ids go to IsSuccessInvitation, and the
 * request data is released.
 */
using System;
using System.Windows;
using System.Data;

namespace DorteVan
{
     public class SendInvite
        {
            InviteColleagues_Email inviteColleagues_Email;
            private MainFrame MainFrameControl;
            /// <summary>
            /// Latest invite result: the send call's return, then the raw reply, or the server
            /// message plus "#error"; just "#error" if sending threw.
            /// </summary>
            private string lstrInviteUserJSON = string.Empty;
            private string GoogleandOutlookInvitedContacts = string.Empty;

            public SendInvite(InviteColleagues_Email inviteColleagues_Email, MainFrame MainControl)
            {
                this.inviteColleagues_Email = inviteColleagues_Email;
                this.MainFrameControl = MainControl;  
            }

            public void CallInvitecollService(string EmailIDs)
            {
                try  
                {
                    FenroDorJsonConnector objFenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    objFenroDorJsonConnector.FormName = "AddAccount";
                    lstrInviteUserJSON = string.Empty;
                    // The handler is attached before sending so it is in place when the reply
                    // event fires; it detaches itself, so each call adds and removes one
                    // subscription.
                    objFenroDorJsonConnector.SendFenroDorInvitationResponseEvent += OnSendFenroDorInvitationResponseResponse;
                    // Endpoint is the site URL with "/api/users.json" appended.
                    lstrInviteUserJSON = objFenroDorJsonConnector.sendFenroDorInvitation(MainFrameControl.CurrentSite.URL + "/api/users.json", EmailIDs, "", false);
                }
                catch(Exception ex)
                {
                    lstrInviteUserJSON = "#error";
                    SeldaTra.Helper.WriteToLogFile("CallInvitecollService Ex_" + ex.Message.ToString(), SeldaTra.LoggingLevel.ERROR,
                            null, true);
                }
            }

            void OnSendFenroDorInvitationResponseResponse(object sender)
            {
                // The body runs later on the UI thread at Background priority, since UI objects
                // are touched inside.
                MainFrameControl.Dispatcher.BeginInvoke(new Action(delegate ()
                {
                    SoldaFen senderSoldaFen = (SoldaFen)sender;
                    senderSoldaFen.mobjConnector.SendFenroDorInvitationResponseEvent -= OnSendFenroDorInvitationResponseResponse;
                    lstrInviteUserJSON = senderSoldaFen.requestData.strResponse;
                    bool blnDomainSuspendedOrUserDeActivated = false;
                    // The JSON is parsed here and again below; an empty reply skips this check.
                    if (lstrInviteUserJSON != string.Empty && senderSoldaFen.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON).Tables["error"] != null)
                    {
                        DataSet tempDataSet = senderSoldaFen.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                        blnDomainSuspendedOrUserDeActivated = inviteColleagues_Email.MainControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (blnDomainSuspendedOrUserDeActivated)
                        {
                            MainFrameControl.Dispatcher.BeginInvoke(new Action(delegate ()
                            {
                                // doLogout is started through the delegate's BeginInvoke, so the
                                // message box below does not wait for logout to finish.
                                SendInvite.UpdateNotificationUIDelegate UpdateNotificationUI = new UpdateNotificationUIDelegate(inviteColleagues_Email.MainControl.footerUserControl.doLogout);
                                UpdateNotificationUI.BeginInvoke(null, null);

                                string errormessage = inviteColleagues_Email.MainControl.getErrorMessageString(tempDataSet);
                                SeldaTra.ConnectorHelper.ShowMessage(errormessage, "FenroDor for Windows", "OK",
                                    "Error", (Window)inviteColleagues_Email.MainControl.mainApplicationWindowObject,
                                    string.Empty, false, false);
                            }));
                            // Returning skips the error rewrite, IsSuccessInvitation and the
                            // data-object cleanup.
                            return;
                        }
                    }
                    DataSet Dset = senderSoldaFen.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                    if (Dset != null && Dset.Tables.Contains("error"))
                    {
                        DataTable errorTable = Dset.Tables["error"];
                        // Only the first error row's message is read; a message "Invalid email"
                        // yields "Invalid email#error", while an empty one keeps the raw reply.
                        string errormessage = errorTable.Rows[0]["message"].ToString();
                        if (errormessage != string.Empty)
                        {
                            lstrInviteUserJSON = errormessage + "#error";
                        }
                    }

                        // The request's strOffsetValue carries the invited email ids.
                        string strEmailIds = senderSoldaFen.requestData.strOffsetValue;
                        IsSuccessInvitation(strEmailIds);
                    senderSoldaFen.nullifySoldaFenDataObject(senderSoldaFen);
                }), System.Windows.Threading.DispatcherPriority.Background);
            }

            public void IsSuccessInvitation(string emailids)
            {
            }
            /// <summary>
            /// Parameterless to match doLogout's signature.
            /// </summary>
            private delegate void UpdateNotificationUIDelegate();
        }
    }

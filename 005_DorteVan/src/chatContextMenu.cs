/*
 * Builds, opens and removes a one-item "Delete Message" context menu on the three kinds of chat
 * message control. Each CreateContextMenu overload stores the target control in its property,
 * clears the previous menu, builds a new one through GetMenuItem, attaches it and opens it; the
 * item's click handler then calls deleteMessage on the stored control. One instance holds a single
 * menu field shared by all three control kinds, so each Create or Delete call replaces or clears
 * whatever menu was built before. The DeleteContextMenu overloads close the menu and detach it
 * from the control.
 */
namespace DorteVan
{
    using System;
    using System.Windows;
    using SeldaTra;
    using System.Windows.Controls;

    /// <summary>
    /// Creates the context menu for the chat message controls.
    /// </summary>
    public class chatContextMenu
    {
        #region Declaration
        /// <summary>
        /// Only the most recently built menu is kept; every Create and Delete call replaces or
        /// clears it.
        /// </summary>
        public ContextMenu mocmContextMenu;

        /// <summary>
        /// Each of these properties is set by the matching Create or Delete call and read by that
        /// kind's click handler, so a handler acts on the control stored last.
        /// </summary>
        public UC_ChatSendMessageControl chatSendMessageControl { get; set; }

        public UC_ChatReceiveMessageControl chatReceiveMessageControl { get; set; }

        public UC_ChatSystemMessageControl chatSystemMessageControl { get; set; }
        #endregion Declaration

        #region Constructor

        public chatContextMenu()
        {
        }

        #endregion Constructor

        #region Context menu

        /// Description : created the contex menu for the control 
        /// Params  :pchatSendMessageControl, Attachments
        /// Return  : None
        public void CreateContextMenu(UC_ChatSendMessageControl pchatSendMessageControl,bool Attachments = false)
        {
            try
            {
                chatSendMessageControl = pchatSendMessageControl;
                
                // Items of the previous menu are cleared before it is replaced, so the old menu no
                // longer carries a Delete entry.
                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }

                mocmContextMenu = new ContextMenu();
                // Without attachments the Delete item is always added; with attachments it is
                // added only when FilegridMoreMenu or FilegridMoreMenuImage is visible, otherwise
                // the menu opens empty.
                if (!Attachments)
                {
                    mocmContextMenu.Items.Add(this.GetMenuItem(" Delete Message", "", this.lmiSaveAsMenu_Click));
                }

                else if (pchatSendMessageControl.FilegridMoreMenu.Visibility == System.Windows.Visibility.Visible || pchatSendMessageControl.FilegridMoreMenuImage.Visibility == System.Windows.Visibility.Visible)
                {
                    mocmContextMenu.Items.Add(this.GetMenuItem(" Delete Message", "", this.lmiSaveAsMenu_Click));
                }

                // The menu is attached and opened at once, so calling this shows it immediately at
                // the control.
                chatSendMessageControl.ContextMenu = mocmContextMenu;
                mocmContextMenu.PlacementTarget = chatSendMessageControl;
                mocmContextMenu.IsOpen = true;
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + er.Message.ToString(),LoggingLevel.Error);
            }
        }

        /// Description : created the contex menu for the control 
        /// Params  :uC_ChatSystemMessageControl 
        /// Return  : None
        public void CreateContextMenu(UC_ChatSystemMessageControl uC_ChatSystemMessageControl)
        {
            try
            {
                chatSystemMessageControl = uC_ChatSystemMessageControl;

                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }

                mocmContextMenu = new ContextMenu();
                // A system message menu always gets the Delete item.
                mocmContextMenu.Items.Add(this.GetMenuItem(" Delete Message", "", this.lmiSystem_Click));
                chatSystemMessageControl.ContextMenu = mocmContextMenu;
                mocmContextMenu.PlacementTarget = chatSystemMessageControl;
                mocmContextMenu.IsOpen = true;
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + er.Message.ToString(),LoggingLevel.Error);
            }
        }

        /// Description : created the contex menu for the control 
        /// Params  :pchatReceiveMessageControl, Attachments
        /// Return  : None
        public void CreateContextMenu(UC_ChatReceiveMessageControl pchatReceiveMessageControl,bool Attachments = false)
        {
            try
            {
                chatReceiveMessageControl = pchatReceiveMessageControl;

                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }

                mocmContextMenu = new ContextMenu();
                // When Attachments is true the received-message menu gets no item and opens empty.
                if (!Attachments)
                {
                    mocmContextMenu.Items.Add(this.GetMenuItem(" Delete Message", "", this.lmiReceiveSaveAs_Click));
                }
                chatReceiveMessageControl.ContextMenu = mocmContextMenu;
                mocmContextMenu.PlacementTarget = chatReceiveMessageControl;
                mocmContextMenu.IsOpen = true;
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + er.Message.ToString(),LoggingLevel.Error);
            }
        }

        /// Description : deletes the system message
        /// Params  :object sender, RoutedEventArgs e
        /// Return  : None
        private void lmiSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Acts on the system message control stored by the latest matching
                // CreateContextMenu or DeleteContextMenu call; an exception from deleteMessage is
                // only logged.
                chatSystemMessageControl.deleteMessage();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + er.Message.ToString(),LoggingLevel.Error);
            }
        }

        /// Description : deletes the received message
        /// Params  :object sender, RoutedEventArgs e 
        /// Return  : none
        private void lmiReceiveSaveAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Acts on the received message control stored last; an exception is only logged.
                chatReceiveMessageControl.deleteMessage();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + er.Message.ToString(),LoggingLevel.Error);
            }
        }

        /// Description : deletes the sent message
        /// Params  :object sender, RoutedEventArgs e
        /// Return  : None
        private void lmiSaveAsMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Acts on the sent message control stored last; an exception is only logged.
                chatSendMessageControl.deleteMessage();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + er.Message.ToString(),LoggingLevel.Error);
            }
        }

        #region GetMenuItem
        /// <summary>
        /// Same signature as RoutedEventHandler; GetMenuItem wraps it into one to hook the Click
        /// event.
        /// </summary>
        public delegate void RoutedEventHandlerDelegate(object sender, RoutedEventArgs e);

        /// Description : creates a menu item based on the resource name from the menu....plus adds the event handler as well.
        /// Params  :pstrHeader,pstrResourceName,poEventHandlerDelegate
        /// Return  :MenuItem
        public MenuItem GetMenuItem(string pstrHeader, string pstrResourceName, 
                                RoutedEventHandlerDelegate poEventHandlerDelegate)
        {
            // Chains to the image overload with no image, which chains to the full overload with
            // no name.
            return GetMenuItem(pstrHeader, pstrResourceName, string.Empty, poEventHandlerDelegate);
        }

        /// Description : creates a menu item based on the resource name from the menu....plus adds the event handler as well & images
        /// Params  :pstrHeader,pstrResourceName,pstrImagePath,poEventHandlerDelegate 
        /// Return  : MenuItem
        public MenuItem GetMenuItem(string pstrHeader, string pstrResourceName, string pstrImagePath, 
                                    RoutedEventHandlerDelegate poEventHandlerDelegate)
        {
            return GetMenuItem(pstrHeader, null, pstrResourceName, pstrImagePath, poEventHandlerDelegate);
        }

        /// <summary>
        /// Creates a menu item based on the resource name from the menu....plus adds the event handler as well
        /// </summary>
        /// Params  :pstrHeader,pstrName,pstrResourceName,pstrImagePath,poEventHandlerDelegate
        /// Return  :MenuItem
        public MenuItem GetMenuItem(string pstrHeader, string pstrName, string pstrResourceName,
                                    string pstrImagePath, RoutedEventHandlerDelegate poEventHandlerDelegate)
        {
            MenuItem lmiNewMenu = null;

            try
            {
                lmiNewMenu = new MenuItem();
                lmiNewMenu.Header = pstrHeader; 

                if (pstrName != null)
                {
                    lmiNewMenu.Name = pstrName;
                }

                // The style lookup goes through chatSendMessageControl, so a non-empty resource
                // name needs that property set; every call in this class passes an empty name, so
                // no style is applied.
                if (pstrResourceName != string.Empty)
                {
                    lmiNewMenu.Style = ((System.Windows.Style)(this.chatSendMessageControl.FindResource(pstrResourceName)));
                }

                if (poEventHandlerDelegate != null)
                {
                    lmiNewMenu.Click += new RoutedEventHandler(poEventHandlerDelegate.Invoke);
                }

                // An Image is always set as the icon; without a path its Source stays unset.
                var lImage = new System.Windows.Controls.Image();

                if (pstrImagePath != string.Empty)
                {
                    lImage.Source = Helper.GetBitmapImage(pstrImagePath, System.UriKind.RelativeOrAbsolute);
                    lImage.Opacity = 0.8;
                }

                lmiNewMenu.Icon = lImage;
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + er.Message.ToString(),LoggingLevel.Error);
            }

            // On an exception the partly built item is returned, or null if the MenuItem itself
            // could not be created.
            return lmiNewMenu;
        }

        #endregion

        /// Description : removes the context menu from the invoked control
        /// Params  :uC_ChatSendMessageControl
        /// Return  : void
        public void DeleteContextMenu(UC_ChatSendMessageControl uC_ChatSendMessageControl)
        {
            try
            {
                chatSendMessageControl = uC_ChatSendMessageControl;

                // A fresh empty menu is created when none exists, so the property sets below
                // always have an object to act on.
                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }
                else
                {
                    mocmContextMenu = new ContextMenu();
                }

                // With ContextMenu set to null the control shows no menu until CreateContextMenu
                // runs again for it.
                mocmContextMenu.PlacementTarget = null;
                mocmContextMenu.IsOpen = false;
                uC_ChatSendMessageControl.ContextMenu = null;
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + er.Message.ToString(),LoggingLevel.Error);
            }
        }

        /// Description : removes the context menu from the invoked control
        /// Params  :uC_ChatSendMessageControl
        /// Return  : void
        public void DeleteContextMenu(UC_ChatReceiveMessageControl uC_ChatSendMessageControl)
        {
            try
            {
                // Same steps as the sent-message overload, applied to a received message control.
                chatReceiveMessageControl = uC_ChatSendMessageControl;

                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }
                else
                {
                    mocmContextMenu = new ContextMenu();
                }

                mocmContextMenu.PlacementTarget = null;
                mocmContextMenu.IsOpen = false;
                uC_ChatSendMessageControl.ContextMenu = null;
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + er.Message.ToString(),LoggingLevel.Error);
            }
        }

        /// Description : removes the context menu from the invoked control
        /// Params  :uC_ChatSystemMessageControl
        /// Return  : void
        internal void DeleteContextMenu(UC_ChatSystemMessageControl uC_ChatSystemMessageControl)
        {
            try
            {
                // Same steps as the sent-message overload, applied to a system message control.
                chatSystemMessageControl = uC_ChatSystemMessageControl;

                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }
                else
                {
                    mocmContextMenu = new ContextMenu();
                }

                mocmContextMenu.PlacementTarget = null;
                mocmContextMenu.IsOpen = false;
                uC_ChatSystemMessageControl.ContextMenu = null;
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + er.Message.ToString(),LoggingLevel.Error);
            }
        }
        #endregion
    }
}

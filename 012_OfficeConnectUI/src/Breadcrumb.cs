/*
 * Builds a breadcrumb row inside a DockPanel from a folder path whose segments are split by
 * "<_/_>", each segment holding a name and a second value split by "<_~_>". Every segment but the
 * last becomes a clickable link, wired to the side panel's click handler and followed by an arrow.
 * The last segment becomes a plain label. While building, it fills the static navigation history
 * list, which all instances share, and publishes the last folder path to OpenFileHelper.
 */
using SeldaTra;
using System;
using System.Collections;
using System.Linq;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using OfficeConnectUI.UserControls;

namespace OfficeConnectUI
{
    public class BreadCrumb
    {
        /// <summary>
        /// Number of segments the loop handles, which is one less than the split count.
        /// </summary>
        public int mintlenlbl;
        /// <summary>
        /// Not cleared at the start of CreateBreadCrumb, so on a reused instance it keeps growing
        /// across calls.
        /// </summary>
        string mstrFolderName = string.Empty;
        string mstrDataContext = string.Empty;
        public static ArrayList mArrNavigationHistoryFolderPath = new ArrayList();
        string mstrLastFolderPath = string.Empty;
        UC_SidePanel mobjSidePanelControl;
        public BreadCrumb(UC_SidePanel pobjSidePanelControl)
        {
            mobjSidePanelControl = pobjSidePanelControl;
        }
        public int CreateBreadCrumb(UserControl poMainFrame, DockPanel poDockPanel, string pstrSiteURL, string pstrFolderURL, int pintItemsCount, int pintChildItemCount)
        {
            string[] arrSiteURLs = null;

            string[] arrLinkURLs = null;
            string strFolderURL, strSiteURL;
            UC_BreadcrumbActiveLink lnkLabel;
            UC_BreadcrumbInActiveLink txtBlockLabel;
            string strDisplayUrlPath = string.Empty;
            string strDataContext;
            UC_BreadCrumbArrow lblArrow = null;
            string[] arrOriginalURL = null;
            try
            {

                strFolderURL = pstrFolderURL;

                strSiteURL = pstrSiteURL;
                // Clears the shared history so it reflects only the path being built now.
                mArrNavigationHistoryFolderPath.Clear();
                arrLinkURLs = Regex.Split(strFolderURL, "<_/_>");
                arrSiteURLs = Regex.Split(strSiteURL, "<_/_>");
                int intstart = 0;
                // Keeps the first three children of the panel and clears any crumbs built after
                // them.
                poDockPanel.Children.RemoveRange(3, 100);
                lblArrow = new UC_BreadCrumbArrow();
                mintlenlbl = arrLinkURLs.Length - 1;

                strDisplayUrlPath = strSiteURL;

                int intLabelCount = 0;
                // The final split element is never handled. For "A<_~_>1<_/_>B<_~_>2<_/_>" the
                // split gives ["A<_~_>1","B<_~_>2",""], so mintlenlbl is 2: A becomes a link and B
                // the last label.
                for (int lbls = intstart; lbls < mintlenlbl; lbls++)
                {

                    intLabelCount = intLabelCount + 1;
                    double intLabelwidth = Convert.ToDouble(arrLinkURLs[lbls].ToString().Length); ;
                    Label lblLabel = new Label();

                    if (lbls != intstart)
                    {
                        strDisplayUrlPath = strDisplayUrlPath + arrLinkURLs[lbls].ToString() + "<_/_>";
                    }
                    if (lbls == mintlenlbl - 1)
                    {


                        txtBlockLabel = new UC_BreadcrumbInActiveLink();
                        if (lbls == intstart)
                        {
                            arrOriginalURL = Regex.Split(arrLinkURLs[lbls].ToString(), "<_~_>");
                            txtBlockLabel.txtBreadcrumbInactiveLink.Text = arrOriginalURL[0].ToString();
                        }
                        else
                        {
                            arrOriginalURL = Regex.Split(arrLinkURLs[lbls].ToString(), "<_~_>");
                            txtBlockLabel.txtBreadcrumbInactiveLink.Text = arrOriginalURL[0].ToString();
                        }
                        mstrFolderName += txtBlockLabel.txtBreadcrumbInactiveLink.Text.ToString().Trim();
                        string strLabelFolderName = txtBlockLabel.txtBreadcrumbInactiveLink.Text;
                        mstrLastFolderPath = mstrFolderName + "<_~_>" + arrOriginalURL[1].ToString() + "<_/_>";
                        OpenFileHelper.mstrrBreadCrumbLastFolderPath = mstrLastFolderPath;
                        poDockPanel.Children.Add(txtBlockLabel);

                    }
                    else
                    {

                        lnkLabel = new UC_BreadcrumbActiveLink();
                        if (lbls == intstart)
                        {


                            arrOriginalURL = Regex.Split(arrLinkURLs[lbls].ToString(), "<_~_>");
                            lnkLabel.txtBreadcrumbactiveLink.Text = arrOriginalURL[0].ToString();
                        }
                        else
                        {
                            arrOriginalURL = Regex.Split(arrLinkURLs[lbls].ToString(), "<_~_>");
                            lnkLabel.txtBreadcrumbactiveLink.Text = arrOriginalURL[0].ToString();
                        }
                        lblArrow = new UC_BreadCrumbArrow();
                        // The raw segment, with its second value, is added here, so for a first
                        // segment "A<_~_>1" the DataContext becomes "A<_~_>1<_/_><_~~_>1".
                        mstrFolderName = mstrFolderName + arrLinkURLs[lbls].ToString() + "<_/_>";
                        lnkLabel.DataContext = mstrFolderName + "<_~~_>" + arrOriginalURL[1].ToString();

                        mstrDataContext = mstrDataContext + strDisplayUrlPath + "<_~_>";


                        lnkLabel.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(mobjSidePanelControl.BreadcrumbTextBlock_MouseLeftButtonDown);

                        string strLableFolderName = lnkLabel.txtBreadcrumbactiveLink.Text;
                        String strFolderPath = mstrFolderName + "<_~~_>" + arrOriginalURL[0].ToString() + "<_~~_>" + arrOriginalURL[1].ToString();
                        mstrLastFolderPath = mstrLastFolderPath + strFolderPath;

                        // With a positive count, the first pintItemsCount links are only recorded
                        // in history and not shown, and later ones are shown. With zero or less,
                        // every link is shown and nothing is recorded.
                        if (pintItemsCount > 0)
                        {
                            if (lbls < pintItemsCount)
                                mArrNavigationHistoryFolderPath.Add(strFolderPath);
                            if (lbls >= pintItemsCount)
                            {
                                poDockPanel.Children.Add(lnkLabel);
                                poDockPanel.Children.Add(lblArrow);
                            }
                        }
                        else
                        {
                            poDockPanel.Children.Add(lnkLabel);
                            poDockPanel.Children.Add(lblArrow);
                        }
                        // Each link adds two to the count (link plus arrow, counted even when
                        // hidden), and the last label adds one; starting at 3 with two segments,
                        // the result is 6.
                        pintChildItemCount++;

                    }
                    pintChildItemCount++;

                }
                // Reversing puts the deepest recorded folder first.
                mArrNavigationHistoryFolderPath.Reverse();

            }

            catch (Exception excErrorMsg)
            { SeldaTra.Helper.WriteToLogFile("BreadCrumb.Create_" + excErrorMsg.Message, LoggingLevel.Exceptions); }

            // Returned even after an exception, carrying whatever count was reached.
            return pintChildItemCount;
        }


    }
}

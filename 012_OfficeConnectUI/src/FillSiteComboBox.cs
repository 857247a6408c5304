using System.Collections.Generic;
using System.Windows.Controls;
using OfficeConnectUI.UserControls;
using SeldaTra;

namespace OfficeConnectUI
{
    /// <summary>
    /// Fills a site combo box with one item per configured site, in rank order. Each item's content
    /// is an AddNewContentItem showing the site name, which is how the dialogs read the selection.
    /// </summary>
    public class FillSiteComboBox
    {
        public void FillCombo(ComboBox pobjComboBox)
        {
            pobjComboBox.Items.Clear();
            FenroDorSites lobjSites = new FenroDorSites();
            List<SiteOffice> lobjSiteList = lobjSites.FillSiteCombo();
            foreach (SiteOffice lobjSite in lobjSiteList)
            {
                AddNewContentItem lobjContentItem = new AddNewContentItem();
                lobjContentItem.lblContentSiteName.Text = lobjSite.Name;
                lobjContentItem.ToolTip = lobjSite.URL;
                ComboBoxItem lobjItem = new ComboBoxItem();
                lobjItem.Content = lobjContentItem;
                pobjComboBox.Items.Add(lobjItem);
            }
        }
    }
}

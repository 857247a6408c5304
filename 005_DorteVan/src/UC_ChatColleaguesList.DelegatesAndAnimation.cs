/*
 * Part of the UC_ChatColleaguesList control: declares its delegate types and two lock objects, and
 * animates the people panel open, swapping the arrow images once the animation completes. It also
 * rebinds the people and team list views to their tables' default views and detaches the master
 * list's change handlers. Every method here catches exceptions and logs them through
 * Helper.WriteToLogFile without rethrowing. The file also defines TemplateSelector, which picks a
 * data template from a file path held in the bound item.
 */
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Newtonsoft.Json;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : UserControl
    {
        #region delegate

        private delegate void UpdateChatColleagueUIDelegate();
        private delegate void UpdateNotificationUIDelegate();

        /// <summary>
        /// Both lock objects are static, so every instance of the control shares the same two
        /// locks.
        /// </summary>
        private static readonly object _lockerObj1 = new object();
        private static readonly object _lockerObj2 = new object();
        #endregion


        #region delegates
        public delegate void UpdaterDelegate();
        public delegate void UpdaterDelegateDatacontext(Boolean IsinSearch);
        #endregion
        #region Event Handlers
        public delegate void ColleaguesListFetched(Object sender, string args);

        public delegate void OutlookContactsCompletedHandler(Object sender, EventArgs e);

        public delegate void CustomChatTeamCompletedHandler(Object sender, EventArgs e);
        #endregion
        /// <summary>
        /// Collapses the people panel, then points the team arrow down and the people arrow right,
        /// the reverse of myStoryboardEnable_Completed.
        /// </summary>
        private void myStoryboard_Completed(object sender, EventArgs e)//added to show team list expanded
        {
            try
            {
                ExpanderPeople.Visibility = Visibility.Collapsed;
                imgTeam.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/DownArrow.png", UriKind.Absolute));
                imgPeople.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/RightArrow.png", UriKind.Absolute));

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("myStoryboard_Completed " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }
        public void EnablePeopleTabAnimation()
        {
            try
            {
                // Below 10 pixels of height nothing is animated and the arrows keep their current
                // images.
                if (this.ActualHeight > 10)
                {
                    double dblHeight = 0;
                    // The target height is the control's height minus 70, so an ActualHeight of
                    // 400 animates to 330.
                    dblHeight = this.ActualHeight - 70;
                    if (brdInvite.Visibility == System.Windows.Visibility.Visible && brdInvite != null && brdInvite.ActualHeight != double.NaN)
                    {
                        // With the invite border shown, the target is instead the people list
                        // view's Height minus the border's height, e.g. 330 - 50 = 280.
                        dblHeight = colleagueListView_People.Height - brdInvite.ActualHeight;
                    }

                    // FillBehavior.Stop drops the animated value when the 150 ms run ends, so
                    // Height returns to its base value after the expand effect.
                    DoubleAnimation anim_down = new DoubleAnimation
                    {
                        From = 0,
                        To = dblHeight,
                        Duration = new Duration(TimeSpan.FromMilliseconds(150)),
                        FillBehavior = FillBehavior.Stop
                    };

                    // The target is given by name, so "ExpanderPeople" must resolve in the
                    // namescope of the element passed to Begin.
                    Storyboard.SetTargetName(anim_down, "ExpanderPeople");
                    Storyboard.SetTargetProperty(anim_down, new PropertyPath(Grid.HeightProperty));

                    Storyboard storyboard = new Storyboard();
                    storyboard.Children.Add(anim_down);
                    // The arrow images swap only after the animation finishes, not when it starts.
                    storyboard.Completed += new EventHandler(myStoryboardEnable_Completed);

                    storyboard.Begin(ExpanderPeople);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EnablePeopleTabAnimation " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }
        private void myStoryboardEnable_Completed(object sender, EventArgs e)
        {
            try
            {
                imgPeople.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/DownArrow.png", UriKind.Absolute));
                imgTeam.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/RightArrow.png", UriKind.Absolute));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("myStoryboardEnable_Completed " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }
        /// <summary>
        /// Each list view is rebound to its own table's DefaultView, and each binding is skipped on
        /// its own when either side is null.
        /// </summary>
        internal void RefreshListviews_ItemSource()
        {
            try
            {
                if (peopleTable!=null && colleagueListView_People!=null)
                {
                    colleagueListView_People.ItemsSource = peopleTable.DefaultView;
                }
                if (teamTable!=null && colleagueListView_Team!=null)
                {
                    colleagueListView_Team.ItemsSource = teamTable.DefaultView;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshListviews " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }
        /// <summary>
        /// Detaches both change handlers from the master list. Removing a handler that was never
        /// attached does nothing, and a null master list ends in a logged exception.
        /// </summary>
        internal void Changes_People_Team_Table()
        {
            try
            {
                chatColleagueMasterList.ColumnChanged -= chatColleagueMasterList_ColumnChanged;
                chatColleagueMasterList.RowChanged -= chatColleagueMasterList_RowChanged;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Changes_People_Team_Table " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }
    }
    public class TemplateSelector : DataTemplateSelector
    {
        public DataTemplate ColleagueViewDataTemplate { get; set; }
        public DataTemplate OtherDomainOutlookViewDataTemplate { get; set; }
        public DataTemplate SameDomainOutlookViewDataTemplate { get; set; }

        /// <summary>
        /// The item is cast to string, so a non-string item throws InvalidCastException. A null
        /// path gives a null extension and fails File.Exists, so it falls to the second template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            string path = (string)item;
            string extension = System.IO.Path.GetExtension(path);

            // The ".jpg" comparison is case-sensitive, so "photo.JPG" or a ".jpeg" file gets
            // OtherDomainOutlookViewDataTemplate even when the file exists.
            if ((System.IO.File.Exists(path)) && (extension == ".jpg"))
            {
                return ColleagueViewDataTemplate;
            }
            else
            {
                return OtherDomainOutlookViewDataTemplate;
            }

        }
    }
}

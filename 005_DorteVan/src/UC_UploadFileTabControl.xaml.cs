/*
 * A status row for one upload. It shows the source file's name and size and the destination
 * folder, and its progress bar maximum is sized to the file. The constructor that takes a
 * MainFrame and an UploadFilesorFolderList fills these values by reading the source file's length
 * from disk. Icon images are loaded per instance from application pack URIs. IsFileorDirectory and
 * SetFolderorFilesImage choose between a folder icon, an icon picked by file extension, and a
 * generic file icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.IO;
using SeldaTra;
using System.Windows.Media.Imaging;


namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_UploadFileTabControl.xaml
    /// </summary>
    public partial class UC_UploadFileTabControl : UserControl
    {
        private MainFrame mobjMainFrameControl;
        public MainFrame MainFrameControl
        {
            get
            {
                return mobjMainFrameControl;
            }
            set
            {
                mobjMainFrameControl = value;
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these images are loaded every
        /// time an instance is created.
        /// </summary>
        BitmapImage Uploadimage = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/upload_menu.png", UriKind.Absolute);
        BitmapImage Imageclose = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Attachment_Close.png", UriKind.Absolute);
        BitmapImage imgCancelled = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/upload_cancel.png", UriKind.Absolute);
        BitmapImage Imagedone = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Done.png", UriKind.Absolute);
        BitmapImage imgFile = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Upload_files.png", UriKind.Absolute);
        BitmapImage imgfolder = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/folder.png", UriKind.Absolute);

        public UC_UploadFileTabControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Supplies the source file path and destination folder name shown in the row.
        /// </summary>
        public UploadFilesorFolderList Uploadfileordirpaths;

        public UC_UploadFileTabControl(MainFrame MainFrameControl, UploadFilesorFolderList Uploadfileordirpaths)
            : this()
        {
            this.MainFrameControl = MainFrameControl;
            this.Uploadfileordirpaths = Uploadfileordirpaths;
            // The XAML's initial text is prefixed to the destination folder name. The tooltip
            // captures this combined text before StatusbarInitialize replaces Text, so it keeps
            // the destination while the label shows the file name.
            txtStatus.Text = txtStatus.Text + Uploadfileordirpaths.DestiFoldername;
            txtStatus.ToolTip = txtStatus.Text;
            // FileInfo.Length throws if the source file does not exist. For a 2,048-byte file, the
            // bar's Maximum becomes 2048 and Helper.GetFileSize formats the size text.
            StatusbarInitialize(new FileInfo(Uploadfileordirpaths.Uploadsrcfilepath).Length, System.IO.Path.GetFileName( Uploadfileordirpaths.Uploadsrcfilepath), Helper.GetFileSize(new FileInfo(Uploadfileordirpaths.Uploadsrcfilepath).Length),Uploadfileordirpaths.DestiFoldername);
        }
        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private BitmapImage SetFolderorFilesImage(string Filepath)
        {
            // For a file, the extension is passed without its dot; for example, "report.pdf" gives
            // "pdf" to the icon helper.
            if (IsFileorDirectory(Filepath))
            {
                return imgfolder;
            }
            else
            {
                BitmapImage fileImage = Helper.GetBitmapImage(@"pack://application:,,,/Resources/Common/" + Helper.GetFileIconFromExtension_Downloadfiles(System.IO.Path.GetExtension(Filepath).TrimStart('.'),false), UriKind.Absolute);
                // A null result from GetBitmapImage falls back to the generic file image.
                if (fileImage == null)
                    return imgFile;
                else
                    return fileImage;
            }
        }

        private void StatusbarInitialize(long progrsspermax, string statusText,string Totalsize,string Foldername)
        {
            imgClose.Visibility = Visibility.Visible;
            imgClose.Source = Imageclose;
            // Progress units are bytes of the source file.
            prgBarStatus1.Maximum = progrsspermax;
            prgBarStatus1.Foreground = (SolidColorBrush)this.FindResource("PBInProgress");
            txtStatus.Text = txtStatus.GetDottedPath(statusText);
            // The size is shown after a " - " separator, next to the file name.
            txtStatus_FileSize.Text = " - " + Totalsize;
        }

        public bool IsFileorDirectory(string Filepath)
        {
            try
            {
                // GetAttributes throws for a missing or inaccessible path; the exception is logged
                // and false is returned, so such a path is treated as a file.
                FileAttributes attr = File.GetAttributes(Filepath);
                // FileAttributes is a flags value, so a masked test is needed; for example,
                // Directory combined with ReadOnly still returns true.
                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                    return true;
                else
                    return false;
            }
            catch (Exception ex) { Helper.WriteToLogFile("IsFileorDirectory Ex_::" + ex.Message); }
            return false;
        }
    }
}

using System.Windows;

namespace DorteVan
{
    #region UploadFileInfoWindow
    /// <summary>
    /// UploadFileInfoWindow.xaml에 대한 상호 작용 논리입니다.
    /// </summary>
    public partial class UploadFileInfoWindow : Window
    {
        #region UploadFileInfoWindow - 생성자 
        /// <summary>
        /// 업로드 화면 생성
        /// </summary>
        public UploadFileInfoWindow()
        {
            // InitializeComponent loads the XAML and wires btnClose's Click to btnClose_Click, so
            // it must run before any named element such as gridButton or btnClose is used.
            InitializeComponent();            
        }
        #endregion 생성자

        #region UploadFileInfoWindow - 창닫기 버튼 리스너
        /// <summary>
        /// 창닫기 버튼 리스너
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // 윈도우창 종료
            this.Close();            
        }
        #endregion 창닫기 버튼 리스너
    }
    #endregion UploadFileInfoWindow
}

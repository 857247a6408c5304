/*
 * Holds one file entry's identifying values as plain auto-properties, with no change notification,
 * alongside a reference to the main frame.
 */
using SeldaTra;
using System;
using System.Text.RegularExpressions; // Regex
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
	/// <summary>
	/// Interaction logic for UC_FileListViewItem.xaml
	/// </summary>
	public partial class UC_FileListViewItem : UserControl
	{
		/// <summary>
		/// Stored only so owners can reach the main frame through MainFrameControl.
		/// </summary>
		private MainFrame mobjMainFrameControl;
		public MainFrame MainFrameControl
		{
			get { return mobjMainFrameControl; }
			set { mobjMainFrameControl = value; }
		}

		#region "Properties"

		public string Type { set; get; }

		public string ID { set; get; }

		public string ShortURL { set; get; }

		public string Name { set; get; }

		public string FileSize { set; get; }

		#endregion

		#region "Constructor"

		public UC_FileListViewItem()
		{
			this.InitializeComponent();
		}

		#endregion
	}
}

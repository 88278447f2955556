using System;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace VideoMizer {
	/// <summary>
	/// The warning shown when the processor is fully loaded while the previews play.
	/// </summary>
	public partial class wndAddResolution : Window {
		public wndAddResolution() {
			this.InitializeComponent();

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(AppDomain.CurrentDomain.BaseDirectory + "VideoMizer.xml");
			txtMessage.Text = doc.DocumentElement.SelectSingleNode("/VideoMizer/Messages/@TXT_CPU_FULL").Value;
		}

		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			this.DragMove();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}
	}
}

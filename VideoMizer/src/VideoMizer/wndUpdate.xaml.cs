/*
 * Runs the update dialog. Its texts come from attributes under /VideoMizer/Update in
 * VideoMizer.xml in the application folder. The first constructor goes straight to offering a
 * download. The second picks the text and buttons from the remaining days and the update state.
 * Download fetches the update URL with a WebClient into a temp file and shows progress on the UI
 * thread. On completion the dialog closes with true, or on error shows the message and lets the
 * user retry. Cancel and close stop a running download and close with false, and a flag makes the
 * later completion event do nothing.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Xml;

namespace VideoMizer {
	/// <summary>
	/// Interaction logic for wndUpdate.xaml
	/// </summary>
	public partial class wndUpdate : Window {
		/// <summary>
		/// Public so the caller can find the downloaded file; the same path is used on each
		/// download.
		/// </summary>
		public string m_sTempUpdatePath = System.IO.Path.GetTempPath() + "iConvertUpdate.exe";

		private string m_sUpdateUrl;
		private WebClient downloadClient = null;
		/// <summary>
		/// Set by cancel before CancelAsync, because the cancelled download still raises its
		/// completion event after the dialog has been closed.
		/// </summary>
		private bool bCanceled = false;

		// ####################################################################################################################
		// #####
		// #####	Constructor
		// #####
		public wndUpdate(string sUpdateUrl, int nRemainingUpdateDays) {
			this.InitializeComponent();

			// Set the remaining days to update
			txtUpdateDays.Text = nRemainingUpdateDays.ToString();

			string xmlDoc;

			xmlDoc = AppDomain.CurrentDomain.BaseDirectory;
			xmlDoc += "VideoMizer.xml";

			XmlDocument doc = new XmlDocument();
			// With no resolver, external resources referenced by the XML are not fetched during
			// Load.
			doc.XmlResolver = null;
			doc.Load(xmlDoc);
			XmlElement documentElement = doc.DocumentElement;
			XmlNode selectAt;

			m_sUpdateUrl = sUpdateUrl;

			selectAt = documentElement.SelectSingleNode("/VideoMizer/Update/@UPDATE_TXT_NEWUPDATE");
			// A missing attribute makes SelectSingleNode return null, and reading Value then
			// throws.
			txtUpdateInfo.Text = selectAt.Value;

			btnOK.Visibility = Visibility.Collapsed;
			btnDownload.Visibility = Visibility.Visible;

			// The days text is filled in, but this panel stays hidden in this variant.
			stackUpdateDays.Visibility = Visibility.Hidden;
		}

		public wndUpdate(string sUpdateUrl, int nRemainingUpdateDays, Window1.UpdateState updateState) {
			this.InitializeComponent();

			stackUpdateDays.Visibility = Visibility.Hidden;

			string xmlDoc;

			xmlDoc = AppDomain.CurrentDomain.BaseDirectory;
			xmlDoc += "VideoMizer.xml";

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(xmlDoc);
			XmlElement documentElement = doc.DocumentElement;
			XmlNode selectAt;

			selectAt = documentElement.SelectSingleNode("/VideoMizer/Update/@UPDATE_TXT_CONNECTING");
			txtUpdateInfo.Text = selectAt.Value;

			txtUpdateDays.Text = nRemainingUpdateDays.ToString();

			// Zero remaining days shows the not-found text with only OK, whatever updateState
			// says.
			if(nRemainingUpdateDays == 0) {
				selectAt = documentElement.SelectSingleNode("/VideoMizer/Update/@UPDATE_TXT_NOTFOUND");
				txtUpdateInfo.Text = selectAt.Value;

				btnOK.Visibility = Visibility.Visible;
				btnDownload.Visibility = Visibility.Collapsed;
				btnCancel.Visibility = Visibility.Collapsed;
			} else { 
				// A state not listed here keeps the connecting text and the buttons as the XAML
				// declares them.
				switch(updateState) {
					case Window1.UpdateState.NoVersionFound: {
						selectAt = documentElement.SelectSingleNode("/VideoMizer/Update/@UPDATE_TXT_NOTFOUND");
						txtUpdateInfo.Text = selectAt.Value;

						btnOK.Visibility = Visibility.Visible;
						btnDownload.Visibility = Visibility.Collapsed;
						btnCancel.Visibility = Visibility.Collapsed;
						break;
					}
					case Window1.UpdateState.NoNewVersionFound: {
						selectAt = documentElement.SelectSingleNode("/VideoMizer/Update/@UPDATE_TXT_NOUPDATE");
						txtUpdateInfo.Text = selectAt.Value;

						btnOK.Visibility = Visibility.Visible;
						btnDownload.Visibility = Visibility.Collapsed;
						btnCancel.Visibility = Visibility.Collapsed;
						break;
					}
					case Window1.UpdateState.NewVersionFound: {
						// The URL is stored only here, where the download button is made visible;
						// the other cases collapse that button.
						m_sUpdateUrl = sUpdateUrl;

						selectAt = documentElement.SelectSingleNode("/VideoMizer/Update/@UPDATE_TXT_NEWUPDATE");
						txtUpdateInfo.Text = selectAt.Value;

						btnOK.Visibility = Visibility.Collapsed;
						btnDownload.Visibility = Visibility.Visible;
						btnCancel.Visibility = Visibility.Visible;
						break;
					}
				}
			}
		}

		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			this.DragMove();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e) {
			this.DialogResult = false;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e) {
			bCanceled = true;

			if(downloadClient != null) {
				try {
					downloadClient.CancelAsync();
				} catch {}
			}

			this.DialogResult = false;
		}

		private void btnDownload_Click(object sender, RoutedEventArgs e) {
			string xmlDoc;

			xmlDoc = AppDomain.CurrentDomain.BaseDirectory;
			xmlDoc += "VideoMizer.xml";

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(xmlDoc);
			XmlElement documentElement = doc.DocumentElement;
			XmlNode selectAt;

			selectAt = documentElement.SelectSingleNode("/VideoMizer/Update/@UPDATE_TXT_UPDATE");
			txtUpdateInfo.Text = selectAt.Value;

			// Throws if m_sUpdateUrl is null or not an absolute URI.
			Uri uri = new Uri(m_sUpdateUrl);

			downloadClient = new WebClient();
			progDownload.Visibility = Visibility.Visible;
			progDownload.Value = 0;
			// Handlers are attached before the download starts so no progress or completion event
			// is missed.
			downloadClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(updateProductProgressCallback);
			downloadClient.DownloadFileCompleted += new AsyncCompletedEventHandler(updateProductDownloadCompletedCallback);
			downloadClient.DownloadFileAsync(uri, m_sTempUpdatePath);

			// Blocks a second concurrent download; the completion callback enables the button
			// again.
			btnDownload.IsEnabled = false;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e) {
			// Closing the window behaves like cancel, including stopping a running download.
			btnCancel_Click(sender, e);
		}

		private void updateProductProgressCallback(object sender, DownloadProgressChangedEventArgs e) {
			// Progress events may arrive off the UI thread; in that case the method queues itself
			// on the progress bar's dispatcher and runs again there.
			if(progDownload.CheckAccess()) {
				progDownload.Value = e.ProgressPercentage;
			} else {
				this.progDownload.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DownloadProgressChangedEventHandler(updateProductProgressCallback), sender, e);
			}
		}

		private void updateProductDownloadCompletedCallback(object sender, AsyncCompletedEventArgs e) {
			if(bCanceled) return;

			btnDownload.IsEnabled = true;
			// A failed download stays in the window with its reason, and may be tried again.
			if(e.Error != null) {
				txtUpdateInfo.Text = e.Error.Message;
				return;
			}
			// A finished download without error closes the dialog with true.
			this.DialogResult = true;
		}
	}
}

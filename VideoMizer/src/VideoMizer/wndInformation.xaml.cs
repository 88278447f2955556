/*
 * Fills an information dialog from either a video file item or a DVD item. The dialog shows the
 * cover, format, size, date, frame rate, duration, rates and source path. If both items are given,
 * the DVD values are written last and replace the file values. A cover that cannot be loaded falls
 * back to a packaged placeholder image. Close and cancel both end the dialog with a false result.
 * Open-folder shows the directory of the displayed source path in Explorer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Media.Imaging;

namespace VideoMizer {
	/// <summary>
	/// Interaction logic for wndInformation.xaml
	/// </summary>
	public partial class wndInformation : Window {
		// ####################################################################################################################
		// #####
		// #####	Constructor
		// #####
		public wndInformation(VideoFileListData.VideoFileListItem pitem, VideoDVDListData.VideoDVDListItem dvditem) {
			this.InitializeComponent();

			if(pitem != null) {
				// Set the thumbnail
				try {
					// A null or non-absolute CoverLink makes the Uri constructor throw, which
					// lands in the catch and shows the placeholder.
					imgCover.Source = new BitmapImage(new Uri(pitem.CoverLink));
				} catch {
					imgCover.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Main/no_preview.png"));
				}

				// Set the information text
				txtInfoTitle.Text = pitem.FileName;
				txtInfoFormat.Text = pitem.FileFormat;
				txtInfoResolution.Text = pitem.FileScreensize;
				txtInfoFilesize.Text = pitem.FileSize;
				txtInfoCaptureDate.Text = pitem.FileDateLastChanged;
				txtInfoFPS.Text = pitem.FileFramerate;
				txtInfoDuration.Text = pitem.FileDuration;
				txtInfoVideorate.Text = pitem.VideoRate;
				txtInfoAudiorate.Text = pitem.AudioRate;
				txtSourcePath.Text = pitem.FileLink;
			}

			if(dvditem != null) {
				// Set the thumbnail
				try {
					imgCover.Source = new BitmapImage(new Uri(dvditem.CoverLink));
				} catch {
					imgCover.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Main/no_preview.png"));
				}

				// Set the information text
				txtInfoTitle.Text = dvditem.FileName;
				// DVD items carry no format, size, date or rate data, so fixed texts are shown
				// instead.
				txtInfoFormat.Text = "DVD";
				txtInfoResolution.Text = dvditem.FileScreensize;
				txtInfoFilesize.Text = "-";
				txtInfoCaptureDate.Text = "-";
				txtInfoFPS.Text = dvditem.FileFramerate;
				txtInfoDuration.Text = dvditem.FileDuration;
				txtInfoVideorate.Text = "6200 kbps";
				txtInfoAudiorate.Text = "384 kbps";
				txtSourcePath.Text = dvditem.FileLink;
			}
		}

		private void btnClose_Click(object sender, RoutedEventArgs e) {
			this.DialogResult = false;
		}

		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			this.DragMove();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e) {
			this.DialogResult = false;
		}

		private void btnOpenFolder_Click(object sender, RoutedEventArgs e) {
			// Cuts the path at its last backslash, so "C:\Videos\a.avi" opens "C:\Videos", quoted
			// for spaces; a path without a backslash gives -1, which Remove rejects with an
			// exception.
			System.Diagnostics.Process.Start("explorer", "\"" + txtSourcePath.Text.Remove(txtSourcePath.Text.LastIndexOf("\\")) + "\"");
		}
	}
}

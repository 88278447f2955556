/*
 * Shows a message text in a draggable window with a close button and an OK button, which
 * HideButtons can hide. Close gives a false dialog result and OK gives true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace VideoMizer {
	/// <summary>
	/// Interaction logic for wndMessage.xaml
	/// </summary>
	public partial class wndMessage : Window {
		// ####################################################################################################################
		// #####
		// #####	Constructor
		// #####
		public wndMessage(string message) {
			this.InitializeComponent();

			// Set the message text
			txtMessage.Text = message;
		}
		
		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			this.DragMove();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e) {
			// Setting DialogResult throws when the window was opened with Show rather than
			// ShowDialog, so the catch just closes it.
			try {
				this.DialogResult = false;
			} catch {
				this.Close();
			}
		}

		private void btnAboutOK_Click(object sender, RoutedEventArgs e) {
			try {
				this.DialogResult = true;
			} catch {
				this.Close();
			}
		}

		public void HideButtons() {
			btnAboutOK.Visibility = Visibility.Hidden;
		}
	}
}

/*
 * Sets the window title and registry key from the assembly title, then on load starts the
 * converter before the settings, applies the single-view and maximized options, opens every
 * command-line argument that is an existing file, checks the licence and may offer an update.
 * CheckLicence sets bLicenceExpired, which chooses the title text, hides the buy button when
 * registered, and keeps the registration panel up while the licence is expired. Menu handlers
 * forward to converter handlers with null arguments and pick the DVD or file variant by which list
 * is visible.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;
using Microsoft.Win32;

namespace VideoMizer {
	/// <summary>
	/// The main window: it holds the converter and the settings screen, one shown at a time, its
	/// menu, and the registration panel that covers everything while the licence is expired.
	/// </summary>
	public partial class Window1 : Window {
		/// <summary>
		/// Tells wndUpdate the result of a check started from the menu.
		/// </summary>
		public enum UpdateState {
			NoVersionFound,
			NoNewVersionFound,
			NewVersionFound
		}

		public string g_sAppTitle;
		public string g_sAppRegKey;
		/// <summary>
		/// When true at load, Window_Loaded switches the converter to compare view.
		/// </summary>
		public bool g_bUseSingleViewOnly = false;
		/// <summary>
		/// True on Windows 7 and later, which report version 6.1 or above.
		/// </summary>
		public bool g_bIsWindows7 = Environment.OSVersion.Version >= new Version(6, 1);
		/// <summary>
		/// True when the QuickTime key exists under HKLM; no value in it is read.
		/// </summary>
		public bool g_bQTFound = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Apple Computer, Inc.\\QuickTime") != null;

		/// <summary>
		/// Created by the first CheckLicence call and null until then.
		/// </summary>
		private RegSys regSys = null;
		/// <summary>
		/// Blocks the update check at load and keeps btnCloseRegister_Click from hiding the panel.
		/// </summary>
		private bool bLicenceExpired = false;

		// ####################################################################################################################
		// #####
		// #####	Constructor
		// #####
		public Window1() {
			// Set before the controls are built, since they read both while they start.
			g_sAppTitle = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute))).Title;
			g_sAppRegKey = "Software\\Ralbevel Media\\" + g_sAppTitle;

			this.InitializeComponent();

			Title = g_sAppTitle;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			ucConvertVideo.InitControl();
			// The settings' dual-view handlers reach into the converter, so it starts second.
			ucSettings.InitControl();
			if(g_bUseSingleViewOnly) {
				mainMenu_CompareView_Click(null, null);
			}

			if(ucSettings.checkBoxStartMaximized.IsChecked == true) {
				WindowState = WindowState.Maximized;
			}

			// Index 0 is the program path, so the loop starts at 1; arguments that are not
			// existing files are skipped.
			string[] args = Environment.GetCommandLineArgs();
			for(int i = 1; i < args.Length; i++) {
				if(File.Exists(args[i])) {
					ucConvertVideo.OpenCmdFile(args[i]);
				}
			}

			// Runs after the files are opened, so for an expired licence ShowRegister hides the
			// video window they may have shown.
			CheckLicence();

			// Any failure while finding the address or showing the dialog is ignored, so startup
			// goes on.
			if(!bLicenceExpired && ucSettings.checkBoxAutoUpdate.IsChecked == true) {
				try {
					string sUrl = GetUpdateUrl();
					// A null or empty address means no new version, and no dialog is shown.
					if(!String.IsNullOrEmpty(sUrl)) {
						RunUpdate(new wndUpdate(sUrl, regSys.GetRemainingUpdateDays()));
					}
				} catch {}
			}
		}

		private void Window_Closing(object sender, CancelEventArgs e) {
			ucConvertVideo.CloseControl();
			ucSettings.CloseControl();
		}

		private void Window_LocationChanged(object sender, EventArgs e) {
			ucConvertVideo.mainWindow_LocationChanged(sender, e);
		}

		private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
			ucConvertVideo.mainWindow_SizeChanged(sender, e);
		}

		/// <summary>
		/// Loads VideoMizer.xml from the program folder on each call and returns the value of the
		/// node the XPath selects. A path that matches nothing throws a NullReferenceException.
		/// With a null resolver the loader fetches no external resources.
		/// </summary>
		private string GetText(string sPath) {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(AppDomain.CurrentDomain.BaseDirectory + "VideoMizer.xml");
			return doc.DocumentElement.SelectSingleNode(sPath).Value;
		}

		#region Licence

		/// <summary>
		/// Reads the licence state. An expired licence, or one that cannot be read, puts the
		/// registration panel over the whole window.
		/// </summary>
		private void CheckLicence() {
			// Starts as expired, so a failure to create RegSys or read its state leaves the panel
			// up.
			RegSys.RegStates state = RegSys.RegStates.FREEDEMO_EXPIRED;
			try {
				if(regSys == null) {
					regSys = new RegSys();
				}
				state = regSys.RegState;
			} catch {}

			// Only the two demo expiry states count as expired.
			bLicenceExpired = (state == RegSys.RegStates.FREEDEMO_EXPIRED) || (state == RegSys.RegStates.REGISTEREDDEMO_EXPIRED);

			if(state == RegSys.RegStates.REGISTERED) {
				ucConvertVideo.btnBuy.Visibility = Visibility.Collapsed;
				Title = g_sAppTitle;
			} else if(!bLicenceExpired) {
				// The text is a format string: {0} takes the remaining demo days and {1} the
				// overall days.
				Title = g_sAppTitle + " - " + String.Format(GetText("/VideoMizer/Register/@REG_TXT_DEMODAYS"), regSys.RemainingDemoDays, regSys.OverallDemoDays);
			} else {
				ShowRegister(GetText("/VideoMizer/Register/@REG_TXT_EXPIRED"));
			}
		}

		private void ShowRegister(string sText) {
			txtRegisterInfo.Text = sText;
			ucConvertVideo.HideVideoWindow();
			Register_Border.Visibility = Visibility.Visible;
		}

		private void mainMenu_Register_Click(object sender, RoutedEventArgs e) {
			ShowRegister("");
		}

		private void btnRegister_Click(object sender, RoutedEventArgs e) {
			// Stays INVALID when registerKey throws, so the invalid-key text is shown.
			RegSys.KeyType keyType = RegSys.KeyType.INVALID;
			try {
				keyType = regSys.registerKey(txtSerial.Text);
			} catch {}

			switch(keyType) {
				case RegSys.KeyType.FULLKEY:
					txtRegisterInfo.Text = GetText("/VideoMizer/Register/@REG_TXT_FULLKEY");
					break;
				case RegSys.KeyType.DEMOKEY:
					txtRegisterInfo.Text = GetText("/VideoMizer/Register/@REG_TXT_DEMOKEY");
					break;
				case RegSys.KeyType.ALREADY_DEMO:
					txtRegisterInfo.Text = GetText("/VideoMizer/Register/@REG_TXT_ALREADY_DEMO");
					// These two cases return, so the panel stays open and the licence is not read
					// again.
					return;
				default:
					txtRegisterInfo.Text = GetText("/VideoMizer/Register/@REG_TXT_INVALID");
					return;
			}

			// The panel is lifted only when the new key ends the expired state.
			string sText = txtRegisterInfo.Text;
			CheckLicence();
			// While the licence is still expired, CheckLicence's ShowRegister writes the expired
			// text, so the key result is put back.
			txtRegisterInfo.Text = sText;
			btnCloseRegister_Click(null, null);
		}

		private void btnCloseRegister_Click(object sender, RoutedEventArgs e) {
			// The panel cannot be closed while the licence is expired.
			if(bLicenceExpired) {
				return;
			}

			Register_Border.Visibility = Visibility.Collapsed;
			// The video window is shown again only when the converter reports it free.
			if(ucConvertVideo.IsVideoWindowFree()) {
				ucConvertVideo.ShowVideoWindow();
			}
		}

		public void btnBuyNow_Click(object sender, RoutedEventArgs e) {
			try {
				// Any failure to open the shop address is ignored.
				Process.Start(GetText("/VideoMizer/Links/@URL_SHOP"));
			} catch {}
		}

		#endregion

		#region Updates

		/// <summary>
		/// The update address is only known to the common licence component.
		/// </summary>
		private string GetUpdateUrl() {
			// The same day limits as RegSys.
			using(Ralbevel.Common.RegSys updateSys = new Ralbevel.Common.RegSys(7, 14)) {
				return updateSys.UpdateUrl;
			}
		}

		private void mainMenu_Update_Click(object sender, RoutedEventArgs e) {
			string sUrl = null;
			int nDays = 0;
			// Stays NoVersionFound when reading the days or the address throws; an empty address
			// gives NoNewVersionFound.
			UpdateState state = UpdateState.NoVersionFound;
			try {
				nDays = regSys.GetRemainingUpdateDays();
				sUrl = GetUpdateUrl();
				state = String.IsNullOrEmpty(sUrl) ? UpdateState.NoNewVersionFound : UpdateState.NewVersionFound;
			} catch {}

			// The dialog opens even after a failure, then with a null address and 0 days.
			RunUpdate(new wndUpdate(sUrl, nDays, state));
		}

		/// <summary>
		/// A finished download is started and the program closes for it.
		/// </summary>
		private void RunUpdate(wndUpdate wnd) {
			// Makes the main window the dialog's owner.
			wnd.Owner = this;
			if(wnd.ShowDialog() == true) {
				// The update is started before Close, so Window_Closing runs both controls'
				// CloseControl after the launch.
				Process.Start(wnd.m_sTempUpdatePath);
				Close();
			}
		}

		#endregion

		#region Menu

		/// <summary>
		/// The five entries that act on a list item are switched together.
		/// </summary>
		public void EnableMenuItems(bool bEnable) {
			mainMenu_Information.IsEnabled = bEnable;
			mainMenu_Cut.IsEnabled = bEnable;
			mainMenu_RotateLeft.IsEnabled = bEnable;
			mainMenu_RotateRight.IsEnabled = bEnable;
			mainMenu_Delete.IsEnabled = bEnable;
		}

		/// <summary>
		/// The visible list decides whether the Information and Delete entries use the DVD or the
		/// file handler.
		/// </summary>
		private bool IsDVDListShown() {
			return ucConvertVideo.listViewVideoDVD.Visibility == Visibility.Visible;
		}

		private void mainMenu_Open_Click(object sender, RoutedEventArgs e) {
			ucConvertVideo.btnOpenFile_Click(null, null);
		}

		private void mainMenu_Exit_Click(object sender, RoutedEventArgs e) {
			Close();
		}

		private void mainMenu_Information_Click(object sender, RoutedEventArgs e) {
			if(IsDVDListShown()) {
				ucConvertVideo.menuDVDInformation_Click(null, null);
			} else {
				ucConvertVideo.menuInformation_Click(null, null);
			}
		}

		private void mainMenu_Cut_Click(object sender, RoutedEventArgs e) {
			ucConvertVideo.btnCut_Click(null, null);
		}

		private void mainMenu_RotateLeft_Click(object sender, RoutedEventArgs e) {
			ucConvertVideo.btnEditRotateLeft_Click(null, null);
		}

		private void mainMenu_RotateRight_Click(object sender, RoutedEventArgs e) {
			ucConvertVideo.btnEditRotateRight_Click(null, null);
		}

		private void mainMenu_Delete_Click(object sender, RoutedEventArgs e) {
			if(IsDVDListShown()) {
				ucConvertVideo.DVDItemDelete_Click(null, null);
			} else {
				ucConvertVideo.menuDeleteItem_Click(null, null);
			}
		}

		private void mainMenu_CompareView_Click(object sender, RoutedEventArgs e) {
			// Calling the press handler and then the release handler acts like a click on the
			// converter's compare button.
			ucConvertVideo.btnViewCompare_PreviewMouseLeftButtonDown(null, null);
			ucConvertVideo.btnViewCompare_PreviewMouseLeftButtonUp(null, null);
		}

		private void mainMenu_DualView_Click(object sender, RoutedEventArgs e) {
			ucConvertVideo.btnViewDual_PreviewMouseLeftButtonDown(null, null);
			ucConvertVideo.btnViewDual_PreviewMouseLeftButtonUp(null, null);
		}

		/// <summary>
		/// The player videos are windows of their own that would stand over the settings, so they
		/// are hidden with the converter.
		/// </summary>
		private void mainMenu_Settings_Click(object sender, RoutedEventArgs e) {
			ucConvertVideo.HideVideoWindow();
			ucConvertVideo.Visibility = Visibility.Collapsed;
			ucSettings.Visibility = Visibility.Visible;
		}

		public void btnShowConvertVideo_Click(object sender, RoutedEventArgs e) {
			ucSettings.Visibility = Visibility.Collapsed;
			ucConvertVideo.Visibility = Visibility.Visible;
			if(ucConvertVideo.IsVideoWindowFree()) {
				ucConvertVideo.ShowVideoWindow();
			}
		}

		#endregion
	}
}

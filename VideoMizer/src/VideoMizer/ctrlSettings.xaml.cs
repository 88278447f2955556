/*
 * Lets the user view and change the application's settings, which are kept as per-user registry
 * values under the main window's key plus "\Settings". It also passes the dual-view choice to the
 * main window as it changes. InitControl picks a preview quality from the processor count, then
 * loads the controls from the registry in three groups, writing defaults for any group whose read
 * fails. btnSave_Click writes every control back, while cancelling just reloads from the registry;
 * both then call the main window's btnShowConvertVideo_Click. The preview slider's handler keeps
 * the public sPreviewProfileLink pointing at one of three XML files in the application directory.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;

namespace VideoMizer
{
    public partial class ctrlSettings : UserControl
    {
        /// <summary>
        /// Taken from Application.Current.MainWindow in the constructor; it supplies the registry
        /// key root and the controls and flags that this control updates.
        /// </summary>
        private Window1 mainWindow;

        /// <summary>
        /// False until InitControl first runs, so the dual-view Checked/Unchecked handlers ignore
        /// changes made while the XAML loads; once true, they also react to values loaded from the
        /// registry.
        /// </summary>
        private bool bAppInitialized;

        private string sPreviewProfilePath;
        /// <summary>
        /// Full path of the preview profile chosen by the slider; only
        /// previewQualitySlider_ValueChanged sets it, so it stays null until that handler has run
        /// with a value of 0, 1 or 2.
        /// </summary>
        public string sPreviewProfileLink;

        /// <summary>
        /// Read from Environment.ProcessorCount in InitControl, shown in txtCoreCount and used only
        /// to choose the preview default.
        /// </summary>
        private int iCoreCount;

        public ctrlSettings()
        {
            InitializeComponent();
            mainWindow = System.Windows.Application.Current.MainWindow as Window1;
        }

        public void InitControl()
        {
            // Set first so that loading AllowDualView below goes through the Checked/Unchecked
            // handlers and updates the main window.
            bAppInitialized = true;

            #region Get CPU Core Info

            iCoreCount = System.Environment.ProcessorCount;
            txtCoreCount.Text = iCoreCount.ToString();

            // One core selects the lowest preview quality and four or more select the highest;
            // with two or three cores the slider keeps its current value. A stored PreviewValue
            // read further down replaces this choice.
            if (iCoreCount <= 1)
            {
                previewQualitySlider.Value = 0;
            }

            if (iCoreCount >= 4)
            {
                previewQualitySlider.Value = 2;
            }

            #endregion

            #region Preview Preset Profiles

            sPreviewProfilePath = AppDomain.CurrentDomain.BaseDirectory;
         
            #endregion

            #region Read Registry Settings

            // CreateSubKey opens the key if it exists and creates it otherwise, so on a first run
            // the key is empty and the reads below fail into the catch blocks.
            string sRegKey = mainWindow.g_sAppRegKey + "\\Settings";
            RegistryKey masterKey = Registry.CurrentUser.CreateSubKey(sRegKey);

            // A missing value comes back null from GetValue and the int cast then throws, as does
            // a value of another type, sending the whole group to its catch.
            try
            {
                //General
                
                int intAutoMaximize = (int)masterKey.GetValue("AutoMaximize");
                checkBoxStartMaximized.IsChecked = IntToBool(intAutoMaximize);

                int intAutoUpdate = (int)masterKey.GetValue("AutoUpdate");
                checkBoxAutoUpdate.IsChecked = IntToBool(intAutoUpdate);

                //Convert

                int intCreateThumb = (int)masterKey.GetValue("CreateThumb");
                checkBoxThumbs.IsChecked = IntToBool(intCreateThumb);

                int intThumbValue = (int)masterKey.GetValue("ThumbValue");
                thumbSlider.Value = intThumbValue;
            }
            catch
            {
                // The catch writes every key of this group, including any already read above, and
                // leaves the controls as they are; slider-backed keys take the slider's current
                // value.
                masterKey.SetValue("AutoMaximize", 0, RegistryValueKind.DWord);
                masterKey.SetValue("AutoUpdate", 1, RegistryValueKind.DWord);
                masterKey.SetValue("CreateThumb", 1, RegistryValueKind.DWord);
                masterKey.SetValue("ThumbValue", (int)thumbSlider.Value, RegistryValueKind.DWord);
            }

            // Each group has its own try, so a failure here leaves the General and Convert values
            // read above in place.
            try
            {
                //View - Preview

                int intPreviewValue = (int)masterKey.GetValue("PreviewValue");
                // The stored value takes precedence over the core-count choice made at the top.
                previewQualitySlider.Value = intPreviewValue;

                int intCPUMessage = (int)masterKey.GetValue("CPUMessage");
                checkBoxCPUMessage.IsChecked = IntToBool(intCPUMessage);

                //View - Compare

                int intScrSingle = (int)masterKey.GetValue("ScrSingle");
                radioScrSingle.IsChecked = IntToBool(intScrSingle);

                int intScrEvery = (int)masterKey.GetValue("ScrEvery");
                radioScrEvery.IsChecked = IntToBool(intScrEvery);

                int intScrValue = (int)masterKey.GetValue("ScrValue");
                sliderScreenshot.Value = intScrValue;

                int intAllowDualView = (int)masterKey.GetValue("AllowDualView");
                // Because bAppInitialized is already true, a change of state here runs the Checked
                // or Unchecked handler, so the main window follows the stored setting.
                checkBoxAllowDualView.IsChecked = IntToBool(intAllowDualView);
            }
            catch
            {
                // On a first run this stores the core-count choice made above as the preview
                // value.
                masterKey.SetValue("PreviewValue", (int)previewQualitySlider.Value, RegistryValueKind.DWord);
                masterKey.SetValue("CPUMessage", 1, RegistryValueKind.DWord);
                masterKey.SetValue("ScrSingle", 1, RegistryValueKind.DWord);
                masterKey.SetValue("ScrEvery", 0, RegistryValueKind.DWord);
                masterKey.SetValue("ScrValue", (int)sliderScreenshot.Value, RegistryValueKind.DWord);
                masterKey.SetValue("AllowDualView", BoolToInt((bool)checkBoxAllowDualView.IsChecked), RegistryValueKind.DWord);
            }

            try
            {
                //Conversion

                int intAudioSignal = (int)masterKey.GetValue("AudioSignal");
                checkBoxAudioSignal.IsChecked = IntToBool(intAudioSignal);

                int intKeepDate = (int)masterKey.GetValue("KeepDate");
                checkBoxKeepDate.IsChecked = IntToBool(intKeepDate);

                int intAddNumber = (int)masterKey.GetValue("AddNumber");
                radioAddNumber.IsChecked = IntToBool(intAddNumber);

                int intAddCustom = (int)masterKey.GetValue("AddCustom");
                radioAddCustom.IsChecked = IntToBool(intAddCustom);

                int intKeepName = (int)masterKey.GetValue("KeepName");
                radioKeepName.IsChecked = IntToBool(intKeepName);

                // Unlike the int casts, casting null to string does not throw, so a missing
                // CustomString alone does not send this group to its catch.
                txtCustomString.Text = (string)masterKey.GetValue("CustomString");

                int intUseBlackBorder = (int)masterKey.GetValue("UseBlackBorder");
                radioUseBlackBorder.IsChecked = IntToBool(intUseBlackBorder);

                int intUseWhiteBorder = (int)masterKey.GetValue("UseWhiteBorder");
                radioUseWhiteBorder.IsChecked = IntToBool(intUseWhiteBorder);

                int intConvertOnly = (int)masterKey.GetValue("ConvertOnly");
                checkBoxConvertOnly.IsChecked = IntToBool(intConvertOnly);

                int intConvOnlyValue = (int)masterKey.GetValue("ConvOnlyValue");
                sliderConvert.Value = intConvOnlyValue;
            }
            catch
            {
                masterKey.SetValue("AudioSignal", 0, RegistryValueKind.DWord);
                masterKey.SetValue("KeepDate", 0, RegistryValueKind.DWord);
                masterKey.SetValue("AddNumber", 1, RegistryValueKind.DWord);
                masterKey.SetValue("AddCustom", 0, RegistryValueKind.DWord);
                masterKey.SetValue("KeepName", 0, RegistryValueKind.DWord);
                // Written without a value kind, so the text is stored as a string value rather
                // than a DWord.
                masterKey.SetValue("CustomString", txtCustomString.Text);
                masterKey.SetValue("UseBlackBorder", 1, RegistryValueKind.DWord);
                masterKey.SetValue("UseWhiteBorder", 0, RegistryValueKind.DWord);
                masterKey.SetValue("ConvertOnly", 0, RegistryValueKind.DWord);
                masterKey.SetValue("ConvOnlyValue", (int)sliderConvert.Value, RegistryValueKind.DWord);
            }
            masterKey.Close();
           
            #endregion
        }

        public void CloseControl()
        {
        }

        /// <summary>
        /// Any nonzero value counts as true, so a stored 2 checks the box just as 1 does.
        /// </summary>
        private bool IntToBool(int i)
        {
            if (i == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Inverse of IntToBool for the values this class writes: false becomes 0 and true becomes
        /// 1.
        /// </summary>
        private int BoolToInt(bool b)
        {
            if (b == false)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Nothing is written here. The stored values are read back into the controls, so a
        /// dual-view change that already reached the main window through the Checked/Unchecked
        /// handlers is undone with the rest.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Re-reads every group and also reapplies the core-count preview choice before the
            // stored value replaces it.
            InitControl();
            // Same follow-up as after saving, called with a null sender and null arguments.
            mainWindow.btnShowConvertVideo_Click(null, null);
        }

        public void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Same key as InitControl; CreateSubKey recreates it if it has been removed since.
            string sRegKey = mainWindow.g_sAppRegKey + "\\Settings";
            RegistryKey masterKey = Registry.CurrentUser.CreateSubKey(sRegKey);

            //General
            masterKey.SetValue("AutoMaximize", BoolToInt((bool)checkBoxStartMaximized.IsChecked), RegistryValueKind.DWord);
            masterKey.SetValue("AutoUpdate", BoolToInt((bool)checkBoxAutoUpdate.IsChecked), RegistryValueKind.DWord);

            masterKey.SetValue("CreateThumb", BoolToInt((bool)checkBoxThumbs.IsChecked), RegistryValueKind.DWord);
            masterKey.SetValue("ThumbValue", (int)thumbSlider.Value, RegistryValueKind.DWord);

            //View - Preview
            masterKey.SetValue("PreviewValue", (int)previewQualitySlider.Value, RegistryValueKind.DWord);

            masterKey.SetValue("CPUMessage", BoolToInt((bool)checkBoxCPUMessage.IsChecked), RegistryValueKind.DWord);

            //View - Compare
            if (radioScrSingle.IsChecked == true)
            {
                // ScrSingle and ScrEvery are stored as separate 0/1 values rather than as one
                // choice index, matching how InitControl reads them back one by one; the naming
                // options and the border options below follow the same pattern.
                masterKey.SetValue("ScrSingle", 1, RegistryValueKind.DWord);
            }
            else
            {
                masterKey.SetValue("ScrSingle", 0, RegistryValueKind.DWord);
            }

            if (radioScrEvery.IsChecked == true)
            {
                masterKey.SetValue("ScrEvery", 1, RegistryValueKind.DWord);
            }
            else
            {
                masterKey.SetValue("ScrEvery", 0, RegistryValueKind.DWord);
            }

            masterKey.SetValue("ScrValue", (int)sliderScreenshot.Value, RegistryValueKind.DWord);

            masterKey.SetValue("AllowDualView", BoolToInt((bool)checkBoxAllowDualView.IsChecked), RegistryValueKind.DWord);

            //Conversion
            masterKey.SetValue("AudioSignal", BoolToInt((bool)checkBoxAudioSignal.IsChecked), RegistryValueKind.DWord);
            masterKey.SetValue("KeepDate", BoolToInt((bool)checkBoxKeepDate.IsChecked), RegistryValueKind.DWord);
            if (radioAddNumber.IsChecked == true)
            {
                masterKey.SetValue("AddNumber", 1, RegistryValueKind.DWord);
            }
            else
            {
                masterKey.SetValue("AddNumber", 0, RegistryValueKind.DWord);
            }

            if (radioAddCustom.IsChecked == true)
            {
                masterKey.SetValue("AddCustom", 1, RegistryValueKind.DWord);
            }
            else
            {
                masterKey.SetValue("AddCustom", 0, RegistryValueKind.DWord);
            }

            if (radioKeepName.IsChecked == true)
            {
                masterKey.SetValue("KeepName", 1, RegistryValueKind.DWord);
            }
            else
            {
                masterKey.SetValue("KeepName", 0, RegistryValueKind.DWord);
            }

            // Stored as a string value, matching the string cast in InitControl.
            masterKey.SetValue("CustomString", txtCustomString.Text);

            if (radioUseBlackBorder.IsChecked == true)
            {
                masterKey.SetValue("UseBlackBorder", 1, RegistryValueKind.DWord);
            }
            else
            {
                masterKey.SetValue("UseBlackBorder", 0, RegistryValueKind.DWord);
            }

            if (radioUseWhiteBorder.IsChecked == true)
            {
                masterKey.SetValue("UseWhiteBorder", 1, RegistryValueKind.DWord);
            }
            else
            {
                masterKey.SetValue("UseWhiteBorder", 0, RegistryValueKind.DWord);
            }

            masterKey.SetValue("ConvertOnly", BoolToInt((bool)checkBoxConvertOnly.IsChecked), RegistryValueKind.DWord);
            masterKey.SetValue("ConvOnlyValue", (int)sliderConvert.Value, RegistryValueKind.DWord);
            masterKey.Close();
            
            // Same call the cancel handler makes after reloading.
            mainWindow.btnShowConvertVideo_Click(null, null);
        }

        private void previewQualitySlider_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Re-read here so the path does not depend on InitControl having run first.
            sPreviewProfilePath = AppDomain.CurrentDomain.BaseDirectory;
                     
            // Only the exact values 0, 1 and 2 match. For example, a value of 2 gives the base
            // directory followed by preview_3.xml, while any other value, such as 1.5, leaves the
            // previous link in place.
            if (previewQualitySlider.Value == 0)
            {
                sPreviewProfileLink = sPreviewProfilePath + "preview_1.xml";
            }

            if (previewQualitySlider.Value == 1)
            {
                sPreviewProfileLink = sPreviewProfilePath + "preview_2.xml";
            }

            if (previewQualitySlider.Value == 2)
            {
                sPreviewProfileLink = sPreviewProfilePath + "preview_3.xml";
            }
        }

        /// <summary>
        /// Preview events run before the click toggles the box, so IsChecked still holds the old
        /// state. The press is passed to the compare button of ucConvertVideo only when the user is
        /// about to clear dual view.
        /// </summary>
        private void checkBoxAllowDualView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (checkBoxAllowDualView.IsChecked == true)
            {
                mainWindow.ucConvertVideo.btnViewCompare_PreviewMouseLeftButtonDown(null, null);
            }
        }

        /// <summary>
        /// Matching release for the press forwarded above, under the same check on the pre-click
        /// state.
        /// </summary>
        private void checkBoxAllowDualView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (checkBoxAllowDualView.IsChecked == true)
            {
                mainWindow.ucConvertVideo.btnViewCompare_PreviewMouseLeftButtonUp(null, null);
            }
        }

        /// <summary>
        /// Lifts the single-view restriction on the main window and re-enables its dual-view button
        /// and menu item at full opacity.
        /// </summary>
        private void checkBoxAllowDualView_Checked(object sender, RoutedEventArgs e)
        {
            if (!bAppInitialized)
            {
                return;
            }

            mainWindow.g_bUseSingleViewOnly = false;
            mainWindow.ucConvertVideo.btnViewDual.IsEnabled = true;
            mainWindow.mainMenu_DualView.IsEnabled = true;
            mainWindow.ucConvertVideo.btnViewDual.Opacity = 1.0;
            mainWindow.mainMenu_DualView.Opacity = 1.0;
        }

        /// <summary>
        /// Reverse of the Checked handler: forces single view and disables the dual-view button and
        /// menu item, dimming them to half opacity.
        /// </summary>
        private void checkBoxAllowDualView_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!bAppInitialized)
            {
                return;
            }

            mainWindow.g_bUseSingleViewOnly = true;
            mainWindow.ucConvertVideo.btnViewDual.IsEnabled = false;
            mainWindow.mainMenu_DualView.IsEnabled = false;
            mainWindow.ucConvertVideo.btnViewDual.Opacity = 0.5;
            mainWindow.mainMenu_DualView.Opacity = 0.5;
        }
       
    }
}

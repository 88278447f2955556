/*
 * Manages the convert-video control's enhancement settings and the adding of video files to its
 * file list. Each global enhance handler that acts calls EnhanceInformation, which rebuilds the
 * summary text from the language file VideoMizer.xml, and then EnhancePlayer, which reopens the
 * two mini players on the selected row with the chosen settings. The per-row "single" handlers
 * write slider and checkbox values onto the selected item of the list that eSourceType names, and
 * EnhancePlayer lets an item marked IsSingleSelect replace the global values. Files arrive from
 * the open-file dialog, a folder scan, a drop or OpenCmdFile, and every path goes through
 * addVideoFile before it is added to the file list's ObservableCollection. Most handlers do
 * nothing until bAppInitialized is set, and bFILESelectionChanged and bDVDSelectionChanged decide
 * whether the playback position is kept when the players are reopened.
 */
#pragma warning disable 1591

namespace VideoMizer {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using System.Collections.ObjectModel;
    using System.Resources;
    using System.Data;
    using System.IO;
    using System.Windows.Interop;
    using System.Xml;
    
    
    /// <summary>
    /// ctrlConvertVideo
    /// </summary>
    public partial class ctrlConvertVideo : System.Windows.Controls.UserControl {

        /// <summary>
        /// The list that eSourceType names, whose selected row the per-row handlers change.
        /// </summary>
        private ListView SourceListView() {
            // Any eSourceType other than SOURCE_TYPE_FILE selects the DVD list, so the per-row
            // handlers never need a third case.
            return (this.eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE) ? this.listViewVideoFiles : this.listViewVideoDVD;
        }

        /// <summary>
        /// Shows the per-row panel and the rectangle over the optimize area, then copies all four
        /// current single controls onto the selected row and sets IsSingleSelect. That flag is what
        /// makes EnhancePlayer use the row's values instead of the global ones.
        /// </summary>
        private void checkEnhanceSingle_Checked(object sender, System.Windows.RoutedEventArgs e) {
            // The visibility changes come before the guards, so the panel appears even when no row
            // is selected or the list is empty.
            this.stackEnhanceSingle.Visibility = Visibility.Visible;
            this.rectHideOptimize.Visibility = Visibility.Visible;
            int index = -1;
            // If reading the selection throws, the handler returns quietly and leaves the row
            // unchanged.
            try {
                index = this.SourceListView().SelectedIndex;
            } catch {
                return;
            }
            if ((index < 0)) {
                return;
            }
            if ((this.SourceListView().Items.Count <= 0)) {
                return;
            }
            // While bSelectionSingleChanged is set, the row is not written and the players are not
            // reopened.
            if (this.bSelectionSingleChanged) {
                return;
            }
            if ((this.eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)) {
                // The list view's SelectedIndex is used directly as an index into ItemsSource,
                // which assumes the view shows the collection in its own order. IsChecked.Value
                // below needs each checkbox to have a non-null state.
                VideoFileListData.VideoFileListItem item = (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[index];
                item.IsSingleSelect = true;
                // The cast truncates the slider value, so 57.8 is stored as 57.
                item.SingleEnhanceValue = ((int)(this.qualitySliderSingle.Value));
                item.AutoColorSingle = this.checkAutoColorSingle.IsChecked.Value;
                item.HDRSingle = this.checkHDRSingle.IsChecked.Value;
            }
            else {
                VideoDVDListData.VideoDVDListItem item = (this.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>)[index];
                item.IsSingleSelect = true;
                item.SingleEnhanceValue = ((int)(this.qualitySliderSingle.Value));
                item.AutoColorSingle = this.checkAutoColorSingle.IsChecked.Value;
                item.HDRSingle = this.checkHDRSingle.IsChecked.Value;
            }
            this.EnhancePlayer();
        }
        
        /// <summary>
        /// Left empty. Slider changes reach the row only through the mouse-up and arrow-key
        /// handlers, so the players are not reopened on every intermediate value.
        /// </summary>
        private void qualitySliderSingle_ValueChanged(object sender, System.Windows.RoutedEventArgs e) {
        }
        
        /// <summary>
        /// Stores only SingleEnhanceValue and does not set IsSingleSelect. The new value therefore
        /// changes playback only if the row was already switched to single mode by
        /// checkEnhanceSingle_Checked.
        /// </summary>
        private void qualitySliderSingle_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if ((this.bAppInitialized == false)) {
                return;
            }
            int index = -1;
            try {
                index = this.SourceListView().SelectedIndex;
            } catch {
                return;
            }
            if ((index < 0)) {
                return;
            }
            if ((this.SourceListView().Items.Count <= 0)) {
                return;
            }
            if ((this.eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)) {
                VideoFileListData.VideoFileListItem item = (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[index];
                item.SingleEnhanceValue = ((int)(this.qualitySliderSingle.Value));
            }
            else {
                VideoDVDListData.VideoDVDListItem item = (this.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>)[index];
                item.SingleEnhanceValue = ((int)(this.qualitySliderSingle.Value));
            }
            this.EnhancePlayer();
        }
        
        /// <summary>
        /// Only the four arrow keys update the row. Any other key, such as Page Up, returns before
        /// anything is stored, even if it moved the slider.
        /// </summary>
        private void qualitySliderSingle_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            if (((e.Key != System.Windows.Input.Key.Up) 
                        && ((e.Key != System.Windows.Input.Key.Left) 
                        && ((e.Key != System.Windows.Input.Key.Right) 
                        && (e.Key != System.Windows.Input.Key.Down))))) {
                return;
            }
            // Unlike the checkbox handlers, the slider handlers do not check
            // bSelectionSingleChanged.
            if ((this.bAppInitialized == false)) {
                return;
            }
            int index = -1;
            try {
                index = this.SourceListView().SelectedIndex;
            } catch {
                return;
            }
            if ((index < 0)) {
                return;
            }
            if ((this.SourceListView().Items.Count <= 0)) {
                return;
            }
            if ((this.eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)) {
                VideoFileListData.VideoFileListItem item = (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[index];
                item.SingleEnhanceValue = ((int)(this.qualitySliderSingle.Value));
            }
            else {
                VideoDVDListData.VideoDVDListItem item = (this.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>)[index];
                item.SingleEnhanceValue = ((int)(this.qualitySliderSingle.Value));
            }
            this.EnhancePlayer();
        }
        
        /// <summary>
        /// Turns on auto color for the selected row only. The change takes effect in EnhancePlayer
        /// only when the row has IsSingleSelect set.
        /// </summary>
        private void checkAutoColorSingle_Checked(object sender, System.Windows.RoutedEventArgs e) {
            if ((this.bAppInitialized == false)) {
                return;
            }
            int index = -1;
            try {
                index = this.SourceListView().SelectedIndex;
            } catch {
                return;
            }
            if ((index < 0)) {
                return;
            }
            if ((this.SourceListView().Items.Count <= 0)) {
                return;
            }
            if (this.bSelectionSingleChanged) {
                return;
            }
            if ((this.eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)) {
                VideoFileListData.VideoFileListItem item = (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[index];
                item.AutoColorSingle = true;
            }
            else {
                VideoDVDListData.VideoDVDListItem item = (this.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>)[index];
                item.AutoColorSingle = true;
            }
            this.EnhancePlayer();
        }
        
        /// <summary>
        /// Mirror of checkAutoColorSingle_Checked; it clears AutoColorSingle on the selected row
        /// under the same guards.
        /// </summary>
        private void checkAutoColorSingle_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            if ((this.bAppInitialized == false)) {
                return;
            }
            int index = -1;
            try {
                index = this.SourceListView().SelectedIndex;
            } catch {
                return;
            }
            if ((index < 0)) {
                return;
            }
            if ((this.SourceListView().Items.Count <= 0)) {
                return;
            }
            if (this.bSelectionSingleChanged) {
                return;
            }
            if ((this.eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)) {
                VideoFileListData.VideoFileListItem item = (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[index];
                item.AutoColorSingle = false;
            }
            else {
                VideoDVDListData.VideoDVDListItem item = (this.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>)[index];
                item.AutoColorSingle = false;
            }
            this.EnhancePlayer();
        }
        
        /// <summary>
        /// Turns on HDR for the selected row; EnhancePlayer then adds 25 to the row's value, capped
        /// at 200.
        /// </summary>
        private void checkHDRSingle_Checked(object sender, System.Windows.RoutedEventArgs e) {
            if ((this.bAppInitialized == false)) {
                return;
            }
            int index = -1;
            try {
                index = this.SourceListView().SelectedIndex;
            } catch {
                return;
            }
            if ((index < 0)) {
                return;
            }
            if ((this.SourceListView().Items.Count <= 0)) {
                return;
            }
            if (this.bSelectionSingleChanged) {
                return;
            }
            if ((this.eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)) {
                VideoFileListData.VideoFileListItem item = (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[index];
                item.HDRSingle = true;
            }
            else {
                VideoDVDListData.VideoDVDListItem item = (this.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>)[index];
                item.HDRSingle = true;
            }
            this.EnhancePlayer();
        }
        
        /// <summary>
        /// Mirror of checkHDRSingle_Checked; it clears HDRSingle under the same guards.
        /// </summary>
        private void checkHDRSingle_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            if ((this.bAppInitialized == false)) {
                return;
            }
            int index = -1;
            try {
                index = this.SourceListView().SelectedIndex;
            } catch {
                return;
            }
            if ((index < 0)) {
                return;
            }
            if ((this.SourceListView().Items.Count <= 0)) {
                return;
            }
            if (this.bSelectionSingleChanged) {
                return;
            }
            if ((this.eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)) {
                VideoFileListData.VideoFileListItem item = (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[index];
                item.HDRSingle = false;
            }
            else {
                VideoDVDListData.VideoDVDListItem item = (this.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>)[index];
                item.HDRSingle = false;
            }
            this.EnhancePlayer();
        }
        
        /// <summary>
        /// Any exception from showing the panel is swallowed, so the summary text and the players
        /// are still refreshed. This handler has no bAppInitialized check of its own, but both
        /// methods it calls return early until that flag is set.
        /// </summary>
        private void checkEnhance_Checked(object sender, System.Windows.RoutedEventArgs e) {
            try {
                this.stackEnhance.Visibility = Visibility.Visible;
            } catch {
            }
            this.EnhanceInformation();
            this.EnhancePlayer();
        }
        
        /// <summary>
        /// Hides the global panel. EnhanceInformation then writes "-", and EnhancePlayer reopens
        /// the preview without enhancement unless the selected row is in single mode.
        /// </summary>
        private void checkEnhance_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            try {
                this.stackEnhance.Visibility = Visibility.Hidden;
            } catch {
            }
            this.EnhanceInformation();
            this.EnhancePlayer();
        }
        
        /// <summary>
        /// Applies the global slider value once the mouse button is released, not while it is
        /// dragged.
        /// </summary>
        private void enhanceQualitySlider_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.EnhanceInformation();
            this.EnhancePlayer();
        }
        
        private void enhanceQualitySlider_ValueChanged(object sender, System.Windows.RoutedEventArgs e) {
        }
        
        /// <summary>
        /// Only arrow keys refresh the summary text and the players. Other keys return at once.
        /// </summary>
        private void enhanceQualitySlider_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            if (((e.Key != System.Windows.Input.Key.Up) 
                        && ((e.Key != System.Windows.Input.Key.Left) 
                        && ((e.Key != System.Windows.Input.Key.Right) 
                        && (e.Key != System.Windows.Input.Key.Down))))) {
                return;
            }
            this.EnhanceInformation();
            this.EnhancePlayer();
        }
        
        private void checkAutoColor_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            this.EnhanceInformation();
            this.EnhancePlayer();
        }
        
        private void checkAutoColor_Checked(object sender, System.Windows.RoutedEventArgs e) {
            this.EnhanceInformation();
            this.EnhancePlayer();
        }
        
        /// <summary>
        /// Auto optimize replaces the manual settings, so the manual panel is hidden after the
        /// summary and the players are refreshed.
        /// </summary>
        private void checkAutoOptimize_Checked(object sender, System.Windows.RoutedEventArgs e) {
            this.EnhanceInformation();
            this.EnhancePlayer();
            this.stackManuelEnhance.Visibility = Visibility.Hidden;
        }
        
        /// <summary>
        /// Turning auto optimize off shows the manual panel again, and the slider, auto color and
        /// HDR values apply once more.
        /// </summary>
        private void checkAutoOptimize_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            this.EnhanceInformation();
            this.EnhancePlayer();
            this.stackManuelEnhance.Visibility = Visibility.Visible;
        }
        
        private void checkHDR_Checked(object sender, System.Windows.RoutedEventArgs e) {
            this.EnhanceInformation();
            this.EnhancePlayer();
        }
        
        private void checkHDR_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            this.EnhanceInformation();
            this.EnhancePlayer();
        }
        
        /// <summary>
        /// Builds the optimize tab's summary from the global controls. For example, a slider at 80
        /// with auto color and HDR both checked gives "80 % " + the auto-color text + " (HDR)".
        /// With auto color unchecked it gives "80 % -". When auto optimize is checked, the whole
        /// text is replaced by the auto-optimize text. The language file is reread on every call,
        /// and each attribute it reads must exist because its Value is used directly.
        /// </summary>
        private void EnhanceInformation() {
            if ((this.bAppInitialized == false)) {
                return;
            }
            string sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory;
            sLanguageFile = (sLanguageFile + "VideoMizer.xml");
            System.Xml.XmlDocument xmlLang = new System.Xml.XmlDocument();
            xmlLang.XmlResolver = null;
            xmlLang.Load(sLanguageFile);
            System.Xml.XmlElement root = xmlLang.DocumentElement;
            if (this.checkEnhance.IsChecked.GetValueOrDefault()) {
                System.Xml.XmlNode autoColorNode = root.SelectSingleNode("/VideoMizer/Convert/Photo/@TXT_ENHANCE_AUTOCOLOR");
                string adv = autoColorNode.Value;
                // A null (indeterminate) IsChecked is not equal to false, so it keeps the
                // auto-color text.
                if ((this.checkAutoColor.IsChecked == false)) {
                    adv = "-";
                }
                string hdr = "";
                if (this.checkHDR.IsChecked.GetValueOrDefault()) {
                    hdr = " (HDR)";
                }
                string value = (((int)(this.enhanceQualitySlider.Value)).ToString() + (" %"
                            + (" " + (adv + hdr))));
                this.txtTabOptimize.Text = value;
                if (this.checkAutoOptimize.IsChecked.GetValueOrDefault()) {
                    System.Xml.XmlNode autoOptimizeNode = root.SelectSingleNode("/VideoMizer/Convert/Photo/@TXT_ENHANCE_AUTO_OPTIMIZE");
                    this.txtTabOptimize.Text = autoOptimizeNode.Value;
                }
            }
            else {
                this.txtTabOptimize.Text = "-";
            }
        }
        
        /// <summary>
        /// Works out the enhancement for the preview player, then closes and reopens both players
        /// on the selected row. The preview player gets the enhancement and the original player
        /// always opens without it, which gives a side-by-side comparison. The position and play
        /// state from before the reopen are restored. Nothing is reopened when the list is empty,
        /// the selection is out of range or more than one row is selected.
        /// </summary>
        private void EnhancePlayer() {
            if ((this.bAppInitialized == false)) {
                return;
            }
            bool newEnhance = false;
            int newEnhanceValue = 0;
            bool newAutoColor = false;
            if (this.checkEnhance.IsChecked.GetValueOrDefault()) {
                newEnhance = true;
                newEnhanceValue = ((int)(this.enhanceQualitySlider.Value));
                if (this.checkAutoColor.IsChecked.GetValueOrDefault()) {
                    newAutoColor = true;
                }
                if (this.checkHDR.IsChecked.GetValueOrDefault()) {
                    // HDR raises the global value by 25 and caps it at 200. For example, 190
                    // becomes 215, which is clamped to 200, and 60 becomes 85.
                    newEnhanceValue = (newEnhanceValue + 25);
                    if ((newEnhanceValue > 200)) {
                        newEnhanceValue = 200;
                    }
                }
                // Auto optimize overrides the slider and HDR, fixing the value at 100 with auto
                // color on.
                if (this.checkAutoOptimize.IsChecked.GetValueOrDefault()) {
                    newEnhanceValue = 100;
                    newAutoColor = true;
                }
            }
            if ((this.eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)) {
                if ((this.listViewVideoFiles.Items.Count <= 0)) {
                    return;
                }
                if (((this.listViewVideoFiles.SelectedIndex < 0) 
                            || (this.listViewVideoFiles.SelectedIndex >= this.listViewVideoFiles.Items.Count))) {
                    return;
                }
                int count = this.listViewVideoFiles.Items.Count;
                if ((count == 0)) {
                    return;
                }
                int selCountItems = this.listViewVideoFiles.SelectedItems.Count;
                // A multi-row selection leaves the players as they are, because there is no single
                // row whose settings apply.
                if ((selCountItems > 1)) {
                    return;
                }
                int sel = this.listViewVideoFiles.SelectedIndex;
                VideoFileListData.VideoFileListItem currItem = (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[sel];
                // A row in single mode replaces the global enhance flag and value, including any
                // auto-optimize value of 100. Auto color is only ever switched on here and never
                // off, so a global auto color stays on even when the row's AutoColorSingle is
                // false.
                if (currItem.IsSingleSelect) {
                    newEnhance = true;
                    newEnhanceValue = currItem.SingleEnhanceValue;
                    if (currItem.AutoColorSingle) {
                        newAutoColor = true;
                    }
                    if (currItem.HDRSingle) {
                        newEnhanceValue = (newEnhanceValue + 25);
                        if ((newEnhanceValue > 200)) {
                            newEnhanceValue = 200;
                        }
                    }
                }
                // The play states and the position are read before ClosePlayerWindow so they can
                // be restored on the reopened players.
                controlMiniPlayer.ePLAY_STATE oldPreviewPlayState = this.ctrlPreviewPlayer.GetState();
                controlMiniPlayer.ePLAY_STATE oldOriginalPlayState = this.ctrlOriginalPlayer.GetState();
                double lastPreviewPosistion = this.ctrlPreviewPlayer.GetCurrentPosistion();
                // Both players resume at the preview player's position, which keeps the two views
                // in step after the reopen.
                double lastOriginalPosistion = lastPreviewPosistion;
                this.ctrlPreviewPlayer.ClosePlayerWindow();
                this.ctrlOriginalPlayer.ClosePlayerWindow();
                this.ctrlPreviewPlayer.miniPlayer_OpenFile(currItem.FileName, currItem.FileLink, newEnhance, newEnhanceValue, newAutoColor, currItem.Angle, this.mainWindow.ucSettings.sPreviewProfileLink);
                this.ctrlOriginalPlayer.miniPlayer_OpenFile(currItem.FileName, currItem.FileLink, false, 0, false, currItem.Angle, this.mainWindow.ucSettings.sPreviewProfileLink);
                // After a selection change, the new file keeps the position it opened at. The flag
                // is then cleared, so later settings changes on the same row keep the playback
                // position.
                if ((this.bFILESelectionChanged == false)) {
                    this.ctrlPreviewPlayer.SetCurrentPosistion(lastPreviewPosistion);
                    this.ctrlOriginalPlayer.SetCurrentPosistion(lastOriginalPosistion);
                    }
                else {
                    this.bFILESelectionChanged = false;
                }
                if ((oldPreviewPlayState == controlMiniPlayer.ePLAY_STATE.PLAY_STATE_PLAY)) {
                    // Calls the play button handler directly, with null arguments, to resume
                    // playback.
                    this.ctrlPreviewPlayer.btnPlayerPlay_Click(null, null);
                }
                // The original player resumes only in side-by-side mode. In single-view mode only
                // one player is meant to run.
                if (((this.mainWindow.g_bUseSingleViewOnly == false) 
                            && (oldOriginalPlayState == controlMiniPlayer.ePLAY_STATE.PLAY_STATE_PLAY))) {
                    this.ctrlOriginalPlayer.btnPlayerPlay_Click(null, null);
                }
                return;
            }
            // DVD branch: the same checks and single-mode override as the file branch, applied to
            // the DVD list's selected item.
            if ((this.listViewVideoDVD.Items.Count <= 0)) {
                return;
            }
            if (((this.listViewVideoDVD.SelectedIndex < 0) 
                        || (this.listViewVideoDVD.SelectedIndex >= this.listViewVideoDVD.Items.Count))) {
                return;
            }
            int dvdCount = this.listViewVideoDVD.Items.Count;
            if ((dvdCount == 0)) {
                return;
            }
            int selCountItems2 = this.listViewVideoDVD.SelectedItems.Count;
            if ((selCountItems2 > 1)) {
                return;
            }
            int sel2 = this.listViewVideoDVD.SelectedIndex;
            VideoDVDListData.VideoDVDListItem currItem2 = (this.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>)[sel2];
            // The same override as the file branch: a row in single mode sets the enhance flag and
            // value, and only adds auto color.
            if (currItem2.IsSingleSelect) {
                newEnhance = true;
                newEnhanceValue = currItem2.SingleEnhanceValue;
                if (currItem2.AutoColorSingle) {
                    newAutoColor = true;
                }
                if (currItem2.HDRSingle) {
                    newEnhanceValue = (newEnhanceValue + 25);
                    if ((newEnhanceValue > 200)) {
                        newEnhanceValue = 200;
                    }
                }
            }
            controlMiniPlayer.ePLAY_STATE oldPreviewPlayState2 = this.ctrlPreviewPlayer.GetState();
            controlMiniPlayer.ePLAY_STATE oldOriginalPlayState2 = this.ctrlOriginalPlayer.GetState();
            double lastPreviewPosistion2 = this.ctrlPreviewPlayer.GetCurrentPosistion();
            double lastOriginalPosistion2 = lastPreviewPosistion2;
            this.ctrlPreviewPlayer.ClosePlayerWindow();
            this.ctrlOriginalPlayer.ClosePlayerWindow();
            // The selected language and subpicture positions index into the item's ID collections,
            // so both must be valid indexes. The start time goes from 100-nanosecond units to
            // seconds; for example, 25,000,000 becomes 2.5.
            this.ctrlPreviewPlayer.miniPlayer_OpenDVD(currItem2.FileLink, currItem2.iTitle, ((int)(currItem2.ColLanguageIDs[currItem2.iSelectedLanguage])), ((int)(currItem2.ColSubpictureIDs[currItem2.iSelectedSubpicture])), (currItem2.lStartTime / (double)TimeSpan.TicksPerSecond), newEnhance, newEnhanceValue, newAutoColor, currItem2.Angle, this.mainWindow.ucSettings.sPreviewProfileLink);
            this.ctrlOriginalPlayer.miniPlayer_OpenDVD(currItem2.FileLink, currItem2.iTitle, ((int)(currItem2.ColLanguageIDs[currItem2.iSelectedLanguage])), ((int)(currItem2.ColSubpictureIDs[currItem2.iSelectedSubpicture])), (currItem2.lStartTime / (double)TimeSpan.TicksPerSecond), false, 0, false, currItem2.Angle, this.mainWindow.ucSettings.sPreviewProfileLink);
            // Same rule as bFILESelectionChanged, tracked separately for the DVD list.
            if ((this.bDVDSelectionChanged == false)) {
                this.ctrlPreviewPlayer.SetCurrentPosistion(lastPreviewPosistion2);
                this.ctrlOriginalPlayer.SetCurrentPosistion(lastOriginalPosistion2);
                }
            else {
                this.bDVDSelectionChanged = false;
            }
            if ((oldPreviewPlayState2 == controlMiniPlayer.ePLAY_STATE.PLAY_STATE_PLAY)) {
                this.ctrlPreviewPlayer.btnPlayerPlay_Click(null, null);
            }
            if (((this.mainWindow.g_bUseSingleViewOnly == false) 
                        && (oldOriginalPlayState2 == controlMiniPlayer.ePLAY_STATE.PLAY_STATE_PLAY))) {
                this.ctrlOriginalPlayer.btnPlayerPlay_Click(null, null);
            }
        }
        
        /// <summary>
        /// In single-view mode, when the preview border becomes visible, it takes over from the
        /// original player. The preview jumps to the original's position, the original is paused,
        /// and the preview plays only if the original was playing. The original then gets
        /// PlayerMute(1), where the opposite handler passes 0. When the border is hidden, or in
        /// side-by-side mode, nothing changes.
        /// </summary>
        private void borderComparePreview_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            controlMiniPlayer.ePLAY_STATE oldPreviewPlayState = this.ctrlPreviewPlayer.GetState();
            controlMiniPlayer.ePLAY_STATE oldOriginalPlayState = this.ctrlOriginalPlayer.GetState();
            double lastPreviewPosistion = this.ctrlPreviewPlayer.GetCurrentPosistion();
            double lastOriginalPosistion = this.ctrlOriginalPlayer.GetCurrentPosistion();
            if (((this.mainWindow.g_bUseSingleViewOnly == true) 
                        && (this.borderComparePreview.Visibility == Visibility.Visible))) {
                this.ctrlPreviewPlayer.SetCurrentPosistion(lastOriginalPosistion);
                this.ctrlOriginalPlayer.btnPlayerPause_Click(null, null);
                if ((oldOriginalPlayState == controlMiniPlayer.ePLAY_STATE.PLAY_STATE_PLAY)) {
                    this.ctrlPreviewPlayer.btnPlayerPlay_Click(null, null);
                }
                this.ctrlOriginalPlayer.PlayerMute(1);
            }
        }
        
        /// <summary>
        /// The reverse of borderComparePreview_IsVisibleChanged. When the original border becomes
        /// visible in single-view mode, the original player takes the preview's position and play
        /// state, the preview is paused, and PlayerMute(0) is called on the original player.
        /// </summary>
        private void borderCompareOriginal_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            controlMiniPlayer.ePLAY_STATE oldPreviewPlayState = this.ctrlPreviewPlayer.GetState();
            controlMiniPlayer.ePLAY_STATE oldOriginalPlayState = this.ctrlOriginalPlayer.GetState();
            double lastPreviewPosistion = this.ctrlPreviewPlayer.GetCurrentPosistion();
            double lastOriginalPosistion = this.ctrlOriginalPlayer.GetCurrentPosistion();
            if (((this.mainWindow.g_bUseSingleViewOnly == true) 
                        && (this.borderCompareOriginal.Visibility == Visibility.Visible))) {
                this.ctrlOriginalPlayer.SetCurrentPosistion(lastPreviewPosistion);
                this.ctrlPreviewPlayer.btnPlayerPause_Click(null, null);
                if ((oldPreviewPlayState == controlMiniPlayer.ePLAY_STATE.PLAY_STATE_PLAY)) {
                    this.ctrlOriginalPlayer.btnPlayerPlay_Click(null, null);
                }
                this.ctrlOriginalPlayer.PlayerMute(0);
            }
        }
        
        /// <summary>
        /// Builds a list item for one path without adding it to a list. It also switches
        /// eSourceType to files, so this holds even for callers that do not change the lists'
        /// visibility. It returns null, after showing a message, for a .mov file when neither the
        /// Windows 7 flag nor the QuickTime flag is set. Callers must therefore check for null
        /// before adding the item.
        /// </summary>
        private VideoFileListData.VideoFileListItem addVideoFile(string sInputFile) {
            this.eSourceType = eSOURCE_TYPE.SOURCE_TYPE_FILE;
            VideoFileListData.VideoFileListItem item = new VideoFileListData.VideoFileListItem();
            // The file name is the text after the last backslash, with the last extension removed.
            // For example, "C:\v\clip.final.mp4" gives "clip.final" and the format "MP4". A name
            // with no dot is kept whole, with no format.
            string fileName = sInputFile.Remove(0, (sInputFile.LastIndexOf("\\") + 1));
            string fileTyp = "";
            if (fileName.Contains(".")) {
                fileTyp = fileName.Remove(0, (fileName.LastIndexOf(".") + 1));
                fileName = fileName.Remove(fileName.LastIndexOf("."));
            }
            item.FileName = fileName;
            item.FileFormat = fileTyp.ToUpper();
            // The extension test is case-insensitive, so "CLIP.MOV" is rejected under the same
            // conditions as "clip.mov".
            if ((((fileTyp.ToLower() == "mov") 
                        && (this.mainWindow.g_bIsWindows7 == false)) 
                        && (this.mainWindow.g_bQTFound == false))) {
                string sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory;
                sLanguageFile = (sLanguageFile + "VideoMizer.xml");
                System.Xml.XmlDocument xmlLang = new System.Xml.XmlDocument();
                xmlLang.XmlResolver = null;
                xmlLang.Load(sLanguageFile);
                System.Xml.XmlElement root = xmlLang.DocumentElement;
                System.Xml.XmlNode langNode = root.SelectSingleNode("/VideoMizer/Messages/@TXT_NO_QT");
                VideoMizer.wndMessage cWndQTMessage = new VideoMizer.wndMessage(langNode.Value);
                cWndQTMessage.Show();
                return null;
            }
            item.FileLink = sInputFile;
            item.IsSelected = true;
            // AnalyzeFile fills shared fields on cMedia that are read right after it. Analysis and
            // reading must stay together, with no other AnalyzeFile call in between.
            this.cMedia.AnalyzeFile(sInputFile);
            item.FileDuration = this.cMedia.sFileDuration;
            item.FileBitrate = this.cMedia.sFileBitrate;
            item.FileScreensize = this.cMedia.sScreenSize;
            item.FileFramerate = this.cMedia.sFramerate;
            item.FileChannels = this.cMedia.sChannels;
            item.FileSamplerate = this.cMedia.sSampleRate;
            item.VideoRate = this.cMedia.sVideoBitrate;
            item.AudioRate = this.cMedia.sAudioBitrate;
            item.MetaArtist = this.cMedia.sMetaArtist;
            item.MetaTitle = this.cMedia.sMetaTitle;
            item.MetaAlbum = this.cMedia.sMetaAlbum;
            item.MetaComment = this.cMedia.sMetaComment;
            // New items start outside single mode, so EnhancePlayer uses the global settings for
            // them until the per-row checkbox is set.
            item.IsSingleSelect = false;
            System.IO.FileInfo cFile = new System.IO.FileInfo(sInputFile);
            long lVkb = cFile.Length;
            // Integer division rounds the size down. For example, 1,500,000 bytes is shown as
            // "1464 KB", and a file under 1024 bytes as "0 KB".
            lVkb = (lVkb / 1024);
            item.FileSize = (lVkb.ToString() + " KB");
            item.FileDateLastChanged = cFile.LastWriteTime.ToShortDateString();
            item.CreateTime = cFile.CreationTime;
            item.WriteTime = cFile.LastWriteTime;
            item.AccessTime = cFile.LastAccessTime;
            item.Angle = 0;
            item.AngleString = "0°";
            item.CutString = "-";
            try {
                item.CoverLink = "Images\\Main\\no_preview.png";
            } catch {
            }
            // When thumbnails are enabled, a frame is saved as a JPEG with quality 90 under a
            // random name in sThumbPath. The frame is taken at the thumbSlider position when the
            // file is longer than that value, and otherwise at position 0. Any failure leaves the
            // placeholder image as the cover.
            if (this.mainWindow.ucSettings.checkBoxThumbs.IsChecked.GetValueOrDefault()) {
                try {
                    string sThumbFileName = System.IO.Path.GetRandomFileName();
                    sThumbFileName = (sThumbFileName + ".jpg");
                    string sThumbFilePath = (this.sThumbPath + sThumbFileName);
                    VideoThumbnail cVideoThumbnail = new VideoThumbnail();
                    double dPicturePos = 0;
                    if ((this.cMedia.lFileDuration > this.mainWindow.ucSettings.thumbSlider.Value)) {
                        dPicturePos = this.mainWindow.ucSettings.thumbSlider.Value;
                    }
                    HDX4VideoExplorer.IHDX4Thumbnail video;
                    cVideoThumbnail.GetThumbnail(sInputFile, dPicturePos, out video);
                    int i;
                    video.GetImageWeight(out i);
                    video.Save(sThumbFilePath, HDX4VideoExplorer.EHDX4DSBCImageFileFormat.HDX4DSBC_IFT_JPEG, 90);
                    item.CoverLink = sThumbFilePath;
                } catch {
                    try {
                        item.CoverLink = "Images\\Main\\no_preview.png";
                    } catch {
                    }
                }
            }
            return item;
        }
        
        /// <summary>
        /// Shows the file list's row count in the tab header. It is called after every batch of
        /// adds.
        /// </summary>
        private void CountItems() {
            if ((this.listViewVideoFiles.Items.Count < 0)) {
                return;
            }
            this.txtTabImageCount.Text = this.listViewVideoFiles.Items.Count.ToString();
        }
        
        /// <summary>
        /// Adds one path, for example from the command line, then selects the first row, which
        /// reopens the players through the list's selection handling. A rejected file adds nothing,
        /// but the count and the selection are still updated.
        /// </summary>
        public void OpenCmdFile(string path) {
            VideoFileListData.VideoFileListItem item = this.addVideoFile(path);
            if ((item != null)) {
                (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Add(item);
            }
            this.CountItems();
            this.listViewVideoFiles.SelectedIndex = 0;
        }
        
        /// <summary>
        /// Lets the user pick several files with stdFileFilter. If the DVD list was showing, the
        /// player is cleaned up before the lists are swapped. A button-less loading message stays
        /// open while each file is analyzed.
        /// </summary>
        public void btnOpenFile_Click(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Multiselect = true;
            fileDialog.Filter = this.stdFileFilter;
            if ((fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)) {
                return;
            }
            this.eSourceType = eSOURCE_TYPE.SOURCE_TYPE_FILE;
            if ((this.listViewVideoDVD.Visibility == Visibility.Visible)) {
                this.CleanUpPlayer();
            }
            this.listViewVideoFiles.Visibility = Visibility.Visible;
            this.listViewVideoDVD.Visibility = Visibility.Hidden;
            string sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory;
            sLanguageFile = (sLanguageFile + "VideoMizer.xml");
            System.Xml.XmlDocument xmlLang = new System.Xml.XmlDocument();
            xmlLang.XmlResolver = null;
            xmlLang.Load(sLanguageFile);
            System.Xml.XmlElement root = xmlLang.DocumentElement;
            System.Xml.XmlNode langNode = root.SelectSingleNode("/VideoMizer/Messages/@TXT_LOADING_FILES");
            VideoMizer.wndMessage cWndLoadingFilesMessage = new VideoMizer.wndMessage(langNode.Value);
            cWndLoadingFilesMessage.HideButtons();
            cWndLoadingFilesMessage.Show();
            for (int i = 0; (i < fileDialog.FileNames.Length); i = (i + 1)) {
                string selName = fileDialog.FileNames[i];
                VideoFileListData.VideoFileListItem item = this.addVideoFile(selName);
                if ((item != null)) {
                    (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Add(item);
                }
            }
            this.CountItems();
            cWndLoadingFilesMessage.Close();
            // The first row is selected only when nothing is selected yet, so adding more files
            // keeps the current selection and player.
            if ((this.listViewVideoFiles.SelectedIndex < 0)) {
                this.listViewVideoFiles.SelectedIndex = 0;
            }
        }
        
        /// <summary>
        /// Adds every matching file in a chosen folder, and its subfolders when checkSubFolder is
        /// checked. The folder is remembered for the next dialog and is offered again only if it
        /// still exists.
        /// </summary>
        private void btnOpenFolder_Click(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Forms.FolderBrowserDialog fileChooser = new System.Windows.Forms.FolderBrowserDialog();
            if ((this.sLastFolderDir != null)) {
                System.IO.DirectoryInfo cDir = new System.IO.DirectoryInfo(this.sLastFolderDir);
                if (cDir.Exists) {
                    fileChooser.SelectedPath = this.sLastFolderDir;
                }
            }
            if ((fileChooser.ShowDialog() != System.Windows.Forms.DialogResult.OK)) {
                return;
            }
            this.sLastFolderDir = fileChooser.SelectedPath;
            string dirPath = fileChooser.SelectedPath;
            // Makes sure the path ends with a backslash. For example, "C:\v" becomes "C:\v\", and
            // "C:\" is left as it is.
            string lastChar = dirPath.Remove(0, (dirPath.Length - 1));
            if ((lastChar != "\\")) {
                dirPath = (dirPath + "\\");
            }
            bool bSubfolder = this.checkSubFolder.IsChecked.Value;
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(dirPath);
            if ((dir.Exists == false)) {
                return;
            }
            System.IO.FileInfo[] files = null;
            // If listing the files throws, for example on a folder that cannot be read, files
            // stays null and the method returns before anything is changed.
            if (bSubfolder) {
                try {
                    files = dir.GetFiles("*.*", System.IO.SearchOption.AllDirectories);
                } catch {
                }
            }
            else {
                try {
                    files = dir.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly);
                } catch {
                }
            }
            if ((files == null)) {
                return;
            }
            this.eSourceType = eSOURCE_TYPE.SOURCE_TYPE_FILE;
            if ((this.listViewVideoDVD.Visibility == Visibility.Visible)) {
                this.CleanUpPlayer();
            }
            this.listViewVideoFiles.Visibility = Visibility.Visible;
            this.listViewVideoDVD.Visibility = Visibility.Hidden;
            string sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory;
            sLanguageFile = (sLanguageFile + "VideoMizer.xml");
            System.Xml.XmlDocument xmlLang = new System.Xml.XmlDocument();
            xmlLang.XmlResolver = null;
            xmlLang.Load(sLanguageFile);
            System.Xml.XmlElement root = xmlLang.DocumentElement;
            System.Xml.XmlNode langNode = root.SelectSingleNode("/VideoMizer/Messages/@TXT_LOADING_FILES");
            VideoMizer.wndMessage cWndLoadingFilesMessage = new VideoMizer.wndMessage(langNode.Value);
            cWndLoadingFilesMessage.HideButtons();
            cWndLoadingFilesMessage.Show();
            foreach (System.IO.FileInfo foundFile in files) {
                // FileInfo.Extension includes the dot, and the test is a substring search in the
                // filter string. For example, ".mp4" passes when stdFileFilter contains "*.mp4".
                // Files with no extension are skipped.
                if (foundFile.Extension != "" && this.stdFileFilter.Contains(foundFile.Extension.ToLower())) {
                    VideoFileListData.VideoFileListItem item = this.addVideoFile(foundFile.FullName);
                    if ((item != null)) {
                        (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Add(item);
                    }
                }
            }
            this.CountItems();
            cWndLoadingFilesMessage.Close();
            if ((this.listViewVideoFiles.SelectedIndex < 0)) {
                this.listViewVideoFiles.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Adds dropped files whose extension appears in stdFileFilter. Unlike the dialog handlers,
        /// it neither swaps the lists' visibility nor cleans up the player, although addVideoFile
        /// still sets eSourceType to files.
        /// </summary>
        private void listViewVideoFiles_Drop(object sender, System.Windows.DragEventArgs de) {
            if (de.Data.GetDataPresent(System.Windows.DataFormats.FileDrop)) {
                string[] myFile = ((string[])(de.Data.GetData(System.Windows.DataFormats.FileDrop)));
                string sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory;
                sLanguageFile = (sLanguageFile + "VideoMizer.xml");
                System.Xml.XmlDocument xmlLang = new System.Xml.XmlDocument();
                xmlLang.XmlResolver = null;
                xmlLang.Load(sLanguageFile);
                System.Xml.XmlElement root = xmlLang.DocumentElement;
                System.Xml.XmlNode langNode = root.SelectSingleNode("/VideoMizer/Messages/@TXT_LOADING_FILES");
                VideoMizer.wndMessage cWndLoadingFilesMessage = new VideoMizer.wndMessage(langNode.Value);
                cWndLoadingFilesMessage.HideButtons();
                cWndLoadingFilesMessage.Show();
                for (int i = 0; (i < myFile.Length); i = (i + 1)) {
                    string sItem = myFile[i];
                    string extTest = sItem;
                    // The extension is the text after the last dot, without the dot. For example,
                    // "C:\v\clip.avi" gives "avi". For a path with no dot, LastIndexOf returns -1,
                    // so nothing is removed and the whole path is tested against the filter.
                    int extPos = extTest.LastIndexOf(".");
                    extTest = extTest.Remove(0, (extPos + 1));
                    if (this.stdFileFilter.Contains(extTest.ToLower())) {
                        VideoFileListData.VideoFileListItem item = this.addVideoFile(sItem);
                        if ((item != null)) {
                            (this.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Add(item);
                        }
                    }
                }
                this.CountItems();
                cWndLoadingFilesMessage.Close();
                // As with the dialogs, an existing selection is kept. The first row is selected
                // only if nothing was selected.
                if ((this.listViewVideoFiles.SelectedIndex < 0)) {
                    this.listViewVideoFiles.SelectedIndex = 0;
                }
            }
        }
    }
}

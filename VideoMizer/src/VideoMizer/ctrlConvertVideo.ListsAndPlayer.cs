namespace VideoMizer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Xml;
    using WinForms = System.Windows.Forms;

    /// <summary>
    /// Interaction logic for ConvertVideo.xaml
    /// </summary>
    public partial class ctrlConvertVideo : UserControl
    {
        private void listViewVideoFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItems = listViewVideoFiles.Items.Count;
            if (listViewVideoFiles.Items.Count <= 0)
                return;
            if (listViewVideoFiles.SelectedIndex < 0 ||
                listViewVideoFiles.SelectedIndex >= listViewVideoFiles.Items.Count)
                return;
            iItems = listViewVideoFiles.Items.Count;
            if (iItems == 0)
                return;
            // Removing rows from the collection raises SelectionChanged for each removal; while
            // the delete handlers run, this guard keeps rows that are being removed from being
            // loaded into the controls and the player. The delete handlers call this method
            // themselves once removal is finished.
            if (bDeleteEntries)
                return;
            mainWindow.EnableMenuItems(true);
            // Check if multi-selection is active
            int iNrOfSelections = listViewVideoFiles.SelectedItems.Count;
            // With more than one row selected, the controls keep the settings of the row that was
            // selected before.
            if (iNrOfSelections > 1)
                return;
            // Multi selection only works with single selection settings, therefore lets copy them
            bSelectionSingleChanged = true;
            int iSelectedIndex = listViewVideoFiles.SelectedIndex;
            // The index from SelectedIndex is used directly on ItemsSource. This assumes the view
            // shows the collection unsorted and unfiltered, so view order matches collection
            // order.
            ObservableCollection<VideoFileListData.VideoFileListItem> vItems = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
            VideoFileListData.VideoFileListItem row = vItems[iSelectedIndex];
            if (row.IsSingleSelect == true)
            {
                this.checkEnhanceSingle.IsChecked = true;
                this.qualitySliderSingle.Value    = row.SingleEnhanceValue;
                this.checkAutoColorSingle.IsChecked = row.AutoColorSingle;
                this.checkHDRSingle.IsChecked       = row.HDRSingle;
            }
            else
                this.checkEnhanceSingle.IsChecked = false;
            bSelectionSingleChanged = false;
            // Player update
            bFILESelectionChanged = true;
            EnhancePlayer();
        }

        /// <summary>
        /// This event fires when a key in listViewVideoFiles is pressed
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The key event arguments</param>
        private void listViewVideoFiles_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete)
                return;
            int iItems = listViewVideoFiles.Items.Count;
            if (iItems <= 0)
                return;
            if (listViewVideoFiles.SelectedIndex < 0 ||
                listViewVideoFiles.SelectedIndex >= iItems)
                return;
            bDeleteEntries = true;
            // The selected rows are copied out first because every Remove changes SelectedItems,
            // so removing while walking SelectedItems would skip entries or run past its end.
            ArrayList vSelectedList = new ArrayList();
            int iIndex;
            int i = listViewVideoFiles.SelectedItems.Count;
            for (iIndex = 0; iIndex < i; iIndex++)
            {
                int iItem = listViewVideoFiles.Items.IndexOf(listViewVideoFiles.SelectedItems[iIndex]);
                VideoFileListData.VideoFileListItem row = listViewVideoFiles.Items[iItem] as VideoFileListData.VideoFileListItem;
                vSelectedList.Add(row);
            }
            int j;
            for (j = 0; j < i; j++)
            {
                VideoFileListData.VideoFileListItem XRow = (VideoFileListData.VideoFileListItem)vSelectedList[j];
                (listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Remove(XRow);
            }
            ICollectionView view = CollectionViewSource.GetDefaultView (listViewVideoFiles.ItemsSource);
            view.Refresh();
            bDeleteEntries = false;
            iItems = listViewVideoFiles.Items.Count;
            if (iItems == 0)
            {
                CleanUpPlayer();
                mainWindow.EnableMenuItems(false);
            }
            else
            {
                // After a deletion the first row is selected, and the handler is called directly
                // because it was suppressed during removal. An empty list instead closes the
                // players and disables the menus.
                listViewVideoFiles.SelectedIndex = 0;
                listViewVideoFiles_SelectionChanged(null, null);
            }
            CountItems ();
        }

        public void menuInformation_Click(object sender, RoutedEventArgs e)
        {
            if (listViewVideoFiles.Items.Count <= 0)
                return;
            if (listViewVideoFiles.SelectedIndex < 0 ||
                listViewVideoFiles.SelectedIndex >= listViewVideoFiles.Items.Count)
                return;
            int iItems = listViewVideoFiles.Items.Count;
            if (iItems == 0)
                return;
            int iSelectedIndex = listViewVideoFiles.SelectedIndex;
            ObservableCollection<VideoFileListData.VideoFileListItem> items = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
            VideoFileListData.VideoFileListItem row          = items [iSelectedIndex];
            // File rows go in the first argument and DVD rows in the second; the other one is
            // null.
            wndInformation  wnd  = new wndInformation(row, null);
            wnd.ShowDialog();
        }

        private void menuOpenPath_Click(object sender, RoutedEventArgs e)
        {
            if (listViewVideoFiles.Items.Count <= 0)
                return;
            if (listViewVideoFiles.SelectedIndex < 0 ||
                listViewVideoFiles.SelectedIndex >= listViewVideoFiles.Items.Count)
                return;
            int iItems = listViewVideoFiles.Items.Count;
            if (iItems == 0)
                return;
            int iSelectedIndex = listViewVideoFiles.SelectedIndex;
            ObservableCollection<VideoFileListData.VideoFileListItem> items = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
            VideoFileListData.VideoFileListItem row = items[iSelectedIndex];
            // Everything from the last backslash onward is cut off, so "C:\Videos\a.avi" opens
            // "C:\Videos". FileLink must contain a backslash, because LastIndexOf would return -1
            // and Remove would throw.
            string sPath = row.FileLink.Remove(row.FileLink.LastIndexOf("\\"));
            Process.Start(sPath);
        }

        private void menuCheckItem_Click(object sender, RoutedEventArgs e)
        {
            if (listViewVideoFiles.Items.Count <= 0)
                return;
            if (listViewVideoFiles.SelectedIndex < 0 ||
                listViewVideoFiles.SelectedIndex >= listViewVideoFiles.Items.Count)
                return;
            int iItems = listViewVideoFiles.Items.Count;
            if (iItems == 0)
                return;
            int iSelectedIndex = listViewVideoFiles.SelectedIndex;
            ObservableCollection<VideoFileListData.VideoFileListItem> items = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
            VideoFileListData.VideoFileListItem row = items[iSelectedIndex];
            // IsSelected is the row's checked state for conversion, not ListView selection. Only
            // the row at SelectedIndex changes.
            row.IsSelected = true;
        }
        
        private void menuUncheckItem_Click(object sender, RoutedEventArgs e)
        {
            if (listViewVideoFiles.Items.Count <= 0)
                return;
            if (listViewVideoFiles.SelectedIndex < 0 ||
                listViewVideoFiles.SelectedIndex >= listViewVideoFiles.Items.Count)
                return;
            int iItems = listViewVideoFiles.Items.Count;
            if (iItems == 0)
                return;
            int iSelectedIndex = listViewVideoFiles.SelectedIndex;
            ObservableCollection<VideoFileListData.VideoFileListItem> items = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
            VideoFileListData.VideoFileListItem row = items[iSelectedIndex];
            row.IsSelected = false;
        }

        private void menuCheckAll_Click(object sender, RoutedEventArgs e)
        {
            int iItems = listViewVideoFiles.Items.Count;
            if (iItems == 0)
                return;
            int iItem;
            for (iItem = 0; iItem < iItems; iItem++)
            {
                // This sets the checked state, not the list selection.
                ObservableCollection<VideoFileListData.VideoFileListItem> items = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
                VideoFileListData.VideoFileListItem row = items[iItem];
                row.IsSelected = true;
            }
        }

        private void menuUncheckAll_Click(object sender, RoutedEventArgs e)
        {
            int iItems = listViewVideoFiles.Items.Count;
            if (iItems == 0)
                return;

            int iItem;
            for (iItem = 0; iItem < iItems; iItem++)
            {
                ObservableCollection<VideoFileListData.VideoFileListItem> items = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
                VideoFileListData.VideoFileListItem row = items[iItem];
                row.IsSelected = false;
            }
        }

        public void menuCut_Click(object sender, RoutedEventArgs e)
        {
            if (listViewVideoFiles.Items.Count <= 0)
                return;
            if (listViewVideoFiles.SelectedIndex < 0 ||
                listViewVideoFiles.SelectedIndex >= listViewVideoFiles.Items.Count)
                return;
            int iItems = listViewVideoFiles.Items.Count;
            if (iItems == 0)
                return;
            // Playback is stopped and both preview windows are hidden before the cut grid is
            // shown, so that only the cut player is visible and running.
            btnPlayerStop_Click(null, null);
            HideVideoWindow();
            gridCut.Visibility = Visibility.Visible;
            int iSelectedIndex = listViewVideoFiles.SelectedIndex;
            ObservableCollection<VideoFileListData.VideoFileListItem> items = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
            VideoFileListData.VideoFileListItem row = items[iSelectedIndex];
            contrCutPlayer.miniPlayer_OpenFile(row.FileName, row.FileLink, false, 0, false, 0, mainWindow.ucSettings.sPreviewProfileLink);
        }
        
        public void menuDeleteItem_Click(object sender, RoutedEventArgs e)
        {
            int iItems = listViewVideoFiles.Items.Count;
            if (iItems <= 0)
                return;
            if (listViewVideoFiles.SelectedIndex < 0 ||
                listViewVideoFiles.SelectedIndex >= iItems)
                return;
            bDeleteEntries = true;
            ArrayList vSelectedList = new ArrayList();
            int iIndex;
            int i = listViewVideoFiles.SelectedItems.Count;
            for (iIndex = 0; iIndex < i; iIndex++)
            {
                int iItem = listViewVideoFiles.Items.IndexOf(listViewVideoFiles.SelectedItems[iIndex]);
                VideoFileListData.VideoFileListItem row = listViewVideoFiles.Items[iItem] as VideoFileListData.VideoFileListItem;
                vSelectedList.Add(row);
            }
            int j;
            for (j = 0; j < i; j++)
            {
                // The rows are removed from the snapshot taken above, not from SelectedItems,
                // which shrinks as each row goes.
                VideoFileListData.VideoFileListItem XRow = (VideoFileListData.VideoFileListItem)vSelectedList[j];
                (listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Remove(XRow);
            }
            ICollectionView view = CollectionViewSource.GetDefaultView(listViewVideoFiles.ItemsSource);
            view.Refresh();
            bDeleteEntries = false;
            iItems = listViewVideoFiles.Items.Count;
            if (iItems == 0)
            {
                CleanUpPlayer();
                mainWindow.EnableMenuItems(false);
            }
            else
            {
                // The first row is selected and the handler is called directly, as in the
                // Delete-key path, because selection events were suppressed during removal.
                listViewVideoFiles.SelectedIndex = 0;
                listViewVideoFiles_SelectionChanged(null, null);
            }
            CountItems ();
        }

        private void menuDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            int iItems = listViewVideoFiles.Items.Count;
            if (iItems == 0)
                return;
            (listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Clear();
            CountItems();
            CleanUpPlayer();
            mainWindow.EnableMenuItems(false);
        }

        private void btnOpenVideoDVD_Click(object sender, RoutedEventArgs e)
        {
            WinForms.FolderBrowserDialog fb = new WinForms.FolderBrowserDialog();
            // The last DVD folder is offered again only if it still exists.
            if (sLastDVDDir != null)
            {
                DirectoryInfo diX = new DirectoryInfo(sLastDVDDir);
                if (diX.Exists)
                    fb.SelectedPath = sLastDVDDir;
            }
            if (fb.ShowDialog() != WinForms.DialogResult.OK)
                return;
            sLastDVDDir = fb.SelectedPath;
            // Switching to DVD mode hides and empties the file list, so only one source type is
            // listed at a time.
            eSourceType = eSOURCE_TYPE.SOURCE_TYPE_DVD;
            // The cast yields null if ItemsSource is not this collection type; the empty catch
            // lets the load go on in that case.
            try {
                (listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>).Clear();
            } catch {
            }
            CleanUpPlayer();
            listViewVideoFiles.Visibility = Visibility.Hidden;
            listViewVideoDVD.Visibility = Visibility.Visible;
            txtTabImageCount.Text = "DVD";
            try {
                (listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Clear();
            } catch {
            }
            // Get messages from language settings
            string sPath = System.AppDomain.CurrentDomain.BaseDirectory;
            // Message texts come from VideoMizer.xml in the application folder. Each message is an
            // attribute under /VideoMizer/Messages.
            sPath += "VideoMizer.xml";
            XmlDocument MyXmlDoc = new XmlDocument();
            MyXmlDoc.Load(sPath);
            XmlElement rootElem = MyXmlDoc.DocumentElement;
            // Check if we have a valid DVD and no copy protection
            string    fileName = fb.SelectedPath;
            // sEnding is the last character of the chosen path, so a separator is added only if
            // there is none. For example, "C:\DVD" becomes "C:\DVD\VIDEO_TS\VIDEO_TS.IFO", and a
            // drive root such as "D:\" becomes "D:\VIDEO_TS\VIDEO_TS.IFO".
            string    sEnding = fileName.Remove (0, fileName.Length - 1);
            if (sEnding != @"\")
                fileName += @"\";
            if (fileName.Contains ("VIDEO_TS"))
            {
                if (fileName.Contains("VIDEO_TS.IFO"))
                    fileName = fileName;
                else
                    fileName += @"VIDEO_TS.IFO";
            }
            else
            {
                DirectoryInfo  di = new DirectoryInfo(fileName);
                FileInfo[]     aV = di.GetFiles("VIDEO_TS.IFO");
                if (aV.Length > 0)
                    fileName += @"VIDEO_TS.IFO";
                else
                    fileName += @"VIDEO_TS\" + "VIDEO_TS" + ".IFO";
            }
            FileInfo fileInfo = new FileInfo(fileName);
            if (fileInfo.Exists == false)
            {
                XmlNode n1 = rootElem.SelectSingleNode("/VideoMizer/Messages/@TXT_NO_DISC");
                wndMessage wLoad = new wndMessage(n1.Value);
                wLoad.ShowDialog();
                return;
            }
            // Copy-protected discs are refused before any analysis, after the file's existence has
            // been checked.
            if (cMedia.IsCSS(fileName))
            {
                XmlNode n1 = rootElem.SelectSingleNode("/VideoMizer/Messages/@TXT_CSS");
                wndMessage wLoad = new wndMessage(n1.Value);
                wLoad.ShowDialog();
                return;
            }
            XmlNode n = rootElem.SelectSingleNode("/VideoMizer/Messages/@TXT_LOADING_DISC");
            // The loading window is modeless and has no buttons, so the user cannot dismiss it.
            // Both paths after the analysis close it.
            wndMessage wndLoad = new wndMessage(n.Value);
            wndLoad.HideButtons();
            wndLoad.Show();
            cMedia.AnalyzeVideoDVD(this, fileName);
            // CoverList-Image setzen
            int iItems = listViewVideoDVD.Items.Count;
            if (iItems <= 0)
            {
                wndLoad.Close();
                return;
            }
            // Loop through alle DVD Titles and search for longest title
            Int64 lDuration         = 0x0;
            int iTitleLongestDVD    = 0;
            int iNr;
            for (iNr = 0; iNr < iItems; iNr++)
            {
                ObservableCollection<VideoDVDListData.VideoDVDListItem> items = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                VideoDVDListData.VideoDVDListItem row = items[iNr];
                row.Angle = 0;
                row.AngleString = "0°";
                row.CutString = "-";
                try {
                    row.CoverLink = @"Images\Main\no_preview.png";
                } catch {
                }
                if (mainWindow.ucSettings.checkBoxThumbs.IsChecked == true)
                {
                    try
                    {
                        // A random name keeps thumbnails from different loads from overwriting
                        // each other. sThumbPath is joined to it by plain concatenation, so it
                        // must end with a path separator.
                        string sFile = System.IO.Path.GetRandomFileName();
                        sFile += ".jpg";
                        string sFileE = sThumbPath + sFile;
                        VideoThumbnail oThumb = new VideoThumbnail();
                        double dStart = 0.0;
                        // Durations and start times are in 100-nanosecond units, so dividing by
                        // 10,000,000 gives whole seconds. For example, 36,000,000,000 becomes 3600
                        // s. The slider offset is used only if the title is longer than it;
                        // otherwise the thumbnail is taken at the title start.
                        if ((row.lDuration / TimeSpan.TicksPerSecond) > mainWindow.ucSettings.thumbSlider.Value)
                            dStart = mainWindow.ucSettings.thumbSlider.Value;
                        // The start time is added in seconds. For example, 25,000,000 adds 2.5.
                        dStart += row.lStartTime / (double)TimeSpan.TicksPerSecond;
                        HDX4VideoExplorer.IHDX4Thumbnail pThumb;
                        oThumb.GetThumbnailDVD(row.FileLink, row.iTitle, dStart, out pThumb);
                        int iWeight = -100;
                        pThumb.GetImageWeight(out iWeight);
                        pThumb.Save(sFileE, HDX4VideoExplorer.EHDX4DSBCImageFileFormat.HDX4DSBC_IFT_JPEG, 90);
                        row.CoverLink = sFileE;
                    }
                    catch
                    {
                        try {
                            row.CoverLink = @"Images\Main\no_preview.png";
                        } catch {
                        }
                    }
                }
                // Only titles with chapters are candidates. Because the test is >=, a tie goes to
                // the later title. If no title has chapters, index 0 is used.
                if (row.iNumberOfChapters > 0 && row.lDuration >= lDuration)
                {
                    lDuration = row.lDuration;
                    iTitleLongestDVD = iNr;
                }
            }

            // Init Chapter Maintainance with first chapter
            ObservableCollection<VideoDVDListData.VideoDVDListItem> items2 = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
            VideoDVDListData.VideoDVDListItem row2 = items2[iTitleLongestDVD];
            row2.IsSelected = true;
            int iNr1;
            bool bCollapse = false;
            for (iNr1 = 0; iNr1 < row2.iNumberOfChapters; iNr1++)
            {
                ObservableCollection<VideoDVDListData.VideoDVDListItem> items1 = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                // DVD rows are laid out flat: each title row is followed directly by its chapter
                // rows. So chapter n of the title at index t sits at t + n + 1, and the loop
                // depends on that layout.
                VideoDVDListData.VideoDVDListItem row1 = items1[iTitleLongestDVD + iNr1 + 1];
                if (row1.Visibility == Visibility.Visible)
                {
                    row1.Visibility = Visibility.Collapsed;
                    bCollapse = true;
                }
                else
                {
                    row1.Visibility = Visibility.Visible;
                    bCollapse = false;
                }
            }
            // bCollapse holds the state of the last chapter row toggled, and "+" marks the title
            // as collapsed. A title with no chapters never enters the loop, so it gets "-".
            if (bCollapse == true)
            {
                ObservableCollection<VideoDVDListData.VideoDVDListItem> items = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                VideoDVDListData.VideoDVDListItem row = items[iTitleLongestDVD];
                row.TitleNode = "+";
            }
            else
            {
                ObservableCollection<VideoDVDListData.VideoDVDListItem> items = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                VideoDVDListData.VideoDVDListItem row = items[iTitleLongestDVD];
                row.TitleNode = "-";
            }
            wndLoad.Close();
            // Resetting the last index keeps the repeat guard in the DVD selection handler from
            // swallowing the first selection after a load.
            iDVDLastSelectedIndex = -1;
            // A title is selected only when nothing is selected yet, and the longest title is
            // preferred.
            if (listViewVideoDVD.SelectedIndex < 0)
                listViewVideoDVD.SelectedIndex = iTitleLongestDVD;
        }

        private void listViewVideoDVD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItems = listViewVideoDVD.Items.Count;
            if (iItems <= 0)
                return;
            // Check for valid input
            if (listViewVideoDVD.SelectedIndex < 0 ||
                listViewVideoDVD.SelectedIndex >= iItems)
                return;
            // Check if user has already selected this item
            if (listViewVideoDVD.SelectedIndex == iDVDLastSelectedIndex)
                return;
            else
                iDVDLastSelectedIndex = listViewVideoDVD.SelectedIndex;
            mainWindow.EnableMenuItems(true);
            bSelectionSingleChanged = true;
            int i = listViewVideoDVD.SelectedIndex;
            ObservableCollection<VideoDVDListData.VideoDVDListItem> items = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
            VideoDVDListData.VideoDVDListItem row = items[i];
            if (row.IsSingleSelect == true)
            {
                this.checkEnhanceSingle.IsChecked = true;
                this.qualitySliderSingle.Value = row.SingleEnhanceValue;
                this.checkAutoColorSingle.IsChecked = row.AutoColorSingle;
                this.checkHDRSingle.IsChecked       = row.HDRSingle;
            }
            else
                this.checkEnhanceSingle.IsChecked = false;
            bSelectionSingleChanged = false;
            bDVDSelectionChanged = true;
            EnhancePlayer();
        }

        // User is clicking on treeview chapter
        private void btnChapter_MouseLeftButtonUp(System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int iItems = listViewVideoDVD.Items.Count;
            if (iItems <= 0)
                return;
            // Check for valid input
            if (listViewVideoDVD.SelectedIndex < 0 ||
                listViewVideoDVD.SelectedIndex >= iItems)
                return;
            // Get current node
            int i = listViewVideoDVD.SelectedIndex;
            ObservableCollection<VideoDVDListData.VideoDVDListItem> items = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
            VideoDVDListData.VideoDVDListItem row = items[i];
            // Check if node has chapters
            if (row.iNumberOfChapters <= 0)
                return;
            // Collapse all child nodes
            bool bCollapse = false;
            int iNr;
            for (iNr = 0; iNr < row.iNumberOfChapters; iNr++)
            {
                ObservableCollection<VideoDVDListData.VideoDVDListItem> items1 = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                // Same flat layout as when the disc is loaded: the chapters of the selected title
                // are the next iNumberOfChapters rows after it.
                VideoDVDListData.VideoDVDListItem row1 = items1[i + iNr + 1];
                if (row1.Visibility ==  Visibility.Visible)
                {
                    row1.Visibility = Visibility.Collapsed;
                    bCollapse = true;
                }
                else
                {
                    row1.Visibility = Visibility.Visible;
                    bCollapse = false;
                }
            }
            // Set expander in parent
            if (bCollapse == true)
            {
                ObservableCollection<VideoDVDListData.VideoDVDListItem> items2 = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                VideoDVDListData.VideoDVDListItem row2 = items2[i];
                row2.TitleNode = "+";
            }
            else
            {
                ObservableCollection<VideoDVDListData.VideoDVDListItem> items3 = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                VideoDVDListData.VideoDVDListItem row3 = items3[i];
                row3.TitleNode = "-";
            }
        }

        private void listViewVideoDVD_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != System.Windows.Input.Key.Delete)
                return;
            // Delete in the DVD list clears the whole disc, not just the selected rows.
            mainWindow.EnableMenuItems(false);
            this.DVDItemDelete_Click(null, null);
        }

        public void menuDVDInformation_Click(object sender, RoutedEventArgs e)
        {
            if (listViewVideoDVD.Items.Count <= 0)
                return;
            if (listViewVideoDVD.SelectedIndex < 0 ||
                listViewVideoDVD.SelectedIndex >= listViewVideoDVD.Items.Count)
                return;
            int iItems = listViewVideoDVD.Items.Count;
            if (iItems == 0)
                return;
            int iSelectedIndex = listViewVideoDVD.SelectedIndex;
            ObservableCollection<VideoDVDListData.VideoDVDListItem> items = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
            VideoDVDListData.VideoDVDListItem  row  = items [iSelectedIndex];
            // DVD rows go in the second argument, with null for the file row.
            wndInformation  wnd  = new wndInformation(null, row);
            wnd.ShowDialog();
        }

        private void menuDVDOpenPath_Click(object sender, RoutedEventArgs e)
        {
            if (listViewVideoDVD.Items.Count <= 0)
                return;
            if (listViewVideoDVD.SelectedIndex < 0 ||
                listViewVideoDVD.SelectedIndex >= listViewVideoDVD.Items.Count)
                return;
            int iItems = listViewVideoDVD.Items.Count;
            if (iItems == 0)
                return;
            int iSelectedIndex = listViewVideoDVD.SelectedIndex;
            ObservableCollection<VideoDVDListData.VideoDVDListItem> items = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
            VideoDVDListData.VideoDVDListItem  row  = items  [iSelectedIndex];
            // Opens the folder holding the DVD file: the text after the last backslash is cut off.
            // The link must contain a backslash.
            string sPath = row.FileLink.Remove(row.FileLink.LastIndexOf("\\"));
            Process.Start(sPath);
        }

        private void menuDVDCheckItem_Click(object sender, RoutedEventArgs e)
        {
            if (listViewVideoDVD.Items.Count <= 0)
                return;
            if (listViewVideoDVD.SelectedIndex < 0 ||
                listViewVideoDVD.SelectedIndex >= listViewVideoDVD.Items.Count)
                return;
            int iItems   = listViewVideoDVD.Items.Count;
            if (iItems == 0)
                return;
            int iNrSelections = listViewVideoDVD.SelectedItems.Count;
            int iSelection;
            for (iSelection = 0; iSelection < iNrSelections; iSelection++)
            {
                // Unlike the file list, checking and unchecking here apply to every selected row,
                // not only the one at SelectedIndex.
                int iItem = listViewVideoDVD.Items.IndexOf(listViewVideoDVD.SelectedItems[iSelection]);
                VideoDVDListData.VideoDVDListItem row = listViewVideoDVD.Items[iItem] as VideoDVDListData.VideoDVDListItem;
                row.IsSelected = true;
            }
        }

        private void menuDVDUncheckItem_Click(object sender, RoutedEventArgs e)
        {
            if (listViewVideoDVD.Items.Count <= 0)
                return;
            if (listViewVideoDVD.SelectedIndex < 0 ||
                listViewVideoDVD.SelectedIndex >= listViewVideoDVD.Items.Count)
                return;
            int iItems = listViewVideoDVD.Items.Count;
            if (iItems == 0)
                return;
            int iNrSelections = listViewVideoDVD.SelectedItems.Count;
            int iSelection;
            for (iSelection = 0; iSelection < iNrSelections; iSelection++)
            {
                int iItem = listViewVideoDVD.Items.IndexOf(listViewVideoDVD.SelectedItems[iSelection]);
                VideoDVDListData.VideoDVDListItem row = listViewVideoDVD.Items[iItem] as VideoDVDListData.VideoDVDListItem;
                row.IsSelected = false;
            }
        }

        private void menuDVDCheckAll_Click(object sender, RoutedEventArgs e)
        {
            int iItems = listViewVideoDVD.Items.Count;
            if (iItems == 0)
                return;
            int iItem;
            for (iItem = 0; iItem < iItems; iItem++)
            {
                ObservableCollection<VideoDVDListData.VideoDVDListItem> items = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                VideoDVDListData.VideoDVDListItem row = items[iItem];
                row.IsSelected = true;
            }
        }

        private void menuDVDUncheckAll_Click(object sender, RoutedEventArgs e)
        {
            int iItems = listViewVideoDVD.Items.Count;
            if (iItems == 0)
                return;
            int iItem;
            for (iItem = 0; iItem < iItems; iItem++)
            {
                ObservableCollection<VideoDVDListData.VideoDVDListItem> items = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                VideoDVDListData.VideoDVDListItem row = items[iItem];
                row.IsSelected = false;
            }
        }

        /// <summary>
        /// Removes every DVD row at once. Selection tracking is reset so the next disc starts
        /// clean.
        /// </summary>
        public void DVDItemDelete_Click(object sender, RoutedEventArgs e)
        {
            int iItems = listViewVideoDVD.Items.Count;
            if (iItems == 0)
                return;
            (listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>).Clear();
            iDVDLastSelectedIndex = -1;
            mainWindow.EnableMenuItems(false);
            CleanUpPlayer();
        }

        private void menuCutDVDItem_Click(object sender, RoutedEventArgs e)
        {
            if (listViewVideoDVD.Items.Count <= 0)
                return;
            if (listViewVideoDVD.SelectedIndex < 0 ||
                listViewVideoDVD.SelectedIndex >= listViewVideoDVD.Items.Count)
                return;
            int iItems = listViewVideoDVD.Items.Count;
            if (iItems == 0)
                return;
            btnPlayerStop_Click(null, null);
            HideVideoWindow();
            gridCut.Visibility = Visibility.Visible;
            int iSelectedIndex = listViewVideoDVD.SelectedIndex;
            ObservableCollection<VideoDVDListData.VideoDVDListItem> items = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
            VideoDVDListData.VideoDVDListItem  row  = items  [iSelectedIndex];
            // Language and subpicture IDs are looked up by the row's selected indexes. The start
            // is passed in seconds.
            contrCutPlayer.miniPlayer_OpenDVD (row.FileLink, row.iTitle, (int)row.ColLanguageIDs [row.iSelectedLanguage], (int)row.ColSubpictureIDs [row.iSelectedSubpicture], row.lStartTime / (double)TimeSpan.TicksPerSecond, false, 0, false, 0, mainWindow.ucSettings.sPreviewProfileLink);
        }

        public void HideVideoWindow()
        {
            // Close Video-Windows
            this.ctrlPreviewPlayer.HidePlayerWindow(true);
            this.ctrlOriginalPlayer.HidePlayerWindow(true);
        }

        public void ShowVideoWindow()
        {
            // Show Video-Windows
            this.ctrlPreviewPlayer.HidePlayerWindow(false);
            this.ctrlOriginalPlayer.HidePlayerWindow(false);
        }

        /// <summary>
        /// The video windows may come back only when no register, advanced, cut or convert panel
        /// is showing, since they would stand over it.
        /// </summary>
        public bool IsVideoWindowFree()
        {
            return !mainWindow.Register_Border.IsVisible && !gridAdvanced.IsVisible && !gridCut.IsVisible && !gridConvert.IsVisible;
        }

        public void mainWindow_LocationChanged(object sender, EventArgs e)
        {
        }

        public void mainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The cut player is resized too, even while its grid is hidden.
            ctrlPreviewPlayer.ResizePlayerWindow();
            ctrlOriginalPlayer.ResizePlayerWindow();
            contrCutPlayer.ResizePlayerWindow();
        }

        public void CleanUpPlayer()
        {
            // This closes the player windows rather than hiding them; HideVideoWindow is the
            // reversible version.
            this.ctrlPreviewPlayer.ClosePlayerWindow();
            this.ctrlOriginalPlayer.ClosePlayerWindow();
        }

        #region Player Events
        private void btnPlayerPlay_Click(object sender, RoutedEventArgs e)
        {
            this.perfTimer.Start();
            ctrlPreviewPlayer.btnPlayerPlay_Click(null, null);
            // In single-view mode only the enhanced preview plays. Stop and pause are still sent
            // to both players.
            if (mainWindow.g_bUseSingleViewOnly == false)
                ctrlOriginalPlayer.btnPlayerPlay_Click(null, null);
        }

        private void btnPlayerStop_Click(object sender, RoutedEventArgs e)
        {
            ctrlPreviewPlayer.btnPlayerStop_Click(null, null);
            ctrlOriginalPlayer.btnPlayerStop_Click(null, null);
        }

        private void btnPlayerPause_Click(object sender, RoutedEventArgs e)
        {
            ctrlPreviewPlayer.btnPlayerPause_Click(null, null);
            ctrlOriginalPlayer.btnPlayerPause_Click(null, null);
        }

        private void slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This stays true for the length of a drag on the position slider.
            bPositionChanged = true;
        }

        private void slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Start Playing
            try
            {
                ctrlPreviewPlayer.SetCurrentPosistion(playerSlider.Value);
                ctrlOriginalPlayer.SetCurrentPosistion(playerSlider.Value);
            }
            catch (Exception)
            {
            }
            bPositionChanged = false;
        }
        #endregion

    }
}

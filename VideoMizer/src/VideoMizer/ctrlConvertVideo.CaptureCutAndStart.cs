/*
 * Implements the converter control's screenshot capture, the cut editor, volume and seek
 * forwarding, and the start of a conversion run over the file or DVD list. Most handlers branch on
 * eSourceType, so the same action reads from listViewVideoFiles or from listViewVideoDVD. The cut
 * editor stores its positions in dStartPosition, dStopPosition and dDuration; btnSaveCut_Click
 * then copies them onto the selected list item. ConvertFileList later reads those item fields
 * back. btnStart_Click validates the input, resets the progress fields and counters, sets
 * bConverting, and calls ConvertFileList or ConvertDVDList. ConvertFileList hands at most one
 * selected item to cEncoder per call, or finishes the run when no selected item remains or the run
 * was canceled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.IO;
using System.Media;
using System.Windows.Threading;
using System.Timers;
using System.Xml;
using VideoMizer;
using Microsoft.Win32;
using System.Windows.Forms;

namespace VideoMizer
{
    /// <summary>
    /// Interaction logic for ctrlConvertVideo.xaml
    /// </summary>
    public partial class ctrlConvertVideo : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Chooses which list the handlers read and write: SOURCE_TYPE_FILE uses listViewVideoFiles
        /// and its VideoFileListItem entries, and SOURCE_TYPE_DVD uses listViewVideoDVD and its
        /// VideoDVDListItem entries.
        /// </summary>
        enum eSOURCE_TYPE
        {
            SOURCE_TYPE_FILE,
            SOURCE_TYPE_DVD
        };

        /// <summary>
        /// Asks for a target .jpg name, pre-filled with the selected item's FileName, and then
        /// takes one screenshot pair or a timed series, depending on the settings. Each saved image
        /// comes as a pair: a "videomizer" frame from ctrlPreviewPlayer and an "original" frame
        /// from ctrlOriginalPlayer.
        /// </summary>
        private void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();

            string DefFileName = "";

            // Any source type other than SOURCE_TYPE_FILE falls to the DVD branch below, which
            // runs the same guards against listViewVideoDVD.
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                if (listViewVideoFiles.Items.Count <= 0)
                {
                    return;
                }

                // The handler returns silently, without opening a dialog, when the list is empty,
                // when nothing is selected, or when more than one row is selected. This leaves
                // exactly one item whose name can pre-fill the dialog.
                if (listViewVideoFiles.SelectedIndex < 0 || listViewVideoFiles.SelectedIndex >= listViewVideoFiles.Items.Count)
                {
                    return;
                }

                int iFileCount = listViewVideoFiles.Items.Count;
                if (iFileCount == 0)
                {
                    return;
                }

                int iSelectCount = listViewVideoFiles.SelectedItems.Count;
                if (iSelectCount > 1)
                {
                    return;
                }

                int index = listViewVideoFiles.SelectedIndex;

                VideoFileListData.VideoFileListItem videoItem;
                // SelectedIndex is used as an index into the ItemsSource collection, so it only
                // points at the same item while the view shows the collection unsorted and
                // unfiltered.
                ObservableCollection<VideoFileListData.VideoFileListItem> videoObjectCollection = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
                videoItem = videoObjectCollection[index];

                DefFileName = videoItem.FileName;
            }
            else
            {

                if (listViewVideoDVD.Items.Count <= 0)
                {
                    return;
                }

                if (listViewVideoDVD.SelectedIndex < 0 || listViewVideoDVD.SelectedIndex >= listViewVideoDVD.Items.Count)
                {
                    return;
                }

                int iFileCount = listViewVideoDVD.Items.Count;
                if (iFileCount == 0)
                {
                    return;
                }

                int iSelectCount = listViewVideoDVD.SelectedItems.Count;
                if (iSelectCount > 1)
                {
                    return;
                }

                int index = listViewVideoDVD.SelectedIndex;

                VideoDVDListData.VideoDVDListItem videoItem;
                ObservableCollection<VideoDVDListData.VideoDVDListItem> videoObjectCollection = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                videoItem = videoObjectCollection[index];

                DefFileName = videoItem.FileName;
            }

            // The default extension and the filter limit the dialog to .jpg names. The name chosen
            // here is only a base: the suffixes added below make up the real output files.
            saveDialog.FileName = DefFileName;
            saveDialog.DefaultExt = "jpg";
            saveDialog.Filter = "(*.jpg)|*.jpg";

            // Process save file dialog box results
            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //get language data

                string sFullFileName = System.AppDomain.CurrentDomain.BaseDirectory;
                // Display texts come from VideoMizer.xml in the application's base directory. Each
                // message is read as an attribute under /VideoMizer/Messages.
                sFullFileName += "VideoMizer.xml";
                XmlDocument doc = new XmlDocument();
                doc.Load(sFullFileName);
                XmlElement root = doc.DocumentElement;

                // The message window has no buttons and is shown without blocking. It stays up
                // while the captures below run on this thread, and it is closed once they finish.
                XmlNode node = root.SelectSingleNode("/VideoMizer/Messages/@TXT_CREATE_SCREENSHOTS");
                wndMessage msgbox = new wndMessage(node.Value);
                msgbox.HideButtons();
                msgbox.Show();

                // IsChecked is a nullable bool, so bool.Equals with true treats null the same as
                // unchecked; an indeterminate radio button selects the series branch.
                if (bool.Equals(mainWindow.ucSettings.radioScrSingle.IsChecked, true))
                {
                    // Example: choosing C:\v\clip.jpg gives the base C:\v\clip, and the first
                    // probe is "C:\v\clip videomizer.jpg". If that file exists, iCount becomes 1,
                    // the probe becomes "C:\v\clip 1 videomizer.jpg", and outname becomes
                    // "C:\v\clip 1.jpg". The loop goes on until the probe names no existing file.
                    string sFilenNoExt = saveDialog.FileName.Replace(".jpg", "");

                    string sFilenNoExtNo = sFilenNoExt;
                    string sFilenNo = sFilenNoExt + " videomizer.jpg";

                    FileInfo f = new FileInfo(sFilenNo);

                    int iCount = 0;

                    // Only the "videomizer" name is probed. The "original" file written beside it
                    // is assumed to follow the same numbering.
                    while (f.Exists)
                    {
                        iCount++;

                        sFilenNo = sFilenNoExt + " " + iCount + " videomizer.jpg";
                        f = new FileInfo(sFilenNo);

                        sFilenNoExtNo = sFilenNoExt + " " + iCount + ".jpg";
                    }


                    CreateSingleScreenshot(sFilenNoExtNo);
                }
                else
                {
                    // For a series the probe is the first frame's name, "base 0001
                    // videomizer.jpg". On a clash the number goes in parentheses: "C:\v\clip (1)
                    // 0001 videomizer.jpg" is probed, and outname becomes "C:\v\clip (1).jpg".
                    string sFilenNoExt = saveDialog.FileName.Replace(".jpg", "");

                    string sFilenNoExtNo = sFilenNoExt;
                    string sFilenNo = sFilenNoExt + " 0001 videomizer.jpg";

                    FileInfo f = new FileInfo(sFilenNo);

                    int iCount = 0;
                    while (f.Exists)
                    {
                        iCount++;

                        sFilenNo = sFilenNoExt + " (" + iCount + ") 0001 videomizer.jpg";
                        f = new FileInfo(sFilenNo);

                        sFilenNoExtNo = sFilenNoExt + " (" + iCount + ").jpg";
                    }

                    // CreateScreenshots builds each frame name from outname, adding a four-digit
                    // index and the videomizer or original suffix.
                    CreateScreenshots(sFilenNoExtNo);
                }
                // The message window closes only on the OK path. A canceled dialog never opened
                // it.
                msgbox.Close();
            }
        }

        /// <summary>
        /// Captures one frame from each player at the preview player's current position. The names
        /// are derived from outname: "x.jpg" yields "x videomizer.jpg" and "x original.jpg".
        /// </summary>
        private void CreateSingleScreenshot(string outname)
        {
            double curPosition;
            curPosition = ctrlPreviewPlayer.GetCurrentPosistion();
            // The original player is first moved to the preview player's position, so that both
            // captures show the same moment of the video.
            ctrlOriginalPlayer.SetCurrentPosistion(curPosition);

            // VM encoded
            try 
            {
                // Each capture has its own try block, so a failure of the encoded capture does not
                // stop the original capture.
                string sFilenNoExtVm = outname.Replace(".jpg", "");
                sFilenNoExtVm = sFilenNoExtVm + " videomizer.jpg";
                ctrlPreviewPlayer.PlayerCapture(sFilenNoExtVm);
            }
            catch (Exception)
            {
            }

            // Original
            try
            {
                string sFilenNoExtOr = outname.Replace(".jpg", "");
                sFilenNoExtOr = sFilenNoExtOr + " original.jpg";
                ctrlOriginalPlayer.PlayerCapture(sFilenNoExtOr);
            }
            catch (Exception)
            {
            }
    

        }

        /// <summary>
        /// Takes one pair of screenshots every sliderScreenshot seconds through the video. Both
        /// players are moved to each capture point before the frames are taken.
        /// </summary>
        private void CreateScreenshots(string outname)
        {
            double curPosition;

            curPosition = ctrlPreviewPlayer.GetCurrentPosistion();
            ctrlOriginalPlayer.SetCurrentPosistion(curPosition);

            int iDuration;
            int iCaptureStepSeconds;

            // The duration and the step are both truncated to whole numbers before dividing.
            iDuration = (int)ctrlPreviewPlayer.GetCurrentDuration();
            iCaptureStepSeconds = (int)mainWindow.ucSettings.sliderScreenshot.Value;

            // Example: a duration of 125 and a step of 30 give 4 captures, at 30, 60, 90 and 120.
            // The loop starts at 1, so position 0 is never captured, and the leftover 5 seconds
            // are dropped.
            int iCaptureCount = iDuration / iCaptureStepSeconds;
            for (int i = 1; i <= iCaptureCount; i++)
            {
                // Both players are seeked to the same absolute time, so each pair is aligned even
                // if the earlier sync drifted.
                ctrlPreviewPlayer.SetCurrentPosistion(i * iCaptureStepSeconds);
                ctrlOriginalPlayer.SetCurrentPosistion(i * iCaptureStepSeconds);
                
                // VM encoded
                try
                {
                    // The frame number is zero-padded to four digits: i = 7 gives "outname-base
                    // 0007 videomizer.jpg" and "outname-base 0007 original.jpg".
                    string sFilenNoExtVm = outname.Replace(".jpg", "");
                    sFilenNoExtVm = sFilenNoExtVm + " " + String.Format("{0:0000}", i) + " videomizer.jpg";

                    ctrlPreviewPlayer.PlayerCapture(sFilenNoExtVm);
                }
                catch (Exception)
                {
                }

                // Original
                try
                {
                    string sFilenNoExtOr = outname.Replace(".jpg", "");
                    sFilenNoExtOr = sFilenNoExtOr + " " + String.Format("{0:0000}", i) + " original.jpg";
                    ctrlOriginalPlayer.PlayerCapture(sFilenNoExtOr);
                }
                catch (Exception)
                {
                }

            }
        }



        /// <summary>
        /// Opens the cut editor through the menu handler that matches the current source type,
        /// passing null for both the sender and the event arguments.
        /// </summary>
        public void btnCut_Click(object sender, RoutedEventArgs e)
        {
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                menuCut_Click(null, null);
            }
            else
            {
                menuCutDVDItem_Click(null, null);
            }
        }

        /// <summary>
        /// Applies the slider value, truncated to an int, to both players. Each call has its own
        /// try block, so a failure in one player still lets the other change its volume.
        /// </summary>
        private void volSlider_ValueChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                ctrlPreviewPlayer.PlayerSetVolume((int)volSlider.Value);
            }
            catch (Exception)
            {
            }
            try
            {
                ctrlOriginalPlayer.PlayerSetVolume((int)volSlider.Value);
            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// Takes the cut player's current position as the cut start and refreshes the three time
        /// fields. The start and stop may be set in either order.
        /// </summary>
        private void btnSetStart_Click(object sender, RoutedEventArgs e)
        {
            dStartPosition = contrCutPlayer.GetCurrentPosistion();

            CalculateValues();
        }

        private void btnSetStop_Click(object sender, RoutedEventArgs e)
        {
            dStopPosition = contrCutPlayer.GetCurrentPosistion();

            CalculateValues();
        }

        /// <summary>
        /// Shows the start, stop and duration positions as zero-padded HH:MM:SS strings, truncating
        /// fractional seconds. A position of exactly 0.0 leaves its textbox as it was; only the
        /// duration field is forced to 00:00:00 when it cannot be shown.
        /// </summary>
        private void CalculateValues()
        {

            if (dStartPosition > 0.0)
            {

                int iSecondsTemp;
                int iMinutesTemp;
                int iHourTemp;


                // Example: 3725.8 is truncated to 3725. That gives 62 minutes and 5 seconds, then
                // 1 hour and 2 minutes, so the field reads "01:02:05". Hours are not wrapped, and
                // 100 or more hours print with three digits.
                iSecondsTemp = (int)dStartPosition;
                
                iMinutesTemp = iSecondsTemp / 60;
                iSecondsTemp = iSecondsTemp % 60;
                
                iHourTemp = iMinutesTemp / 60;
                iMinutesTemp = iMinutesTemp % 60;

                string tbH = String.Format("{0:D2}", iHourTemp);
                string tbM = String.Format("{0:D2}", iMinutesTemp);
                string tbS = String.Format("{0:D2}", iSecondsTemp);

                string tb = tbH + ":" + tbM + ":" + tbS;

                tbStartTime.Text = tb;

            }

            if (dStopPosition > 0.0)
            {
                int iSecondsTemp;
                int iMinutesTemp;
                int iHourTemp;

                iSecondsTemp = (int)dStopPosition;

                iMinutesTemp = iSecondsTemp / 60;
                iSecondsTemp = iSecondsTemp % 60;

                iHourTemp = iMinutesTemp / 60;
                iMinutesTemp = iMinutesTemp % 60;

                string tbH = String.Format("{0:D2}", iHourTemp);
                string tbM = String.Format("{0:D2}", iMinutesTemp);
                string tbS = String.Format("{0:D2}", iSecondsTemp);

                string tb = tbH + ":" + tbM + ":" + tbS;

                tbEndTime.Text = tb;

            }

            // dDuration is recomputed only when at least one position is set. With both at 0.0,
            // the stored dDuration keeps its earlier value while the field shows 00:00:00.
            if ((dStartPosition > 0.0) || (dStopPosition > 0.0))
            {
                // Example: start 10 and stop 70 give 60, shown as "00:01:00". Start 30 with no
                // stop set gives -30, which is stored in dDuration but displayed as 00:00:00.
                // btnSaveCut_Click treats that as no cut.
                dDuration = dStopPosition - dStartPosition;
                if (dDuration > 0.0)
                {
                    int iSecondsTemp;
                    int iMinutesTemp;
                    int iHourTemp;

                    iSecondsTemp = (int)dDuration;

                    iMinutesTemp = iSecondsTemp / 60;
                    iSecondsTemp = iSecondsTemp % 60;

                    iHourTemp = iMinutesTemp / 60;
                    iMinutesTemp = iMinutesTemp % 60;

                    string tbH = String.Format("{0:D2}", iHourTemp);
                    string tbM = String.Format("{0:D2}", iMinutesTemp);
                    string tbS = String.Format("{0:D2}", iSecondsTemp);

                    string tb = tbH + ":" + tbM + ":" + tbS;

                    tbDurationTime.Text = tb;

                }
                else
                {
                    tbDurationTime.Text = "00:00:00";
                }
            }
            else
            {
                tbDurationTime.Text = "00:00:00";
            }

        }

        /// <summary>
        /// Saves the cut onto the selected list item and closes the cut editor. When dDuration is
        /// zero or negative, the editor closes the same way but nothing is written to the item.
        /// </summary>
        private void btnSaveCut_Click(object sender, RoutedEventArgs e)
        {
            if (dDuration <= 0.0)
            {
                gridCut.Visibility = Visibility.Hidden;
                contrCutPlayer.ClosePlayerWindow();
                ShowVideoWindow();
                return;
            }

            // The stop, start and display string are written in three separate try blocks. Each
            // one reads SelectedIndex again, so a failure in one, such as an index of -1, does not
            // prevent the others from running.
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                try
                {
                    int index = listViewVideoFiles.SelectedIndex;

                    VideoFileListData.VideoFileListItem videoItem;
                    ObservableCollection<VideoFileListData.VideoFileListItem> videoObjectCollection = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;

                    videoItem = videoObjectCollection[index];

                    videoItem.dCutStopPosition = dStopPosition;
                }
                catch
                {
                }


                try
                {
                    int index = listViewVideoFiles.SelectedIndex;
                    VideoFileListData.VideoFileListItem videoItem;
                    ObservableCollection<VideoFileListData.VideoFileListItem> videoObjectCollection = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;

                    videoItem = videoObjectCollection[index];

                    videoItem.dCutStartPosition = dStartPosition;
                }
                catch
                {
                }


                try
                {
                    int index = listViewVideoFiles.SelectedIndex;
                    VideoFileListData.VideoFileListItem videoItem;
                    ObservableCollection<VideoFileListData.VideoFileListItem> videoObjectCollection = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;

                    videoItem = videoObjectCollection[index];

                    // CutString takes the form "HH:MM:SS - HH:MM:SS". It is longer than one
                    // character, so ConvertFileList reports it as the active cut.
                    videoItem.CutString = tbStartTime.Text + " - " + tbEndTime.Text;
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    int index = listViewVideoDVD.SelectedIndex;
                    VideoDVDListData.VideoDVDListItem videoItem;
                    ObservableCollection<VideoDVDListData.VideoDVDListItem> videoObjectCollection = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                    videoItem = videoObjectCollection[index];
                    videoItem.dCutStopPosition = dStopPosition;
                }
                catch
                {
                }


                try
                {
                    int index = listViewVideoDVD.SelectedIndex;
                    VideoDVDListData.VideoDVDListItem videoItem;
                    ObservableCollection<VideoDVDListData.VideoDVDListItem> videoObjectCollection = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                    videoItem = videoObjectCollection[index];
                    videoItem.dCutStartPosition = dStartPosition;
                }
                catch
                {
                }


                try
                {
                    int index = listViewVideoDVD.SelectedIndex;
                    VideoDVDListData.VideoDVDListItem videoItem;
                    ObservableCollection<VideoDVDListData.VideoDVDListItem> videoObjectCollection = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                    videoItem = videoObjectCollection[index];
                    videoItem.CutString = tbStartTime.Text + " - " + tbEndTime.Text;
                }
                catch
                {
                }

            }


            // The closing sequence is the same as in the cancel handler: hide the cut grid, close
            // the cut player window, then restore the main video window.
            gridCut.Visibility = Visibility.Hidden;
            contrCutPlayer.ClosePlayerWindow();
            ShowVideoWindow();
        }

        private void btnCancelCut_Click(object sender, RoutedEventArgs e)
        {
            gridCut.Visibility = Visibility.Hidden;
            contrCutPlayer.ClosePlayerWindow();
            ShowVideoWindow();
        }

        /// <summary>
        /// Clears the editor's fields and the selected item's cut, so the next conversion of that
        /// item uses no cut range.
        /// </summary>
        private void btnResetCut_Click(object sender, RoutedEventArgs e)
        {
            tbStartTime.Text = "00:00:00";
            tbEndTime.Text = "00:00:00";
            tbDurationTime.Text = "00:00:00";

            dStartPosition = 0.0;
            dStopPosition = 0.0;
            dDuration = 0.0;

            // The cut positions on the item are set to 0, matching the editor fields that were
            // just cleared.
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                try
                {
                    int index = listViewVideoFiles.SelectedIndex;
                    VideoFileListData.VideoFileListItem videoItem;
                    ObservableCollection<VideoFileListData.VideoFileListItem> videoObjectCollection = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
                    videoItem = videoObjectCollection[index];
                    videoItem.dCutStopPosition = 0;
                    videoItem.dCutStartPosition = 0;
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    int index = listViewVideoDVD.SelectedIndex;
                    VideoDVDListData.VideoDVDListItem videoItem;
                    ObservableCollection<VideoDVDListData.VideoDVDListItem> videoObjectCollection = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                    videoItem = videoObjectCollection[index];
                    videoItem.dCutStopPosition = 0;
                    videoItem.dCutStartPosition = 0;
                }
                catch
                {
                }
            }

            // CutString is reset to "-", which has length 1. ConvertFileList's Length > 1 test
            // then treats the item as having no cut to report.
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                try
                {
                    int index = listViewVideoFiles.SelectedIndex;
                    VideoFileListData.VideoFileListItem videoItem;
                    ObservableCollection<VideoFileListData.VideoFileListItem> videoObjectCollection = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
                    videoItem = videoObjectCollection[index];
                    videoItem.CutString = "-";
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    int index = listViewVideoDVD.SelectedIndex;
                    VideoDVDListData.VideoDVDListItem videoItem;
                    ObservableCollection<VideoDVDListData.VideoDVDListItem> videoObjectCollection = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                    videoItem = videoObjectCollection[index];
                    videoItem.CutString = "-";
                }
                catch
                {
                }

            }

        }

#region Cut Player Functions

        /// <summary>
        /// These buttons only forward to the cut player's own play, pause and stop handlers,
        /// passing null arguments.
        /// </summary>
        private void btnCutPlayerPause_Click(object sender, RoutedEventArgs e)
        {
            contrCutPlayer.btnPlayerPause_Click(null, null);
        }

        private void btnCutPlayerPlay_Click(object sender, RoutedEventArgs e)
        {
            contrCutPlayer.btnPlayerPlay_Click(null, null);
        }

        private void btnCutPlayerStop_Click(object sender, RoutedEventArgs e)
        {
            contrCutPlayer.btnPlayerStop_Click(null, null);
        }

        /// <summary>
        /// bPositionChanged stays true while the left button is held on the cut slider. It is set
        /// on press and cleared after the seek on release.
        /// </summary>
        private void playerCutSlider_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            bPositionChanged = true;
        }

        private void playerCutSlider_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // The cut player seeks once, on release, to the slider's final value. Values
                // passed while dragging are not applied.
                contrCutPlayer.SetCurrentPosistion(playerCutSlider.Value);
            }
            catch (Exception)
            {
            }

            bPositionChanged = false;
        }


        private void gridCut_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

#endregion

        /// <summary>
        /// Validates the input and starts a conversion run over the selected items of the current
        /// list. The checks return early, each with a localized message, when the list is empty,
        /// when the target folder does not exist, or when no item is checked.
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {

            //conversion, checking
            if (bConverting == true)
            {
                // bConverting blocks a second start while a run is in progress. It is set to true
                // further down, after all the checks pass.
                return;
            }

            //get language data

            string sFullFileName = System.AppDomain.CurrentDomain.BaseDirectory;
            // Unlike btnCapture_Click, this loads the language file before any check, because
            // several of the checks below show a message from it.
            sFullFileName += "VideoMizer.xml";
            XmlDocument doc = new XmlDocument();
            doc.Load(sFullFileName);
            XmlElement root = doc.DocumentElement;


            //is there a file ?
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                if (listViewVideoFiles.Items.Count <= 0)
                {
                    XmlNode node = root.SelectSingleNode("/VideoMizer/Messages/@TXT_NO_ENTRYS");
                    wndMessage msgbox = new wndMessage(node.Value);
                    msgbox.ShowDialog();
                    return;
                }
            }


            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                if (listViewVideoDVD.Items.Count <= 0)
                {
                    XmlNode node = root.SelectSingleNode("/VideoMizer/Messages/@TXT_NO_ENTRYS");
                    wndMessage msgbox = new wndMessage(node.Value);
                    msgbox.ShowDialog();
                    return;
                }
            }

            //is the target path available
            DirectoryInfo pathExists;
            // Only the folder's existence is checked here. The path text is passed on unchanged to
            // the encoder as the output directory.
            pathExists = new DirectoryInfo(TextboxConvertPath.Text);

            if (pathExists.Exists == false)
            {
                XmlNode node = root.SelectSingleNode("/VideoMizer/Messages/@TXT_INVALID_PATH");
                wndMessage msgbox = new wndMessage(node.Value);
                msgbox.ShowDialog();
                return;
            }

            btnConvertDone.Visibility = Visibility.Hidden;
            btnCancelConvert.Visibility = Visibility.Visible;

            // The per-item progress info is cleared before the run. ConvertFileList sets these
            // values again for each item it hands over.
            bConvertEnhance = false;
            bConvertAutoOptimize = false;
            iConvertSliderValue = 0;
            bConvertAutoColor = false;
            bConvertHDR = false;

            sConvertAngle = "";
            sConvertCut = "";

            txtInfoFile.Text = "";
            txtInfoOutput.Text = "";
            txtInfoFormat.Text = "";
            txtInfoResolution.Text = "";
            txtInfoQuality.Text = "";
            progConvertCurrent.Value = 0.0;
            progConvertAll.Value = 0.0;
            txtConvertAll.Text = "0%";

            XmlNode node1 = root.SelectSingleNode("/VideoMizer/Convert/Progress/@TXT_INFO_WORKING");
            txtConvertStatus.Text = node1.Value;

            // iSelectedAll counts the checked items for the overall progress, and iSelectedCur
            // counts the items handed to the encoder so far. iCurConvertIndex is where
            // ConvertFileList starts searching for the next checked item.
            iSelectedAll = 0;
            iSelectedCur = 0;
            sCurConvertPath = null;
            iCurConvertIndex = 0;

            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                // The IsSelected flag on each item is counted here, not the list view's row
                // selection. Any number of checked items can be converted in one run.
                for (int i = 0; i < listViewVideoFiles.Items.Count; i++)
                {
                    if ((listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[i].IsSelected == true)
                    {
                        iSelectedAll++;
                    }
                }

                if (iSelectedAll <= 0)
                {
                    XmlNode node = root.SelectSingleNode("/VideoMizer/Messages/@TXT_NO_ENTRYS_SEL");
                    wndMessage msgbox = new wndMessage(node.Value);
                    msgbox.ShowDialog();
                    return;
                }
            }

            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                for (int i = 0; i < listViewVideoDVD.Items.Count; i++)
                {
                    if ((listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>)[i].IsSelected == true)
                    {
                        iSelectedAll++;
                    }
                }

                if (iSelectedAll <= 0)
                {
                    XmlNode node = root.SelectSingleNode("/VideoMizer/Messages/@TXT_NO_ENTRYS_SEL");
                    wndMessage msgbox = new wndMessage(node.Value);
                    msgbox.ShowDialog();
                    return;
                }
            }


            // These flags are set only after every check has passed, so an early return leaves no
            // half-started run behind.
            bConverting = true;
            bConvertCanceled = false;

            try
            {
                perfTimer.Stop();
            }
            catch
            {
            }

            // The converter is started before the start time is recorded and before the player is
            // stopped.
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                ConvertFileList();
            }
            else
            {
                ConvertDVDList();
            }

            // The start time shows the wall-clock hour, minute and second, each padded to two
            // digits, as in "09 : 05 : 03".
            dtConStartTime = DateTime.Now;
            
            string tbS = String.Format("{0:D2}", dtConStartTime.Second);
            string tbM = String.Format("{0:D2}", dtConStartTime.Minute);
            string tbH = String.Format("{0:D2}", dtConStartTime.Hour);

            txtConvertStartTime.Text = tbH + " : " + tbM + " : " + tbS;


            // The main player is stopped and the conversion grid is shown last, after the first
            // item has already been handed to the encoder.
            btnPlayerStop_Click(null, null);

            gridConvert.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Lets the user pick the output folder, starting the dialog at stdUserFolder. The chosen
        /// path is stored in TextboxConvertPath with a trailing backslash.
        /// </summary>
        private void btnTargetPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
            folder.SelectedPath = stdUserFolder;
            if (folder.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string pathNew = folder.SelectedPath;
            // The Remove call keeps only the last character. "C:\Videos" gives "s", so a backslash
            // is appended and the result is "C:\Videos\". A root such as "D:\" already ends in a
            // backslash and is kept as it is.
            string plus = pathNew.Remove(0,pathNew.Length - 1);
            if (plus != "\\")
            {
                pathNew += "\\";
            }

            TextboxConvertPath.Text = pathNew;
        }

        /// <summary>
        /// Does nothing until bAppInitialized is set, so value changes raised before that point do
        /// not call SyncVideoProfile.
        /// </summary>
        private void convertQualitySlider_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (bAppInitialized == false)
            {
                return;
            }

            SyncVideoProfile();
        }

        //convert a File List
        private void ConvertFileList()
        {
            // Advances iCurConvertIndex to the next item whose IsSelected flag is set, or past the
            // end of the list. bIsCicked is never changed, so the loop ends only through one of
            // its two breaks.
            bool bIsCicked = false;

            while (bIsCicked == false)
            {
                if (listViewVideoFiles.Items.Count <= iCurConvertIndex)
                {
                    break;
                }

                if ((listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[iCurConvertIndex].IsSelected == true)
                {
                    break;
                }

                iCurConvertIndex++;
            }

            // Each call hands at most one item to the encoder. iCurConvertIndex is left on that
            // item and is not advanced here.
            if (listViewVideoFiles.Items.Count > iCurConvertIndex && bConvertCanceled == false)	//files to convert, no cancel
            {
                VideoFileListData.VideoFileListItem videoItem;
                ObservableCollection<VideoFileListData.VideoFileListItem> videoObjectCollection = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
                videoItem = videoObjectCollection[iCurConvertIndex];

                //set profile
                if (bool.Equals(checkAutoFormat.IsChecked, true))
                {
                    SetXMLIn2OutProfile();
                }
                else
                {
                    SetXMLVideoProfile();
                }

                bConvertCanceled = false;

                // What the item before set for the progress info, and its output path, are
                // cleared, since the steps below set them only where this item has them.
                bConvertHDR = false;
                bConvertAutoOptimize = false;
                sConvertAngle = "";
                sConvertCut = "";
                sCurConvertPath = null;

                // The global enhance settings apply only when checkEnhance is checked. Otherwise
                // the item is converted without enhancement, unless it has its own single
                // settings.
                bool bEnhance = false;
                int iSliderValue = 0;
                bool bAutoColor = false;

                if (bool.Equals(checkEnhance.IsChecked, true))
                {
                    bEnhance = true;

                    iSliderValue = (int)enhanceQualitySlider.Value;

                    iConvertSliderValue = iSliderValue;

                    if (bool.Equals(checkAutoColor.IsChecked, true))
                    {
                        bAutoColor = true;
                    }

                    // HDR adds 25 to the slider value and caps it at 200. For example, 190 becomes
                    // 200 and 100 becomes 125.
                    if (bool.Equals(checkHDR.IsChecked, true))
                    {
                        bConvertHDR = true;

                        iSliderValue = iSliderValue + 25;
                        if (iSliderValue > 200)
                            iSliderValue = 200;
                    }

                    // Auto optimize is checked after HDR and overrides its boost, setting the
                    // value to a flat 100 and forcing auto color on. bConvertHDR still stays true
                    // for the progress info.
                    if (bool.Equals(checkAutoOptimize.IsChecked, true))
                    {
                        bConvertAutoOptimize = true;
                        iSliderValue = 100;
                        bAutoColor = true;
                    }
                }

                // The item's own settings replace the global enhance value and turn auto optimize
                // off. Auto color is only ever turned on here, so a global auto color choice
                // carries over to the item.
                if (videoItem.IsSingleSelect)
                {
                    bConvertAutoOptimize = false;
                    bEnhance = true;

                    iSliderValue = videoItem.SingleEnhanceValue;
                    iConvertSliderValue = iSliderValue;

                    if (videoItem.AutoColorSingle)
                    {
                        bAutoColor = true;
                    }

                    if (videoItem.HDRSingle)
                    {
                        bConvertHDR = true;

                        iSliderValue = iSliderValue + 25;
                        if (iSliderValue > 200)
                            iSliderValue = 200;
                    }

                }


            // IsChecked is converted with Convert.ToBoolean, so null counts as unchecked.
            bool bKeepFilename = false;
            if (Convert.ToBoolean(mainWindow.ucSettings.radioKeepName.IsChecked))
            {
                bKeepFilename = true ;
            }

            string add = null;
            // Characters that Windows does not allow in file names are removed from the custom
            // suffix, so "a:b?" becomes "ab". An empty result still counts as a suffix and is
            // appended.
            if (Convert.ToBoolean(mainWindow.ucSettings.radioAddCustom.IsChecked))
            {
                add = mainWindow.ucSettings.txtCustomString.Text;
                add = add.Replace("\\", "");
                add = add.Replace("/", "");
                add = add.Replace(":", "");
                add = add.Replace("*", "");
                add = add.Replace("?", "");
                add = add.Replace("\"", "");
                add = add.Replace("<", "");
                add = add.Replace(">", "");
                add = add.Replace("|", "");
            }

            // The suffix is appended to FileName as it is, with nothing in between.
            string NewFileName = videoItem.FileName;
            if (add != null)
            {
                NewFileName = videoItem.FileName + add;
            }

            int Angle = videoItem.Angle;

            bConvertEnhance = bEnhance;
            bConvertAutoColor = bAutoColor;
                
            // The angle and cut strings only feed the progress display. The encoder receives the
            // numeric Angle and the cut positions.
            if (videoItem.Angle != 0)
            {
                sConvertAngle = videoItem.AngleString;
            }

            // A CutString of "-", which btnResetCut_Click sets, has length 1 and is not reported
            // as a cut.
            if (videoItem.CutString.Length > 1)
            {
                sConvertCut = videoItem.CutString;
            }

            double dStart = videoItem.dCutStartPosition;
            double dStop = videoItem.dCutStopPosition;

            // The convert-only setting ignores the item's cut and always converts from 0.0 up to
            // sliderConvert's value.
            if (bool.Equals(mainWindow.ucSettings.checkBoxConvertOnly.IsChecked, true))
            {
                dStart = 0.0;
                dStop = mainWindow.ucSettings.sliderConvert.Value;
            }

                // The encoder receives the source link, the output name and folder, the profile,
                // the cut range, the enhance settings and the rotation for this one item. Run is
                // then called to start it.
                cEncoder.AddVideoFile(this, 
                                      bKeepFilename, 
                                      videoItem.FileLink,
									  NewFileName,								
									  TextboxConvertPath.Text,
									  g_sExtension,
									  g_sProfile,
                                      dStart,
                                      dStop,
                                      bEnhance,
									  iSliderValue,
                                      bAutoColor,
									  Angle);
				// iSelectedCur counts the items handed to the encoder, including the item just
				// added.
				iSelectedCur++;
				
				try
				{
					// Any exception from Run is swallowed. The run is then left with bConverting
					// still true.
					cEncoder.Run();
				}
				catch
				{
				}
            }
            else
            {
                // Finishing branch: reached when no checked item remains at or after
                // iCurConvertIndex, or when bConvertCanceled is set. It resets the counters and
                // progress bars and shows the localized done text.
                iCurConvertIndex = 0;
                iSelectedAll = 0;
                iSelectedCur = 0;
                
                progConvertCurrent.Value = 0.0;
                progConvertAll.Value = 0.0;

                string sFullFileName = System.AppDomain.CurrentDomain.BaseDirectory;
                sFullFileName += "VideoMizer.xml";
                XmlDocument doc = new XmlDocument();
                doc.Load(sFullFileName);
                XmlElement root = doc.DocumentElement;


                XmlNode node1 = root.SelectSingleNode("/VideoMizer/Convert/Progress/@TXT_INFO_DONE");
                txtConvertStatus.Text = node1.Value;

                txtInfoFile.Text = "";
                txtInfoOutput.Text = "";
                txtInfoFormat.Text = "";
                txtInfoResolution.Text = "";
                txtInfoQuality.Text = "";
                txtConvertAll.Text = "100%";

                btnConvertDone.Visibility = Visibility.Visible;
                btnCancelConvert.Visibility = Visibility.Hidden;

                // On cancel the user is asked before sCurConvertPath is deleted, unless the cancel
                // came before the first progress report named it. Beep and shutdown happen only
                // after a run that was not canceled.
                if (bConvertCanceled)
                {
                    bConvertCanceled = false;

                    wndDelResolution del = new wndDelResolution(null);

                    if (sCurConvertPath != null && del.ShowDialog() == true)
                    {
                        File.Delete(sCurConvertPath);
                    }
                }
                else
                {
                    if (bool.Equals(mainWindow.ucSettings.checkBoxAudioSignal.IsChecked, true))
                    {
                        System.Media.SystemSounds.Beep.Play();
                    }

                    if (bool.Equals(checkBoxShutdown.IsChecked, true))
                    {
                        // Runs the Windows shutdown command with -s to shut down, -f to force
                        // running applications to close, and -t 0 for no delay. This happens
                        // immediately after the beep.
                        System.Diagnostics.Process.Start("Shutdown", "-s -f -t 0");
                    }
                }

                // Clearing the path and bConverting ends the run, so btnStart_Click can start a
                // new one.
                sCurConvertPath = null;

                bConverting = false;

                txtConvertStartTime.Text = "00 : 00 : 00";
                txtConvertStopTime.Text = "00 : 00 : 00";
            }
        }
    }
}

/*
 * Runs a batch conversion of the selected DVD titles one at a time and reports its progress in the
 * conversion panel. ConvertDVDList queues the next selected item on cEncoder and starts it.
 * OnConvertStop advances iCurConvertIndex and calls back into ConvertFileList or ConvertDVDList,
 * which forms the loop that ends in the finish branch. Per-item fields such as bConvertHDR,
 * sConvertAngle and sCurConvertPath are set while an item starts or runs, and OnConvertProgress
 * reads them to fill the info labels. The cancel and done buttons and the auto-format toggles
 * adjust the same panel and header text.
 */
#pragma warning disable 1591

namespace VideoMizer {
    
    
    /// <summary>
    /// ctrlConvertVideo
    /// </summary>
    public partial class ctrlConvertVideo : System.Windows.Controls.UserControl {

        /// <summary>
        /// Converts the DVD item at iCurConvertIndex, or finishes the batch when no selected item
        /// is left or a cancel was flagged. iCurConvertIndex is kept between calls, and
        /// OnConvertStop increments it before calling here again.
        /// </summary>
        private void ConvertDVDList() {
            System.Collections.ObjectModel.ObservableCollection<VideoDVDListData.VideoDVDListItem> dvdItems = listViewVideoDVD.ItemsSource as System.Collections.ObjectModel.ObservableCollection<VideoDVDListData.VideoDVDListItem>;
            // Skips unselected rows, so iCurConvertIndex lands on the next selected item or runs
            // past the end of the list.
            while (listViewVideoDVD.Items.Count > iCurConvertIndex && !dvdItems[iCurConvertIndex].IsSelected) {
                iCurConvertIndex++;
            }

            if (listViewVideoDVD.Items.Count > iCurConvertIndex && !bConvertCanceled) {
                VideoDVDListData.VideoDVDListItem item = dvdItems[iCurConvertIndex];
                System.IO.FileInfo sourceInfo = new System.IO.FileInfo(item.FileLink);
                // A missing source shows a localized message and returns before anything is queued
                // on cEncoder. Nothing on this path advances iCurConvertIndex or resets the batch
                // counters.
                if (!sourceInfo.Exists) {
                    // Localized strings come from VideoMizer.xml in the application base
                    // directory. A null XmlResolver keeps the load from resolving external DTDs or
                    // entities.
                    string sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory + "VideoMizer.xml";
                    System.Xml.XmlDocument languageDoc = new System.Xml.XmlDocument();
                    languageDoc.XmlResolver = null;
                    languageDoc.Load(sLanguageFile);
                    System.Xml.XmlNode messageNode = languageDoc.DocumentElement.SelectSingleNode("/VideoMizer/Messages/@TXT_DVD_NOT_FOUND");
                    wndMessage message = new wndMessage(messageNode.Value);
                    message.ShowDialog();
                    return;
                }

                if (checkAutoFormat.IsChecked == true) {
                    SetXMLIn2OutProfile();
                } else {
                    SetXMLVideoProfile();
                }

                // Resets the per-item display state that OnConvertProgress reads. sCurConvertPath
                // stays null until the first progress callback reports the output file.
                bConvertCanceled = false;
                bConvertHDR = false;
                bConvertAutoOptimize = false;
                sConvertAngle = "";
                sConvertCut = "";
                sCurConvertPath = null;
                bool bEnhance = false;
                int iEnhanceValue = 0;
                bool bAutoColor = false;
                if (checkEnhance.IsChecked == true) {
                    bEnhance = true;
                    iEnhanceValue = (int)enhanceQualitySlider.Value;
                    // Captures the slider value before any HDR bump, so the quality label shows
                    // the user's setting, not the boosted value passed to the encoder.
                    iConvertSliderValue = iEnhanceValue;
                    if (checkAutoColor.IsChecked == true) {
                        bAutoColor = true;
                    }
                    if (checkHDR.IsChecked == true) {
                        bConvertHDR = true;
                        // HDR adds 25 to the enhance strength, capped at 200. For example, a
                        // slider value of 190 gives 215, which is clamped to 200.
                        iEnhanceValue += 25;
                        if (iEnhanceValue > 200) {
                            iEnhanceValue = 200;
                        }
                    }
                    // Auto optimize replaces the strength with a fixed 100 and forces auto color.
                    // Any HDR bump is discarded, but bConvertHDR stays true.
                    if (checkAutoOptimize.IsChecked == true) {
                        bConvertAutoOptimize = true;
                        iEnhanceValue = 100;
                        bAutoColor = true;
                    }
                }

                // Per-item settings override the global slider and switch off auto optimize.
                // bAutoColor and bConvertHDR can only be turned on here, so values already set
                // from the global checkboxes remain.
                if (item.IsSingleSelect) {
                    bConvertAutoOptimize = false;
                    bEnhance = true;
                    iEnhanceValue = item.SingleEnhanceValue;
                    iConvertSliderValue = iEnhanceValue;
                    if (item.AutoColorSingle) {
                        bAutoColor = true;
                    }
                    if (item.HDRSingle) {
                        bConvertHDR = true;
                        iEnhanceValue += 25;
                        if (iEnhanceValue > 200) {
                            iEnhanceValue = 200;
                        }
                    }
                }

                bool bKeepName = mainWindow.ucSettings.radioKeepName.IsChecked == true;

                string sCustomString = null;
                if (mainWindow.ucSettings.radioAddCustom.IsChecked == true) {
                    sCustomString = mainWindow.ucSettings.txtCustomString.Text;
                    // Strips the characters \ / : * ? " < > | that Windows does not allow in file
                    // names, since the custom text is appended to the output name.
                    sCustomString = sCustomString.Replace("\\", "");
                    sCustomString = sCustomString.Replace("/", "");
                    sCustomString = sCustomString.Replace(":", "");
                    sCustomString = sCustomString.Replace("*", "");
                    sCustomString = sCustomString.Replace("?", "");
                    sCustomString = sCustomString.Replace("\"", "");
                    sCustomString = sCustomString.Replace("<", "");
                    sCustomString = sCustomString.Replace(">", "");
                    sCustomString = sCustomString.Replace("|", "");
                }

                string sOutputName = item.FileName;
                if (sCustomString != null) {
                    sOutputName = item.FileName + sCustomString;
                }

                double dStartSeconds;
                double dStopSeconds;
                // Without chapters, the item's range is converted from ticks (10,000,000 per
                // second) to seconds. For example, lStartTime 600,000,000 with lDuration
                // 300,000,000 gives 60 to 90 s. With chapters, the pair 0 and -1 is passed
                // instead.
                if (item.iNumberOfChapters == 0) {
                    dStartSeconds = item.lStartTime / (double)System.TimeSpan.TicksPerSecond;
                    dStopSeconds = (item.lStartTime + item.lDuration) / (double)System.TimeSpan.TicksPerSecond;
                } else {
                    dStartSeconds = 0d;
                    dStopSeconds = -1d;
                }

                // Maps the selected audio-language and subpicture indices to their stream IDs for
                // the encoder.
                int iLanguageID = (int)item.ColLanguageIDs[item.iSelectedLanguage];
                int iSubpictureID = (int)item.ColSubpictureIDs[item.iSelectedSubpicture];

                bConvertEnhance = bEnhance;
                bConvertAutoColor = bAutoColor;
                if (item.Angle != 0) {
                    sConvertAngle = item.AngleString;
                }
                // Only a cut description longer than one character is shown in the quality label.
                if (item.CutString.Length > 1) {
                    sConvertCut = item.CutString;
                }

                double dCutStart = item.dCutStartPosition;
                double dCutStop = item.dCutStopPosition;
                // The convert-only setting replaces the item's cut range with 0 up to the settings
                // slider value.
                if (mainWindow.ucSettings.checkBoxConvertOnly.IsChecked == true) {
                    dCutStart = 0d;
                    dCutStop = mainWindow.ucSettings.sliderConvert.Value;
                }

                cEncoder.AddVideoDVD(this, bKeepName, item.FileLink, item.iTitle, TextboxConvertPath.Text, dStartSeconds, dStopSeconds, iLanguageID, iSubpictureID, sOutputName, g_sExtension, g_sProfile, dCutStart, dCutStop, bEnhance, iEnhanceValue, bAutoColor, item.Angle);
                // Incremented before Run, so while an item encodes iSelectedCur is its 1-based
                // position. OnConvertProgress relies on this.
                iSelectedCur++;
                try {
                    // Any exception from Run is swallowed.
                    cEncoder.Run();
                } catch {
                }
            } else {
                // Finish branch, reached when the list is exhausted or bConvertCanceled is set. It
                // resets the counters and progress bars and shows the done state.
                iCurConvertIndex = 0;
                iSelectedAll = 0;
                iSelectedCur = 0;
                progConvertCurrent.Value = 0d;
                progConvertAll.Value = 0d;

                string sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory + "VideoMizer.xml";
                System.Xml.XmlDocument languageDoc = new System.Xml.XmlDocument();
                languageDoc.XmlResolver = null;
                languageDoc.Load(sLanguageFile);
                System.Xml.XmlNode doneNode = languageDoc.DocumentElement.SelectSingleNode("/VideoMizer/Convert/Progress/@TXT_INFO_DONE");
                txtConvertStatus.Text = doneNode.Value;

                txtInfoFile.Text = "";
                txtInfoOutput.Text = "";
                txtInfoFormat.Text = "";
                txtInfoResolution.Text = "";
                txtInfoQuality.Text = "";
                txtConvertAll.Text = "100%";
                btnConvertDone.Visibility = System.Windows.Visibility.Visible;
                btnCancelConvert.Visibility = System.Windows.Visibility.Hidden;

                // On cancel, offers to delete the partial output. The file is deleted only if a
                // progress callback recorded its path and the dialog returns true.
                if (bConvertCanceled) {
                    bConvertCanceled = false;
                    wndDelResolution deleteDialog = new wndDelResolution(null);
                    if (sCurConvertPath != null && deleteDialog.ShowDialog().Value) {
                        System.IO.File.Delete(sCurConvertPath);
                    }
                } else {
                    if (mainWindow.ucSettings.checkBoxAudioSignal.IsChecked == true) {
                        System.Media.SystemSounds.Beep.Play();
                    }
                    if (checkBoxShutdown.IsChecked == true) {
                        // Runs the Windows shutdown command with a forced, immediate power-off
                        // after a batch that was not canceled.
                        System.Diagnostics.Process.Start("Shutdown", "-s -f -t 0");
                    }
                }

                sCurConvertPath = null;
                bConverting = false;
                txtConvertStartTime.Text = "00 : 00 : 00";
                txtConvertStopTime.Text = "00 : 00 : 00";
            }
        }

        /// <summary>
        /// Keeps the video preview window hidden while the conversion panel is visible and shows it
        /// again when the panel hides.
        /// </summary>
        private void gridConvert_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            if (!gridConvert.IsVisible) {
                ShowVideoWindow();
                return;
            }
            HideVideoWindow();
        }

        /// <summary>
        /// Progress callback for the current item: iProgressValue is its percent, and outputfile is
        /// the path being written. The path is kept for the cancel-delete prompt and for the date
        /// copy in OnConvertStop.
        /// </summary>
        public void OnConvertProgress(int iProgressValue, string outputfile) {
            sCurConvertPath = outputfile;

            string sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory + "VideoMizer.xml";
            System.Xml.XmlDocument languageDoc = new System.Xml.XmlDocument();
            languageDoc.XmlResolver = null;
            languageDoc.Load(sLanguageFile);
            System.Xml.XmlElement root = languageDoc.DocumentElement;

            // Keeps the text after the last backslash. With no backslash, LastIndexOf gives -1, so
            // nothing is removed. Names over 50 characters are cut to 50 plus "...".
            string sShortName = outputfile.Remove(0, outputfile.LastIndexOf("\\") + 1);
            if (sShortName.Length > 50) {
                sShortName = sShortName.Remove(50);
                sShortName += "...";
            }
            txtInfoFile.Text = string.Concat(iSelectedCur, " / ", iSelectedAll, ", ", sShortName);

            if (checkAutoFormat.IsChecked == true) {
                txtInfoFormat.Text = comboType.Text;
            } else {
                txtInfoFormat.Text = comboFormat.Text;
            }

            string sChannels;
            if (comboChannels.SelectedIndex == 0) {
                sChannels = root.SelectSingleNode("/VideoMizer/Globals/@TXT_MONO").Value;
            } else {
                sChannels = root.SelectSingleNode("/VideoMizer/Globals/@TXT_STEREO").Value;
            }

            string sResolution = comboScreensize.Text;
            // Index 0 of the keep-resolution and keep-framerate combos shows "-" in place of the
            // chosen value.
            if (comboKeepResolution.SelectedIndex == 0) {
                sResolution = "-";
            }
            string sFramerate = comboFramerate.Text;
            if (comboKeepFramerate.SelectedIndex == 0) {
                sFramerate = "-";
            }
            int iVideoRate = (int)videorateSlider.Value;

            txtInfoOutput.Text = "Video: " + sResolution + ", " + iVideoRate.ToString() + " kbps, " + sFramerate + " fps; Audio: " + sChannels + ", " + comboAudioBitrate.Text + " kbps, " + comboSamplerate.Text + " Hz";
            // In auto-format mode the composed settings line is replaced by sAutoOptimizeText.
            if (checkAutoFormat.IsChecked == true) {
                txtInfoOutput.Text = sAutoOptimizeText;
            }

            if (bConvertEnhance) {
                string sAutoColor = root.SelectSingleNode("/VideoMizer/Convert/Photo/@TXT_ENHANCE_AUTOCOLOR").Value;
                if (!bConvertAutoColor) {
                    sAutoColor = "-";
                }
                string sHDR = "";
                if (bConvertHDR) {
                    sHDR = " (HDR)";
                }
                txtInfoQuality.Text = iConvertSliderValue.ToString() + " % " + sAutoColor + sHDR + " " + sConvertAngle + " " + sConvertCut;
                // Auto optimize replaces the detailed quality line with its localized label.
                if (bConvertAutoOptimize) {
                    txtInfoQuality.Text = root.SelectSingleNode("/VideoMizer/Convert/Photo/@TXT_ENHANCE_AUTO_OPTIMIZE").Value;
                }
            } else {
                txtInfoQuality.Text = "-";
            }

            progConvertCurrent.Value = iProgressValue;
            progConvertAll.Minimum = 0d;
            // The overall bar spans 100 units per selected item, and completed items count as
            // full. For example, 3 items with the second at 40% gives 140 of 300, and the label
            // shows 140 / 3 = 46 %.
            progConvertAll.Maximum = iSelectedAll * 100;
            progConvertAll.Value = (iSelectedCur - 1) * 100 + iProgressValue;
            int iPercentAll = (int)(progConvertAll.Value / iSelectedAll);
            txtConvertAll.Text = iPercentAll + " %";

            dtConCurTime = System.DateTime.Now;
            // Start minus now is negative, so dRemaining comes out negative and is negated below.
            // For example, 60 s elapsed at 25% gives -60 / 25 * 75 = -180, which is shown as 00 :
            // 03 : 00.
            double dElapsedSeconds = (dtConStartTime - dtConCurTime).TotalSeconds;
            double dPercentDone = progConvertAll.Value / iSelectedAll;
            // No estimate is made until some progress exists, which avoids dividing by zero.
            if (dPercentDone > 0d) {
                double dRemaining = dElapsedSeconds / dPercentDone * (100d - dPercentDone);
                int iSeconds = (int)(dRemaining * -1d);
                int iMinutes = iSeconds / 60;
                iSeconds %= 60;
                int iHours = iMinutes / 60;
                iMinutes %= 60;
                txtConvertStopTime.Text = string.Format("{0:D2}", iHours) + " : " + string.Format("{0:D2}", iMinutes) + " : " + string.Format("{0:D2}", iSeconds);
            }
        }

        /// <summary>
        /// Called when an item's encode ends. It reads iCurConvertIndex before incrementing it, so
        /// the date copy still refers to the item just finished. Then it continues the batch by
        /// source type.
        /// </summary>
        public void OnConvertStop() {
            progConvertCurrent.Value = 0d;
            if (!bConvertCanceled) {
                // Copies the source file's creation, write and access times onto the output, for
                // file sources only. Failures, such as a null output path, are ignored.
                if (mainWindow.ucSettings.checkBoxKeepDate.IsChecked == true && eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE) {
                    try {
                        System.IO.FileInfo outputInfo = new System.IO.FileInfo(sCurConvertPath);
                        VideoFileListData.VideoFileListItem fileItem = (listViewVideoFiles.ItemsSource as System.Collections.ObjectModel.ObservableCollection<VideoFileListData.VideoFileListItem>)[iCurConvertIndex];
                        outputInfo.CreationTime = fileItem.CreateTime;
                        outputInfo.LastWriteTime = fileItem.WriteTime;
                        outputInfo.LastAccessTime = fileItem.AccessTime;
                    } catch {
                    }
                }
            }
            // Runs on cancel too. The next ConvertDVDList call then sees bConvertCanceled and goes
            // straight to its finish branch.
            iCurConvertIndex++;
            if (eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE) {
                ConvertFileList();
                return;
            }
            ConvertDVDList();
        }

        private void btnOpenOutputPath_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // Opens the output folder through the shell. Errors are ignored.
                System.Diagnostics.Process.Start(TextboxConvertPath.Text);
            } catch {
            }
        }

        /// <summary>
        /// Sets the cancel flag before calling Abort, so any stop handling that follows sees the
        /// cancel. It then skips the date copy and ends the batch.
        /// </summary>
        private void btnCancelConvert_Click(object sender, System.Windows.RoutedEventArgs e) {
            bConverting = false;
            bConvertCanceled = true;
            cEncoder.Abort();
            gridConvert.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Only leaves the converting state and hides the panel. The counters were already reset in
        /// the finish branch.
        /// </summary>
        private void btnConvertDone_Click(object sender, System.Windows.RoutedEventArgs e) {
            bConverting = false;
            gridConvert.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Switches the options to the auto-format layout and sets the tab header to the localized
        /// auto-optimize label plus the selected type. If nothing is selected, Items[-1] throws and
        /// the header is left unchanged.
        /// </summary>
        private void checkAutoFormat_Checked(object sender, System.Windows.RoutedEventArgs e) {
            stackQuality.Visibility = System.Windows.Visibility.Collapsed;
            btnAdvanced.Visibility = System.Windows.Visibility.Collapsed;
            stackFormat.Visibility = System.Windows.Visibility.Collapsed;
            stackType.Visibility = System.Windows.Visibility.Visible;
            try {
                string sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory + "VideoMizer.xml";
                System.Xml.XmlDocument languageDoc = new System.Xml.XmlDocument();
                languageDoc.XmlResolver = null;
                languageDoc.Load(sLanguageFile);
                System.Xml.XmlNode optimizeNode = languageDoc.DocumentElement.SelectSingleNode("/VideoMizer/Convert/Photo/@TXT_ENHANCE_AUTO_OPTIMIZE");
                txtTabOutput.Text = optimizeNode.Value + " - " + (string)((System.Windows.Controls.ComboBoxItem)comboType.Items[comboType.SelectedIndex]).Content;
            } catch {
            }
        }

        /// <summary>
        /// Restores the manual format layout and shows the selected format as the header. A failed
        /// lookup leaves the header as it was.
        /// </summary>
        private void checkAutoFormat_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            stackQuality.Visibility = System.Windows.Visibility.Visible;
            btnAdvanced.Visibility = System.Windows.Visibility.Visible;
            stackFormat.Visibility = System.Windows.Visibility.Visible;
            stackType.Visibility = System.Windows.Visibility.Collapsed;
            try {
                txtTabOutput.Text = (string)((System.Windows.Controls.ComboBoxItem)comboFormat.Items[comboFormat.SelectedIndex]).Content;
            } catch {
            }
        }

        /// <summary>
        /// Hands the purchase click to the main window's handler.
        /// </summary>
        private void btnBuy_Click(object sender, System.Windows.RoutedEventArgs e) {
            mainWindow.btnBuyNow_Click(null, null);
        }

        /// <summary>
        /// Ignored until bAppInitialized is set, so selection changes during startup do not rewrite
        /// the header. Afterwards it sets the same header text as checking auto format.
        /// </summary>
        private void comboType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (!bAppInitialized) {
                return;
            }
            try {
                string sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory + "VideoMizer.xml";
                System.Xml.XmlDocument languageDoc = new System.Xml.XmlDocument();
                languageDoc.XmlResolver = null;
                languageDoc.Load(sLanguageFile);
                System.Xml.XmlNode optimizeNode = languageDoc.DocumentElement.SelectSingleNode("/VideoMizer/Convert/Photo/@TXT_ENHANCE_AUTO_OPTIMIZE");
                txtTabOutput.Text = optimizeNode.Value + " - " + (string)((System.Windows.Controls.ComboBoxItem)comboType.Items[comboType.SelectedIndex]).Content;
            } catch {
            }
        }
    }
}

#pragma warning restore 1591

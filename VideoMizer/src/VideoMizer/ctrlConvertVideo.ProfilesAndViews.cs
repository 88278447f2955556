/*
 * Loads a video output profile (an XML file) into the advanced conversion controls and writes the
 * user's choices back into an in-memory copy of that profile. The same code also lists the In2Out
 * profiles, adapts the preview and list panes to their width, switches preview view modes, and
 * rotates the selected list items. SyncVideoProfile reads the file named by comboFormat's selected
 * item and stores lowest, median and highest values in shared fields (iVminBitrate, sScrMinSize,
 * dMinFps, iAminBitrate and their siblings). It then picks entries according to
 * convertQualitySlider positions 0, 1 and 2. SetXMLVideoProfile reloads the same file, edits its
 * attributes from the controls, and leaves the serialized XML in g_sProfile and the default
 * extension in g_sExtension; SetXMLIn2OutProfile fills the same two fields from comboType's file
 * unchanged. The view buttons move the two player controls between borders, and the rotate buttons
 * change item angles before calling EnhancePlayer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Xml;
using VideoFileListData;

namespace VideoMizer
{
    /// <summary>
    /// Interaction logic for ctrlConvertVideo.xaml
    /// </summary>
    public partial class ctrlConvertVideo
    {
        private void comboKeepFramerate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #region Video Output Profiles

        /// <summary>
        /// Resets every advanced control from the profile whose path is in the Tag of comboFormat's
        /// selected item. It returns without changes when comboFormat has no items or the tag is
        /// null. When items exist, SelectedIndex must point at one of them, and the items must be
        /// ComboBoxItem for the cast to succeed.
        /// </summary>
        private void SyncVideoProfile()
        {
            if (comboFormat.Items.Count <= 0)
                return;

            String sProfilePath = null;

            sProfilePath = (string)((ComboBoxItem)comboFormat.Items[comboFormat.SelectedIndex]).Tag;

            if (sProfilePath == null)
                return;

            XmlDocument profileDoc = new XmlDocument();
            // Load throws on a missing file or malformed XML, and nothing here catches it, so the
            // exception reaches whichever handler called this method.
            profileDoc.Load(sProfilePath);
            XmlElement rootNode = profileDoc.DocumentElement;


            XmlNode encoderNode = null;

            // Video

            encoderNode = rootNode.SelectSingleNode("m_CmFile/m_CmVideo/vEncoders");
            // Only the first encoder under vEncoders is read, and the minimum and maximum bitrate
            // attributes must both be present on it.
            encoderNode = encoderNode.FirstChild;

            String sMaxVbitrate = encoderNode.SelectSingleNode("iBitrate/@maxValue").Value;
            // Convert.ToInt32 with base 10 throws FormatException on text that is not a plain
            // decimal integer.
            int iMaxVbitrate = Convert.ToInt32(sMaxVbitrate, 10);

            String sMinVbitrate = encoderNode.SelectSingleNode("iBitrate/@minValue").Value;
            int iMinVbitrate = Convert.ToInt32(sMinVbitrate, 10);
            int iMedVbitrate;




            // With a fixed bitrate the slider range collapses to one value and all three stored
            // video bitrates are equal, so the quality slider has no effect on the video rate.
            if (iMaxVbitrate == iMinVbitrate)
            {
                iVminBitrate = iMinVbitrate;
                iVmaxBitrate = iMaxVbitrate;
                iVmedBitrate = iMaxVbitrate;

                // This one has changes the slider Minimum and Maximum to be the same number...
                videorateSlider.Minimum = iMinVbitrate;
                videorateSlider.Maximum = iMaxVbitrate;
                videorateSlider.Value = iMaxVbitrate;

            }
            else
            {
                // The midpoint is written as min plus half the span, which avoids overflowing the
                // sum and rounds down. For example, min 500 and max 2001 give 500 + 1501/2 = 500 +
                // 750 = 1250.
                iMedVbitrate = iMinVbitrate + ((iMaxVbitrate - iMinVbitrate) / 2);
                iVminBitrate = iMinVbitrate;
                iVmaxBitrate = iMaxVbitrate;
                iVmedBitrate = iMedVbitrate;

                videorateSlider.Minimum = iMinVbitrate;
                videorateSlider.Maximum = iMaxVbitrate;

                // Quality positions 0, 1 and 2 map to the minimum, median and maximum. Any other
                // value leaves Value alone, and RangeBase coerces it into the new Minimum to
                // Maximum range.
                if ((int)convertQualitySlider.Value == 0)
                {
                    videorateSlider.Value = iMinVbitrate;
                }
                else if ((int)convertQualitySlider.Value == 1)
                {
                    videorateSlider.Value = iMedVbitrate;
                }
                else if ((int)convertQualitySlider.Value == 2)
                {
                    videorateSlider.Value = iMaxVbitrate;
                }
            }

            // Screensize

            encoderNode = rootNode.SelectSingleNode("m_CmDevice/vDeviceScreenSizes");

            // Each child's sName text is shown as is. SetXMLVideoProfile later splits the selected
            // text at spaces into width and height. The first child is treated as the minimum and
            // the last as the maximum.
            int iScreenSizeCount = encoderNode.ChildNodes.Count;
            string[] vScrSizes = new string[iScreenSizeCount];

            for (int i = 0; i < iScreenSizeCount; i++)
            {
                XmlNode node = encoderNode.ChildNodes[i];
                String sScr = node.SelectSingleNode("@sName").Value;

                vScrSizes[i] = sScr;
            }


            // These lookups require at least one screen size child; with none, the array is empty
            // and index 0 throws.
            sScrMinSize = vScrSizes[0];
            sScrMaxSize = vScrSizes[iScreenSizeCount - 1];

            // The median index is count/2: with 4 sizes it is index 2, the upper of the two middle
            // entries, and with 5 sizes it is also index 2.
            int iScrMedidx = iScreenSizeCount / 2;
            sScrMedSize = vScrSizes[iScrMedidx];


            // The combo is rebuilt according to the count: a single entry, both entries of a pair,
            // or every size when there are three or more.
            if (iScreenSizeCount == 1)
            {
                comboScreensize.Items.Clear();
                comboScreensize.Items.Add(sScrMinSize);

                comboScreensize.SelectedIndex = 0;
            }
            else if (iScreenSizeCount == 2)
            {

                comboScreensize.Items.Clear();

                comboScreensize.Items.Add(sScrMinSize);
                comboScreensize.Items.Add(sScrMaxSize);

                // With two sizes, quality 0 and 1 both select the smaller size and only 2 selects
                // the larger. The frame rate and audio bitrate pairs below use "less than 1"
                // instead, so there quality 1 picks the higher value.
                if (convertQualitySlider.Value <= 1.0)
                {
                    comboScreensize.SelectedIndex = 0;
                }
                else
                {
                    comboScreensize.SelectedIndex = 1;
                }


            }
            else
            {
                comboScreensize.Items.Clear();
                for (int i = 0; i < vScrSizes.Length; i++)
                {
                    comboScreensize.Items.Add(vScrSizes[i]);
                }


                if (convertQualitySlider.Value == 0)
                {
                    comboScreensize.SelectedIndex = 0;
                }
                else if (convertQualitySlider.Value == 1)
                {
                    // The middle selection uses (Length - 1)/2, which can differ from iScrMedidx.
                    // With 4 sizes the combo selects index 1 while sScrMedSize holds index 2.
                    comboScreensize.SelectedIndex = ((vScrSizes.Length - 1) / 2);
                }
                else if (convertQualitySlider.Value == 2)
                {
                    comboScreensize.SelectedIndex = vScrSizes.Length - 1;
                }
                else
                {
                    // Any other slider value selects index 2, which exists because this branch has
                    // at least three entries.
                    comboScreensize.SelectedIndex = 2;
                }
            }


            // FrameRate

            string sFramerates = rootNode.SelectSingleNode("m_CmDevice/vDeviceFrameRate/@vlValues").Value;

            // Each match starts at a word character and runs up to the next semicolon, so a list
            // such as "25000;30000" yields "25000" and "30000".
            MatchCollection vFrameRates = Regex.Matches(sFramerates, @"(\w)([^;]*)");

            double[] vFrm = new double[vFrameRates.Count];
            for (int i = 0; i < vFrameRates.Count; i++)
            {
                string sFrm = vFrameRates[i].Value;

                // Each entry is parsed as an integer and then divided by 1000, so 25000 becomes
                // 25.0 and 29970 becomes 29.97. An entry with a decimal point throws
                // FormatException.
                double dFrm = Convert.ToInt32(sFrm, 10);
                dFrm /= 1000;

                vFrm[i] = dFrm;
            }

            // At least one frame rate must match, or index 0 throws.
            dMinFps = vFrm[0];
            dMaxFps = vFrm[vFrameRates.Count - 1];

            int iMedRateidx = vFrameRates.Count / 2;
            dMedFps = vFrm[iMedRateidx];



            // Unlike screen sizes, three or more rates are reduced to minimum, median and maximum.
            // This keeps the combo index equal to the quality position when that position is 0, 1
            // or 2.
            if (vFrameRates.Count == 1)
            {
                comboFramerate.Items.Clear();
                // The items are doubles. SetXMLVideoProfile reads comboFramerate.Text, which is
                // the double formatted for the current culture, so it replaces commas with dots.
                comboFramerate.Items.Add(dMinFps);

                comboFramerate.SelectedIndex = 0;
            }
            else if (vFrameRates.Count == 2)
            {

                comboFramerate.Items.Clear();

                comboFramerate.Items.Add(dMinFps);
                comboFramerate.Items.Add(dMaxFps);

                // With two rates, quality 1 and 2 both select the higher rate.
                if (convertQualitySlider.Value < 1.0)
                {
                    comboFramerate.SelectedIndex = 0;
                }
                else
                {
                    comboFramerate.SelectedIndex = 1;
                }
            }
            else
            {


                comboFramerate.Items.Clear();

                comboFramerate.Items.Add(dMinFps);
                comboFramerate.Items.Add(dMedFps);
                comboFramerate.Items.Add(dMaxFps);

                // The slider value is used directly as the index, truncated toward zero, so here
                // it must fall between 0 and 2.
                comboFramerate.SelectedIndex = (int)convertQualitySlider.Value;
            }

            // Audio

            encoderNode = rootNode.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
            encoderNode = encoderNode.FirstChild;

            String sBitrates = null;

            // If the vBitrate node is missing, SelectSingleNode returns null and reading Value
            // throws. The empty catch absorbs that and leaves sBitrates null, which selects the
            // disabled branch below.
            try
            {
                sBitrates = encoderNode.SelectSingleNode("vBitrate/@vlValues").Value;
            }
            catch
            {
            }

            // Without a bitrate list the combo is emptied and disabled. SetXMLVideoProfile finds
            // the same node absent and writes no bitrate choice.
            if (sBitrates == null)
            {
                comboAudioBitrate.Items.Clear();
                comboAudioBitrate.IsEnabled = false;
            }
            else
            {
                // Items are added as boxed ints. SetXMLVideoProfile relies on that when it matches
                // the selected item back to its place with Equals.
                MatchCollection vBitrates = Regex.Matches(sBitrates, @"(\w)([^;]*)");

                int[] vBitrateValues = new int[vBitrates.Count];
                for (int i = 0; i < vBitrates.Count; i++)
                {
                    string sRate = vBitrates[i].Value;

                    vBitrateValues[i] = Convert.ToInt32(sRate, 10);
                }

                iAminBitrate = vBitrateValues[0];
                iAmaxBitrate = vBitrateValues[vBitrates.Count - 1];

                // The same count/2 median rule applies: with 3 rates the median is index 1, with 4
                // it is index 2.
                int iAmedidx = vBitrates.Count / 2;
                iAmedBitrate = vBitrateValues[iAmedidx];

                comboAudioBitrate.IsEnabled = true;

                if (vBitrates.Count == 1)
                {
                    comboAudioBitrate.Items.Clear();
                    comboAudioBitrate.Items.Add(iAminBitrate);

                    comboAudioBitrate.SelectedIndex = 0;
                }
                else if (vBitrates.Count == 2)
                {

                    comboAudioBitrate.Items.Clear();

                    comboAudioBitrate.Items.Add(iAminBitrate);
                    comboAudioBitrate.Items.Add(iAmaxBitrate);

                    // With two rates, quality 0 selects the lower rate and 1 or 2 select the
                    // higher.
                    if (convertQualitySlider.Value < 1)
                    {
                        comboAudioBitrate.SelectedIndex = 0;
                    }
                    else
                    {
                        comboAudioBitrate.SelectedIndex = 1;
                    }
                }
                else
                {
                    comboAudioBitrate.Items.Clear();

                    comboAudioBitrate.Items.Add(iAminBitrate);
                    comboAudioBitrate.Items.Add(iAmedBitrate);
                    comboAudioBitrate.Items.Add(iAmaxBitrate);

                    // The quality position becomes the index among minimum, median and maximum, so
                    // it must be 0, 1 or 2.
                    comboAudioBitrate.SelectedIndex = (int)convertQualitySlider.Value;
                }

            }


            // The combo is cleared before the lookup, so it stays empty when the profile has no
            // sample rate list.
            comboSamplerate.Items.Clear();

            encoderNode = rootNode.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
            encoderNode = encoderNode.FirstChild;

            String sSampleRates = null;

            try
            {
                // A missing node throws inside the try and leaves sSampleRates null, which
                // disables the combo.
                sSampleRates = encoderNode.SelectSingleNode("vSampletrate/@vlValues").Value;
            }
            catch
            {
            }

            if (sSampleRates == null)
            {
                comboSamplerate.IsEnabled = false;
            }
            else
            {
                MatchCollection vSampleRates = Regex.Matches(sSampleRates, @"(\w)([^;]*)");

                comboSamplerate.Items.Clear();

                comboSamplerate.IsEnabled = true;
                // Every sample rate is listed as its raw text. SetXMLVideoProfile writes back the
                // selected index, not the text.
                for (int i = 0; i < vSampleRates.Count; i++)
                {
                    String sSampleRate = vSampleRates[i].Value;
                    comboSamplerate.Items.Add(sSampleRate);

                    // Selecting inside the loop leaves the last entry selected when the loop ends,
                    // and each assignment raises SelectionChanged.
                    comboSamplerate.SelectedIndex = i;
                }
            }

            encoderNode = rootNode.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
            encoderNode = encoderNode.FirstChild;

            String sChannels = null;
            try
            {
                sChannels = encoderNode.SelectSingleNode("eStereoMode/@dwUserChoice").Value;
            }
            catch
            {
            }

            // With no stereo mode the combo is set to index 0 and disabled. SetXMLVideoProfile
            // checks IsEnabled before writing any channel value.
            if (sChannels == null)
            {
                comboChannels.SelectedIndex = 0;
                comboChannels.IsEnabled = false;
            }
            else
            {
                comboChannels.IsEnabled = true;

                // A stored "3" selects index 0 and any other value selects index 1. Assigning the
                // other index first makes the final assignment always a real change, so
                // SelectionChanged fires even if the combo already held that index.
                if (sChannels != "3")
                {
                    comboChannels.SelectedIndex = 0;
                    comboChannels.SelectedIndex = 1;
                }
                else
                {
                    comboChannels.SelectedIndex = 1;
                    comboChannels.SelectedIndex = 0;
                }
            }

            // Others        
            comboResizeMode.SelectedIndex = 0;   // No            
            // These defaults do not depend on the profile. SetXMLVideoProfile turns the indexes
            // into attribute values.
            comboStretch.SelectedIndex = 1;	     // Stretch            
            comboKeepResolution.SelectedIndex = 1;    // No              

            comboKeepFramerate.SelectedIndex = 1;
            comboSplitSize.SelectedIndex = 0;
        }

        /// <summary>
        /// Builds the profile text that is handed on through g_sProfile and g_sExtension. The file
        /// is reloaded from disk and edited only in memory; nothing is saved back. g_sProfile is
        /// cleared first, so it stays empty if any later step throws.
        /// </summary>
        private void SetXMLVideoProfile()
        {
            g_sProfile = "";

            XmlDocument profileDoc = new XmlDocument();
            // Unlike SyncVideoProfile, this has no guard, so comboFormat must have a valid
            // selection whose Tag is a loadable path.
            string sProfilePath = (string)((ComboBoxItem)comboFormat.Items[comboFormat.SelectedIndex]).Tag;
            profileDoc.Load(sProfilePath);
            XmlElement rootNode = profileDoc.DocumentElement;


            XmlNode encoderNode = null;

            // Video
            encoderNode = rootNode.SelectSingleNode("m_CmFile/m_CmVideo/vEncoders");
            encoderNode = encoderNode.FirstChild;

            int iVideoBitrate = (int)(videorateSlider.Value);
            // The cast drops the fraction, so 1250.7 is written as 1250. Only the value attribute
            // changes; the minValue and maxValue limits stay as they were.
            encoderNode.SelectSingleNode("iBitrate/@value").Value = iVideoBitrate.ToString();


            // ScreenSize
            String sScreenSize = comboScreensize.Text;
            // The width is the text before the first space and the height is the text after the
            // last space, so "640 x 480" gives 640 and 480. Text without a space makes IndexOf
            // return -1, and Remove throws.
            String sScreenWidth = sScreenSize.Remove(sScreenSize.IndexOf(" "));
            int iScreenWidth = Convert.ToInt32(sScreenWidth, 10);

            String sScreenHeight = sScreenSize.Remove(0, sScreenSize.LastIndexOf(" ") + 1);
            int iScreenHeight = Convert.ToInt32(sScreenHeight, 10);

            // The resize dimensions go on the video encoder node, while the frame rate below is
            // set on m_CmFile itself.
            encoderNode.SelectSingleNode("iResize_height/@value").Value = iScreenHeight.ToString();
            encoderNode.SelectSingleNode("iResize_width/@value").Value = iScreenWidth.ToString();


            // FrameRate
            double dFrameRate = 0;

            XmlNode framerateNode = rootNode.SelectSingleNode("m_CmFile/dFrameRate/@value");
            string sFrameRateText = comboFramerate.Text;

            // Commas become dots so a culture that formats 29.97 as "29,97" still writes "29.97".
            framerateNode.Value = sFrameRateText.Replace(",", "."); ;

            String sFramerate = String.Format("{0:F3}", dFrameRate);
            sFramerate += " fps";

            // Audio
            XmlNode audioNode = rootNode.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
            audioNode = audioNode.FirstChild;

            XmlNode ChannelNode = null;
            try
            {
                // A missing stereo node makes SelectSingleNode return null, which the check below
                // handles; the catch covers a failure of the lookup itself.
                ChannelNode = audioNode.SelectSingleNode("eStereoMode/@dwUserChoice");
            }
            catch
            {
            }

            if (ChannelNode != null)
            {
                // The channel choice is written only when SyncVideoProfile enabled the channel
                // combo. Index 0 writes "3" and anything else writes "0", mirroring
                // SyncVideoProfile.
                if (comboChannels.IsEnabled)
                {
                    if (comboChannels.SelectedIndex == 0)
                    {
                        ChannelNode.Value = "3";
                    }
                    else
                    {
                        ChannelNode.Value = "0";
                    }
                }
            }


            try
            {
                // The sample rate choice is written as the combo's SelectedIndex, which is -1 when
                // nothing is selected. When the node is missing, the assignment throws and the
                // catch skips the step.
                framerateNode = audioNode.SelectSingleNode("vSampletrate/@lUserChoice");
                framerateNode.Value = comboSamplerate.SelectedIndex.ToString();
            }
            catch
            {
            }

            // The user choice is written only when the profile lists bitrates, which is the same
            // condition that enables the combo in SyncVideoProfile. The combo shows at most the
            // lowest, median and highest of them, so the choice is the shown rate's place in the
            // profile's list.
            XmlNode bitrateNode = audioNode.SelectSingleNode("vBitrate/@vlValues");
            if (bitrateNode != null)
            {
                MatchCollection vBitrates = Regex.Matches(bitrateNode.Value, @"(\w)([^;]*)");
                int iBitrateChoice = 0;
                for (int i = 0; i < vBitrates.Count; i++)
                {
                    // The comparison succeeds only when the selected item is a boxed int of the
                    // same value, as SyncVideoProfile adds. With "32;64;128" and 128 selected, the
                    // choice is 2. With duplicate values the last match wins, and with no match
                    // the choice stays 0.
                    if (Convert.ToInt32(vBitrates[i].Value, 10).Equals(comboAudioBitrate.SelectedItem))
                        iBitrateChoice = i;
                }

                bitrateNode = audioNode.SelectSingleNode("vBitrate/@lUserChoice");
                bitrateNode.Value = iBitrateChoice.ToString();
            }



            // Others
            XmlNode resizemodeNode = rootNode.SelectSingleNode("m_CmFile/eImageEnhanceMode/@dwUserChoice");
            if (resizemodeNode != null)
            {
                // The combo indexes are zero-based while the written dwUserChoice values are one
                // higher, so index 0 is written as "1".
                int iResizeMode = comboResizeMode.SelectedIndex + 1;
                resizemodeNode.Value = iResizeMode.ToString();
            }

            XmlNode stretchNode = rootNode.SelectSingleNode("m_CmFile/eResizeMode/@dwUserChoice");
            if (stretchNode != null)
            {
                int iStretch = comboStretch.SelectedIndex + 1;

                stretchNode.Value = iStretch.ToString();
            }

            // This reads the same eResizeMode attribute as stretchNode and runs after it. When
            // comboKeepResolution is at index 0, the stretch value just written is replaced with
            // "0".
            XmlNode keepresolution = rootNode.SelectSingleNode("m_CmFile/eResizeMode/@dwUserChoice");
            if (keepresolution != null)
            {
                if (comboKeepResolution.SelectedIndex == 0)
                {
                    keepresolution.Value = "0";
                }
            }

            XmlNode changeframerate = rootNode.SelectSingleNode("m_CmFile/bChangeFrameRate/@value");
            if (changeframerate != null)
            {
                // Keep frame rate index 0 writes "0" and any other index writes "1".
                if (comboKeepFramerate.SelectedIndex == 0)
                {
                    changeframerate.Value = "0";
                }
                else
                {
                    changeframerate.Value = "1";
                }
            }

            // Index 0 means no splitting. Otherwise the chosen size is cut to 70 percent with
            // truncation, so 700 becomes 490 and 650 becomes 455, and the hrChangeable attribute
            // is set to "1" when present.
            if (comboSplitSize.SelectedIndex != 0)
            {
                // The split size text must be a plain integer, or Convert throws.
                int iMaxFileSize = Convert.ToInt32(comboSplitSize.Text, 10);
                iMaxFileSize = (int)(iMaxFileSize * 0.7);

                XmlNode filesize = rootNode.SelectSingleNode("m_CmFile/llSplittingSize/@value");
                if (filesize != null)
                {
                    filesize.Value = iMaxFileSize.ToString();
                }

                XmlNode blockfilesize = rootNode.SelectSingleNode("m_CmFile/llSplittingSize/@hrChangeable");
                if (blockfilesize != null)
                {
                    blockfilesize.Value = "1";
                }
            }


            string sDefaultExt = null;
            XmlNode extNode = rootNode.SelectSingleNode("m_CmFile/sFileExt/@defValue");
            // The default extension attribute is required. Without it, Value throws here and
            // g_sProfile keeps the empty string set at the start.
            sDefaultExt = extNode.Value;

            // InnerXml serializes the whole edited document, which is the only place the edits end
            // up.
            g_sProfile = profileDoc.InnerXml;
            g_sExtension = sDefaultExt;
        }
        #endregion

        #region In2Out Profiles

        /// <summary>
        /// Fills comboType with one item per *.xml file in the In2Out folder beside the executable.
        /// Each item shows the root sName and carries the file path in its Tag. GetFiles throws if
        /// the folder is missing, and each file must have both root attributes, or Value throws.
        /// </summary>
        private void LoadIn2OutProfiles()
        {
            comboType.Items.Clear();


            String sAppDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            String sIn2OutDirectory = sAppDirectory + "In2Out\\";

            int iPosition = 0;
            int iSelection = 0;

            // Get Extentions
            DirectoryInfo profileDir = new DirectoryInfo(sIn2OutDirectory);
            // GetFiles does not guarantee any particular order, so the combo order follows
            // whatever the file system returns.
            FileInfo[] filelist = profileDir.GetFiles("*.xml");

            foreach (FileInfo file in filelist)
            {
                String sProfilePath = sIn2OutDirectory + file.Name;

                XmlDocument profileDoc = new XmlDocument();
                profileDoc.Load(sProfilePath);
                XmlElement rootNode = profileDoc.DocumentElement;

                XmlNode typeNode = rootNode.SelectSingleNode("@sName");
                String sType = typeNode.Value;

                XmlNode defNode = rootNode.SelectSingleNode("@m_dwDefaultProfile");
                String sDef = defNode.Value;

                // Each file marked "1" overwrites iSelection, so the last marked file wins; with
                // none marked, the first item is selected.
                if (sDef == "1")
                {
                    iSelection = iPosition;
                }

                // iPosition counts the items added so far, which matches their index because
                // comboType was cleared at the start.
                ++iPosition;

                ComboBoxItem item = new ComboBoxItem();
                item.Content = sType;
                item.Tag = sProfilePath;

                comboType.Items.Add(item);
            }

            // Default Selection
            comboType.SelectedIndex = iSelection;
        }

        /// <summary>
        /// Passes comboType's selected profile on without edits, setting g_sProfile and
        /// g_sExtension as SetXMLVideoProfile does. It needs a valid selection and a defValue
        /// extension attribute.
        /// </summary>
        private void SetXMLIn2OutProfile()
        {
            g_sProfile = "";

            XmlDocument profileDoc = new XmlDocument();
            string sProfilePath = (string)((ComboBoxItem)comboType.Items[comboType.SelectedIndex]).Tag;
            profileDoc.Load(sProfilePath);
            XmlElement rootNode = profileDoc.DocumentElement;

            string sDefaultExt = null;
            XmlNode extNode = rootNode.SelectSingleNode("m_CmFile/sFileExt/@defValue");
            sDefaultExt = extNode.Value;

            g_sProfile = profileDoc.InnerXml;
            g_sExtension = sDefaultExt;
        }
        #endregion

        #region Advanced
        /// <summary>
        /// The video window is hidden while the advanced grid is shown and shown again when the
        /// grid closes through Save or Cancel.
        /// </summary>
        private void btnAdvanced_Click(object sender, RoutedEventArgs e)
        {
            HideVideoWindow();
            gridAdvanced.Visibility = Visibility.Visible;
        }

        private void btnSaveAdvanced_Click(object sender, RoutedEventArgs e)
        {
            gridAdvanced.Visibility = Visibility.Collapsed;
            ShowVideoWindow();
        }

        /// <summary>
        /// Cancel reruns SyncVideoProfile, which discards the edits by resetting every control from
        /// the profile file. Save keeps the control values for SetXMLVideoProfile to read.
        /// </summary>
        private void btnCancelAdvanced_Click(object sender, RoutedEventArgs e)
        {
            SyncVideoProfile();
            gridAdvanced.Visibility = Visibility.Collapsed;
            ShowVideoWindow();
        }

        private void btnDefaultSettings_Click(object sender, RoutedEventArgs e)
        {
            // This restores the profile's values in the controls while leaving the advanced grid
            // open.
            SyncVideoProfile();
        }

        private void gridAdvanced_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region Preview
        private void gridPreview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Inform that we are in preview mode for preview quality improvement
            ctrlPreviewPlayer.ResizePlayerWindow();
            ctrlOriginalPlayer.ResizePlayerWindow();

            // The width thresholds cascade: at 334 or less the single enhance options hide, at 300
            // or less the capture, cut and volume controls hide, at 280 or less the compare toggle
            // and enhance stack hide, and at 200 or less the whole pane fades out.
            if (gridPreview.ActualWidth <= 334)
            {
                checkHDRSingle.Visibility = Visibility.Collapsed;
                checkAutoColorSingle.Visibility = Visibility.Collapsed;
                gridSingleSlider.Visibility = Visibility.Collapsed;
            }
            else
            {
                checkHDRSingle.Visibility = Visibility.Visible;
                checkAutoColorSingle.Visibility = Visibility.Visible;
                gridSingleSlider.Visibility = Visibility.Visible;
            }

            if (gridPreview.ActualWidth <= 280)
            {
                btnToggleCompare.Visibility = Visibility.Collapsed;
                stackSingleEnhance.Visibility = Visibility.Collapsed;
            }
            else
            {
                // When the pane widens, the compare toggle is shown only in compare view; in other
                // views its visibility is left as it is.
                if (eViewType == ViewType.CompareView)
                {
                    btnToggleCompare.Visibility = Visibility.Visible;
                }
                stackSingleEnhance.Visibility = Visibility.Visible;
            }

            if (gridPreview.ActualWidth <= 300)
            {
                btnCapture.Visibility = Visibility.Collapsed;
                btnCut.Visibility = Visibility.Collapsed;
                stackVolume.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnCapture.Visibility = Visibility.Visible;
                btnCut.Visibility = Visibility.Visible;
                stackVolume.Visibility = Visibility.Visible;
            }



            if (gridPreview.ActualWidth <= 200)
            {
                HideVideoWindow();

                // The opacity checks start a fade only from a fully opaque or fully transparent
                // pane. Repeated size events during a fade, with opacity between 0 and 1, do not
                // restart it.
                if (gridPreview.Opacity == 1)
                {
                    Storyboard clockOut = (Storyboard)(this.FindResource("TimelineViewOut"));
                    clockOut.Begin(this);
                }
            }
            else
            {
                if (gridPreview.Opacity == 0)
                {
                    Storyboard clockIn = (Storyboard)(this.FindResource("TimelineViewIn"));
                    clockIn.Begin(this);
                }

                // After widening, the video window comes back only if IsVideoWindowFree returns
                // true.
                if (IsVideoWindowFree())
                {
                    ShowVideoWindow();
                }
            }
        }

        private void gridListview_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            // The list pane uses the same cascade: the DVD button hides at 368 or less, the
            // subfolder box at 320, the folder button at 240, and the pane fades out at 200.
            if (gridListview.ActualWidth <= 368)
            {
                btnOpenVideoDVD.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnOpenVideoDVD.Visibility = Visibility.Visible;
            }

            if (gridListview.ActualWidth <= 320)
            {
                // Visibility is compared before it is set, so the property changes only when the
                // width crosses the threshold.
                if (checkSubFolder.Visibility != Visibility.Collapsed)
                {
                    checkSubFolder.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (checkSubFolder.Visibility == Visibility.Collapsed)
                {
                    checkSubFolder.Visibility = Visibility.Visible;
                }
            }

            if (gridListview.ActualWidth <= 240)
            {
                if (btnOpenFolder.Visibility != Visibility.Collapsed)
                {
                    btnOpenFolder.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (btnOpenFolder.Visibility == Visibility.Collapsed)
                {
                    btnOpenFolder.Visibility = Visibility.Visible;
                }
            }

            if (gridListview.ActualWidth <= 200)
            {
                // As with the preview pane, the fade runs only from a fully opaque or fully
                // transparent state.
                if (gridListview.Opacity == 1)
                {
                    Storyboard clockOut = (Storyboard)(this.FindResource("TimelineListOut"));
                    clockOut.Begin(this);
                }
            }
            else
            {
                if (gridListview.Opacity == 0)
                {
                    Storyboard clockIn = (Storyboard)(this.FindResource("TimelineListIn"));
                    clockIn.Begin(this);
                }
            }
        }
        #endregion

        #region In2Out Preview Modes
        public void btnViewCompare_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The view switch happens on mouse down. The selected button glows and the others lose
        /// their effect, the compare grid is shown, and the tip text is read from VideoMizer.xml.
        /// Load throws if that file is missing, and a missing attribute makes Value throw.
        /// </summary>
        public void btnViewCompare_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            btnViewCompare.BitmapEffect = (BitmapEffect)FindResource("glowSelect");
            btnViewDual.BitmapEffect = null;
            btnViewSplit.BitmapEffect = null;

            gridCompareView.Visibility = Visibility.Visible;
            gridDualView.Visibility = Visibility.Collapsed;
            gridSplitView.Visibility = Visibility.Collapsed;


            btnToggleCompare.Visibility = Visibility.Visible;

            // Tips                              
            String sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory;
            sLanguageFile += "VideoMizer.xml";

            XmlDocument appDoc = new XmlDocument();
            appDoc.Load(sLanguageFile);
            XmlElement rootNode = appDoc.DocumentElement;

            XmlNode tipsNode = rootNode.SelectSingleNode("/VideoMizer/Menu/@MENU_VIEW_SINGLE");
            txtTabView.Text = tipsNode.Value;

            // The dual borders are emptied before the players are assigned to the compare borders,
            // because a WPF element can have only one logical parent and assigning it while it
            // still has one throws.
            borderDualPreview.Child = null;
            borderDualOriginal.Child = null;
            borderComparePreview.Child = ctrlPreviewPlayer;
            borderCompareOriginal.Child = ctrlOriginalPlayer;
        }

        /// <summary>
        /// On release, the view type is recorded and the players are resized in their new borders.
        /// gridPreview_SizeChanged reads eViewType to decide whether the compare toggle may
        /// reappear.
        /// </summary>
        public void btnViewCompare_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            eViewType = ViewType.CompareView;

            ctrlPreviewPlayer.ResizePlayerWindow();
            ctrlOriginalPlayer.ResizePlayerWindow();
        }

        public void btnViewDual_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// This mirrors the compare switch: the dual grid is shown, the compare toggle is hidden,
        /// and the players move from the compare borders into the dual borders after those are
        /// emptied.
        /// </summary>
        public void btnViewDual_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            btnViewCompare.BitmapEffect = null;
            btnViewDual.BitmapEffect = (BitmapEffect)FindResource("glowSelect");
            btnViewSplit.BitmapEffect = null;

            gridCompareView.Visibility = Visibility.Collapsed;
            gridDualView.Visibility = Visibility.Visible;
            gridSplitView.Visibility = Visibility.Collapsed;


            btnToggleCompare.Visibility = Visibility.Collapsed;


            // Tips                              
            String sLanguageFile = System.AppDomain.CurrentDomain.BaseDirectory;
            sLanguageFile += "VideoMizer.xml";

            XmlDocument appDoc = new XmlDocument();
            appDoc.Load(sLanguageFile);
            XmlElement rootNode = appDoc.DocumentElement;

            XmlNode tipsNode = rootNode.SelectSingleNode("/VideoMizer/Menu/@MENU_VIEW_DUAL");
            txtTabView.Text = tipsNode.Value;

            borderComparePreview.Child = null;
            borderCompareOriginal.Child = null;
            borderDualPreview.Child = ctrlPreviewPlayer;
            borderDualOriginal.Child = ctrlOriginalPlayer;

        }

        public void btnViewDual_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            eViewType = ViewType.DualView;

            ctrlPreviewPlayer.ResizePlayerWindow();
            ctrlOriginalPlayer.ResizePlayerWindow();
        }

        public void btnViewSplit_Click(object sender, RoutedEventArgs e)
        {

        }

        public void btnViewFullSize_Click(object sender, RoutedEventArgs e)
        {

        }

        public void btnViewFillSize_Click(object sender, RoutedEventArgs e)
        {

        }

        public void btnViewFitSize_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// While the toggle is held, the original replaces the enhanced preview and its caption;
        /// releasing restores the preview.
        /// </summary>
        private void btnToggleCompare_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            borderCompareOriginal.Visibility = Visibility.Visible;
            borderComparePreview.Visibility = Visibility.Collapsed;

            txtCompareEnhanced.Visibility = Visibility.Collapsed;
            txtCompareOriginal.Visibility = Visibility.Visible;
        }

        private void btnToggleCompare_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            borderCompareOriginal.Visibility = Visibility.Collapsed;
            borderComparePreview.Visibility = Visibility.Visible;

            txtCompareEnhanced.Visibility = Visibility.Visible;
            txtCompareOriginal.Visibility = Visibility.Collapsed;
        }
        #endregion


        #region Edit File 'In2Out'
        /// <summary>
        /// Rotates every selected item of the list that matches eSourceType: the file list for
        /// SOURCE_TYPE_FILE and the DVD list otherwise. The method returns early, skipping
        /// EnhancePlayer, when that list is empty or has no selection.
        /// </summary>
        public void btnEditRotateLeft_Click(object sender, RoutedEventArgs e)
        {
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {

                if (listViewVideoFiles.Items.Count <= 0)
                    return;

                if (listViewVideoFiles.SelectedIndex < 0 || listViewVideoFiles.SelectedIndex >= listViewVideoFiles.Items.Count)
                    return;

                int iListTotal = listViewVideoFiles.Items.Count;
                if (iListTotal == 0)
                    return;

                int iSelected = listViewVideoFiles.SelectedItems.Count;

                for (int idx = 0; idx < iSelected; idx++)
                {
                    // IndexOf finds the selected object's position in Items, because the order of
                    // SelectedItems follows the selection, not the list.
                    int index = listViewVideoFiles.Items.IndexOf(listViewVideoFiles.SelectedItems[idx]);
                    VideoFileListItem item = (VideoFileListItem)listViewVideoFiles.Items[index];

                    int angle = item.Angle;
                    // Subtracting wraps below zero: 0 becomes -90, then 360 - 90 = 270, shown as
                    // "-90°"; 90 becomes 0, shown as "0°".
                    angle -= 90;
                    if (angle < 0)
                    {
                        angle = 360 + angle;
                    }

                    item.Angle = angle;

                    String sLabel = "";
                    if (angle == 90)
                    {
                        sLabel = "+90";
                    }
                    else if (angle == 270)
                    {
                        sLabel = "-90";
                    }
                    else
                    {
                        sLabel = angle.ToString();
                    }

                    // The label shows 90 as "+90", 270 as "-90", and any other angle as its
                    // number, so 180 gives "180°".
                    item.AngleString = sLabel + "°";
                }
            }
            else
            {

                if (listViewVideoDVD.Items.Count <= 0)
                    return;

                if (listViewVideoDVD.SelectedIndex < 0 || listViewVideoDVD.SelectedIndex >= listViewVideoDVD.Items.Count)
                    return;

                int iListTotal = listViewVideoDVD.Items.Count;
                if (iListTotal == 0)
                    return;

                int iSelected = listViewVideoDVD.SelectedItems.Count;

                for (int idx = 0; idx < iSelected; idx++)
                {
                    int index = listViewVideoDVD.Items.IndexOf(listViewVideoDVD.SelectedItems[idx]);
                    VideoDVDListData.VideoDVDListItem item = (VideoDVDListData.VideoDVDListItem)listViewVideoDVD.Items[index];

                    int angle = item.Angle;
                    angle -= 90;
                    if (angle < 0)
                    {
                        angle = 360 + angle;
                    }

                    item.Angle = angle;

                    String sLabel = "";
                    if (angle == 90)
                    {
                        sLabel = "+90";
                    }
                    else if (angle == 270)
                    {
                        sLabel = "-90";
                    }
                    else
                    {
                        sLabel = angle.ToString();
                    }

                    item.AngleString = sLabel + "°";
                }
            }

            // EnhancePlayer runs after all selected items are updated, so the player is refreshed
            // once rather than once per item.
            EnhancePlayer();
        }

        /// <summary>
        /// Mirrors the left rotation with +90 steps and the same early returns, labels and final
        /// EnhancePlayer call.
        /// </summary>
        public void btnEditRotateRight_Click(object sender, RoutedEventArgs e)
        {
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {

                if (listViewVideoFiles.Items.Count <= 0)
                    return;

                if (listViewVideoFiles.SelectedIndex < 0 || listViewVideoFiles.SelectedIndex >= listViewVideoFiles.Items.Count)
                    return;

                int iListTotal = listViewVideoFiles.Items.Count;
                if (iListTotal == 0)
                    return;

                int iSelected = listViewVideoFiles.SelectedItems.Count;

                for (int idx = 0; idx < iSelected; idx++)
                {
                    int index = listViewVideoFiles.Items.IndexOf(listViewVideoFiles.SelectedItems[idx]);
                    VideoFileListItem item = (VideoFileListItem)listViewVideoFiles.Items[index];

                    int angle = item.Angle;
                    // Angles at or above 360 are reset to 0 rather than reduced by 360, so 270
                    // becomes 0 and 0 becomes 90.
                    angle += 90;
                    if (angle >= 360)
                    {
                        angle = 0;
                    }

                    item.Angle = angle;

                    String sLabel = "";
                    if (angle == 90)
                    {
                        sLabel = "+90";
                    }
                    else if (angle == 270)
                    {
                        sLabel = "-90";
                    }
                    else
                    {
                        sLabel = angle.ToString();
                    }

                    item.AngleString = sLabel + "°";
                }
            }
            else
            {
                if (listViewVideoDVD.Items.Count <= 0)
                    return;

                if (listViewVideoDVD.SelectedIndex < 0 || listViewVideoDVD.SelectedIndex >= listViewVideoDVD.Items.Count)
                    return;

                int iListTotal = listViewVideoDVD.Items.Count;
                if (iListTotal == 0)
                    return;

                int iSelected = listViewVideoDVD.SelectedItems.Count;

                for (int idx = 0; idx < iSelected; idx++)
                {
                    int index = listViewVideoDVD.Items.IndexOf(listViewVideoDVD.SelectedItems[idx]);
                    VideoDVDListData.VideoDVDListItem item = (VideoDVDListData.VideoDVDListItem)listViewVideoDVD.Items[index];

                    int angle = item.Angle;
                    angle += 90;
                    if (angle >= 360)
                    {
                        angle = 0;
                    }

                    item.Angle = angle;

                    String sLabel = "";
                    if (angle == 90)
                    {
                        sLabel = "+90";
                    }
                    else if (angle == 270)
                    {
                        sLabel = "-90";
                    }
                    else
                    {
                        sLabel = angle.ToString();
                    }

                    item.AngleString = sLabel + "°";
                }
            }

            EnhancePlayer();
        }

        private void btnEditUseForAll_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnEditBack_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnEditNext_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// Hides the single enhance panels first, then clears IsSingleSelect on the selected item
        /// and refreshes the player. If SourceListView throws, the list is empty, nothing is
        /// selected, or bSelectionSingleChanged is true, the method returns after hiding the
        /// panels, without touching the item or calling EnhancePlayer.
        /// </summary>
        private void checkEnhanceSingle_Unchecked(object sender, RoutedEventArgs e)
        {
            stackEnhanceSingle.Visibility = Visibility.Collapsed;
            rectHideOptimize.Visibility = Visibility.Collapsed;

            int index = -1;
            try
            {
                index = SourceListView().SelectedIndex;
            }
            catch
            {
                return;
            }

            if (index < 0)
                return;

            if (SourceListView().Items.Count <= 0)
                return;

            if (bSelectionSingleChanged)
                return;

            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                // SelectedIndex is used as the index into the ItemsSource collection, so positions
                // in the view and in the collection are taken to match.
                ObservableCollection<VideoFileListItem> list = (ObservableCollection<VideoFileListItem>)listViewVideoFiles.ItemsSource;

                VideoFileListItem item = list[index];
                item.IsSingleSelect = false;
            }
            else
            {
                ObservableCollection<VideoDVDListData.VideoDVDListItem> list = (ObservableCollection<VideoDVDListData.VideoDVDListItem>)listViewVideoDVD.ItemsSource;

                VideoDVDListData.VideoDVDListItem item = list[index];
                item.IsSingleSelect = false;
            }

            EnhancePlayer();

        }
    }
}

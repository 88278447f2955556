using System;
using System.Collections;
using System.Collections.ObjectModel;
using HDX4MediaRevealLib;

namespace VideoMizer
{
    /// <summary>
    /// Describes a video file or a DVD for the converter's lists. Of a file the analysis library
    /// reads the length, stream values and tags from its headers; a value it can't tell stays
    /// unknown: "-", with a duration of 0. Of a DVD it reads the titles, chapters, lengths, picture
    /// size, frame rate and stream languages from the .IFO files.
    /// </summary>
    class MediaReveal
    {
        private IHDX4MediaReveal oReveal = new HDX4MediaRevealClass();

        /// <summary>
        /// AnalyzeFile overwrites all of these, so they describe the file analysed last. The
        /// duration is in seconds.
        /// </summary>
        public string sFileDuration;
        public string sFileBitrate;
        public string sScreenSize;
        public string sFramerate;
        public string sChannels;
        public string sSampleRate;
        public string sVideoBitrate;
        public string sAudioBitrate;
        public string sMetaArtist;
        public string sMetaTitle;
        public string sMetaAlbum;
        public string sMetaComment;
        public long lFileDuration;

        /// <summary>
        /// Every value is first set to unknown, then to what the analysis library reads of the file.
        /// A file it can't read keeps them all unknown.
        /// </summary>
        public void AnalyzeFile(string sFileName)
        {
            lFileDuration = 0;
            sFileDuration = "00:00:00";
            sFileBitrate = "-";
            sScreenSize = "-";
            sFramerate = "-";
            sChannels = "-";
            sSampleRate = "-";
            sVideoBitrate = "-";
            sAudioBitrate = "-";
            sMetaArtist = "";
            sMetaTitle = "";
            sMetaAlbum = "";
            sMetaComment = "";
            if (!oReveal.OpenFile(sFileName))
                return;
            long lDuration = oReveal.GetDuration();
            lFileDuration = lDuration / TimeSpan.TicksPerSecond;
            sFileDuration = TimeSpan.FromTicks(lDuration).ToString(@"hh\:mm\:ss");
            if (lDuration > 0)
                sFileBitrate = Rate(new System.IO.FileInfo(sFileName).Length * 8 * TimeSpan.TicksPerSecond / 1000 / lDuration, " kbps");
            int iWidth;
            int iHeight;
            double dFrameRate;
            int iVideoBitrate;
            oReveal.GetVideo(out iWidth, out iHeight, out dFrameRate, out iVideoBitrate);
            sScreenSize = ScreenSize(iWidth, iHeight);
            sFramerate = Rate(dFrameRate, " fps");
            sVideoBitrate = Rate(iVideoBitrate, " kbps");
            int iAudioBitrate;
            int iSampleRate;
            int iChannels;
            oReveal.GetAudio(out iAudioBitrate, out iSampleRate, out iChannels);
            sAudioBitrate = Rate(iAudioBitrate, " kbps");
            sSampleRate = Rate(iSampleRate, " Hz");
            sChannels = Rate(iChannels, "");
            oReveal.GetTags(out sMetaTitle, out sMetaArtist, out sMetaAlbum, out sMetaComment);
        }

        /// <summary>
        /// The value followed by its unit, or "-" for 0, unknown.
        /// </summary>
        private static string Rate(double dValue, string sUnit)
        {
            return dValue > 0 ? dValue + sUnit : "-";
        }

        /// <summary>
        /// "W x H", as the profiles list screen sizes, or "-" for an unknown size.
        /// </summary>
        private static string ScreenSize(int iWidth, int iHeight)
        {
            return iWidth > 0 ? iWidth + " x " + iHeight : "-";
        }

        public bool IsCSS(string sIFOFile)
        {
            return oReveal.OpenDVD(sIFOFile) && oReveal.IsCopyProtected();
        }

        /// <summary>
        /// Adds to the control's DVD list a row for each title the DVD's .IFO files describe, each
        /// followed by a row for each of its chapters. A title's row holds its chapter count and
        /// duration; a chapter's row a count of 0 and its start and duration, in 100 ns units. Each
        /// row lists the title's audio and subpicture streams, the ID of each being its index; a
        /// title without any gets "-" with ID -1, meaning none. Each row also holds the picture size
        /// and frame rate of the title's video.
        /// </summary>
        public void AnalyzeVideoDVD(ctrlConvertVideo ctrl, string sIFOFile)
        {
            ObservableCollection<VideoDVDListData.VideoDVDListItem> items = ctrl.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
            if (!oReveal.OpenDVD(sIFOFile))
                return;
            for (int i = 0; i < oReveal.GetTitleCount(); i++)
            {
                int iTitle;
                int iChapters;
                long lDuration;
                oReveal.GetTitle(i, out iTitle, out iChapters, out lDuration);
                string[] sLanguages = oReveal.GetLanguages(i);
                string[] sSubpictures = oReveal.GetSubpictures(i);
                int iWidth;
                int iHeight;
                double dFrameRate;
                oReveal.GetTitleVideo(i, out iWidth, out iHeight, out dFrameRate);
                string sScreenSize = ScreenSize(iWidth, iHeight);
                string sFrameRate = Rate(dFrameRate, " fps");
                VideoDVDListData.VideoDVDListItem row = NewDVDRow("Title " + iTitle.ToString("D2"), sIFOFile, iTitle, 0, lDuration, sLanguages, sSubpictures, sScreenSize, sFrameRate);
                row.iNumberOfChapters = iChapters;
                row.TitleNode = "-";
                items.Add(row);
                for (int iChapter = 0; iChapter < iChapters; iChapter++)
                {
                    long lStart;
                    oReveal.GetChapter(i, iChapter, out lStart, out lDuration);
                    // The title is part of the name, since a converted row is named after it.
                    row = NewDVDRow("Title " + iTitle.ToString("D2") + " Chapter " + (iChapter + 1).ToString("D2"), sIFOFile, iTitle, lStart, lDuration, sLanguages, sSubpictures, sScreenSize, sFrameRate);
                    row.iChapter = iChapter + 1;
                    row.TitleNode = "";
                    items.Add(row);
                }
            }
        }

        private VideoDVDListData.VideoDVDListItem NewDVDRow(string sName, string sIFOFile, int iTitle, long lStart, long lDuration, string[] sLanguages, string[] sSubpictures, string sScreenSize, string sFrameRate)
        {
            VideoDVDListData.VideoDVDListItem row = new VideoDVDListData.VideoDVDListItem();
            row.FileName = sName;
            row.FileLink = sIFOFile;
            row.iTitle = iTitle;
            row.lStartTime = lStart;
            row.lDuration = lDuration;
            row.FileDuration = TimeSpan.FromTicks(lDuration).ToString(@"hh\:mm\:ss");
            row.FileScreensize = sScreenSize;
            row.FileFramerate = sFrameRate;
            AddStreams(row.ColLanguages, row.ColLanguageIDs, sLanguages);
            AddStreams(row.ColSubpictures, row.ColSubpictureIDs, sSubpictures);
            return row;
        }

        private void AddStreams(ArrayList names, ArrayList ids, string[] sStreams)
        {
            for (int i = 0; i < sStreams.Length; i++)
            {
                names.Add(sStreams[i]);
                ids.Add(i);
            }
            if (sStreams.Length == 0)
            {
                names.Add("-");
                ids.Add(-1);
            }
        }
    }
}

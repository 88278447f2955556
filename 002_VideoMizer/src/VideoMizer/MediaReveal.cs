using System.Collections.ObjectModel;
using HDX4MediaRevealLib;

namespace VideoMizer
{
    /// <summary>
    /// Describes a video file or a DVD for the converter's lists. The analysis library decodes
    /// nothing, so the stream values stay unknown: "-", with a duration of 0.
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
        /// Nothing of the file can be read without decoding, so every value is set to unknown.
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
        }

        public bool IsCSS(string sIFOFile)
        {
            return oReveal.OpenDVD(sIFOFile) && oReveal.IsCopyProtected();
        }

        /// <summary>
        /// Adds a row to the control's DVD list for each title set whose .IFO file can be read.
        /// Chapters and lengths are not known, so a title has no chapter rows and its start and
        /// duration stay 0, and its one language and subpicture entry is "-" with ID -1, meaning
        /// none.
        /// </summary>
        public void AnalyzeVideoDVD(ctrlConvertVideo ctrl, string sIFOFile)
        {
            ObservableCollection<VideoDVDListData.VideoDVDListItem> items = ctrl.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
            if (!oReveal.OpenDVD(sIFOFile))
                return;
            for (int i = 0; i < oReveal.GetTitleCount(); i++)
            {
                int iTitle;
                string sTitleFile;
                bool bReadable;
                oReveal.GetTitle(i, out iTitle, out sTitleFile, out bReadable);
                if (!bReadable)
                    continue;
                VideoDVDListData.VideoDVDListItem row = new VideoDVDListData.VideoDVDListItem();
                row.FileName = "Title " + iTitle.ToString("D2");
                row.FileLink = sIFOFile;
                row.iTitle = iTitle;
                row.TitleNode = "-";
                row.FileDuration = "00:00:00";
                row.ColLanguages.Add("-");
                row.ColLanguageIDs.Add(-1);
                row.ColSubpictures.Add("-");
                row.ColSubpictureIDs.Add(-1);
                items.Add(row);
            }
        }
    }
}

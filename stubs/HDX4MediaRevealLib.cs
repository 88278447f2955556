// Stand-in for the HDX4 media analysis COM library (HDX4MediaRevealLib), which can't be had here.
// A video file it hands on to the NuGet package TagLibSharp, which reads the file's headers and
// tags: length, picture size, audio rate, sample rate, channels, title, artist, album and comment.
// TagLibSharp gives no frame rate or video bitrate, so those are reported as 0, unknown. Of a DVD
// it reports what the navigation tables say: from VIDEO_TS.IFO the titles (TT_SRPT), and from each
// title's VTS_nn_0.IFO the title's chapters (VTS_PTT_SRPT), the playback times of its PGC and cells
// (VTS_PGCI) and the picture size and frame rate of the title set's video and the languages of its
// audio and subpicture streams (VTSI_MAT). A title whose .IFO file is missing or too short for
// these tables is not reported. Copy protection can't be seen without decoding, so it reports none.
// Plain managed code, no COM registration.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HDX4MediaRevealLib
{
    public interface IHDX4MediaReveal
    {
        bool OpenDVD(string sIFOFile);
        int GetTitleCount();
        void GetTitle(int iIndex, out int iTitle, out int iChapters, out long lDuration);
        void GetChapter(int iIndex, int iChapter, out long lStart, out long lDuration);
        string[] GetLanguages(int iIndex);
        string[] GetSubpictures(int iIndex);
        void GetTitleVideo(int iIndex, out int iWidth, out int iHeight, out double dFrameRate);
        bool IsCopyProtected();
        bool OpenFile(string sFileName);
        long GetDuration();
        void GetVideo(out int iWidth, out int iHeight, out double dFrameRate, out int iBitrate);
        void GetAudio(out int iBitrate, out int iSampleRate, out int iChannels);
        void GetTags(out string sTitle, out string sArtist, out string sAlbum, out string sComment);
    }

    /// <summary>
    /// One title as its .IFO files describe it. Times are in 100 ns units, a chapter's start
    /// counted from the start of its PGC.
    /// </summary>
    internal class DVDTitle
    {
        public int iTitle;
        public long lDuration;
        public long[] lChapterStarts;
        public long[] lChapterDurations;
        public string[] sLanguages;
        public string[] sSubpictures;
        public int iWidth;
        public int iHeight;
        public double dFrameRate;
    }

    public class HDX4MediaRevealClass : IHDX4MediaReveal
    {
        private readonly List<DVDTitle> m_oTitles = new List<DVDTitle>();
        private TagLib.File m_oFile;

        /// <summary>
        /// Reads the titles of the DVD whose VIDEO_TS.IFO is given. False when that file can't be
        /// read or is too short for its title table.
        /// </summary>
        public bool OpenDVD(string sIFOFile)
        {
            m_oTitles.Clear();
            byte[] aVMG;
            int iTable;
            int iCount;
            try
            {
                aVMG = File.ReadAllBytes(sIFOFile);
                iTable = Int32At(aVMG, 0xC4) * 2048;
                iCount = UInt16At(aVMG, iTable);
            }
            catch
            {
                return false;
            }
            string sFolder = Path.GetDirectoryName(sIFOFile);
            for (int i = 0; i < iCount; i++)
            {
                // A title whose tables can't be read is left out.
                try
                {
                    m_oTitles.Add(ReadTitle(aVMG, iTable + 8 + i * 12, i + 1, sFolder));
                }
                catch
                {
                }
            }
            return true;
        }

        public int GetTitleCount()
        {
            return m_oTitles.Count;
        }

        /// <summary>
        /// iTitle is the title's number on the DVD, from 1.
        /// </summary>
        public void GetTitle(int iIndex, out int iTitle, out int iChapters, out long lDuration)
        {
            iTitle = m_oTitles[iIndex].iTitle;
            iChapters = m_oTitles[iIndex].lChapterStarts.Length;
            lDuration = m_oTitles[iIndex].lDuration;
        }

        /// <summary>
        /// iChapter counts from 0.
        /// </summary>
        public void GetChapter(int iIndex, int iChapter, out long lStart, out long lDuration)
        {
            lStart = m_oTitles[iIndex].lChapterStarts[iChapter];
            lDuration = m_oTitles[iIndex].lChapterDurations[iChapter];
        }

        /// <summary>
        /// The title's audio streams, the ID of each being its index.
        /// </summary>
        public string[] GetLanguages(int iIndex)
        {
            return m_oTitles[iIndex].sLanguages;
        }

        /// <summary>
        /// The title's subpicture streams, the ID of each being its index.
        /// </summary>
        public string[] GetSubpictures(int iIndex)
        {
            return m_oTitles[iIndex].sSubpictures;
        }

        /// <summary>
        /// The picture size and frame rate of the title set's video.
        /// </summary>
        public void GetTitleVideo(int iIndex, out int iWidth, out int iHeight, out double dFrameRate)
        {
            iWidth = m_oTitles[iIndex].iWidth;
            iHeight = m_oTitles[iIndex].iHeight;
            dFrameRate = m_oTitles[iIndex].dFrameRate;
        }

        /// <summary>
        /// Copy protection can't be seen without decoding, so none is reported.
        /// </summary>
        public bool IsCopyProtected()
        {
            return false;
        }

        /// <summary>
        /// Reads the headers and tags of a video file. False when TagLibSharp can't read it.
        /// </summary>
        public bool OpenFile(string sFileName)
        {
            try
            {
                m_oFile = TagLib.File.Create(sFileName);
            }
            catch
            {
                m_oFile = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The file's length in 100 ns units.
        /// </summary>
        public long GetDuration()
        {
            return m_oFile.Properties.Duration.Ticks;
        }

        /// <summary>
        /// The bitrate is in kbps. A value that can't be read is 0: TagLibSharp reads neither the
        /// frame rate nor the video bitrate.
        /// </summary>
        public void GetVideo(out int iWidth, out int iHeight, out double dFrameRate, out int iBitrate)
        {
            iWidth = m_oFile.Properties.VideoWidth;
            iHeight = m_oFile.Properties.VideoHeight;
            dFrameRate = 0;
            iBitrate = 0;
        }

        /// <summary>
        /// The bitrate is in kbps, the sample rate in Hz. A value that can't be read is 0.
        /// </summary>
        public void GetAudio(out int iBitrate, out int iSampleRate, out int iChannels)
        {
            iBitrate = m_oFile.Properties.AudioBitrate;
            iSampleRate = m_oFile.Properties.AudioSampleRate;
            iChannels = m_oFile.Properties.AudioChannels;
        }

        /// <summary>
        /// A tag the file doesn't have is empty.
        /// </summary>
        public void GetTags(out string sTitle, out string sArtist, out string sAlbum, out string sComment)
        {
            sTitle = m_oFile.Tag.Title ?? "";
            sArtist = m_oFile.Tag.FirstPerformer ?? "";
            sAlbum = m_oFile.Tag.Album ?? "";
            sComment = m_oFile.Tag.Comment ?? "";
        }

        /// <summary>
        /// Reads the title whose 12-byte TT_SRPT entry starts at iEntry: its chapter count, title
        /// set and number within the title set, then the rest from the title set's .IFO file.
        /// </summary>
        private static DVDTitle ReadTitle(byte[] aVMG, int iEntry, int iTitle, string sFolder)
        {
            int iChapters = UInt16At(aVMG, iEntry + 2);
            byte[] a = File.ReadAllBytes(Path.Combine(sFolder, string.Format("VTS_{0:D2}_0.IFO", aVMG[iEntry + 6])));
            int iPTT = Int32At(a, 0xC8) * 2048;
            int iPGCI = Int32At(a, 0xCC) * 2048;
            // The title's chapters: 4 bytes each, the PGC number and the program number.
            int iList = iPTT + Int32At(a, iPTT + 8 + (aVMG[iEntry + 7] - 1) * 4);
            DVDTitle oTitle = new DVDTitle();
            oTitle.iTitle = iTitle;
            oTitle.lChapterStarts = new long[iChapters];
            oTitle.lChapterDurations = new long[iChapters];
            for (int i = 0; i < iChapters; i++)
            {
                int iPGC = iPGCI + Int32At(a, iPGCI + 8 + (UInt16At(a, iList + i * 4) - 1) * 8 + 4);
                int iProgram = UInt16At(a, iList + i * 4 + 2);
                int iMap = iPGC + UInt16At(a, iPGC + 0xE6);
                int iCells = iPGC + UInt16At(a, iPGC + 0xE8);
                // The program runs from its entry cell to the cell before the next program's, or
                // to the PGC's last cell.
                int iFirst = a[iMap + iProgram - 1];
                int iLast = iProgram < a[iPGC + 2] ? a[iMap + iProgram] - 1 : a[iPGC + 3];
                for (int iCell = 1; iCell <= iLast; iCell++)
                {
                    long lTime = TimeAt(a, iCells + (iCell - 1) * 24 + 4);
                    if (iCell < iFirst)
                        oTitle.lChapterStarts[i] += lTime;
                    else
                        oTitle.lChapterDurations[i] += lTime;
                }
                if (i == 0)
                    oTitle.lDuration = TimeAt(a, iPGC + 4);
            }
            oTitle.sLanguages = Streams(a, 0x202, 8, "Audio ");
            oTitle.sSubpictures = Streams(a, 0x254, 6, "Subpicture ");
            // The video attributes: bits 5-4 of the first byte give the standard (0 NTSC, 1 PAL),
            // bits 4-3 of the second the coded size (720, 704, 352, or 352 at half height).
            bool bPAL = ((a[0x200] >> 4) & 3) == 1;
            int iSize = (a[0x201] >> 3) & 3;
            oTitle.iWidth = new int[] { 720, 704, 352, 352 }[iSize];
            oTitle.iHeight = (bPAL ? 576 : 480) / (iSize == 3 ? 2 : 1);
            oTitle.dFrameRate = bPAL ? 25 : 29.97;
            return oTitle;
        }

        /// <summary>
        /// Reads the stream count at iCount and the language code of each stream's entry after
        /// it. A stream without a code is named by its number, from 1.
        /// </summary>
        private static string[] Streams(byte[] a, int iCount, int iSize, string sName)
        {
            string[] sStreams = new string[UInt16At(a, iCount)];
            for (int i = 0; i < sStreams.Length; i++)
            {
                int iEntry = iCount + 2 + i * iSize;
                if (a[iEntry + 2] == 0)
                    sStreams[i] = sName + (i + 1);
                else
                    sStreams[i] = Encoding.ASCII.GetString(a, iEntry + 2, 2);
            }
            return sStreams;
        }

        /// <summary>
        /// A BCD playback time (hours, minutes, seconds, frames) in 100 ns units. The top two bits
        /// of the frames byte give the frame rate: 01 is 25 fps, 11 is 30 fps.
        /// </summary>
        private static long TimeAt(byte[] a, int i)
        {
            long lSeconds = Bcd(a[i]) * 3600 + Bcd(a[i + 1]) * 60 + Bcd(a[i + 2]);
            int iRate = (a[i + 3] >> 6) == 1 ? 25 : 30;
            return lSeconds * System.TimeSpan.TicksPerSecond + Bcd(a[i + 3] & 0x3F) * System.TimeSpan.TicksPerSecond / iRate;
        }

        private static int Bcd(int b)
        {
            return (b >> 4) * 10 + (b & 0x0F);
        }

        private static int UInt16At(byte[] a, int i)
        {
            return (a[i] << 8) | a[i + 1];
        }

        private static int Int32At(byte[] a, int i)
        {
            return (a[i] << 24) | (a[i + 1] << 16) | (a[i + 2] << 8) | a[i + 3];
        }
    }
}

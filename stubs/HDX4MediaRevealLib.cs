// Stand-in for the HDX4 media analysis COM library (HDX4MediaRevealLib), which can't be had here:
// it decodes nothing, so it reports only what the file system shows of a DVD: that its .IFO file
// exists, the title sets its VIDEO_TS folder holds (one VTS_nn_0.IFO file each) and whether
// their .IFO files can be read. Copy protection can't be seen without decoding, so it reports none.
// Plain managed code, no COM registration.
using System.Collections.Generic;
using System.IO;

namespace HDX4MediaRevealLib
{
    public interface IHDX4MediaReveal
    {
        bool OpenDVD(string sIFOFile);
        int GetTitleCount();
        void GetTitle(int iIndex, out int iTitle, out string sIFOFile, out bool bReadable);
        bool IsCopyProtected();
    }

    public class HDX4MediaRevealClass : IHDX4MediaReveal
    {
        private readonly List<int> m_oTitles = new List<int>();
        private string m_sFolder;

        /// <summary>
        /// Opens the DVD whose VIDEO_TS folder holds the given .IFO file, and finds its title sets
        /// 1 to 99. False when the file does not exist.
        /// </summary>
        public bool OpenDVD(string sIFOFile)
        {
            m_oTitles.Clear();
            if (!File.Exists(sIFOFile))
            {
                return false;
            }
            m_sFolder = Path.GetDirectoryName(sIFOFile);
            for (int iTitle = 1; iTitle <= 99; iTitle++)
            {
                if (File.Exists(TitleFile(iTitle)))
                {
                    m_oTitles.Add(iTitle);
                }
            }
            return true;
        }

        public int GetTitleCount()
        {
            return m_oTitles.Count;
        }

        public void GetTitle(int iIndex, out int iTitle, out string sIFOFile, out bool bReadable)
        {
            iTitle = m_oTitles[iIndex];
            sIFOFile = TitleFile(iTitle);
            try
            {
                using (File.OpenRead(sIFOFile))
                {
                }
                bReadable = true;
            }
            catch
            {
                bReadable = false;
            }
        }

        /// <summary>
        /// Copy protection can't be seen without decoding, so none is reported.
        /// </summary>
        public bool IsCopyProtected()
        {
            return false;
        }

        private string TitleFile(int iTitle)
        {
            return Path.Combine(m_sFolder, string.Format("VTS_{0:D2}_0.IFO", iTitle));
        }
    }
}

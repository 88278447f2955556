// Stand-in for the HDX4 video explorer COM library (HDX4VideoExplorer), which can't be had here: it
// decodes nothing, so a thumbnail is a blank image of the asked size, saved as a JPEG through
// System.Drawing. Plain managed code, no COM registration.
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace HDX4VideoExplorer
{
    public enum EHDX4DSBCPixelFormat : int
    {
        HDX4DSBC_PF_RGB24 = 0
    }

    public enum EHDX4DSBCImageFileFormat : int
    {
        HDX4DSBC_IFT_JPEG = 0
    }

    public interface IHDX4Thumbnail
    {
        void GetImageWeight(out int iWeight);
        void Save(string sFileName, EHDX4DSBCImageFileFormat eFileFormat, int iQuality);
    }

    public interface IHDX4VideoExplorer
    {
        void GetThumbnail(string sVideoFileName, int iTitle, double dTime, int iWidth, int iHeight, EHDX4DSBCPixelFormat ePixelFormat, out IHDX4Thumbnail oThumbnail);
        void SaveThumbnail(string sVideoFileName, int iTitle, double dTime, int iWidth, int iHeight, EHDX4DSBCImageFileFormat eFileFormat, int iQuality, string sThumbnailFileName);
    }

    /// <summary>
    /// A blank RGB24 image.
    /// </summary>
    internal class HDX4Thumbnail : IHDX4Thumbnail
    {
        private readonly int m_iWidth;
        private readonly int m_iHeight;

        internal HDX4Thumbnail(int iWidth, int iHeight)
        {
            m_iWidth = iWidth;
            m_iHeight = iHeight;
        }

        public void GetImageWeight(out int iWeight)
        {
            iWeight = m_iWidth * m_iHeight * 3;
        }

        /// <summary>
        /// Every file format there is is JPEG, written at the given quality.
        /// </summary>
        public void Save(string sFileName, EHDX4DSBCImageFileFormat eFileFormat, int iQuality)
        {
            using (Bitmap oBitmap = new Bitmap(m_iWidth, m_iHeight, PixelFormat.Format24bppRgb))
            {
                ImageCodecInfo oJpeg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                EncoderParameters oParameters = new EncoderParameters(1);
                oParameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)iQuality);
                oBitmap.Save(sFileName, oJpeg, oParameters);
            }
        }
    }

    [Guid("14F44FE6-9480-4132-B8C8-EACF266DFF51")]
    public class HDX4VideoExplorerClass : IHDX4VideoExplorer
    {
        public void GetThumbnail(string sVideoFileName, int iTitle, double dTime, int iWidth, int iHeight, EHDX4DSBCPixelFormat ePixelFormat, out IHDX4Thumbnail oThumbnail)
        {
            oThumbnail = new HDX4Thumbnail(iWidth, iHeight);
        }

        public void SaveThumbnail(string sVideoFileName, int iTitle, double dTime, int iWidth, int iHeight, EHDX4DSBCImageFileFormat eFileFormat, int iQuality, string sThumbnailFileName)
        {
            IHDX4Thumbnail oThumbnail;
            GetThumbnail(sVideoFileName, iTitle, dTime, iWidth, iHeight, EHDX4DSBCPixelFormat.HDX4DSBC_PF_RGB24, out oThumbnail);
            oThumbnail.Save(sThumbnailFileName, eFileFormat, iQuality);
        }
    }
}

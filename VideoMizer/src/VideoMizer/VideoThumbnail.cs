/*
 * Produces preview images for video files and DVD titles through one HDX4 video explorer object,
 * which the constructor creates once and every method reuses. Each method first rejects a negative
 * time and a missing explorer by returning false. It then asks the explorer for a thumbnail at the
 * fixed size and pixel format held in the fields, or has it save one to disk in the fixed file
 * format. Only the DVD variant passes a caller-chosen title and catches errors from the explorer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using PelvoRix;
using HDX4MediaPlayer2;
using HDX4VideoExplorer;

namespace VideoMizer
{
	class VideoThumbnail
	{
		private HDX4VideoExplorerLoader m_oVideoExplorerLoader;
		private IHDX4VideoExplorer m_oHDX4VideoExplorer;

		/// <summary>
		/// These defaults apply to every request: 160 by 120 pixels, RGB24 for thumbnails returned
		/// in memory, and JPEG for thumbnails written to disk.
		/// </summary>
		private EHDX4DSBCPixelFormat m_ePixelFormat = EHDX4DSBCPixelFormat.HDX4DSBC_PF_RGB24;
		private int m_lWidth = 160;
		private int m_lHeight = 120;
		private EHDX4DSBCImageFileFormat m_eFileFormat = EHDX4DSBCImageFileFormat.HDX4DSBC_IFT_JPEG;

		public VideoThumbnail() {
			// Any failure while loading the explorer is swallowed and leaves it null, so every
			// later call just returns false.
			try {
				m_oVideoExplorerLoader = new HDX4VideoExplorerLoader(true);
				m_oHDX4VideoExplorer = m_oVideoExplorerLoader.GetHDX4VideoExplorer();
			} catch {}
		}

		~VideoThumbnail()
		{}

		public bool GetThumbnail(string sVideoFileName, double dTime, out IHDX4Thumbnail oHDX4Thumbnail) {
			oHDX4Thumbnail = null;

			if(dTime < 0) return false;

			if(m_oHDX4VideoExplorer == null) return false;
			// Passes -1 in the slot where the DVD variant passes a title number; exceptions from
			// the explorer are not caught here.
			m_oHDX4VideoExplorer.GetThumbnail(sVideoFileName, -1, dTime, m_lWidth, m_lHeight, m_ePixelFormat, out oHDX4Thumbnail);

			return true;
		}

		public bool GetThumbnailDVD(string sVideoFileName, int iTitle, double dTime, out IHDX4Thumbnail oHDX4Thumbnail) {
			oHDX4Thumbnail = null;

			if(dTime < 0) return false;

			if(m_oHDX4VideoExplorer == null) return false;
			// A failed DVD extraction reports false instead of throwing.
			try {
				m_oHDX4VideoExplorer.GetThumbnail(sVideoFileName, iTitle, dTime, m_lWidth, m_lHeight, m_ePixelFormat, out oHDX4Thumbnail);
			} catch {
				return false;
			}

			return true;
		}

		public bool GetThumbnailBitmap(string sVideoFileName, double dTime, out BitmapImage biThumbnail) {
			biThumbnail = null;

			if(dTime < 0) return false;

			if(m_oHDX4VideoExplorer == null) return false;
			IHDX4Thumbnail oHDX4Thumbnail = null;
			m_oHDX4VideoExplorer.GetThumbnail(sVideoFileName, -1, dTime, m_lWidth, m_lHeight, m_ePixelFormat, out oHDX4Thumbnail);

			return true;
		}

		public bool SaveThumbnail(string sVideoFileName, double dTime, string sThumbnailFileName) {
			if(dTime < 0) return false;

			if(m_oHDX4VideoExplorer == null) return false;
			m_oHDX4VideoExplorer.SaveThumbnail(sVideoFileName, -1, dTime, m_lWidth, m_lHeight, m_eFileFormat, 90, sThumbnailFileName);

			return true;
		}
	}
}

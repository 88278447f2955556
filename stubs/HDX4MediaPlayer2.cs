// Stand-in for the HDX4 media player COM library (HDX4MediaPlayer2), which can't be had here: it
// decodes, shows and plays nothing, so the window, volume, mute, play and pause calls change
// nothing. It keeps the position and the window size and answers from them; its duration is 0 and
// its snapshot a blank frame of the window size. Plain managed code, no COM registration.
using System;
using System.Runtime.InteropServices;

namespace HDX4MediaPlayer2
{
    public delegate void OnStopEventHandler();

    public interface HDX4MediaPlayer2Impl
    {
        event OnStopEventHandler OnStop;
        void SetVideoWindow(int hWnd);
        void SetWindowSize(int iWidth, int iHeight);
        void SwitchIntoFullScreen(int iFullScreen, int hWnd);
        void Open(string sName);
        void Close();
        void Play();
        void Pause();
        void Stop();
        void GetPlayDuration(out double dDuration);
        void GetPlayPosition(out double dPosition);
        void SetPlayPosition(double dPosition);
        void SetVolume(int iVolume);
        void SetMute(int iMute);
        void GetSnapshotInfo(out int iSize, out int iWidth, out int iHeight, out int iStride, out int iBitsPerPixel, out int iFrameNo);
        void GetSnapshot(int pBuffer, int iWidth, int iHeight, int iStride);
    }

    [Guid("311E6389-9EC8-42B8-891C-49D88A8E3385")]
    public class HDX4MediaPlayer2ImplClass : HDX4MediaPlayer2Impl
    {
        public event OnStopEventHandler OnStop;

        private double m_dPosition;
        private int m_iWidth;
        private int m_iHeight;

        public void SetVideoWindow(int hWnd)
        {
        }

        public void SetWindowSize(int iWidth, int iHeight)
        {
            m_iWidth = iWidth;
            m_iHeight = iHeight;
        }

        public void SwitchIntoFullScreen(int iFullScreen, int hWnd)
        {
        }

        public void Open(string sName)
        {
            m_dPosition = 0;
        }

        public void Close()
        {
            m_dPosition = 0;
        }

        public void Play()
        {
        }

        public void Pause()
        {
        }

        /// <summary>
        /// Stopping rewinds and raises OnStop.
        /// </summary>
        public void Stop()
        {
            m_dPosition = 0;
            OnStop?.Invoke();
        }

        /// <summary>
        /// Nothing is decoded, so the length is not known: 0.
        /// </summary>
        public void GetPlayDuration(out double dDuration)
        {
            dDuration = 0;
        }

        public void GetPlayPosition(out double dPosition)
        {
            dPosition = m_dPosition;
        }

        public void SetPlayPosition(double dPosition)
        {
            m_dPosition = dPosition;
        }

        public void SetVolume(int iVolume)
        {
        }

        public void SetMute(int iMute)
        {
        }

        /// <summary>
        /// Describes a 32-bit frame of the window size. No frame is decoded, so the frame number
        /// is 0.
        /// </summary>
        public void GetSnapshotInfo(out int iSize, out int iWidth, out int iHeight, out int iStride, out int iBitsPerPixel, out int iFrameNo)
        {
            iWidth = m_iWidth;
            iHeight = m_iHeight;
            iBitsPerPixel = 32;
            iFrameNo = 0;
            iStride = m_iWidth * 4;
            iSize = iStride * m_iHeight;
        }

        /// <summary>
        /// Writes a blank (zeroed) frame into the buffer, whose address comes as an int.
        /// </summary>
        public void GetSnapshot(int pBuffer, int iWidth, int iHeight, int iStride)
        {
            Marshal.Copy(new byte[iStride * iHeight], 0, new IntPtr(pBuffer), iStride * iHeight);
        }
    }
}

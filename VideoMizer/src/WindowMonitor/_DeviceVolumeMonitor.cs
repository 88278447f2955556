/*
 * Declares an exception type for volume monitoring and a NativeWindow subclass that receives
 * window messages for a DeviceVolumeMonitor. Under a private lock, its WndProc runs default
 * handling first. On a left-button double-click while the monitor is enabled, it then calls
 * TriggerEvents(true, 0). The enums and structs follow the Windows device-change broadcast
 * layouts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace WindowMonitor
{
    /// <summary>
    /// DeviceVolumeMonitorException class.
    /// </summary>
    public class DeviceVolumeMonitorException : ApplicationException
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="aMessage">A message for the exception.</param>
        public DeviceVolumeMonitorException(string aMessage) : base(aMessage)
        {
        } // Create.
    } // DeviceVolumeMonitorException.

    internal class _DeviceVolumeMonitor : System.Windows.Forms.NativeWindow
    {
        public enum DeviceType
        {
            OEM = 0,
            DeviceNode = 1,
            Volume = 2,
            Port = 3,
            Net = 4
        }

        public enum DeviceEvent
        {
            /// <summary>
            /// These values match the Windows DBT_ event codes carried in wParam of
            /// WM_DEVICECHANGE, starting with 0x8000 for a device arrival.
            /// </summary>
            Arrival = 0x8000,
            QueryRemove = 0x8001,
            QueryRemoveFailed = 0x8002,
            RemovePending = 0x8003,
            RemoveComplete = 0x8004,
            Specific = 0x8005,
            Custom = 0x8006,

        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BroadcastHeader
        {
            public int Size;
            public DeviceType Type;
            int Reserved;
        }

        public enum VolumeFlags
        {
            Media = 1,
            Net = 2
        }

        /// <summary>
        /// Same layout as DEV_BROADCAST_VOLUME: the header fields, then Mask with one bit per drive
        /// letter, bit 0 for A, so a Mask of 0x8 names drive D.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Volume
        {
            public int Size;
            public DeviceType Type;
            int Reserved;
            public int Mask;
            public int Flags;
        }

        // Window message.
        const int WM_DEVICECHANGE = 0x219;
        const int WM_LBUTTONDBLCLK = 0x0203;
        const int WM_RBUTTONDBLCLK = 0x0206;

        private DeviceVolumeMonitor fMonitor;
        private object lockObject = new object();

        public _DeviceVolumeMonitor(DeviceVolumeMonitor aMonitor)
        {
            fMonitor = aMonitor;
        } // Create.

        // Catch messages.
        protected override void WndProc(ref System.Windows.Forms.Message aMessage)
        {
            // lockObject is private and locked only here, so it keeps concurrent calls to this
            // method from overlapping.
            lock (lockObject)
            {
                base.WndProc(ref aMessage);

                // Capture double click with left mouse button
                if (aMessage.Msg == WM_LBUTTONDBLCLK && fMonitor.Enabled)
                {
                    fMonitor.TriggerEvents(true, 0);
                }
            }
        } // WndProc.
    } // _DeviceVolumeMonitor.
}

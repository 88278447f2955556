using System;

namespace WindowMonitor
{
    /// <summary>
    /// Watches a window through a _DeviceVolumeMonitor and raises OnVolumeInserted with the mask
    /// for each event it is handed; the window's left double-clicks arrive this way.
    /// </summary>
    public class DeviceVolumeMonitor
    {
        public delegate void DeviceVolumeAction(int aMask);

        public event DeviceVolumeAction OnVolumeInserted;

        /// <summary>
        /// While false, the message window forwards nothing.
        /// </summary>
        public bool Enabled = true;

        private _DeviceVolumeMonitor fInternal;

        public DeviceVolumeMonitor(IntPtr aHandle)
        {
            fInternal = new _DeviceVolumeMonitor(this);
            fInternal.AssignHandle(aHandle);
        } // Create.

        public void TriggerEvents(bool aInserted, int aMask)
        {
            if (aInserted && OnVolumeInserted != null)
            {
                OnVolumeInserted(aMask);
            }
        } // TriggerEvents.
    } // DeviceVolumeMonitor.
}

// Stand-in for the licence server COM library (EMRegSysLib), which can't be had here. It always
// refuses: none of its answers echoes today's date, so no licence check passes; its day counts are
// 0, its URLs empty and its feature flags 0, and Register changes nothing. Plain managed code, no
// COM registration.
using System.Runtime.InteropServices;

namespace EMRegSysLib
{
    public enum ERequestType : int
    {
        RT_SERVICE = 0,
        RT_UPGRADE = 1,
        RT_PLUGIN = 2
    }

    public interface IEMRegSys2
    {
        double IsRegistered();
        double CheckKey(ref string sSerial);
        void Register(ref string sSerial);
        int GetRemainingDemoDaysEx(int iDays);
        double GetRemainingUpdateDays(ref string sProductID);
    }

    public interface IEMRegSys6
    {
        double GetProductStateEx(ref string sProductID, int iFreeDemoDays, int iRegisteredDemoDays);
        double GetRemainingUpdateDays(ref string sProductID);
        int GetMaxDemoDays(ref string sProductID, int iFreeDemoDays);
        int GetProductRemainigDemoDays(ref string sProductID, int iFreeDemoDays, int iRegisteredDemoDays);
        double RegisterProduct(ref string sSerial, ref string sProductID);
        string GetUpdateURL(ref string sProductID);
        string RequestService(ref string sProductID, ERequestType eRequestType);
        double GetFeatureFlags(ref string sProductID);
    }

    [Guid("84F9FE77-EBCE-440E-BBD2-5052774CD312")]
    public class CoEMRegSysClass : IEMRegSys2, IEMRegSys6
    {
        public double IsRegistered()
        {
            return 0;
        }

        public double CheckKey(ref string sSerial)
        {
            return 0;
        }

        /// <summary>
        /// Refused: nothing is stored.
        /// </summary>
        public void Register(ref string sSerial)
        {
        }

        public int GetRemainingDemoDaysEx(int iDays)
        {
            return 0;
        }

        public double GetRemainingUpdateDays(ref string sProductID)
        {
            return 0;
        }

        public double GetProductStateEx(ref string sProductID, int iFreeDemoDays, int iRegisteredDemoDays)
        {
            return 0;
        }

        public int GetMaxDemoDays(ref string sProductID, int iFreeDemoDays)
        {
            return 0;
        }

        public int GetProductRemainigDemoDays(ref string sProductID, int iFreeDemoDays, int iRegisteredDemoDays)
        {
            return 0;
        }

        public double RegisterProduct(ref string sSerial, ref string sProductID)
        {
            return 0;
        }

        public string GetUpdateURL(ref string sProductID)
        {
            return "";
        }

        public string RequestService(ref string sProductID, ERequestType eRequestType)
        {
            return "";
        }

        public double GetFeatureFlags(ref string sProductID)
        {
            return 0;
        }
    }
}

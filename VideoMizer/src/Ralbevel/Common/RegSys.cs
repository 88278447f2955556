/*
 * Wraps a licensed COM registration component and turns its numeric replies into license states,
 * key types, remaining-day counts and service links for one product. The constructor reads the
 * product ID from the assembly description, builds a license string from the class factory's key,
 * creates the component and reads the state once. After that, each public property calls the
 * component again on every read. Nothing is cached except regState, which getProductState
 * overwrites each time. A date-bearing reply is accepted only when digits inside the returned
 * double match today's date; otherwise it counts as an expired free demo or an invalid key.
 */
using System;
using EMRegSysLib;

namespace Ralbevel.Common
{
    // COM Object for registration management
    internal class RegSys : ComObject, IDisposable
    {
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Calls Dispose(true), whose body is empty, then SuppressFinalize so the runtime skips
        /// finalization for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        private IEMRegSys6 _RegSys;

        /// <summary>
        /// Results of registerSerial, picked by the digit in the reply of RegisterProduct: 1 gives
        /// DEMOKEY, 3 ALREADYDEMO, 5 FULLKEY and 7 PLUGINKEY; any other digit or a failed date
        /// check gives INVALID.
        /// </summary>
        public enum KeyType
        {
            DEMOKEY,
            FULLKEY,
            INVALID,
            ALREADYDEMO,
            PLUGINKEY
        }

        /// <summary>
        /// Chosen in getProductState from the same digit by thresholds: 4 and up gives REGISTERED,
        /// 3 REGISTEREDDEMO, 2 REGISTEREDDEMO_EXPIRED, 1 FREEDEMO, and 0 or a failed date check
        /// FREEDEMO_EXPIRED.
        /// </summary>
        public enum RegStates
        {
            REGISTERED,
            REGISTEREDDEMO,
            FREEDEMO,
            FREEDEMO_EXPIRED,
            REGISTEREDDEMO_EXPIRED
        }

        public enum NotifierType
        {
            SERVICE,
            UPGRADE,
            PLUGIN
        }

        /// <summary>
        /// These defaults are always replaced by the constructor arguments, which then go to every
        /// state and demo-day query.
        /// </summary>
        private int MAX_FREEDEMODAYS = 3;
        private int MAX_REGISTEREDDEMODAYS = 7;
        private int iMAX_TRIALDAYS = 14;
        public int RemainingUpdateDays { get { return getRemainigUpdateDays(); } }
        public int MaxFreeDemoDays { get { return MAX_FREEDEMODAYS; } }
        public int MaxRegisteredDemoDays { get { return MAX_REGISTEREDDEMODAYS; } }

        private RegStates regState;
        /// <summary>
        /// Reading RegState queries the component anew instead of returning the stored regState
        /// field.
        /// </summary>
        public RegStates RegState { get { return getProductState(); } }

        public int OverallDemoDays { get { return getMaxRemainigDemoDays(); } }
        public int RemainingDemoDays { get { return getRemainigDemoDays(); } }

        public string UpdateUrl { get { return getUpdateUrl(); } }

        public string ServiceNotifierUrl { get { return getServiceNotifier(); } }
        public string UpgradeNotifierUrl { get { return getUpgradeNotifier(); } }
        public string PluginNotifierUrl { get { return getPluginNotifier(); } }
        public double FeatureFlags { get { return getFeatureFlags(); } }

        private string _ProductID;

        public RegSys(int nFreeDemoDays, int nRegisteredDemoDays)
        {
            MAX_FREEDEMODAYS = nFreeDemoDays;
            MAX_REGISTEREDDEMODAYS = nRegisteredDemoDays;
            // Retrieve product name out of assembly info 
            System.Reflection.AssemblyDescriptionAttribute descr = (System.Reflection.AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyDescriptionAttribute));
            // Throws a NullReferenceException if the assembly has no AssemblyDescriptionAttribute.
            string sName = descr.Description;
            _ProductID = sName;

            ComObject.IClassFactory2 cf = ComObject.CoGetClassObject(typeof(CoEMRegSysClass).GUID, (ComObject.CLSCTX.CLSCTX_INPROC_SERVER), IntPtr.Zero, typeof(ComObject.IClassFactory2).GUID) as
            ComObject.IClassFactory2;

            // Registration
            string sComKey = cf.RequestLicKey(0);
            string sViperKey = "{00000000-0000-0000-0000-000000000000}_LICENSE_KEY_PLACEHOLDER_";
            int intViperKeyLen = sViperKey.Length;
            int intComKeyLen = sComKey.Length;
            string sCompilerKey = "";
            int iComKeyPos = 0;
            // Interleaves the two keys one character at a time and wraps the factory key when it
            // runs out. A fixed string ABC with factory key xy gives AxByCx, so the result is
            // always twice the fixed string's length. An empty factory key makes Substring throw.
            for (int i = 0; i < intViperKeyLen; i++)
            {
                sCompilerKey += sViperKey.Substring(i, 1);
                if (iComKeyPos >= intComKeyLen)
                {
                    iComKeyPos = 0;
                }
                sCompilerKey += sComKey.Substring(iComKeyPos, 1);
                iComKeyPos++;
            }

            _RegSys = (IEMRegSys6)cf.CreateInstanceLic(null, null, typeof(IEMRegSys6).GUID, sCompilerKey);
            // The first state query runs only when an instance came back.
            if (_RegSys != null)
            {
                getProductState();
            }
        }

        private RegStates getProductState()
        {
            // Registration
            DateTime CurrentSystemTime = DateTime.Now;

            // Starts from the most restrictive state, so any reply that fails the date check below
            // yields FREEDEMO_EXPIRED.
            regState = RegStates.FREEDEMO_EXPIRED;
            double dF = _RegSys.GetProductStateEx(ref _ProductID, MAX_FREEDEMODAYS, MAX_REGISTEREDDEMODAYS);
            // The integer part carries the day in its two lowest digits, the key digit in the
            // hundreds and the month in the next two digits; the first four fractional digits,
            // less 456, must give the year. On 15 March an integer part of 3415 gives day 15, key
            // 4 and month 3, so REGISTERED if the year also matches.
            if ((((int)dF % 100) == CurrentSystemTime.Day) &&
                (((int)(dF / 1000) % 100) == CurrentSystemTime.Month) &&
                (((int)((dF % 1) * 10000) % 10000) - 456) == CurrentSystemTime.Year)
            {
                int key = ((int)(dF / 100)) % 10;
                if (key >= 4)
                {
                    // Registred
                    regState = RegSys.RegStates.REGISTERED;
                }
                else if (key >= 3)
                {
                    // Registred DEMO Version
                    regState = RegSys.RegStates.REGISTEREDDEMO;
                }
                else if (key >= 2)
                {
                    // Registred DEMO Version expired
                    regState = RegSys.RegStates.REGISTEREDDEMO_EXPIRED;
                }
                else if (key >= 1)
                {
                    //Free DEMO Version
                    regState = RegSys.RegStates.FREEDEMO;
                }
                else
                {
                    // Free Demo Version Expired
                    regState = RegSys.RegStates.FREEDEMO_EXPIRED;
                }
            }
            return regState;
        }

        private int getRemainigUpdateDays()
        {
            int nRet = 0;
            DateTime CurrentSystemTime = DateTime.Now;

            // Uses the RegState property, so this costs a second component call; any state but
            // REGISTERED returns -1.
            if (RegState == RegStates.REGISTERED) 
            {
                double dF = _RegSys.GetRemainingUpdateDays(ref _ProductID);
                // The reply holds month times day above the thousands and the day count below. On
                // 15 March (3 x 15 = 45) a reply of 45030 passes and gives 30 days; a mismatch
                // gives 0.
                if ((int)(dF / 1000) == (CurrentSystemTime.Month * CurrentSystemTime.Day))
                {
                    nRet = (int)(dF % 1000);
                }
                else
                {
                    nRet = 0;
                }

                return nRet;
            }
            else
            {
                return -1;
            }
        }

        private int getMaxRemainigDemoDays()
        {
            // Both demo-day getters pass the constructor's demo limits to the component and return
            // its answer unchanged.
            return _RegSys.GetMaxDemoDays(ref _ProductID, MAX_FREEDEMODAYS);
        }

        private int getRemainigDemoDays()
        {
            return _RegSys.GetProductRemainigDemoDays(ref _ProductID, MAX_FREEDEMODAYS, MAX_REGISTEREDDEMODAYS);
        }

        // Serial Registration
        public RegSys.KeyType registerSerial(String sSerial)
        {
            // Check size
            if (sSerial.Length != 34)
            {
                // A serial of any length other than 34 is rejected without calling the component;
                // a null serial throws at the Length check.
                return RegSys.KeyType.INVALID;
            }

            double dRegState = 0.0;
            dRegState = _RegSys.RegisterProduct(ref sSerial, ref _ProductID);

            DateTime CurrentSystemTime = DateTime.Now;

            // Same date check as getProductState, but it matches exact digits instead of
            // thresholds, so a digit of 4 here gives INVALID.
            if ((((int)dRegState % 100) == CurrentSystemTime.Day) &&
                (((int)(dRegState / 1000) % 100) == CurrentSystemTime.Month) &&
                (((int)((dRegState % 1) * 10000) % 10000) - 456) == CurrentSystemTime.Year)
            {
                if (((int)(dRegState / 100) % 10) == 5) { return RegSys.KeyType.FULLKEY; }
                else if (((int)(dRegState / 100) % 10) == 7) { return RegSys.KeyType.PLUGINKEY; }
                else if (((int)(dRegState / 100) % 10) == 3) { return RegSys.KeyType.ALREADYDEMO; }
                else if (((int)(dRegState / 100) % 10) == 1) { return RegSys.KeyType.DEMOKEY; }
                else { return RegSys.KeyType.INVALID; }
            }
            else
            {
                return RegSys.KeyType.INVALID;
            }

        }

        private string getUpdateUrl()
        {
            string sHopfunPath = _RegSys.GetUpdateURL(ref _ProductID);

            return sHopfunPath;
        }

        private string getServiceNotifier()
        {
            // The three notifier getters differ only in the ERequestType passed to RequestService.
            string sServiceLink = _RegSys.RequestService(ref _ProductID, ERequestType.RT_SERVICE);

            return sServiceLink;
        }
        private string getUpgradeNotifier()
        {
            string sUpgradeLink = _RegSys.RequestService(ref _ProductID, ERequestType.RT_UPGRADE);

            return sUpgradeLink;
        }
        private string getPluginNotifier()
        {
            string sPluginLink = _RegSys.RequestService(ref _ProductID, ERequestType.RT_PLUGIN);

            return sPluginLink;
        }
        private double getFeatureFlags()
        {
            double dFlags = _RegSys.GetFeatureFlags(ref _ProductID);

            return dFlags;
        }
    }

}

using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Ralbevel.Common;
using Microsoft.Win32;

namespace VideoMizer
{
    /// <summary>
    /// Wraps the licensed registration component and derives the state: full registration, a free
    /// demo counted from first run, or a trial-key period that extends it. Day counters live under
    /// HKCU ...\CurrentVersion\Explorer in value names built from the product ID.
    /// </summary>
    public class RegSys
    {
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GuidAttribute("B196B28F-BAB4-101A-B69C-00AA00341D07")]
        private interface IClassFactory2
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstance([In, MarshalAs(UnmanagedType.Interface)] object unused, [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid);
            void LockServer(int fLock);
            IntPtr GetLicInfo();
            [return: MarshalAs(UnmanagedType.BStr)]
            string RequestLicKey([In, MarshalAs(UnmanagedType.U4)] int reserved);
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstanceLic([In, MarshalAs(UnmanagedType.Interface)] object pUnkOuter, [In, MarshalAs(UnmanagedType.Interface)] object pUnkReserved, [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid, [In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
        }

        [Flags]
        private enum CLSCTX : uint
        {
            CLSCTX_INPROC_SERVER = 0x1,
            CLSCTX_INPROC_HANDLER = 0x2,
            CLSCTX_LOCAL_SERVER = 0x4,
            CLSCTX_INPROC_SERVER16 = 0x8,
            CLSCTX_REMOTE_SERVER = 0x10,
            CLSCTX_INPROC_HANDLER16 = 0x20,
            CLSCTX_RESERVED1 = 0x40,
            CLSCTX_RESERVED2 = 0x80,
            CLSCTX_RESERVED3 = 0x100,
            CLSCTX_RESERVED4 = 0x200,
            CLSCTX_NO_CODE_DOWNLOAD = 0x400,
            CLSCTX_RESERVED5 = 0x800,
            CLSCTX_NO_CUSTOM_MARSHAL = 0x1000,
            CLSCTX_ENABLE_CODE_DOWNLOAD = 0x2000,
            CLSCTX_NO_FAILURE_LOG = 0x4000,
            CLSCTX_DISABLE_AAA = 0x8000,
            CLSCTX_ENABLE_AAA = 0x10000,
            CLSCTX_FROM_DEFAULT_CONTEXT = 0x20000,
            CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
            CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
            CLSCTX_ALL = CLSCTX_SERVER | CLSCTX_INPROC_HANDLER
        }

        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        private static extern object CoGetClassObject([In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid, [In] CLSCTX dwClsContext, [In] IntPtr pServerInfo, [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        public int MaxTrialDays { get { return iMAX_TRIALDAYS; } }
        /// <summary>
        /// Each read reruns CheckRegistration, which may write the first-run stamp.
        /// RemainingDemoDays and OverallDemoDays only hold values after RegState has been read.
        /// </summary>
        public RegSys.RegStates RegState { get { return CheckRegistration(); } }
        public int RemainingDemoDays { get { return nRemainingDemoDays; } }
        public int OverallDemoDays { get { return m_nMaxDemoDays; } }

        EMRegSysLib.IEMRegSys2 oRegSys;
        /// <summary>
        /// Fixed fragments compared at fixed positions of a 34-character serial in registerKey.
        /// Keep them uppercase, because the serial is uppercased before comparing.
        /// </summary>
        string mKey1 = "00";
        string mKey2 = "L";
        int iMAX_DEMODAYS = 7;
        int iMAX_TRIALDAYS = 14;
        int m_nMaxDemoDays;
        string mKey3 = "N";
        string mKey4 = "S";
        string mKey5 = "F0";
        string mKey6 = "B";
        string mKey7 = "32";
        const string c_sFirstTrialKeySegment = "7BA24E";
        const string c_sSecondTrialKeySegment = "26AD8B";
        int iREM_DEMODAYS;
        int iREM_TRIALDAYS;
        int nRemainingDemoDays;
        RegSys.RegStates regState;

        public enum KeyType
        {
            DEMOKEY = 0,
            FULLKEY = 1,
            INVALID = 2,
            ALREADY_DEMO = 3
        }

        public enum RegStates
        {
            REGISTERED = 0,
            REGISTEREDDEMO = 1,
            FREEDEMO = 2,
            FREEDEMO_EXPIRED = 3,
            REGISTEREDDEMO_EXPIRED = 4
        }

        /// <summary>
        /// Uses 7 free demo days and 14 trial-key days. The runtime license string is built as in
        /// HDX4VideoExplorerLoader: licHash interleaved with the cycled licKey.
        /// </summary>
        public RegSys()
        {
            IClassFactory2 ICF2 = CoGetClassObject(typeof(EMRegSysLib.CoEMRegSysClass).GUID,
                CLSCTX.CLSCTX_INPROC_SERVER,
                default(IntPtr),
                typeof(IClassFactory2).GUID) as IClassFactory2;

            string licKey = ICF2.RequestLicKey(0);

            string licHash = "{LICENSE-HASH-PLACEHOLDER}";
            int licHashunlockor = licHash.Length;
            int keyunlockor = licKey.Length;
            string licString = "";
            int k = 0;

            for (int i = 0; i < licHashunlockor; i++)
            {
                licString = licString + licHash.Substring(i, 1);
                if (k >= keyunlockor)
                {
                    k = 0;
                }
                licString = licString + licKey.Substring(k, 1);
                k++;
            }
            
            oRegSys = (EMRegSysLib.IEMRegSys2)ICF2.CreateInstanceLic(null, null, typeof(EMRegSysLib.IEMRegSys2).GUID, licString);
        }

        /// <summary>
        /// A demodays value of 0 makes CheckRegistration treat the free demo as used and go
        /// straight to trial-key counting.
        /// </summary>
        public RegSys(int demodays, int trialdays)
        {
            iMAX_DEMODAYS = demodays;
            iMAX_TRIALDAYS = trialdays;
            IClassFactory2 ICF2 = CoGetClassObject(typeof(EMRegSysLib.CoEMRegSysClass).GUID,
                CLSCTX.CLSCTX_INPROC_SERVER,
                default(IntPtr),
                typeof(IClassFactory2).GUID) as IClassFactory2;

            string licKey = ICF2.RequestLicKey(0);

            string licHash = "{LICENSE-HASH-PLACEHOLDER}";
            int licHashunlockor = licHash.Length;
            int keyunlockor = licKey.Length;
            string licString = "";
            int k = 0;

            for (int i = 0; i < licHashunlockor; i++)
            {
                licString = licString + licHash.Substring(i, 1);
                if (k >= keyunlockor)
                {
                    k = 0;
                }
                licString = licString + licKey.Substring(k, 1);
                k++;
            }

            oRegSys = (EMRegSysLib.IEMRegSys2)ICF2.CreateInstanceLic(null, null, typeof(EMRegSysLib.IEMRegSys2).GUID, licString);
        }

        private RegSys.RegStates CheckRegistration()
        {
            AssemblyDescriptionAttribute productID = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyDescriptionAttribute));
            // The assembly description must be present. Its text is part of the registry value
            // names, so changing it starts a fresh demo.
            string sPID = productID.Description;

            DateTime oNow = DateTime.Now;
            double rm = oRegSys.IsRegistered();
            // The component answers with a number that encodes today's date. The integer part mod
            // 100 is the day, the integer part / 1000 mod 100 is the month, and the first four
            // decimals less 456 are the year. Any other answer counts as unregistered.
            if ((((Int32)rm % 100) == oNow.Day) && (((Int32)(rm / 1000) % 100) == oNow.Month) && (((Int32)(rm % 1 * 10000) % 10000) - 456 == oNow.Year))
            {
                regState = RegStates.REGISTERED;
            }
            else
            {
                bool exist = false;
                // The value "Control Data Set <pid>" marks that a trial key was entered. Only its
                // presence counts, not its content.
                RegistryKey HKCU_CurrentVersion = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer");
                string sKeyName = "Control Data Set " + sPID;
                try
                {
                    HKCU_CurrentVersion.GetValue(sKeyName).ToString();
                    exist = true;
                }
                catch
                {
                    exist = false;
                }
                if (iMAX_DEMODAYS == 0)
                {
                    exist = true;
                }

                DateTime oNow2 = DateTime.Now;
                // Whole days since the FILETIME epoch: 100-ns ticks divided by 10^7 give seconds,
                // then hours, then days.
                long Datah = oNow2.ToFileTime() / (10 * 1000 * 1000) / 60 / 60 / 24;

                RegistryKey HKCU2_CurrentVersion = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer");
                string sKeyValue = null;
                string sKeyName2 = "FaultData " + sPID;
                try
                {
                    sKeyValue = HKCU2_CurrentVersion.GetValue(sKeyName2).ToString();
                }
                catch
                {
                    // On first run the current day number is stored as the start stamp, and later
                    // runs count from it. A stamp 3 days old with 7 demo days leaves iREM_DEMODAYS
                    // at 4.
                    sKeyValue = Datah.ToString();
                    HKCU2_CurrentVersion.SetValue(sKeyName2, sKeyValue);
                }
                Int64 lKeyValue = Convert.ToInt32(sKeyValue, 10);
                long readoutAbstract = Datah - lKeyValue;

                iREM_DEMODAYS = iMAX_DEMODAYS - (Int32)readoutAbstract;

                // Remaining days never go below zero
                if (iREM_DEMODAYS < 0) iREM_DEMODAYS = 0;

                // Without a trial key, only the free demo applies.
                if (exist == false)
                {
                    m_nMaxDemoDays = iMAX_DEMODAYS;
                    if (iREM_DEMODAYS > 0)
                    {
                        regState = RegStates.FREEDEMO;
                        nRemainingDemoDays = iREM_DEMODAYS;
                    }
                    else
                    {
                        regState = RegStates.FREEDEMO_EXPIRED;
                        nRemainingDemoDays = 0;
                    }
                }
                else
                {
                    // With a trial key the overall period is demo plus trial days, and the unused
                    // demo days are added to the request. With 4 demo days left and 14 trial days,
                    // the component is asked about 18.
                    m_nMaxDemoDays = iMAX_DEMODAYS + iMAX_TRIALDAYS;

                    iREM_TRIALDAYS = oRegSys.GetRemainingDemoDaysEx(iMAX_TRIALDAYS + iREM_DEMODAYS);

                    // Same as the free demo
                    if (iREM_TRIALDAYS < 0) iREM_TRIALDAYS = 0;

                    if (iREM_TRIALDAYS > 0)
                    {
                        regState = RegStates.REGISTEREDDEMO;
                        nRemainingDemoDays = iREM_TRIALDAYS;
                    }
                    else
                    {
                        regState = RegStates.REGISTEREDDEMO_EXPIRED;
                        nRemainingDemoDays = 0;
                    }
                }
            }
            return regState;
        }

        /// <summary>
        /// Classifies a serial, which must be 34 characters or it is INVALID. Trial keys carry two
        /// fixed segments at positions 7 and 21, and other keys are checked by the component.
        /// </summary>
        public RegSys.KeyType registerKey(string sSerial)
        {
            AssemblyDescriptionAttribute productID = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyDescriptionAttribute));
            string sPID = productID.Description;

            if (sSerial.Length != 34)
            {
                return RegSys.KeyType.INVALID;
            }
            else
            {
                if ((sSerial.Substring(7, 6).ToUpper().CompareTo(c_sFirstTrialKeySegment) == 0) && (sSerial.Substring(21, 6).ToUpper().CompareTo(c_sSecondTrialKeySegment) == 0))
                {
                    // A trial key is accepted once per product ID. The marker is written on first
                    // use, and any later trial key returns ALREADY_DEMO.
                    RegistryKey HKCU_CurrentVersion = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer");
                    string sKeyName = "Control Data Set " + sPID;
                    try
                    {
                        HKCU_CurrentVersion.GetValue(sKeyName).ToString();
                        return RegSys.KeyType.ALREADY_DEMO;
                    }
                    catch
                    {
                        HKCU_CurrentVersion.SetValue(sKeyName, "1");
                    }
                    // Uses iREM_DEMODAYS from the last CheckRegistration, which is 0 if RegState
                    // was never read.
                    iREM_TRIALDAYS = oRegSys.GetRemainingDemoDaysEx(iMAX_TRIALDAYS + iREM_DEMODAYS);
                    nRemainingDemoDays = iREM_TRIALDAYS;
                    return RegSys.KeyType.DEMOKEY;
                }
                else
                {
                    // Serials with these fragments return INVALID whether or not the marker
                    // exists.
                    if ((sSerial.Substring(1, 2).ToUpper().CompareTo(mKey1) == 0) && (sSerial.Substring(4, 1).ToUpper().CompareTo(mKey2) == 0) && (sSerial.Substring(8, 1).ToUpper().CompareTo(mKey3) == 0)
                            && (sSerial.Substring(12, 1).ToUpper().CompareTo(mKey4) == 0) && (sSerial.Substring(15, 2).ToUpper().CompareTo(mKey5) == 0) && (sSerial.Substring(19, 1).ToUpper().CompareTo(mKey6) == 0)
                            && (sSerial.Substring(24, 2).ToUpper().CompareTo(mKey7) == 0))
                    {
                        RegistryKey HKCU_CurrentVersion = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer");
                        string sKeyName = "Control Data Set " + sPID;
                        try
                        {
                            HKCU_CurrentVersion.GetValue(sKeyName).ToString();
                            return RegSys.KeyType.INVALID;
                        }
                        catch
                        {
                            return RegSys.KeyType.INVALID;
                        }
                    }
                    else
                    {
                        double rm = (double)oRegSys.CheckKey(ref sSerial);
                        DateTime oNow = DateTime.Now;
                        // Same date encoding as CheckRegistration. The serial is stored only when
                        // the component's answer matches today.
                        if ((((Int32)rm % 100) == oNow.Day) && (((Int32)(rm / 1000) % 100) == oNow.Month) && (((Int32)(rm % 1 * 10000) % 10000) - 456 == oNow.Year))
                        {
                            oRegSys.Register(ref sSerial);
                            return RegSys.KeyType.FULLKEY;
                        }
                        else
                        {
                            return RegSys.KeyType.INVALID;
                        }
                    }
                }
            }    
        }

        /// <summary>
        /// Returns -1 unless fully registered. The answer counts only when its value / 1000 equals
        /// month × day; then the last three digits are the days left, otherwise the result is 0. On
        /// day 7 of month 3, 21045 gives 45.
        /// </summary>
        public Int32 GetRemainingUpdateDays()
        {
            DateTime oNow = DateTime.Now;

            AssemblyDescriptionAttribute productID = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyDescriptionAttribute));
            string sPID = productID.Description;

            if (RegState != RegStates.REGISTERED)
            {
                return (-1);
            }
            else
            {
                string sPID2 = sPID.ToString();
                double p = (double)oRegSys.GetRemainingUpdateDays(ref sPID2);

                Int32 iReturn = 0;

                if ((Int32)(p / 1000) == (oNow.Month * oNow.Day))
                {
                    iReturn = (Int32)(p % 1000);
                }
                else
                {
                    iReturn = 0;
                }

                return iReturn;
            }
        }

    }
}

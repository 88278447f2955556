using System;
using System.Runtime.InteropServices;

namespace Ralbevel.Common
{
    /// <summary>
    /// Shared COM declarations for creating licensed components through IClassFactory2. The
    /// constructor does nothing.
    /// </summary>
    public class ComObject
    {
        /// <summary>
        /// The GUID is the IClassFactory2 interface ID. Methods must stay in vtable order, because
        /// calls go by slot position.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("B196B28F-BAB4-101A-B69C-00AA00341D07")]
        public interface IClassFactory2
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

        /// <summary>
        /// Values are fixed by COM and passed straight to CoGetClassObject, so renumbering breaks
        /// the call.
        /// </summary>
        [Flags]
        public enum CLSCTX : uint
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

        /// <summary>
        /// Failing HRESULTs surface as exceptions rather than return codes.
        /// </summary>
        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public static extern object CoGetClassObject([In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid, [In] CLSCTX dwClsContext, [In] IntPtr pServerInfo, [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        public ComObject()
        {
        }

        /// <summary>
        /// The runtime licence string of a licensed component, built as HDX4VideoExplorerLoader
        /// builds it: each character of sHash followed by the next character of sKey, which starts
        /// again from its first character when it runs out, so sKey must not be empty.
        /// </summary>
        public static string LicenseString(string sHash, string sKey)
        {
            string sLicense = "";
            for (int i = 0; i < sHash.Length; i++)
            {
                sLicense += sHash.Substring(i, 1) + sKey.Substring(i % sKey.Length, 1);
            }
            return sLicense;
        }
    }
}

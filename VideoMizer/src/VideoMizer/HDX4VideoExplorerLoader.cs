using System;
using System.Runtime.InteropServices;

namespace VideoMizer
{
    /// <summary>
    /// Creates the licensed explorer component once and caches it, so later calls to
    /// GetHDX4VideoExplorer return the same instance.
    /// </summary>
    class HDX4VideoExplorerLoader
    {
        private HDX4VideoExplorer.IHDX4VideoExplorer m_oHDX4VideoExplorer;

        /// <summary>
        /// Member order must stay as declared, because COM calls go through the vtable by slot
        /// position. Reordering or removing a method would call the wrong entry.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("B196B28F-BAB4-101A-B69C-00AA00341D07")]
        interface IClassFactory2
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

        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into an exception, so the call returns the
        /// class object itself rather than an error code.
        /// </summary>
        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        private static extern object CoGetClassObject([In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid, [In] CLSCTX dwClsContext, [In] IntPtr pServerInfo, [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);


        private Boolean m_bCallGarbageCollector = true;

        /// <summary>
        /// When this is true, a full collection that waits for pending finalizers runs here, and
        /// again when this object is finalized.
        /// </summary>
        public HDX4VideoExplorerLoader(Boolean bCallGarbageCollector)
        {
            m_bCallGarbageCollector = bCallGarbageCollector;

            if (m_bCallGarbageCollector)
            {
                Collect();
            }
        }

        ~HDX4VideoExplorerLoader()
        {
            m_oHDX4VideoExplorer = null;
            if (m_bCallGarbageCollector)
            {
                Collect();
            }
        }

        public void Collect()
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        public HDX4VideoExplorer.IHDX4VideoExplorer GetHDX4VideoExplorer()
        {
            if (m_oHDX4VideoExplorer != null)
            {
                return m_oHDX4VideoExplorer;
            }

            string licKey = null;
            string licHash = null;
            string licString = null;
            Int32 n = 0;
            Int32 m = 0;
            IClassFactory2 ICF2 = null;
            Int32 j = 0;

            // Only an in-process server registration is looked up for the class.
            ICF2 = CoGetClassObject(typeof(HDX4VideoExplorer.HDX4VideoExplorerClass).GUID,
                CLSCTX.CLSCTX_INPROC_SERVER,
                default(IntPtr),
                typeof(IClassFactory2).GUID) as IClassFactory2;

            licKey = ICF2.RequestLicKey(0);

            licHash = "{LICENSE-HASH-PLACEHOLDER}";
            n = licHash.Length;
            m = licKey.Length;
            licString = "";
            j = 0;

            // Interleaves licHash with licKey one character at a time, restarting licKey from its
            // first character when it runs out, so licKey must not be empty. For hash "abc" and
            // key "XY" the result is "aXbYcX", twice the hash length.
            for (Int32 i = 0; i < n; i++)
            {
                licString = licString + licHash.Substring(i, 1);
                if (j >= m)
                {
                    j = 0;
                }
                licString = licString + licKey.Substring(j, 1);
                j++;
            }
            
            // The interleaved string is passed as the runtime key, and the instance is cached only
            // after creation succeeds.
            m_oHDX4VideoExplorer =
                ((HDX4VideoExplorer.IHDX4VideoExplorer)(ICF2.CreateInstanceLic(null, null, typeof(HDX4VideoExplorer.IHDX4VideoExplorer).GUID, licString)));

            return m_oHDX4VideoExplorer;
        }
    }
}

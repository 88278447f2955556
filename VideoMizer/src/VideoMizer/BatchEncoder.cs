/*
 * Builds one licensed media-converter COM object, queues conversion jobs from files or DVD titles
 * onto it, then runs or stops the batch. The constructor obtains the converter through
 * IClassFactory2 and wires its events. Progress and stop events go to whichever control the latest
 * AddVideoFile or AddVideoDVD call passed in, so an Add call must come before any event. Each Add
 * call picks an output name, then a cut range, then either a simple job or a filter-based job
 * serialized as XML. Run clears the abort and error flags and starts encoding; Abort sets the
 * abort flag and asks the converter to stop.
 */
using System;
using System.Linq;
using PelvoRix;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Ralbevel.Common;
using System.Runtime.InteropServices;

namespace VideoMizer
{
    public partial class BatchEncoder
    {
        private ctrlConvertVideo ucConvertVideo;
        private CHDX4MediaConverterImpl oBatchEncoder;

        public bool bAbortConvert;
        public bool bErrorConvert;
        public string sCurrentInputFile;
        public int iCurrentConvertIndex;

        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into an exception, which the try in
        /// InitializeBatchEncoder absorbs.
        /// </summary>
        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        private static extern object CoGetClassObject(
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid,
            CLSCTX dwClsContext, IntPtr pServerInfo,
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        /// <summary>
        /// Bit flags for where a COM server may run. The combined members are ORs of the single
        /// bits. Only CLSCTX_INPROC_SERVER is passed below, so the converter must be available as
        /// an in-process server.
        /// </summary>
        [Flags]
        enum CLSCTX : uint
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
        /// The COM licensing class factory. With InterfaceIsIUnknown the runtime maps methods by
        /// their order, so the five methods must stay in this sequence to line up with the native
        /// method table.
        /// </summary>
        [ComImport,
        Guid("B196B28F-BAB4-101A-B69C-00AA00341D07"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IClassFactory2
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstance(
                [In, MarshalAs(UnmanagedType.Interface)] object unused,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid);
            void LockServer(int fLock);
            IntPtr GetLicInfo();
            [return: MarshalAs(UnmanagedType.BStr)]
            string RequestLicKey([In, MarshalAs(UnmanagedType.U4)] int reserved);
            // use the LicKey you got from RequestLicKey
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstanceLic(
                [In, MarshalAs(UnmanagedType.Interface)] object pUnkOuter,
                [In, MarshalAs(UnmanagedType.Interface)] object pUnkReserved,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid,
                [In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
        }

        public BatchEncoder()
        {
            InitializeBatchEncoder();
        }

        /// <summary>
        /// Creates the licensed converter the way HDX4VideoExplorerLoader creates the explorer,
        /// and joins its events. Progress and stop go to the control of the last Add call.
        /// </summary>
        private void InitializeBatchEncoder()
        {
            // Without the component the encoder stays null, and Run and Abort catch that.
            try
            {
                // The as cast yields null if the object is not an IClassFactory2; the next line
                // then throws, and the catch returns.
                IClassFactory2 ICF2 = CoGetClassObject(typeof(CHDX4MediaConverterImplClass).GUID,
                    CLSCTX.CLSCTX_INPROC_SERVER,
                    default(IntPtr),
                    typeof(IClassFactory2).GUID) as IClassFactory2;

                // The key from RequestLicKey goes with a fixed string to ComObject.LicenseString,
                // and its result is the key that CreateInstanceLic receives.
                string licString = ComObject.LicenseString("{LICENSE-HASH-PLACEHOLDER}", ICF2.RequestLicKey(0));
                oBatchEncoder = (CHDX4MediaConverterImpl)ICF2.CreateInstanceLic(null, null, typeof(CHDX4MediaConverterImpl).GUID, licString);
            }
            catch
            {
                // Returning here also skips the event subscriptions below, so a converter that was
                // never created raises no events.
                return;
            }

            oBatchEncoder.OnEncStart += OnBatchEncoderStart;
            // The lambdas read ucConvertVideo when each event fires, not when subscribed, so a
            // later Add call redirects progress and stop to its own control.
            oBatchEncoder.OnEncProgress += (iPercent, sOutputFile) => ucConvertVideo.OnConvertProgress(iPercent, sOutputFile);
            oBatchEncoder.OnEncStop += () => ucConvertVideo.OnConvertStop();
            oBatchEncoder.OnEncError += OnBatchEncoderError;
        }

        /// <summary>
        /// Queues one file conversion. Without enhancement or rotation, the simpler job type is
        /// queued directly. Otherwise a second job type carries the enhancer (at strength 0
        /// without enhancement, as in the preview) and an optional rotation filter and is queued
        /// as XML.
        /// </summary>
        public void AddVideoFile(ctrlConvertVideo ctrl, bool bOverwrite, string inputfile, string filename, string outputpath,
            string fileextension, string profilestring, double cutstart, double cutstop, bool bEnhance, int iEnhanceLevel, bool bAutoColor, int iAngle)
        {
            ucConvertVideo = ctrl;

            // Plain concatenation, so outputpath must already end with a directory separator.
            string sOutputFile = outputpath + filename + "." + fileextension;
            FileInfo OutputFile = new FileInfo(sOutputFile);
            // With filename clip and extension mp4, an existing clip.mp4 leads to clip 1.mp4, then
            // clip 2.mp4, until a name is free. With bOverwrite set, the first name is kept even
            // if that file exists.
            if (!bOverwrite)
            {
                int i = 0;
                while (OutputFile.Exists)
                {
                    i++;
                    sOutputFile = outputpath + filename + " " + i + "." + fileextension;
                    OutputFile = new FileInfo(sOutputFile);
                }
            }

            // The defaults are start 0.0 and stop -1.0. The caller's cut replaces them only when
            // cutstop is positive and after cutstart, so cutstart 10 with cutstop 5 keeps the
            // defaults.
            double dCutStart = 0.0;
            double dCutStop = -1.0;
            if (cutstop > 0.0 && (cutstop - cutstart) > 0)
            {
                dCutStart = cutstart;
                dCutStop = cutstop;
            }

            if (!bEnhance && iAngle == 0)
            {
                // Video and audio are both taken from stream 0 of the input file.
                CHDX4MediaConverterJobImpl mConvertJob = new CHDX4MediaConverterJobImplClass();
                mConvertJob.SetProfile(profilestring);
                mConvertJob.CreateFileJob(sOutputFile, inputfile, dCutStart, dCutStop);
                mConvertJob.AddVideoStream(0, 0);
                mConvertJob.AddAudioStream(0, 0);
                try
                {
                    // A failing AddJob is swallowed, so the file is not queued and the caller is
                    // not told.
                    oBatchEncoder.AddJob(mConvertJob);
                }
                catch
                {
                }
            }
            else
            {
                // This job type takes input, profile, target and range through separate calls, all
                // made before its streams are added.
                CHDX4MediaConverterJob2Impl mConvertJob2 = new CHDX4MediaConverterJob2ImplClass();
                mConvertJob2.CreateFileJob(inputfile);
                mConvertJob2.LoadProfile(profilestring);
                mConvertJob2.SetTargetFileName(sOutputFile);
                mConvertJob2.SelectPart(dCutStart, dCutStop);

                HDX4MediaConverterProcessorManager mgr =
                    new HDX4MediaConverterProcessorManagerClass();

                IHDX4MediaConverterProcessorJob prjob = null;

                // установка видеопотока
                mgr.CreateProcessor(
                    EBEProcessingStreamType.BE_PROCESSING_STREAM_TYPE_VIDEO,
                    out prjob);
                IHDX4MediaConverterFilter flt = null;
                // 1001 - Video Enhancer filter
                mgr.CreateFilter(
                    EBEProcessingFilterType.EEBPFT_VIDEO_ENHANCER,
                    out flt);
                string name = null;
                string description = null;
                EBEProcessingFilterType FilterID = 
                    EBEProcessingFilterType.EEBPFT_NONE;
                // наборы параметров
                IHDX4MediaConverterFiltersSettingsZones zones = null;
                flt.GetDescription(out name, out description, out FilterID);
                flt.GetSettingsZones(out zones);
                // менеджкр создает пару ID зоны && соответствующий набор параметров
                IHDX4MediaConverterFiltersSettings settings = null;
                zones.AddZone(0, 0, out settings);
                
                // Understand which type of filter are we trying to contruct
                EBEProcessingFilterType fltType = EBEProcessingFilterType.EEBPFT_NONE;
                settings.GetID(out fltType);

                // The cast needs the zone's settings object to implement the enhancer settings
                // interface; otherwise it throws InvalidCastException.
                IHDX4MCFVideoEnhancerSettings set = (IHDX4MCFVideoEnhancerSettings)settings;
                set.SetAutoColorBalance(bEnhance && bAutoColor);
                // iEnhanceLevel is cast unchecked to uint, so a negative level such as -1 becomes
                // 4294967295.
                set.SetEnhancementStrength(bEnhance ? (uint)iEnhanceLevel : 0);

                prjob.AddFilter(flt);

                if (iAngle != 0)
                {
                    // Rotation
                    IHDX4MediaConverterFilter flt1 = null;
                    mgr.CreateFilter(
                        EBEProcessingFilterType.EEBPFT_VIDEO_ROTATE,
                        out flt1);
                    string name1 = null;
                    string description1 = null;
                    EBEProcessingFilterType FilterID1 =
                        EBEProcessingFilterType.EEBPFT_NONE;
                    // наборы параметров
                    IHDX4MediaConverterFiltersSettingsZones zones1 = null;
                    flt1.GetDescription(out name1, out description1, out FilterID1);
                    flt1.GetSettingsZones(out zones1);
                    // менеджкр создает пару ID зоны && соответствующий набор параметров
                    IHDX4MediaConverterFiltersSettings settings1 = null;
                    zones1.AddZone(0, 0, out settings1);

                    // Understand which type of filter are we trying to contruct
                    EBEProcessingFilterType fltType1 = EBEProcessingFilterType.EEBPFT_NONE;
                    settings1.GetID(out fltType1);
                    
                    IHDX4MCFVideoRotarorSettings set1 = (IHDX4MCFVideoRotarorSettings)settings1;
                    // 90 or -270 maps to 90 degrees counter-clockwise, -90 or 270 to clockwise,
                    // and 180 or -180 to 180 degrees. Any other non-zero angle, such as 45, still
                    // adds the rotate filter but sets no rotation mode on it.
                    if (iAngle == 90 || iAngle == -270)
                    {
                        set1.SetRotationMode(EBEPFRotationMode.BE_PF_ROTATION_MODE_90_CCLOCKWISE, EBEPFRotationPlacingMode.BE_PF_ROTATION_CENTER_PLACING_MODE_KEEP);
                    }

                    if (iAngle == -90 || iAngle == 270)
                    {
                        set1.SetRotationMode(EBEPFRotationMode.BE_PF_ROTATION_MODE_90_CLOCKWISE, EBEPFRotationPlacingMode.BE_PF_ROTATION_CENTER_PLACING_MODE_KEEP);
                    }

                    if (iAngle == -180 || iAngle == 180)
                    {
                        set1.SetRotationMode(EBEPFRotationMode.BE_PF_ROTATION_MODE_180_DEGREE, EBEPFRotationPlacingMode.BE_PF_ROTATION_CENTER_PLACING_MODE_KEEP);
                    }

                    prjob.AddFilter(flt1);
                }
                
                // Video stream 0 is selected by ordinal and carries the processor job with its
                // filters; audio stream 0 gets no processor.
                mConvertJob2.AddVideoStream(0, EBEStreamIDType.BE_STREAM_ID_TYPE_ORDINAL, EBEStreamEditingMode.BE_STREAM_EDITING_MODE_ENABLED, prjob);
                mConvertJob2.AddAudioStream(0, EBEStreamIDType.BE_STREAM_ID_TYPE_ORDINAL, EBEStreamEditingMode.BE_STREAM_EDITING_MODE_ENABLED, null);

                string sJobXML = null;
                // The finished job is read back as XML and queued. Unlike AddJob in the other
                // branch, exceptions from AddJobXML reach the caller.
                mConvertJob2.Get(out sJobXML);
                oBatchEncoder.AddJobXML(sJobXML);
            }
        }

        /// <summary>
        /// Same steps as AddVideoFile but for a DVD title. The range defaults to the caller's start
        /// and stop. Audio and subpicture streams are added only when their index is 0 or more, so
        /// -1 omits them.
        /// </summary>
        public void AddVideoDVD(ctrlConvertVideo ctrl, bool bOverwrite, string inputpath, int title, string outputpath, double start, double stop, int langIndex, int subpicIndex, string filename, string fileextension, string profilestring, double cutstart, double cutstop, bool bEnhance, int iEnhanceLevel, bool bAutoColor, int iAngle)
        {
            ucConvertVideo = ctrl;

            string sOutputFile = outputpath + filename + "." + fileextension;
            FileInfo OutputFile = new FileInfo(sOutputFile);
            if (!bOverwrite)
            {
                int i = 0;
                while (OutputFile.Exists)
                {
                    i++;
                    sOutputFile = outputpath + filename + " " + i + "." + fileextension;
                    OutputFile = new FileInfo(sOutputFile);
                }
            }

            // A valid cut replaces the title's start and stop: with start 0, stop 600 and a cut
            // from 30 to 90, the job covers 30 to 90.
            double dStart = start;
            double dStop = stop;
            if (cutstop > 0.0 && (cutstop - cutstart) > 0)
            {
                dStart = cutstart;
                dStop = cutstop;
            }

            if (!bEnhance && iAngle == 0)
            {
                CHDX4MediaConverterJobImpl mConvertJob = new CHDX4MediaConverterJobImplClass();
                mConvertJob.SetProfile(profilestring);
                mConvertJob.CreateDVDJob(sOutputFile, inputpath, title, dStart, dStop);
                mConvertJob.AddVideoStream(0, 0);
                if (langIndex >= 0) { mConvertJob.AddAudioStream(langIndex, 0); }
                if (subpicIndex >= 0) { mConvertJob.AddSubpictureStream(subpicIndex, 0); }
                try
                {
                    // As in AddVideoFile, a failing AddJob is dropped without notice.
                    oBatchEncoder.AddJob(mConvertJob);
                }
                catch
                {
                }
            }
            else
            {
                CHDX4MediaConverterJob2Impl mConvertJob2 = new CHDX4MediaConverterJob2ImplClass();
                mConvertJob2.CreateDVDJob(inputpath, title);
                mConvertJob2.LoadProfile(profilestring);
                mConvertJob2.SetTargetFileName(sOutputFile);
                mConvertJob2.SelectPart(dStart, dStop);

                HDX4MediaConverterProcessorManager mgr =
                    new HDX4MediaConverterProcessorManagerClass();

                IHDX4MediaConverterProcessorJob prjob = null;

                // установка видеопотока
                mgr.CreateProcessor(
                    EBEProcessingStreamType.BE_PROCESSING_STREAM_TYPE_VIDEO,
                    out prjob);
                IHDX4MediaConverterFilter flt = null;
                // 1001 - Video Enhancer filter
                mgr.CreateFilter(
                    EBEProcessingFilterType.EEBPFT_VIDEO_ENHANCER,
                    out flt);
                string name = null;
                string description = null;
                EBEProcessingFilterType FilterID =
                    EBEProcessingFilterType.EEBPFT_NONE;
                // наборы параметров
                IHDX4MediaConverterFiltersSettingsZones zones = null;
                flt.GetDescription(out name, out description, out FilterID);
                flt.GetSettingsZones(out zones);
                // менеджкр создает пару ID зоны && соответствующий набор параметров
                IHDX4MediaConverterFiltersSettings settings = null;
                zones.AddZone(0, 0, out settings);

                // Understand which type of filter are we trying to contruct
                EBEProcessingFilterType fltType = EBEProcessingFilterType.EEBPFT_NONE;
                settings.GetID(out fltType);

                IHDX4MCFVideoEnhancerSettings set = (IHDX4MCFVideoEnhancerSettings)settings;
                set.SetAutoColorBalance(bEnhance && bAutoColor);
                set.SetEnhancementStrength(bEnhance ? (uint)iEnhanceLevel : 0);

                prjob.AddFilter(flt);

                if (iAngle != 0)
                {
                    // Rotation
                    IHDX4MediaConverterFilter flt1 = null;
                    mgr.CreateFilter(
                        EBEProcessingFilterType.EEBPFT_VIDEO_ROTATE,
                        out flt1);
                    string name1 = null;
                    string description1 = null;
                    EBEProcessingFilterType FilterID1 =
                        EBEProcessingFilterType.EEBPFT_NONE;
                    // наборы параметров
                    IHDX4MediaConverterFiltersSettingsZones zones1 = null;
                    flt1.GetDescription(out name1, out description1, out FilterID1);
                    flt1.GetSettingsZones(out zones1);
                    // менеджкр создает пару ID зоны && соответствующий набор параметров
                    IHDX4MediaConverterFiltersSettings settings1 = null;
                    zones1.AddZone(0, 0, out settings1);

                    // Understand which type of filter are we trying to contruct
                    EBEProcessingFilterType fltType1 = EBEProcessingFilterType.EEBPFT_NONE;
                    settings1.GetID(out fltType1);

                    IHDX4MCFVideoRotarorSettings set1 = (IHDX4MCFVideoRotarorSettings)settings1;
                    if (iAngle == 90 || iAngle == -270)
                    {
                        set1.SetRotationMode(EBEPFRotationMode.BE_PF_ROTATION_MODE_90_CCLOCKWISE, EBEPFRotationPlacingMode.BE_PF_ROTATION_CENTER_PLACING_MODE_KEEP);
                    }

                    if (iAngle == -90 || iAngle == 270)
                    {
                        set1.SetRotationMode(EBEPFRotationMode.BE_PF_ROTATION_MODE_90_CLOCKWISE, EBEPFRotationPlacingMode.BE_PF_ROTATION_CENTER_PLACING_MODE_KEEP);
                    }

                    if (iAngle == -180 || iAngle == 180)
                    {
                        set1.SetRotationMode(EBEPFRotationMode.BE_PF_ROTATION_MODE_180_DEGREE, EBEPFRotationPlacingMode.BE_PF_ROTATION_CENTER_PLACING_MODE_KEEP);
                    }

                    prjob.AddFilter(flt1);
                }

                mConvertJob2.AddVideoStream(0, EBEStreamIDType.BE_STREAM_ID_TYPE_ORDINAL, EBEStreamEditingMode.BE_STREAM_EDITING_MODE_ENABLED, prjob);
                // In this job type the language and subpicture indexes are cast to uint and passed
                // as stream IDs, while video is picked by ordinal.
                if (langIndex >= 0) { mConvertJob2.AddAudioStream((uint)langIndex, EBEStreamIDType.BE_STREAM_ID_TYPE_ID, EBEStreamEditingMode.BE_STREAM_EDITING_MODE_ENABLED, null); }
                if (subpicIndex >= 0) { mConvertJob2.AddSubpictureStream((uint)subpicIndex, EBEStreamIDType.BE_STREAM_ID_TYPE_ID, EBEStreamEditingMode.BE_STREAM_EDITING_MODE_ENABLED, null); }

                string sJobXML = null;
                mConvertJob2.Get(out sJobXML);
                oBatchEncoder.AddJobXML(sJobXML);
            }
        }

        // Функция запуска кодера на выполнение
        public void Run()
        {
            // Both flags are reset before each run. Exceptions from EncRun are not passed on:
            // a failed run sets bErrorConvert.
            bAbortConvert = false;
            bErrorConvert = false;
            try
            {
                oBatchEncoder.EncRun();
            }
            catch
            {
                bErrorConvert = true;
            }
        }

        public void Abort()
        {
            // The flag is set before EncStop, so it stays set even when EncStop throws or the
            // converter was never created.
            bAbortConvert = true;
            try
            {
                oBatchEncoder.EncStop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Subscribed to OnEncError but with an empty body, so errors reported through this event
        /// leave bErrorConvert unchanged; only an exception from EncRun sets it.
        /// </summary>
        public void OnBatchEncoderError(int hrCode, string strDescription)
        {
        }

        public void OnBatchEncoderStart()
        {
        }
    }
}

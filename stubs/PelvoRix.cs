// Stand-in for the media converter COM library (PelvoRix), which can't be had here: it decodes and
// encodes nothing. Jobs, processors, filters and their settings keep what they are given as XML,
// and the converter runs a queued job by copying its source file to its target file, raising the
// start, progress, stop and error events as it goes. Plain managed code, no COM registration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace PelvoRix
{
    /// <summary>
    /// Conversion work is assembled as a tree of XML elements and then run. The processor manager
    /// makes processors and filters; each zone added to a filter nests its settings element in the
    /// filter's element, AddFilter nests the filter in the processor's, and the second job type
    /// nests a stream's processor in that stream's element. Get then serializes the job, so
    /// settings changed before that call still appear. An element that already has a parent is
    /// cloned by XElement.Add, so a filter or processor added to a second owner carries only what
    /// it held at that moment. AddJobXML parses such a string into the converter's queue, and
    /// EncRun dequeues each job and copies its Source attribute to its Target attribute.
    /// </summary>
    public enum EBEProcessingStreamType : int
    {
        BE_PROCESSING_STREAM_TYPE_VIDEO = 0,
        ePST_Video = BE_PROCESSING_STREAM_TYPE_VIDEO
    }

    public enum EBEPFRotationMode : int
    {
        BE_PF_ROTATION_MODE_90_CLOCKWISE = 1,
        BE_PF_ROTATION_MODE_90_CCLOCKWISE = 2,
        BE_PF_ROTATION_MODE_180_DEGREE = 3,
        ePFRM_90Right = BE_PF_ROTATION_MODE_90_CLOCKWISE,
        ePFRM_90Left = BE_PF_ROTATION_MODE_90_CCLOCKWISE,
        ePFRM_180 = BE_PF_ROTATION_MODE_180_DEGREE
    }

    /// <summary>
    /// Keeping the centre and placing automatically are different modes.
    /// </summary>
    public enum EBEPFRotationPlacingMode : int
    {
        BE_PF_ROTATION_CENTER_PLACING_MODE_KEEP = 0,
        ePFRPM_Auto = 1
    }

    /// <summary>
    /// How a stream number is meant: as an ordinal, as a stream ID, as every stream, or as an AC3
    /// stream number.
    /// </summary>
    public enum EBEStreamIDType : int
    {
        BE_STREAM_ID_TYPE_ORDINAL = 0,
        BE_STREAM_ID_TYPE_ID = 1,
        eSIDT_STREAM_ALL = 2,
        eSIDT_AC3 = 3
    }

    public enum EBEStreamEditingMode : int
    {
        eSEM_NOCHANGE = 0,
        BE_STREAM_EDITING_MODE_ENABLED = 1
    }

    public delegate void OnEncStartEventHandler();
    public delegate void OnEncProgressEventHandler(int iPercent, string sOutputFile);
    public delegate void OnEncStopEventHandler();
    public delegate void OnEncErrorEventHandler(int hrCode, string strDescription);

    public interface IHDX4MediaConverterFiltersSettings
    {
        void GetID(out EBEProcessingFilterType eFilterType);
    }

    public interface IHDX4MCFVideoEnhancerSettings
    {
        void SetAutoColorBalance(bool bAutoColorBalance);
        void SetEnhancementStrength(uint uStrength);
    }

    public interface IHDX4MCFVideoRotarorSettings
    {
        void SetRotationMode(EBEPFRotationMode eMode, EBEPFRotationPlacingMode ePlacingMode);
    }

    public interface IHDX4MediaConverterFiltersSettingsZones
    {
        void AddZone(double dStart, double dStop, out IHDX4MediaConverterFiltersSettings oSettings);
    }

    public interface IHDX4MediaConverterFilter
    {
        void GetDescription(out string sName, out string sDescription, out EBEProcessingFilterType eFilterType);
        void GetSettingsZones(out IHDX4MediaConverterFiltersSettingsZones oZones);
    }

    public interface IHDX4MediaConverterProcessorJob
    {
        void AddFilter(IHDX4MediaConverterFilter oFilter);
    }

    [ComImport, Guid("080F2656-D6C3-4BA0-B667-2BA33F47C29B"), CoClass(typeof(HDX4MediaConverterProcessorManagerClass))]
    public interface HDX4MediaConverterProcessorManager
    {
        void CreateProcessor(EBEProcessingStreamType eStreamType, out IHDX4MediaConverterProcessorJob oProcessorJob);
        void CreateFilter(EBEProcessingFilterType eFilterType, out IHDX4MediaConverterFilter oFilter);
    }

    public interface CHDX4MediaConverterJobImpl
    {
        void SetProfile(string sProfile);
        void CreateFileJob(string sTargetFile, string sSourceFile, double dStart, double dStop);
        void CreateDVDJob(string sTargetFile, string sSourcePath, int iTitle, double dStart, double dStop);
        void AddVideoStream(int iStream, int iFlags);
        void AddAudioStream(int iStream, int iFlags);
        void AddSubpictureStream(int iStream, int iFlags);
    }

    [ComImport, Guid("ACA6E64F-0AD6-4DC2-8360-84EFDA422B9C"), CoClass(typeof(CHDX4MediaConverterJob2ImplClass))]
    public interface CHDX4MediaConverterJob2Impl
    {
        void CreateFileJob(string sSourceFile);
        void CreateDVDJob(string sSourcePath, int iTitle);
        void LoadProfile(string sProfile);
        void SetTargetFileName(string sTargetFile);
        void SelectPart(double dStart, double dStop);
        void AddVideoStream(uint uStream, EBEStreamIDType eIDType, EBEStreamEditingMode eMode, IHDX4MediaConverterProcessorJob oProcessorJob);
        void AddAudioStream(uint uStream, EBEStreamIDType eIDType, EBEStreamEditingMode eMode, IHDX4MediaConverterProcessorJob oProcessorJob);
        void AddSubpictureStream(uint uStream, EBEStreamIDType eIDType, EBEStreamEditingMode eMode, IHDX4MediaConverterProcessorJob oProcessorJob);
        void Get(out string sJobXML);
    }

    public interface CHDX4MediaConverterImpl
    {
        event OnEncStartEventHandler OnEncStart;
        event OnEncProgressEventHandler OnEncProgress;
        event OnEncStopEventHandler OnEncStop;
        event OnEncErrorEventHandler OnEncError;
        void AddJob(CHDX4MediaConverterJobImpl oJob);
        void AddJobXML(string sJobXML);
        void EncRun();
        void EncStop();
    }

    /// <summary>
    /// The settings of one zone. Each piece below writes what it is given into an XML element of
    /// its own, and adding a piece to its owner adds that element, so the job's XML holds the
    /// whole tree as it stands.
    /// </summary>
    internal class HDX4MediaConverterFiltersSettings : IHDX4MediaConverterFiltersSettings
    {
        internal readonly XElement m_oXml;
        private readonly EBEProcessingFilterType m_eFilterType;

        internal HDX4MediaConverterFiltersSettings(EBEProcessingFilterType eFilterType, double dStart, double dStop)
        {
            m_eFilterType = eFilterType;
            m_oXml = new XElement("Zone", new XAttribute("Start", dStart), new XAttribute("Stop", dStop));
        }

        public void GetID(out EBEProcessingFilterType eFilterType)
        {
            eFilterType = m_eFilterType;
        }
    }

    internal class HDX4MCFVideoEnhancerSettings : HDX4MediaConverterFiltersSettings, IHDX4MCFVideoEnhancerSettings
    {
        internal HDX4MCFVideoEnhancerSettings(double dStart, double dStop)
            : base(EBEProcessingFilterType.EEBPFT_VIDEO_ENHANCER, dStart, dStop)
        {
        }

        public void SetAutoColorBalance(bool bAutoColorBalance)
        {
            m_oXml.SetAttributeValue("AutoColorBalance", bAutoColorBalance);
        }

        public void SetEnhancementStrength(uint uStrength)
        {
            m_oXml.SetAttributeValue("EnhancementStrength", uStrength);
        }
    }

    internal class HDX4MCFVideoRotatorSettings : HDX4MediaConverterFiltersSettings, IHDX4MCFVideoRotarorSettings
    {
        internal HDX4MCFVideoRotatorSettings(double dStart, double dStop)
            : base(EBEProcessingFilterType.EEBPFT_VIDEO_ROTATE, dStart, dStop)
        {
        }

        public void SetRotationMode(EBEPFRotationMode eMode, EBEPFRotationPlacingMode ePlacingMode)
        {
            m_oXml.SetAttributeValue("RotationMode", (int)eMode);
            m_oXml.SetAttributeValue("PlacingMode", (int)ePlacingMode);
        }
    }

    /// <summary>
    /// A filter keeps its settings zones itself.
    /// </summary>
    internal class HDX4MediaConverterFilter : IHDX4MediaConverterFilter, IHDX4MediaConverterFiltersSettingsZones
    {
        internal readonly XElement m_oXml;
        private readonly EBEProcessingFilterType m_eFilterType;

        internal HDX4MediaConverterFilter(EBEProcessingFilterType eFilterType)
        {
            m_eFilterType = eFilterType;
            m_oXml = new XElement("Filter", new XAttribute("Type", (int)eFilterType));
        }

        public void GetDescription(out string sName, out string sDescription, out EBEProcessingFilterType eFilterType)
        {
            sName = m_eFilterType.ToString();
            sDescription = "";
            eFilterType = m_eFilterType;
        }

        public void GetSettingsZones(out IHDX4MediaConverterFiltersSettingsZones oZones)
        {
            oZones = this;
        }

        /// <summary>
        /// Enhancer and rotator zones get settings of their own kind, which the callers cast to.
        /// </summary>
        public void AddZone(double dStart, double dStop, out IHDX4MediaConverterFiltersSettings oSettings)
        {
            HDX4MediaConverterFiltersSettings oZone;
            switch (m_eFilterType)
            {
                case EBEProcessingFilterType.EEBPFT_VIDEO_ENHANCER:
                    oZone = new HDX4MCFVideoEnhancerSettings(dStart, dStop);
                    break;
                case EBEProcessingFilterType.EEBPFT_VIDEO_ROTATE:
                    oZone = new HDX4MCFVideoRotatorSettings(dStart, dStop);
                    break;
                default:
                    oZone = new HDX4MediaConverterFiltersSettings(m_eFilterType, dStart, dStop);
                    break;
            }
            m_oXml.Add(oZone.m_oXml);
            oSettings = oZone;
        }
    }

    internal class HDX4MediaConverterProcessorJob : IHDX4MediaConverterProcessorJob
    {
        internal readonly XElement m_oXml;

        internal HDX4MediaConverterProcessorJob(EBEProcessingStreamType eStreamType)
        {
            m_oXml = new XElement("Processor", new XAttribute("StreamType", (int)eStreamType));
        }

        public void AddFilter(IHDX4MediaConverterFilter oFilter)
        {
            m_oXml.Add(((HDX4MediaConverterFilter)oFilter).m_oXml);
        }
    }

    public class HDX4MediaConverterProcessorManagerClass : HDX4MediaConverterProcessorManager
    {
        public void CreateProcessor(EBEProcessingStreamType eStreamType, out IHDX4MediaConverterProcessorJob oProcessorJob)
        {
            oProcessorJob = new HDX4MediaConverterProcessorJob(eStreamType);
        }

        public void CreateFilter(EBEProcessingFilterType eFilterType, out IHDX4MediaConverterFilter oFilter)
        {
            oFilter = new HDX4MediaConverterFilter(eFilterType);
        }
    }

    /// <summary>
    /// The simple job keeps what it is given in the same XML form as the second job type, which
    /// is what the converter queues.
    /// </summary>
    public class CHDX4MediaConverterJobImplClass : CHDX4MediaConverterJobImpl
    {
        internal readonly XElement m_oXml = new XElement("Job");

        public void SetProfile(string sProfile)
        {
            m_oXml.SetAttributeValue("Profile", sProfile);
        }

        public void CreateFileJob(string sTargetFile, string sSourceFile, double dStart, double dStop)
        {
            m_oXml.SetAttributeValue("Source", sSourceFile);
            m_oXml.SetAttributeValue("Target", sTargetFile);
            m_oXml.SetAttributeValue("Start", dStart);
            m_oXml.SetAttributeValue("Stop", dStop);
        }

        public void CreateDVDJob(string sTargetFile, string sSourcePath, int iTitle, double dStart, double dStop)
        {
            CreateFileJob(sTargetFile, sSourcePath, dStart, dStop);
            m_oXml.SetAttributeValue("Title", iTitle);
        }

        public void AddVideoStream(int iStream, int iFlags)
        {
            AddStream("Video", iStream, iFlags);
        }

        public void AddAudioStream(int iStream, int iFlags)
        {
            AddStream("Audio", iStream, iFlags);
        }

        public void AddSubpictureStream(int iStream, int iFlags)
        {
            AddStream("Subpicture", iStream, iFlags);
        }

        private void AddStream(string sType, int iStream, int iFlags)
        {
            m_oXml.Add(new XElement("Stream", new XAttribute("Type", sType), new XAttribute("ID", iStream), new XAttribute("Flags", iFlags)));
        }
    }

    public class CHDX4MediaConverterJob2ImplClass : CHDX4MediaConverterJob2Impl
    {
        private readonly XElement m_oXml = new XElement("Job");

        public void CreateFileJob(string sSourceFile)
        {
            m_oXml.SetAttributeValue("Source", sSourceFile);
        }

        public void CreateDVDJob(string sSourcePath, int iTitle)
        {
            m_oXml.SetAttributeValue("Source", sSourcePath);
            m_oXml.SetAttributeValue("Title", iTitle);
        }

        public void LoadProfile(string sProfile)
        {
            m_oXml.SetAttributeValue("Profile", sProfile);
        }

        public void SetTargetFileName(string sTargetFile)
        {
            m_oXml.SetAttributeValue("Target", sTargetFile);
        }

        public void SelectPart(double dStart, double dStop)
        {
            m_oXml.SetAttributeValue("Start", dStart);
            m_oXml.SetAttributeValue("Stop", dStop);
        }

        public void AddVideoStream(uint uStream, EBEStreamIDType eIDType, EBEStreamEditingMode eMode, IHDX4MediaConverterProcessorJob oProcessorJob)
        {
            AddStream("Video", uStream, eIDType, eMode, oProcessorJob);
        }

        public void AddAudioStream(uint uStream, EBEStreamIDType eIDType, EBEStreamEditingMode eMode, IHDX4MediaConverterProcessorJob oProcessorJob)
        {
            AddStream("Audio", uStream, eIDType, eMode, oProcessorJob);
        }

        public void AddSubpictureStream(uint uStream, EBEStreamIDType eIDType, EBEStreamEditingMode eMode, IHDX4MediaConverterProcessorJob oProcessorJob)
        {
            AddStream("Subpicture", uStream, eIDType, eMode, oProcessorJob);
        }

        private void AddStream(string sType, uint uStream, EBEStreamIDType eIDType, EBEStreamEditingMode eMode, IHDX4MediaConverterProcessorJob oProcessorJob)
        {
            XElement oStream = new XElement("Stream", new XAttribute("Type", sType), new XAttribute("ID", uStream),
                new XAttribute("IDType", (int)eIDType), new XAttribute("Mode", (int)eMode));
            if (oProcessorJob != null)
            {
                oStream.Add(((HDX4MediaConverterProcessorJob)oProcessorJob).m_oXml);
            }
            m_oXml.Add(oStream);
        }

        public void Get(out string sJobXML)
        {
            sJobXML = m_oXml.ToString();
        }
    }

    [Guid("0F4B6AD8-43EE-4DBD-B004-A8A440F5B856")]
    public class CHDX4MediaConverterImplClass : CHDX4MediaConverterImpl
    {
        public event OnEncStartEventHandler OnEncStart;
        public event OnEncProgressEventHandler OnEncProgress;
        public event OnEncStopEventHandler OnEncStop;
        public event OnEncErrorEventHandler OnEncError;

        private readonly Queue<XElement> m_oJobs = new Queue<XElement>();
        private bool m_bRunning;

        /// <summary>
        /// A copy is queued, so later changes to the job do not reach the queue.
        /// </summary>
        public void AddJob(CHDX4MediaConverterJobImpl oJob)
        {
            m_oJobs.Enqueue(new XElement(((CHDX4MediaConverterJobImplClass)oJob).m_oXml));
        }

        public void AddJobXML(string sJobXML)
        {
            m_oJobs.Enqueue(XElement.Parse(sJobXML));
        }

        /// <summary>
        /// Runs the queued jobs one by one and raises the events synchronously on the calling
        /// thread. A job is taken off the queue before its events, because the stop handler may
        /// queue the next job and call EncRun again from inside this one.
        /// </summary>
        public void EncRun()
        {
            bool bOuterRun = m_bRunning;
            m_bRunning = true;
            try
            {
                while (m_oJobs.Count > 0)
                {
                    XElement oJob = m_oJobs.Dequeue();
                    string sTargetFile = (string)oJob.Attribute("Target");
                    OnEncStart?.Invoke();

                    // Nothing is decoded: the target becomes a copy of the source.
                    Exception oError = null;
                    try
                    {
                        File.Copy((string)oJob.Attribute("Source"), sTargetFile, true);
                    }
                    catch (Exception e)
                    {
                        oError = e;
                    }

                    if (oError != null)
                    {
                        OnEncError?.Invoke(oError.HResult, oError.Message);
                    }
                    else
                    {
                        OnEncProgress?.Invoke(0, sTargetFile);
                        OnEncProgress?.Invoke(100, sTargetFile);
                    }
                    OnEncStop?.Invoke();
                }
            }
            finally
            {
                m_bRunning = bOuterRun;
            }
        }

        /// <summary>
        /// Only a run in progress is stopped: the rest of the queue is dropped and stop is raised.
        /// With nothing running this does nothing, so closing the program starts nothing.
        /// </summary>
        public void EncStop()
        {
            if (!m_bRunning)
            {
                return;
            }
            m_oJobs.Clear();
            OnEncStop?.Invoke();
        }
    }
}

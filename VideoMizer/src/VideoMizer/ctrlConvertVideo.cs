/*
 * Builds a WPF user control that gathers video conversion settings. The constructor creates the
 * MediaReveal and BatchEncoder objects and works out the profile and output folders. InitControl
 * then sets up the CPU counter and timer, the three mini players, a thumbnail folder, one text
 * read from VideoMizer.xml, the profiles and the stored settings. Registry values under the main
 * window's application key plus \Video carry the combos, sliders, check boxes, output path and
 * last-used folders between sessions: LoadSettings reads them at start, and SaveSettings, reached
 * through CloseControl, writes them back. The selection handlers do nothing until bAppInitialized
 * is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Interop;

using Microsoft.Win32;

using System.Windows.Threading;
using System.Windows.Shapes;

using System.Xml;
using System.Xml.XPath;

using HDX4MediaRevealLib;
using PelvoRix;

namespace VideoMizer
{
    /// <summary>
    /// Interaction logic for ctrlConvertVideo.xaml
    /// </summary>
    public partial class ctrlConvertVideo : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// P/Invoke to the COM class-object lookup. With PreserveSig false, a failing HRESULT is
        /// raised as an exception rather than returned. LPStruct passes each Guid to the native
        /// side as a pointer, and the result comes back as a COM interface wrapped in object.
        /// </summary>
        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]

        private static extern object CoGetClassObject(

            [In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid,

            CLSCTX dwClsContext, IntPtr pServerInfo,

            [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        // dwClsContext.

        [Flags]

        private enum CLSCTX : uint
        {
            /// <summary>
            /// Single-bit flags that can be OR-ed together, which is why the enum carries [Flags]
            /// and a uint base.
            /// </summary>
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
            CLSCTX_ACTIVATE_32_BIT_SERVER = 0x40000,
            CLSCTX_ACTIVATE_64_BIT_SERVER = 0x80000,
            /// <summary>
            /// Combination value: INPROC_SERVER 0x1 | INPROC_HANDLER 0x2 = 0x3.
            /// </summary>
            CLSCTX_INPROC = 0x3,
            /// <summary>
            /// Combination value: INPROC_SERVER 0x1 | LOCAL_SERVER 0x4 | REMOTE_SERVER 0x10 = 0x15.
            /// </summary>
            CLSCTX_SERVER = 0x15,
            /// <summary>
            /// Combination value: CLSCTX_SERVER 0x15 | INPROC_HANDLER 0x2 = 0x17.
            /// </summary>
            CLSCTX_ALL = 0x17
        }

        /// <summary>
        /// Set in the constructor with an "as" cast, so it is null if the current main window is
        /// not a Window1. InitControl, LoadSettings, SaveSettings and perfTimer_Tick all
        /// dereference it.
        /// </summary>
        private Window1 mainWindow = null;

        /// <summary>
        /// Set at the start of the second half of InitControl. Until then the selection handlers
        /// return at once, so events raised while the XAML loads do not touch half-built state.
        /// </summary>
        private bool bAppInitialized = false;

        private MediaReveal cMedia = null;

        private BatchEncoder cEncoder = null;

        private string g_sExtension = "";
        private string g_sProfile = "";

        /// <summary>
        /// File dialog filter in "label|patterns" pairs. It has two entries: the listed video
        /// extensions, joined with semicolons, and all files.
        /// </summary>
        public string stdFileFilter = "*.avi, *.asf, *.flv, *.divx, *.wmv, *.mkv, *.mov, *.mpg, *.mpeg, *.m1v, *.m2v, *.ts, *.mts, *.m2ts, *.mp4, *.3gp, *.3g2, *.dvr, *.pvr, *.tp0, *.tod, *.vro, *.mod|*.avi;*.asf;*.flv;*.divx;*.wmv;*.mkv;*.mov;*.mpg;*.mpeg;*.m1v;*.m2v;*.ts;*.mts;*.m2ts;*.mp4;*.3gp;*.3g2;*.dvr;*.pvr;*.tp0;*.tod;*.vro;*.mod|*.*|*.*";

        /// <summary>
        /// Always ends in a backslash, so LoadVideoProfiles can append "Video\\" directly.
        /// </summary>
        private string stdProfilePath = null;
        private string stdUserFolder = null;

        /// <summary>
        /// These three last-used folders are read from the registry at start. SaveSettings writes
        /// each one only if it is non-null, so a folder never chosen leaves any stored value in
        /// place.
        /// </summary>
        private string sLastFileDir = null;
        private string sLastFolderDir = null;
        private string sLastDVDDir = null;
        private string sCurImagePath = null;
        private int    iCurAngle = 0;

        public bool bConverting = false;
        private bool bConvertCanceled = false;
        private string sCurConvertPath = null;
        private int iCurConvertIndex = 0;
        private int iListFileCount = 0;
        private int iSelectedAll = 0;
        private int iSelectedCur = 0;

        private double hInitOffset = 0.0f;
        private double vInitOffset = 0.0f;

        private Point refPoint = new Point();
        private ViewSize eViewSize = ViewSize.Fit;
        private enum ViewSize
        {
              Fit = 0
            , Fill = 1
            , Full = 2
        };

        private enum ViewType
        {
              DualView = 0
            , CompareView = 1
            , SplitView = 2
        };
        private ViewType eViewType = ViewType.DualView;

        public int iNewWidth = 0;
        public int iNewHeight = 0;

        private bool bUseForAll = false;

        private int iCurPreviewIndex = -1;

        private int iWorkersDone = 0;

        private string sErrorMsgPreview = "";
        private string sErrorMsgEnhance = "";

        private int iVminBitrate = 1000;
        private int iVmedBitrate = 2000;
        private int iVmaxBitrate = 4000;
        private string sScrMinSize = "360x240";
        private string sScrMedSize = "640x480";
        private string sScrMaxSize = "800x600";
        private double dMinFps = 25.0f;
        private double dMedFps = 25.0f;
        private double dMaxFps = 30.0f;

        private int iAminBitrate = 64000;
        private int iAmedBitrate = 128000;
        private int iAmaxBitrate = 192000;
        private string sAdefSamplerate = "44100";
        private string sAdefChannels = "2";

        private bool bSwitchToMax = false;

        private double dStartPosition = 0.0f;
        private double dStopPosition = 0.0f;
        private double dDuration = 0.0f;

        private DateTime dtConStartTime;
        private DateTime dtConCurTime;
        private DateTime dtConStopTime;
        public bool bPositionChanged = false;
        private string sThumbPath = null;
        private eSOURCE_TYPE eSourceType = eSOURCE_TYPE.SOURCE_TYPE_FILE;
        private bool bDVDSelectionChanged = false;
        private bool bSelectionSingleChanged = false;

        #region Testing data

        private bool        bConvertEnhance = false;
        private bool        bConvertAutoOptimize = false;
        private int         iConvertSliderValue = 0;
        private bool        bConvertAutoColor = false;
        private bool        bConvertHDR = false;
        private string      sAutoOptimizeText = "";

        #endregion

        /// <summary>
        /// Created in InitControl and read only by perfTimer_Tick.
        /// </summary>
        private PerformanceCounter cpuCounter = null;
        /// <summary>
        /// Zero until InitControl runs; perfTimer_Tick uses this to skip ticks that come before
        /// initialization.
        /// </summary>
        private int iCoreCount = 0;
        private int iCpuLoad = 0;
        private System.Windows.Forms.Timer perfTimer = null;


        public ctrlConvertVideo()
        {
            InitializeComponent();

            cMedia = new MediaReveal();
            cEncoder = new BatchEncoder();

            mainWindow = System.Windows.Application.Current.MainWindow as Window1;

            stdProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
         
            AssemblyTitleAttribute myTitle = (AssemblyTitleAttribute) Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));
            // Profiles live under the per-user application data folder, in a subfolder named from
            // the assembly's AssemblyTitleAttribute. The attribute must be present, or myTitle is
            // null and this line throws.
            stdProfilePath = stdProfilePath + "\\Ralbevel Media\\" + myTitle.Title + "\\Profiles\\";

            System.IO.DirectoryInfo myDir = new DirectoryInfo(stdProfilePath);

            // If the per-user profile folder does not exist, the same relative path is used under
            // the all-users application data folder instead. That second folder is not checked for
            // existence.
            if( true != myDir.Exists )
            {
                stdProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                stdProfilePath = stdProfilePath + "\\Ralbevel Media\\" + myTitle.Title + "\\Profiles\\";
            }

            stdUserFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // Remove(0, Length - 1) keeps only the last character. For example,
            // "C:\Users\me\Documents" ends in "s", so a backslash is appended. The result always
            // ends in a separator before it becomes the default output path.
            if( stdUserFolder.Remove(0, stdUserFolder.Length - 1) == "\\")
                stdUserFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            else
                stdUserFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\";

            TextboxConvertPath.Text = stdUserFolder;
            btnTargetPath.ToolTip = stdUserFolder;
        }

        public void InitControl()
        {
            // The core count also works as an "initialized" marker for perfTimer_Tick.
            iCoreCount = Environment.ProcessorCount;

            cpuCounter = new PerformanceCounter();
            // Setting the counter's category, counter or instance can throw, for example where
            // performance counters are unavailable. The error is swallowed, and the tick handler
            // then fails and skips each read.
            try
            {
                cpuCounter.CategoryName = "Processor";
                cpuCounter.CounterName  = "% Processor Time";
                cpuCounter.InstanceName = "_Total";
            }
            catch
            {
            }
            
            // A WinForms timer raises Tick on the thread that created it, so the handler can open
            // a window directly. Interval is set here, but the timer is not started in this
            // method.
            perfTimer = new System.Windows.Forms.Timer();
            perfTimer.Tick += new EventHandler(perfTimer_Tick);
            perfTimer.Interval = 1000; // in miliseconds
            
            // The flag is raised before the profiles and settings load. The SelectionChanged
            // handlers therefore do run when LoadVideoProfiles and LoadSettings set SelectedIndex.
            bAppInitialized = true;

            ctrlPreviewPlayer.InitMiniPlayer();
            ctrlOriginalPlayer.InitMiniPlayer();
            contrCutPlayer.InitMiniPlayer();

            //Create the thumbnails folder
            sThumbPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Per-user thumbnail folder. CloseControl deletes it recursively, so its contents last
            // only for one session.
            sThumbPath = sThumbPath + "\\Ralbevel Media\\" + mainWindow.g_sAppTitle + "\\Thumbs\\";
            try
            {
                // CreateDirectory succeeds if the folder already exists. Other failures, such as
                // access errors, are ignored, and sThumbPath keeps the path either way.
                Directory.CreateDirectory(sThumbPath);
            }
            catch
            {
            }
            // read strings from xml
            try
            {
                string filePath = System.AppDomain.CurrentDomain.BaseDirectory;
                filePath += "VideoMizer.xml";
                XmlDocument xml = new XmlDocument();
                xml.Load(filePath);

                XmlElement root = xml.DocumentElement;
                // If the file or the attribute is missing, the null node throws inside the try and
                // sAutoOptimizeText stays empty.
                XmlNode enhAutoOpt = root.SelectSingleNode("/VideoMizer/Convert/Photo/@TXT_ENHANCE_AUTO_OPTIMIZE");
				sAutoOptimizeText = enhAutoOpt.Value;
            }
            catch
            {
            }	

            // Checked before LoadSettings, so on a first run with no registry key the stored
            // AutoFormat default becomes 1.
            checkAutoFormat.IsChecked = true;

            // load profiles
            LoadVideoProfiles();
            LoadIn2OutProfiles();

            // Runs after the profiles load, so the stored Format index refers to the combo items
            // LoadVideoProfiles just filled.
            LoadSettings();

            EnhanceInformation();
        }

        void perfTimer_Tick(object sender, EventArgs e)
        {
            // Before InitControl has run, no counter exists yet.
            if( iCoreCount <= 0 )
                return;

            // Returns only when the settings check box is explicitly unchecked. A null
            // (indeterminate) state still lets the warning run.
            if(    (mainWindow.ucSettings.checkBoxCPUMessage.IsChecked != null)
                && (mainWindow.ucSettings.checkBoxCPUMessage.IsChecked == false) )
                return;

            try
            {
                // The first NextValue call on a PerformanceCounter returns 0, so the first tick
                // after start never triggers the warning. If the counter could not be configured,
                // the call throws and the catch skips the tick. The _Total reading already spans
                // all cores.
                iCpuLoad = (int)this.cpuCounter.NextValue();
                
                // Because the reading is a percentage of total processor time, 99 or more means
                // the machine is at full load.
                if( iCpuLoad >= 99 )
                {
                    // The XML is loaded and the node selected on each full-load tick. A load
                    // failure lands in the catch, which leaves the timer running.
                    string filePath = System.AppDomain.CurrentDomain.BaseDirectory;
                    filePath += "VideoMizer.xml";
                    XmlDocument xml = new XmlDocument();
                    xml.Load(filePath);

                    XmlElement root    = xml.DocumentElement;
                    XmlNode nodeResize = root.SelectSingleNode("/VideoMizer/Messages/@TXT_CPU_FULL");
                
                    wndAddResolution wndResize = new wndAddResolution();
                    wndResize.Show();
                    
                    // Stopping the timer shows the window at most once per start of the timer.
                    perfTimer.Stop();
                }
            }
            catch
            {
            }
            
           
        }

        public void CloseControl()
        {
            // Each cleanup step has its own try, so a failed Abort does not stop the thumbnail
            // folder from being deleted or the settings from being saved.
            try
            {
                cEncoder.Abort();
            }
            catch
            {
            }

            try
            {
                Directory.Delete(sThumbPath, true);
            }
            catch
            {
            }

            // SaveSettings has no try of its own, so registry errors here pass up to the caller.
            SaveSettings();
        }

        private void LoadSettings()
        {
            // Same subkey that SaveSettings writes.
            string sRegKey = mainWindow.g_sAppRegKey + "\\Video";

            try
            {
                // If the subkey is missing, sKey is null. If a value is missing, unboxing its null
                // to int throws. Either way control goes to the catch. Fields assigned before the
                // failing read keep their loaded values.
                RegistryKey sKey = Registry.CurrentUser.OpenSubKey(sRegKey);

                comboFormat.SelectedIndex    = (int)sKey.GetValue("Format");
                comboType.SelectedIndex      = (int)sKey.GetValue("Type");
                convertQualitySlider.Value   = (int)sKey.GetValue("ConvertQuality");
                enhanceQualitySlider.Value   = (int)sKey.GetValue("EnhanceLevel");
                volSlider.Value              = (int)sKey.GetValue("Volume");
                
                // Each flag is stored as a DWord holding 1 or 0. Any value other than 1 unchecks
                // the box.
                if( (int)sKey.GetValue("Enhance") == 1)
                    checkEnhance.IsChecked = true;
                else
                    checkEnhance.IsChecked = false;

                if( (int)sKey.GetValue("AutoOptimize") == 1 )
                    checkAutoOptimize.IsChecked = true;
                else
                    checkAutoOptimize.IsChecked = false;

                if( (int)sKey.GetValue("AutoColor") == 1 )
                    checkAutoColor.IsChecked = true;
                else
                    checkAutoColor.IsChecked = false;
                if( (int)sKey.GetValue("HDR") == 1 )
                    checkHDR.IsChecked = true;
                else
                    checkHDR.IsChecked = false;
                
                if( (int)sKey.GetValue("AutoFormat") == 1 )
                    checkAutoFormat.IsChecked = true;
                else
                    checkAutoFormat.IsChecked = false;

                TextboxConvertPath.Text = (string)sKey.GetValue("Path");
                sKey.Close();
            }
            catch
            {
                // Runs on a first start or when any stored value is missing or of the wrong type.
                // It writes the current UI state as the new stored defaults. The sliders' double
                // values are converted to whole numbers for the DWord kind.
                RegistryKey sKey = Registry.CurrentUser.CreateSubKey(sRegKey);

                sKey.SetValue("Format",         comboFormat.SelectedIndex, RegistryValueKind.DWord);
                sKey.SetValue("Type",           comboType.SelectedIndex, RegistryValueKind.DWord);
                sKey.SetValue("ConvertQuality", convertQualitySlider.Value, RegistryValueKind.DWord);
                sKey.SetValue("EnhanceLevel",   enhanceQualitySlider.Value, RegistryValueKind.DWord);
                sKey.SetValue("Volume",         volSlider.Value, RegistryValueKind.DWord);

                if( checkEnhance.IsChecked == true )
                    sKey.SetValue("Enhance",    1, RegistryValueKind.DWord);
                else
                    sKey.SetValue("Enhance",    0, RegistryValueKind.DWord);

                if( checkAutoOptimize.IsChecked == true )
                    sKey.SetValue("AutoOptimize", 1, RegistryValueKind.DWord);
                else
                    sKey.SetValue("AutoOptimize", 0, RegistryValueKind.DWord);

                if( checkAutoColor.IsChecked == true )
                    sKey.SetValue("AutoColor", 1, RegistryValueKind.DWord);
                else
                    sKey.SetValue("AutoColor", 0, RegistryValueKind.DWord);
                if( checkHDR.IsChecked == true )
                    sKey.SetValue("HDR", 1, RegistryValueKind.DWord);
                else
                    sKey.SetValue("HDR", 0, RegistryValueKind.DWord);
                
                if( checkAutoFormat.IsChecked == true )
                    sKey.SetValue("AutoFormat",    1, RegistryValueKind.DWord);
                else
                    sKey.SetValue("AutoFormat",    0, RegistryValueKind.DWord);

                sKey.SetValue("Path",   TextboxConvertPath.Text);
                sKey.Close();
            }

            // The three last-used folders are read in separate tries. A missing one just stays
            // null and does not affect the others or the settings above.
            try
            {
                RegistryKey sKey = Registry.CurrentUser.OpenSubKey(sRegKey);

                sLastFileDir = (string)sKey.GetValue("LastFilePath");
                sKey.Close();
            }
            catch
            {
            }
            try
            {
                RegistryKey sKey = Registry.CurrentUser.OpenSubKey(sRegKey);

                sLastFolderDir = (string)sKey.GetValue("LastFolderPath");
                sKey.Close();
            }
            catch
            {
            }
            try
            {
                RegistryKey sKey = Registry.CurrentUser.OpenSubKey(sRegKey);

                sLastDVDDir = (string)sKey.GetValue("LastDVDPath");
                sKey.Close();
            }
            catch
            {
            }
        }

        private void SaveSettings()
        {
            string sRegKey = mainWindow.g_sAppRegKey + "\\Video";

            // CreateSubKey opens the key if it exists, or creates it. Every value is rewritten on
            // each save.
            RegistryKey sKey = Registry.CurrentUser.CreateSubKey(sRegKey);

            sKey.SetValue("Format",         comboFormat.SelectedIndex, RegistryValueKind.DWord);
            sKey.SetValue("Type",           comboType.SelectedIndex, RegistryValueKind.DWord);
            // Slider values are doubles. The DWord kind converts them to whole numbers, which
            // LoadSettings unboxes back as int.
            sKey.SetValue("ConvertQuality", convertQualitySlider.Value, RegistryValueKind.DWord);
            sKey.SetValue("EnhanceLevel",   enhanceQualitySlider.Value, RegistryValueKind.DWord);
            sKey.SetValue("Volume",         volSlider.Value, RegistryValueKind.DWord);

            if( checkEnhance.IsChecked == true )
                sKey.SetValue("Enhance",    1, RegistryValueKind.DWord);
            else
                sKey.SetValue("Enhance",    0, RegistryValueKind.DWord);

            if( checkAutoOptimize.IsChecked == true )
                sKey.SetValue("AutoOptimize", 1, RegistryValueKind.DWord);
            else
                sKey.SetValue("AutoOptimize", 0, RegistryValueKind.DWord);

            if( checkAutoColor.IsChecked == true )
                sKey.SetValue("AutoColor", 1, RegistryValueKind.DWord);
            else
                sKey.SetValue("AutoColor", 0, RegistryValueKind.DWord);

            if( checkHDR.IsChecked == true )
                    sKey.SetValue("HDR", 1, RegistryValueKind.DWord);
            else
                sKey.SetValue("HDR", 0, RegistryValueKind.DWord);
            
            if( checkAutoFormat.IsChecked == true )
                sKey.SetValue("AutoFormat",    1, RegistryValueKind.DWord);
            else
                sKey.SetValue("AutoFormat",    0, RegistryValueKind.DWord);

            sKey.SetValue("Path",   TextboxConvertPath.Text);

            // Null folders are skipped, because a null value cannot be written to the registry.
            if( sLastFileDir != null )
                sKey.SetValue("LastFilePath", sLastFileDir);
            if( sLastFolderDir != null )
                sKey.SetValue("LastFolderPath", sLastFolderDir);
            if( sLastDVDDir != null )
                sKey.SetValue("LastDVDPath", sLastDVDDir);
            sKey.Close();
        }

        private void LoadVideoProfiles()
        {
            // Clearing and refilling the combo makes this method safe to call again.
            comboFormat.Items.Clear();

            // read files
            string userProfiles = stdProfilePath + "Video\\";

            int numEntry = 0;
            int defaultEntry = 0;

            DirectoryInfo profileDir = new DirectoryInfo(userProfiles);

            // Takes every .xml file directly in the Video subfolder, in the order GetFiles returns
            // them. If the folder does not exist, GetFiles throws out of this method, because
            // there is no try here.
            FileInfo[] Files = profileDir.GetFiles("*.xml");

            foreach (FileInfo file in Files)
            {
                string filePath = userProfiles + file.Name;

                XmlDocument xml = new XmlDocument();
                xml.Load(filePath);

                XmlElement root = xml.DocumentElement;
                // The root element must carry sName and m_dwDefaultProfile attributes. If either
                // is missing, the node is null and reading Value throws.
                XmlNode nodeName = root.SelectSingleNode("@sName");
                string entryName = nodeName.Value;
                XmlNode nodeDefault = root.SelectSingleNode("@m_dwDefaultProfile");
                string strDefault = nodeDefault.Value;

                // If several files are marked "1", the last one wins. For example, with A=0, B=1
                // and C=1, defaultEntry ends at 2. If none is marked, the first item is chosen.
                if( strDefault == "1" )
                {
                    defaultEntry = numEntry;
                }
                numEntry++;

                ComboBoxItem newItem = new ComboBoxItem();                
                newItem.Content = entryName;
                // Tag keeps the full profile path, so later code can load the file from the
                // selected item.
                newItem.Tag = filePath;
                
                comboFormat.Items.Add(newItem);
            }
            
            // This can raise comboFormat_SelectionChanged, which already calls SyncVideoProfile.
            // The explicit call below still runs after the slider has been reset to 1.
            comboFormat.SelectedIndex = defaultEntry;
            convertQualitySlider.Value = 1;
            SyncVideoProfile();
        }

        private void comboFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if( bAppInitialized == false )
                return;

            try
            {
                // With SelectedIndex at -1, for example while the items are cleared, the indexer
                // throws. The catch leaves the tab text as it was, and the profile sync still
                // runs.
                txtTabOutput.Text = (string) ((ComboBoxItem)comboFormat.Items[comboFormat.SelectedIndex]).Content;
            }
            catch
            {
            }
            
            SyncVideoProfile();
        }

        private int iDVDLastSelectedIndex = -1;

        // convert
        private string sConvertAngle      = "";
        private string sConvertCut        = "";
        private bool bListKeyDown         = false;

        private bool     bFILESelectionChanged = false;
        private bool     bDeleteEntries = false;

        /// <summary>
        /// Bitrate options are split into two groups of three: items 0–2 and items 3–5. Only one
        /// group is visible at a time.
        /// </summary>
        private void comboChannels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if( bAppInitialized == false )
                return;

            if( comboAudioBitrate.IsEnabled == false )
                return;

            // Only a list of exactly six bitrate items is handled; any other count leaves the
            // combo untouched.
            if( comboAudioBitrate.Items.Count != 6 )
                return;

            // Channel index 1 shows the upper group and selects its middle entry, index 4. Any
            // other channel index shows the lower group and selects index 1.
            if( comboChannels.SelectedIndex == 1)
            {
                (comboAudioBitrate.Items[0] as ComboBoxItem).Visibility = System.Windows.Visibility.Collapsed;
                (comboAudioBitrate.Items[1] as ComboBoxItem).Visibility = System.Windows.Visibility.Collapsed;
                (comboAudioBitrate.Items[2] as ComboBoxItem).Visibility = System.Windows.Visibility.Collapsed;
                (comboAudioBitrate.Items[3] as ComboBoxItem).Visibility = System.Windows.Visibility.Visible;
                (comboAudioBitrate.Items[4] as ComboBoxItem).Visibility = System.Windows.Visibility.Visible;
                (comboAudioBitrate.Items[5] as ComboBoxItem).Visibility = System.Windows.Visibility.Visible;

                comboAudioBitrate.SelectedIndex = 4;
            }
            else
            {
                (comboAudioBitrate.Items[0] as ComboBoxItem).Visibility = System.Windows.Visibility.Visible;
                (comboAudioBitrate.Items[1] as ComboBoxItem).Visibility = System.Windows.Visibility.Visible;
                (comboAudioBitrate.Items[2] as ComboBoxItem).Visibility = System.Windows.Visibility.Visible;
                (comboAudioBitrate.Items[3] as ComboBoxItem).Visibility = System.Windows.Visibility.Collapsed;
                (comboAudioBitrate.Items[4] as ComboBoxItem).Visibility = System.Windows.Visibility.Collapsed;
                (comboAudioBitrate.Items[5] as ComboBoxItem).Visibility = System.Windows.Visibility.Collapsed;

                comboAudioBitrate.SelectedIndex = 1;
            }
        }

        private void comboKeepResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}

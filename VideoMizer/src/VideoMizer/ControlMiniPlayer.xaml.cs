/*
 * Embeds a licensed COM video player in a WPF user control and builds the preview that it plays.
 * InitMiniPlayer must run first. It hosts a Windows Forms picture box inside
 * borderPlayerVideoDisplay, obtains the player through a licensing class factory, and sends the
 * player's video output to the picture box window. The open methods then build a converter job for
 * a file or a DVD title, with an enhancer filter and an optional rotation filter, open the name
 * the job reports, and fit one of the main window's sliders to the media duration. Transport
 * buttons, seeking, snapshots, volume and mute all go through the shared oPlayer field, and
 * ePlayState and bMediaLoaded record what the last successful call achieved.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms.Integration;
using System.Drawing;
using System.Drawing.Imaging;

using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using HDX4MediaPlayer2;
using PelvoRix;



namespace VideoMizer
{
    public partial class controlMiniPlayer : UserControl
    {
        /// <summary>
        /// Source kinds recorded by the open methods. NONE is -1, so the members after it count up
        /// from 0: FILE is 0, DVD is 1 and CD is 2.
        /// </summary>
        enum eSOURCE_TYPE
        {
            SOURCE_TYPE_NONE = -1,
            SOURCE_TYPE_FILE,
            SOURCE_TYPE_DVD,
            SOURCE_TYPE_CD,
        };

        /// <summary>
        /// Playback state returned by GetState and also exposed as the public ePlayState field.
        /// NONE (-1) means no media is loaded; ClosePlayerWindow sets it back to NONE.
        /// </summary>
        public enum ePLAY_STATE
        {
            PLAY_STATE_NONE = -1,
            PLAY_STATE_PLAY,
            PLAY_STATE_PAUSE,
            PLAY_STATE_STOP
        };

        /// <summary>
        /// Standard COM entry point that returns a class factory for a class ID rather than an
        /// instance of the class. Because PreserveSig is false, a failing HRESULT is thrown as an
        /// exception instead of being returned, and InitMiniPlayer's catch absorbs it.
        /// </summary>
        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        private static extern object CoGetClassObject(
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid,
            CLSCTX dwClsContext, IntPtr pServerInfo,
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        /// <summary>
        /// Managed view of the standard COM licensing class factory. COM calls these methods by
        /// vtable slot after the three IUnknown methods, so their declaration order must match the
        /// native interface exactly. Reordering them would make every call land on the wrong
        /// method.
        /// </summary>
        [ComImport]
        [Guid("B196B28F-BAB4-101A-B69C-00AA00341D07")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IClassFactory2
        {
            /// <summary>
            /// Creates an instance without a license key. The licensed path below uses
            /// CreateInstanceLic instead.
            /// </summary>
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstance(
                [In, MarshalAs(UnmanagedType.Interface)] object unused,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid);
            /// <summary>
            /// A nonzero argument keeps the COM server loaded in memory; zero releases that lock.
            /// </summary>
            void LockServer(
                int fLock);
            /// <summary>
            /// Returns the factory's license information as a raw pointer, declared as IntPtr so
            /// that the slot keeps its vtable position.
            /// </summary>
            IntPtr GetLicInfo();
            /// <summary>
            /// Returns the runtime license key as a BSTR. InitMiniPlayer passes this key, together
            /// with a fixed string, to LicenseString.
            /// </summary>
            [return: MarshalAs(UnmanagedType.BStr)]
            string RequestLicKey(
                [In, MarshalAs(UnmanagedType.U4)] int reserved);
            /// <summary>
            /// Creates an instance using a license key. Aggregation is not used here, so the call
            /// site passes null for both the outer and the reserved object.
            /// </summary>
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstanceLic(
                [In, MarshalAs(UnmanagedType.Interface)] object pUnkOuter,
                [In, MarshalAs(UnmanagedType.Interface)] object pUnkReserved,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid,
                [In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
        }

        /// <summary>
        /// Class-context bit flags for CoGetClassObject; the combined members are bitwise ORs of
        /// the single flags. Only the in-process server flag is passed in this class, so the player
        /// class is looked up as an in-process server.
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
            /// <summary>
            /// 0x1 | 0x2 = 0x3.
            /// </summary>
            CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
            /// <summary>
            /// 0x1 | 0x4 | 0x10 = 0x15.
            /// </summary>
            CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
            /// <summary>
            /// 0x15 | 0x2 = 0x17.
            /// </summary>
            CLSCTX_ALL = CLSCTX_SERVER | CLSCTX_INPROC_HANDLER
        }

        /// <summary>
        /// Set to FILE or DVD as the first statement of the matching open method, before anything
        /// can fail. It therefore reflects the last requested source even when that load threw.
        /// </summary>
        private eSOURCE_TYPE eSourceType = eSOURCE_TYPE.SOURCE_TYPE_NONE;
        /// <summary>
        /// Public, so that other code can read it directly. It changes only after the player call
        /// it describes returns without throwing, and the player's OnStop event resets it to STOP.
        /// </summary>
        public ePLAY_STATE ePlayState = ePLAY_STATE.PLAY_STATE_NONE;

        /// <summary>
        /// Resolved once in the constructor. Every open method and every fullscreen switch
        /// dereferences it, including its ucConvertVideo sliders, so those calls depend on the main
        /// window being a Window1.
        /// </summary>
        Window1 mainWindow = null;

        /// <summary>
        /// Bridge that lets the Windows Forms picture box live inside the WPF border. It is created
        /// by InitMiniPlayer.
        /// </summary>
        WindowsFormsHost host = null;
        System.Windows.Forms.PictureBox picBox = null;
        /// <summary>
        /// Native handle of the picture box, read once in InitMiniPlayer. The player renders into
        /// this window and the monitor watches it, so both keep referring to the window that
        /// existed at that moment.
        /// </summary>
        IntPtr picBoxHwnd = IntPtr.Zero;

        /// <summary>
        /// Raised while the left mouse button is held on the slider and lowered again on release.
        /// </summary>
        private bool bPositionChanged = false;
        /// <summary>
        /// Watches picBoxHwnd. Its OnVolumeInserted event is routed to wndMouseDoubleClick, which
        /// toggles fullscreen.
        /// </summary>
        private WindowMonitor.DeviceVolumeMonitor fFullscreen = null;
        /// <summary>
        /// Local copy of the player's fullscreen mode. wndMouseDoubleClick flips it,
        /// btnFullscreen_Click sets it, and player_OnStop clears it. Nothing queries the player for
        /// its real mode.
        /// </summary>
        private bool IsFullScreen = false;

        /// <summary>
        /// Null until the licensed creation in InitMiniPlayer succeeds, and it stays null if that
        /// creation fails. Methods that call into it either test for null first or catch the
        /// NullReferenceException that follows.
        /// </summary>
        private HDX4MediaPlayer2Impl oPlayer = null;
        /// <summary>
        /// Set by the open methods once Open and the switch to windowed mode have succeeded, and
        /// cleared by ClosePlayerWindow. It gates fullscreen switching and snapshots.
        /// </summary>
        private bool bMediaLoaded = false;

        public controlMiniPlayer()
        {
            InitializeComponent();
            // The as-cast yields null when the application's main window is not a Window1. Every
            // later dereference of mainWindow then throws inside its surrounding try block instead
            // of doing its work.
            mainWindow = Application.Current.MainWindow as Window1;
        }

        /// <summary>
        /// Hosts a picture box in the video border and creates the licensed player over its
        /// window; a double-click on that window toggles fullscreen. The controls stay usable
        /// without the player, since every player call below catches its failure.
        /// </summary>
        public void InitMiniPlayer()
        {
            host = new WindowsFormsHost();
            picBox = new System.Windows.Forms.PictureBox();
            host.Child = picBox;
            // Placing the host in the border puts the picture box into the control's visual tree
            // and layout.
            borderPlayerVideoDisplay.Child = host;
            // Reading Handle creates the native window if it does not exist yet. This makes the
            // value valid for both SetVideoWindow and the monitor below.
            picBoxHwnd = picBox.Handle;

            try
            {
                // Requests the IClassFactory2 interface of the player's class factory. If the
                // factory lacks that interface, the as-cast gives null, and the RequestLicKey call
                // on the next statement throws into the catch.
                IClassFactory2 ICF2 = CoGetClassObject(typeof(HDX4MediaPlayer2ImplClass).GUID,
                    CLSCTX.CLSCTX_INPROC_SERVER,
                    default(IntPtr),
                    typeof(IClassFactory2).GUID) as IClassFactory2;

                // LicenseString receives a fixed string and the runtime key fetched from the
                // factory. Its return value is the key passed to CreateInstanceLic on the next
                // line.
                string licString = Ralbevel.Common.ComObject.LicenseString("{LICENSE-HASH-PLACEHOLDER}", ICF2.RequestLicKey(0));
                // If the key is rejected, CreateInstanceLic throws and oPlayer stays null, so the
                // control is left without a player.
                oPlayer = (HDX4MediaPlayer2Impl)ICF2.CreateInstanceLic(null, null, typeof(HDX4MediaPlayer2Impl).GUID, licString);
                // The window handle is narrowed to int because the player's SetVideoWindow takes a
                // 32-bit window value.
                oPlayer.SetVideoWindow((int)picBoxHwnd);
                // With this subscription, a stop reported by the player resets both the state and
                // the fullscreen flag.
                oPlayer.OnStop += player_OnStop;
            }
            catch
            {
            }

            // Created outside the try, so the picture box window is watched even when the player
            // could not be created. In that case the handler returns at once because oPlayer is
            // null.
            fFullscreen = new WindowMonitor.DeviceVolumeMonitor(picBoxHwnd);
            fFullscreen.OnVolumeInserted += wndMouseDoubleClick;
            // Sizes the player to the border. It does nothing when there is no player or when the
            // border has not been laid out yet and still measures zero.
            RefreshPlayerWindow();
        }

        /// <summary>
        /// Toggles fullscreen, using IsFullScreen as the current mode. When the flag is true it
        /// calls SwitchIntoFullScreen(0) and clears the flag; when false it calls
        /// SwitchIntoFullScreen(1) and sets it. The flag changes only after the switch returns, so
        /// a switch that throws leaves it as it was. The aMask argument is not read.
        /// </summary>
        private void wndMouseDoubleClick(int aMask)
        {
            if (oPlayer == null)
                return;

            // With no media loaded nothing happens, so a switch is never requested before an open
            // method has succeeded.
            if (!bMediaLoaded)
                return;

            try
            {
                // The main window's native handle is the second argument to every
                // SwitchIntoFullScreen call in this class.
                System.IntPtr myWin = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;

                if (IsFullScreen)
                {
                    oPlayer.SwitchIntoFullScreen(0, (int)myWin);
                    IsFullScreen = false;
                }
                else
                {
                    oPlayer.SwitchIntoFullScreen(1, (int)myWin);
                    IsFullScreen = true;
                }
            }

            catch
            {
            }
        }

        

        /// <summary>
        /// Mirrors the control's visibility onto the video border. Hiding the control therefore
        /// hides the border that holds the native video window as well.
        /// </summary>
        private void UserControlMiniPlayer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == true)
                HidePlayerWindow(false);
            else
                HidePlayerWindow(true);

        }

        private void CreatePlayerWindow()
        {
        }

        /// <summary>
        /// Stops and closes the current media, then resets this control's slider, the loaded flag
        /// and the state. The calls are not wrapped in try, so a player failure reaches the caller
        /// and skips the resets. Without a player the method does nothing.
        /// </summary>
        public void ClosePlayerWindow()
        {
            if (oPlayer != null)
            {
                oPlayer.Stop();
                oPlayer.Close();

                // This is the control's own slider, separate from the main window's sliders that
                // the open methods configure.
                slider.Value = 0;
                bMediaLoaded = false;

                ePlayState = ePLAY_STATE.PLAY_STATE_NONE;
            }
        }

        /// <summary>
        /// Handler for the player's OnStop event. Clearing IsFullScreen means the next toggle from
        /// the video window requests fullscreen rather than leaving it.
        /// </summary>
        private void player_OnStop()
        {
            IsFullScreen = false;
            ePlayState = ePLAY_STATE.PLAY_STATE_STOP;
        }

        /// <summary>
        /// Builds a converter job for filename using the profile at sPrevProfileLink and plays the
        /// name the job reports. bEnhance decides whether iEnhance and bAutocolor reach the
        /// enhancer, and iAngle picks the rotation. Every exception is swallowed, so a failure
        /// skips all later steps. For example, if the player was never created, Open throws, and
        /// bMediaLoaded, the sliders and the state keep their previous values.
        /// </summary>
        public void miniPlayer_OpenFile(string title, string filename, bool bEnhance, int iEnhance, bool bAutocolor, int iAngle, string sPrevProfileLink)
        {
            eSourceType = eSOURCE_TYPE.SOURCE_TYPE_FILE;

            try
            {
                CreatePlayerWindow();

                // Both branches build the same pipeline. This branch still adds the enhancer
                // filter, but with auto color balance off and strength 0. It also starts muted
                // when this control is not the cut player.
                if (bEnhance == false)
                {
                    PelvoRix.CHDX4MediaConverterJob2Impl oJob2 = new PelvoRix.CHDX4MediaConverterJob2Impl();
                    // The job reads from the caller's file, and its target is the fixed path set
                    // two lines below.
                    oJob2.CreateFileJob(filename);

                    oJob2.LoadProfile(sPrevProfileLink);

                    oJob2.SetTargetFileName("c:\\vm_preview.tmp");
                    oJob2.SelectPart(0, -1);

                    // The manager creates the video processor and both filters used in this
                    // branch.
                    PelvoRix.HDX4MediaConverterProcessorManager oManager = new PelvoRix.HDX4MediaConverterProcessorManager();

                    PelvoRix.IHDX4MediaConverterProcessorJob oStreamJob1 = null;
                    // A single video processor holds the filter chain. It is attached to the video
                    // stream once all filters are added.
                    oManager.CreateProcessor((PelvoRix.EBEProcessingStreamType.ePST_Video), out oStreamJob1);

                    PelvoRix.IHDX4MediaConverterFilter oFilter1 = null;
                    oManager.CreateFilter(PelvoRix.EBEProcessingFilterType.EEBPFT_VIDEO_ENHANCER, out oFilter1);

                    string wcName1 = null;
                    string wcDescription1 = null;
                    PelvoRix.EBEProcessingFilterType eVidEnhancerType;
                    oFilter1.GetDescription(out wcName1, out wcDescription1, out eVidEnhancerType);

                    PelvoRix.IHDX4MediaConverterFiltersSettingsZones oFiltersSettingsZones1 = null;
                    oFilter1.GetSettingsZones(out oFiltersSettingsZones1);

                    PelvoRix.IHDX4MediaConverterFiltersSettings oFiltersSettings1 = null;
                    // AddZone returns the settings object for the new zone, and the filter's
                    // parameters are set on that object.
                    oFiltersSettingsZones1.AddZone(0, 0, out oFiltersSettings1);

                    PelvoRix.EBEProcessingFilterType eFilterType1 = PelvoRix.EBEProcessingFilterType.EEBPFT_NONE;
                    oFiltersSettings1.GetID(out eFilterType1);

                    // The cast relies on the filter having been created as EEBPFT_VIDEO_ENHANCER. An
                    // object without that interface throws InvalidCastException, which the outer
                    // catch swallows.
                    PelvoRix.IHDX4MCFVideoEnhancerSettings oEnhancerSettings = (PelvoRix.IHDX4MCFVideoEnhancerSettings)oFiltersSettings1;
                    // Auto color balance is off and strength is 0 here, whatever the caller
                    // passed.
                    oEnhancerSettings.SetAutoColorBalance(false);
                    oEnhancerSettings.SetEnhancementStrength(0);

                    // The enhancer is added first, so when a rotation filter is present it comes
                    // after the enhancer in the chain.
                    oStreamJob1.AddFilter(oFilter1);

                    // An angle of 0 adds no rotation filter at all.
                    if (iAngle != 0)
                    {
                        PelvoRix.IHDX4MediaConverterFilter oFilter2 = null;
                        oManager.CreateFilter(PelvoRix.EBEProcessingFilterType.EEBPFT_VIDEO_ROTATE, out oFilter2);

                        string wcName2 = null;
                        string wcDescription2 = null;
                        PelvoRix.EBEProcessingFilterType eVidRotatorType;
                        oFilter2.GetDescription(out wcName2, out wcDescription2, out eVidRotatorType);

                        PelvoRix.IHDX4MediaConverterFiltersSettingsZones oFiltersSettingsZones2 = null;
                        oFilter2.GetSettingsZones(out oFiltersSettingsZones2);

                        PelvoRix.IHDX4MediaConverterFiltersSettings oFiltersSettings2 = null;
                        oFiltersSettingsZones2.AddZone(0, 0, out oFiltersSettings2);

                        PelvoRix.EBEProcessingFilterType eFilterType2 = PelvoRix.EBEProcessingFilterType.EEBPFT_NONE;
                        oFiltersSettings2.GetID(out eFilterType2);

                        PelvoRix.IHDX4MCFVideoRotarorSettings oRotarorSettings = (PelvoRix.IHDX4MCFVideoRotarorSettings)oFiltersSettings2;

                        // 90 and -270 describe the same quarter turn and map to 90Left. -90 and
                        // 270 map to 90Right, and ±180 maps to 180. Any other nonzero angle, such
                        // as 45, still adds the rotation filter but sets no rotation mode.
                        if (iAngle==90 || iAngle==-270)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_90Left, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        if (iAngle==-90 || iAngle == 270)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_90Right, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        if (iAngle==-180 || iAngle == 180)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_180, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        oStreamJob1.AddFilter(oFilter2);
                    }

                    // Video stream 0 gets the processor carrying the filters. The audio stream on
                    // the next line is added without a processor.
                    oJob2.AddVideoStream(0, PelvoRix.EBEStreamIDType.eSIDT_STREAM_ALL, PelvoRix.EBEStreamEditingMode.eSEM_NOCHANGE, oStreamJob1);
                    oJob2.AddAudioStream(0, PelvoRix.EBEStreamIDType.eSIDT_STREAM_ALL, PelvoRix.EBEStreamEditingMode.eSEM_NOCHANGE, null);

                    string wcName = null;
                    // Get returns the name of the built preview, and this name is what the player
                    // opens.
                    oJob2.Get(out wcName);

                    oPlayer.Open(wcName);

                    System.IntPtr myWin = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;
                    // Mode 0 puts the player into windowed playback right after opening.
                    oPlayer.SwitchIntoFullScreen(0, (int)myWin);

                    // The title label is set only for files; the DVD method leaves it unchanged.
                    contTitel.Content = title;
                    bMediaLoaded = true;

                    double dVal = 0;
                    // The duration is used as the slider maximum without conversion, so slider
                    // values and SetPlayPosition share the player's units.
                    oPlayer.GetPlayDuration(out dVal);

                    // A reference comparison decides which main-window slider to size. The cut
                    // player sets playerCutSlider; any other instance sets playerSlider.
                    if (this == mainWindow.ucConvertVideo.contrCutPlayer)
                    {
                        mainWindow.ucConvertVideo.playerCutSlider.Minimum = 0d;
                        mainWindow.ucConvertVideo.playerCutSlider.Maximum = dVal;
                        mainWindow.ucConvertVideo.playerCutSlider.Value = 0d;
                    }
                    else
                    {
                        mainWindow.ucConvertVideo.playerSlider.Minimum = 0d;
                        mainWindow.ucConvertVideo.playerSlider.Maximum = dVal;
                        mainWindow.ucConvertVideo.playerSlider.Value = 0d;
                    }

                    // The volume slider value is truncated to an int, then converted to the
                    // player's scale by PlayerSetVolume.
                    PlayerSetVolume((int)mainWindow.ucConvertVideo.volSlider.Value);

                    // In this branch, every instance other than the cut player starts muted.
                    if (this != mainWindow.ucConvertVideo.contrCutPlayer)
                        oPlayer.SetMute(1);

                    // Media is loaded but not yet playing.
                    ePlayState = ePLAY_STATE.PLAY_STATE_STOP;
                }

                else
                {
                    // Enhanced branch. It differs from the one above only in the enhancer settings
                    // and in leaving the player unmuted.
                    PelvoRix.CHDX4MediaConverterJob2Impl oJob2 = new PelvoRix.CHDX4MediaConverterJob2Impl();
                    oJob2.CreateFileJob(filename);

                    oJob2.LoadProfile(sPrevProfileLink);

                    oJob2.SetTargetFileName("c:\\vm_preview.tmp");
                    oJob2.SelectPart(0, -1);

                    PelvoRix.HDX4MediaConverterProcessorManager oManager = new PelvoRix.HDX4MediaConverterProcessorManager();

                    PelvoRix.IHDX4MediaConverterProcessorJob oStreamJob1 = null;
                    oManager.CreateProcessor((PelvoRix.EBEProcessingStreamType.ePST_Video), out oStreamJob1);

                    PelvoRix.IHDX4MediaConverterFilter oFilter1 = null;
                    oManager.CreateFilter(PelvoRix.EBEProcessingFilterType.EEBPFT_VIDEO_ENHANCER, out oFilter1);

                    string wcName1 = null;
                    string wcDescription1 = null;
                    PelvoRix.EBEProcessingFilterType eVidEnhancerType;
                    oFilter1.GetDescription(out wcName1, out wcDescription1, out eVidEnhancerType);

                    PelvoRix.IHDX4MediaConverterFiltersSettingsZones oFiltersSettingsZones1 = null;
                    oFilter1.GetSettingsZones(out oFiltersSettingsZones1);

                    PelvoRix.IHDX4MediaConverterFiltersSettings oFiltersSettings1 = null;
                    oFiltersSettingsZones1.AddZone(0, 0, out oFiltersSettings1);

                    PelvoRix.EBEProcessingFilterType eFilterType1 = PelvoRix.EBEProcessingFilterType.EEBPFT_NONE;
                    oFiltersSettings1.GetID(out eFilterType1);

                    PelvoRix.IHDX4MCFVideoEnhancerSettings oEnhancerSettings = (PelvoRix.IHDX4MCFVideoEnhancerSettings)oFiltersSettings1;
                    // The caller's choice reaches the enhancer here.
                    oEnhancerSettings.SetAutoColorBalance(bAutocolor);
                    // The cast keeps the bit pattern, so strength should be non-negative; -1 would
                    // arrive as 4294967295.
                    oEnhancerSettings.SetEnhancementStrength((uint)iEnhance);

                    oStreamJob1.AddFilter(oFilter1);

                    if (iAngle != 0)
                    {
                        PelvoRix.IHDX4MediaConverterFilter oFilter2 = null;
                        oManager.CreateFilter(PelvoRix.EBEProcessingFilterType.EEBPFT_VIDEO_ROTATE, out oFilter2);

                        string wcName2 = null;
                        string wcDescription2 = null;
                        PelvoRix.EBEProcessingFilterType eVidRotatorType;
                        oFilter2.GetDescription(out wcName2, out wcDescription2, out eVidRotatorType);

                        PelvoRix.IHDX4MediaConverterFiltersSettingsZones oFiltersSettingsZones2 = null;
                        oFilter2.GetSettingsZones(out oFiltersSettingsZones2);

                        PelvoRix.IHDX4MediaConverterFiltersSettings oFiltersSettings2 = null;
                        oFiltersSettingsZones2.AddZone(0, 0, out oFiltersSettings2);

                        PelvoRix.EBEProcessingFilterType eFilterType2 = PelvoRix.EBEProcessingFilterType.EEBPFT_NONE;
                        oFiltersSettings2.GetID(out eFilterType2);

                        PelvoRix.IHDX4MCFVideoRotarorSettings oRotarorSettings = (PelvoRix.IHDX4MCFVideoRotarorSettings)oFiltersSettings2;

                        if (iAngle==90 || iAngle==-270)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_90Left, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        if (iAngle==-90 || iAngle == 270)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_90Right, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        if (iAngle==-180 || iAngle == 180)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_180, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        oStreamJob1.AddFilter(oFilter2);
                    }

                    oJob2.AddVideoStream(0, PelvoRix.EBEStreamIDType.eSIDT_STREAM_ALL, PelvoRix.EBEStreamEditingMode.eSEM_NOCHANGE, oStreamJob1);
                    oJob2.AddAudioStream(0, PelvoRix.EBEStreamIDType.eSIDT_STREAM_ALL, PelvoRix.EBEStreamEditingMode.eSEM_NOCHANGE, null);

                    string wcName = null;
                    oJob2.Get(out wcName);

                    oPlayer.Open(wcName);

                    System.IntPtr myWin = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;
                    oPlayer.SwitchIntoFullScreen(0, (int)myWin);

                    contTitel.Content = title;
                    bMediaLoaded = true;

                    double dVal = 0;
                    oPlayer.GetPlayDuration(out dVal);

                    if (this == mainWindow.ucConvertVideo.contrCutPlayer)
                    {
                        mainWindow.ucConvertVideo.playerCutSlider.Minimum = 0d;
                        mainWindow.ucConvertVideo.playerCutSlider.Maximum = dVal;
                        mainWindow.ucConvertVideo.playerCutSlider.Value = 0d;
                    }
                    else
                    {
                        mainWindow.ucConvertVideo.playerSlider.Minimum = 0d;
                        mainWindow.ucConvertVideo.playerSlider.Maximum = dVal;
                        mainWindow.ucConvertVideo.playerSlider.Value = 0d;
                    }

                    // This branch never calls SetMute, so the volume follows the slider for every
                    // instance.
                    PlayerSetVolume((int)mainWindow.ucConvertVideo.volSlider.Value);

                    ePlayState = ePLAY_STATE.PLAY_STATE_STOP;
                }
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// DVD version of the open flow. The job is created from the disc path and title number. A
        /// non-negative langIndex or subpicIndex adds that audio or subpicture stream, and a
        /// positive start seeks there after loading. Failures are swallowed exactly as in
        /// miniPlayer_OpenFile, and the title label is not touched.
        /// </summary>
        public void miniPlayer_OpenDVD(string dvdpath, int titel, int langIndex, int subpicIndex, double start, bool bEnhance, int iEnhance, bool bAutocolor, int iAngle, string sPrevProfileLink)
        {
            eSourceType = eSOURCE_TYPE.SOURCE_TYPE_DVD;

            try
            {
                CreatePlayerWindow();

                if (bEnhance == false)
                {
                    PelvoRix.CHDX4MediaConverterJob2Impl oJob2 = new PelvoRix.CHDX4MediaConverterJob2Impl();
                    oJob2.CreateDVDJob(dvdpath, titel);

                    oJob2.LoadProfile(sPrevProfileLink);

                    oJob2.SetTargetFileName("c:\\vm_preview.tmp");
                    oJob2.SelectPart(0, -1);

                    PelvoRix.HDX4MediaConverterProcessorManager oManager = new PelvoRix.HDX4MediaConverterProcessorManager();

                    PelvoRix.IHDX4MediaConverterProcessorJob oStreamJob1 = null;
                    oManager.CreateProcessor((PelvoRix.EBEProcessingStreamType.ePST_Video), out oStreamJob1);

                    PelvoRix.IHDX4MediaConverterFilter oFilter1 = null;
                    oManager.CreateFilter(PelvoRix.EBEProcessingFilterType.EEBPFT_VIDEO_ENHANCER, out oFilter1);

                    string wcName1 = null;
                    string wcDescription1 = null;
                    PelvoRix.EBEProcessingFilterType eVidEnhancerType;
                    oFilter1.GetDescription(out wcName1, out wcDescription1, out eVidEnhancerType);

                    PelvoRix.IHDX4MediaConverterFiltersSettingsZones oFiltersSettingsZones1 = null;
                    oFilter1.GetSettingsZones(out oFiltersSettingsZones1);

                    PelvoRix.IHDX4MediaConverterFiltersSettings oFiltersSettings1 = null;
                    oFiltersSettingsZones1.AddZone(0, 0, out oFiltersSettings1);

                    PelvoRix.EBEProcessingFilterType eFilterType1 = PelvoRix.EBEProcessingFilterType.EEBPFT_NONE;
                    oFiltersSettings1.GetID(out eFilterType1);

                    PelvoRix.IHDX4MCFVideoEnhancerSettings oEnhancerSettings = (PelvoRix.IHDX4MCFVideoEnhancerSettings)oFiltersSettings1;
                    oEnhancerSettings.SetAutoColorBalance(false);
                    oEnhancerSettings.SetEnhancementStrength(0);

                    oStreamJob1.AddFilter(oFilter1);

                    if (iAngle != 0)
                    {
                        PelvoRix.IHDX4MediaConverterFilter oFilter2 = null;
                        oManager.CreateFilter(PelvoRix.EBEProcessingFilterType.EEBPFT_VIDEO_ROTATE, out oFilter2);

                        string wcName2 = null;
                        string wcDescription2 = null;
                        PelvoRix.EBEProcessingFilterType eVidRotatorType;
                        oFilter2.GetDescription(out wcName2, out wcDescription2, out eVidRotatorType);

                        PelvoRix.IHDX4MediaConverterFiltersSettingsZones oFiltersSettingsZones2 = null;
                        oFilter2.GetSettingsZones(out oFiltersSettingsZones2);

                        PelvoRix.IHDX4MediaConverterFiltersSettings oFiltersSettings2 = null;
                        oFiltersSettingsZones2.AddZone(0, 0, out oFiltersSettings2);

                        PelvoRix.EBEProcessingFilterType eFilterType2 = PelvoRix.EBEProcessingFilterType.EEBPFT_NONE;
                        oFiltersSettings2.GetID(out eFilterType2);

                        PelvoRix.IHDX4MCFVideoRotarorSettings oRotarorSettings = (PelvoRix.IHDX4MCFVideoRotarorSettings)oFiltersSettings2;

                        if (iAngle==90 || iAngle==-270)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_90Left, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        if (iAngle==-90 || iAngle == 270)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_90Right, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        if (iAngle==-180 || iAngle == 180)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_180, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        oStreamJob1.AddFilter(oFilter2);
                    }

                    oJob2.AddVideoStream(0, PelvoRix.EBEStreamIDType.eSIDT_STREAM_ALL, PelvoRix.EBEStreamEditingMode.eSEM_NOCHANGE, oStreamJob1);

                    // A negative index skips audio entirely. For example, langIndex 1 adds audio
                    // stream 1.
                    if (langIndex >= 0)
                        oJob2.AddAudioStream((uint)langIndex, PelvoRix.EBEStreamIDType.eSIDT_AC3, PelvoRix.EBEStreamEditingMode.eSEM_NOCHANGE, null);

                    // A negative index leaves the job without a subpicture stream.
                    if (subpicIndex >= 0)
                        oJob2.AddSubpictureStream((uint)subpicIndex, PelvoRix.EBEStreamIDType.eSIDT_AC3, PelvoRix.EBEStreamEditingMode.eSEM_NOCHANGE, null);

                    string wcName = null;
                    oJob2.Get(out wcName);

                    oPlayer.Open(wcName);

                    System.IntPtr myWin = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;
                    oPlayer.SwitchIntoFullScreen(0, (int)myWin);

                    bMediaLoaded = true;

                    double dVal = 0;
                    oPlayer.GetPlayDuration(out dVal);

                    if (this == mainWindow.ucConvertVideo.contrCutPlayer)
                    {
                        mainWindow.ucConvertVideo.playerCutSlider.Minimum = 0d;
                        mainWindow.ucConvertVideo.playerCutSlider.Maximum = dVal;
                        mainWindow.ucConvertVideo.playerCutSlider.Value = 0d;
                    }
                    else
                    {
                        mainWindow.ucConvertVideo.playerSlider.Minimum = 0d;
                        mainWindow.ucConvertVideo.playerSlider.Maximum = dVal;
                        mainWindow.ucConvertVideo.playerSlider.Value = 0d;
                    }

                    PlayerSetVolume((int)mainWindow.ucConvertVideo.volSlider.Value);

                    if (this != mainWindow.ucConvertVideo.contrCutPlayer)
                        oPlayer.SetMute(1);

                    // The seek runs only for a positive start, so 0 or a negative value leaves
                    // playback at the beginning. It happens after volume and mute are set and
                    // before the state becomes STOP.
                    if (start > 0)
                        oPlayer.SetPlayPosition(start);

                    ePlayState = ePLAY_STATE.PLAY_STATE_STOP;
                }

                else
                {
                    PelvoRix.CHDX4MediaConverterJob2Impl oJob2 = new PelvoRix.CHDX4MediaConverterJob2Impl();
                    oJob2.CreateDVDJob(dvdpath, titel);

                    oJob2.LoadProfile(sPrevProfileLink);

                    oJob2.SetTargetFileName("c:\\vm_preview.tmp");
                    oJob2.SelectPart(0, -1);

                    PelvoRix.HDX4MediaConverterProcessorManager oManager = new PelvoRix.HDX4MediaConverterProcessorManager();

                    PelvoRix.IHDX4MediaConverterProcessorJob oStreamJob1 = null;
                    oManager.CreateProcessor((PelvoRix.EBEProcessingStreamType.ePST_Video), out oStreamJob1);

                    PelvoRix.IHDX4MediaConverterFilter oFilter1 = null;
                    oManager.CreateFilter(PelvoRix.EBEProcessingFilterType.EEBPFT_VIDEO_ENHANCER, out oFilter1);

                    string wcName1 = null;
                    string wcDescription1 = null;
                    PelvoRix.EBEProcessingFilterType eVidEnhancerType;
                    oFilter1.GetDescription(out wcName1, out wcDescription1, out eVidEnhancerType);

                    PelvoRix.IHDX4MediaConverterFiltersSettingsZones oFiltersSettingsZones1 = null;
                    oFilter1.GetSettingsZones(out oFiltersSettingsZones1);

                    PelvoRix.IHDX4MediaConverterFiltersSettings oFiltersSettings1 = null;
                    oFiltersSettingsZones1.AddZone(0, 0, out oFiltersSettings1);

                    PelvoRix.EBEProcessingFilterType eFilterType1 = PelvoRix.EBEProcessingFilterType.EEBPFT_NONE;
                    oFiltersSettings1.GetID(out eFilterType1);

                    PelvoRix.IHDX4MCFVideoEnhancerSettings oEnhancerSettings = (PelvoRix.IHDX4MCFVideoEnhancerSettings)oFiltersSettings1;
                    oEnhancerSettings.SetAutoColorBalance(bAutocolor);
                    oEnhancerSettings.SetEnhancementStrength((uint)iEnhance);

                    oStreamJob1.AddFilter(oFilter1);

                    if (iAngle != 0)
                    {
                        PelvoRix.IHDX4MediaConverterFilter oFilter2 = null;
                        oManager.CreateFilter(PelvoRix.EBEProcessingFilterType.EEBPFT_VIDEO_ROTATE, out oFilter2);

                        string wcName2 = null;
                        string wcDescription2 = null;
                        PelvoRix.EBEProcessingFilterType eVidRotatorType;
                        oFilter2.GetDescription(out wcName2, out wcDescription2, out eVidRotatorType);

                        PelvoRix.IHDX4MediaConverterFiltersSettingsZones oFiltersSettingsZones2 = null;
                        oFilter2.GetSettingsZones(out oFiltersSettingsZones2);

                        PelvoRix.IHDX4MediaConverterFiltersSettings oFiltersSettings2 = null;
                        oFiltersSettingsZones2.AddZone(0, 0, out oFiltersSettings2);

                        PelvoRix.EBEProcessingFilterType eFilterType2 = PelvoRix.EBEProcessingFilterType.EEBPFT_NONE;
                        oFiltersSettings2.GetID(out eFilterType2);

                        PelvoRix.IHDX4MCFVideoRotarorSettings oRotarorSettings = (PelvoRix.IHDX4MCFVideoRotarorSettings)oFiltersSettings2;

                        if (iAngle==90 || iAngle==-270)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_90Left, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        if (iAngle==-90 || iAngle == 270)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_90Right, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        if (iAngle==-180 || iAngle == 180)
                            oRotarorSettings.SetRotationMode(PelvoRix.EBEPFRotationMode.ePFRM_180, PelvoRix.EBEPFRotationPlacingMode.ePFRPM_Auto);

                        oStreamJob1.AddFilter(oFilter2);
                    }

                    oJob2.AddVideoStream(0, PelvoRix.EBEStreamIDType.eSIDT_STREAM_ALL, PelvoRix.EBEStreamEditingMode.eSEM_NOCHANGE, oStreamJob1);

                    if (langIndex >= 0)
                        oJob2.AddAudioStream((uint)langIndex, PelvoRix.EBEStreamIDType.eSIDT_AC3, PelvoRix.EBEStreamEditingMode.eSEM_NOCHANGE, null);

                    if (subpicIndex >= 0)
                        oJob2.AddSubpictureStream((uint)subpicIndex, PelvoRix.EBEStreamIDType.eSIDT_AC3, PelvoRix.EBEStreamEditingMode.eSEM_NOCHANGE, null);

                    string wcName = null;
                    oJob2.Get(out wcName);

                    oPlayer.Open(wcName);

                    System.IntPtr myWin = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;
                    oPlayer.SwitchIntoFullScreen(0, (int)myWin);

                    bMediaLoaded = true;

                    double dVal = 0;
                    oPlayer.GetPlayDuration(out dVal);

                    if (this == mainWindow.ucConvertVideo.contrCutPlayer)
                    {
                        mainWindow.ucConvertVideo.playerCutSlider.Minimum = 0d;
                        mainWindow.ucConvertVideo.playerCutSlider.Maximum = dVal;
                        mainWindow.ucConvertVideo.playerCutSlider.Value = 0d;
                    }
                    else
                    {
                        mainWindow.ucConvertVideo.playerSlider.Minimum = 0d;
                        mainWindow.ucConvertVideo.playerSlider.Maximum = dVal;
                        mainWindow.ucConvertVideo.playerSlider.Value = 0d;
                    }

                    PlayerSetVolume((int)mainWindow.ucConvertVideo.volSlider.Value);

                    // In this branch, the seek follows the volume setting directly because there
                    // is no mute step.
                    if (start > 0)
                        oPlayer.SetPlayPosition(start);

                    ePlayState = ePLAY_STATE.PLAY_STATE_STOP;
                }
            }
            catch (Exception)
            {
            }
        }

        public void miniPlayer_OpenCD(string cdpath, string title)
        {
        }

        /// <summary>
        /// The state becomes PLAY only if Play returns normally. Without a player, the
        /// NullReferenceException is caught and the state keeps its old value.
        /// </summary>
        public void btnPlayerPlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                oPlayer.Play();

                ePlayState = ePLAY_STATE.PLAY_STATE_PLAY;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same pattern as play: the state becomes STOP only after Stop returns.
        /// </summary>
        public void btnPlayerStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                oPlayer.Stop();

                ePlayState = ePLAY_STATE.PLAY_STATE_STOP;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The state becomes PAUSE only after Pause returns.
        /// </summary>
        public void btnPlayerPause_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                oPlayer.Pause();

                ePlayState = ePLAY_STATE.PLAY_STATE_PAUSE;
            }
            catch (Exception)
            {
            }
        }

        private void btnPlayerBackward_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnPlayerForward_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Always requests fullscreen, whatever the current flag says, then records true so that
        /// the next toggle from the video window leaves fullscreen.
        /// </summary>
        private void btnFullscreen_Click(object sender, RoutedEventArgs e)
        {
            if (oPlayer == null)
                return;

            if (!bMediaLoaded)
                return;

            try
            {
                System.IntPtr myWin = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;
                oPlayer.SwitchIntoFullScreen(1, (int)myWin);

                IsFullScreen = true;
            }

            catch
            {
            }
        }

        private void btnPlayerCapture_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnVideoCut_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Asks the player for the current frame's geometry, chooses a matching bitmap format, has
        /// the player copy the frame into the bitmap's locked buffer, and saves the result as a
        /// JPEG at output. Nothing is written when no media is loaded, when the bit depth is
        /// unsupported, or when any step throws.
        /// </summary>
        public void PlayerCapture(string output)
        {
            if (!bMediaLoaded)
                return;

            // The -1 values are only initial placeholders; GetSnapshotInfo overwrites all of them
            // before they are read.
            int sizeCurPicture = -1, width = -1, height = -1, iStride = -1, iBPP = -1, iFrameNo = -1;
            try
            {
                oPlayer.GetSnapshotInfo(out sizeCurPicture, out width, out height, out iStride, out iBPP, out iFrameNo);

                System.Drawing.Imaging.PixelFormat pixFormat = System.Drawing.Imaging.PixelFormat.Format32bppRgb;

                // 24 maps to 24bppRgb, 16 to Rgb565, 15 to Rgb555 stored in 16 bits, and 32 to
                // 32bppRgb. Any other depth, such as 8, returns without creating a file.
                switch (iBPP)
                {
                    case 24:
                        pixFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                        break;
                    case 16:
                        pixFormat = System.Drawing.Imaging.PixelFormat.Format16bppRgb565;
                        break;
                    case 15:
                        pixFormat = System.Drawing.Imaging.PixelFormat.Format16bppRgb555;
                        break;
                    case 32:
                        pixFormat = System.Drawing.Imaging.PixelFormat.Format32bppRgb;
                        break;
                    default:
                        return;
                }

                // The using block disposes the bitmap even when GetSnapshot or Save throws.
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, pixFormat))
                {
                    Rectangle rect = new Rectangle(0, 0, width, height);

                    // Locking with the bitmap's own format makes Stride describe the real row
                    // layout that the player writes into.
                    System.Drawing.Imaging.BitmapData bmpData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, bitmap.PixelFormat);

                    // The player writes straight into Scan0 using the locked width, height and
                    // stride. The buffer must be unlocked before Save reads the pixels.
                    oPlayer.GetSnapshot(bmpData.Scan0.ToInt32(), bmpData.Width, bmpData.Height, bmpData.Stride);
                    bitmap.UnlockBits(bmpData);

                    // The image is always saved as JPEG, whatever extension output carries.
                    bitmap.Save(output, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Together with the button-up handler, this makes seeking happen once on release rather
        /// than continuously while dragging.
        /// </summary>
        private void slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bPositionChanged = true;
        }

        private void slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Seeks to the slider's value. Without a player the exception is caught, but the
                // flag below is still lowered.
                oPlayer.SetPlayPosition(slider.Value);
            }

            catch (Exception)
            {
            }

            bPositionChanged = false;
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the border's layout slot. The video area therefore keeps
        /// its size while invisible.
        /// </summary>
        public void HidePlayerWindow(bool bHide)
        {
            if (bHide)
                borderPlayerVideoDisplay.Visibility = System.Windows.Visibility.Hidden;
            else
                borderPlayerVideoDisplay.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Returns 0 when the call fails, including when there is no player, so 0 can mean either
        /// the start of the media or no media.
        /// </summary>
        public double GetCurrentPosistion()
        {
            double dVal = 0;

            try
            {
                oPlayer.GetPlayPosition(out dVal);
            }

            catch (Exception)
            {
            }

            return dVal;
        }

        /// <summary>
        /// Failures, including a missing player, are ignored, and the position is not checked
        /// against the duration.
        /// </summary>
        public void SetCurrentPosistion(double pos)
        {
            try
            {
                oPlayer.SetPlayPosition(pos);
            }

            catch (Exception)
            {
            }
        }


        public ePLAY_STATE GetState()
        {
            return ePlayState;
        }

        /// <summary>
        /// Sets the player's video size to the border's size, with the width reduced by 12; for
        /// example, a 640×360 border gives 628×360. Unlike RefreshPlayerWindow, it has no zero-size
        /// check and no try block.
        /// </summary>
        public void ResizePlayerWindow()
        {
            if (oPlayer != null)
                oPlayer.SetWindowSize(  (int)(borderPlayerVideoDisplay.ActualWidth - 12), 
                                        (int)borderPlayerVideoDisplay.ActualHeight);
        }

        /// <summary>
        /// Same sizing as ResizePlayerWindow, but it skips the call while either dimension is 0, as
        /// happens before the first layout pass, and it swallows player failures.
        /// </summary>
        public void RefreshPlayerWindow()
        {
            if (oPlayer != null)
            {
                int w = (int)( borderPlayerVideoDisplay.ActualWidth);
                int h = (int)(borderPlayerVideoDisplay.ActualHeight);

                if (w != 0 && h != 0)
                {
                    try
                    {
                        oPlayer.SetWindowSize( (int)(borderPlayerVideoDisplay.ActualWidth - 12), (int)borderPlayerVideoDisplay.ActualHeight);
                    }

                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Converts a 0 to 100 slider volume to a logarithmic value for the player, clamped at -100
        /// before scaling by 100.
        /// </summary>
        public void PlayerSetVolume(int vol)
        {
            // Uses the natural logarithm: 100 gives 0, 50 gives about -6.93, 10 gives about
            // -23.03, and 1 gives about -46.05.
            double val = 10.0 * Math.Log(vol / 100.0);

            // Among the values 0 to 100, only 0 reaches this clamp, because its logarithm is
            // negative infinity; the clamp turns it into -100, which is -10000 after scaling.
            if (val < -100)
                val = -100;

            try
            {
                // The scaled value is truncated toward zero. For example, 50 gives -693.15, sent
                // as -693, and 10 gives -2302.
                oPlayer.SetVolume((int)(val * 100.0));
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns 0 when the call fails or no player exists, the same fallback as
        /// GetCurrentPosistion.
        /// </summary>
        public double GetCurrentDuration()
        {
            double dVal = 0;

            try
            {
                oPlayer.GetPlayDuration(out dVal);
            }

            catch
            {
            }

            return dVal;
        }

        /// <summary>
        /// Passes the value through unchanged; the open methods pass 1 when they mute a player that
        /// is not the cut player.
        /// </summary>
        public void PlayerMute(int mute)
        {
            try
            {
                oPlayer.SetMute(mute);
            }

            catch (Exception)
            {
            }
        }
    }
}

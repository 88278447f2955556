namespace VideoMizer
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// ctrlConvertVideo.xaml 的互動邏輯
    /// </summary>
    public partial class ctrlConvertVideo : UserControl
    {
        /// <summary>
        /// Refers back to this instance once InitializeComponent has run, and is null before that.
        /// </summary>
        internal ctrlConvertVideo UserControl;
        internal Grid LayoutRoot;
        internal Grid SplitGrid;
        internal Grid gridPreview;
        internal TextBlock txtTabView;
        internal Button btnViewCompare;
        internal Button btnViewDual;
        internal Button btnViewSplit;
        internal Button btnToggleCompare;
        internal StackPanel stackBtnZoom;
        internal Button btnViewFitSize;
        internal Button btnViewFillSize;
        internal Button btnViewFullSize;
        internal Button btnEditRotateLeft;
        internal Button btnEditRotateRight;
        internal Grid gridCompareView;
        internal TextBlock txtCompareOriginal;
        internal TextBlock txtCompareEnhanced;
        internal Border borderComparePreview;
        internal controlMiniPlayer ctrlPreviewPlayer;
        internal Border borderCompareOriginal;
        internal controlMiniPlayer ctrlOriginalPlayer;
        internal Grid gridDualView;
        internal Border borderDualPreview;
        internal Border borderDualOriginal;
        internal Grid gridSplitView;
        internal ScrollViewer scrollSplitOriginal;
        internal Image imgSplitOriginal;
        internal ScrollViewer scrollSplitPreview;
        internal Image imgSplitPreview;
        internal Grid gridWorking;
        internal Grid stackSingleEnhance;
        internal CheckBox checkEnhanceSingle;
        internal DockPanel stackEnhanceSingle;
        internal CheckBox checkHDRSingle;
        internal CheckBox checkAutoColorSingle;
        internal Grid gridSingleSlider;
        internal Slider qualitySliderSingle;
        internal Border playerControl;
        internal Slider playerSlider;
        internal TextBlock txtTime;
        internal StackPanel dockPlayerButton;
        internal Button btnPlayerCut;
        internal Image iconPlayerCut;
        internal Button btnPlayerBackward;
        internal Image iconPlayerBackward;
        internal Button btnPlayerPause;
        internal Image iconPlayerPause;
        internal Button btnPlayerPlay;
        internal Image iconPlayerPlay;
        internal Button btnPlayerStop;
        internal Image iconPlayerStop;
        internal Button btnPlayerForward;
        internal Image iconPlayerForward;
        internal Button btnPlayerCapture;
        internal Image iconPlayerCapture;
        internal Border stackVolume;
        internal Slider volSlider;
        internal Button btnCapture;
        internal Image iconPlayerStop2;
        internal Button btnCut;
        internal Image iconPlayerStop3;
        internal StackPanel stackZoom;
        internal TextBlock txtTabViewSize;
        internal Grid gridListview;
        internal TextBlock txtTabList;
        internal TextBlock txtTabImageCount;
        internal Button btnOpenFile;
        internal Button btnOpenFolder;
        internal CheckBox checkSubFolder;
        internal Button btnOpenVideoDVD;
        internal ListView listViewVideoFiles;
        internal ListView listViewVideoDVD;
        internal Grid MainGrid;
        internal TextBlock txtTabOutput;
        internal TextBlock txtTabOutputSize;
        internal Button btnOpenPhoto_Copy;
        internal Button btnOpenPhoto_Copy1;
        internal Button btnOpenPhoto_Copy2;
        internal Button btnOpenPhoto_Copy3;
        internal Button btnOpenPhoto_Copy4;
        internal WrapPanel settingsPanel;
        internal CheckBox checkAutoFormat;
        internal StackPanel stackType;
        internal ComboBox comboType;
        internal StackPanel stackFormat;
        internal ComboBox comboFormat;
        internal StackPanel stackQuality;
        internal Slider convertQualitySlider;
        internal Button btnAdvanced;
        internal CheckBox checkEnhance;
        internal DockPanel stackEnhance;
        internal CheckBox checkAutoOptimize;
        internal DockPanel stackManuelEnhance;
        internal CheckBox checkHDR;
        internal CheckBox checkAutoColor;
        internal Slider enhanceQualitySlider;
        internal System.Windows.Shapes.Rectangle rectHideOptimize;
        internal TextBlock txtTabOptimize;
        internal Button btnTargetPath;
        internal TextBlock TextboxConvertPath;
        internal Button btnStart;
        internal Button btnBuy;
        internal Grid gridConvert;
        internal TextBlock txtInfoFile;
        internal TextBlock txtInfoFormat;
        internal TextBlock txtInfoOutput;
        internal TextBlock txtInfoResolution;
        internal TextBlock txtInfoQuality;
        internal ProgressBar progConvertCurrent;
        internal ProgressBar progConvertAll;
        internal TextBlock txtConvertAll;
        internal TextBlock txtConvertStatus;
        internal Button btnOpenOutputPath;
        internal Button btnCancelConvert;
        internal Button btnConvertDone;
        internal CheckBox checkBoxShutdown;
        internal System.Windows.Shapes.Path GroupSeperatorLine_Copy2;
        internal TextBlock txtConvertStartTime;
        internal TextBlock txtConvertStopTime;
        internal Grid gridAdvanced;
        internal TextBlock settingsAdvancedLabel;
        internal WrapPanel settingsVideoPanel;
        internal ComboBox comboScreensize;
        internal DockPanel dockSlider_Copy;
        internal Slider videorateSlider;
        internal ComboBox comboFramerate;
        internal ComboBox comboStretch;
        internal WrapPanel settingsAudioPanel;
        internal ComboBox comboChannels;
        internal ComboBox comboAudioBitrate;
        internal ComboBox comboSamplerate;
        internal WrapPanel settingsAdvancedPanel;
        internal StackPanel stackKeepResolution;
        internal ComboBox comboKeepResolution;
        internal StackPanel stackEnhanceMode;
        internal ComboBox comboResizeMode;
        internal StackPanel stackKeepFramerate;
        internal ComboBox comboKeepFramerate;
        internal ComboBox comboSplitSize;
        internal Button btnSaveAdvanced;
        internal Button btnCancelAdvanced;
        internal System.Windows.Shapes.Path GroupSeperatorLine_Copy1;
        internal Button btnDefaultSettings;
        internal Grid gridCut;
        internal controlMiniPlayer contrCutPlayer;
        internal Border playerControl_Copy;
        internal Slider playerCutSlider;
        internal StackPanel dockPlayerButton1;
        internal Button btnPlayerCut1;
        internal Image iconPlayerCut1;
        internal Button btnPlayerBackward1;
        internal Image iconPlayerBackward1;
        internal Button btnCutPlayerPause;
        internal Image iconPlayerPause1;
        internal Button btnCutPlayerPlay;
        internal Image iconPlayerPlay1;
        internal Button btnCutPlayerStop;
        internal Image iconPlayerStop1;
        internal Button btnPlayerForward1;
        internal Image iconPlayerForward1;
        internal Button btnPlayerCapture1;
        internal Image iconPlayerCapture1;
        internal TextBlock txtCutTime;
        internal Button btnSetStart;
        internal Button btnSetStop;
        internal TextBox tbStartTime;
        internal TextBox tbEndTime;
        internal TextBox TextboxCutDuration;
        internal TextBlock tbDurationTime;
        internal Button btnSaveCut;
        internal Button btnCancelCut;
        internal System.Windows.Shapes.Path GroupSeperatorLine_Copy;
        internal Button btnResetCut;

        /// <summary>
        /// Set on the first InitializeComponent call and never cleared, so the tree is built only
        /// once per instance.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Builds the control tree in code and wires every event handler. The _contentLoaded guard
        /// makes a repeat call return at once. Without it, each handler would be attached a second
        /// time and fire twice per event, and Resources.Add for the chapter style would throw
        /// because a ResourceDictionary rejects a duplicate key. The chapter style's EventSetter
        /// attaches btnChapter_MouseLeftButtonUp to every ContentControl that uses the style. The
        /// sliders subscribe to Preview mouse events because the thumb marks the bubbling
        /// mouse-button events handled, so those would not arrive. Slider ValueChanged fires on
        /// every step of a drag, while mouse-up and key-up arrive once when the drag or key press
        /// ends. IsVisibleChanged handlers run on both show and hide. Context menu items appear in
        /// the order they are added. The rotate handlers are shared by the toolbar buttons and both
        /// menus, so their sender may be a Button or a MenuItem.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

            UserControl = this;

            Style chapterStyle = new Style(typeof(ContentControl));
            chapterStyle.Setters.Add(new EventSetter(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(btnChapter_MouseLeftButtonUp)));
            Resources.Add("ChapterItemStyle", chapterStyle);

            LayoutRoot = new Grid();
            Content = LayoutRoot;
            SplitGrid = new Grid();

            gridPreview = new Grid();
            gridPreview.SizeChanged += gridPreview_SizeChanged;
            txtTabView = new TextBlock();

            btnViewCompare = new Button();
            btnViewCompare.Click += btnViewCompare_Click;
            btnViewCompare.PreviewMouseLeftButtonDown += btnViewCompare_PreviewMouseLeftButtonDown;
            btnViewCompare.PreviewMouseLeftButtonUp += btnViewCompare_PreviewMouseLeftButtonUp;

            btnViewDual = new Button();
            btnViewDual.Click += btnViewDual_Click;
            btnViewDual.PreviewMouseLeftButtonDown += btnViewDual_PreviewMouseLeftButtonDown;
            btnViewDual.PreviewMouseLeftButtonUp += btnViewDual_PreviewMouseLeftButtonUp;

            btnViewSplit = new Button();
            btnViewSplit.Click += btnViewSplit_Click;

            btnToggleCompare = new Button();
            btnToggleCompare.PreviewMouseLeftButtonDown += btnToggleCompare_PreviewMouseLeftButtonDown;
            btnToggleCompare.PreviewMouseLeftButtonUp += btnToggleCompare_PreviewMouseLeftButtonUp;

            stackBtnZoom = new StackPanel();
            btnViewFitSize = new Button();
            btnViewFitSize.Click += btnViewFitSize_Click;
            btnViewFillSize = new Button();
            btnViewFillSize.Click += btnViewFillSize_Click;
            btnViewFullSize = new Button();
            btnViewFullSize.Click += btnViewFullSize_Click;
            btnEditRotateLeft = new Button();
            btnEditRotateLeft.Click += btnEditRotateLeft_Click;
            btnEditRotateRight = new Button();
            btnEditRotateRight.Click += btnEditRotateRight_Click;

            gridCompareView = new Grid();
            txtCompareOriginal = new TextBlock();
            txtCompareEnhanced = new TextBlock();
            borderComparePreview = new Border();
            borderComparePreview.IsVisibleChanged += borderComparePreview_IsVisibleChanged;
            ctrlPreviewPlayer = new controlMiniPlayer();
            borderCompareOriginal = new Border();
            borderCompareOriginal.IsVisibleChanged += borderCompareOriginal_IsVisibleChanged;
            ctrlOriginalPlayer = new controlMiniPlayer();

            gridDualView = new Grid();
            borderDualPreview = new Border();
            borderDualOriginal = new Border();

            gridSplitView = new Grid();
            scrollSplitOriginal = new ScrollViewer();
            imgSplitOriginal = new Image();
            scrollSplitPreview = new ScrollViewer();
            imgSplitPreview = new Image();

            gridWorking = new Grid();
            stackSingleEnhance = new Grid();
            checkEnhanceSingle = new CheckBox();
            checkEnhanceSingle.Checked += checkEnhanceSingle_Checked;
            checkEnhanceSingle.Unchecked += checkEnhanceSingle_Unchecked;
            stackEnhanceSingle = new DockPanel();
            checkHDRSingle = new CheckBox();
            checkHDRSingle.Checked += checkHDRSingle_Checked;
            checkHDRSingle.Unchecked += checkHDRSingle_Unchecked;
            checkAutoColorSingle = new CheckBox();
            checkAutoColorSingle.Checked += checkAutoColorSingle_Checked;
            checkAutoColorSingle.Unchecked += checkAutoColorSingle_Unchecked;
            gridSingleSlider = new Grid();
            qualitySliderSingle = new Slider();
            qualitySliderSingle.ValueChanged += qualitySliderSingle_ValueChanged;
            qualitySliderSingle.PreviewMouseLeftButtonUp += qualitySliderSingle_PreviewMouseLeftButtonUp;
            qualitySliderSingle.KeyUp += qualitySliderSingle_KeyUp;

            playerControl = new Border();
            playerSlider = new Slider();
            playerSlider.PreviewMouseLeftButtonDown += slider_PreviewMouseLeftButtonDown;
            playerSlider.PreviewMouseLeftButtonUp += slider_PreviewMouseLeftButtonUp;
            txtTime = new TextBlock();
            dockPlayerButton = new StackPanel();
            btnPlayerCut = new Button();
            iconPlayerCut = new Image();
            btnPlayerBackward = new Button();
            iconPlayerBackward = new Image();
            btnPlayerPause = new Button();
            btnPlayerPause.Click += btnPlayerPause_Click;
            iconPlayerPause = new Image();
            btnPlayerPlay = new Button();
            btnPlayerPlay.Click += btnPlayerPlay_Click;
            iconPlayerPlay = new Image();
            btnPlayerStop = new Button();
            btnPlayerStop.Click += btnPlayerStop_Click;
            iconPlayerStop = new Image();
            btnPlayerForward = new Button();
            iconPlayerForward = new Image();
            btnPlayerCapture = new Button();
            iconPlayerCapture = new Image();
            stackVolume = new Border();
            volSlider = new Slider();
            volSlider.ValueChanged += volSlider_ValueChanged;
            btnCapture = new Button();
            btnCapture.Click += btnCapture_Click;
            iconPlayerStop2 = new Image();
            btnCut = new Button();
            btnCut.Click += btnCut_Click;
            iconPlayerStop3 = new Image();
            stackZoom = new StackPanel();
            txtTabViewSize = new TextBlock();

            gridListview = new Grid();
            gridListview.SizeChanged += gridListview_SizeChanged;
            txtTabList = new TextBlock();
            txtTabImageCount = new TextBlock();
            btnOpenFile = new Button();
            btnOpenFile.Click += btnOpenFile_Click;
            btnOpenFolder = new Button();
            btnOpenFolder.Click += btnOpenFolder_Click;
            checkSubFolder = new CheckBox();
            btnOpenVideoDVD = new Button();
            btnOpenVideoDVD.Click += btnOpenVideoDVD_Click;

            listViewVideoFiles = new ListView();
            listViewVideoFiles.Drop += listViewVideoFiles_Drop;
            listViewVideoFiles.KeyDown += listViewVideoFiles_KeyDown;
            listViewVideoFiles.SelectionChanged += listViewVideoFiles_SelectionChanged;
            ContextMenu filesMenu = new ContextMenu();
            AddMenuItem(filesMenu, menuInformation_Click);
            AddMenuItem(filesMenu, menuOpenPath_Click);
            AddMenuItem(filesMenu, menuCut_Click);
            AddMenuItem(filesMenu, btnEditRotateLeft_Click);
            AddMenuItem(filesMenu, btnEditRotateRight_Click);
            AddMenuItem(filesMenu, menuDeleteItem_Click);
            AddMenuItem(filesMenu, menuDeleteAll_Click);
            listViewVideoFiles.ContextMenu = filesMenu;

            listViewVideoDVD = new ListView();
            listViewVideoDVD.KeyDown += listViewVideoDVD_KeyDown;
            listViewVideoDVD.SelectionChanged += listViewVideoDVD_SelectionChanged;
            ContextMenu dvdMenu = new ContextMenu();
            AddMenuItem(dvdMenu, menuDVDInformation_Click);
            AddMenuItem(dvdMenu, menuDVDOpenPath_Click);
            AddMenuItem(dvdMenu, menuCutDVDItem_Click);
            AddMenuItem(dvdMenu, btnEditRotateLeft_Click);
            AddMenuItem(dvdMenu, btnEditRotateRight_Click);
            AddMenuItem(dvdMenu, menuDVDCheckItem_Click);
            AddMenuItem(dvdMenu, menuDVDUncheckItem_Click);
            AddMenuItem(dvdMenu, menuDVDCheckAll_Click);
            AddMenuItem(dvdMenu, menuDVDUncheckAll_Click);
            AddMenuItem(dvdMenu, DVDItemDelete_Click);
            listViewVideoDVD.ContextMenu = dvdMenu;

            MainGrid = new Grid();
            txtTabOutput = new TextBlock();
            txtTabOutputSize = new TextBlock();
            btnOpenPhoto_Copy = new Button();
            btnOpenPhoto_Copy1 = new Button();
            btnOpenPhoto_Copy2 = new Button();
            btnOpenPhoto_Copy3 = new Button();
            btnOpenPhoto_Copy4 = new Button();
            settingsPanel = new WrapPanel();
            checkAutoFormat = new CheckBox();
            checkAutoFormat.Checked += checkAutoFormat_Checked;
            checkAutoFormat.Unchecked += checkAutoFormat_Unchecked;
            stackType = new StackPanel();
            comboType = new ComboBox();
            comboType.SelectionChanged += comboType_SelectionChanged;
            stackFormat = new StackPanel();
            comboFormat = new ComboBox();
            comboFormat.SelectionChanged += comboFormat_SelectionChanged;
            stackQuality = new StackPanel();
            convertQualitySlider = new Slider();
            convertQualitySlider.ValueChanged += convertQualitySlider_ValueChanged;
            btnAdvanced = new Button();
            btnAdvanced.Click += btnAdvanced_Click;
            checkEnhance = new CheckBox();
            checkEnhance.Checked += checkEnhance_Checked;
            checkEnhance.Unchecked += checkEnhance_Unchecked;
            stackEnhance = new DockPanel();
            checkAutoOptimize = new CheckBox();
            checkAutoOptimize.Checked += checkAutoOptimize_Checked;
            checkAutoOptimize.Unchecked += checkAutoOptimize_Unchecked;
            stackManuelEnhance = new DockPanel();
            checkHDR = new CheckBox();
            checkHDR.Checked += checkHDR_Checked;
            checkHDR.Unchecked += checkHDR_Unchecked;
            checkAutoColor = new CheckBox();
            checkAutoColor.Checked += checkAutoColor_Checked;
            checkAutoColor.Unchecked += checkAutoColor_Unchecked;
            enhanceQualitySlider = new Slider();
            enhanceQualitySlider.PreviewMouseLeftButtonUp += enhanceQualitySlider_PreviewMouseLeftButtonUp;
            enhanceQualitySlider.ValueChanged += enhanceQualitySlider_ValueChanged;
            enhanceQualitySlider.KeyUp += enhanceQualitySlider_KeyUp;
            rectHideOptimize = new System.Windows.Shapes.Rectangle();
            txtTabOptimize = new TextBlock();
            btnTargetPath = new Button();
            btnTargetPath.Click += btnTargetPath_Click;
            TextboxConvertPath = new TextBlock();
            btnStart = new Button();
            btnStart.Click += btnStart_Click;
            btnBuy = new Button();
            btnBuy.Click += btnBuy_Click;

            gridConvert = new Grid();
            gridConvert.IsVisibleChanged += gridConvert_IsVisibleChanged;
            txtInfoFile = new TextBlock();
            txtInfoFormat = new TextBlock();
            txtInfoOutput = new TextBlock();
            txtInfoResolution = new TextBlock();
            txtInfoQuality = new TextBlock();
            progConvertCurrent = new ProgressBar();
            progConvertAll = new ProgressBar();
            txtConvertAll = new TextBlock();
            txtConvertStatus = new TextBlock();
            btnOpenOutputPath = new Button();
            btnOpenOutputPath.Click += btnOpenOutputPath_Click;
            btnCancelConvert = new Button();
            btnCancelConvert.Click += btnCancelConvert_Click;
            btnConvertDone = new Button();
            btnConvertDone.Click += btnConvertDone_Click;
            checkBoxShutdown = new CheckBox();
            GroupSeperatorLine_Copy2 = new System.Windows.Shapes.Path();
            txtConvertStartTime = new TextBlock();
            txtConvertStopTime = new TextBlock();

            gridAdvanced = new Grid();
            gridAdvanced.IsVisibleChanged += gridAdvanced_IsVisibleChanged;
            settingsAdvancedLabel = new TextBlock();
            settingsVideoPanel = new WrapPanel();
            comboScreensize = new ComboBox();
            comboScreensize.SelectionChanged += comboChannels_SelectionChanged;
            dockSlider_Copy = new DockPanel();
            videorateSlider = new Slider();
            comboFramerate = new ComboBox();
            comboStretch = new ComboBox();
            settingsAudioPanel = new WrapPanel();
            comboChannels = new ComboBox();
            comboChannels.SelectionChanged += comboChannels_SelectionChanged;
            comboAudioBitrate = new ComboBox();
            comboSamplerate = new ComboBox();
            settingsAdvancedPanel = new WrapPanel();
            stackKeepResolution = new StackPanel();
            comboKeepResolution = new ComboBox();
            comboKeepResolution.SelectionChanged += comboKeepResolution_SelectionChanged;
            stackEnhanceMode = new StackPanel();
            comboResizeMode = new ComboBox();
            stackKeepFramerate = new StackPanel();
            comboKeepFramerate = new ComboBox();
            comboKeepFramerate.SelectionChanged += comboKeepFramerate_SelectionChanged;
            comboSplitSize = new ComboBox();
            btnSaveAdvanced = new Button();
            btnSaveAdvanced.Click += btnSaveAdvanced_Click;
            btnCancelAdvanced = new Button();
            btnCancelAdvanced.Click += btnCancelAdvanced_Click;
            GroupSeperatorLine_Copy1 = new System.Windows.Shapes.Path();
            btnDefaultSettings = new Button();
            btnDefaultSettings.Click += btnDefaultSettings_Click;

            gridCut = new Grid();
            gridCut.IsVisibleChanged += gridCut_IsVisibleChanged;
            contrCutPlayer = new controlMiniPlayer();
            playerControl_Copy = new Border();
            playerCutSlider = new Slider();
            playerCutSlider.PreviewMouseLeftButtonDown += playerCutSlider_PreviewMouseLeftButtonDown;
            playerCutSlider.PreviewMouseLeftButtonUp += playerCutSlider_PreviewMouseLeftButtonUp;
            dockPlayerButton1 = new StackPanel();
            btnPlayerCut1 = new Button();
            iconPlayerCut1 = new Image();
            btnPlayerBackward1 = new Button();
            iconPlayerBackward1 = new Image();
            btnCutPlayerPause = new Button();
            btnCutPlayerPause.Click += btnCutPlayerPause_Click;
            iconPlayerPause1 = new Image();
            btnCutPlayerPlay = new Button();
            btnCutPlayerPlay.Click += btnCutPlayerPlay_Click;
            iconPlayerPlay1 = new Image();
            btnCutPlayerStop = new Button();
            btnCutPlayerStop.Click += btnCutPlayerStop_Click;
            iconPlayerStop1 = new Image();
            btnPlayerForward1 = new Button();
            iconPlayerForward1 = new Image();
            btnPlayerCapture1 = new Button();
            iconPlayerCapture1 = new Image();
            txtCutTime = new TextBlock();
            btnSetStart = new Button();
            btnSetStart.Click += btnSetStart_Click;
            btnSetStop = new Button();
            btnSetStop.Click += btnSetStop_Click;
            tbStartTime = new TextBox();
            tbEndTime = new TextBox();
            TextboxCutDuration = new TextBox();
            tbDurationTime = new TextBlock();
            btnSaveCut = new Button();
            btnSaveCut.Click += btnSaveCut_Click;
            btnCancelCut = new Button();
            btnCancelCut.Click += btnCancelCut_Click;
            GroupSeperatorLine_Copy = new System.Windows.Shapes.Path();
            btnResetCut = new Button();
            btnResetCut.Click += btnResetCut_Click;
        }

        /// <summary>
        /// Appends a MenuItem that has only its Click handler set; no header or other property is
        /// given here. Menu position follows the order of the calls.
        /// </summary>
        private static void AddMenuItem(ContextMenu menu, RoutedEventHandler handler)
        {
            MenuItem item = new MenuItem();
            item.Click += handler;
            menu.Items.Add(item);
        }
    }
}

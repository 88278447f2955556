/*
 * Builds the whole convert-video screen in code and wires its events. A split grid holds the
 * preview area on the left, the video or DVD list on the right and the output settings across the
 * bottom. Three full-size panels for conversion progress, advanced settings and cutting sit on the
 * same root grid and cover the split grid when shown. Small static helpers build the repeated
 * pieces: grid cells, placement, icon buttons, menu items, combo items, list columns and fades.
 * The fields stay null until InitializeComponent runs, so it has to come before anything that uses
 * them. A 500 ms timer then keeps each player's position slider and time text in step while it
 * plays, and pauses that work while bPositionChanged is set.
 */
namespace VideoMizer
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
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
        /// <summary>
        /// Root of the control's content; gridConvert, gridAdvanced and gridCut are added to it
        /// after SplitGrid, so in the shared cell they draw over it when visible.
        /// </summary>
        internal Grid LayoutRoot;
        /// <summary>
        /// Row 0 holds gridPreview, the splitter and gridListview in columns 0, 1 and 2; row 1
        /// holds MainGrid across all three columns.
        /// </summary>
        internal Grid SplitGrid;
        /// <summary>
        /// Its SizeChanged handler starts the TimelineView fades stored in Resources.
        /// </summary>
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
        /// <summary>
        /// gridCompareView, gridDualView and gridSplitView share row 1 across all six columns of
        /// gridPreview, so their Visibility decides which view shows.
        /// </summary>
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
        /// <summary>
        /// Row 2 of gridPreview, holding the per-video enhance options.
        /// </summary>
        internal Grid gridWorking;
        internal Grid stackSingleEnhance;
        internal CheckBox checkEnhanceSingle;
        internal DockPanel stackEnhanceSingle;
        internal CheckBox checkHDRSingle;
        internal CheckBox checkAutoColorSingle;
        internal Grid gridSingleSlider;
        /// <summary>
        /// Range 0 to 200, since Minimum keeps its default of 0.
        /// </summary>
        internal Slider qualitySliderSingle;
        internal Border playerControl;
        /// <summary>
        /// positionTimer_Tick writes the player's position, in seconds, into Value.
        /// </summary>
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
        /// <summary>
        /// Range 0 to 200 and starts at 100.
        /// </summary>
        internal Slider volSlider;
        internal Button btnCapture;
        internal Image iconCapture;
        internal Button btnCut;
        internal Image iconCut;
        internal StackPanel stackZoom;
        internal TextBlock txtTabViewSize;
        internal Grid gridListview;
        internal TextBlock txtTabList;
        internal TextBlock txtTabImageCount;
        internal Button btnOpenFile;
        internal Button btnOpenFolder;
        internal CheckBox checkSubFolder;
        internal Button btnOpenVideoDVD;
        /// <summary>
        /// Shares row 2, columns 0 to 4, with listViewVideoDVD, which starts Hidden, so this list
        /// shows first.
        /// </summary>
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
        /// <summary>
        /// Only 0, 1 and 2 can be chosen, because snapping is on with a tick every 1 and Maximum is
        /// 2.
        /// </summary>
        internal Slider convertQualitySlider;
        internal Button btnAdvanced;
        internal CheckBox checkEnhance;
        internal DockPanel stackEnhance;
        internal CheckBox checkAutoOptimize;
        internal DockPanel stackManuelEnhance;
        internal CheckBox checkHDR;
        internal CheckBox checkAutoColor;
        internal Slider enhanceQualitySlider;
        /// <summary>
        /// Covers the same cells as settingsPanel (row 1, columns 0 to 3) and is added after it, so
        /// it draws on top.
        /// </summary>
        internal System.Windows.Shapes.Rectangle rectHideOptimize;
        internal TextBlock txtTabOptimize;
        internal Button btnTargetPath;
        internal TextBlock TextboxConvertPath;
        internal Button btnStart;
        internal Button btnBuy;
        /// <summary>
        /// Hidden at start; its two fixed 20-pixel rows hold the current and overall progress bars.
        /// </summary>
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
        /// <summary>
        /// Raises the same SelectionChanged handler as comboChannels.
        /// </summary>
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
        /// <summary>
        /// Item index follows the caption order given to AddComboItems, so index 1 is "650".
        /// </summary>
        internal ComboBox comboSplitSize;
        internal Button btnSaveAdvanced;
        internal Button btnCancelAdvanced;
        internal System.Windows.Shapes.Path GroupSeperatorLine_Copy1;
        internal Button btnDefaultSettings;
        /// <summary>
        /// Hidden at start; row 0 is the only star row, so contrCutPlayer gets all the space the
        /// other rows leave.
        /// </summary>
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
        /// <summary>
        /// Sits between btnSetStart and btnSetStop in row 3, as tbEndTime sits between btnSetStop
        /// and TextboxCutDuration.
        /// </summary>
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
        /// Started by InitializeComponent and never stopped; see positionTimer_Tick.
        /// </summary>
        private DispatcherTimer positionTimer;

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
        /// menus, so their sender may be a Button or a MenuItem. Every control is placed right
        /// after it is created; its parent already exists, since the fields are created in tree
        /// order.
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
            OuterGlowBitmapEffect glowSelect = new OuterGlowBitmapEffect();
            Resources.Add("glowSelect", glowSelect);

            LayoutRoot = new Grid();
            Content = LayoutRoot;
            SplitGrid = new Grid();
            DefineCells(SplitGrid, "*,Auto", "*,Auto,*");
            PlaceChild(LayoutRoot, SplitGrid);

            gridPreview = new Grid();
            gridPreview.SizeChanged += gridPreview_SizeChanged;
            DefineCells(gridPreview, "Auto,*,Auto,Auto,Auto", "Auto,Auto,Auto,Auto,*,Auto");
            PlaceChild(SplitGrid, gridPreview);
            txtTabView = new TextBlock();
            PlaceChild(gridPreview, txtTabView, 0, 4);

            btnViewCompare = new Button();
            btnViewCompare.Click += btnViewCompare_Click;
            btnViewCompare.PreviewMouseLeftButtonDown += btnViewCompare_PreviewMouseLeftButtonDown;
            btnViewCompare.PreviewMouseLeftButtonUp += btnViewCompare_PreviewMouseLeftButtonUp;
            btnViewCompare.Content = "Compare view";
            PlaceChild(gridPreview, btnViewCompare, 0, 0);

            btnViewDual = new Button();
            btnViewDual.Click += btnViewDual_Click;
            btnViewDual.PreviewMouseLeftButtonDown += btnViewDual_PreviewMouseLeftButtonDown;
            btnViewDual.PreviewMouseLeftButtonUp += btnViewDual_PreviewMouseLeftButtonUp;
            btnViewDual.Content = "Dual view";
            // eViewType starts as DualView.
            btnViewDual.BitmapEffect = glowSelect;
            PlaceChild(gridPreview, btnViewDual, 0, 1);

            btnViewSplit = new Button();
            btnViewSplit.Click += btnViewSplit_Click;
            btnViewSplit.Content = "Split view";
            PlaceChild(gridPreview, btnViewSplit, 0, 2);

            btnToggleCompare = new Button();
            btnToggleCompare.PreviewMouseLeftButtonDown += btnToggleCompare_PreviewMouseLeftButtonDown;
            btnToggleCompare.PreviewMouseLeftButtonUp += btnToggleCompare_PreviewMouseLeftButtonUp;
            btnToggleCompare.Content = "Show original";
            // Shown only in the compare view.
            btnToggleCompare.Visibility = Visibility.Collapsed;
            PlaceChild(gridPreview, btnToggleCompare, 0, 3);

            stackBtnZoom = new StackPanel();
            stackBtnZoom.Orientation = Orientation.Horizontal;
            PlaceChild(gridPreview, stackBtnZoom, 0, 5);
            btnViewFitSize = new Button();
            btnViewFitSize.Click += btnViewFitSize_Click;
            btnViewFitSize.Content = "Fit";
            PlaceChild(stackBtnZoom, btnViewFitSize);
            btnViewFillSize = new Button();
            btnViewFillSize.Click += btnViewFillSize_Click;
            btnViewFillSize.Content = "Fill";
            PlaceChild(stackBtnZoom, btnViewFillSize);
            btnViewFullSize = new Button();
            btnViewFullSize.Click += btnViewFullSize_Click;
            btnViewFullSize.Content = "Full size";
            PlaceChild(stackBtnZoom, btnViewFullSize);
            btnEditRotateLeft = new Button();
            btnEditRotateLeft.Click += btnEditRotateLeft_Click;
            btnEditRotateLeft.Content = "Rotate left";
            PlaceChild(stackBtnZoom, btnEditRotateLeft);
            btnEditRotateRight = new Button();
            btnEditRotateRight.Click += btnEditRotateRight_Click;
            btnEditRotateRight.Content = "Rotate right";
            PlaceChild(stackBtnZoom, btnEditRotateRight);

            gridCompareView = new Grid();
            gridCompareView.Visibility = Visibility.Collapsed;
            DefineCells(gridCompareView, "Auto,*", "");
            PlaceChild(gridPreview, gridCompareView, 1, 0, 6);
            txtCompareOriginal = new TextBlock();
            txtCompareOriginal.Text = "Original";
            txtCompareOriginal.Visibility = Visibility.Collapsed;
            PlaceChild(gridCompareView, txtCompareOriginal);
            txtCompareEnhanced = new TextBlock();
            txtCompareEnhanced.Text = "Enhanced";
            PlaceChild(gridCompareView, txtCompareEnhanced);
            borderComparePreview = new Border();
            borderComparePreview.IsVisibleChanged += borderComparePreview_IsVisibleChanged;
            PlaceChild(gridCompareView, borderComparePreview, 1, 0);
            ctrlPreviewPlayer = new controlMiniPlayer();
            borderCompareOriginal = new Border();
            borderCompareOriginal.IsVisibleChanged += borderCompareOriginal_IsVisibleChanged;
            borderCompareOriginal.Visibility = Visibility.Collapsed;
            PlaceChild(gridCompareView, borderCompareOriginal, 1, 0);
            ctrlOriginalPlayer = new controlMiniPlayer();

            gridDualView = new Grid();
            DefineCells(gridDualView, "", "*,*");
            PlaceChild(gridPreview, gridDualView, 1, 0, 6);
            borderDualPreview = new Border();
            PlaceChild(gridDualView, borderDualPreview, 0, 1);
            borderDualOriginal = new Border();
            PlaceChild(gridDualView, borderDualOriginal);
            // The players start in the dual view; the view buttons move them to the compare view
            // and back.
            borderDualPreview.Child = ctrlPreviewPlayer;
            borderDualOriginal.Child = ctrlOriginalPlayer;

            gridSplitView = new Grid();
            gridSplitView.Visibility = Visibility.Collapsed;
            DefineCells(gridSplitView, "", "*,*");
            PlaceChild(gridPreview, gridSplitView, 1, 0, 6);
            scrollSplitOriginal = new ScrollViewer();
            PlaceChild(gridSplitView, scrollSplitOriginal);
            imgSplitOriginal = new Image();
            scrollSplitOriginal.Content = imgSplitOriginal;
            scrollSplitPreview = new ScrollViewer();
            PlaceChild(gridSplitView, scrollSplitPreview, 0, 1);
            imgSplitPreview = new Image();
            scrollSplitPreview.Content = imgSplitPreview;

            gridWorking = new Grid();
            PlaceChild(gridPreview, gridWorking, 2, 0, 6);
            stackSingleEnhance = new Grid();
            DefineCells(stackSingleEnhance, "", "Auto,*");
            PlaceChild(gridWorking, stackSingleEnhance);
            checkEnhanceSingle = new CheckBox();
            checkEnhanceSingle.Checked += checkEnhanceSingle_Checked;
            checkEnhanceSingle.Unchecked += checkEnhanceSingle_Unchecked;
            checkEnhanceSingle.Content = "Enhance this video";
            PlaceChild(stackSingleEnhance, checkEnhanceSingle);
            stackEnhanceSingle = new DockPanel();
            // Shown while checkEnhanceSingle is checked, and it starts unchecked.
            stackEnhanceSingle.Visibility = Visibility.Collapsed;
            PlaceChild(stackSingleEnhance, stackEnhanceSingle, 0, 1);
            checkHDRSingle = new CheckBox();
            checkHDRSingle.Checked += checkHDRSingle_Checked;
            checkHDRSingle.Unchecked += checkHDRSingle_Unchecked;
            checkHDRSingle.Content = "HDR";
            PlaceChild(stackEnhanceSingle, checkHDRSingle);
            checkAutoColorSingle = new CheckBox();
            checkAutoColorSingle.Checked += checkAutoColorSingle_Checked;
            checkAutoColorSingle.Unchecked += checkAutoColorSingle_Unchecked;
            checkAutoColorSingle.Content = "Auto color";
            PlaceChild(stackEnhanceSingle, checkAutoColorSingle);
            gridSingleSlider = new Grid();
            PlaceChild(stackEnhanceSingle, gridSingleSlider);
            qualitySliderSingle = new Slider();
            qualitySliderSingle.ValueChanged += qualitySliderSingle_ValueChanged;
            qualitySliderSingle.PreviewMouseLeftButtonUp += qualitySliderSingle_PreviewMouseLeftButtonUp;
            qualitySliderSingle.KeyUp += qualitySliderSingle_KeyUp;
            qualitySliderSingle.Maximum = 200;
            PlaceChild(gridSingleSlider, qualitySliderSingle);

            playerControl = new Border();
            PlaceChild(gridPreview, playerControl, 3, 1, 5);
            playerSlider = new Slider();
            playerSlider.PreviewMouseLeftButtonDown += slider_PreviewMouseLeftButtonDown;
            playerSlider.PreviewMouseLeftButtonUp += slider_PreviewMouseLeftButtonUp;
            playerControl.Child = playerSlider;
            txtTime = new TextBlock();
            PlaceChild(gridPreview, txtTime, 3, 0);
            dockPlayerButton = new StackPanel();
            dockPlayerButton.Orientation = Orientation.Horizontal;
            PlaceChild(gridPreview, dockPlayerButton, 4, 0, 6);
            btnPlayerCut = new Button();
            iconPlayerCut = new Image();
            AddIconButton(dockPlayerButton, btnPlayerCut, iconPlayerCut, "Cut");
            btnPlayerBackward = new Button();
            iconPlayerBackward = new Image();
            AddIconButton(dockPlayerButton, btnPlayerBackward, iconPlayerBackward, "Backward");
            btnPlayerPause = new Button();
            btnPlayerPause.Click += btnPlayerPause_Click;
            iconPlayerPause = new Image();
            AddIconButton(dockPlayerButton, btnPlayerPause, iconPlayerPause, "Pause");
            btnPlayerPlay = new Button();
            btnPlayerPlay.Click += btnPlayerPlay_Click;
            iconPlayerPlay = new Image();
            AddIconButton(dockPlayerButton, btnPlayerPlay, iconPlayerPlay, "Play");
            btnPlayerStop = new Button();
            btnPlayerStop.Click += btnPlayerStop_Click;
            iconPlayerStop = new Image();
            AddIconButton(dockPlayerButton, btnPlayerStop, iconPlayerStop, "Stop");
            btnPlayerForward = new Button();
            iconPlayerForward = new Image();
            AddIconButton(dockPlayerButton, btnPlayerForward, iconPlayerForward, "Forward");
            btnPlayerCapture = new Button();
            iconPlayerCapture = new Image();
            AddIconButton(dockPlayerButton, btnPlayerCapture, iconPlayerCapture, "Capture");
            stackVolume = new Border();
            PlaceChild(dockPlayerButton, stackVolume);
            volSlider = new Slider();
            volSlider.ValueChanged += volSlider_ValueChanged;
            volSlider.Width = 100;
            volSlider.Maximum = 200;
            // PlayerSetVolume maps 100 to the full level.
            volSlider.Value = 100;
            stackVolume.Child = volSlider;
            btnCapture = new Button();
            btnCapture.Click += btnCapture_Click;
            iconCapture = new Image();
            AddIconButton(dockPlayerButton, btnCapture, iconCapture, "Save screenshot");
            btnCut = new Button();
            btnCut.Click += btnCut_Click;
            iconCut = new Image();
            AddIconButton(dockPlayerButton, btnCut, iconCut, "Cut video");
            stackZoom = new StackPanel();
            PlaceChild(dockPlayerButton, stackZoom);
            txtTabViewSize = new TextBlock();
            PlaceChild(stackZoom, txtTabViewSize);

            gridListview = new Grid();
            gridListview.SizeChanged += gridListview_SizeChanged;
            DefineCells(gridListview, "Auto,Auto,*", "Auto,Auto,Auto,Auto,*");
            GridSplitter splitter = new GridSplitter();
            splitter.Width = 5;
            PlaceChild(SplitGrid, splitter, 0, 1);
            PlaceChild(SplitGrid, gridListview, 0, 2);
            // The fades gridPreview_SizeChanged and gridListview_SizeChanged start, added once both
            // grids exist.
            Resources.Add("TimelineViewOut", FadeOpacity(gridPreview, 0));
            Resources.Add("TimelineViewIn", FadeOpacity(gridPreview, 1));
            Resources.Add("TimelineListOut", FadeOpacity(gridListview, 0));
            Resources.Add("TimelineListIn", FadeOpacity(gridListview, 1));
            txtTabList = new TextBlock();
            txtTabList.Text = "Videos";
            PlaceChild(gridListview, txtTabList);
            txtTabImageCount = new TextBlock();
            PlaceChild(gridListview, txtTabImageCount, 0, 1);
            btnOpenFile = new Button();
            btnOpenFile.Click += btnOpenFile_Click;
            btnOpenFile.Content = "Add files";
            PlaceChild(gridListview, btnOpenFile, 1, 0);
            btnOpenFolder = new Button();
            btnOpenFolder.Click += btnOpenFolder_Click;
            btnOpenFolder.Content = "Add folder";
            PlaceChild(gridListview, btnOpenFolder, 1, 1);
            checkSubFolder = new CheckBox();
            checkSubFolder.Content = "Include subfolders";
            PlaceChild(gridListview, checkSubFolder, 1, 2);
            btnOpenVideoDVD = new Button();
            btnOpenVideoDVD.Click += btnOpenVideoDVD_Click;
            btnOpenVideoDVD.Content = "Open DVD";
            PlaceChild(gridListview, btnOpenVideoDVD, 1, 3);

            listViewVideoFiles = new ListView();
            listViewVideoFiles.Drop += listViewVideoFiles_Drop;
            listViewVideoFiles.KeyDown += listViewVideoFiles_KeyDown;
            listViewVideoFiles.SelectionChanged += listViewVideoFiles_SelectionChanged;
            ContextMenu filesMenu = new ContextMenu();
            AddMenuItem(filesMenu, "Information", menuInformation_Click);
            AddMenuItem(filesMenu, "Open folder", menuOpenPath_Click);
            AddMenuItem(filesMenu, "Cut", menuCut_Click);
            AddMenuItem(filesMenu, "Rotate left", btnEditRotateLeft_Click);
            AddMenuItem(filesMenu, "Rotate right", btnEditRotateRight_Click);
            AddMenuItem(filesMenu, "Delete", menuDeleteItem_Click);
            AddMenuItem(filesMenu, "Delete all", menuDeleteAll_Click);
            listViewVideoFiles.ContextMenu = filesMenu;
            listViewVideoFiles.AllowDrop = true;
            listViewVideoFiles.ItemsSource = new VideoFileListData.VideoFileList();
            GridView filesView = new GridView();
            // IsChecked binds TwoWay by default, so a click on the box writes IsSelected back.
            AddColumn(filesView, "", typeof(CheckBox), CheckBox.IsCheckedProperty, "IsSelected");
            AddColumn(filesView, "Name", typeof(TextBlock), TextBlock.TextProperty, "FileName");
            AddColumn(filesView, "Duration", typeof(TextBlock), TextBlock.TextProperty, "FileDuration");
            AddColumn(filesView, "Format", typeof(TextBlock), TextBlock.TextProperty, "FileFormat");
            AddColumn(filesView, "Size", typeof(TextBlock), TextBlock.TextProperty, "FileSize");
            AddColumn(filesView, "Angle", typeof(TextBlock), TextBlock.TextProperty, "AngleString");
            AddColumn(filesView, "Cut", typeof(TextBlock), TextBlock.TextProperty, "CutString");
            listViewVideoFiles.View = filesView;
            // Rows alternate their background by their index in the list.
            Binding rowBackground = new Binding();
            rowBackground.RelativeSource = RelativeSource.Self;
            rowBackground.Converter = new BackgroundConvertor();
            Style rowStyle = new Style(typeof(ListViewItem));
            rowStyle.Setters.Add(new Setter(Control.BackgroundProperty, rowBackground));
            listViewVideoFiles.ItemContainerStyle = rowStyle;
            PlaceChild(gridListview, listViewVideoFiles, 2, 0, 5);

            listViewVideoDVD = new ListView();
            listViewVideoDVD.KeyDown += listViewVideoDVD_KeyDown;
            listViewVideoDVD.SelectionChanged += listViewVideoDVD_SelectionChanged;
            ContextMenu dvdMenu = new ContextMenu();
            AddMenuItem(dvdMenu, "Information", menuDVDInformation_Click);
            AddMenuItem(dvdMenu, "Open folder", menuDVDOpenPath_Click);
            AddMenuItem(dvdMenu, "Cut", menuCutDVDItem_Click);
            AddMenuItem(dvdMenu, "Rotate left", btnEditRotateLeft_Click);
            AddMenuItem(dvdMenu, "Rotate right", btnEditRotateRight_Click);
            AddMenuItem(dvdMenu, "Check", menuDVDCheckItem_Click);
            AddMenuItem(dvdMenu, "Uncheck", menuDVDUncheckItem_Click);
            AddMenuItem(dvdMenu, "Check all", menuDVDCheckAll_Click);
            AddMenuItem(dvdMenu, "Uncheck all", menuDVDUncheckAll_Click);
            AddMenuItem(dvdMenu, "Delete all", DVDItemDelete_Click);
            listViewVideoDVD.ContextMenu = dvdMenu;
            listViewVideoDVD.Visibility = Visibility.Hidden;
            listViewVideoDVD.ItemsSource = new VideoDVDListData.VideoDVDList();
            GridView dvdView = new GridView();
            AddColumn(dvdView, "", typeof(ContentControl), ContentControl.ContentProperty, "TitleNode").SetValue(FrameworkElement.StyleProperty, chapterStyle);
            AddColumn(dvdView, "", typeof(CheckBox), CheckBox.IsCheckedProperty, "IsSelected");
            AddColumn(dvdView, "Name", typeof(TextBlock), TextBlock.TextProperty, "FileName");
            AddColumn(dvdView, "Duration", typeof(TextBlock), TextBlock.TextProperty, "FileDuration");
            AddColumn(dvdView, "Angle", typeof(TextBlock), TextBlock.TextProperty, "AngleString");
            AddColumn(dvdView, "Cut", typeof(TextBlock), TextBlock.TextProperty, "CutString");
            listViewVideoDVD.View = dvdView;
            // Chapter rows follow their item's Visibility, which btnChapter_MouseLeftButtonUp
            // toggles.
            Style dvdRowStyle = new Style(typeof(ListViewItem), rowStyle);
            dvdRowStyle.Setters.Add(new Setter(UIElement.VisibilityProperty, new Binding("Visibility")));
            listViewVideoDVD.ItemContainerStyle = dvdRowStyle;
            PlaceChild(gridListview, listViewVideoDVD, 2, 0, 5);

            MainGrid = new Grid();
            DefineCells(MainGrid, "Auto,Auto,Auto", "Auto,*,Auto,Auto");
            PlaceChild(SplitGrid, MainGrid, 1, 0, 3);
            txtTabOutput = new TextBlock();
            PlaceChild(MainGrid, txtTabOutput);
            txtTabOutputSize = new TextBlock();
            PlaceChild(MainGrid, txtTabOutputSize, 0, 1);
            btnOpenPhoto_Copy = new Button();
            btnOpenPhoto_Copy1 = new Button();
            btnOpenPhoto_Copy2 = new Button();
            btnOpenPhoto_Copy3 = new Button();
            btnOpenPhoto_Copy4 = new Button();
            // These five have no handler, so they stay collapsed.
            foreach (Button unused in new Button[] { btnOpenPhoto_Copy, btnOpenPhoto_Copy1, btnOpenPhoto_Copy2, btnOpenPhoto_Copy3, btnOpenPhoto_Copy4 })
            {
                unused.Visibility = Visibility.Collapsed;
                PlaceChild(MainGrid, unused);
            }
            settingsPanel = new WrapPanel();
            PlaceChild(MainGrid, settingsPanel, 1, 0, 4);
            checkAutoFormat = new CheckBox();
            checkAutoFormat.Checked += checkAutoFormat_Checked;
            checkAutoFormat.Unchecked += checkAutoFormat_Unchecked;
            checkAutoFormat.Content = "Automatic format";
            PlaceChild(settingsPanel, checkAutoFormat);
            stackType = new StackPanel();
            // Shown by checkAutoFormat_Checked.
            stackType.Visibility = Visibility.Collapsed;
            PlaceChild(settingsPanel, stackType);
            comboType = new ComboBox();
            comboType.SelectionChanged += comboType_SelectionChanged;
            PlaceChild(stackType, comboType);
            stackFormat = new StackPanel();
            PlaceChild(settingsPanel, stackFormat);
            comboFormat = new ComboBox();
            comboFormat.SelectionChanged += comboFormat_SelectionChanged;
            PlaceChild(stackFormat, comboFormat);
            stackQuality = new StackPanel();
            PlaceChild(settingsPanel, stackQuality);
            convertQualitySlider = new Slider();
            convertQualitySlider.ValueChanged += convertQualitySlider_ValueChanged;
            // Snaps to 0, 1 and 2: the min, median and max entries of the profile.
            convertQualitySlider.Width = 100;
            convertQualitySlider.Maximum = 2;
            convertQualitySlider.TickFrequency = 1;
            convertQualitySlider.IsSnapToTickEnabled = true;
            PlaceChild(stackQuality, convertQualitySlider);
            btnAdvanced = new Button();
            btnAdvanced.Click += btnAdvanced_Click;
            btnAdvanced.Content = "Advanced";
            PlaceChild(settingsPanel, btnAdvanced);
            checkEnhance = new CheckBox();
            checkEnhance.Checked += checkEnhance_Checked;
            checkEnhance.Unchecked += checkEnhance_Unchecked;
            checkEnhance.Content = "Enhance";
            PlaceChild(settingsPanel, checkEnhance);
            stackEnhance = new DockPanel();
            // Shown while checkEnhance is checked, and it starts unchecked.
            stackEnhance.Visibility = Visibility.Hidden;
            PlaceChild(settingsPanel, stackEnhance);
            checkAutoOptimize = new CheckBox();
            checkAutoOptimize.Checked += checkAutoOptimize_Checked;
            checkAutoOptimize.Unchecked += checkAutoOptimize_Unchecked;
            checkAutoOptimize.Content = "Auto optimize";
            PlaceChild(stackEnhance, checkAutoOptimize);
            stackManuelEnhance = new DockPanel();
            PlaceChild(stackEnhance, stackManuelEnhance);
            checkHDR = new CheckBox();
            checkHDR.Checked += checkHDR_Checked;
            checkHDR.Unchecked += checkHDR_Unchecked;
            checkHDR.Content = "HDR";
            PlaceChild(stackManuelEnhance, checkHDR);
            checkAutoColor = new CheckBox();
            checkAutoColor.Checked += checkAutoColor_Checked;
            checkAutoColor.Unchecked += checkAutoColor_Unchecked;
            checkAutoColor.Content = "Auto color";
            PlaceChild(stackManuelEnhance, checkAutoColor);
            enhanceQualitySlider = new Slider();
            enhanceQualitySlider.PreviewMouseLeftButtonUp += enhanceQualitySlider_PreviewMouseLeftButtonUp;
            enhanceQualitySlider.ValueChanged += enhanceQualitySlider_ValueChanged;
            enhanceQualitySlider.KeyUp += enhanceQualitySlider_KeyUp;
            enhanceQualitySlider.Width = 200;
            enhanceQualitySlider.Maximum = 200;
            PlaceChild(stackManuelEnhance, enhanceQualitySlider);
            rectHideOptimize = new System.Windows.Shapes.Rectangle();
            PlaceChild(MainGrid, rectHideOptimize, 1, 0, 4);
            txtTabOptimize = new TextBlock();
            PlaceChild(MainGrid, txtTabOptimize, 0, 2, 2);
            btnTargetPath = new Button();
            btnTargetPath.Click += btnTargetPath_Click;
            btnTargetPath.Content = "Target folder";
            PlaceChild(MainGrid, btnTargetPath, 2, 0);
            TextboxConvertPath = new TextBlock();
            PlaceChild(MainGrid, TextboxConvertPath, 2, 1);
            btnStart = new Button();
            btnStart.Click += btnStart_Click;
            btnStart.Content = "Start";
            PlaceChild(MainGrid, btnStart, 2, 2);
            btnBuy = new Button();
            btnBuy.Click += btnBuy_Click;
            btnBuy.Content = "Buy now";
            PlaceChild(MainGrid, btnBuy, 2, 3);

            gridConvert = new Grid();
            gridConvert.IsVisibleChanged += gridConvert_IsVisibleChanged;
            gridConvert.Visibility = Visibility.Hidden;
            gridConvert.Background = SystemColors.WindowBrush;
            DefineCells(gridConvert, "Auto,Auto,Auto,Auto,Auto,20,20,Auto,Auto,Auto,Auto,Auto", "Auto,Auto,Auto,*");
            PlaceChild(LayoutRoot, gridConvert);
            txtInfoFile = new TextBlock();
            PlaceChild(gridConvert, txtInfoFile, 0, 0, 4);
            txtInfoFormat = new TextBlock();
            PlaceChild(gridConvert, txtInfoFormat, 1, 0, 4);
            txtInfoOutput = new TextBlock();
            PlaceChild(gridConvert, txtInfoOutput, 2, 0, 4);
            txtInfoResolution = new TextBlock();
            PlaceChild(gridConvert, txtInfoResolution, 3, 0, 4);
            txtInfoQuality = new TextBlock();
            PlaceChild(gridConvert, txtInfoQuality, 4, 0, 4);
            progConvertCurrent = new ProgressBar();
            PlaceChild(gridConvert, progConvertCurrent, 5, 0, 4);
            progConvertAll = new ProgressBar();
            PlaceChild(gridConvert, progConvertAll, 6, 0, 4);
            txtConvertAll = new TextBlock();
            PlaceChild(gridConvert, txtConvertAll, 7, 0, 4);
            txtConvertStatus = new TextBlock();
            PlaceChild(gridConvert, txtConvertStatus, 8, 0, 4);
            btnOpenOutputPath = new Button();
            btnOpenOutputPath.Click += btnOpenOutputPath_Click;
            btnOpenOutputPath.Content = "Open output folder";
            PlaceChild(gridConvert, btnOpenOutputPath, 9, 0);
            btnCancelConvert = new Button();
            btnCancelConvert.Click += btnCancelConvert_Click;
            btnCancelConvert.Content = "Cancel";
            PlaceChild(gridConvert, btnCancelConvert, 9, 1);
            btnConvertDone = new Button();
            btnConvertDone.Click += btnConvertDone_Click;
            btnConvertDone.Content = "Done";
            // Shares the cell with btnCancelConvert; only one of them is visible at a time.
            PlaceChild(gridConvert, btnConvertDone, 9, 1);
            checkBoxShutdown = new CheckBox();
            checkBoxShutdown.Content = "Shut down when finished";
            PlaceChild(gridConvert, checkBoxShutdown, 9, 2);
            GroupSeperatorLine_Copy2 = new System.Windows.Shapes.Path();
            PlaceChild(gridConvert, GroupSeperatorLine_Copy2, 10, 0, 4);
            txtConvertStartTime = new TextBlock();
            PlaceChild(gridConvert, txtConvertStartTime, 11, 0);
            txtConvertStopTime = new TextBlock();
            PlaceChild(gridConvert, txtConvertStopTime, 11, 1);

            gridAdvanced = new Grid();
            gridAdvanced.IsVisibleChanged += gridAdvanced_IsVisibleChanged;
            // Collapsed, as btnSaveAdvanced_Click and btnCancelAdvanced_Click leave it.
            gridAdvanced.Visibility = Visibility.Collapsed;
            gridAdvanced.Background = SystemColors.WindowBrush;
            DefineCells(gridAdvanced, "Auto,Auto,Auto,Auto,Auto,Auto", "Auto,Auto,Auto,*");
            PlaceChild(LayoutRoot, gridAdvanced);
            settingsAdvancedLabel = new TextBlock();
            settingsAdvancedLabel.Text = "Advanced settings";
            PlaceChild(gridAdvanced, settingsAdvancedLabel, 0, 0, 4);
            settingsVideoPanel = new WrapPanel();
            PlaceChild(gridAdvanced, settingsVideoPanel, 1, 0, 4);
            comboScreensize = new ComboBox();
            comboScreensize.SelectionChanged += comboChannels_SelectionChanged;
            PlaceChild(settingsVideoPanel, comboScreensize);
            dockSlider_Copy = new DockPanel();
            PlaceChild(settingsVideoPanel, dockSlider_Copy);
            videorateSlider = new Slider();
            videorateSlider.Width = 200;
            PlaceChild(dockSlider_Copy, videorateSlider);
            comboFramerate = new ComboBox();
            PlaceChild(settingsVideoPanel, comboFramerate);
            comboStretch = new ComboBox();
            // Index 1 stretches.
            AddComboItems(comboStretch, "Keep aspect", "Stretch");
            PlaceChild(settingsVideoPanel, comboStretch);
            settingsAudioPanel = new WrapPanel();
            PlaceChild(gridAdvanced, settingsAudioPanel, 2, 0, 4);
            comboChannels = new ComboBox();
            comboChannels.SelectionChanged += comboChannels_SelectionChanged;
            AddComboItems(comboChannels, "Mono", "Stereo");
            PlaceChild(settingsAudioPanel, comboChannels);
            comboAudioBitrate = new ComboBox();
            PlaceChild(settingsAudioPanel, comboAudioBitrate);
            comboSamplerate = new ComboBox();
            PlaceChild(settingsAudioPanel, comboSamplerate);
            settingsAdvancedPanel = new WrapPanel();
            PlaceChild(gridAdvanced, settingsAdvancedPanel, 3, 0, 4);
            stackKeepResolution = new StackPanel();
            PlaceChild(settingsAdvancedPanel, stackKeepResolution);
            comboKeepResolution = new ComboBox();
            comboKeepResolution.SelectionChanged += comboKeepResolution_SelectionChanged;
            // Index 0 keeps the source's resolution, as index 0 of comboKeepFramerate keeps its
            // frame rate.
            AddComboItems(comboKeepResolution, "Keep source resolution", "Change resolution");
            PlaceChild(stackKeepResolution, comboKeepResolution);
            stackEnhanceMode = new StackPanel();
            PlaceChild(settingsAdvancedPanel, stackEnhanceMode);
            comboResizeMode = new ComboBox();
            AddComboItems(comboResizeMode, "No", "Yes");
            PlaceChild(stackEnhanceMode, comboResizeMode);
            stackKeepFramerate = new StackPanel();
            PlaceChild(settingsAdvancedPanel, stackKeepFramerate);
            comboKeepFramerate = new ComboBox();
            comboKeepFramerate.SelectionChanged += comboKeepFramerate_SelectionChanged;
            AddComboItems(comboKeepFramerate, "Keep source frame rate", "Change frame rate");
            PlaceChild(stackKeepFramerate, comboKeepFramerate);
            comboSplitSize = new ComboBox();
            // Index 0 does not split; SetXMLVideoProfile reads the others as whole megabytes.
            AddComboItems(comboSplitSize, "No split", "650", "700", "4480");
            PlaceChild(settingsAdvancedPanel, comboSplitSize);
            btnSaveAdvanced = new Button();
            btnSaveAdvanced.Click += btnSaveAdvanced_Click;
            btnSaveAdvanced.Content = "Save";
            PlaceChild(gridAdvanced, btnSaveAdvanced, 5, 0);
            btnCancelAdvanced = new Button();
            btnCancelAdvanced.Click += btnCancelAdvanced_Click;
            btnCancelAdvanced.Content = "Cancel";
            PlaceChild(gridAdvanced, btnCancelAdvanced, 5, 1);
            GroupSeperatorLine_Copy1 = new System.Windows.Shapes.Path();
            PlaceChild(gridAdvanced, GroupSeperatorLine_Copy1, 4, 0, 4);
            btnDefaultSettings = new Button();
            btnDefaultSettings.Click += btnDefaultSettings_Click;
            btnDefaultSettings.Content = "Default settings";
            PlaceChild(gridAdvanced, btnDefaultSettings, 5, 2);

            gridCut = new Grid();
            gridCut.IsVisibleChanged += gridCut_IsVisibleChanged;
            gridCut.Visibility = Visibility.Hidden;
            gridCut.Background = SystemColors.WindowBrush;
            DefineCells(gridCut, "*,Auto,Auto,Auto,Auto,Auto", "Auto,*,Auto,*,Auto,*");
            PlaceChild(LayoutRoot, gridCut);
            contrCutPlayer = new controlMiniPlayer();
            PlaceChild(gridCut, contrCutPlayer, 0, 0, 6);
            playerControl_Copy = new Border();
            PlaceChild(gridCut, playerControl_Copy, 1, 1, 5);
            playerCutSlider = new Slider();
            playerCutSlider.PreviewMouseLeftButtonDown += playerCutSlider_PreviewMouseLeftButtonDown;
            playerCutSlider.PreviewMouseLeftButtonUp += playerCutSlider_PreviewMouseLeftButtonUp;
            playerControl_Copy.Child = playerCutSlider;
            dockPlayerButton1 = new StackPanel();
            dockPlayerButton1.Orientation = Orientation.Horizontal;
            PlaceChild(gridCut, dockPlayerButton1, 2, 0, 6);
            btnPlayerCut1 = new Button();
            iconPlayerCut1 = new Image();
            AddIconButton(dockPlayerButton1, btnPlayerCut1, iconPlayerCut1, "Cut");
            btnPlayerBackward1 = new Button();
            iconPlayerBackward1 = new Image();
            AddIconButton(dockPlayerButton1, btnPlayerBackward1, iconPlayerBackward1, "Backward");
            btnCutPlayerPause = new Button();
            btnCutPlayerPause.Click += btnCutPlayerPause_Click;
            iconPlayerPause1 = new Image();
            AddIconButton(dockPlayerButton1, btnCutPlayerPause, iconPlayerPause1, "Pause");
            btnCutPlayerPlay = new Button();
            btnCutPlayerPlay.Click += btnCutPlayerPlay_Click;
            iconPlayerPlay1 = new Image();
            AddIconButton(dockPlayerButton1, btnCutPlayerPlay, iconPlayerPlay1, "Play");
            btnCutPlayerStop = new Button();
            btnCutPlayerStop.Click += btnCutPlayerStop_Click;
            iconPlayerStop1 = new Image();
            AddIconButton(dockPlayerButton1, btnCutPlayerStop, iconPlayerStop1, "Stop");
            btnPlayerForward1 = new Button();
            iconPlayerForward1 = new Image();
            AddIconButton(dockPlayerButton1, btnPlayerForward1, iconPlayerForward1, "Forward");
            btnPlayerCapture1 = new Button();
            iconPlayerCapture1 = new Image();
            AddIconButton(dockPlayerButton1, btnPlayerCapture1, iconPlayerCapture1, "Capture");
            // The code has no split view, zoom, step, cut or capture for these to start, so they stay
            // collapsed like the btnOpenPhoto_Copy buttons.
            foreach (Button unused in new Button[] { btnViewSplit, btnViewFitSize, btnViewFillSize, btnViewFullSize, btnPlayerCut, btnPlayerBackward, btnPlayerForward, btnPlayerCapture, btnPlayerCut1, btnPlayerBackward1, btnPlayerForward1, btnPlayerCapture1 })
                unused.Visibility = Visibility.Collapsed;
            txtCutTime = new TextBlock();
            PlaceChild(gridCut, txtCutTime, 1, 0);
            btnSetStart = new Button();
            btnSetStart.Click += btnSetStart_Click;
            btnSetStart.Content = "Set start";
            PlaceChild(gridCut, btnSetStart, 3, 0);
            btnSetStop = new Button();
            btnSetStop.Click += btnSetStop_Click;
            btnSetStop.Content = "Set end";
            PlaceChild(gridCut, btnSetStop, 3, 2);
            tbStartTime = new TextBox();
            PlaceChild(gridCut, tbStartTime, 3, 1);
            tbEndTime = new TextBox();
            PlaceChild(gridCut, tbEndTime, 3, 3);
            TextboxCutDuration = new TextBox();
            PlaceChild(gridCut, TextboxCutDuration, 3, 4);
            tbDurationTime = new TextBlock();
            PlaceChild(gridCut, tbDurationTime, 3, 5);
            btnSaveCut = new Button();
            btnSaveCut.Click += btnSaveCut_Click;
            btnSaveCut.Content = "Save";
            PlaceChild(gridCut, btnSaveCut, 5, 0);
            btnCancelCut = new Button();
            btnCancelCut.Click += btnCancelCut_Click;
            btnCancelCut.Content = "Cancel";
            PlaceChild(gridCut, btnCancelCut, 5, 2);
            GroupSeperatorLine_Copy = new System.Windows.Shapes.Path();
            PlaceChild(gridCut, GroupSeperatorLine_Copy, 4, 0, 6);
            btnResetCut = new Button();
            btnResetCut.Click += btnResetCut_Click;
            btnResetCut.Content = "Reset";
            PlaceChild(gridCut, btnResetCut, 5, 4);

            positionTimer = new DispatcherTimer();
            positionTimer.Interval = TimeSpan.FromMilliseconds(500);
            positionTimer.Tick += positionTimer_Tick;
            positionTimer.Start();
        }

        /// <summary>
        /// Appends a MenuItem with the given header and Click handler. Menu position follows the
        /// order of the calls.
        /// </summary>
        private static void AddMenuItem(ContextMenu menu, string header, RoutedEventHandler handler)
        {
            // Each call builds a new MenuItem, so one handler shared by two menus, as the rotate
            // handlers are, sits on two separate items.
            MenuItem item = new MenuItem();
            item.Header = header;
            item.Click += handler;
            menu.Items.Add(item);
        }

        /// <summary>
        /// Adds a row definition for each height and a column definition for each width, written
        /// as in XAML ("Auto", "*", or pixels). An empty list adds none.
        /// </summary>
        private static void DefineCells(Grid grid, string rows, string columns)
        {
            // Reads the same text XAML accepts: "20" gives 20 pixels, "*" gives one star share and
            // "Auto" sizes to content.
            GridLengthConverter converter = new GridLengthConverter();
            // RemoveEmptyEntries turns "" into no entries, so the grid keeps one implicit row or
            // column; "Auto,*" adds exactly two rows.
            foreach (string height in rows.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                RowDefinition row = new RowDefinition();
                row.Height = (GridLength)converter.ConvertFromInvariantString(height);
                grid.RowDefinitions.Add(row);
            }
            foreach (string width in columns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ColumnDefinition column = new ColumnDefinition();
                column.Width = (GridLength)converter.ConvertFromInvariantString(width);
                grid.ColumnDefinitions.Add(column);
            }
        }

        /// <summary>
        /// Adds child to parent. The cell arguments matter only when parent is a Grid.
        /// </summary>
        private static void PlaceChild(Panel parent, UIElement child, int row = 0, int column = 0, int columnSpan = 1)
        {
            // The attached Row, Column and ColumnSpan values are set whatever the parent is;
            // panels that are not grids ignore them.
            Grid.SetRow(child, row);
            Grid.SetColumn(child, column);
            // For example, PlaceChild(gridPreview, gridCompareView, 1, 0, 6) puts the view in row
            // 1 across all six columns.
            Grid.SetColumnSpan(child, columnSpan);
            // Later children in the same cell draw over earlier ones, so the order of the calls
            // sets what covers what.
            parent.Children.Add(child);
        }

        /// <summary>
        /// The icons have no image source, so the tooltip is what names the button.
        /// </summary>
        private static void AddIconButton(Panel parent, Button button, Image icon, string toolTip)
        {
            // The Image is the button's whole content, and its field keeps a reference so its
            // source can be set later.
            button.Content = icon;
            button.ToolTip = toolTip;
            parent.Children.Add(button);
        }

        /// <summary>
        /// Adds each caption as a ComboBoxItem, whose content is what the combo's Text returns.
        /// </summary>
        private static void AddComboItems(ComboBox combo, params string[] captions)
        {
            // Items are added in argument order, so the index of each caption is its position in
            // the list.
            foreach (string caption in captions)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = caption;
                combo.Items.Add(item);
            }
        }

        /// <summary>
        /// Appends a column whose cells are a cellType element with cellProperty bound to path on
        /// the row's item, and returns the cell factory so the caller can set more on it.
        /// </summary>
        private static FrameworkElementFactory AddColumn(GridView view, string header, Type cellType, DependencyProperty cellProperty, string path)
        {
            // The factory builds a fresh cellType element for each row, and the binding path
            // resolves against that row's item.
            FrameworkElementFactory cell = new FrameworkElementFactory(cellType);
            cell.SetBinding(cellProperty, new Binding(path));
            GridViewColumn column = new GridViewColumn();
            column.Header = header;
            // Each column gets its own DataTemplate built from its own factory.
            column.CellTemplate = new DataTemplate();
            column.CellTemplate.VisualTree = cell;
            view.Columns.Add(column);
            // Returning the factory lets the DVD list attach ChapterItemStyle to its first column.
            return cell;
        }

        /// <summary>
        /// A storyboard that fades target's Opacity to opacity. The value is held once the fade
        /// ends, which the size handlers' Opacity checks rely on.
        /// </summary>
        private static Storyboard FadeOpacity(UIElement target, double opacity)
        {
            // With only a To value the fade starts from whatever Opacity is current and takes 300
            // ms, so a fade that interrupts another carries on from there.
            DoubleAnimation fade = new DoubleAnimation(opacity, new Duration(TimeSpan.FromMilliseconds(300)));
            Storyboard.SetTarget(fade, target);
            Storyboard.SetTargetProperty(fade, new PropertyPath(UIElement.OpacityProperty));
            Storyboard timeline = new Storyboard();
            timeline.Children.Add(fade);
            return timeline;
        }

        /// <summary>
        /// Moves the position slider of each playing player along and shows the position in its
        /// time text. Nothing moves while bPositionChanged marks a drag on either slider.
        /// </summary>
        private void positionTimer_Tick(object sender, EventArgs e)
        {
            // While this is true, neither slider is moved, so the timer does not overwrite a
            // position the user is dragging.
            if (bPositionChanged)
                return;

            // A paused or stopped player leaves its slider and time text where they are.
            if (ctrlPreviewPlayer.GetState() == controlMiniPlayer.ePLAY_STATE.PLAY_STATE_PLAY)
            {
                double dPosition = ctrlPreviewPlayer.GetCurrentPosistion();
                playerSlider.Value = dPosition;
                txtTime.Text = FormatTime(dPosition);
            }

            // The two players are checked separately, so both can move in the same tick.
            if (contrCutPlayer.GetState() == controlMiniPlayer.ePLAY_STATE.PLAY_STATE_PLAY)
            {
                double dPosition = contrCutPlayer.GetCurrentPosistion();
                playerCutSlider.Value = dPosition;
                txtCutTime.Text = FormatTime(dPosition);
            }
        }

        /// <summary>
        /// Formats seconds as hh:mm:ss the way CalculateValues does: the fraction is dropped and
        /// the hours are not wrapped.
        /// </summary>
        private static string FormatTime(double dSeconds)
        {
            // The cast drops the fraction: 3725.9 becomes 3725.
            int iSeconds = (int)dSeconds;
            // 3725 gives 3725 / 3600 = 1 hour, 3725 / 60 % 60 = 62 % 60 = 2 minutes and 3725 % 60
            // = 5 seconds, so 01:02:05; 90000 gives 25:00:00.
            return String.Format("{0:D2}:{1:D2}:{2:D2}", iSeconds / 3600, iSeconds / 60 % 60, iSeconds % 60);
        }
    }
}

/*
 * Holds one entry of a video or DVD list as a bindable record: file details, metadata, cut and
 * angle text, DVD title, chapter, language and subpicture choices, and per-item enhancement
 * settings. Setters store the value, and for a subset of properties they also raise
 * PropertyChanged through OnPropertyChanged so bound views refresh; the other properties change
 * silently. VideoDVDList is an observable collection of these items: it reports adds and removals,
 * while each item reports changes to its own fields.
 */
using System.Collections.ObjectModel;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace VideoDVDListData
{
    /// <summary>
    /// Every notifying setter raises PropertyChanged on each assignment, even when the new value
    /// equals the old one, since no comparison is made.
    /// </summary>
    public class VideoDVDListItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for the Visibility property, of the WPF Visibility type, so an item can be
        /// marked visible, hidden or collapsed.
        /// </summary>
        private Visibility visiblestate;

        private string filename;
        private string filelink;
        private string fileduration;
        private long lfileduration;
        private string bitrate;
        private string screensize;
        private string framerate;
        private string videorate;
        private string audiorate;

        private string node;

        private bool isselected;
        private bool isconverted;

        // meta data :
        private string title;
        private string artist;
        private string album;
        private string comment;
        private string coverlink;

        private double cutStartPosition;        // dCutStartPosition
        private double cutStopPosition;         // dCutStopPosition
        private string scut;
        private string sangle;

        // languages selection
        private int sellangindex;
        // subpictures selection
        private int selsubpindex;

        // titles and chapters in dvd..
        private int ititle;
        private int inumberofchapters;
        private int ichapter;
        private int angle;
        private long lstarttime;
        private long lduration;

        /// <summary>
        /// The four lists start empty, so their getters return a list rather than null until a
        /// setter replaces it.
        /// </summary>
        private ArrayList colLanguages = new ArrayList();
        private ArrayList colLanguageIDs = new ArrayList();
        private ArrayList colSubpictures = new ArrayList();
        private ArrayList colSubpictureIDs = new ArrayList();

        // for single conversion enhancements..
        private bool issingleselect;
        private int singleenhancevalue;
        private bool autocolorsingle;
        private bool hdrsingle;

        /// <summary>
        /// Creates an item with every field at its default (null strings, zero numbers, false
        /// flags, Visibility at its zero value Visible) and the lists empty; callers fill it in
        /// through the properties.
        /// </summary>
        public VideoDVDListItem()
        {
        }

        /// <summary>
        /// Returns the FileName value, so FileName must be set before the item is turned into text;
        /// with it unset, calling ToString on the null field fails.
        /// </summary>
        public override string ToString()
        {
            return filename.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Visibility Visibility {
            set { 
                this.visiblestate = value;
                this.OnPropertyChanged("Visibility"); }
            get { return this.visiblestate; }
        }

        public string FileName
        {
            set { 
                this.filename = value;
                this.OnPropertyChanged("FileName");
            }
            get { return this.filename; }
        }
        public string FileLink
        {
            set { 
                this.filelink = value;
                this.OnPropertyChanged("FileLink");
            }
            get { return this.filelink; }
        }
        public string FileDuration
        {
            set { 
                this.fileduration = value;
                this.OnPropertyChanged("FileDuration");
            }
            get { return this.fileduration; }
        }
        /// <summary>
        /// This and the following plain setters up to dCutStopPosition store without raising
        /// PropertyChanged, so a bound view only shows a new value when it rereads the property.
        /// </summary>
        public string FileBitrate
        {
            set { this.bitrate = value; }
            get { return this.bitrate; }
        }
        public string VideoRate
        {
            set { this.videorate = value; }
            get { return this.videorate; }
        }
        public string AudioRate
        {
            set { this.audiorate = value; }
            get { return this.audiorate; }
        }
        /// <summary>
        /// Writes lfileduration, the numeric length, which is kept apart from the FileDuration
        /// text; nothing here keeps the two in step.
        /// </summary>
        public long lDuration
        {
            set { this.lfileduration = value; }
            get { return this.lfileduration; }
        }
        public string FileScreensize
        {
            set { this.screensize = value; }
            get { return this.screensize; }
        }
        public string FileFramerate
        {
            set { this.framerate = value; }
            get { return this.framerate; }
        }
        public double dCutStartPosition
        {
            set { this.cutStartPosition = value; }
            get { return this.cutStartPosition; }
        }
        public double dCutStopPosition
        {
            set { this.cutStopPosition = value; }
            get { return this.cutStopPosition; }
        }
        public string TitleNode
        {
            set { 
                this.node = value;
                this.OnPropertyChanged("TitleNode");
            }
            get { return this.node; }
        }
        /// <summary>
        /// DVD title number; iNumberOfChapters, iChapter and lStartTime follow with notifying
        /// setters, and no check ties the chapter to the chapter count.
        /// </summary>
        public int iTitle
        {
            set { 
                this.ititle = value;
                this.OnPropertyChanged("iTitle");
            }
            get { return this.ititle; }
        }
        public int iNumberOfChapters
        {
            set { 
                this.inumberofchapters = value;
                this.OnPropertyChanged("iNumberOfChapters");
            }
            get { return this.inumberofchapters; }
        }
        public int iChapter
        {
            set { 
                this.ichapter = value;
                this.OnPropertyChanged("iChapter");
            }
            get { return this.ichapter; }
        }
        /// <summary>
        /// Stores an index only; it is not checked against ColLanguages or any other list, so the
        /// caller keeps it within range, and the same holds for iSelectedSubpicture.
        /// </summary>
        public int iSelectedLanguage
        {
            set { 
                this.sellangindex = value;
                this.OnPropertyChanged("iSelectedLanguage");
            }
            get { return this.sellangindex; }
        }
        public int iSelectedSubpicture
        {
            set { 
                this.selsubpindex = value;
                this.OnPropertyChanged("iSelectedSubpicture");
            }
            get { return this.selsubpindex; }
        }
        public long lStartTime
        {
            set { 
                this.lstarttime = value;
                this.OnPropertyChanged("lStartTime");
            }
            get { return this.lstarttime; }
        }

        public bool IsSelected
        {
            set { 
                this.isselected = value;
                this.OnPropertyChanged("IsSelected");
            }
            get { return this.isselected; }
        }

        /// <summary>
        /// IsConverted changes raise no event, unlike IsSelected just above.
        /// </summary>
        public bool IsConverted
        {
            set { this.isconverted = value; }
            get { return this.isconverted; }
        }
        
        public string MetaTitle 
        { 
            get { return this.title; }
            set { 
                this.title = value;
                this.OnPropertyChanged("MetaTitle");
            }
        }
        public string MetaArtist
        { 
            get { return this.artist; }
            set { 
                this.artist = value;
                this.OnPropertyChanged("MetaArtist");
            }
        }
        public string MetaAlbum 
        { 
            get { return this.album; }
            set { 
                this.album = value;
                this.OnPropertyChanged("MetaAlbum");
            }
        }
        public string MetaComment 
        { 
            get { return this.comment; }
            set { 
                this.comment = value;
                this.OnPropertyChanged("MetaComment");
            }
        }
        public string CoverLink
        {
            set { 
                this.coverlink = value;
                this.OnPropertyChanged("CoverLink");
            }
            get { return this.coverlink; }
        }

        /// <summary>
        /// Setting one of these list properties swaps the whole list; adding to or removing from a
        /// list is not reported, since ArrayList raises no change events and these setters notify
        /// nothing.
        /// </summary>
        public ArrayList ColLanguages
        {
            set { this.colLanguages = value; }
            get { return this.colLanguages; }
        }

        public ArrayList ColSubpictures
        {
            set { this.colSubpictures = value; }
            get { return this.colSubpictures; }
        }

        public ArrayList ColLanguageIDs
        {
            set { this.colLanguageIDs = value; }
            get { return this.colLanguageIDs; }
        }

        public ArrayList ColSubpictureIDs
        {
            set { this.colSubpictureIDs = value; }
            get { return this.colSubpictureIDs; }
        }

        /// <summary>
        /// CutString and AngleString are free text that notify on change; nothing here builds them
        /// from the numeric cut positions or from Angle.
        /// </summary>
        public string CutString
        {
            set { 
                this.scut = value;
                this.OnPropertyChanged("CutString");
            }
            get { return this.scut; }
        }
        public string AngleString
        {
            set { 
                this.sangle = value;
                this.OnPropertyChanged("AngleString");
            }
            get { return this.sangle; }
        }

        /// <summary>
        /// Of the single-conversion settings only SingleEnhanceValue notifies; IsSingleSelect,
        /// AutoColorSingle and HDRSingle change silently.
        /// </summary>
        public bool IsSingleSelect
        {
            set { this.issingleselect = value; }
            get { return this.issingleselect; }
        }
        public int SingleEnhanceValue
        {
            set { 
                this.singleenhancevalue = value;
                this.OnPropertyChanged("SingleEnhanceValue");
            }
            get { return this.singleenhancevalue; }
        }
        public bool AutoColorSingle
        {
            set { this.autocolorsingle = value; }
            get { return this.autocolorsingle; }
        }
        public bool HDRSingle
        {
            set { this.hdrsingle = value; }
            get { return this.hdrsingle; }
        }
        public int Angle
        {
            set { 
                this.angle = value;
                this.OnPropertyChanged("Angle");
            }
            get { return this.angle; }
        }

        /// <summary>
        /// Raises PropertyChanged with the given name when a handler is attached and does nothing
        /// when none is; the name must match the property's name exactly, or bindings on that
        /// property will not refresh.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null) {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(info));
            }
        }
    }


    // dvd,...
    public class VideoDVDList : ObservableCollection<VideoDVDListItem>
    {
        /// <summary>
        /// Starts empty; ObservableCollection reports each insert, removal, move and reset, while
        /// edits to an item's own fields come only through that item's PropertyChanged.
        /// </summary>
        public VideoDVDList()
        {
        }
    }
}

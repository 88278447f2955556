using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace VideoFileListData
{
	//	Class: VideoFileListItem
	//	Data object to handle file list entry
	public class VideoFileListItem : INotifyPropertyChanged
	{
		//	private properties
		private string filename;
		private string filelink;
		private string sfilesize;
		private string fileduration;
		private string fileformat;
		private string bitrate;
		private string screensize;
		private string framerate;
		private string videorate;
		private string filechannels;
		private string filesamplerate;
		private string audiorate;
		
		private bool isselected;
		private bool isconverted;

		private double cutStartPosition;
		private double cutStopPosition;

		private string scut;

		private double progressvalue;

		//	not used in dialogs
		private string title;
		private string artist;
		private string album;
		private string comment;
		private string coverlink;

		private bool issingleselect;
		private int singleenhancevalue;
		private bool autocolorsingle;
		private bool hdrsingle;
		private int angle;

		private string sangle;

		private string fileDateLastChanged;

		//	Event: PropertyChanged
		//	Notification interface, implements INotifyPropertyChanged
		//	used to communicate the chang to other classes.
		public event PropertyChangedEventHandler PropertyChanged;

		private DateTime creationtime;
		private DateTime writetime;
		private DateTime accesstime;


		//	Constructor: VideoFileListItem
		//	Standard constructor
		public VideoFileListItem()
		{
			
		}

		//	Overloaded Constructor: VideoFileListItem
		//	Sets filename and -link
		public VideoFileListItem(string name, string path, string duration)
		{
			// All other fields keep their defaults: null strings, zero numbers, false flags and
			// DateTime.MinValue times.
			filename = name;
			filelink = path;
			fileduration = duration;
		}

		//	Function: ToString
		//	overloaded ToString function
		public override string ToString()
		{
			// FileName must be set before this is called. The parameterless constructor leaves
			// filename null, and ToString on a null reference throws.
			return filename.ToString();
		}



		//	Property: FileName
		//	Gets/Sets filename
		public string FileName
		{
			get { return filename; }
			//	notification is set in every set
			set
			{
				filename = value;
				// The name passed must match the property name exactly, since listeners pick the
				// changed value by this string.
				OnPropertyChanged("FileName");
			}
		}

		//	Property: FileLink
		//	Gets/Sets path to file
		public string FileLink
		{
			get { return filelink; }
			//	notification is set in every set
			set
			{
				filelink = value;
				OnPropertyChanged("FileLink");
			}
		}

		//	Property: FileSize
		//	Gets/Sets file size
		public string FileSize
		{
			get { return sfilesize; }
			//	notification is set in every set
			set
			{
				sfilesize = value;
				OnPropertyChanged("FileSize");
			}
		}

		//	Property: FileDuration
		//	Gets/Sets file duration
		public string FileDuration
		{
			get { return fileduration; }
			//	notification is set in every set
			set
			{
				fileduration = value;
				OnPropertyChanged("FileDuration");
			}
		}

		//	Property: FileFormat
		//	Gets/Sets file format
		public string FileFormat
		{
			get { return fileformat; }
			//	notification is set in every set
			set
			{
				fileformat = value;
				OnPropertyChanged("FileFormat");
			}
		}

		//	Property: FileBitrate
		//	Gets/Sets bitrate
		public string FileBitrate
		{
			get { return bitrate; }
			// This setter raises no PropertyChanged, so a bound list does not refresh when only
			// this value changes. The same holds for VideoRate, AudioRate, FileScreensize and
			// FileFramerate.
			set
			{
				bitrate = value;
			}
		}

		//	Property: VideoRate
		//	Gets/Sets video rate
		public string VideoRate
		{
			get { return videorate; }
			set
			{
				videorate = value;
			}
		}

		//	Property: AudioRate
		//	Gets/Sets audio rate
		public string AudioRate
		{
			get { return audiorate; }
			set
			{
				audiorate = value;
			}
		}

		//	Property: FileChannels
		//	Gets/Sets channels (Stereo,5.1, -EX)
		public string FileChannels
		{
			get { return filechannels; }
			//	notification is set in every set
			set
			{
				filechannels = value;
				OnPropertyChanged("FileChannels");
			}
		}

		//	Property: FileSamplerate
		//	Gets/Sets audio sample rate (44100hz)
		public string FileSamplerate
		{
			get { return filesamplerate; }
			//	notification is set in every set
			set
			{
				filesamplerate = value;
				OnPropertyChanged("FileSamplerate");
			}
		}

		//	Property: FileScreensize
		//	Gets/Sets screen size (640X360)
		public string FileScreensize
		{
			get { return screensize; }
			set
			{
				screensize = value;
			}
		}

		//	Property: FileFramerate
		//	Gets/Sets framerate (23.98)
		public string FileFramerate
		{
			get { return framerate; }
			set
			{
				framerate = value;
			}
		}

		//	Property: IsSelected
		//	Gets/Sets IsSelected - indicates if the file is selected, used by the convert process
		public bool IsSelected
		{
			get { return isselected; }
			//	notification is set in every set
			set
			{
				isselected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		//	Property: IsConverted
		//	Gets/Sets IsConverted - indicates if the file is converted currently. Meaning the file is 
		//	used for conversion at the moment. It's problemfree to add and remove files, but editing and 
		//	converting can cause troubles.
		public bool IsConverted
		{
			get { return isconverted; }
			// No notification here either. Changing this flag alone does not refresh anything
			// bound to it.
			set { isconverted = value; }
		}

		//	Property: dCutStartPosition
		//	Gets/Sets position where the cut starts
		public double dCutStartPosition
		{
			get { return cutStartPosition; }
			// Neither cut position raises PropertyChanged, and no order between start and stop is
			// checked here.
			set { cutStartPosition = value; }
		}
		
		//	Property: dCutStopPosition
		//	Gets/Sets position where the cut stops
		public double dCutStopPosition
		{
			get { return cutStopPosition; }
			set { cutStopPosition = value; }
		}

		//	not used in dialogs:

		//	Property: MetaTitle
		//	Gets/Sets title for mp3 file
		public string MetaTitle
		{
			get { return title; }
			//	notification is set in every set
			set
			{
				title = value;
				OnPropertyChanged("MetaTitle");
			}
		}

		//	Property: MetaArtist
		//	Gets/Sets artist for mp3 file
		public string MetaArtist
		{
			get { return artist; }
			//	notification is set in every set
			set
			{
				artist = value;
				OnPropertyChanged("MetaArtist");
			}
		}

		//	Property: MetaAlbum
		//	Gets/Sets album for mp3 file
		public string MetaAlbum
		{
			get { return album; }
			//	notification is set in every set
			set
			{
				album = value;
				OnPropertyChanged("MetaAlbum");
			}
		}

		//	Property: MetaComment
		//	Gets/Sets comment for mp3 file
		public string MetaComment
		{
			get { return comment; }
			//	notification is set in every set
			set
			{
				comment = value;
				OnPropertyChanged("MetaComment");
			}
		}

		//	Property: ProgressValue
		//	Gets/Sets progressbar value for list item
		public double ProgressValue
		{
			get { return progressvalue; }
			//	notification is set in every set
			set
			{
				// The event is raised on every set, even when the value is unchanged. Frequent
				// progress updates each cause a refresh.
				progressvalue = value;
				OnPropertyChanged("ProgressValue");
			}
		}

		//	Property: CoverLink
		//	Gets/Sets link to cover for mp3 file
		public string CoverLink
		{
			get { return coverlink; }
			//	notification is set in every set
			set
			{
				coverlink = value;
				OnPropertyChanged("CoverLink");
			}
		}

		public string CutString
		{
			get { return scut; }
			//	notification is set in every set
			set
			{
				// CutString is stored apart from dCutStartPosition and dCutStopPosition. Setting
				// the cut positions neither changes this text nor raises a notification for it.
				scut = value;
				OnPropertyChanged("CutString");
			}
		}

		public string AngleString
		{
			get { return sangle; }
			//	notification is set in every set
			set
			{
				// AngleString and Angle are kept independently. Setting either one leaves the
				// other unchanged, so callers must keep both in step.
				sangle = value;
				OnPropertyChanged("AngleString");
			}
		}

		public bool IsSingleSelect
		{
			get { return issingleselect; }
			// IsSingleSelect, AutoColorSingle and HDRSingle raise no PropertyChanged; only
			// SingleEnhanceValue and Angle notify.
			set { issingleselect = value; }
		}

		public int SingleEnhanceValue
		{
			get { return singleenhancevalue; }
			set 
			{ 
				singleenhancevalue = value;
				OnPropertyChanged("SingleEnhanceValue");
			}
		}

		public bool AutoColorSingle
		{
			get { return autocolorsingle; }
			set { autocolorsingle = value; }
		}

		public bool HDRSingle
		{
			get { return hdrsingle; }
			set { hdrsingle = value; }
		}

		public int Angle
		{
			get { return angle; }
			set 
			{ 
				angle = value;
				OnPropertyChanged("Angle");
			}
		}

		public DateTime CreateTime
		{
			get { return creationtime; }
			set
			{
				creationtime = value;
				OnPropertyChanged("CreateTime");
			}
		}

		public DateTime WriteTime
		{
			get { return writetime; }
			set
			{
				writetime = value;
				OnPropertyChanged("WriteTime");
			}
		}

		public DateTime AccessTime
		{
			get { return accesstime; }
			set
			{
				accesstime = value;
				OnPropertyChanged("AccessTime");
			}
		}



		public string FileDateLastChanged
		{
			get { return fileDateLastChanged; }
			set
			{
				fileDateLastChanged = value;
				OnPropertyChanged("FileDateLastChanged");
			}
		}


		//	OnPropertyChanged
		//	PropertyChanged notification
		protected void OnPropertyChanged(string info)
		{
			// Copy the delegate to a local first, so a subscriber that detaches between the null
			// check and the call cannot leave a null to invoke. Handlers run at once, on whatever
			// thread calls the setter.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(info));
			}
		}
	}

	//	Class: VideoFileList
	//	Observable collection of VideoFileListItems, used to fill the ListView
	public class VideoFileList : ObservableCollection<VideoFileListItem>
	{
		/// <summary>
		/// Adding, removing or replacing items raises CollectionChanged. Edits to an item's fields
		/// reach listeners only through that item's own PropertyChanged.
		/// </summary>
		public VideoFileList() : base()
		{		
		}
	}
}

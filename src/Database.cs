/*
 * Loads and saves the program's settings as one XML document. The constructor deserializes a
 * Contents object from FileName and exposes its three parts as public fields. Callers change those
 * objects in place, and SaveOptions wraps the current ones back into a Contents and rewrites the
 * whole file. Options keeps each colour as an ARGB int so the XML holds a plain number, and its
 * Color properties convert on every access.
 */
using System;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;

namespace MailRadar
{
	// Options
	// what the user sets, with the defaults of dtOptions
	#region Options
	[Serializable()]
	public sealed class Options
	{
		public int MessageRetrieval = 2;
		public int RetrieveNumberOfLines = 100;
		public int BlackListColourInt = -32640;
		public int FriendsListColourInt = -8323073;
		public int NeutralColourInt = -1;
		public bool UseStatusColouring = true;
		public bool AutoMark = false;
		public bool m_Toolbar = true;
		public bool m_Friends = true;
		public bool m_Preview = true;
		public bool UseTimer = false;
		public int TimerMins = 5;
		public bool PlaySound = false;
		public string SoundFile = "none";
		public bool UseThirdPartyBlackLists = false;
		public bool ThirdPartyMarkForDeletion = false;
		public bool ThirdPartyAddToBlackList = false;
		public bool UseSpamKeywords = false;
		public bool BlacklistOnKeyWord = false;
		public bool DisplayNewAsBold = false;
		public bool DisplayNewUntilClicked = false;
		public bool LimitEmails = false;
		public int EmailLimit = 0;
		// in K; RetrieveMessages multiplies it by 1024, so the largest that fits an int
		public int LargeEmailSizeLimit = int.MaxValue / 1024;
		public int PreviewMode = 0;
		public ListViewConfiguration LVMailConfiguration = null;

		/// <summary>
		/// XmlIgnore keeps the Color view out of the XML, so only BlackListColourInt is written.
		/// This property converts on each get and set, so the two never disagree.
		/// </summary>
		[XmlIgnore()]
		public Color BlackListColour
		{
			get { return Color.FromArgb(BlackListColourInt); }
			set { BlackListColourInt = value.ToArgb(); }
		}

		[XmlIgnore()]
		public Color FriendsListColour
		{
			get { return Color.FromArgb(FriendsListColourInt); }
			set { FriendsListColourInt = value.ToArgb(); }
		}

		[XmlIgnore()]
		public Color NeutralColour
		{
			get { return Color.FromArgb(NeutralColourInt); }
			set { NeutralColourInt = value.ToArgb(); }
		}
	}
	#endregion

	// Database
	// options, accounts and licence, kept in one XML file in the start directory
	#region Database
	public sealed class Database
	{
		public const string FileName = "DBSettings.xml";

		public Options options;
		public AccountList Accounts;
		public License License;

		// The layout of the settings file
		public sealed class Contents
		{
			public Options options = new Options();
			public AccountList Accounts = new AccountList();
			public License License = new License();
		}

		// A missing or unreadable file gives the defaults
		public Database()
		{
			Contents contents;
			try
			{
				using (FileStream fs = File.OpenRead(FileName))
				{
					// XmlSerializer builds Contents and Options with their field initialisers
					// first, so a section or option absent from the file keeps its default instead
					// of becoming null.
					contents = (Contents)new XmlSerializer(typeof(Contents)).Deserialize(fs);
				}
			}
			catch (Exception)
			{
				contents = new Contents();
			}
			options = contents.options;
			Accounts = contents.Accounts;
			License = contents.License;
		}

		public void SaveOptions()
		{
			Contents contents = new Contents();
			contents.options = options;
			contents.Accounts = Accounts;
			contents.License = License;
			// File.Create truncates an existing file, and FileName is relative, so the file lands
			// in the current directory. Unlike the constructor, nothing here catches an I/O or
			// serialization failure.
			using (FileStream fs = File.Create(FileName))
			{
				new XmlSerializer(typeof(Contents)).Serialize(fs, contents);
			}
		}
	}
	#endregion
}

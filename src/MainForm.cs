/*
 * Runs the main window of a mail checker that fetches messages from the configured accounts and
 * sorts each sender into one of five groups: friend, blacklisted, listed by a third-party lookup,
 * keyword match or unclassified. The messages are shown in a coloured list with a preview pane.
 * Retrieval and deletion run on thread-pool threads queued from the toolbar handler, and every
 * change those threads make to controls is sent back to the window thread through Invoke or
 * BeginInvoke. DB holds the options and accounts, and xmlDatabase holds the friend and blacklist
 * entries and the keywords; both are saved when the window closes. A one-minute timer counts
 * toward the configured interval and then takes the same path as the Retrieve button. Changing
 * options can rebuild the mail list's columns and the status bar from scratch.
 */
namespace MailRadar
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Threading; 
	using System.Text.RegularExpressions;
	using System.Management; 
	using LWMail;
	using MailRadar.EvdaNix;

	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The preview code searches for these as substrings of a lower-cased content type, so a
		/// value such as "text/html; charset=x" still matches.
		/// </summary>
		const string html = "html";
		const string plain = "plain";
		// Scripts, event handler attributes and script addresses in a message's HTML, dropped
		// before the preview shows it so that nothing from the sender runs
		static readonly Regex messageScript = new Regex(
			@"<script\b.*?(</script\s*>|$)|(?<=<[^<>]*)(\son\w+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]*)|(java|vb)script\s*:|expression\s*\()",
			RegexOptions.IgnoreCase | RegexOptions.Singleline);

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.MenuItem menuItemMainEdit;
		private System.Windows.Forms.StatusBar statusBarMain;
		private System.Windows.Forms.MenuItem menuItemHelpAbout;
		private System.Windows.Forms.ToolBarButton toolBarButtonHelp;
		private System.Windows.Forms.TabPage tabPageBlackList;
		private System.Windows.Forms.ToolBarButton toolBarButtonViewPreview;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.ColumnHeader columnHeaderBlackListEmail;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ToolBarButton toolBarButtonHideToolbar;
		private System.Windows.Forms.ToolBarButton toolBarButtonCancel;
		private System.Windows.Forms.ToolBar toolBarMainForm;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemImportExport;
		private System.Windows.Forms.RichTextBox richTextBoxRawMessage;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuItemMainViewFriends;
		private System.Windows.Forms.MenuItem menuItemOpen;
		/// <summary>
		/// Left public, like the list views, controller and progress panel below, so code outside
		/// this form can reach these controls.
		/// </summary>
		public System.Windows.Forms.ToolBarButton toolBarDelete;
		private System.Windows.Forms.MenuItem menuItem1MainHelp;
		private System.Windows.Forms.NotifyIcon notifyIcon3;
		private LWPanel panelLeft;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ToolBarButton toolBarButtonViewFriendsBlacklist;
		private LWPanel panelBottom;
		private System.Windows.Forms.MenuItem menuItemMainViewPreview;
		private System.Windows.Forms.MenuItem menuItemMainReadMail;
		private System.Windows.Forms.ToolBarButton toolBarButtonOptions;
		private System.Windows.Forms.MenuItem menuItemMainView;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.TabPage tabPageFriends;
		private DALDAREN.lwBrowser lwBrowserMail;
		private LWPanel panelBottomPreview;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemViewToolbar;
		private System.Windows.Forms.Splitter splitterSide;
		private System.Windows.Forms.ContextMenu contextMenuNotifyIcon;
		private System.Windows.Forms.MenuItem menuItemContents;
		private System.Windows.Forms.MenuItem menuItemMainFile;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.TabControl tabControlLeft;
		private System.Windows.Forms.NotifyIcon notifyIcon2;
		private System.Windows.Forms.ToolBarButton toolBarButtonReadMail;
		/// <summary>
		/// Blacklist view; it is built with type 1, the same number xmlDatabase.ThirdParties uses
		/// for the blacklist.
		/// </summary>
		public Views.ThirdPartyListView listViewBlackList;
		/// <summary>
		/// Friends view; it is built with type 2, matching xmlDatabase.ThirdParties(2).
		/// </summary>
		public Views.ThirdPartyListView listViewFriends;
		public ApplicationEventsController applicationEventsController;
		private System.Windows.Forms.StatusBarPanel statusBarPanelBlacklistText;
		private ColourStatusBarPanel statusBarPanelBlacklistColour;
		private System.Windows.Forms.StatusBarPanel statusBarPanelFriendlistText;
		private ColourStatusBarPanel statusBarPanelFriendlistColour;
		private System.Windows.Forms.StatusBarPanel statusBarPanelSettingsInfo;
		private System.Windows.Forms.StatusBarPanel statusBarPanelItemsInfo;
		/// <summary>
		/// Passed as the state object to the read and delete workers, which cast it back to call
		/// Reset after each account.
		/// </summary>
		public StatusBarProgressPanel statusBarProgressPanel;
		private System.Windows.Forms.StatusBarPanel statusBarPanelProcessingMailInfo;
		private System.Windows.Forms.Timer timerReadMail;
		private System.Windows.Forms.Label labelRetrievalSettings;
		private LWPanel panelMail;
		public ListViewMail listViewMail;
		private System.Windows.Forms.RadioButton radioButtonPreviewRawText;
		private System.Windows.Forms.RadioButton radioButtonPreviewHtml;
		private System.Windows.Forms.RadioButton radioButtonPreviewText;
		private System.Windows.Forms.MenuItem menuItemFileExit;
		private ApplicationNotifyIcon applicationNotifyIcon;
		private FormPersistence formPersistence;
		public XmlDatabase.XMLDatabase xmlDatabase;
		/// <summary>
		/// Keyword entries, loaded at construction and reloaded after the options dialog closes;
		/// ClassifyEmail matches each entry's ToString with a case-sensitive IndexOf.
		/// </summary>
		private ArrayList keywords;
		/// <summary>
		/// Written by a worker thread before each account is read or deleted, and read by the event
		/// handlers to build the progress text.
		/// </summary>
		private string m_current_account;
		/// <summary>
		/// Cleared at the start of each retrieval and set by the first new message, so the tray
		/// blink and sound happen at most once per retrieval.
		/// </summary>
		private bool m_newMail_notified;
		/// <summary>
		/// Row to select again once deletion finishes, or -1 for none.
		/// </summary>
		private int indexOfSelectedToDelete;

		/// <summary>
		/// Each tick adds one minute in milliseconds, and the Retrieve button is simulated once the
		/// total reaches TimerMins minutes. With TimerMins 5, the fifth tick brings the count to
		/// 300000, which meets 5*60000, so the count resets to 0 and a retrieval starts.
		/// </summary>
		private void TimerEventProcessorReadMail( Object myObject, EventArgs myEventArgs )
		{
			timerReadMailCount += 60000; // add one minute

			// The status text is refreshed before the comparison. With TimerMins 5, after four
			// ticks it shows 1 min left.
			SetSettingsInfo();

			if ( timerReadMailCount >= DB.options.TimerMins*60000 )
			{
				timerReadMailCount = 0;
				ToolBarMainFormButtonClick(this, new ToolBarButtonClickEventArgs(toolBarButtonReadMail));
			}
		}

		/// <summary>
		/// Classifies every row again with the current lists and keywords, so a row's status and
		/// colour can change after it arrived; menuOptions_Click calls this once options may have
		/// changed.
		/// </summary>
		public void ColourListViewMail()
		{
			for ( int i=0;i<listViewMail.Items.Count;i++ )
			{
				listViewMail[i].Classification = ClassifyEmail(listViewMail[i].Message);
				listViewMail.UpdateStatusColumn (i);

				if ( DB.options.AutoMark )
				{
					// Marks for deletion only when AutoMark is on; with AutoMark off, existing
					// marks are left as they are.
					listViewMail.MarkItemIfBlacklisted(i);
				}

				if ( DB.options.UseStatusColouring )
				{
					listViewMail.ColourItem(i, DB.options.NeutralColour, DB.options.BlackListColour, DB.options.FriendsListColour);
				}
				else
				{
					// The single-colour overload paints the row in the plain window colour when
					// status colouring is off.
					listViewMail.ColourItem(i, SystemColors.Window);
				}
			}
		}

		private void SetSettingsInfo()
		{
			if ( DB.options.UseTimer )
			{
				// timerReadMailCount is a long, so the division rounds down: with TimerMins 10 and
				// a count of 180000 the text reads 7 mins.
				statusBarPanelSettingsInfo.Text="Auto Read is ON : Next check is in " + Convert.ToString(DB.options.TimerMins - timerReadMailCount/60000) + " mins.";
			}
			else
			{
				statusBarPanelSettingsInfo.Text="Auto Read is OFF ";
			}
		}

		/// <summary>
		/// Adds up the messages held by every account's mailbox rather than counting the list
		/// view's rows.
		/// </summary>
		private void SetItemsInfo()
		{
			int iItems=0;

			for ( int i=0;i<DB.Accounts.Count;i++ )
			{
				iItems += DB.Accounts[i].mailBox.EmailMessages.Count;
			}

			statusBarPanelItemsInfo.Text=iItems.ToString()+" Items";
		}

		/// <summary>
		/// Delegate types used to move calls from the worker threads onto the window thread through
		/// Invoke and BeginInvoke.
		/// </summary>
		private delegate void DelegateHandleNewMessage_Event ( MailRadar.EvdaNix.MailBox.MailBoxEventArgs args );
		public delegate void DelegateVoidIntParm ( int i );
		public delegate void DelegateVoidBoolParm ( bool b );
		public delegate void DelegateVoidStringParm ( string s );
		public delegate void DelegateVoidNoParms ();
		/// <summary>
		/// Matches statusBarProgressPanel.Step, which takes the current and total counts sent with
		/// a progress event.
		/// </summary>
		public delegate void ProgressDelegate ( int a, int b);

		/// <summary>
		/// Holds a status stored as an int taken from enumStatus, plus the label shown in the
		/// Status column; comparisons elsewhere cast the enum value to int.
		/// </summary>
		public struct EmailClassification
		{
			public enum enumStatus{Unconfirmed=0,Friend=1,BlackList=2,SpamCop=3,Keyword=4};
			
			public EmailClassification(int stat, string status_t)
			{
				status = stat;
				status_text = status_t;
			}

			public int status;
			public string status_text;
		}

		/// <summary>
		/// When no column layout has been saved, builds the default one and saves it, then attaches
		/// the list's menu and columns from the layout. Each entry gives a signature, whether it is
		/// visible, its display position, its header, width and alignment, and the sorter type used
		/// for that column.
		/// </summary>
		private void ConstructLVMail ()
		{
			if ( DB.options.LVMailConfiguration == null )
			{
				DB.options.LVMailConfiguration = new ListViewConfiguration();
				// The Delete column sits at position 0. HandleNewMessage embeds the check box at
				// column 1, and HandleDeleteMessage looks up the Delete position and adds one, so
				// the two agree while Delete stays at position 0.
				DB.options.LVMailConfiguration.Add ( new ListViewColumnConfiguration((int)ListViewMail.lvMailColumnSignature.Delete, true, 0, "Delete", 50, HorizontalAlignment.Center, typeof(ListViewTextSort)));
				DB.options.LVMailConfiguration.Add ( new ListViewColumnConfiguration((int)ListViewMail.lvMailColumnSignature.Size, true, 1, "Size", 50, HorizontalAlignment.Right, typeof(ListViewEmailSizeSort)));
				DB.options.LVMailConfiguration.Add ( new ListViewColumnConfiguration((int)ListViewMail.lvMailColumnSignature.Subject, true, 2, "Subject", 200, HorizontalAlignment.Left, typeof(ListViewTextSort)));
				DB.options.LVMailConfiguration.Add ( new ListViewColumnConfiguration((int)ListViewMail.lvMailColumnSignature.From, true, 3, "From", 150, HorizontalAlignment.Left, typeof(ListViewTextSort)));
				DB.options.LVMailConfiguration.Add ( new ListViewColumnConfiguration((int)ListViewMail.lvMailColumnSignature.To, true, 4, "To", 150, HorizontalAlignment.Left, typeof(ListViewTextSort)));
				DB.options.LVMailConfiguration.Add ( new ListViewColumnConfiguration((int)ListViewMail.lvMailColumnSignature.Date, true, 5, "Date", 150, HorizontalAlignment.Left, typeof(ListViewEmailDateSort)));
				// The last four columns start hidden; the user can show them later through the
				// saved configuration.
				DB.options.LVMailConfiguration.Add ( new ListViewColumnConfiguration((int)ListViewMail.lvMailColumnSignature.MessageId, false, 6, "Message Id", 150, HorizontalAlignment.Left,typeof(ListViewTextSort)));
				DB.options.LVMailConfiguration.Add ( new ListViewColumnConfiguration((int)ListViewMail.lvMailColumnSignature.ThirdPartyStatus, false, 7, "Status", 150, HorizontalAlignment.Left,typeof(ListViewTextSort)));
				DB.options.LVMailConfiguration.Add ( new ListViewColumnConfiguration((int)ListViewMail.lvMailColumnSignature.ISPSpamLevel, false, 8, "ISP Spam Level", 150, HorizontalAlignment.Left,typeof(ListViewTextSort)));
				DB.options.LVMailConfiguration.Add ( new ListViewColumnConfiguration((int)ListViewMail.lvMailColumnSignature.ISPSpamRating, false, 9, "ISP Spam Rating", 150, HorizontalAlignment.Right,typeof(ListViewSpamRatingSort)));
				DB.SaveOptions();
			}

			listViewMail.CreateMenu();
			this.listViewMail.ListViewItemSorter = null;
			DB.options.LVMailConfiguration.AddColumns(listViewMail );
			// The list keeps this configuration object, which lets menuOptions_Click call
			// RemoveColumnClick on it before the list is rebuilt.
			listViewMail.LVConfiguration=DB.options.LVMailConfiguration;

		}

		/// <summary>
		/// Created when the form's fields are set up, before the constructor body runs;
		/// menuOptions_Click replaces it with a new instance when account or display settings
		/// changed.
		/// </summary>
		Database DB = new Database();

		/// <summary>
		/// Milliseconds elapsed toward the next automatic retrieval; SetSettingsInfo and the tick
		/// handler convert it to minutes.
		/// </summary>
		long timerReadMailCount=0;
		WPlaySound sound = new WPlaySound();

		/// <summary>
		/// The order of steps matters here. The designer controls must exist before the tab pages
		/// and status bar are filled. The XML database must be open before keywords and lists are
		/// read. The mail list must have its columns before the controller is given it. Any
		/// exception shows a message box and is rethrown, so Main never runs a half-built window.
		/// </summary>
		public MainForm()
		{
			try
			{
				InitializeComponent();

				this.xmlDatabase = new XmlDatabase.XMLDatabase();
				this.xmlDatabase.Open();

				this.keywords = xmlDatabase.Keywords();

				ConstructLVMail();

				// The lists are created here, in code, and added to the designer's tab pages.
				listViewBlackList = new Views.ThirdPartyListView(1);
				this.tabPageBlackList.Controls.Add(listViewBlackList);

				listViewFriends = new Views.ThirdPartyListView(2);
				this.tabPageFriends.Controls.Add(listViewFriends);
																																  
				// The controller receives the mail list, the XML database and the two list views,
				// friends first.
				this.applicationEventsController=new ApplicationEventsController(this, listViewMail, xmlDatabase, new Views.ThirdPartyListView[] { this.listViewFriends, this.listViewBlackList });

				menuOptions.Click += new System.EventHandler(this.menuOptions_Click);
				menuItemMainReadMail.Click += new EventHandler(this.menuItemMainReadMail_Click);
				menuItemHelpAbout.Click +=new EventHandler(this.menuItemHelpAbout_Click);
				menuItemContents.Click +=new EventHandler(this.menuItemHelpContents_Click);
				menuItemMainViewFriends.Click +=new EventHandler(this.menuItemMainViewFriends_Click);
				menuItemMainViewPreview.Click +=new EventHandler(this.menuItemMainViewPreview_Click);
				menuItemViewToolbar.Click +=new EventHandler(this.menuItemViewToolbar_Click);
				// Mono's HelpProvider neither answers F1 nor opens its HelpNamespace, so F1 opens it here
				this.KeyPreview = true;
				this.KeyDown +=new KeyEventHandler(this.MainForm_KeyDown);

				listViewFriends.Load (xmlDatabase.ThirdParties(2));
				listViewBlackList.Load (xmlDatabase.ThirdParties(1));

				// The timer is started here and then disabled when UseTimer is off; its Tick
				// handler is attached further down.
				timerReadMail = new System.Windows.Forms.Timer();
				timerReadMail.Interval = 60000; // only beat once a min
				timerReadMail.Start();

				if ( DB.options.UseTimer == false ) 
				{
					timerReadMail.Enabled = false;
				} 

				statusBarPanelBlacklistText = new StatusBarPanel();
				statusBarPanelBlacklistText.BorderStyle = StatusBarPanelBorderStyle.None;
				statusBarPanelBlacklistText.Text="Blacklist";
				statusBarPanelBlacklistText.AutoSize=StatusBarPanelAutoSize.Contents;
				statusBarPanelBlacklistText.Alignment=HorizontalAlignment.Center;
				// The brushes come from the saved colours, so the small legend panels show the
				// same colours used for blacklisted and friendly rows.
				Brush blacklist_brush = new SolidBrush(DB.options.BlackListColour);
				statusBarPanelBlacklistColour = new ColourStatusBarPanel(blacklist_brush);
				statusBarPanelBlacklistColour.BorderStyle=StatusBarPanelBorderStyle.None;
				statusBarPanelBlacklistColour.AutoSize=StatusBarPanelAutoSize.None;

				statusBarPanelFriendlistText = new StatusBarPanel();
				statusBarPanelFriendlistText.BorderStyle = StatusBarPanelBorderStyle.None;
				statusBarPanelFriendlistText.Alignment=HorizontalAlignment.Center;
				statusBarPanelFriendlistText.Text="Friends";
				statusBarPanelFriendlistText.AutoSize=StatusBarPanelAutoSize.Contents;
				Brush friendlist_brush = new SolidBrush(DB.options.FriendsListColour);
				statusBarPanelFriendlistColour = new ColourStatusBarPanel(friendlist_brush);
				statusBarPanelFriendlistColour.BorderStyle=StatusBarPanelBorderStyle.None;
				statusBarPanelFriendlistColour.AutoSize=StatusBarPanelAutoSize.None;
			
				// The legend squares are sized from the status bar height plus 2 pixels.
				statusBarPanelBlacklistColour.Width=statusBarMain.Height+2;
				statusBarPanelFriendlistColour.Width=statusBarMain.Height+2;

				statusBarPanelProcessingMailInfo= new StatusBarPanel();
				statusBarPanelProcessingMailInfo.AutoSize=StatusBarPanelAutoSize.Contents;
				statusBarPanelProcessingMailInfo.BorderStyle=StatusBarPanelBorderStyle.None;

				statusBarPanelSettingsInfo= new StatusBarPanel();
				statusBarPanelSettingsInfo.Alignment=HorizontalAlignment.Center;
				statusBarPanelSettingsInfo.AutoSize=StatusBarPanelAutoSize.Contents;
				statusBarPanelSettingsInfo.BorderStyle=StatusBarPanelBorderStyle.Sunken;

				statusBarPanelItemsInfo= new StatusBarPanel();
				statusBarPanelItemsInfo.Alignment=HorizontalAlignment.Center;
				statusBarPanelItemsInfo.AutoSize=StatusBarPanelAutoSize.Contents;
				statusBarPanelItemsInfo.BorderStyle=StatusBarPanelBorderStyle.Sunken;
				statusBarPanelItemsInfo.Text="0 Items";

				statusBarProgressPanel=new StatusBarProgressPanel();
				statusBarProgressPanel.AnimationStyle = ProgressDisplayStyle.LeftToRight;
				statusBarProgressPanel.AnimationTick = TimeSpan.Parse("00:00:00.5000000");
				statusBarProgressPanel.EndPoint = 100;
				statusBarProgressPanel.ProgressPosition = 0;
				statusBarProgressPanel.ShowText = false;
				statusBarProgressPanel.StartPoint = 0;
				statusBarProgressPanel.StepSize = 1;
				statusBarProgressPanel.TextFont = new System.Drawing.Font("Arial", 8F);
				statusBarProgressPanel.AutoSize=StatusBarPanelAutoSize.Spring;
				statusBarProgressPanel.BorderStyle=StatusBarPanelBorderStyle.None;

				// Panels are added in a fixed order: the item count, then the optional colour
				// legend, the settings text, the processing text and the progress bar.
				// menuOptions_Click rebuilds them in the same order.
				statusBarMain.Panels.Add(statusBarPanelItemsInfo);

				if  ( DB.options.UseStatusColouring )
				{
					statusBarMain.Panels.Add(statusBarPanelBlacklistText);
					statusBarMain.Panels.Add(statusBarPanelBlacklistColour);
					statusBarMain.Panels.Add(statusBarPanelFriendlistText);
					statusBarMain.Panels.Add(statusBarPanelFriendlistColour);
					// Init is called only after the colour panels have been added to the status
					// bar.
					statusBarPanelBlacklistColour.Init();
					statusBarPanelFriendlistColour.Init();
				}
				statusBarMain.Panels.Add(statusBarPanelSettingsInfo);
				statusBarMain.Panels.Add(statusBarPanelProcessingMailInfo);
				statusBarMain.Panels.Add(statusBarProgressPanel);

				SetSettingsInfo();

				// The settings key includes the product version, so each version restores its own
				// saved window layout.
				formPersistence = new FormPersistence(this,"MailRadar"+Application.ProductVersion.ToString()+"\\Settings");

				// The saved options set the View menu checks, and the checks then decide which
				// panes are visible; AppClosing writes the checks back into the options.
				menuItemMainViewFriends.Checked = DB.options.m_Friends;
				if ( menuItemMainViewFriends.Checked )
				{
					splitterSide.Show();
					panelLeft.Show();
				}
				else
				{
					splitterSide.Hide();
					panelLeft.Hide();
				}

				menuItemMainViewPreview.Checked = DB.options.m_Preview;
				if ( menuItemMainViewPreview.Checked )
				{
					splitter1.Show();
					panelBottom.Show();
				}
				else
				{
					splitter1.Hide();
					panelBottom.Hide();
				}

				menuItemViewToolbar.Checked = DB.options.m_Toolbar;
				if ( menuItemViewToolbar.Checked )
				{
					toolBarMainForm.Show();
				}
				else
				{
					toolBarMainForm.Hide();
				}

				this.Closing +=new System.ComponentModel.CancelEventHandler(this.AppClosing);
				timerReadMail.Tick +=new EventHandler(TimerEventProcessorReadMail);

				// The browser is given an empty document before its navigation and completion
				// handlers are attached.
				lwBrowserMail.StartWithEmptyDocument ();

				// LwBrowserMailBeforeNavigate2 cancels every navigation, so links in a previewed
				// message do not load pages.
				lwBrowserMail.BeforeNavigate2 +=new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this.LwBrowserMailBeforeNavigate2);
				lwBrowserMail.DocumentComplete +=new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.LwBrowserMailDocumentComplete);

				applicationNotifyIcon = new ApplicationNotifyIcon (this, notifyIcon1, notifyIcon2, notifyIcon3, "Mail Radar");

				labelRetrievalSettings.Text = MailBox.MessageRetrievalString ( DB.options.MessageRetrieval, DB.options.RetrieveNumberOfLines );

				// Saved window placement is restored only after all controls and panels exist.
				formPersistence.RestoreAll();

				// Setting Checked raises CheckedChanged, which stores the mode again and refreshes
				// the preview; that refresh returns at once when no row is selected. If the saved
				// mode matches none of the three, no button is checked and the preview uses the
				// HTML path.
				if ( DB.options.PreviewMode == (int)LWMail.EmailAccount.enumPreviewMode.HTML )
				{
					radioButtonPreviewHtml.Checked=true;
				}
				else if ( DB.options.PreviewMode == (int)LWMail.EmailAccount.enumPreviewMode.TEXT )
				{
					radioButtonPreviewText.Checked=true;
				}
				else if ( DB.options.PreviewMode == (int)LWMail.EmailAccount.enumPreviewMode.RAWTEXT )
				{
					radioButtonPreviewRawText.Checked=true;
				}


			} 
			catch( Exception loadExp)
			{
				// Shows the outer message, then the inner exception's message and source when
				// there is one.
				MessageBox.Show ( loadExp.Message, "Error");
				if ( loadExp.InnerException != null )
				{
					MessageBox.Show(loadExp.InnerException.Message, "Inner Error: Source: " + loadExp.InnerException.Source );
				}
				// A half-built window is not run
				throw;
			}
		}


		/// <summary>
		/// Saves the friend and blacklist data, copies the three View menu checks into the options,
		/// then saves the options. The close itself is never cancelled.
		/// </summary>
		private void AppClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			xmlDatabase.Save();

			DB.options.m_Friends=menuItemMainViewFriends.Checked;
			DB.options.m_Preview=menuItemMainViewPreview.Checked;
			DB.options.m_Toolbar=menuItemViewToolbar.Checked;

			DB.SaveOptions();
		}

		/// <summary>
		/// A single-threaded apartment is required by Windows Forms and by the ActiveX browser
		/// control used for the preview.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			try
			{
				// Queries WMI for processes with this executable's name. The count includes the
				// current process, so more than one means another copy is already running.
				ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Process WHERE Name='MailRadar.exe'");
	        
				if ( searcher.Get().Count > 1)
				{
					System.Windows.Forms.MessageBox.Show(ProgramName.Name + " is already running", "");
				}
				else
				{
					// The working directory is moved to the executable's folder so that relative
					// paths such as MailRadar.chm resolve there.
					System.IO.Directory.SetCurrentDirectory(Application.StartupPath);
					System.Windows.Forms.Application.Run(new MainForm() );
				}

			}
			catch ( Exception exp )
			{
				// Also catches the exception the constructor rethrows, after the constructor has
				// already shown its own message boxes.
				MessageBox.Show ( exp.Message, "Error");
			}
		}

		/// <summary>
		/// Designer layout of the fixed controls; the lists, status bar panels and timer are added
		/// later by the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.toolBarButtonReadMail = new System.Windows.Forms.ToolBarButton();
			this.notifyIcon2 = new System.Windows.Forms.NotifyIcon(this.components);
			this.tabControlLeft = new System.Windows.Forms.TabControl();
			this.tabPageFriends = new System.Windows.Forms.TabPage();
			this.tabPageBlackList = new System.Windows.Forms.TabPage();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.menuItemMainFile = new System.Windows.Forms.MenuItem();
			this.menuItemMainReadMail = new System.Windows.Forms.MenuItem();
			this.menuItemImportExport = new System.Windows.Forms.MenuItem();
			this.menuItemFileExit = new System.Windows.Forms.MenuItem();
			this.menuItemContents = new System.Windows.Forms.MenuItem();
			this.contextMenuNotifyIcon = new System.Windows.Forms.ContextMenu();
			this.menuItemOpen = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.splitterSide = new System.Windows.Forms.Splitter();
			this.menuItemViewToolbar = new System.Windows.Forms.MenuItem();
			this.panelBottomPreview = new LWPanel();
			this.radioButtonPreviewRawText = new System.Windows.Forms.RadioButton();
			this.radioButtonPreviewText = new System.Windows.Forms.RadioButton();
			this.radioButtonPreviewHtml = new System.Windows.Forms.RadioButton();
			this.labelRetrievalSettings = new System.Windows.Forms.Label();
			this.lwBrowserMail = new DALDAREN.lwBrowser();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.menuItemMainView = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuItemMainViewFriends = new System.Windows.Forms.MenuItem();
			this.menuItemMainViewPreview = new System.Windows.Forms.MenuItem();
			this.toolBarButtonOptions = new System.Windows.Forms.ToolBarButton();
			this.panelBottom = new LWPanel();
			this.richTextBoxRawMessage = new System.Windows.Forms.RichTextBox();
			this.toolBarButtonViewFriendsBlacklist = new System.Windows.Forms.ToolBarButton();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.panelLeft = new LWPanel();
			this.notifyIcon3 = new System.Windows.Forms.NotifyIcon(this.components);
			this.menuItem1MainHelp = new System.Windows.Forms.MenuItem();
			this.menuItemHelpAbout = new System.Windows.Forms.MenuItem();
			this.toolBarDelete = new System.Windows.Forms.ToolBarButton();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemMainEdit = new System.Windows.Forms.MenuItem();
			this.toolBarMainForm = new System.Windows.Forms.ToolBar();
			this.toolBarButtonCancel = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonHideToolbar = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonViewPreview = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonHelp = new System.Windows.Forms.ToolBarButton();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.columnHeaderBlackListEmail = new System.Windows.Forms.ColumnHeader();
			this.statusBarMain = new System.Windows.Forms.StatusBar();
			this.panelMail = new LWPanel();
			this.listViewMail = new ListViewMail();
			this.tabControlLeft.SuspendLayout();
			this.panelBottomPreview.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.lwBrowserMail)).BeginInit();
			this.panelBottom.SuspendLayout();
			this.panelLeft.SuspendLayout();
			this.panelMail.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBarButtonReadMail
			// 
			this.toolBarButtonReadMail.ImageIndex = 0;
			this.toolBarButtonReadMail.Tag = "tagReadMail";
			this.toolBarButtonReadMail.Text = "Retrieve";
			this.toolBarButtonReadMail.ToolTipText = "Retrieve messages for all configured email accounts.";
			// 
			// notifyIcon2
			// 
			this.notifyIcon2.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon2.Icon")));
			this.notifyIcon2.Text = "notifyIcon2";
			// 
			// tabControlLeft
			// 
			this.tabControlLeft.Controls.Add(this.tabPageFriends);
			this.tabControlLeft.Controls.Add(this.tabPageBlackList);
			this.tabControlLeft.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tabControlLeft.Location = new System.Drawing.Point(3, 25);
			this.tabControlLeft.Name = "tabControlLeft";
			this.tabControlLeft.SelectedIndex = 0;
			this.tabControlLeft.Size = new System.Drawing.Size(138, 367);
			this.tabControlLeft.TabIndex = 0;
			// 
			// tabPageFriends
			// 
			this.tabPageFriends.Location = new System.Drawing.Point(4, 22);
			this.tabPageFriends.Name = "tabPageFriends";
			this.tabPageFriends.Size = new System.Drawing.Size(130, 341);
			this.tabPageFriends.TabIndex = 0;
			this.tabPageFriends.Text = "Friends";
			// 
			// tabPageBlackList
			// 
			this.tabPageBlackList.Location = new System.Drawing.Point(4, 22);
			this.tabPageBlackList.Name = "tabPageBlackList";
			this.tabPageBlackList.Size = new System.Drawing.Size(130, 341);
			this.tabPageBlackList.TabIndex = 1;
			this.tabPageBlackList.Text = "Blacklist";
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "notifyIcon1";
			// 
			// menuItemMainFile
			// 
			this.menuItemMainFile.Index = 0;
			this.menuItemMainFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuItemMainReadMail,
																							 this.menuItemImportExport,
																							 this.menuItemFileExit});
			this.menuItemMainFile.Text = "&File";
			// 
			// menuItemMainReadMail
			// 
			this.menuItemMainReadMail.Index = 0;
			this.menuItemMainReadMail.Text = "Retrieve Email";
			// 
			// menuItemImportExport
			// 
			this.menuItemImportExport.Enabled = false;
			this.menuItemImportExport.Index = 1;
			this.menuItemImportExport.Text = "Import / Export";
			this.menuItemImportExport.Visible = false;
			// 
			// menuItemFileExit
			// 
			this.menuItemFileExit.Index = 2;
			this.menuItemFileExit.Text = "Exit";
			this.menuItemFileExit.Click += new System.EventHandler(this.menuItemFileExit_Click);
			// 
			// menuItemContents
			// 
			this.menuItemContents.Index = 0;
			this.menuItemContents.Text = "Contents";
			// 
			// contextMenuNotifyIcon
			// 
			this.contextMenuNotifyIcon.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								  this.menuItemOpen,
																								  this.menuItem2,
																								  this.menuItemExit});
			// 
			// menuItemOpen
			// 
			this.menuItemOpen.Index = 0;
			this.menuItemOpen.Text = "Open";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 2;
			this.menuItemExit.Text = "Exit";
			// 
			// splitterSide
			// 
			this.splitterSide.BackColor = System.Drawing.SystemColors.Control;
			this.splitterSide.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitterSide.Location = new System.Drawing.Point(147, 42);
			this.splitterSide.Name = "splitterSide";
			this.splitterSide.Size = new System.Drawing.Size(3, 395);
			this.splitterSide.TabIndex = 11;
			this.splitterSide.TabStop = false;
			// 
			// menuItemViewToolbar
			// 
			this.menuItemViewToolbar.Checked = true;
			this.menuItemViewToolbar.Index = 3;
			this.menuItemViewToolbar.Text = "Toolbar";
			// 
			// panelBottomPreview
			// 
			this.panelBottomPreview.Border = true;
			this.panelBottomPreview.BorderColor = System.Drawing.Color.Transparent;
			this.panelBottomPreview.BorderWidth = 1;
			this.panelBottomPreview.Caption = false;
			this.panelBottomPreview.CaptionBeginColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(225)), ((System.Byte)(155)));
			this.panelBottomPreview.CaptionEndColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(165)), ((System.Byte)(78)));
			this.panelBottomPreview.CaptionGradientDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelBottomPreview.CaptionHeight = 0;
			this.panelBottomPreview.CaptionText = "Panel";
			this.panelBottomPreview.CaptionTextAlignment = System.Drawing.StringAlignment.Near;
			this.panelBottomPreview.CaptionTextColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.panelBottomPreview.Controls.Add(this.radioButtonPreviewRawText);
			this.panelBottomPreview.Controls.Add(this.radioButtonPreviewText);
			this.panelBottomPreview.Controls.Add(this.radioButtonPreviewHtml);
			this.panelBottomPreview.Controls.Add(this.labelRetrievalSettings);
			this.panelBottomPreview.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelBottomPreview.DockPadding.Left = 5;
			this.panelBottomPreview.GradientDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelBottomPreview.GradientEnd = System.Drawing.SystemColors.InactiveCaptionText;
			this.panelBottomPreview.GradientStart = System.Drawing.SystemColors.InactiveCaptionText;
			this.panelBottomPreview.IconVisible = false;
			this.panelBottomPreview.Location = new System.Drawing.Point(3, 25);
			this.panelBottomPreview.Name = "panelBottomPreview";
			this.panelBottomPreview.PanelIcon = null;
			this.panelBottomPreview.Size = new System.Drawing.Size(597, 20);
			this.panelBottomPreview.Style = LWPanel.lwBorderStyle.Single;
			this.panelBottomPreview.TabIndex = 4;
			this.panelBottomPreview.Text = "Form1";
			this.panelBottomPreview.TextAntialias = true;
			// 
			// radioButtonPreviewRawText
			// 
			this.radioButtonPreviewRawText.BackColor = System.Drawing.Color.Transparent;
			this.radioButtonPreviewRawText.Dock = System.Windows.Forms.DockStyle.Left;
			this.radioButtonPreviewRawText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.radioButtonPreviewRawText.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.radioButtonPreviewRawText.Location = new System.Drawing.Point(109, 0);
			this.radioButtonPreviewRawText.Name = "radioButtonPreviewRawText";
			this.radioButtonPreviewRawText.Size = new System.Drawing.Size(107, 20);
			this.radioButtonPreviewRawText.TabIndex = 2;
			this.radioButtonPreviewRawText.Text = "Raw Message";
			this.radioButtonPreviewRawText.CheckedChanged += new System.EventHandler(this.radioButtonPreviewRawText_CheckedChanged);
			// 
			// radioButtonPreviewText
			// 
			this.radioButtonPreviewText.BackColor = System.Drawing.Color.Transparent;
			this.radioButtonPreviewText.Dock = System.Windows.Forms.DockStyle.Left;
			this.radioButtonPreviewText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.radioButtonPreviewText.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.radioButtonPreviewText.Location = new System.Drawing.Point(53, 0);
			this.radioButtonPreviewText.Name = "radioButtonPreviewText";
			this.radioButtonPreviewText.Size = new System.Drawing.Size(56, 20);
			this.radioButtonPreviewText.TabIndex = 0;
			this.radioButtonPreviewText.Text = "Text";
			this.radioButtonPreviewText.CheckedChanged += new System.EventHandler(this.radioButtonPreviewText_CheckedChanged);
			// 
			// radioButtonPreviewHtml
			// 
			this.radioButtonPreviewHtml.BackColor = System.Drawing.Color.Transparent;
			this.radioButtonPreviewHtml.Dock = System.Windows.Forms.DockStyle.Left;
			this.radioButtonPreviewHtml.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.radioButtonPreviewHtml.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.radioButtonPreviewHtml.Location = new System.Drawing.Point(5, 0);
			this.radioButtonPreviewHtml.Name = "radioButtonPreviewHtml";
			this.radioButtonPreviewHtml.Size = new System.Drawing.Size(48, 20);
			this.radioButtonPreviewHtml.TabIndex = 2;
			this.radioButtonPreviewHtml.Text = "Html";
			this.radioButtonPreviewHtml.CheckedChanged += new System.EventHandler(this.radioButtonPreviewHtml_CheckedChanged);
			// 
			// labelRetrievalSettings
			// 
			this.labelRetrievalSettings.BackColor = System.Drawing.Color.Transparent;
			this.labelRetrievalSettings.Dock = System.Windows.Forms.DockStyle.Right;
			this.labelRetrievalSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelRetrievalSettings.Location = new System.Drawing.Point(285, 0);
			this.labelRetrievalSettings.Name = "labelRetrievalSettings";
			this.labelRetrievalSettings.Size = new System.Drawing.Size(312, 20);
			this.labelRetrievalSettings.TabIndex = 1;
			this.labelRetrievalSettings.Text = "so we can see it in design view";
			this.labelRetrievalSettings.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lwBrowserMail
			// 
			this.lwBrowserMail.ContainingControl = this;
			this.lwBrowserMail.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lwBrowserMail.Enabled = true;
			this.lwBrowserMail.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.lwBrowserMail.Location = new System.Drawing.Point(3, 45);
			this.lwBrowserMail.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("lwBrowserMail.OcxState")));
			this.lwBrowserMail.Size = new System.Drawing.Size(597, 160);
			this.lwBrowserMail.TabIndex = 3;
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "MailRadar.chm";
			// 
			// menuItemMainView
			// 
			this.menuItemMainView.Index = 2;
			this.menuItemMainView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuOptions,
																							 this.menuItemMainViewFriends,
																							 this.menuItemMainViewPreview,
																							 this.menuItemViewToolbar});
			this.menuItemMainView.Text = "&View";
			// 
			// menuOptions
			// 
			this.menuOptions.Index = 0;
			this.menuOptions.Text = "Options";
			// 
			// menuItemMainViewFriends
			// 
			this.menuItemMainViewFriends.Checked = true;
			this.menuItemMainViewFriends.Index = 1;
			this.menuItemMainViewFriends.Text = "Friends/Blacklist";
			// 
			// menuItemMainViewPreview
			// 
			this.menuItemMainViewPreview.Checked = true;
			this.menuItemMainViewPreview.Index = 2;
			this.menuItemMainViewPreview.Text = "Preview";
			// 
			// toolBarButtonOptions
			// 
			this.toolBarButtonOptions.ImageIndex = 3;
			this.toolBarButtonOptions.Tag = "tagOptions";
			this.toolBarButtonOptions.Text = "Options";
			this.toolBarButtonOptions.ToolTipText = "Display Options";
			// 
			// panelBottom
			// 
			this.panelBottom.BackColor = System.Drawing.SystemColors.Control;
			this.panelBottom.Border = true;
			this.panelBottom.BorderColor = System.Drawing.SystemColors.InactiveCaption;
			this.panelBottom.BorderWidth = 1;
			this.panelBottom.Caption = true;
			this.panelBottom.CaptionBeginColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.panelBottom.CaptionEndColor = System.Drawing.SystemColors.InactiveCaption;
			this.panelBottom.CaptionGradientDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelBottom.CaptionHeight = 24;
			this.panelBottom.CaptionText = "Preview";
			this.panelBottom.CaptionTextAlignment = System.Drawing.StringAlignment.Center;
			this.panelBottom.CaptionTextColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.panelBottom.Controls.Add(this.lwBrowserMail);
			this.panelBottom.Controls.Add(this.richTextBoxRawMessage);
			this.panelBottom.Controls.Add(this.panelBottomPreview);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.DockPadding.Bottom = 3;
			this.panelBottom.DockPadding.Left = 3;
			this.panelBottom.DockPadding.Right = 3;
			this.panelBottom.DockPadding.Top = 25;
			this.panelBottom.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.panelBottom.GradientDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelBottom.GradientEnd = System.Drawing.SystemColors.InactiveCaption;
			this.panelBottom.GradientStart = System.Drawing.SystemColors.InactiveCaptionText;
			this.panelBottom.IconVisible = false;
			this.panelBottom.Location = new System.Drawing.Point(150, 229);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.PanelIcon = null;
			this.panelBottom.Size = new System.Drawing.Size(603, 208);
			this.panelBottom.Style = LWPanel.lwBorderStyle.Single;
			this.panelBottom.TabIndex = 7;
			this.panelBottom.TextAntialias = true;
			// 
			// richTextBoxRawMessage
			// 
			this.richTextBoxRawMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBoxRawMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBoxRawMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.richTextBoxRawMessage.Location = new System.Drawing.Point(3, 45);
			this.richTextBoxRawMessage.Name = "richTextBoxRawMessage";
			this.richTextBoxRawMessage.Size = new System.Drawing.Size(597, 160);
			this.richTextBoxRawMessage.TabIndex = 5;
			this.richTextBoxRawMessage.Text = "";
			this.richTextBoxRawMessage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RichTextBoxRawMessageKeyDown);
			this.richTextBoxRawMessage.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.RichTextBoxRawMessageKeyPress);
			// 
			// toolBarButtonViewFriendsBlacklist
			// 
			this.toolBarButtonViewFriendsBlacklist.ImageIndex = 5;
			this.toolBarButtonViewFriendsBlacklist.Tag = "tagFriends";
			this.toolBarButtonViewFriendsBlacklist.Text = "F/B list";
			this.toolBarButtonViewFriendsBlacklist.ToolTipText = "Show/Hide Friends and Blacklist";
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.Control;
			this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(150, 226);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(603, 3);
			this.splitter1.TabIndex = 8;
			this.splitter1.TabStop = false;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panelLeft
			// 
			this.panelLeft.BackColor = System.Drawing.SystemColors.Control;
			this.panelLeft.Border = true;
			this.panelLeft.BorderColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.panelLeft.BorderWidth = 1;
			this.panelLeft.Caption = true;
			this.panelLeft.CaptionBeginColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.panelLeft.CaptionEndColor = System.Drawing.SystemColors.InactiveCaption;
			this.panelLeft.CaptionGradientDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelLeft.CaptionHeight = 24;
			this.panelLeft.CaptionText = "Lists";
			this.panelLeft.CaptionTextAlignment = System.Drawing.StringAlignment.Center;
			this.panelLeft.CaptionTextColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.panelLeft.Controls.Add(this.tabControlLeft);
			this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelLeft.DockPadding.Bottom = 3;
			this.panelLeft.DockPadding.Left = 3;
			this.panelLeft.DockPadding.Right = 3;
			this.panelLeft.DockPadding.Top = 25;
			this.panelLeft.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.panelLeft.GradientDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelLeft.GradientEnd = System.Drawing.SystemColors.InactiveCaption;
			this.panelLeft.GradientStart = System.Drawing.SystemColors.InactiveCaptionText;
			this.panelLeft.IconVisible = false;
			this.panelLeft.Location = new System.Drawing.Point(3, 42);
			this.panelLeft.Name = "panelLeft";
			this.panelLeft.PanelIcon = null;
			this.panelLeft.Size = new System.Drawing.Size(144, 395);
			this.panelLeft.Style = LWPanel.lwBorderStyle.Single;
			this.panelLeft.TabIndex = 5;
			this.panelLeft.TextAntialias = true;
			this.panelLeft.Paint += new System.Windows.Forms.PaintEventHandler(this.panelLeft_Paint);
			// 
			// notifyIcon3
			// 
			this.notifyIcon3.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon3.Icon")));
			this.notifyIcon3.Text = "notifyIcon3";
			// 
			// menuItem1MainHelp
			// 
			this.menuItem1MainHelp.Index = 3;
			this.menuItem1MainHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.menuItemContents,
																							  this.menuItemHelpAbout});
			this.menuItem1MainHelp.Text = "&Help";
			// 
			// menuItemHelpAbout
			// 
			this.menuItemHelpAbout.Index = 1;
			this.menuItemHelpAbout.Text = "About";
			// 
			// toolBarDelete
			// 
			this.toolBarDelete.Enabled = false;
			this.toolBarDelete.ImageIndex = 1;
			this.toolBarDelete.Tag = "tagDelete";
			this.toolBarDelete.Text = "Delete";
			this.toolBarDelete.ToolTipText = "Delete marked emails";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemMainFile,
																					  this.menuItemMainEdit,
																					  this.menuItemMainView,
																					  this.menuItem1MainHelp});
			// 
			// menuItemMainEdit
			// 
			this.menuItemMainEdit.Index = 1;
			this.menuItemMainEdit.Text = "&Edit";
			this.menuItemMainEdit.Visible = false;
			// 
			// toolBarMainForm
			// 
			this.toolBarMainForm.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarMainForm.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							   this.toolBarButtonReadMail,
																							   this.toolBarDelete,
																							   this.toolBarButtonCancel,
																							   this.toolBarButton1,
																							   this.toolBarButtonHideToolbar,
																							   this.toolBarButtonOptions,
																							   this.toolBarButtonViewFriendsBlacklist,
																							   this.toolBarButtonViewPreview,
																							   this.toolBarButtonHelp});
			this.toolBarMainForm.ButtonSize = new System.Drawing.Size(68, 36);
			this.toolBarMainForm.DropDownArrows = true;
			this.toolBarMainForm.ImageList = this.imageList1;
			this.toolBarMainForm.Location = new System.Drawing.Point(3, 0);
			this.toolBarMainForm.Name = "toolBarMainForm";
			this.toolBarMainForm.ShowToolTips = true;
			this.toolBarMainForm.Size = new System.Drawing.Size(750, 42);
			this.toolBarMainForm.TabIndex = 4;
			this.toolBarMainForm.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarMainFormButtonClick);
			// 
			// toolBarButtonCancel
			// 
			this.toolBarButtonCancel.Enabled = false;
			this.toolBarButtonCancel.ImageIndex = 2;
			this.toolBarButtonCancel.Tag = "tagCancel";
			this.toolBarButtonCancel.Text = "Stop";
			this.toolBarButtonCancel.ToolTipText = "Cancel current operation";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonHideToolbar
			// 
			this.toolBarButtonHideToolbar.ImageIndex = 4;
			this.toolBarButtonHideToolbar.Tag = "tagHide";
			this.toolBarButtonHideToolbar.Text = "Hide";
			this.toolBarButtonHideToolbar.ToolTipText = "Hide this toolbar";
			// 
			// toolBarButtonViewPreview
			// 
			this.toolBarButtonViewPreview.ImageIndex = 7;
			this.toolBarButtonViewPreview.Tag = "tagPreview";
			this.toolBarButtonViewPreview.Text = "Preview";
			this.toolBarButtonViewPreview.ToolTipText = "Preview email";
			// 
			// toolBarButtonHelp
			// 
			this.toolBarButtonHelp.ImageIndex = 6;
			this.toolBarButtonHelp.Tag = "tagHelp";
			this.toolBarButtonHelp.Text = "&Help";
			this.toolBarButtonHelp.ToolTipText = "Help documentation";
			// 
			// columnHeaderBlackListEmail
			// 
			this.columnHeaderBlackListEmail.Text = "Email";
			this.columnHeaderBlackListEmail.Width = 200;
			// 
			// statusBarMain
			// 
			this.statusBarMain.Location = new System.Drawing.Point(3, 437);
			this.statusBarMain.Name = "statusBarMain";
			this.statusBarMain.ShowPanels = true;
			this.statusBarMain.Size = new System.Drawing.Size(750, 21);
			this.statusBarMain.SizingGrip = false;
			this.statusBarMain.TabIndex = 9;
			// 
			// panelMail
			// 
			this.panelMail.Border = true;
			this.panelMail.BorderColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.panelMail.BorderWidth = 1;
			this.panelMail.Caption = true;
			this.panelMail.CaptionBeginColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.panelMail.CaptionEndColor = System.Drawing.SystemColors.InactiveCaption;
			this.panelMail.CaptionGradientDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelMail.CaptionHeight = 24;
			this.panelMail.CaptionText = "Emails";
			this.panelMail.CaptionTextAlignment = System.Drawing.StringAlignment.Center;
			this.panelMail.CaptionTextColor = System.Drawing.SystemColors.WindowText;
			this.panelMail.Controls.Add(this.listViewMail);
			this.panelMail.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMail.DockPadding.Bottom = 3;
			this.panelMail.DockPadding.Left = 3;
			this.panelMail.DockPadding.Right = 3;
			this.panelMail.DockPadding.Top = 25;
			this.panelMail.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.panelMail.GradientDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelMail.GradientEnd = System.Drawing.SystemColors.InactiveCaption;
			this.panelMail.GradientStart = System.Drawing.SystemColors.InactiveCaptionText;
			this.panelMail.IconVisible = false;
			this.panelMail.Location = new System.Drawing.Point(150, 42);
			this.panelMail.Name = "panelMail";
			this.panelMail.PanelIcon = null;
			this.panelMail.Size = new System.Drawing.Size(603, 184);
			this.panelMail.Style = LWPanel.lwBorderStyle.Single;
			this.panelMail.TabIndex = 12;
			this.panelMail.TextAntialias = true;
			// 
			// listViewMail
			// 
			this.listViewMail.Alignment = System.Windows.Forms.ListViewAlignment.Left;
			this.listViewMail.BackColor = System.Drawing.SystemColors.Window;
			this.listViewMail.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listViewMail.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewMail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listViewMail.ForeColor = System.Drawing.SystemColors.WindowText;
			this.listViewMail.FullRowSelect = true;
			this.listViewMail.LabelWrap = false;
			this.listViewMail.Location = new System.Drawing.Point(3, 25);
			this.listViewMail.LVConfiguration = null;
			this.listViewMail.MultiSelect = false;
			this.listViewMail.Name = "listViewMail";
			this.listViewMail.Size = new System.Drawing.Size(597, 156);
			this.listViewMail.TabIndex = 11;
			this.listViewMail.View = System.Windows.Forms.View.Details;
			this.listViewMail.SelectedIndexChanged += new System.EventHandler(this.ListViewMailSelectedIndexChanged);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(756, 461);
			this.Controls.Add(this.panelMail);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panelBottom);
			this.Controls.Add(this.splitterSide);
			this.Controls.Add(this.panelLeft);
			this.Controls.Add(this.statusBarMain);
			this.Controls.Add(this.toolBarMainForm);
			this.DockPadding.Bottom = 3;
			this.DockPadding.Left = 3;
			this.DockPadding.Right = 3;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.helpProvider1.SetShowHelp(this, true);
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Mail Radar";
			this.tabControlLeft.ResumeLayout(false);
			this.panelBottomPreview.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.lwBrowserMail)).EndInit();
			this.panelBottom.ResumeLayout(false);
			this.panelLeft.ResumeLayout(false);
			this.panelMail.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Shows the options dialog modally. Afterwards it saves the options, restarts the timer if
		/// it is enabled and reloads the keywords. When the dialog flags the view as dirty, it
		/// rebuilds the mail list under a freshly loaded Database. Finally it rebuilds the status
		/// bar and recolours every row.
		/// </summary>
		private void menuOptions_Click(object sender, System.EventArgs e)
		{
			FormOptions opt = new FormOptions(xmlDatabase,this.DB);
			// The timer stays off while the dialog is open; if UseTimer is now false, it stays off
			// after the dialog closes too.
			timerReadMail.Enabled = false; // disable whilst we are in options
			opt.m_dirtyView=false;
			opt.ShowDialog();

			DB.SaveOptions();

			if ( DB.options.UseTimer )
			{
				timerReadMail.Interval = 60000; // only beat once a min
				timerReadMail.Start();

				timerReadMailCount=0;
			}

			this.keywords = xmlDatabase.Keywords();

			if ( opt.m_dirtyView == true )
			{
				// The new Database reads back the options saved just above, which is why
				// SaveOptions has to come first.
				DB = new Database();

				if ( listViewMail.Items.Count > 0 )
				{
					string str="The email messages currently displayed must be removed and re-read from the server(s).\n\nPress OK to download emails or cancel to remove existing messages from view.";
					DialogResult dr = MessageBox.Show(str,"Changes to Account(s) or Display options",MessageBoxButtons.OKCancel,MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );

					// Column click handlers are detached and the embedded check boxes removed
					// before Clear drops the columns and items; ConstructLVMail then adds the
					// columns back.
					listViewMail.LVConfiguration.RemoveColumnClick();
					listViewMail.RemoveAllEmbeddedControls();
					listViewMail.Clear();
					ConstructLVMail();

					// Choosing Cancel leaves the list empty until the next retrieval.
					if ( dr == DialogResult.OK ) 
					{
						ToolBarMainFormButtonClick(sender, new ToolBarButtonClickEventArgs(toolBarButtonReadMail));
					}
				}
				else
				{
					listViewMail.LVConfiguration.RemoveColumnClick();
					listViewMail.RemoveAllEmbeddedControls();
					listViewMail.Clear();
					ConstructLVMail();
				}
			}

			labelRetrievalSettings.Text = MailBox.MessageRetrievalString ( DB.options.MessageRetrieval, DB.options.RetrieveNumberOfLines );

			// The whole status bar is rebuilt because the colouring option may have been turned on
			// or off; the legend brushes are replaced with the newly chosen colours.
			statusBarMain.Panels.Clear();
			statusBarMain.Panels.Add(statusBarPanelItemsInfo);

			if ( DB.options.UseStatusColouring )
			{
				statusBarPanelFriendlistColour.ColourBrush = new SolidBrush(DB.options.FriendsListColour);
				statusBarPanelBlacklistColour.ColourBrush = new SolidBrush(DB.options.BlackListColour);
				statusBarMain.Panels.Add(statusBarPanelBlacklistText);
				statusBarMain.Panels.Add(statusBarPanelBlacklistColour);
				statusBarMain.Panels.Add(statusBarPanelFriendlistText);
				statusBarMain.Panels.Add(statusBarPanelFriendlistColour);
				statusBarPanelBlacklistColour.Init();
				statusBarPanelFriendlistColour.Init();
			}
			statusBarMain.Panels.Add(statusBarPanelSettingsInfo);
			statusBarMain.Panels.Add(statusBarPanelProcessingMailInfo);
			statusBarMain.Panels.Add(statusBarProgressPanel);

			SetSettingsInfo();
			ColourListViewMail();
		}

		private void menuItemHelpAbout_Click(object sender, EventArgs e)
		{
			FormAbout frm = new FormAbout();
			frm.ShowDialog();
		}

		public void enableTimerNotifyIcon()
		{
			// Makes the tray icon blink; HandleNewMessage calls this only while the window is
			// minimised.
			applicationNotifyIcon.Blink();
		}

		/// <summary>
		/// Checks in a fixed order and returns at the first match: the friends list, then the
		/// blacklist, then the optional third-party lookup on the message's IP addresses, then the
		/// optional keywords. A sender on both lists is therefore a Friend, and a message matching
		/// nothing keeps the Unconfirmed status with the label "Unclassified".
		/// </summary>
		public EmailClassification ClassifyEmail ( MailRadar.EvdaNix.EmailMessage msg )
		{
			EmailClassification ec = new EmailClassification ( (int)EmailClassification.enumStatus.Unconfirmed, "Unclassified" );

			if (xmlDatabase.ThirdParties(2).IsEmailAddressInList(msg.FromEmail()) == true )
			{
				return new EmailClassification ( (int)EmailClassification.enumStatus.Friend, "Friend" );
			}

			if (xmlDatabase.ThirdParties(1).IsEmailAddressInList(msg.FromEmail()) == true )
			{
				return new EmailClassification ( (int)EmailClassification.enumStatus.BlackList, "Blacklisted" );
			}

			if ( DB.options.UseThirdPartyBlackLists )
			{
				// When reached from HandleNewMessage this lookup runs on the window thread, once
				// for each message.
				NSLookup ns = new NSLookup();
				if ( ns.IsBlackListed(msg.IPAddresses) == true ) 
				{
					return new EmailClassification ( (int)EmailClassification.enumStatus.SpamCop, "SpamCop" );
				}
			}

			if ( DB.options.UseSpamKeywords )
			{
				int i;

				// Stops at the first keyword found in From, To, Subject or Body; null fields are
				// skipped. With the keywords "win" and "free" and the subject "free offer", the
				// loop breaks at i 1 and the method returns "Keyword: free". If nothing matches, i
				// ends equal to Count.
				for ( i=0;i<keywords.Count;i++ )
				{
					if ( ((msg.From != null) && ( msg.From.IndexOf(keywords[i].ToString()) > -1 ) ) ||
						((msg.To != null) && ( msg.To.IndexOf(keywords[i].ToString()) > -1 ) ) ||
						((msg.Subject != null) && ( msg.Subject.IndexOf(keywords[i].ToString()) > -1 ) ) ||
						((msg.Body != null) && ( msg.Body.IndexOf(keywords[i].ToString()) > -1 ) ) )
						break;
				}

				if ( i < keywords.Count )
				{
					return new EmailClassification ( (int)EmailClassification.enumStatus.Keyword, "Keyword: " + keywords[i].ToString() );
				}
			}

			return ec;
		}

		/// <summary>
		/// Runs on the window thread for each retrieved message. It parses and classifies the
		/// message and gives the first-message notification. It then builds the column values, can
		/// add the sender to the blacklist, and adds the row with a delete check box, colour and
		/// boldness.
		/// </summary>
		private void HandleNewMessage_Event ( MailRadar.EvdaNix.MailBox.MailBoxEventArgs args )
		{
			// Shows progress for the current account, such as "(3/12)".
			statusBarPanelProcessingMailInfo.Text = "Retrieving Emails from " + m_current_account + "  (" + args.current_count.ToString() + "/" + args.total.ToString() + ")";
			// Counts the messages already held in the mailboxes, not the rows in the list.
			SetItemsInfo();

			// The message is parsed before it is classified and before its header fields are read
			// below.
			args.email_message.ParseIt();

			EmailClassification ec = ClassifyEmail(args.email_message);

			if ( !m_newMail_notified )
			{
				m_newMail_notified = true;
				if ( this.WindowState == FormWindowState.Minimized )
				{
					enableTimerNotifyIcon();
				}

				if ( DB.options.PlaySound )
				{
					WPlaySound.PlaySound ( DB.options.SoundFile );
				}
			}

			ArrayList al = new ArrayList();
			// The date is shown with the pattern "dd MMMM yyyy" followed by "HH:mm:ss".
			DateTime dateTime = General.ParseDate(args.email_message.Date);
			System.Globalization.DateTimeFormatInfo dtFormatInfo = new System.Globalization.DateTimeFormatInfo();
			System.Globalization.DateTimeFormatInfo dtTimeFormatInfo = new System.Globalization.DateTimeFormatInfo();
			dtFormatInfo.LongDatePattern = "dd MMMM yyyy";
			dtTimeFormatInfo.LongTimePattern = "HH:mm:ss";

			// The size is shown in kilobytes with one decimal place: 2560 bytes gives 2.5, shown
			// as "2.5k".
			al.Add ( new DataItem ( (int)ListViewMail.lvMailColumnSignature.Size, Convert.ToString( Math.Round ( (double)args.email_message.MessageSize/1024  ,1) ) + "k" ) );
			al.Add ( new DataItem ( (int)ListViewMail.lvMailColumnSignature.Subject, args.email_message.Subject ) );
			al.Add ( new DataItem ( (int)ListViewMail.lvMailColumnSignature.From, args.email_message.From ) );
			al.Add ( new DataItem ( (int)ListViewMail.lvMailColumnSignature.To, args.email_message.To ) );
			al.Add ( new DataItem ( (int)ListViewMail.lvMailColumnSignature.Date, dateTime.ToString("D", dtFormatInfo) + " " + dateTime.ToString("T", dtTimeFormatInfo) ) );
			al.Add ( new DataItem ( (int)ListViewMail.lvMailColumnSignature.MessageId, args.email_message.MessageId ) );

			// A third-party listing or a keyword match adds the sender to the blacklist (type 1)
			// through the controller when the matching option is on. The Status text still shows
			// the original reason.
			if ( 
				(( ec.status == (int)EmailClassification.enumStatus.SpamCop ) && ( DB.options.ThirdPartyAddToBlackList == true )) ||
				(( ec.status == (int)EmailClassification.enumStatus.Keyword ) && ( DB.options.BlacklistOnKeyWord == true ))
				)
			{
				applicationEventsController.NewThirdParty ( new ThirdParty( 0,  1, args.email_message.FromEmail() ) );
			}
			al.Add ( new DataItem ( (int)ListViewMail.lvMailColumnSignature.ThirdPartyStatus, ec.status_text ) );

			al.Add ( new DataItem ( (int)ListViewMail.lvMailColumnSignature.ISPSpamLevel, args.email_message.ISPSpamLevel ) );
			al.Add ( new DataItem ( (int)ListViewMail.lvMailColumnSignature.ISPSpamRating, args.email_message.ISPSpamRating ) );

			ListViewItemMail lvimMail = new ListViewItemMail( args.email_message, ec );

			// Places each value in its configured column by signature, so hidden or reordered
			// columns are handled by the configuration.
			DB.options.LVMailConfiguration.AddData( lvimMail, al);

			// A row starts marked for deletion either when a third-party listing is set to mark
			// for deletion, or when AutoMark is on and the sender is currently on the blacklist.
			bool bMarked = false;
			if ( ( ec.status == (int)EmailClassification.enumStatus.SpamCop) && ( DB.options.ThirdPartyMarkForDeletion == true ) )
			{
				bMarked = true;
			}
			else if ( ( DB.options.AutoMark == true ) && 
				( xmlDatabase.ThirdParties(1).IsEmailAddressInList(args.email_message.FromEmail()) == true ) )
			{
				bMarked = true;
			}

			// With colouring off, every row uses the window colour. With it on, unclassified rows
			// get the neutral colour and friends the friend colour. The blacklist colour is used
			// only if the sender is on the blacklist when this check runs; any other row keeps the
			// window colour.
			Color colourItem = SystemColors.Window;
			if ( DB.options.UseStatusColouring )
			{
				if ( ec.status == (int)EmailClassification.enumStatus.Unconfirmed )
					colourItem = DB.options.NeutralColour;
				else if ( ec.status == (int)EmailClassification.enumStatus.Friend )
					colourItem = DB.options.FriendsListColour;
				else if ( xmlDatabase.ThirdParties(1).IsEmailAddressInList(args.email_message.FromEmail()) == true )
				{
					colourItem = DB.options.BlackListColour;
				}
			}
			listViewMail.Items.Add(lvimMail);

			// The check box's Checked state is the delete mark, which tagDelete and
			// DeleteSelectedItems read back through the embedded control.
			CheckBox checkBoxDoMark = new CheckBox();
			checkBoxDoMark.Checked = bMarked;
			checkBoxDoMark.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			checkBoxDoMark.BackColor = colourItem;
			checkBoxDoMark.Visible = false;

			listViewMail.AddEmbeddedControl( lvimMail, checkBoxDoMark, 1, System.Windows.Forms.DockStyle.Fill );
			if ( DB.options.DisplayNewAsBold == true )
			{
				listViewMail.UpdateItem( lvimMail.Index, colourItem, true );
			}
			else
			{
				listViewMail.UpdateItem( lvimMail.Index, colourItem, false );
			}

			// A width of -2 makes the last column fill the remaining width after each row is
			// added.
			listViewMail.Columns[listViewMail.Columns.Count-1].Width = -2;

			// A refresh is needed only when the new row did not end up last, for example when a
			// sorter placed it earlier in the list.
			if ( lvimMail.Index != listViewMail.Items.Count-1 )
				listViewMail.Refresh();
		}

		private void NewMessage_Event(Object sender, MailRadar.EvdaNix.MailBox.MailBoxEventArgs args )
		{
			// Invoke waits until the row has been added on the window thread, so the worker hands
			// over messages one at a time and in order.
			DelegateHandleNewMessage_Event dInv = new DelegateHandleNewMessage_Event ( HandleNewMessage_Event );
			this.Invoke(dInv,new object[] { args } );
		}

		/// <summary>
		/// Removes the first row whose MessageId matches, together with its embedded check box, and
		/// then updates the item count. A current_count of 0 leaves the status text unchanged.
		/// </summary>
		private void HandleDeleteMessage_Event ( int current_count, int total, string message_id )
		{
			int i;

			if ( current_count > 0 )
			{
				statusBarPanelProcessingMailInfo.Text = "Deleting Emails from " + m_current_account + "  (" + current_count.ToString() + "/" + total.ToString() + ")";
			}

			for ( i=0;i<listViewMail.Items.Count;i++ )
			{
				if ( listViewMail[i].Message.MessageId == message_id )
				{
					int iColIndex = DB.options.LVMailConfiguration.indexOfSignature ( (int)ListViewMail.lvMailColumnSignature.Delete );

					if ( iColIndex > -1 )
					{
						// Adds one to the Delete position to match the column index that
						// HandleNewMessage gave to AddEmbeddedControl.
						iColIndex++;
						listViewMail.RemoveEmbeddedControl(listViewMail.Items[i], iColIndex );
					}
					// The embedded control is removed before its row, so no check box is left
					// behind once the item is gone.
					listViewMail.Items.RemoveAt(i);
					break;
				}
			}

			SetItemsInfo();
		}

		private void DeleteMessage_Event(Object sender, MailRadar.EvdaNix.MailBox.MailBoxEventArgs args )
		{
			DelegateHandleDeleteMessage_Event dInv = new DelegateHandleDeleteMessage_Event ( HandleDeleteMessage_Event );
			// BeginInvoke does not wait: the worker moves on to the next message, and the count,
			// total and id are passed as separate arguments.
			this.BeginInvoke(dInv,new object[] { args.current_count, args.total, args.email_message.MessageId } );
		}

		private delegate void DelegateHandleDeleteMessage_Event ( int current_count, int total, string message_id );
		
		private void Progress_Event (Object sender, MailRadar.EvdaNix.MailBox.MailBoxEventArgs args)
		{
			// Queues one step of the status bar progress for the current and total counts without
			// blocking the worker.
			ProgressDelegate dInv = new ProgressDelegate ( statusBarProgressPanel.Step );
			this.BeginInvoke(dInv,new object[] { args.current_count, args.total } );
		}

		public void enableTimerReadMail()
		{
			// Called at the end of each worker run; the timer comes back only if automatic reading
			// is still turned on.
			if ( DB.options.UseTimer == true ) timerReadMail.Enabled = true;
		}

		private void ToolBarDeleteButtonEnabled ( bool bSetting )
		{
			toolBarDelete.Enabled=bSetting;
		}

		private void ToolBarReadMailButtonEnabled ( bool bSetting )
		{
			toolBarButtonReadMail.Enabled=bSetting;
		}

		private void ToolBarCancelButtonEnabled ( bool bSetting )
		{
			toolBarButtonCancel.Enabled=bSetting;
		}

		private void SetStatusBarPanelProcessingMailInfo ( string str )
		{
			statusBarPanelProcessingMailInfo.Text = str;
		}

		private void AddTitleText ( string text )
		{
			this.Text  += text;
		}

		// Licence check, started on its own thread by ReadEmails
		private void EBCheck ()
		{
			try
			{
				// A return of 0 means the licence validated. If DaysLeft is not -1, the title gets
				// a suffix, so 12 days gives " - 12 days left".
				if ( DB.License.Validate(DB.License.EmailAddress) == 0 )
				{
					if ( DB.License.DaysLeft != -1 )
					{
						DelegateVoidStringParm delegateTitle = new DelegateVoidStringParm(AddTitleText);
						this.BeginInvoke ( delegateTitle, new object[] { " - " + DB.License.DaysLeft.ToString() + " days left" } );
					}
				}
				else
				{
					// If validation fails, the licence is saved as not activated and the accounts
					// are aborted so a running read stops; the message box is then shown from this
					// check thread.
					DB.License.Activated = false;
					DB.SaveOptions();
					DB.Accounts.Abort();
					MessageBox.Show("Your license key could not be validated. Please activate your license key.", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch ( Exception )
			{
				// The licence service could not be reached: nothing changes
			}
		}

		/// <summary>
		/// Runs on the window thread after deletion. Delete stays available only while rows remain.
		/// The remembered index is selected again if it is still in range: with ten rows, deleting
		/// only the row at index 4 selects the message that moved into position 4.
		/// </summary>
		private void DeleteEmailsDone ()
		{
			toolBarDelete.Enabled = listViewMail.Items.Count > 0;
			if ( indexOfSelectedToDelete > -1 && indexOfSelectedToDelete < listViewMail.Items.Count )
			{
				listViewMail.Items[indexOfSelectedToDelete].Selected = true;
			}
		}

		/// <summary>
		/// Runs on a pool thread with the progress panel as status. For each account, handlers are
		/// attached, the server-side delete runs, and the finally block detaches the handlers and
		/// resets progress even if DeleteMail throws.
		/// </summary>
		private void DeleteEmails (object status)
		{
			try
			{
				DelegateVoidStringParm delegateVoidStringParm = new DelegateVoidStringParm(SetStatusBarPanelProcessingMailInfo);

				foreach ( Account account in DB.Accounts )
				{
					account.mailBox.DeleteMessageEvent += new MailRadar.EvdaNix.MailBox.DeleteMessageHandler ( DeleteMessage_Event );
					account.mailBox.ProgressEvent += new MailRadar.EvdaNix.MailBox.ProgressHandler ( Progress_Event );

					m_current_account = account.Description;
					try
					{
						account.DeleteMail( status );
					}
					finally
					{
						account.mailBox.DeleteMessageEvent -= new MailRadar.EvdaNix.MailBox.DeleteMessageHandler ( DeleteMessage_Event );
						account.mailBox.ProgressEvent -= new MailRadar.EvdaNix.MailBox.ProgressHandler ( Progress_Event );

						// status must be the StatusBarProgressPanel that the tagDelete case passes
						// in.
						DelegateVoidNoParms delegateResetRoutine = new DelegateVoidNoParms ( ((StatusBarProgressPanel)status).Reset );
						this.BeginInvoke ( delegateResetRoutine );
					}
				}

				// Clears the processing text once every account has been handled.
				this.BeginInvoke ( delegateVoidStringParm, new object[] { string.Empty } );
			}
			catch (MailException e )
			{
				MessageBox.Show ( "Problem deleting email : " + e.UserMessage, "Error" );
			}
			catch ( ThreadAbortException )
			{
			}
			catch ( ThreadInterruptedException )
			{
			}

			// These run after success or after a caught failure. BeginInvoke keeps them in order
			// behind the row removals already queued, so DeleteEmailsDone sees the final list.
			DelegateVoidBoolParm dvb1 = new DelegateVoidBoolParm ( ToolBarReadMailButtonEnabled );
			this.BeginInvoke ( dvb1, new object[] { true } );

			DelegateVoidBoolParm dvb2 = new DelegateVoidBoolParm ( ToolBarCancelButtonEnabled );
			this.BeginInvoke ( dvb2, new object[] { false } );

			DelegateVoidNoParms dvnp = new DelegateVoidNoParms ( enableTimerReadMail );
			this.BeginInvoke(dvnp);

			this.BeginInvoke ( new DelegateVoidNoParms ( DeleteEmailsDone ) );
		}

		/// <summary>
		/// Runs on a pool thread with the progress panel as status. It reads each account in turn
		/// with its events routed to this form and passes a shrinking message limit from one
		/// account to the next. At the end it restores the toolbar and the timer.
		/// </summary>
		private void ReadEmails (object status)
		{
			try
			{
				DelegateVoidStringParm delegateVoidStringParm = new DelegateVoidStringParm(SetStatusBarPanelProcessingMailInfo);
				this.BeginInvoke ( delegateVoidStringParm, new object[] { "Connecting..." } );

				// The licence check runs on a separate thread so retrieval does not wait for it.
				if ( !DB.License.Checked )
				{
					ThreadStart delegateCheckRoutine = new ThreadStart ( EBCheck );
					Thread newCheckThread = new Thread(delegateCheckRoutine);
					newCheckThread.Start();
				}

				// -1 means no limit. Otherwise each account's count is subtracted before the next
				// account: with a limit of 50 and 30 messages on the first account, the second
				// account is read with 20.
				int mail_limit = -1;
				if ( DB.options.LimitEmails == true )
				{
					mail_limit = DB.options.EmailLimit;
				}

				// If bold is not kept until a row is clicked, every existing row loses its bold at
				// the start of each retrieval. Otherwise the preview handler clears it when the
				// row is viewed.
				if ( DB.options.DisplayNewUntilClicked == false )
				{
					// The mail list belongs to the window's thread
					this.Invoke ( (DelegateVoidNoParms) delegate
					{
						listViewMail.BeginUpdate();
						for ( int i=0;i<listViewMail.Items.Count;i++ )
						{
							listViewMail[i].setRegularFont();
						}
						listViewMail.EndUpdate();
					} );
				}

				m_newMail_notified = false;
				foreach ( Account account in DB.Accounts )
				{
					// Handlers are attached for one account at a time and removed again after its
					// read, so repeated retrievals do not pile up duplicate handlers.
					account.mailBox.NewMessageEvent += new MailRadar.EvdaNix.MailBox.NewMessageHandler ( NewMessage_Event );
					account.mailBox.DeleteMessageEvent += new MailRadar.EvdaNix.MailBox.DeleteMessageHandler ( DeleteMessage_Event );
					account.mailBox.ProgressEvent += new MailRadar.EvdaNix.MailBox.ProgressHandler ( Progress_Event );

					this.BeginInvoke ( delegateVoidStringParm, new object[] { "Checking for new mail on " + account.Description } );

					m_current_account = account.Description;
					account.ReadMail( status, DB.options.MessageRetrieval, DB.options.RetrieveNumberOfLines, mail_limit, DB.options.LargeEmailSizeLimit );

					// Progress is reset after each account so the next one starts from zero.
					DelegateVoidNoParms delegateResetRoutine = new DelegateVoidNoParms ( ((StatusBarProgressPanel)status).Reset );
					this.BeginInvoke ( delegateResetRoutine );

					account.mailBox.NewMessageEvent -= new MailRadar.EvdaNix.MailBox.NewMessageHandler ( NewMessage_Event );
					account.mailBox.DeleteMessageEvent -= new MailRadar.EvdaNix.MailBox.DeleteMessageHandler ( DeleteMessage_Event );
					account.mailBox.ProgressEvent -= new MailRadar.EvdaNix.MailBox.ProgressHandler ( Progress_Event );

					if ( mail_limit > -1 )
					{
						mail_limit -= account.mailBox.EmailMessages.Count;
					}
				}

				this.BeginInvoke ( delegateVoidStringParm, new object[] { string.Empty } );
				// Delete is offered only when at least one row exists.
				if ( listViewMail.Items.Count > 0 )
				{
					DelegateVoidBoolParm dvb = new DelegateVoidBoolParm ( ToolBarDeleteButtonEnabled );
					this.BeginInvoke ( dvb, new object[] { true } );
				}
			} 
			catch (MailException e )
			{
				MessageBox.Show ( "Problem reading email : " + e.UserMessage, "Error" );
			}
			catch ( ThreadAbortException )
			{
			}
			catch ( ThreadInterruptedException )
			{
			}
			catch ( Exception e )
			{
				// Uncaught, it would end the program from this pool thread
				MessageBox.Show ( "Problem reading email : " + e.Message, "Error" );
			}


			// Reached after success or after any caught failure: Retrieve comes back, Stop goes
			// off and the timer is re-enabled if it is set to run.
			DelegateVoidBoolParm dvb1 = new DelegateVoidBoolParm ( ToolBarReadMailButtonEnabled );
			this.BeginInvoke ( dvb1, new object[] { true } );

			DelegateVoidBoolParm dvb2 = new DelegateVoidBoolParm ( ToolBarCancelButtonEnabled );
			this.BeginInvoke ( dvb2, new object[] { false } );

			DelegateVoidNoParms dvnp = new DelegateVoidNoParms ( enableTimerReadMail );
			this.BeginInvoke(dvnp);
		}

		/// <summary>
		/// Dispatches on the button's Tag string. The timer, the Retrieve menu item and the options
		/// dialog also call it with made-up event arguments for the matching button.
		/// </summary>
		public void ToolBarMainFormButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			switch ( (string)e.Button.Tag )
			{	
				case "tagReadMail" :
				{
					// Reading is refused only when the licence is neither checked nor activated.
					if ( (!DB.License.Checked) && (!DB.License.Activated) )
					{
						MessageBox.Show("Please activate your license key.", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}

					// Clears any earlier Stop request so the new run is not aborted straight away.
					DB.Accounts.UnAbort();

					if ( DB.Accounts.Count < 1 )
					{
						MessageBox.Show ( "There are no accounts configured", "Error" );
						return;
					}

					// While a worker runs, the timer, Delete and Retrieve are off and Stop is on;
					// the worker's final queued calls turn these back.
					timerReadMail.Enabled = false;
					toolBarDelete.Enabled = false;
					toolBarButtonReadMail.Enabled=false;
					toolBarButtonCancel.Enabled=true;
					ThreadPool.QueueUserWorkItem( new WaitCallback(ReadEmails), statusBarProgressPanel );
					SetSettingsInfo();
				} break;
				case "tagDelete" :
				{
					DB.Accounts.UnAbort();

					// Remembers the first selected row if its delete box is ticked, so
					// DeleteEmailsDone can move the selection to the row that takes its place.
					indexOfSelectedToDelete = -1;
					int i = listViewMail.indexOfFirstSelected();
					if ( i > -1 )
					{
						int j = listViewMail.indexDeleteColumn();
						if ( j > -1 )
						{
							if ( listViewMail.GetEmbeddedCheckBox( listViewMail.Items[i] , j ).Checked )
							{
								indexOfSelectedToDelete = i;
							}
						}
					}

					// The server-side delete starts only when DeleteSelectedItems returns true.
					if ( listViewMail.DeleteSelectedItems()) 
					{
						timerReadMail.Enabled = false;
						toolBarDelete.Enabled = false;
						toolBarButtonReadMail.Enabled=false;
						toolBarButtonCancel.Enabled=true;
						ThreadPool.QueueUserWorkItem( new WaitCallback(DeleteEmails), statusBarProgressPanel );
					}
				} break;

				case "tagCancel" :
				{
					// Sets the abort flag on the accounts; a running worker then finishes through
					// its cleanup calls.
					DB.Accounts.Abort();
				} break;

				case "tagHide" :
				{
					menuItemViewToolbar_Click(this, new System.EventArgs());
				} break;

				case "tagOptions" :
				{
					menuOptions_Click(this, new System.EventArgs());
				} break;
				case "tagFriends" :
				{
					menuItemMainViewFriends_Click(this, new System.EventArgs());
				} break;
							
				case "tagPreview" :
				{
					this.menuItemMainViewPreview_Click(this, new System.EventArgs());
				} break;

				case "tagHelp" :
				{
					Help.ShowHelp(this, "MailRadar.chm");
				} break;

			}
		}

		/// <summary>
		/// Refreshes the preview for the first selected row in the mode chosen by the radio
		/// buttons: the raw message, plain text, or HTML in the browser. The HTML path is also used
		/// when no button is checked.
		/// </summary>
		private void ListViewMailSelectedIndexChanged(object sender, System.EventArgs e)
		{
			int i;

			i = listViewMail.indexOfFirstSelected();
			// With nothing selected, the current preview is left as it is.
			if ( i < 0 ) return;

			if ( radioButtonPreviewRawText.Checked )
			{
				// The rich text box and the browser fill the same area, so BringToFront decides
				// which one shows.
				richTextBoxRawMessage.BringToFront();
				richTextBoxRawMessage.Text = listViewMail[i].Message.RawMessage;
				listViewMail.Focus();
				return;
			}

			if ( radioButtonPreviewText.Checked )
			{
				richTextBoxRawMessage.BringToFront();
				if ( listViewMail[i].Message.RetrievalOptions == (int)MailBox.message_retrieval.HeadersOnly )
				{
					richTextBoxRawMessage.Text = "\nOnly header retrieved";
					listViewMail.Focus();
					return;
				}

				if ( listViewMail[i].Message.Body == null )
				{
					// A null body is replaced with an empty string, and the trimmed body is stored
					// back on the message itself.
					listViewMail[i].Message.Body=string.Empty;
				}

				listViewMail[i].Message.Body = listViewMail[i].Message.Body.Trim();
				if ( listViewMail[i].Message.Body.Length > 0 )
				{
					richTextBoxRawMessage.Text = listViewMail[i].Message.Body;
				}
				else
				{
					// With an empty body, the trimmed data of every part whose type contains
					// "plain" or "html" is joined in order with no separator. If nothing remains,
					// a placeholder is shown.
					ArrayList alComponents = listViewMail[i].Message.comps.m_component;

					string wholeEmail = string.Empty;
					for ( i=0;i<alComponents.Count;i++ )
					{
						string sContentType = ((MessageComponent)alComponents[i]).ContentType;
						if ( sContentType == null )
							sContentType="none";
						sContentType = sContentType.ToLower();
						if ( sContentType.IndexOf(plain) > -1 )
						{
							string sData = ((MessageComponent)alComponents[i]).Data;
							if ( sData != null )
							{
								sData = sData.Trim();
								if( sData.Length > 0 )
								{
									wholeEmail += sData;
								}
							}
						}
						if ( sContentType.IndexOf(html) > -1 )
						{

							string sData = ((MessageComponent)alComponents[i]).Data;
							if ( sData != null )
							{
								sData = sData.Trim();
								if( sData.Length > 0 )
								{
									wholeEmail += sData;
								}
							}
						}
					}
					richTextBoxRawMessage.Text = wholeEmail;
					if( richTextBoxRawMessage.Text.Length < 1 )
					{
						richTextBoxRawMessage.Text = "\nNo text to display";
					}
				}
				listViewMail.Focus();
				return;
			}

			// The HTML path: the text box goes behind and the browser is brought forward.
			richTextBoxRawMessage.SendToBack();
			lwBrowserMail.BringToFront();

			if ( DB.options.DisplayNewUntilClicked == true )
			{
				// When bold marks new rows until they are clicked, viewing a row clears its bold.
				listViewMail[i].setRegularFont();
			}
			// The document is cleared, written part by part and then closed each time a row is
			// shown.
			lwBrowserMail.clear();

			if ( listViewMail[i].Message.RetrievalOptions == (int)MailBox.message_retrieval.HeadersOnly )
			{
				lwBrowserMail.writeln("<p>Only header retrieved.</p>");
			}

			ArrayList al = listViewMail[i].Message.comps.m_component;
			for ( i=0;i<al.Count;i++ )
			{
				string sData = ((MessageComponent)al[i]).Data;
				string sContentType = ((MessageComponent)al[i]).ContentType;
				if ( sContentType == null )
					sContentType="none";
				sContentType = sContentType.ToLower();
				// Plain parts have some quoted-printable escapes replaced, are HTML-encoded so
				// their text shows literally, and have each newline turned into <br>. HtmlEncode
				// leaves '=' and digits alone, so the later "=09" removal still matches.
				if ( sContentType.IndexOf(plain) > -1 && sData != null )
				{
					sData = sData.Replace("=0D=0A","");
					sData = sData.Replace("=0D","");
					sData = sData.Replace("=0A","");
					sData = sData.Replace("=92","'");
					sData = sData.Replace("=20"," ");
					sData = sData.Replace("=3D","=");
					sData = sData.Replace("=3F","?");
					sData = sData.Replace("=A3","£");
					sData = sData.Replace("=\n","");
					sData = System.Net.WebUtility.HtmlEncode(sData);
					sData = sData.Replace("\n","<br>");
					sData = sData.Replace("=09","");
					lwBrowserMail.writeln(sData);
				}
				if ( sContentType.IndexOf(html) > -1)
				{
					if ( sData != null )
					{
						// HTML parts have some quoted-printable escapes replaced, and then their
						// lines are rejoined.
						sData = sData.Replace("=0D=0A","");
						sData = sData.Replace("=0D","");
						sData = sData.Replace("=0A","");
						sData = sData.Replace("=20"," ");
						sData = sData.Replace("=A9","");
						sData = sData.Replace("=09","");
						sData = sData.Replace("=3D","=");
						sData = sData.Replace("=.","");
						sData = sData.Replace("..",".");
						sData = sData.Replace("=A3","");
						// Lines are joined with no newline, and a trailing '=' is dropped from any
						// line that ends with one: "ab=", "cd", "ef" becomes "abcdef".
						string[] temp = sData.Split('\n');

						string data = string.Empty;
						for ( int j=0;j<temp.Length;j++ )
						{
							string temp1 = temp[j];
							if ( (temp1.Length > 0) && ( temp1[temp1.Length-1] == '=' ) )
							{
								temp1 = temp1.Substring(0,temp1.Length-1);
							}
							data += temp1;
						}

						// Scripts, event attributes and script addresses are removed from the
						// joined markup before it is written.
						lwBrowserMail.writeln(messageScript.Replace(data, ""));
					}
				}
			}			
			lwBrowserMail.close();
			listViewMail.Focus();
		}

		/// <summary>
		/// The three View toggles flip their menu check and show or hide the matching pane.
		/// AppClosing saves the checks, and the constructor applies them on the next start.
		/// </summary>
		private void menuItemMainViewFriends_Click(object sender, System.EventArgs e)
		{
			if ( menuItemMainViewFriends.Checked )
			{
				menuItemMainViewFriends.Checked = false;
				splitterSide.Hide();
				panelLeft.Hide();
			}
			else
			{
				menuItemMainViewFriends.Checked = true;
				splitterSide.Show();
				panelLeft.Show();
			}
		}

		private void menuItemMainViewPreview_Click(object sender, System.EventArgs e)
		{
			if ( menuItemMainViewPreview.Checked )
			{
				splitter1.Hide();
				panelBottom.Hide();
				menuItemMainViewPreview.Checked=false;
			}
			else
			{
				splitter1.Show();
				panelBottom.Show();
				menuItemMainViewPreview.Checked=true;
			}
		}

		private void menuItemViewToolbar_Click(object sender, System.EventArgs e)
		{
			if ( menuItemViewToolbar.Checked )
			{
				menuItemViewToolbar.Checked=false;
				toolBarMainForm.Hide();
			}
			else
			{
				toolBarMainForm.Show();
				menuItemViewToolbar.Checked=true;
			}
		}

		/// <summary>
		/// KeyPreview lets the form see F1 before the focused control does; marking it handled
		/// stops it going any further.
		/// </summary>
		private void MainForm_KeyDown(object sender, KeyEventArgs e)
		{
			if ( e.KeyCode == Keys.F1 )
			{
				e.Handled = true;
				Help.ShowHelp(this, helpProvider1.HelpNamespace);
			}
		}

		private void menuItemHelpContents_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(this, "MailRadar.chm");
		}

		private void LwBrowserMailDocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			// Each time the browser reports a finished document, the preview for the current
			// selection is rebuilt.
			this.ListViewMailSelectedIndexChanged ( this, new EventArgs() );
		}

		private void LwBrowserMailBeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			// Every navigation request is cancelled, so a link in a message does not open a page.
			e.cancel = true;
		}

		private void menuItemMainReadMail_Click(object sender, EventArgs e)
		{
			ToolBarMainFormButtonClick ( sender, new System.Windows.Forms.ToolBarButtonClickEventArgs(toolBarButtonReadMail) );
		}

		private void CheckBoxViewRawMessageCheckedChanged(object sender, EventArgs e)
		{
			this.ListViewMailSelectedIndexChanged ( this, new EventArgs() );
		}

		private void RichTextBoxRawMessageKeyDown(object sender, KeyEventArgs e)
		{
			// Marks every key event as handled so typed characters are not inserted into the
			// preview text; the KeyPress handler below does the same.
			e.Handled = true;
		}

		private void RichTextBoxRawMessageKeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		private void panelLeft_Paint(object sender, PaintEventArgs e)
		{
	
		}

		/// <summary>
		/// Each radio button stores its mode in the options, which are saved on close, and redraws
		/// the preview. The unchecked side is ignored, because switching modes raises
		/// CheckedChanged on both buttons.
		/// </summary>
		private void radioButtonPreviewHtml_CheckedChanged(object sender, EventArgs e)
		{
			if ( radioButtonPreviewHtml.Checked )
			{
				DB.options.PreviewMode=(int)LWMail.EmailAccount.enumPreviewMode.HTML;
				this.ListViewMailSelectedIndexChanged ( this, new EventArgs() );
			}
		}

		private void radioButtonPreviewText_CheckedChanged(object sender, EventArgs e)
		{
			if ( radioButtonPreviewText.Checked )
			{
				DB.options.PreviewMode=(int)LWMail.EmailAccount.enumPreviewMode.TEXT;
				this.ListViewMailSelectedIndexChanged ( this, new EventArgs() );
			}
		}

		private void radioButtonPreviewRawText_CheckedChanged(object sender, EventArgs e)
		{
			if ( radioButtonPreviewRawText.Checked )
			{
				DB.options.PreviewMode=(int)LWMail.EmailAccount.enumPreviewMode.RAWTEXT;
				this.ListViewMailSelectedIndexChanged ( this, new EventArgs() );
			}
		}

		/// <summary>
		/// Exit saves by calling AppClosing directly, then ends the window thread's message loop.
		/// </summary>
		private void menuItemFileExit_Click(object sender, EventArgs e)
		{
			System.ComponentModel.CancelEventArgs x = new System.ComponentModel.CancelEventArgs();
			this.AppClosing ( sender, x );
			Application.ExitThread();
		}
	}
}

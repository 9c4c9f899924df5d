/*
 * Edits every part of the Database in one tabbed dialog. The constructor copies DB into the
 * controls and into two working sets: an ArrayList holding the existing Account objects, and a
 * field-by-field copy of the mail list's column layout. Handlers edit only these working sets and
 * set accountsChanged or columnsChanged. buttonOK_Click validates all numbers first, then writes
 * the options, the licence and whichever working set changed back into DB, sets m_dirtyView and
 * calls SaveOptions. ReadNumber is the shared check for every numeric box.
 */
namespace MailRadar
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Globalization;
	using System.Windows.Forms;
	using MailRadar.EvdaNix;

	/// <summary>
	/// The options dialog. Accounts and mail list columns are edited in working copies and
	/// options are read from the controls, so only OK changes DB; OK also saves it. Keywords are
	/// added and deleted in the keyword table at once, and Activate sets the licence at once.
	/// </summary>
	public class FormOptions : System.Windows.Forms.Form
	{
		/// <summary>
		/// Public and set only by buttonOK_Click. It becomes true when the account list or the
		/// column layout was replaced, and it is never reset here.
		/// </summary>
		public bool m_dirtyView;

		private XmlDatabase.XMLDatabase xmlDatabase;
		private Database DB;
		/// <summary>
		/// Holds the same Account objects as DB.Accounts. Edit puts a new Account in place rather
		/// than changing a shared one, so DB.Accounts is untouched until OK replaces it.
		/// </summary>
		private ArrayList accounts = new ArrayList();
		/// <summary>
		/// Null when the options have no configuration. The column list is then empty, and each
		/// column handler returns at its selection check before using it.
		/// </summary>
		private ListViewConfiguration columns;
		/// <summary>
		/// Set by Add, Edit and Remove; only when it is true does OK replace DB.Accounts.
		/// </summary>
		private bool accountsChanged;
		/// <summary>
		/// Set by the visibility box and the move buttons; only when it is true does OK store
		/// columns as the new LVMailConfiguration.
		/// </summary>
		private bool columnsChanged;

		private System.Windows.Forms.TabControl tabControlOptions;
		private System.Windows.Forms.TabPage tabPageAccounts;
		private System.Windows.Forms.TabPage tabPageRetrieval;
		private System.Windows.Forms.TabPage tabPageDisplay;
		private System.Windows.Forms.TabPage tabPageSpam;
		private System.Windows.Forms.TabPage tabPageNotification;
		private System.Windows.Forms.TabPage tabPageLicence;
		internal System.Windows.Forms.Button buttonOK;
		internal System.Windows.Forms.Button buttonCancel;

		internal System.Windows.Forms.ListBox listBoxAccounts;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Label labelUserName;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.Label labelEmailAddress;
		private System.Windows.Forms.Label labelPop3Server;
		private System.Windows.Forms.Label labelSMTPServer;
		private System.Windows.Forms.Label labelPort;
		private System.Windows.Forms.Label labelReceiveTimeout;
		private System.Windows.Forms.Label labelSendTimeout;
		internal System.Windows.Forms.TextBox textBoxDescription;
		internal System.Windows.Forms.TextBox textBoxUserName;
		internal System.Windows.Forms.TextBox textBoxPassword;
		internal System.Windows.Forms.TextBox textBoxEmailAddress;
		internal System.Windows.Forms.TextBox textBoxPop3Server;
		internal System.Windows.Forms.TextBox textBoxSMTPServer;
		internal System.Windows.Forms.TextBox textBoxPort;
		internal System.Windows.Forms.TextBox textBoxReceiveTimeout;
		internal System.Windows.Forms.TextBox textBoxSendTimeout;
		internal System.Windows.Forms.Button buttonAddAccount;
		internal System.Windows.Forms.Button buttonEditAccount;
		internal System.Windows.Forms.Button buttonRemoveAccount;

		internal System.Windows.Forms.RadioButton radioButtonHeadersOnly;
		internal System.Windows.Forms.RadioButton radioButtonHeadersAndFirst;
		internal System.Windows.Forms.RadioButton radioButtonHeadersAndBody;
		internal System.Windows.Forms.TextBox textBoxLines;
		internal System.Windows.Forms.CheckBox checkBoxLimitEmails;
		internal System.Windows.Forms.TextBox textBoxEmailLimit;
		private System.Windows.Forms.Label labelLargeEmailSizeLimit;
		internal System.Windows.Forms.TextBox textBoxLargeEmailSizeLimit;

		internal System.Windows.Forms.CheckBox checkBoxUseStatusColouring;
		internal System.Windows.Forms.Button buttonNeutralColour;
		internal System.Windows.Forms.Button buttonBlackListColour;
		internal System.Windows.Forms.Button buttonFriendsListColour;
		internal System.Windows.Forms.CheckBox checkBoxDisplayNewAsBold;
		internal System.Windows.Forms.CheckBox checkBoxDisplayNewUntilClicked;
		internal System.Windows.Forms.CheckBox checkBoxAutoMark;
		private System.Windows.Forms.Label labelColumns;
		internal System.Windows.Forms.ListBox listBoxColumns;
		internal System.Windows.Forms.CheckBox checkBoxColumnVisible;
		internal System.Windows.Forms.Button buttonMoveUp;
		internal System.Windows.Forms.Button buttonMoveDown;

		internal System.Windows.Forms.CheckBox checkBoxUseThirdPartyBlackLists;
		internal System.Windows.Forms.CheckBox checkBoxThirdPartyMarkForDeletion;
		internal System.Windows.Forms.CheckBox checkBoxThirdPartyAddToBlackList;
		internal System.Windows.Forms.CheckBox checkBoxUseSpamKeywords;
		internal System.Windows.Forms.CheckBox checkBoxBlacklistOnKeyWord;
		internal System.Windows.Forms.ListBox listBoxKeywords;
		internal System.Windows.Forms.TextBox textBoxKeyword;
		internal System.Windows.Forms.Button buttonAddKeyword;
		internal System.Windows.Forms.Button buttonDeleteKeyword;

		internal System.Windows.Forms.CheckBox checkBoxUseTimer;
		internal System.Windows.Forms.TextBox textBoxTimerMins;
		internal System.Windows.Forms.CheckBox checkBoxPlaySound;
		internal System.Windows.Forms.TextBox textBoxSoundFile;
		private System.Windows.Forms.Button buttonBrowseSound;

		private System.Windows.Forms.Label labelLicenseKey;
		private System.Windows.Forms.Label labelLicenseEmail;
		internal System.Windows.Forms.TextBox textBoxLicenseKey;
		internal System.Windows.Forms.TextBox textBoxLicenseEmail;
		private System.Windows.Forms.Button buttonActivate;

		public FormOptions(XmlDatabase.XMLDatabase xmlDatabase, Database db)
		{
			InitializeComponent();

			this.xmlDatabase = xmlDatabase;
			this.DB = db;
			Options o = DB.options;

			foreach ( Account a in DB.Accounts )
			{
				accounts.Add(a);
			}
			// -1 selects nothing, so the account fields keep their designer defaults, such as port
			// 110 and timeouts of 15000 ms.
			FillAccounts(-1);

			// A stored value that matches none of the three leaves all of them unchecked, and OK
			// then keeps MessageRetrieval as it was.
			radioButtonHeadersOnly.Checked = o.MessageRetrieval == (int)MailBox.message_retrieval.HeadersOnly;
			radioButtonHeadersAndFirst.Checked = o.MessageRetrieval == (int)MailBox.message_retrieval.HeadersAndFirst;
			radioButtonHeadersAndBody.Checked = o.MessageRetrieval == (int)MailBox.message_retrieval.HeadersAndBody;
			textBoxLines.Text = o.RetrieveNumberOfLines.ToString();
			checkBoxLimitEmails.Checked = o.LimitEmails;
			textBoxEmailLimit.Text = o.EmailLimit.ToString();
			textBoxLargeEmailSizeLimit.Text = o.LargeEmailSizeLimit.ToString();

			checkBoxUseStatusColouring.Checked = o.UseStatusColouring;
			// The colours live in the buttons' BackColor until OK reads them back.
			buttonNeutralColour.BackColor = o.NeutralColour;
			buttonBlackListColour.BackColor = o.BlackListColour;
			buttonFriendsListColour.BackColor = o.FriendsListColour;
			checkBoxDisplayNewAsBold.Checked = o.DisplayNewAsBold;
			checkBoxDisplayNewUntilClicked.Checked = o.DisplayNewUntilClicked;
			checkBoxAutoMark.Checked = o.AutoMark;

			// Without a configuration (the mail list was never built) no columns are shown
			if ( o.LVMailConfiguration != null )
			{
				columns = new ListViewConfiguration();
				foreach ( ListViewColumnConfiguration c in o.LVMailConfiguration.m_listViewColumnConfigurations )
				{
					// Each field is copied so visibility and order changes touch only the copy,
					// and Cancel simply discards it.
					ListViewColumnConfiguration copy = new ListViewColumnConfiguration();
					copy.Signature = c.Signature;
					copy.Visible = c.Visible;
					copy.Order = c.Order;
					copy.Heading = c.Heading;
					copy.Width = c.Width;
					copy.Alignment = c.Alignment;
					copy.SortType = c.SortType;
					columns.Add(copy);
				}
				FillColumns(null);
			}

			checkBoxUseThirdPartyBlackLists.Checked = o.UseThirdPartyBlackLists;
			checkBoxThirdPartyMarkForDeletion.Checked = o.ThirdPartyMarkForDeletion;
			checkBoxThirdPartyAddToBlackList.Checked = o.ThirdPartyAddToBlackList;
			checkBoxUseSpamKeywords.Checked = o.UseSpamKeywords;
			checkBoxBlacklistOnKeyWord.Checked = o.BlacklistOnKeyWord;
			FillKeywords();

			checkBoxUseTimer.Checked = o.UseTimer;
			textBoxTimerMins.Text = o.TimerMins.ToString();
			checkBoxPlaySound.Checked = o.PlaySound;
			textBoxSoundFile.Text = o.SoundFile;

			// The key and address shown here are compared against DB.License again on OK.
			textBoxLicenseKey.Text = DB.License.LicenseKey;
			textBoxLicenseEmail.Text = DB.License.EmailAddress;
		}

		private void InitializeComponent()
		{
			this.tabControlOptions = new System.Windows.Forms.TabControl();
			this.tabPageAccounts = new System.Windows.Forms.TabPage();
			this.tabPageRetrieval = new System.Windows.Forms.TabPage();
			this.tabPageDisplay = new System.Windows.Forms.TabPage();
			this.tabPageSpam = new System.Windows.Forms.TabPage();
			this.tabPageNotification = new System.Windows.Forms.TabPage();
			this.tabPageLicence = new System.Windows.Forms.TabPage();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.listBoxAccounts = new System.Windows.Forms.ListBox();
			this.labelDescription = new System.Windows.Forms.Label();
			this.labelUserName = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.labelEmailAddress = new System.Windows.Forms.Label();
			this.labelPop3Server = new System.Windows.Forms.Label();
			this.labelSMTPServer = new System.Windows.Forms.Label();
			this.labelPort = new System.Windows.Forms.Label();
			this.labelReceiveTimeout = new System.Windows.Forms.Label();
			this.labelSendTimeout = new System.Windows.Forms.Label();
			this.textBoxDescription = new System.Windows.Forms.TextBox();
			this.textBoxUserName = new System.Windows.Forms.TextBox();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.textBoxEmailAddress = new System.Windows.Forms.TextBox();
			this.textBoxPop3Server = new System.Windows.Forms.TextBox();
			this.textBoxSMTPServer = new System.Windows.Forms.TextBox();
			this.textBoxPort = new System.Windows.Forms.TextBox();
			this.textBoxReceiveTimeout = new System.Windows.Forms.TextBox();
			this.textBoxSendTimeout = new System.Windows.Forms.TextBox();
			this.buttonAddAccount = new System.Windows.Forms.Button();
			this.buttonEditAccount = new System.Windows.Forms.Button();
			this.buttonRemoveAccount = new System.Windows.Forms.Button();
			this.radioButtonHeadersOnly = new System.Windows.Forms.RadioButton();
			this.radioButtonHeadersAndFirst = new System.Windows.Forms.RadioButton();
			this.radioButtonHeadersAndBody = new System.Windows.Forms.RadioButton();
			this.textBoxLines = new System.Windows.Forms.TextBox();
			this.checkBoxLimitEmails = new System.Windows.Forms.CheckBox();
			this.textBoxEmailLimit = new System.Windows.Forms.TextBox();
			this.labelLargeEmailSizeLimit = new System.Windows.Forms.Label();
			this.textBoxLargeEmailSizeLimit = new System.Windows.Forms.TextBox();
			this.checkBoxUseStatusColouring = new System.Windows.Forms.CheckBox();
			this.buttonNeutralColour = new System.Windows.Forms.Button();
			this.buttonBlackListColour = new System.Windows.Forms.Button();
			this.buttonFriendsListColour = new System.Windows.Forms.Button();
			this.checkBoxDisplayNewAsBold = new System.Windows.Forms.CheckBox();
			this.checkBoxDisplayNewUntilClicked = new System.Windows.Forms.CheckBox();
			this.checkBoxAutoMark = new System.Windows.Forms.CheckBox();
			this.labelColumns = new System.Windows.Forms.Label();
			this.listBoxColumns = new System.Windows.Forms.ListBox();
			this.checkBoxColumnVisible = new System.Windows.Forms.CheckBox();
			this.buttonMoveUp = new System.Windows.Forms.Button();
			this.buttonMoveDown = new System.Windows.Forms.Button();
			this.checkBoxUseThirdPartyBlackLists = new System.Windows.Forms.CheckBox();
			this.checkBoxThirdPartyMarkForDeletion = new System.Windows.Forms.CheckBox();
			this.checkBoxThirdPartyAddToBlackList = new System.Windows.Forms.CheckBox();
			this.checkBoxUseSpamKeywords = new System.Windows.Forms.CheckBox();
			this.checkBoxBlacklistOnKeyWord = new System.Windows.Forms.CheckBox();
			this.listBoxKeywords = new System.Windows.Forms.ListBox();
			this.textBoxKeyword = new System.Windows.Forms.TextBox();
			this.buttonAddKeyword = new System.Windows.Forms.Button();
			this.buttonDeleteKeyword = new System.Windows.Forms.Button();
			this.checkBoxUseTimer = new System.Windows.Forms.CheckBox();
			this.textBoxTimerMins = new System.Windows.Forms.TextBox();
			this.checkBoxPlaySound = new System.Windows.Forms.CheckBox();
			this.textBoxSoundFile = new System.Windows.Forms.TextBox();
			this.buttonBrowseSound = new System.Windows.Forms.Button();
			this.labelLicenseKey = new System.Windows.Forms.Label();
			this.labelLicenseEmail = new System.Windows.Forms.Label();
			this.textBoxLicenseKey = new System.Windows.Forms.TextBox();
			this.textBoxLicenseEmail = new System.Windows.Forms.TextBox();
			this.buttonActivate = new System.Windows.Forms.Button();
			this.tabControlOptions.SuspendLayout();
			this.tabPageAccounts.SuspendLayout();
			this.tabPageRetrieval.SuspendLayout();
			this.tabPageDisplay.SuspendLayout();
			this.tabPageSpam.SuspendLayout();
			this.tabPageNotification.SuspendLayout();
			this.tabPageLicence.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControlOptions
			// 
			this.tabControlOptions.Controls.Add(this.tabPageAccounts);
			this.tabControlOptions.Controls.Add(this.tabPageRetrieval);
			this.tabControlOptions.Controls.Add(this.tabPageDisplay);
			this.tabControlOptions.Controls.Add(this.tabPageSpam);
			this.tabControlOptions.Controls.Add(this.tabPageNotification);
			this.tabControlOptions.Controls.Add(this.tabPageLicence);
			this.tabControlOptions.Location = new System.Drawing.Point(8, 8);
			this.tabControlOptions.Name = "tabControlOptions";
			this.tabControlOptions.SelectedIndex = 0;
			this.tabControlOptions.Size = new System.Drawing.Size(464, 320);
			this.tabControlOptions.TabIndex = 0;
			// 
			// tabPageAccounts: the list, the fields of the selected account, Add, Edit and Remove
			// 
			this.tabPageAccounts.Text = "Accounts";
			this.listBoxAccounts.Location = new System.Drawing.Point(8, 8);
			this.listBoxAccounts.Size = new System.Drawing.Size(144, 264);
			this.listBoxAccounts.SelectedIndexChanged += new System.EventHandler(this.listBoxAccounts_SelectedIndexChanged);
			this.labelDescription.Location = new System.Drawing.Point(160, 11);
			this.labelDescription.Size = new System.Drawing.Size(120, 16);
			this.labelDescription.Text = "Description";
			this.textBoxDescription.Location = new System.Drawing.Point(284, 8);
			this.textBoxDescription.Size = new System.Drawing.Size(164, 20);
			this.labelUserName.Location = new System.Drawing.Point(160, 37);
			this.labelUserName.Size = new System.Drawing.Size(120, 16);
			this.labelUserName.Text = "User name";
			this.textBoxUserName.Location = new System.Drawing.Point(284, 34);
			this.textBoxUserName.Size = new System.Drawing.Size(164, 20);
			this.labelPassword.Location = new System.Drawing.Point(160, 63);
			this.labelPassword.Size = new System.Drawing.Size(120, 16);
			this.labelPassword.Text = "Password";
			this.textBoxPassword.Location = new System.Drawing.Point(284, 60);
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(164, 20);
			this.labelEmailAddress.Location = new System.Drawing.Point(160, 89);
			this.labelEmailAddress.Size = new System.Drawing.Size(120, 16);
			this.labelEmailAddress.Text = "E-mail address";
			this.textBoxEmailAddress.Location = new System.Drawing.Point(284, 86);
			this.textBoxEmailAddress.Size = new System.Drawing.Size(164, 20);
			this.labelPop3Server.Location = new System.Drawing.Point(160, 115);
			this.labelPop3Server.Size = new System.Drawing.Size(120, 16);
			this.labelPop3Server.Text = "POP3 server";
			this.textBoxPop3Server.Location = new System.Drawing.Point(284, 112);
			this.textBoxPop3Server.Size = new System.Drawing.Size(164, 20);
			this.labelSMTPServer.Location = new System.Drawing.Point(160, 141);
			this.labelSMTPServer.Size = new System.Drawing.Size(120, 16);
			this.labelSMTPServer.Text = "SMTP server";
			this.textBoxSMTPServer.Location = new System.Drawing.Point(284, 138);
			this.textBoxSMTPServer.Size = new System.Drawing.Size(164, 20);
			this.labelPort.Location = new System.Drawing.Point(160, 167);
			this.labelPort.Size = new System.Drawing.Size(120, 16);
			this.labelPort.Text = "Port";
			this.textBoxPort.Location = new System.Drawing.Point(284, 164);
			this.textBoxPort.Size = new System.Drawing.Size(64, 20);
			this.textBoxPort.Text = "110";
			this.labelReceiveTimeout.Location = new System.Drawing.Point(160, 193);
			this.labelReceiveTimeout.Size = new System.Drawing.Size(120, 16);
			this.labelReceiveTimeout.Text = "Receive timeout (ms)";
			this.textBoxReceiveTimeout.Location = new System.Drawing.Point(284, 190);
			this.textBoxReceiveTimeout.Size = new System.Drawing.Size(64, 20);
			this.textBoxReceiveTimeout.Text = "15000";
			this.labelSendTimeout.Location = new System.Drawing.Point(160, 219);
			this.labelSendTimeout.Size = new System.Drawing.Size(120, 16);
			this.labelSendTimeout.Text = "Send timeout (ms)";
			this.textBoxSendTimeout.Location = new System.Drawing.Point(284, 216);
			this.textBoxSendTimeout.Size = new System.Drawing.Size(64, 20);
			this.textBoxSendTimeout.Text = "15000";
			this.buttonAddAccount.Location = new System.Drawing.Point(160, 250);
			this.buttonAddAccount.Size = new System.Drawing.Size(75, 23);
			this.buttonAddAccount.Text = "Add";
			this.buttonAddAccount.Click += new System.EventHandler(this.buttonAddAccount_Click);
			this.buttonEditAccount.Location = new System.Drawing.Point(244, 250);
			this.buttonEditAccount.Size = new System.Drawing.Size(75, 23);
			this.buttonEditAccount.Text = "Edit";
			this.buttonEditAccount.Click += new System.EventHandler(this.buttonEditAccount_Click);
			this.buttonRemoveAccount.Location = new System.Drawing.Point(328, 250);
			this.buttonRemoveAccount.Size = new System.Drawing.Size(75, 23);
			this.buttonRemoveAccount.Text = "Remove";
			this.buttonRemoveAccount.Click += new System.EventHandler(this.buttonRemoveAccount_Click);
			this.tabPageAccounts.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.listBoxAccounts, this.labelDescription, this.textBoxDescription, this.labelUserName, this.textBoxUserName,
				this.labelPassword, this.textBoxPassword, this.labelEmailAddress, this.textBoxEmailAddress,
				this.labelPop3Server, this.textBoxPop3Server, this.labelSMTPServer, this.textBoxSMTPServer,
				this.labelPort, this.textBoxPort, this.labelReceiveTimeout, this.textBoxReceiveTimeout,
				this.labelSendTimeout, this.textBoxSendTimeout, this.buttonAddAccount, this.buttonEditAccount, this.buttonRemoveAccount});
			// 
			// tabPageRetrieval
			// 
			this.tabPageRetrieval.Text = "Retrieval";
			this.radioButtonHeadersOnly.Location = new System.Drawing.Point(8, 8);
			this.radioButtonHeadersOnly.Size = new System.Drawing.Size(300, 20);
			this.radioButtonHeadersOnly.Text = "Headers only";
			this.radioButtonHeadersAndFirst.Location = new System.Drawing.Point(8, 32);
			this.radioButtonHeadersAndFirst.Size = new System.Drawing.Size(240, 20);
			this.radioButtonHeadersAndFirst.Text = "Headers and the first lines, how many:";
			this.textBoxLines.Location = new System.Drawing.Point(256, 32);
			this.textBoxLines.Size = new System.Drawing.Size(64, 20);
			this.radioButtonHeadersAndBody.Location = new System.Drawing.Point(8, 56);
			this.radioButtonHeadersAndBody.Size = new System.Drawing.Size(300, 20);
			this.radioButtonHeadersAndBody.Text = "Headers and body";
			this.checkBoxLimitEmails.Location = new System.Drawing.Point(8, 92);
			this.checkBoxLimitEmails.Size = new System.Drawing.Size(240, 20);
			this.checkBoxLimitEmails.Text = "Retrieve at most this many e-mails:";
			this.textBoxEmailLimit.Location = new System.Drawing.Point(256, 92);
			this.textBoxEmailLimit.Size = new System.Drawing.Size(64, 20);
			this.labelLargeEmailSizeLimit.Location = new System.Drawing.Point(8, 126);
			this.labelLargeEmailSizeLimit.Size = new System.Drawing.Size(240, 16);
			this.labelLargeEmailSizeLimit.Text = "Large e-mail size limit (K):";
			this.textBoxLargeEmailSizeLimit.Location = new System.Drawing.Point(256, 124);
			this.textBoxLargeEmailSizeLimit.Size = new System.Drawing.Size(96, 20);
			this.tabPageRetrieval.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.radioButtonHeadersOnly, this.radioButtonHeadersAndFirst, this.textBoxLines, this.radioButtonHeadersAndBody,
				this.checkBoxLimitEmails, this.textBoxEmailLimit, this.labelLargeEmailSizeLimit, this.textBoxLargeEmailSizeLimit});
			// 
			// tabPageDisplay: colouring, new mail, and the mail list's columns
			// 
			this.tabPageDisplay.Text = "Display";
			this.checkBoxUseStatusColouring.Location = new System.Drawing.Point(8, 8);
			this.checkBoxUseStatusColouring.Size = new System.Drawing.Size(300, 20);
			this.checkBoxUseStatusColouring.Text = "Colour the mail list by status";
			this.buttonNeutralColour.Location = new System.Drawing.Point(8, 32);
			this.buttonNeutralColour.Size = new System.Drawing.Size(96, 23);
			this.buttonNeutralColour.Text = "Neutral...";
			this.buttonNeutralColour.Click += new System.EventHandler(this.buttonColour_Click);
			this.buttonBlackListColour.Location = new System.Drawing.Point(112, 32);
			this.buttonBlackListColour.Size = new System.Drawing.Size(96, 23);
			this.buttonBlackListColour.Text = "Blacklist...";
			this.buttonBlackListColour.Click += new System.EventHandler(this.buttonColour_Click);
			this.buttonFriendsListColour.Location = new System.Drawing.Point(216, 32);
			this.buttonFriendsListColour.Size = new System.Drawing.Size(96, 23);
			this.buttonFriendsListColour.Text = "Friends...";
			this.buttonFriendsListColour.Click += new System.EventHandler(this.buttonColour_Click);
			this.checkBoxDisplayNewAsBold.Location = new System.Drawing.Point(8, 62);
			this.checkBoxDisplayNewAsBold.Size = new System.Drawing.Size(300, 20);
			this.checkBoxDisplayNewAsBold.Text = "Show new mail in bold";
			this.checkBoxDisplayNewUntilClicked.Location = new System.Drawing.Point(8, 84);
			this.checkBoxDisplayNewUntilClicked.Size = new System.Drawing.Size(300, 20);
			this.checkBoxDisplayNewUntilClicked.Text = "Keep new mail new until it is clicked";
			this.checkBoxAutoMark.Location = new System.Drawing.Point(8, 106);
			this.checkBoxAutoMark.Size = new System.Drawing.Size(300, 20);
			this.checkBoxAutoMark.Text = "Mark blacklisted mail for deletion";
			this.labelColumns.Location = new System.Drawing.Point(8, 134);
			this.labelColumns.Size = new System.Drawing.Size(200, 16);
			this.labelColumns.Text = "Mail list columns";
			this.listBoxColumns.Location = new System.Drawing.Point(8, 152);
			this.listBoxColumns.Size = new System.Drawing.Size(200, 134);
			this.listBoxColumns.SelectedIndexChanged += new System.EventHandler(this.listBoxColumns_SelectedIndexChanged);
			this.checkBoxColumnVisible.Location = new System.Drawing.Point(216, 152);
			this.checkBoxColumnVisible.Size = new System.Drawing.Size(96, 20);
			this.checkBoxColumnVisible.Text = "Visible";
			this.checkBoxColumnVisible.CheckedChanged += new System.EventHandler(this.checkBoxColumnVisible_CheckedChanged);
			this.buttonMoveUp.Location = new System.Drawing.Point(216, 178);
			this.buttonMoveUp.Size = new System.Drawing.Size(96, 23);
			this.buttonMoveUp.Text = "Move up";
			this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
			this.buttonMoveDown.Location = new System.Drawing.Point(216, 206);
			this.buttonMoveDown.Size = new System.Drawing.Size(96, 23);
			this.buttonMoveDown.Text = "Move down";
			this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
			this.tabPageDisplay.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.checkBoxUseStatusColouring, this.buttonNeutralColour, this.buttonBlackListColour, this.buttonFriendsListColour,
				this.checkBoxDisplayNewAsBold, this.checkBoxDisplayNewUntilClicked, this.checkBoxAutoMark,
				this.labelColumns, this.listBoxColumns, this.checkBoxColumnVisible, this.buttonMoveUp, this.buttonMoveDown});
			// 
			// tabPageSpam
			// 
			this.tabPageSpam.Text = "Spam";
			this.checkBoxUseThirdPartyBlackLists.Location = new System.Drawing.Point(8, 8);
			this.checkBoxUseThirdPartyBlackLists.Size = new System.Drawing.Size(400, 20);
			this.checkBoxUseThirdPartyBlackLists.Text = "Check senders against third-party blacklists";
			this.checkBoxThirdPartyMarkForDeletion.Location = new System.Drawing.Point(24, 30);
			this.checkBoxThirdPartyMarkForDeletion.Size = new System.Drawing.Size(400, 20);
			this.checkBoxThirdPartyMarkForDeletion.Text = "Mark mail found there for deletion";
			this.checkBoxThirdPartyAddToBlackList.Location = new System.Drawing.Point(24, 52);
			this.checkBoxThirdPartyAddToBlackList.Size = new System.Drawing.Size(400, 20);
			this.checkBoxThirdPartyAddToBlackList.Text = "Add its sender to the blacklist";
			this.checkBoxUseSpamKeywords.Location = new System.Drawing.Point(8, 80);
			this.checkBoxUseSpamKeywords.Size = new System.Drawing.Size(400, 20);
			this.checkBoxUseSpamKeywords.Text = "Look for spam keywords";
			this.checkBoxBlacklistOnKeyWord.Location = new System.Drawing.Point(24, 102);
			this.checkBoxBlacklistOnKeyWord.Size = new System.Drawing.Size(400, 20);
			this.checkBoxBlacklistOnKeyWord.Text = "Add the sender of mail with a keyword to the blacklist";
			this.listBoxKeywords.Location = new System.Drawing.Point(8, 130);
			this.listBoxKeywords.Size = new System.Drawing.Size(200, 147);
			this.textBoxKeyword.Location = new System.Drawing.Point(216, 130);
			this.textBoxKeyword.Size = new System.Drawing.Size(160, 20);
			this.buttonAddKeyword.Location = new System.Drawing.Point(216, 156);
			this.buttonAddKeyword.Size = new System.Drawing.Size(75, 23);
			this.buttonAddKeyword.Text = "Add";
			this.buttonAddKeyword.Click += new System.EventHandler(this.buttonAddKeyword_Click);
			this.buttonDeleteKeyword.Location = new System.Drawing.Point(216, 184);
			this.buttonDeleteKeyword.Size = new System.Drawing.Size(75, 23);
			this.buttonDeleteKeyword.Text = "Delete";
			this.buttonDeleteKeyword.Click += new System.EventHandler(this.buttonDeleteKeyword_Click);
			this.tabPageSpam.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.checkBoxUseThirdPartyBlackLists, this.checkBoxThirdPartyMarkForDeletion, this.checkBoxThirdPartyAddToBlackList,
				this.checkBoxUseSpamKeywords, this.checkBoxBlacklistOnKeyWord, this.listBoxKeywords, this.textBoxKeyword,
				this.buttonAddKeyword, this.buttonDeleteKeyword});
			// 
			// tabPageNotification
			// 
			this.tabPageNotification.Text = "Notification";
			this.checkBoxUseTimer.Location = new System.Drawing.Point(8, 8);
			this.checkBoxUseTimer.Size = new System.Drawing.Size(240, 20);
			this.checkBoxUseTimer.Text = "Retrieve mail every this many minutes:";
			this.textBoxTimerMins.Location = new System.Drawing.Point(256, 8);
			this.textBoxTimerMins.Size = new System.Drawing.Size(64, 20);
			this.checkBoxPlaySound.Location = new System.Drawing.Point(8, 40);
			this.checkBoxPlaySound.Size = new System.Drawing.Size(300, 20);
			this.checkBoxPlaySound.Text = "Play a sound on new mail";
			this.textBoxSoundFile.Location = new System.Drawing.Point(24, 64);
			this.textBoxSoundFile.Size = new System.Drawing.Size(320, 20);
			this.buttonBrowseSound.Location = new System.Drawing.Point(352, 62);
			this.buttonBrowseSound.Size = new System.Drawing.Size(75, 23);
			this.buttonBrowseSound.Text = "Browse...";
			this.buttonBrowseSound.Click += new System.EventHandler(this.buttonBrowseSound_Click);
			this.tabPageNotification.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.checkBoxUseTimer, this.textBoxTimerMins, this.checkBoxPlaySound, this.textBoxSoundFile, this.buttonBrowseSound});
			// 
			// tabPageLicence
			// 
			this.tabPageLicence.Text = "Licence";
			this.labelLicenseKey.Location = new System.Drawing.Point(8, 11);
			this.labelLicenseKey.Size = new System.Drawing.Size(96, 16);
			this.labelLicenseKey.Text = "Licence key";
			this.textBoxLicenseKey.Location = new System.Drawing.Point(112, 8);
			this.textBoxLicenseKey.Size = new System.Drawing.Size(260, 20);
			this.labelLicenseEmail.Location = new System.Drawing.Point(8, 37);
			this.labelLicenseEmail.Size = new System.Drawing.Size(96, 16);
			this.labelLicenseEmail.Text = "E-mail address";
			this.textBoxLicenseEmail.Location = new System.Drawing.Point(112, 34);
			this.textBoxLicenseEmail.Size = new System.Drawing.Size(260, 20);
			this.buttonActivate.Location = new System.Drawing.Point(112, 64);
			this.buttonActivate.Size = new System.Drawing.Size(75, 23);
			this.buttonActivate.Text = "Activate";
			this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
			this.tabPageLicence.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.labelLicenseKey, this.textBoxLicenseKey, this.labelLicenseEmail, this.textBoxLicenseEmail, this.buttonActivate});
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(316, 336);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(397, 336);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// FormOptions
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(480, 368);
			this.Controls.Add(this.tabControlOptions);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.tabPageAccounts.ResumeLayout(false);
			this.tabPageRetrieval.ResumeLayout(false);
			this.tabPageDisplay.ResumeLayout(false);
			this.tabPageSpam.ResumeLayout(false);
			this.tabPageNotification.ResumeLayout(false);
			this.tabPageLicence.ResumeLayout(false);
			this.tabControlOptions.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		// Reads a whole number of 0 or more from a text box; tells the user when it is not one
		private bool ReadNumber(TextBox box, string name, out int value)
		{
			// Text that is not numeric keeps d at -1 and so fails the range test. Examples: "12"
			// gives 12; "3.5" fails the whole-number test; "-1" and "3000000000" fail the range
			// test.
			value = 0;
			double d = -1;
			if ( General.IsNumeric(box.Text) )
			{
				d = double.Parse(box.Text, NumberStyles.Any, NumberFormatInfo.InvariantInfo);
			}
			if ( d < 0 || d > int.MaxValue || d != Math.Floor(d) )
			{
				MessageBox.Show(name + " must be a whole number of 0 or more.", "Options", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			// The cast is exact, since d is whole and lies between 0 and int.MaxValue.
			value = (int)d;
			return true;
		}

		#region Accounts
		private void FillAccounts(int select)
		{
			listBoxAccounts.Items.Clear();
			foreach ( Account a in accounts )
			{
				listBoxAccounts.Items.Add(a.Description);
			}
			// Setting SelectedIndex may raise SelectedIndexChanged. Its handler ignores -1, so the
			// fields then keep whatever they hold.
			listBoxAccounts.SelectedIndex = select;
		}

		private void listBoxAccounts_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ( listBoxAccounts.SelectedIndex < 0 )
			{
				return;
			}
			// Rows line up with accounts because FillAccounts adds them in list order.
			Account a = (Account)accounts[listBoxAccounts.SelectedIndex];
			textBoxDescription.Text = a.Description;
			textBoxUserName.Text = a.UserName;
			textBoxPassword.Text = a.Password;
			textBoxEmailAddress.Text = a.EmailAddress;
			textBoxPop3Server.Text = a.Pop3Server;
			textBoxSMTPServer.Text = a.SMTPServer;
			textBoxPort.Text = a.Port.ToString();
			textBoxReceiveTimeout.Text = a.ReceiveTimeout.ToString();
			textBoxSendTimeout.Text = a.SendTimeout.ToString();
		}

		// A new Account from the fields, or null (after telling the user) when they are not valid
		private Account AccountFromFields()
		{
			// Only these two fields are required, and they are checked after trimming; user name,
			// password, address and SMTP server may be empty.
			if ( textBoxDescription.Text.Trim().Length == 0 || textBoxPop3Server.Text.Trim().Length == 0 )
			{
				MessageBox.Show("An account needs a description and a POP3 server.", "Options", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}
			int port, receiveTimeout, sendTimeout;
			// || stops at the first bad number, so the user sees one message at a time.
			if ( !ReadNumber(textBoxPort, "The port", out port) ||
				!ReadNumber(textBoxReceiveTimeout, "The receive timeout", out receiveTimeout) ||
				!ReadNumber(textBoxSendTimeout, "The send timeout", out sendTimeout) )
			{
				return null;
			}
			Account a = new Account(textBoxDescription.Text.Trim(), textBoxUserName.Text, textBoxPassword.Text,
				textBoxEmailAddress.Text, textBoxPop3Server.Text.Trim(), textBoxSMTPServer.Text, port);
			a.ReceiveTimeout = receiveTimeout;
			a.SendTimeout = sendTimeout;
			return a;
		}

		private void buttonAddAccount_Click(object sender, System.EventArgs e)
		{
			Account a = AccountFromFields();
			if ( a != null )
			{
				accounts.Add(a);
				accountsChanged = true;
				// The new account is appended and selected, which reloads the fields from it.
				FillAccounts(accounts.Count - 1);
			}
		}

		private void buttonEditAccount_Click(object sender, System.EventArgs e)
		{
			int i = listBoxAccounts.SelectedIndex;
			if ( i < 0 )
			{
				return;
			}
			Account a = AccountFromFields();
			if ( a != null )
			{
				// A new object replaces the entry, so the Account it came from, still referenced
				// by DB.Accounts, is unchanged.
				accounts[i] = a;
				accountsChanged = true;
				FillAccounts(i);
			}
		}

		private void buttonRemoveAccount_Click(object sender, System.EventArgs e)
		{
			int i = listBoxAccounts.SelectedIndex;
			if ( i >= 0 )
			{
				accounts.RemoveAt(i);
				accountsChanged = true;
				// Nothing is selected afterwards, so the fields still show the removed account,
				// and Add right after would put it back.
				FillAccounts(-1);
			}
		}
		#endregion

		#region Display
		private void buttonColour_Click(object sender, System.EventArgs e)
		{
			Button button = (Button)sender;
			// One handler serves all three colour buttons through sender; cancelling the colour
			// dialog leaves the colour unchanged.
			ColorDialog dialog = new ColorDialog();
			dialog.Color = button.BackColor;
			if ( dialog.ShowDialog(this) == DialogResult.OK )
			{
				button.BackColor = dialog.Color;
			}
		}

		// Lists the columns in their order and selects the one with the given heading
		private void FillColumns(string heading)
		{
			// Sorting before the rows are filled makes row i and element i the same column, which
			// lets Find's index serve as the list box row.
			columns.m_listViewColumnConfigurations.Sort();
			listBoxColumns.Items.Clear();
			foreach ( ListViewColumnConfiguration c in columns.m_listViewColumnConfigurations )
			{
				listBoxColumns.Items.Add(c.Heading);
			}
			if ( heading != null )
			{
				listBoxColumns.SelectedIndex = columns.Find(heading);
			}
		}

		private ListViewColumnConfiguration SelectedColumn()
		{
			if ( listBoxColumns.SelectedIndex < 0 )
			{
				return null;
			}
			// The column is found by its heading rather than by its row, the same lookup the move
			// buttons use.
			return columns.m_listViewColumnConfigurations[columns.Find((string)listBoxColumns.SelectedItem)];
		}

		private void listBoxColumns_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListViewColumnConfiguration c = SelectedColumn();
			if ( c != null )
			{
				checkBoxColumnVisible.Checked = c.Visible;
				// Delete stays shown, as it stays first: every row's check box sits in list column 1
				checkBoxColumnVisible.Enabled = c.Signature != (int)ListViewMail.lvMailColumnSignature.Delete;
			}
		}

		private void checkBoxColumnVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			ListViewColumnConfiguration c = SelectedColumn();
			// Selecting a column sets Checked from Visible, which raises this event with equal
			// values; the comparison keeps that from counting as a change.
			if ( c != null && c.Visible != checkBoxColumnVisible.Checked )
			{
				c.Visible = checkBoxColumnVisible.Checked;
				columnsChanged = true;
			}
		}

		private void buttonMoveUp_Click(object sender, System.EventArgs e)
		{
			if ( listBoxColumns.SelectedIndex >= 0 )
			{
				string heading = (string)listBoxColumns.SelectedItem;
				// columnsChanged is set whatever MoveUp does. FillColumns then re-sorts the list
				// and reselects the same column by its heading.
				columns.MoveUp(columns.Find(heading));
				columnsChanged = true;
				FillColumns(heading);
			}
		}

		private void buttonMoveDown_Click(object sender, System.EventArgs e)
		{
			if ( listBoxColumns.SelectedIndex >= 0 )
			{
				string heading = (string)listBoxColumns.SelectedItem;
				columns.MoveDown(columns.Find(heading));
				columnsChanged = true;
				FillColumns(heading);
			}
		}
		#endregion

		#region Spam keywords
		private void FillKeywords()
		{
			listBoxKeywords.Items.Clear();
			// The list is rebuilt from the table each time, so after an add or a delete it shows
			// exactly what the table holds.
			foreach ( object word in xmlDatabase.Keywords() )
			{
				listBoxKeywords.Items.Add(word);
			}
		}

		private void buttonAddKeyword_Click(object sender, System.EventArgs e)
		{
			string word = textBoxKeyword.Text.Trim();
			// Input is trimmed first, so "  spam " adds "spam", and whitespace alone counts as
			// empty.
			if ( word.Length == 0 || xmlDatabase.KeywordExists(word) )
			{
				MessageBox.Show("Enter a keyword that is not in the list yet.", "Options", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			xmlDatabase.AddKeyword(word);
			textBoxKeyword.Text = "";
			FillKeywords();
		}

		private void buttonDeleteKeyword_Click(object sender, System.EventArgs e)
		{
			if ( listBoxKeywords.SelectedIndex >= 0 )
			{
				xmlDatabase.DeleteKeyword(listBoxKeywords.SelectedItem.ToString());
				FillKeywords();
			}
		}
		#endregion

		private void buttonBrowseSound_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			// Only .wav files are offered, but a path typed into the box is taken as it is.
			dialog.Filter = "Sound files (*.wav)|*.wav";
			if ( dialog.ShowDialog(this) == DialogResult.OK )
			{
				textBoxSoundFile.Text = dialog.FileName;
			}
		}

		// Activation takes the key and e-mail address at once; a refused or failed one puts
		// the previous ones back, so a refused key never keeps an earlier activation
		private void buttonActivate_Click(object sender, System.EventArgs e)
		{
			string oldKey = DB.License.LicenseKey;
			string oldEmail = DB.License.EmailAddress;
			// Activate takes no arguments, so the typed key and address go onto DB.License before
			// the call.
			DB.License.LicenseKey = textBoxLicenseKey.Text.Trim();
			DB.License.EmailAddress = textBoxLicenseEmail.Text.Trim();
			// This default reason covers a false return; the catch replaces it when the call
			// throws.
			string reason = "The licence key was refused.";
			bool activated = false;
			try
			{
				// A thrown exception leaves activated false and changes only the message shown.
				activated = DB.License.Activate();
			}
			catch ( Exception ex )
			{
				reason = "The licence service could not be reached: " + ex.Message;
			}
			if ( activated )
			{
				// Success changes DB.License in memory only; nothing is written to the file until
				// SaveOptions runs, as it does on OK.
				MessageBox.Show("The licence key is activated.", "Licence", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				DB.License.LicenseKey = oldKey;
				DB.License.EmailAddress = oldEmail;
				MessageBox.Show("Activation failed. " + reason, "Licence", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			int lines, emailLimit, largeEmailSizeLimit, timerMins;
			// All four numbers are checked before DB.options is touched. On a bad one the method
			// returns with DialogResult unset, so the dialog stays open and DB is unchanged.
			if ( !ReadNumber(textBoxLines, "The number of lines", out lines) ||
				!ReadNumber(textBoxEmailLimit, "The e-mail limit", out emailLimit) ||
				!ReadNumber(textBoxLargeEmailSizeLimit, "The large e-mail size limit", out largeEmailSizeLimit) ||
				!ReadNumber(textBoxTimerMins, "The minutes", out timerMins) )
			{
				return;
			}

			// o is DB.options itself, so every assignment below changes the shared object
			// directly.
			Options o = DB.options;
			if ( radioButtonHeadersOnly.Checked )
			{
				o.MessageRetrieval = (int)MailBox.message_retrieval.HeadersOnly;
			}
			else if ( radioButtonHeadersAndFirst.Checked )
			{
				o.MessageRetrieval = (int)MailBox.message_retrieval.HeadersAndFirst;
			}
			else if ( radioButtonHeadersAndBody.Checked )
			{
				o.MessageRetrieval = (int)MailBox.message_retrieval.HeadersAndBody;
			}
			o.RetrieveNumberOfLines = lines;
			o.LimitEmails = checkBoxLimitEmails.Checked;
			o.EmailLimit = emailLimit;
			o.LargeEmailSizeLimit = largeEmailSizeLimit;

			o.UseStatusColouring = checkBoxUseStatusColouring.Checked;
			// These setters store the ARGB ints that reach the file.
			o.NeutralColour = buttonNeutralColour.BackColor;
			o.BlackListColour = buttonBlackListColour.BackColor;
			o.FriendsListColour = buttonFriendsListColour.BackColor;
			o.DisplayNewAsBold = checkBoxDisplayNewAsBold.Checked;
			o.DisplayNewUntilClicked = checkBoxDisplayNewUntilClicked.Checked;
			o.AutoMark = checkBoxAutoMark.Checked;

			o.UseThirdPartyBlackLists = checkBoxUseThirdPartyBlackLists.Checked;
			o.ThirdPartyMarkForDeletion = checkBoxThirdPartyMarkForDeletion.Checked;
			o.ThirdPartyAddToBlackList = checkBoxThirdPartyAddToBlackList.Checked;
			o.UseSpamKeywords = checkBoxUseSpamKeywords.Checked;
			o.BlacklistOnKeyWord = checkBoxBlacklistOnKeyWord.Checked;

			o.UseTimer = checkBoxUseTimer.Checked;
			o.TimerMins = timerMins;
			o.PlaySound = checkBoxPlaySound.Checked;
			o.SoundFile = textBoxSoundFile.Text;

			// A key typed here without Activate is not activated
			if ( textBoxLicenseKey.Text.Trim() != (DB.License.LicenseKey == null ? "" : DB.License.LicenseKey) )
			{
				// Example: a null stored key and an empty box compare equal as "", so Activated is
				// kept. Any other difference replaces the key and clears Activated.
				DB.License.LicenseKey = textBoxLicenseKey.Text.Trim();
				DB.License.Activated = false;
			}
			// The address is taken even when the key is unchanged, and no new activation is
			// attempted.
			DB.License.EmailAddress = textBoxLicenseEmail.Text.Trim();

			if ( accountsChanged )
			{
				// A fresh AccountList is built, so the dialog's ArrayList is not shared with DB
				// afterwards.
				AccountList list = new AccountList();
				foreach ( Account a in accounts )
				{
					list.Add(a);
				}
				DB.Accounts = list;
			}
			if ( columnsChanged )
			{
				// columns is never null here: setting columnsChanged needs a selected row, and
				// rows exist only when columns was built.
				o.LVMailConfiguration = columns;
			}
			if ( accountsChanged || columnsChanged )
			{
				// Changes to the options alone never set m_dirtyView.
				m_dirtyView = true;
			}

			// Writes the licence too, including any earlier Activate. If it throws, DialogResult
			// is never set.
			DB.SaveOptions();
			// Setting DialogResult closes the modal dialog. buttonOK has no DialogResult of its
			// own, so this line is the only way OK closes it.
			this.DialogResult = DialogResult.OK;
		}
	}
}

/*
 * Holds one mail account's settings in an XML-serializable form and owns the MailBox used to reach
 * its POP3 server. The Password and PasswordEncrypted setters keep each other in step, so the
 * clear password is still available after loading from XML. Setting Port, ReceiveTimeout or
 * SendTimeout rebuilds the MailBox from all three current values. ReadMail and DeleteMail each
 * connect, log in, act and disconnect. They pass a MailBoxCallBack that reports
 * abortCurrentOperation, and AccountList sets that flag from outside.
 */
using MailRadar.EvdaNix;
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MailRadar {
	// Account class
	// contains representation of an account for an email account
	#region Account class
	[Serializable()]
	public class Account {
		// Attributes for account class
		private string description;
		private string userName;
		private string password;
		private string password_encrypted;
		private string emailAddress;
		private string pop3Server;
		private string sMTPServer;
		/// <summary>
		/// 110 is the standard POP3 port; it is the default when no Port is set.
		/// </summary>
		private int m_port = 110;
		private int m_rec_timeout = 15000;
		private int m_send_timeout = 15000;
		// Intended behaviour for abort was for a mail read end operation to be aborted
		// via a separate thread.  However in practice it only aborted rarely,
		// at fixed points in process - suspected threading behaviour.
		[XmlIgnore]
		public bool abortCurrentOperation = false;
		[XmlIgnore]
		private MailBox m_MailBox = null;

		#region Attribute Properties

		public string Description {
			get { return description; }
			set { description = value; }
		}

		public string UserName {
			get { return userName; }
			set { userName = value; }
		}

		// Only the encrypted password is written; a settings file that holds the password in clear
		// is still read
		public string Password {
			get { return password; }
			// Every assignment re-encrypts with a fresh random salt and IV, so setting the same
			// password twice gives different PasswordEncrypted text. A null password leaves both
			// fields null.
			set { password = value; password_encrypted = value == null ? null : new Encryption(value).encrypt(); }
		}

		public bool ShouldSerializePassword() {
			return false;
		}

		public string PasswordEncrypted {
			get { return password_encrypted; }
			// Runs when XML is loaded. Text that Encryption.encrypt did not produce makes the
			// decrypt call throw here, for example on malformed base64.
			set { password_encrypted = value; password = value == null ? null : new Encryption().decrypt(value); }
		}

		public string EmailAddress {
			get { return emailAddress; }
			set { emailAddress = value; }
		}

		public string Pop3Server {
			get { return pop3Server; }
			set { pop3Server = value; }
		}

		public string SMTPServer {
			get { return sMTPServer; }
			set { sMTPServer = value; }
		}

		public int Port {
			get { return m_port; }
			// The old MailBox is dropped along with any state it held. During deserialization all
			// three setters run in turn, and because each one reads the other two fields, the last
			// MailBox built holds all three final values.
			set { m_port = value; m_MailBox = new MailBox(m_port, m_rec_timeout, m_send_timeout); }
		}

		public int ReceiveTimeout {
			get { return m_rec_timeout; }
			set { m_rec_timeout = value; m_MailBox = new MailBox(m_port, m_rec_timeout, m_send_timeout); }
		}

		public int SendTimeout {
			get { return m_send_timeout; }
			set { m_send_timeout = value; m_MailBox = new MailBox(m_port, m_rec_timeout, m_send_timeout); }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The parameterless constructor is what XmlSerializer uses. The MailBox starts with port
		/// 110 and both timeouts at 15000.
		/// </summary>
		public Account() {
			m_MailBox = new MailBox(m_port, m_rec_timeout, m_send_timeout);
		}

		public Account(string Des, string User, string Pass, string Email, string Pop3, string SMTP, int port) {
			Description = Des;
			UserName = User;
			Password = Pass;
			EmailAddress = Email;
			Pop3Server = Pop3;
			SMTPServer = SMTP;
			// This assigns the field, not Port, so the MailBox is built only once, on the next
			// line.
			m_port = port;
			m_MailBox = new MailBox(m_port, m_rec_timeout, m_send_timeout);
		}

		#endregion

		public string TextOut() {
			// The fields are joined with commas in a fixed order. The password column is the
			// encrypted text, and it changes every time Password is set.
			return Description + "," + UserName + "," + PasswordEncrypted + "," + EmailAddress + "," + Pop3Server + "," + SMTPServer;
		}

		#region MailBox

		[XmlIgnore]
		public MailBox mailBox {
			get {
				return m_MailBox;
			}
		}

		// Implementation of MailBox.IMailBoxCallBack.  Used as callback for MailBox operations
		// so that progress counters can be updated
		public class MailBoxCallBack : MailBox.IMailBoxCallBack {
			private StatusBarProgressPanel statusBarProgressPanel;

			private Account account;

			/// <summary>
			/// Polled through the MailBox.IMailBoxCallBack interface. It returns the live flag of
			/// the owning account, so AccountList.Abort takes effect on the next poll.
			/// </summary>
			public bool Aborting() {
				return account.abortCurrentOperation;
			}

			public MailBoxCallBack(object status, Account acc) {
				// A status that is not a StatusBarProgressPanel throws InvalidCastException here.
				// A null status passes the cast.
				this.statusBarProgressPanel = (StatusBarProgressPanel)status;
				this.account = acc;
			}
		}

		// Interface to read MailBox
		public bool ReadMail(object status, int RetrievalOptions, int FirstLines, int max_emails, int large_email_size_limit) {
			// Errors are shown to the user and turned into a false return, so callers only see
			// success or failure.
			try {
				MailBoxCallBack callback = new MailBoxCallBack(status, this);
				m_MailBox.ConnectAndLogin(Pop3Server, UserName, Password);
				m_MailBox.RetrieveMessages(RetrievalOptions, FirstLines, callback, max_emails, large_email_size_limit);
				// On success Disconnect runs twice: here and again in finally.
				m_MailBox.Disconnect();
				return true;
			}
			catch(MailException e) {
				MessageBox.Show(e.UserMessage,"Error");
				return false;
			}
			catch(Exception e) {
				MessageBox.Show("Problem reading email for Account:" + Description + ":" + e.Message + System.Environment.NewLine+"Please check your account settings", "Error",  MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			finally {
				try {
					// Errors from this second Disconnect, or from disconnecting after a failed
					// login, are swallowed so they cannot hide the result or the first exception.
					m_MailBox.Disconnect();
				}
				catch {}
			}
		}

		/// <summary>
		/// Unlike ReadMail, this shows nothing to the user. Exceptions reach the caller after the
		/// finally block has tried to disconnect.
		/// </summary>
		public void DeleteMail(object status) {
			try {
				MailBoxCallBack callback = new MailBoxCallBack(status, this);
				m_MailBox.ConnectAndLogin(Pop3Server, UserName, Password);
				m_MailBox.Delete(callback);
				m_MailBox.Disconnect();
			}
			catch(MailException e) {
				throw e;
			}
			catch(Exception e) {
				throw e;
			}
			finally {
				try {
					m_MailBox.Disconnect();
				}
				catch {}
			}
		}
		#endregion
	}
	#endregion
}

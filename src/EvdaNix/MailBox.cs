/*
 * Drives a POP3 session and keeps the caller's list of messages in step with the server.
 * ConnectAndLogin replaces the connection. RetrieveMessages lists the server and fetches each
 * message in part or whole; it adds those whose Message-Id is new and drops stored ones no longer
 * listed, firing events as it goes. Delete sends DELE for stored messages flagged Delete, matched
 * again by Message-Id, and Disconnect sends QUIT. m_EmailMessages is the state these calls share;
 * it lasts across them, and every reply on tcpClient must be read in full before the next command
 * is written.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections;
using System.Text;

using MailRadar;

namespace MailRadar.EvdaNix
{
	/// <summary>
	/// Summary description for MailBox.
	/// </summary>
	/// <example>
	///		The following example creates a MailBox object, logs on to a POP3 mail server,
	///		retrieves a summary of all the messages on the server and prints the subjects of
	///		each message to the console window.
	///<code>
	///		MailBox mailbox = new MailBox(110, 30000, 30000);
	///		mailbox.ConnectAndLogin("pop.example.net", "userID", "P@55w0rd");
	///		EmailMessageList emailMessages = mailbox.List();
	///		for (int MessageIndex=0; MessageIndex<emailMessages.Count; MessageIndex++) 
	///			Console.WriteLine("Message subject is '" + emailMessages[MessageIndex].Subject + "'");
	///</code>
	/// </example>
	public sealed class MailBox
	{
		private const string OKString = "+OK";
		private const string DELEString = "DELE ";
		private const string ReturnNewLineString = "\r\n";

		private MailTcpClient tcpClient;
		private EmailMessageList m_EmailMessages;

		/// <summary>
		/// EveryThing has no branch of its own in Retrieve: it is fetched with RETR and read to the
		/// terminator, like HeadersAndBody.
		/// </summary>
		public enum message_retrieval
		{
			HeadersOnly		= 0,// Only Retrieve header from email for quick retrieval
			HeadersAndFirst	= 1,// Headers and first N lines of message (header should usually fit with this)
			HeadersAndBody	= 2,// All of the message header and body
			EveryThing
		}

		/// <summary>
		/// Maps a retrieval option to display text; nLines is used only for HeadersAndFirst, and
		/// EveryThing or any other number gives "Undefined".
		/// </summary>
		public static string MessageRetrievalString(int i, int nLines)
		{
			string result = "Undefined";

			if(i == (int) message_retrieval.HeadersOnly)
			{
				return "Message Retrieval = Headers Only.";
			}
			if(i == (int) message_retrieval.HeadersAndFirst)
			{
				return "Message Retrieval = Headers and first " + nLines.ToString() + " lines.";
			}
			if(i == (int) message_retrieval.HeadersAndBody)
			{
				return "Message Retrieval = Headers and Body.";
			}
			return result;
		}

		public EmailMessageList EmailMessages
		{
			get { return m_EmailMessages; }
		}

		private int port = 110;
		private int m_rec_timeout;
		private int m_send_timeout;

		/// <summary>
		/// Create a new MailBox object, which hsa no server or username details until ConnectAndLogin is called
		/// </summary>
		public MailBox(int Port, int rec_timeout, int send_timeout)
		{
			// The timeouts and port are kept in fields so that ConnectAndLogin can build a fresh
			// client with the same settings.
			tcpClient = new MailTcpClient(port, rec_timeout, send_timeout);
			// Empty until the first retrieve, also when that retrieve fails
			m_EmailMessages = new EmailMessageList();
			port = Port;
			m_rec_timeout = rec_timeout;
			m_send_timeout = send_timeout;
		}
		//
		// Events used to notify the outer program of progress
		// There are three of these
		// 1) NewMessageHandler  (fired when a new message has been detected on the POP3 mailbox
		// 2) DeleteMessageHandler (deleted when a message is no longer available in the POP3 mailbox
		// 3) and progress Handler (fired when an email has been downloaded or checked for
		//
		public event NewMessageHandler NewMessageEvent;
		public delegate void NewMessageHandler(object sender, MailBoxEventArgs args);
		/// <summary>
		/// Each Fire method invokes the handlers only when at least one is attached, passing a
		/// MailBoxEventArgs built from its arguments.
		/// </summary>
		private void FireNewMessage_Event(EmailMessage m, int current, int total)
		{
			if(NewMessageEvent != null)
			{
				NewMessageEvent(this, new MailBoxEventArgs(m, current, total));
			}
		}

		public event DeleteMessageHandler DeleteMessageEvent;
		public delegate void DeleteMessageHandler(object sender, MailBoxEventArgs args);
		private void FireDeleteMessage_Event(EmailMessage m, int current, int total)
		{
			if(DeleteMessageEvent != null)
			{
				DeleteMessageEvent(this, new MailBoxEventArgs(m, current, total));
			}
		}

		public event ProgressHandler ProgressEvent;
		public delegate void ProgressHandler(object sender, MailBoxEventArgs args);
		private void FireProgress_Event(int c, int t)
		{
			if(ProgressEvent != null)
			{
				ProgressEvent(this, new MailBoxEventArgs(c, t));
			}
		}

		// This EventArgs class is used to notify the outer program of the progress 
		// of emails being collected for review.
		// Different parameters are filled in depending on the event being fired, so check events carefully before using any
		//
		public sealed class MailBoxEventArgs : EventArgs
		{
			/// <summary>
			/// Fields that a constructor does not set stay at their defaults: null for
			/// email_message and 0 for the counts. RetrieveMessages passes -1 for both counts when
			/// it reports a removed message.
			/// </summary>
			public EmailMessage email_message;	// The email message available if any.
			public int current_count;			// The number of emails found
			public int total;					// etc

			public MailBoxEventArgs(EmailMessage m)
			{
				email_message = m;
			}
			
			public MailBoxEventArgs(EmailMessage m, int current, int tot)
			{
				email_message = m;
				current_count = current;
				total = tot;
			}

			public MailBoxEventArgs(int count, int tot)
			{
				current_count = count;
				total = tot;
			}
		}

		/// <summary>
		/// Connect to a POP3 server, log on and retrieve a mail delivery summary
		/// </summary>
		/// <param name="server">Network name of POP3 server</param>
		/// <param name="username">POP3 username for login to server</param>
		/// <param name="password">POP3 password</param>
		/// <example>
		///		The following example connects to the Mail Box:
		///<code>
		///		mailBox.ConnectAndLogin("pop.example.net", "userName", "passWord");
		///</code>
		/// </example>
		public void ConnectAndLogin(string server, string username, string password)
		{
			// Any failure closes the client before rethrowing, so the object is left without a
			// live connection; a MailException passes through unchanged, and anything else is
			// wrapped with the server name.
			try 
			{
				// A connection made before is closed, not left open
				tcpClient.Close();
				tcpClient = new MailTcpClient(port, m_rec_timeout, m_send_timeout);
				tcpClient.Connect(server);
				tcpClient.Login(username, password);
			}
			catch(Exception ex)
			{
				tcpClient.Close();
				if(ex is MailException)
					throw ex;
				else
					throw new MailException(ex, "Unable to connect & login to " + server + " : " + ex.Message);
			}
		}

		/// <summary>
		/// Log off from a POP3 server and disconnect the TCP connection
		/// </summary>
		/// <remarks>
		///		You should call this method when you have finished receiving mail, logging off from the
		///		POP3 server and cleanly closing the connection. If you are getting errors with your code,
		///		then check that there are no TCP connections still open after your program has exited.
		/// </remarks>
		public void Disconnect()
		{
			tcpClient.Disconnect();
		}
		
		/// <summary>
		/// Counts stored messages whose Delete flag is set; Delete uses this number to stop
		/// scanning the server once that many have been deleted.
		/// </summary>
		public int MarkedForDeletionCount()
		{
			int count = 0;

			for(int i = 0; i < m_EmailMessages.Count; i++)
				if(m_EmailMessages[i].Delete)
					count++;

			return count;
		}

		private void WriteToStream(string command)
		{
			tcpClient.WriteToStream(command);
		}

		private string ReadLineFromStream()
		{
			// Reads a whole line (up to and including the line feed) from the stream
			try
			{
				Encoding			enc = Encoding.Default;
				ArrayList			list = new ArrayList();

				NetworkStream nstream = tcpClient.GetStream();
				// One byte per Read leaves the stream positioned just after the line feed, so the
				// next line of a multi-line reply stays unread for the following call.
				byte[] tempBuffer = new byte[2];

				// The server closing the connection before the line ends is an error, not an
				// empty line
				int count;
				do
				{
					count = nstream.Read(tempBuffer, 0, 1);
					if(count <= 0)
						throw new MailException("EvdaNix.ResponseFromStream: the server closed the connection");

					list.Add(tempBuffer[0]);
				}
				while(tempBuffer[0] != 10);

				byte[] buffer = new byte[list.Count];
				for(int i = 0 ; i < list.Count ; i++)
				{
					buffer[i] = (byte) list[i];
				}

				// Decodes with Encoding.Default, not the ASCII decoding that MailTcpClient uses
				// for whole replies.
				return enc.GetString(buffer);
			}
			catch(Exception ex)
			{
				if(ex is MailException)
					throw ex;
				else
					throw new MailException(ex.InnerException, "EvdaNix.ResponseFromStream: " + ex.Message);
			}
		}

		/// <summary>
		/// Retrieve a summary of all email stored on the server
		/// </summary>
		/// <example>
		///		The following example issues a list of mail delivered to the POP3 server:
		///<code>
		///		mailBox.ConnectAndLogin("pop.example.net", "userName", "passWord");
		///		EmailMessageList emailMessages = mailBox.List();
		///</code>
		/// <para>
		///		The collection of <c>EmailMessage</c>s will contain only the details of the
		///		message numbers and their sizes. If you need to retrieve other details of the
		///		messages, you will need to call <see cref="MailBox.RetrieveMessages"/>.
		/// </para>
		/// </example>
		public EmailMessageList List()
		{
			// The status line must begin "+OK". Reads then repeat until the text ends with the
			// ".\r\n" terminator, since one read may return only part of the listing.
			try
			{
				EmailMessageList emailMessages = new EmailMessageList();
				
				WriteToStream("LIST\r\n");

				string response = tcpClient.CompleteResponseFromStream();
				if (response.Substring(0, 3) != "+OK")
					throw new MailException("Error issuing List command to mailbox: " + response);
				while (!response.EndsWith(".\r\n"))
					response += tcpClient.CompleteResponseFromStream();

				
				// Splitting on '\n' leaves a '\r' at the end of each line, which Int32.Parse
				// accepts as trailing white space. For "+OK 2 messages\r\n1 1200\r\n2
				// 340\r\n.\r\n", the lines after the first are "1 1200\r", "2 340\r" and ".\r".
				// The first two become messages 1 and 2, and ".\r", shorter than 3, ends the loop.
				string [] lines = response.Split(new char[]{'\n'});

				// IMPORTANT we start the for loop from one so that we miss the first line
				// of output from POP3 which is the +OK response
				for (int lineCount=1; lineCount<lines.Length; lineCount++) 
				{
					if(lines[lineCount].Length < 3)
						break;
					string [] words = lines[lineCount].Split(new char[]{' '}); 
					emailMessages.Add(new EmailMessage(Int32.Parse(words[0]), Int32.Parse(words[1])));
				}
				return emailMessages;
			}
			catch(Exception ex)
			{
				if(ex is MailException)
					throw ex;
				else
					throw new MailException(ex, "Error reading message list from mailbox: " + ex.Message);
			}
		}

		public interface IMailBoxCallBack
		{
			bool Aborting();
		}


		// The Retrieve and Delete commands are split into two bits, one that talks to the POP3
		// mail server and one that does the actual email parsing - see overloaded commands
		/// <summary>
		/// Retrieve an email from the POP3 server.  This is the same command as List (above) except that
		/// it retrievs the whole email, or just the header, and parses it using the EvdaNix code.
		///<code>
		///	Instantiate a MailBox object, and then connect up to the POP3 server
		///	retreive an emailList and then call the full parsing command Retrieve with
		///	that emailList and the flags to retrieve only the headers, or the header and a given
		///	number of lines, or the whole message.
		///</code>
		/// </summary>
		public void RetrieveMessages(int RetrievalOptions, int FirstLines, object callback, int max_emails, int large_email_size_limit)
		{
			try
			{
				// Convert large to K
				int large_size = large_email_size_limit * 1024;

				// The callback must implement IMailBoxCallBack; otherwise cb is null, and the
				// first Aborting call throws, which the catch wraps in a MailException.
				IMailBoxCallBack cb = callback as IMailBoxCallBack;
				
				EmailMessageList maillist = List();

				// Every stored message starts as not found; only those matched again below are set
				// back, and the rest are removed at the end.
				for(int i = 0; i < m_EmailMessages.Count; i++)
				{
					m_EmailMessages[i].Found = false;
				}

				// This could take ages if there are nmany emails on the POP3 server
				// (like when we say only show the headers, check and then come back
				// for the next 15 lines - ages)
				for(int i = 0; i < maillist.Count; i++)
				{
					// Returning here also skips the removal pass, so an aborted run never drops
					// stored messages.
					if(cb.Aborting())
						return;
					FireProgress_Event(i, maillist.Count);

					// This is where we decide the method of retrieval - if this is a large
					// email and we don't allow large emails, then just retrieve the headers
					if(maillist[i].MessageSize > large_size)
					{
						// large_size is in bytes, so a limit of 500 gives 512000; a listed size
						// above it is fetched as headers only, whatever RetrievalOptions says.
						maillist[i] = Retrieve(maillist[i], (int)MailBox.message_retrieval.HeadersOnly, FirstLines);
					}
					else
						maillist[i] = Retrieve(maillist[i], RetrievalOptions, FirstLines);

					// Reading maillist[i].MessageId parses the freshly fetched raw text, since
					// messages from List have no id yet, while stored messages compare by their
					// cached id. A stored match is only marked found, not replaced, so no event
					// fires for it.
					int j = 0;

					for(; j < m_EmailMessages.Count; j++)
					{
						if(m_EmailMessages[j].MessageId == maillist[i].MessageId)
						{
							break;
						}
					}

					if(j < m_EmailMessages.Count)
					{
						// Message ID's are the same ... so just ensure that it is still
						// found on the POP3 mailserver
						m_EmailMessages[j].Found = true;
					}
					else
					{
						maillist[i].Found = true;
						EmailMessages.Add(maillist[i]);
				
						// current is the stored count after this addition, and total is the number
						// of messages listed on the server.
						FireNewMessage_Event(maillist[i], EmailMessages.Count, maillist.Count);

						// The messages not reached are not known to be gone, so none is removed
						if(max_emails > -1 && EmailMessages.Count >= max_emails)
						{
							return;
						}
					}
				}

				// Now delete all mails from BrareTix where the Messages-ID is not found on the Email
				// account
				for(int i = 0; i < m_EmailMessages.Count; i++)
				{
					// Stepping i back after RemoveAt keeps the element that moved into slot i from
					// being skipped; the event fires before removal, so handlers still see the
					// message in the list.
					if(!m_EmailMessages[i].Found)
					{
						FireDeleteMessage_Event(m_EmailMessages[i], -1, -1);
						m_EmailMessages.RemoveAt(i);
						i--;
					}
				}
			}
			catch(Exception ex)
			{
				if(ex is MailException)
					throw ex;
				else
					throw new MailException(ex, "Error retrieving messages: " + ex.Message);
			}		
		}
		
		// Reads the rest of the reply up to its terminator, which may not have arrived yet; a
		// closed connection is an error, as for any line read
		private void FlushReply()
		{
			while(ReadLineFromStream() != ".\r\n")
			{
			}
		}

		/// <summary>
		/// Fills RawMessage of the given object and returns that same object, recording the options
		/// used on it. HeadersOnly sends "TOP n 0" and HeadersAndFirst sends "TOP n FirstLines". If
		/// the server rejects TOP, the message is fetched whole with RETR, and the line limits
		/// below then apply on the client side.
		/// </summary>
		private EmailMessage Retrieve(EmailMessage msg, int RetrievalOptions, int FirstLines)
		{
			try
			{
				long lines = 0;
				bool gettop = false;

				msg.RetrievalOptions = RetrievalOptions;
				msg.RetrievalFirstLines = FirstLines;

				if(RetrievalOptions == (int) message_retrieval.HeadersOnly)
				{
					gettop = true;
				}
				if(RetrievalOptions == (int) message_retrieval.HeadersAndFirst)
				{
					gettop = true;
					lines = FirstLines;
				}

				if(gettop)
				{
					// For message 3 with HeadersAndFirst and FirstLines of 5, this sends "TOP 3
					// 5\r\n".
					string command = "TOP " + msg.MessageNumber + " " + lines + "\r\n";
					WriteToStream(command);

					string response = ReadLineFromStream();
					
					if(response.Substring(0, 3) != "+OK")
					{
						gettop = false;
					}
				}

				if(!gettop)
				{
					string command = "RETR " + msg.MessageNumber + "\r\n";
					WriteToStream(command);

					string response = ReadLineFromStream();
					
					if(response.Substring(0, 3) != "+OK") 
					{
						throw new MailException("EvdaNix.Retrieve: not ok" + response);
					}
				}

				// Now we pause here to collect the rest of the email

				msg.RawMessage = string.Empty;

				bool done = false;
				int first_lines = 0;

				for(;;)
				{
					string this_line = ReadLineFromStream();

					// A lone "." line ends every multi-line POP3 reply, and it is not added to
					// RawMessage.
					if(this_line == ".\r\n")
					{
						break;
					}
					msg.RawMessage += this_line;

					if(RetrievalOptions != (int) message_retrieval.HeadersAndBody)
					{
						// This Split command will be made faster by just checking the new line against existing lines,
						// rather than splitting out a massive string each time.  This can be a big email
						// (i.e. the email could have 500 lines in it for example, and we are keeping checking to see if we keep
						// only 10 lines etc
						string[] lines_2 = msg.RawMessage.Split(new char[]{'\r'});

						// We check the one before the last, as the last, is '\n'
						string line_to_check = lines_2[lines_2.GetUpperBound(0)-1].Replace("\n", "");

						if(line_to_check.Length == 0) // if the <blank>\n is here then we have the headers
						{
							done = true;
							// With ten header lines and the blank line read, RawMessage holds
							// eleven '\r'-ended lines, so the split gives twelve entries with an
							// upper bound of 11 and first_lines = 11. With FirstLines = 5, the
							// loop stops once the upper bound reaches 16, after five body lines.
							first_lines = lines_2.GetUpperBound(0);
						}

						// Just hold on for n more lines 
						if(RetrievalOptions == (int) message_retrieval.HeadersAndFirst)
						{
							if(done && lines_2.GetUpperBound(0) >= FirstLines + first_lines)
							{
								// FlushReply consumes the rest of the reply up to its terminator,
								// so the next command's reply starts fresh; nothing read there is
								// kept.
								FlushReply();
								break;
							}
						}
						if(RetrievalOptions == (int) message_retrieval.HeadersOnly)
						{
							if(done)
							{
								FlushReply();
								break;
							}
						}
					}
				}

				return msg;
			}
			catch(Exception ex)
			{
				if(ex is MailException)
					throw ex;
				else
					throw new MailException(ex.InnerException, "EvdaNix.Retrieve: " + ex.Message);
			}
		}
		
		/// <summary>
		/// Delete the messages marked for deletion from the POP3 server
		/// </summary>
		/// <param name="callback">An <see cref="IMailBoxCallBack"/> that is asked whether to abort</param>
		/// <exception cref="MailException">Any problem with sending commands to or receiving responses from 
		/// the server.</exception>
		/// <remarks>
		///		<para>
		///			The POP3 server is instructed to delete the messages, but the deletion will usually
		///			not occur until the client has logged out.
		///		</para>
		/// </remarks>
		/// <example>
		///		In this example, we delete all the messages marked for deletion:
		///<code>
		///		mailBox.Delete(callback);
		///</code>
		/// </example>
		public void Delete(object callback)
		{
			// Each server message has its headers fetched to learn its Message-Id, which is then
			// looked up in the stored list. An unmarked match ends the inner search at once; a
			// marked one gets DELE and is removed locally.
			try
			{
				int marked_for_deletion_count = MarkedForDeletionCount();
				int deleted_so_far = 0;

				IMailBoxCallBack cb = callback as IMailBoxCallBack;
				
				EmailMessageList maillist = List();

				// Scanning stops once as many deletions as were marked have been made; with 2
				// marked, a server holding 40 messages is read only until both are found.
				for(int i = 0; i < maillist.Count && deleted_so_far < marked_for_deletion_count; i++)
				{
					// EmailMessages.Count + deleted_so_far stays equal to the stored count from
					// before deletion, so the reported total does not shrink as messages go.
					FireProgress_Event(i, EmailMessages.Count + deleted_so_far);
					EmailMessage msg = Retrieve(maillist[i], (int) message_retrieval.HeadersOnly, 0);

					for(int j = 0; j < EmailMessages.Count; j++)
					{
						// Aborting is checked for every stored message compared, and returning
						// skips the local-only removal pass below.
						if(cb.Aborting())
							return;

						if(msg.MessageId == EmailMessages[j].MessageId)
						{
							if(!EmailMessages[j].Delete)
							{
								break;
							}
							
							// Now delete it off the POP3 server ...
							WriteToStream("DELE " + msg.MessageNumber + "\r\n");
							string response = tcpClient.CompleteResponseFromStream();
							if(response.Substring(0, 3) != OKString)
								throw new MailException("Error deleting message " + msg.MessageNumber + ": " + response);

							// Remove it from list - the user doesn't have to refresh
							// or reload their emails again with this command
							EmailMessages.RemoveAt(j);
							// maillist[i] and msg are the same object, since Retrieve returns the
							// object it was given.
							FireDeleteMessage_Event(maillist[i], ++deleted_so_far, marked_for_deletion_count);

							break;
						}
					}
				}
				// Now delete all mails from BrareTix where the Messages-Id is not found on the Email
				// account
				for(int i = 0; i < EmailMessages.Count; i++)
				{
					// Marked messages still here were not matched on the server, so they are only
					// dropped locally; the count carries on from the server deletions, so events
					// run up to marked_for_deletion_count.
					if(EmailMessages[i].Delete)
					{
						++deleted_so_far;
						FireDeleteMessage_Event(EmailMessages[i], deleted_so_far, marked_for_deletion_count);
						EmailMessages.RemoveAt(i);
						i--;
					}
				}
			}
			catch(Exception ex)
			{
				// This wrapper keeps only the message text, not the caught exception.
				if(ex is MailException)
					throw ex;
				else
					throw new MailException("EvdaNix.Delete: " + ex.Message);
			}
		}
	}
}

/*
 * Holds one POP3 message, from the number and size given at construction to the fields parsed out
 * of its raw text. A caller sets RawMessage and then calls ParseIt. ParseIt runs ParseEmail:
 * ParseHeader fills the header fields and boundary, then MessageComponents splits the rest. After
 * that it takes the body, the bracketed IPv4 addresses, the Message-Id and the spam headers from
 * the same text. MessageId can also be read before ParseIt, because its getter parses the raw text
 * on first use and caches the result. Delete, Found and the retrieval settings are flags that the
 * mailbox code sets and reads; this class never acts on them.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace MailRadar.EvdaNix
{
	/// <summary>
	/// Summary description for EmailMessage.
	/// </summary>
	public sealed class EmailMessage
	{
		public string From
		{
			get { return from; }
		}

		public string To
		{
			get { return to; }
		}
		
		public string Subject
		{
			get { return subject; }
		}

		public string Body
		{
			get { return body; }
			set { body = value; }
		}

		public string Date
		{
			get { return date; }
		}

		public ArrayList IPAddresses
		{
			get { return m_IPAddresses; }
		}

        public MessageComponents comps
        {
            get { return components; }
        }

        /// <summary>
        /// The first seven values are positions in textTypes, so DetermineHeaderLineType can return
        /// an array index and have it read as this enum; adding a header name means keeping both in
        /// the same order.
        /// </summary>
        public enum text_type 
        {
            typeFrom,
            typeTo,
            typeSubject,
            typeContentType,
            typeDate,
            typeMessage_Id,
            typeReceivedFrom,
            typeNotKnown,
            typeEndOfHeader
        };

        private long        m_number;
		private long		m_size;
        private string		raw_message;
		private string		message_id;
		private bool		delete = false;
		private bool		found = false;
		private MessageComponents	components;

		private string		from;
		private string		to;
		private string		subject;
		private string		contentType;
		private string		date;

		private string		body;
		
		// MULTIPART TYPE EMAIL VARS
		private string		boundary;
		
		/// <summary>
		/// Each entry is placed into a regular expression as it stands, so a name holding regex
		/// metacharacters would change what matches.
		/// </summary>
		private string[]	textTypes = { "From", "To", "Subject", "Content-Type", "Date", "Message-Id", "Received" , };
		private bool		Multipart = false;

		private bool		retrieved;
		private int			retrieval_options;
		private int			retrieval_first_lines;

		// Stores IP Addresses in the Received headers
		private ArrayList m_IPAddresses;

		public long MessageNumber
		{
			get { return m_number; }
		}

		public long MessageSize
		{
			get { return m_size; }
		}

        //Raw Message
        public string RawMessage
        {
            get {return raw_message;}
            set { raw_message = value; }
        }

		//MessageId

		public string MessageId
		{
			// On the first read with no value set, the getter scans RawMessage, so RawMessage must
			// be set by then; the result, including "NOT FOUND", is kept until the setter replaces
			// it.
			get 
			{
				if(message_id == null)
				{
					message_id = parseMessageID();
				}
				return message_id; 
			}
			set { message_id = value; }
		}

		// The delete flag
		public bool Delete
		{
			set { delete = value; }
			get { return delete; }
		}

		// The found flag
		public bool Found
		{
			get { return found; }
			set { found = value; }
		}

		// Whether this message has been retrieved yet (either headers or full)
		public bool Retrieved
		{
			get { return retrieved; }
			set { retrieved = value; }
		}

		// Whether only the headers were retrieved
		public int RetrievalOptions
		{
			get { return retrieval_options; }
			set { retrieval_options = value; }
		}

		public int RetrievalFirstLines
		{
			get { return retrieval_first_lines; }
			set { retrieval_first_lines = value; }
		}



		// Hotmail etc 'Spam Level' rating
		public string ISPSpamLevel
		{
			get { return m_spam_level; }
			set { m_spam_level = value; }
		}

		// Hotmail etc 'Spam Rating' rating
		public string ISPSpamRating
		{
			get { return m_spam_rating; }
			set { m_spam_rating = value; }
		}

		public string FromDomain()
		{
			int at = m_from_email.IndexOf('@');
			if(at > -1)
			{
				at++;
				if(at < m_from_email.Length)
				{
					return m_from_email.Substring(at);
				}
			}
			return string.Empty;
		}

		public string FromEmail()
		{
			return m_from_email;
		}

		private string m_spam_level;
		private string m_spam_rating;
		private string m_from_email;

		// m_number must be 1 at least so that the index is valid for Command::Retrieve
		public EmailMessage(long number, long size)
		{
			m_number = number;
			m_size = size;
			retrieved = false;

			from = string.Empty;
			m_from_email = string.Empty;
			to = string.Empty;
			subject = string.Empty;
			body = string.Empty;
		}

		/// <summary>
		/// RawMessage must be set. Splitting on '\r' alone leaves every line but the first starting
		/// with its '\n', which ParseHeader strips with Replace.
		/// </summary>
		public void ParseIt()
		{
			string[] lines = RawMessage.Split(new char[]{'\r'});
			ParseEmail(lines);
			
			// Look for the body component and retrieve the Body
			for(IEnumerator ic = components.ComponentEnumerator; ic.MoveNext(); )
			{
				// Only the first component marked as body is taken; with none, body keeps its
				// earlier value, which is an empty string from the constructor.
				MessageComponent mc = (MessageComponent) ic.Current;
				if(mc.IsBody)
				{
					body = mc.Data;
					break;
				}
			}


			string pattern = @"([01]?\d\d?|2[0-4]\d|25[0-5])\.([01]?\d\d?|2[0-4]\d|25[0-5])\.([01]?\d\d?|2[0-4]\d|25[0-5])\.([01]?\d\d?|2[0-4]\d|25[0-5])]";

			Match match = Regex.Match(raw_message, pattern);

			m_IPAddresses = new ArrayList();

			while(match != Match.Empty)
			{
				m_IPAddresses.Add(match.ToString().Substring(0, match.ToString().Length - 1));
				match = match.NextMatch();
			}

			// Retrieve the Message-Id for use in tracking messages on the mail server (the actual in
			// BrareTix this is stored in another array in MessageBox class and a boolean variable Found.
			// I have stored the message id in the message so that I can use array lists, and just remove them,
			// rather than keeping track of indexes.  I hope this does not use too much memory.
			MessageId = parseMessageID();

			ParseSpamHeaders();
			
		}

		/// <summary>
		/// Splitting on both '\r' and '\n' leaves an empty string between each pair, and these fail
		/// the length test. The check is case-insensitive through ToUpper, and the first line
		/// anywhere in the text that starts with "Message-Id:" wins, so "Message-ID:
		/// &lt;a1@host&gt; " gives "&lt;a1@host&gt;".
		/// </summary>
		private string parseMessageID()
		{
			string[] whole_message = RawMessage.Split(new char[]{'\r', '\n'});
			
			const string type = "MESSAGE-ID";

			for(int i = 0; i < whole_message.Length; i++)
			{
				if(whole_message[i].Length >= type.Length + 1)
				{
					string up = whole_message[i].ToUpper();

					if(up.Substring(0, type.Length+1) == type + ":")
					{
						string message = whole_message[i].Substring(type.Length+1); // starting at +1 means we cut out the : as well

						return message.Trim();
					}
				}
			}
			return "NOT FOUND";
		}

		/// <summary>
		/// Looks for the labels anywhere within a line, not only at its start, and needs at least
		/// one character after the colon. A later line with the same label overwrites the earlier
		/// value until both labels have been seen.
		/// </summary>
		private void ParseSpamHeaders()
		{
			string[] whole_message = RawMessage.Split(new char[]{'\r', '\n'});

			const string type   = "SPAMLEVEL";
			const string type_2 = "SPAMRATING";

			int pos;

			m_spam_level = "Not Supplied";
			m_spam_rating = "Not Supplied";

			// found gains 1 for the level and 2 for the rating, so a repeated header does not end the search
			for(int i = 0, found = 0; i < whole_message.Length && found < 3; i++)
			{
				string up = whole_message[i].ToUpper();

				if((pos = up.IndexOf(type + ":")) > -1 && up.Length > type.Length + 1 + pos)
				{
					m_spam_level = whole_message[i].Substring(pos + type.Length + 1);
					m_spam_level = m_spam_level.Trim();

					found |= 1;
				}
				else if((pos = up.IndexOf(type_2 + ":")) > -1 && up.Length > type_2.Length + 1 + pos)
				{
					m_spam_rating = whole_message[i].Substring(pos + type_2.Length + 1);
					m_spam_rating = m_spam_rating.Trim();

					found |= 2;
				}

			}

			if(m_spam_rating != "Not Supplied")
			{
				try
				{
					double x = Convert.ToDouble(m_spam_rating);
					m_spam_rating = Convert.ToString((int) x) + "%";
				}
				catch(InvalidCastException)
				{
					// Didn't work leave as is
				}
				catch(FormatException)
				{
					// Didn't work leave as is
				}
			}
			
		}

		

		/// <summary>
		/// Returns the index of the first header name that the line starts with, followed by a
		/// colon, ignoring case; "subject: hi" gives typeSubject. An empty line gives
		/// typeEndOfHeader on the first pass, since it cannot match any pattern. Any other line,
		/// including a folded continuation starting with white space, gives typeNotKnown.
		/// </summary>
		private int DetermineHeaderLineType(string line)
		{
			int type = (int) text_type.typeNotKnown;
			
			for(int i = 0; i < textTypes.Length; i++)
			{
				string pattern = textTypes[i];

				Match match = Regex.Match(line, @"^" + pattern + @":.*$", RegexOptions.IgnoreCase);

				if(match.Success)
				{
					type = i;
					break;
				}
				// The End of Header is marked by an empty line
				if(line.Length == 0)
				{
					type = (int)text_type.typeEndOfHeader;
					break;
				}
			}

			return type;
		}

		/// <summary>
		/// Walks the header lines in order and returns the index of the first line after the blank
		/// separator, which is at least 1 when found; 0 means no blank line was seen and every line
		/// was read as header. Lines typed as Received, Message-Id or unknown have no case here and
		/// are passed over.
		/// </summary>
		private long ParseHeader(string[] lines)
		{
			int linecount = lines.Length;
			long line_off = 0;

			for(int i = 0; i < linecount; i++)
			{
				string line = lines[i].Replace("\n", "");
				
				// Seems that there is special rules and means here.
				// I have found that there are situations where the From header is very long
				// and the From is followed by a newline, then a tab and then the rest of the
				// text.  This will not conform with the routine for looking for the exact pattern
				// with ReSearchItem.  I have write the ReSearchItem procedure to look for the From:
				// only, and to retrieve properly formed lines containing whatever data is on the line.
				// a similar situation occurs with a multipart email (i.e. attachments or mixed) where
				// the same situation occurs where the Content-Type is long and there is no body on the
				// same line.  What the heck.
				// This results in some un-natural loops below and means that the variable I is changed after
				// we have done a FOR loop to ReSearchItem to look for the pattern, and then to look at the
				// subsequent lines if the pattern is the only text on the line.  I had through about changing
				// all this to DO..UNTIL loops.
				int GOT = DetermineHeaderLineType(line);
				switch(GOT)
				{
					case (int) text_type.typeFrom:
						from = Parse.From(line);

						m_from_email = Parse.FromEmail(line);
						m_from_email = m_from_email.Trim();
					
						break;
					case (int) text_type.typeSubject:

						subject = Parse.Subject(line);
						break;

					case (int) text_type.typeTo:

						to = Parse.To(line);

						break;

					case (int) text_type.typeContentType:

						contentType = Parse.ContentType(line);
						Multipart = Parse.IsMultipart(contentType);

						// When the parsed Content-Type value is shorter than 25 characters, the
						// boundary is taken from the next line, as with a folded header, and i is
						// advanced so that line is not classified again. Otherwise the boundary is
						// looked for in the value itself.
						if(Multipart)
						{
							if(contentType.Length < 25)
							{
								i++;
								if(i < linecount)
								{
									boundary = Parse.MultipartBoundary(lines[i].Replace("\n", ""));
								}
							}
							else
							{
								boundary = Parse.MultipartBoundary(contentType);
							}
						}

						break;

					case (int) text_type.typeDate:

						date = Parse.Date(line);
						break;

					case (int) text_type.typeEndOfHeader:
						// i + 1 is the first body line, so a blank line at index 8 makes the body
						// start at index 9; the non-zero value also ends the loop below.
						line_off = i + 1;
					break;
				}

				if(line_off > 0)
				{
					break;
				}
			}
			return line_off;
		}

		/// <summary>
		/// Clears boundary so a value from an earlier parse of this object is not reused when the
		/// new headers declare none. The data offset and boundary from ParseHeader decide where
		/// MessageComponents starts and how it splits the body.
		/// </summary>
		public void ParseEmail(string[] lines)
		{
			// Default New Stuff
			boundary = null;

			// This also calls Multipart if it is
			long data_offset = ParseHeader(lines);

			if(contentType == null)
			{
				// Some emails omit the Content-Type heading, we ASSUME(!) in this case it
				// is text/plain
				contentType = "text/plain";
			}
			// new ... 
			components = new MessageComponents(lines, data_offset, boundary, contentType);
		}

		/// <summary>
		/// Needs components, so it works only after ParseEmail or ParseIt has run; each component
		/// adds its own text on a separate line.
		/// </summary>
		public override string ToString()
		{
			string message;
			message  = "From    : " + from;
			message += "\r\nTo      : " + to;
			message += "\r\nSubject : " + subject + "\r\n";
			
			for(int i = 0; i < components.m_component.Count; i++)
			{
				message += ((MessageComponent) components.m_component[i]).ToString() + "\r\n";
			}
			return message;
		}

	}

}

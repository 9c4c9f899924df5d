/*
 * Splits a mail message's lines, from the first body line on, into MessageComponent objects kept
 * in m_component in the order they are found; ComponentEnumerator walks that list. With no
 * multipart boundary, the whole body becomes one component under the main content type. Otherwise
 * each pass of the outer loop reads one part: it skips to a boundary line (only on the first
 * pass), reads header lines until the end of the header, then gathers body lines up to the next
 * boundary or the last boundary. Line classification and header values come from the Parse
 * helpers, compared against the constants below.
 */
using System;
using System.Collections;
using System.Text;
using System.Net.Sockets; 
namespace MailRadar.EvdaNix
{
	public sealed class MessageComponents
	{
		/// <summary>
		/// Result codes from Parse.GetSubHeaderLineType; NAME and FILENAME are codes from
		/// Parse.GetSubHeaderNextLineType, so NAME sharing 0 with CONTENTTYPE does not clash.
		/// </summary>
		internal const int CONTENTTYPE = 0;
		internal const int CONTENTTRANSFERENCODING = 2;
		internal const int DESCRIPTION = 3;
		internal const int DISPOSITION = 4;
		internal const int NAME = 0;
		internal const int FILENAME = 1;
		internal const int ENDOFHEADER = -98;
		internal const int BOUNDARY = -97;
		internal const int LASTBOUNDARY = -96;

		public IEnumerator ComponentEnumerator
		{
			get
			{
				return m_component.GetEnumerator();
			}
		}
		public ArrayList m_component = new ArrayList();

		public MessageComponents(string[] lines,long startOfBody,string multipartBoundary,string mainContentType)
		{
			long numLines = lines.Length;
			if (multipartBoundary == null) 
			{							
				// Not multipart, add header and body to the collection and finish
				StringBuilder body = new StringBuilder();
				// Only the first body line has CR and LF stripped; the later lines are appended
				// unchanged.
				lines[startOfBody] = lines[startOfBody].Replace("\n","").Replace("\r","");
				for (long index=startOfBody;index<numLines;index++) 
				{
					body.Append(lines[index]);
				}
				m_component.Add(new MessageComponent(mainContentType,body.ToString()));
			}
			else
			{
				string boundary = multipartBoundary;
				// True only for the first part: the scan below runs once. Later parts begin
				// straight after the boundary that the body loop consumed.
				bool foundBoundary = true;
				long index = startOfBody;
				while (index < numLines) 
				{
					string contentType  = null;
					string name		 	= null;
					string filename  	= null;
					string contentTransferEncoding = null;
					string description 	= null;
					string disposition	= null;
					string type        	= null;

					// may need to run through more than once to support multiple components
					if (foundBoundary) 
					{
						foundBoundary = false;
						for (; index < numLines; index++) 
						{
							string line = lines[index].Replace("\n","").Replace("\r","");
							if (Parse.GetSubHeaderLineType(line,boundary) == BOUNDARY) 
							{
								// Skip the boundary line itself, so the header read starts on the
								// line after it. If no boundary is found, index reaches numLines
								// and the header and body loops are skipped.
								index++; //Move to next line
								break;
							}
						}
					}

					bool typeFound = false;

					// run through the header of the component
					while (index < numLines) 
					{
						string line = lines[index].Replace("\n","").Replace("\r","");
						
						// Header for component of multipart message
						switch (Parse.GetSubHeaderLineType(line,boundary)) 
						{
							case CONTENTTYPE:
								contentType = Parse.ContentType(line);
								break;
							case CONTENTTRANSFERENCODING:
								contentTransferEncoding = Parse.ContentTransferEncoding(line);
								break;
							case DISPOSITION:
								disposition = Parse.ContentDisposition(line);
								break;
							case DESCRIPTION:
								description = Parse.ContentDescription(line);
								break;
							case ENDOFHEADER:
								typeFound = true;
								break;
						}
						// Advance past the classified line before the continuation check, so that
						// check reads the line after it.
						index++;

						// End of header reached
						if (typeFound) 
						{
							break; 
						}
						
						// continue onto next line
						while (index < numLines && (line.Length) > 1 && (line.Substring(line.Length-1,1).Equals(";"))) 
						{
							string nextLine = lines[index].Replace("\r","").Replace("\n",""); //Replace stop double-byte chars introduced by line splitting
											
							// Next line of header
							switch (Parse.GetSubHeaderNextLineType(nextLine))
							{ 
								case NAME:
									name = Parse.Name(nextLine);
									break;
								case FILENAME:
									filename = Parse.Filename(nextLine);
									break;
								case ENDOFHEADER:
									typeFound = true;
									break;
							}
							if (typeFound) 
							{
								break;
							}
							line = nextLine;
							index++;
						}
					}
						
					StringBuilder m_body = new StringBuilder();
					bool lastOne = false;
								
					for (; index < numLines; index++) 
					{
						// Only "\n" is removed for the boundary test; the original line, with its
						// line endings, is appended to the body.
						string mBodyLine = lines[index].Replace("\n","");
						if (Parse.GetSubHeaderLineType(mBodyLine,boundary) == BOUNDARY) 
						{
							// Step past the boundary so the next pass reads the following part's
							// header directly.
							index++;
							break;
						}
						if (Parse.GetSubHeaderLineType(mBodyLine,boundary) == LASTBOUNDARY) 
						{
							lastOne= true;
							break;
						}
								
						m_body.Append(lines[index]);
					}
					if (m_body.Length > 0) 
					{
						// The body text goes into the last constructor argument. With no body
						// lines it stays null.
						type = m_body.ToString();
					}

					// One component is added for each part, even if header values were not found;
					// those are passed as null.
					m_component.Add(new MessageComponent(contentType,name,filename,contentTransferEncoding,description,disposition,type));
						
					if (lastOne == true) 
					{
						// The last boundary stops parsing. Without one, the outer loop ends when
						// the lines run out.
						return;
					}
				}
			}
		}

		
	}
}

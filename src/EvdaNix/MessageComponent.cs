using System;
using System.Text;

namespace MailRadar.EvdaNix
{
	/// <summary>
	/// One part of a message: the whole body of a message that is not multipart, or one part of
	/// a multipart message with its part headers. Data holds the text as it came, not decoded.
	/// </summary>
	public sealed class MessageComponent
	{
		private string contentType;
		private string name;
		private string filename;
		private string contentTransferEncoding;
		private string description;
		private string disposition;
		private string data;
		private bool isBody;

		public string ContentType
		{
			get { return contentType; }
		}

		public string Data
		{
			get { return data; }
		}

		// The text body of the message
		public bool IsBody
		{
			get { return isBody; }
		}

		// A message that is not multipart: its single part is the body
		public MessageComponent(string contentType, string body)
		{
			this.contentType = contentType;
			this.data = body;
			this.isBody = true;
		}

		// One part of a multipart message: the body when it is text/plain and not an attachment
		public MessageComponent(string contentType, string name, string filename, string contentTransferEncoding, string description, string disposition, string data)
		{
			this.contentType = contentType;
			this.name = name;
			this.filename = filename;
			this.contentTransferEncoding = contentTransferEncoding;
			this.description = description;
			this.disposition = disposition;
			this.data = data;
			this.isBody = contentType != null
				&& contentType.Trim().StartsWith("text/plain", StringComparison.OrdinalIgnoreCase)
				&& (disposition == null || !disposition.Trim().StartsWith("attachment", StringComparison.OrdinalIgnoreCase));
		}

		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			Append(text, "Content-Type", contentType);
			Append(text, "Name", name);
			Append(text, "Filename", filename);
			Append(text, "Content-Transfer-Encoding", contentTransferEncoding);
			Append(text, "Content-Description", description);
			Append(text, "Content-Disposition", disposition);
			text.Append("\r\n");
			text.Append(data);
			return text.ToString();
		}

		private static void Append(StringBuilder text, string label, string value)
		{
			if(value != null)
			{
				text.Append(label + ": " + value + "\r\n");
			}
		}
	}
}

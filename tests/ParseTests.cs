/*
 * Checks the parsing done by EmailMessage.ParseIt on hand-built raw messages. Parsed joins the
 * lines with CRLF and parses them, and the tests then read the header properties, Body, and each
 * MessageComponent in comps.m_component. The cases cover single-part, multipart alternative and
 * multipart mixed messages, folded header parameters, quoted and unquoted boundaries, missing
 * headers, and date parsing through General.ParseDate.
 */
using MailRadar.EvdaNix;
using Xunit;

public class ParseTests
{
	private static EmailMessage Parsed(params string[] lines)
	{
		EmailMessage message = new EmailMessage(1, 1000);
		// A trailing CRLF makes the last line end like all the others.
		message.RawMessage = string.Join("\r\n", lines) + "\r\n";
		message.ParseIt();
		return message;
	}

	private static MessageComponent Part(EmailMessage message, int index)
	{
		// Part casts the component at the given index; an index past the last part throws.
		return (MessageComponent)message.comps.m_component[index];
	}

	[Fact]
	public void PlainTextMessageGivesHeadersAndBody()
	{
		EmailMessage m = Parsed("From: Bob Smith <bob@example.com>", "To: ann@example.org",
			"Subject: Lunch", "Date: Mon, 3 Mar 2008 10:15:00 +0000",
			"Content-Type: text/plain; charset=us-ascii", "", "Hello Ann,", "see you at noon.");
		Assert.Equal("Bob Smith <bob@example.com>", m.From);
		Assert.Equal("bob@example.com", m.FromEmail());
		Assert.Equal("example.com", m.FromDomain());
		Assert.Equal("ann@example.org", m.To);
		Assert.Equal("Lunch", m.Subject);
		Assert.Equal("Mon, 3 Mar 2008 10:15:00 +0000", m.Date);
		Assert.Single(m.comps.m_component);
		// The expected body joins its lines with "\n" alone, although the raw message used "\r\n".
		Assert.Equal("Hello Ann,\nsee you at noon.", m.Body.Trim());
	}

	[Fact]
	public void AlternativeMessageGivesTextBodyAndHtmlPart()
	{
		EmailMessage m = Parsed("From: bob@example.com", "Subject: News",
			"Content-Type: multipart/alternative; boundary=\"alt-1\"", "", "Preamble.",
			"--alt-1", "Content-Type: text/plain; charset=utf-8", "", "Plain news.",
			"--alt-1", "Content-Type: text/html; charset=utf-8", "Content-Transfer-Encoding: 7bit", "", "<p>HTML news.</p>",
			"--alt-1--");
		Assert.Equal("bob@example.com", m.FromEmail());
		// The preamble before the first boundary does not count as a part, so only the two text
		// parts are counted.
		Assert.Equal(2, m.comps.m_component.Count);
		// Body comes from the text/plain part, and the HTML part is reached only through its
		// component.
		Assert.Equal("Plain news.", m.Body.Trim());
		Assert.StartsWith("text/html", Part(m, 1).ContentType);
		Assert.Equal("<p>HTML news.</p>", Part(m, 1).Data.Trim());
	}

	[Fact]
	public void MixedMessageReadsAttachmentNameAndFilename()
	{
		EmailMessage m = Parsed("From: \"Ann\" <ann@example.org>", "Subject: Report",
			"Content-Type: multipart/mixed;", "\tboundary=\"mix-2\"", "",
			"--mix-2", "Content-Type: text/plain", "", "Report attached.",
			"--mix-2", "Content-Type: text/plain;", "\tname=\"the-name.txt\"",
			"Content-Transfer-Encoding: base64", "Content-Disposition: attachment;", "\tfilename=\"the-file.txt\"", "",
			"QUJD",
			"--mix-2--");
		Assert.Equal(2, m.comps.m_component.Count);
		Assert.Equal("Report attached.", m.Body.Trim());
		MessageComponent attachment = Part(m, 1);
		Assert.False(attachment.IsBody);
		// Data keeps the base64 text as it was received, without decoding it.
		Assert.Equal("QUJD", attachment.Data.Trim());
		string shown = attachment.ToString();
		Assert.Contains("Name: the-name.txt", shown);
		Assert.Contains("Filename: the-file.txt", shown);
		Assert.Contains("Content-Transfer-Encoding: base64", shown);
	}

	// Folded, quoted and unquoted boundaries; text after the last boundary is no part.
	[Theory]
	[InlineData("Content-Type: multipart/alternative;", "\tboundary=\"b-3\"")]
	[InlineData("Content-Type: multipart/alternative; boundary=\"b-3\"", "X-Other: 1")]
	[InlineData("Content-Type: multipart/alternative; boundary=b-3", "X-Other: 1")]
	[InlineData("Content-Type: multipart/alternative;", " boundary=b-3")]
	public void BoundaryIsFoundAndLastBoundaryEndsParts(string contentType, string nextLine)
	{
		EmailMessage m = Parsed("From: bob@example.com", contentType, nextLine, "",
			"--b-3", "Content-Type: text/plain", "", "Text part.",
			"--b-3", "Content-Type: text/html", "", "<b>Html part.</b>",
			"--b-3--", "Epilogue.", "--b-3", "Content-Type: text/plain", "", "Not a part.");
		Assert.Equal(2, m.comps.m_component.Count);
		Assert.Equal("Text part.", m.Body.Trim());
		Assert.Equal("<b>Html part.</b>", Part(m, 1).Data.Trim());
	}

	[Fact]
	public void MessageWithoutContentTypeIsPlainText()
	{
		EmailMessage m = Parsed("From: bob@example.com", "Subject: Bare", "", "Just text.");
		Assert.Single(m.comps.m_component);
		// A message without a Content-Type header gets a single text/plain component.
		Assert.Equal("text/plain", Part(m, 0).ContentType);
		Assert.Equal("Just text.", m.Body.Trim());
	}

	[Fact]
	public void MessageWithoutFromHasNoSenderOrDomain()
	{
		EmailMessage m = Parsed("To: ann@example.org", "Subject: Anonymous", "", "Text.");
		// A missing From header gives empty strings rather than null.
		Assert.Equal("", m.FromEmail());
		Assert.Equal("", m.FromDomain());
	}

	[Fact]
	public void DateWithARunOfSeparatorsIsRead()
	{
		// Three spaces separate the year from the time, and the expected value keeps the clock
		// time as written.
		Assert.Equal(new System.DateTime(2025, 3, 4, 14, 30, 10), MailRadar.General.ParseDate("Tue, 4 Mar 2025   14:30:10 +0000"));
	}
}

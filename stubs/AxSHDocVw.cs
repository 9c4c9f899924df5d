// Stand-in for the IE WebBrowser ActiveX control (AxSHDocVw) and its MSHTML document, used by
// DALDAREN.lwBrowser. It renders no HTML: it is a plain control whose document keeps what clear,
// writeln and close give it and shows that as text in a read-only text box.
using System;
using System.ComponentModel;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
		public object uRL;
		public bool cancel;

		public DWebBrowserEvents2_BeforeNavigate2Event(object uRL)
		{
			this.uRL = uRL;
		}
	}

	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object uRL;

		public DWebBrowserEvents2_DocumentCompleteEvent(object uRL)
		{
			this.uRL = uRL;
		}
	}

	public class AxWebBrowser : Control, ISupportInitialize
	{
		private TextBox view = new TextBox();
		private TextDocument document;

		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public AxWebBrowser()
		{
			view.Multiline = true;
			view.ReadOnly = true;
			view.BackColor = System.Drawing.SystemColors.Window;
			view.ScrollBars = ScrollBars.Vertical;
			view.Dock = DockStyle.Fill;
			Controls.Add(view);
		}

		public ContainerControl ContainingControl { get; set; }

		public AxHost.State OcxState { get; set; }

		public object Document
		{
			get
			{
				return document;
			}
		}

		// Every address opens an empty document; nothing is fetched.
		public void Navigate(string url, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
		{
			DWebBrowserEvents2_BeforeNavigate2Event before = new DWebBrowserEvents2_BeforeNavigate2Event(url);
			if (BeforeNavigate2 != null)
			{
				BeforeNavigate2(this, before);
			}
			if (before.cancel)
			{
				return;
			}
			document = new TextDocument(this);
			ShowMarkup(string.Empty);
			if (DocumentComplete != null)
			{
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(url));
			}
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		// Shows the markup as text: line breaks for <br> and block ends, other tags dropped.
		private void ShowMarkup(string html)
		{
			string text = Regex.Replace(html, @"<(script|style)\b.*?</\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			text = Regex.Replace(text, @"<(br|/p|/div|/tr|/h\d|/li)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"<[^>]*>", "");
			view.Text = WebUtility.HtmlDecode(text).Replace("\r", "").Replace("\n", "\r\n");
		}

		// Writing never raises DocumentComplete, so a handler that writes again cannot loop.
		private class TextDocument : MSHTML.IHTMLDocument2
		{
			private AxWebBrowser owner;
			private StringBuilder markup = new StringBuilder();

			public TextDocument(AxWebBrowser owner)
			{
				this.owner = owner;
			}

			public void clear()
			{
				markup.Length = 0;
				owner.ShowMarkup(string.Empty);
			}

			public void writeln(string Data)
			{
				markup.Append(Data).Append('\n');
			}

			public void close()
			{
				owner.ShowMarkup(markup.ToString());
			}
		}
	}
}

namespace MSHTML
{
	public interface IHTMLDocument2 : DALDAREN.lwIHTMLDocument2.IHTMLDocument2
	{
	}

	public interface IHTMLEventObj
	{
	}
}

/*
 * Drives the main window end to end, reaching private controls, fields and handlers through
 * reflection. Tests that need mail first fill a sample POP3 mailbox on Pop3Port with a shell stub,
 * then save an account through Database before building MainForm. Retrieve calls the toolbar
 * handler directly and pumps the message loop until the read button is enabled again, then a
 * little longer so late events can land. Most tests wrap the form in a MessageBoxWatcher and
 * assert that it collected no texts, or exactly the one expected.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using MailRadar;
using MailRadar.EvdaNix;
using Xunit;

public class MainFormTests
{
	/// <summary>
	/// This is the port used both by the sample account and by MessagesOnServer to reach the
	/// mailbox that the stub fills.
	/// </summary>
	const int Pop3Port = 1110;
	/// <summary>
	/// NonPublic is included so that Field and GetMethod can reach the form's private controls and
	/// handlers.
	/// </summary>
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

	static object Field(object o, string name)
	{
		// GetField returns null for a name that does not exist, so a misspelt name ends in a
		// NullReferenceException here.
		return o.GetType().GetField(name, Members).GetValue(o);
	}

	static void Run(string file, string args)
	{
		ProcessStartInfo psi = new ProcessStartInfo(file, args);
		// Without the shell, the relative script path resolves against the repository root.
		// WaitForExit makes sure the mailbox is filled before any account uses it.
		psi.UseShellExecute = false;
		psi.WorkingDirectory = TestEnv.RepoRoot();
		using (Process p = Process.Start(psi))
			p.WaitForExit();
	}

	static int MessagesOnServer()
	{
		// This opens its own session, so the count does not depend on anything the form has
		// already read or deleted.
		MailBox mailBox = new MailBox(Pop3Port, 5000, 5000);
		mailBox.ConnectAndLogin("127.0.0.1", "sample", "sample");
		int count = mailBox.List().Count;
		mailBox.Disconnect();
		return count;
	}

	// A loopback port nothing listens on
	static int FreePort()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		// Port 0 gets a free port from the system, and stopping the listener releases it, so later
		// connections to it are refused.
		free.Stop();
		return port;
	}

	// The main window with one account on the sample mailbox, and the licence state set behind the check
	static MainForm StartWithSampleAccount()
	{
		TestEnv.FreshDirectory();
		Run("bash", "stubs/pop3-server.sh fill");
		Database db = new Database();
		db.Accounts.Add(new Account("sample", "sample", "sample", "sample@localhost", "127.0.0.1", "", Pop3Port));
		// The options are saved before the form is created, so the MainForm built next finds the
		// sample account.
		db.SaveOptions();
		MainForm form = new MainForm();
		((Database)Field(form, "DB")).License.Checked = true;
		form.Show();
		return form;
	}

	static void Retrieve(MainForm form)
	{
		ToolBarButton retrieve = (ToolBarButton)Field(form, "toolBarButtonReadMail");
		form.ToolBarMainFormButtonClick(form, new ToolBarButtonClickEventArgs(retrieve));
		// A predicate that never holds can only end by its time limit, so the second call acts as
		// a 300 ms pause that keeps pumping messages.
		TestEnv.PumpUntil(() => retrieve.Enabled);
		TestEnv.PumpUntil(() => false, 300);
	}

	[Fact]
	public void MainWindowOpensWithoutAMessage()
	{
		TestEnv.FreshDirectory();
		using (MessageBoxWatcher watcher = new MessageBoxWatcher())
		using (MainForm form = new MainForm())
		{
			form.Show();
			TestEnv.PumpUntil(() => false, 1000);
			Assert.Empty(watcher.Texts);
			Assert.Equal(ProgramName.Name, form.Text);
			Assert.Equal(7, form.listViewMail.Columns.Count);
			Assert.True(File.Exists(Database.FileName));
		}
	}

	[Fact]
	public void RetrieveListsEveryMessageOnce()
	{
		using (MessageBoxWatcher watcher = new MessageBoxWatcher())
		using (MainForm form = StartWithSampleAccount())
		{
			int onServer = MessagesOnServer();
			// The later assertions need at least three messages on the server.
			Assert.True(onServer >= 3);
			Retrieve(form);
			Assert.Equal(onServer, form.listViewMail.Items.Count);
			Assert.NotEqual("", form.listViewMail[0].Message.Subject);
			Assert.True(form.toolBarDelete.Enabled);
			// A second retrieval must not add the same messages again.
			Retrieve(form);
			Assert.Equal(onServer, form.listViewMail.Items.Count);
			Assert.Empty(watcher.Texts);
		}
	}

	[Fact]
	public void DeleteRemovesMarkedMailFromTheListAndTheServer()
	{
		using (MessageBoxWatcher watcher = new MessageBoxWatcher())
		using (MainForm form = StartWithSampleAccount())
		{
			Retrieve(form);
			int before = form.listViewMail.Items.Count;
			form.listViewMail.Items[0].Selected = true;
			form.listViewMail.MarkSelectedItemForDeletion();
			form.ToolBarMainFormButtonClick(form, new ToolBarButtonClickEventArgs(form.toolBarDelete));
			// The wait ends only when the row has gone from the list and the read button is
			// enabled again, so the server-side delete has finished.
			TestEnv.PumpUntil(() => form.listViewMail.Items.Count < before && ((ToolBarButton)Field(form, "toolBarButtonReadMail")).Enabled);
			TestEnv.PumpUntil(() => false, 300);
			Assert.Equal(before - 1, form.listViewMail.Items.Count);
			Assert.Equal(before - 1, MessagesOnServer());
			// After the delete, the selection moves to the row that is now first.
			Assert.True(form.listViewMail.Items[0].Selected);
			Assert.Empty(watcher.Texts);
		}
	}

	[Fact]
	public void StopEndsTheRunningRetrieve()
	{
		using (MessageBoxWatcher watcher = new MessageBoxWatcher())
		using (MainForm form = StartWithSampleAccount())
		{
			ToolBarButton retrieve = (ToolBarButton)Field(form, "toolBarButtonReadMail");
			ToolBarButton stop = (ToolBarButton)Field(form, "toolBarButtonCancel");
			form.ToolBarMainFormButtonClick(form, new ToolBarButtonClickEventArgs(retrieve));
			// Stop is pressed straight after the read starts, before any message can arrive. That
			// is why the list must end empty and the stop button disabled.
			form.ToolBarMainFormButtonClick(form, new ToolBarButtonClickEventArgs(stop));
			TestEnv.PumpUntil(() => retrieve.Enabled);
			Assert.Equal(0, form.listViewMail.Items.Count);
			Assert.False(stop.Enabled);
			Assert.Empty(watcher.Texts);
		}
	}

	// An account that cannot be read, under a mail limit: its message list stays empty
	[Fact]
	public void UnreachableAccountWithAMailLimitEndsTheRetrieveWithAMessage()
	{
		TestEnv.FreshDirectory();
		int port = FreePort();
		Database db = new Database();
		// A limit of 10 emails is set, while the account's port has no listener.
		db.options.LimitEmails = true;
		db.options.EmailLimit = 10;
		db.Accounts.Add(new Account("closed", "sample", "sample", "sample@localhost", "127.0.0.1", "", port));
		db.SaveOptions();
		using (MessageBoxWatcher watcher = new MessageBoxWatcher())
		using (MainForm form = new MainForm())
		{
			((Database)Field(form, "DB")).License.Checked = true;
			form.Show();
			Retrieve(form);
			Assert.False(((ToolBarButton)Field(form, "toolBarButtonCancel")).Enabled);
			// Exactly one message box is expected for the failed account.
			Assert.Single(watcher.Texts);
		}
	}

	[Fact]
	public void ListsThatCannotBeOpenedStopTheStart()
	{
		TestEnv.FreshDirectory();
		// A directory is created under the file name DBKeyWords.xml, so the program cannot open it
		// as a file.
		Directory.CreateDirectory("DBKeyWords.xml");
		using (MessageBoxWatcher watcher = new MessageBoxWatcher())
		{
			Assert.ThrowsAny<Exception>(() => new MainForm());
			// The message box may appear after the constructor has thrown, so the test pumps
			// messages for up to 5 seconds waiting for it.
			TestEnv.PumpUntil(() => watcher.Texts.Count > 0, 5000);
			Assert.NotEmpty(watcher.Texts);
		}
	}

	[Fact]
	public void PreviewShowsTheSelectedMailAsHtmlTextOrRaw()
	{
		using (MessageBoxWatcher watcher = new MessageBoxWatcher())
		using (MainForm form = StartWithSampleAccount())
		{
			Retrieve(form);
			int i = 0;
			// The loop searches for the message by its subject; if no row has that subject, the
			// index runs past the end and throws.
			while (form.listViewMail[i].Message.Subject != "This week's news")
				i++;
			Control browser = (Control)Field(form, "lwBrowserMail");
			RichTextBox text = (RichTextBox)Field(form, "richTextBoxRawMessage");

			form.listViewMail.Items[i].Selected = true;
			TestEnv.PumpUntil(() => false, 300);
			// The HTML view is checked through the text of the browser control's first child.
			Assert.Contains("New shelves in the garden section.", browser.Controls[0].Text);
			((RadioButton)Field(form, "radioButtonPreviewText")).Checked = true;
			// The same RichTextBox serves both the text view and the raw view. In text mode the
			// tags are gone, and in raw mode the MIME headers show.
			Assert.Contains("This week: new shelves in the garden section.", text.Text);
			Assert.DoesNotContain("<html>", text.Text);
			((RadioButton)Field(form, "radioButtonPreviewRawText")).Checked = true;
			Assert.Contains("Content-Type: multipart/alternative", text.Text);
			Assert.Empty(watcher.Texts);
		}
	}

	[Fact]
	public void HtmlPreviewDropsTheSendersScripts()
	{
		TestEnv.FreshDirectory();
		using (MessageBoxWatcher watcher = new MessageBoxWatcher())
		using (MainForm form = new MainForm())
		{
			form.Show();
			EmailMessage message = new EmailMessage(1, 300);
			message.RawMessage = "From: Promo <promo@spam.example>\r\nSubject: Offer\r\nContent-Type: text/html\r\n\r\n"
				+ "<html><body onload=\"alert(1)\"><script>alert(2)</script><a href=\"javascript:alert(3)\">Our offer</a></body></html>\r\n";
			// The private handler is called directly, so the message enters the list without any
			// server.
			form.GetType().GetMethod("HandleNewMessage_Event", Members).Invoke(form, new object[] { new MailBox.MailBoxEventArgs(message, 1, 1) });
			form.listViewMail.Items[0].Selected = true;
			TestEnv.PumpUntil(() => false, 300);

			object document = ((AxSHDocVw.AxWebBrowser)Field(form, "lwBrowserMail")).Document;
			// The private markup field of the browser's document holds what the form handed to it.
			// The link text must survive, while the onload handler, the script element and the
			// javascript: URL must not.
			string markup = Field(document, "markup").ToString();
			Assert.Contains("Our offer</a>", markup);
			Assert.DoesNotContain("onload", markup);
			Assert.DoesNotContain("<script", markup);
			Assert.DoesNotContain("javascript:", markup);
			Assert.Empty(watcher.Texts);
		}
	}

	[Fact]
	public void DeletingFromTheFriendsListLeavesTheStore()
	{
		TestEnv.FreshDirectory();
		using (MessageBoxWatcher watcher = new MessageBoxWatcher())
		using (MainForm form = new MainForm())
		{
			form.Show();
			// A party of type 2 goes to the friends list, and Delete_Click is invoked with a null
			// sender, as the handler would be called from its menu.
			form.applicationEventsController.NewThirdParty(new ThirdParty(0, 2, "alice@friends.example"));
			form.listViewFriends.Items[0].Selected = true;
			form.listViewFriends.GetType().GetMethod("Delete_Click", Members).Invoke(form.listViewFriends, new object[] { null, EventArgs.Empty });
			Assert.Equal(0, form.listViewFriends.Items.Count);
			// The store, asked for type 2, must hold no party afterwards.
			Assert.Equal(0, form.xmlDatabase.ThirdParties(2).Count);
			Assert.Empty(watcher.Texts);
		}
	}

	[Fact]
	public void HiddenListsAndPreviewAreKeptOnExit()
	{
		TestEnv.FreshDirectory();
		using (MainForm form = new MainForm())
		{
			form.Show();
			form.ToolBarMainFormButtonClick(form, new ToolBarButtonClickEventArgs((ToolBarButton)Field(form, "toolBarButtonViewFriendsBlacklist")));
			form.ToolBarMainFormButtonClick(form, new ToolBarButtonClickEventArgs((ToolBarButton)Field(form, "toolBarButtonViewPreview")));
			// AppClosing is invoked directly, so the closing save runs without closing the window.
			// The second form then reads back what was saved.
			form.GetType().GetMethod("AppClosing", Members).Invoke(form, new object[] { form, new CancelEventArgs() });
		}
		using (MainForm again = new MainForm())
		{
			Assert.False(((MenuItem)Field(again, "menuItemMainViewFriends")).Checked);
			Assert.False(((MenuItem)Field(again, "menuItemMainViewPreview")).Checked);
			// The toolbar was not toggled, so its menu item must still be checked.
			Assert.True(((MenuItem)Field(again, "menuItemViewToolbar")).Checked);
		}
	}

	// A mail list longer than its view: hiding the lists and the preview stretches the last column
	// once and leaves the list idle, and scrolling keeps each Delete check box beside its row
	[Fact]
	public void LongMailListSettlesWhenPanelsHideAndCheckBoxesFollowScrolling()
	{
		TestEnv.FreshDirectory();
		using (MessageBoxWatcher watcher = new MessageBoxWatcher())
		using (MainForm form = new MainForm())
		{
			form.Show();
			MethodInfo newMessage = form.GetType().GetMethod("HandleNewMessage_Event", Members);
			// Sixty rows are added so that the list is longer than its view and shows a vertical
			// scroll bar.
			for (int n = 1; n <= 60; n++)
			{
				EmailMessage message = new EmailMessage(n, 200);
				message.RawMessage = "From: Sender <sender" + n + "@example.org>\r\nSubject: Message " + n + "\r\nDate: Mon, 14 Dec 2026 10:00:00 +0000\r\n\r\nBody.\r\n";
				newMessage.Invoke(form, new object[] { new MailBox.MailBoxEventArgs(message, n, 60) });
			}
			int widthChanges = 0;
			form.listViewMail.ColumnWidthChanged += delegate { widthChanges++; };
			form.ToolBarMainFormButtonClick(form, new ToolBarButtonClickEventArgs((ToolBarButton)Field(form, "toolBarButtonViewFriendsBlacklist")));
			form.ToolBarMainFormButtonClick(form, new ToolBarButtonClickEventArgs((ToolBarButton)Field(form, "toolBarButtonViewPreview")));
			TestEnv.PumpUntil(() => false, 500);
			// Width changes are counted over one 500 ms period, and a second period must add none.
			// This shows that the stretching stops instead of repeating.
			int settled = widthChanges;
			TestEnv.PumpUntil(() => false, 500);
			Assert.True(settled > 0);
			Assert.Equal(settled, widthChanges);
			int columns = 0;
			foreach (ColumnHeader column in form.listViewMail.Columns)
				columns += column.Width;
			// The columns together have to fill the client area, less the width of a vertical
			// scroll bar.
			Assert.True(columns >= form.listViewMail.ClientSize.Width - SystemInformation.VerticalScrollBarWidth);

			// The ListViewEx base class keeps one entry per embedded check box, and each entry
			// holds the row in its Item field and the box in its Control field.
			ArrayList embedded = (ArrayList)typeof(ListViewEx.ListViewEx).GetField("_embeddedControls", Members).GetValue(form.listViewMail);
			// The test scrolls to the last row and then back to the first. Each time, the box for
			// that row must be visible and level with the row's top edge.
			foreach (int index in new int[] { 59, 0 })
			{
				form.listViewMail.EnsureVisible(index);
				TestEnv.PumpUntil(() => false, 300);
				foreach (object ec in embedded)
				{
					ListViewItem item = (ListViewItem)Field(ec, "Item");
					Control box = (Control)Field(ec, "Control");
					if (item.Index == index)
					{
						Assert.True(box.Visible);
						Assert.Equal(item.Bounds.Top, box.Top);
					}
				}
			}

			// the boxes are shown in Details view only, the view the list starts in
			PropertyDescriptor view = TypeDescriptor.GetProperties(form.listViewMail)["View"];
			// ShouldSerializeValue returning false shows that View still holds its declared
			// default.
			Assert.False(view.ShouldSerializeValue(form.listViewMail));
			form.listViewMail.View = View.List;
			form.listViewMail.Refresh();
			TestEnv.PumpUntil(() => false, 300);
			// Once the view is switched to List, no embedded box may stay visible.
			foreach (object ec in embedded)
				Assert.False(((Control)Field(ec, "Control")).Visible);
			Assert.Empty(watcher.Texts);
		}
	}

	[Fact]
	public void RefusedLicenceStopsTheReadAndIsSaved()
	{
		TestEnv.FreshDirectory();
		int port = FreePort();
		// The licence stub is started on a free port, and the test polls with connection attempts
		// for up to 10 seconds until the stub accepts.
		using (Process licence = Process.Start("python3", Path.Combine(TestEnv.RepoRoot(), "stubs", "licence_server.py") + " " + port))
		using (MessageBoxWatcher watcher = new MessageBoxWatcher())
		using (MainForm form = new MainForm())
		{
			try
			{
				TestEnv.PumpUntil(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } }, 10000);
				// Pointing the default web proxy at the stub sends the licence check's web
				// requests to it. The finally block sets the proxy back to null and kills the
				// stub.
				WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
				Database db = (Database)Field(form, "DB");
				db.License.Activated = true;
				db.Accounts.Add(new Account("sample", "sample", "sample", "sample@localhost", "127.0.0.1", "", Pop3Port));

				// EBCheck is called directly. When the stub refuses the licence, activation must
				// be cleared, the account's current operation aborted and one message box shown.
				form.GetType().GetMethod("EBCheck", Members).Invoke(form, null);

				Assert.False(db.License.Activated);
				Assert.True(db.Accounts[0].abortCurrentOperation);
				// A new Database reads the stored state, which proves that the refusal was saved.
				Assert.False(new Database().License.Activated);
				Assert.Single(watcher.Texts);
			}
			finally
			{
				WebRequest.DefaultWebProxy = null;
				licence.Kill();
			}
		}
	}

	// .ci/run lets the resolver answer for 127.0.0.2, as the blacklist's own test address
	[Theory]
	[InlineData("127.0.0.2", true)]
	[InlineData("127.0.0.1", false)]
	public void ThirdPartyBlacklistAnswersForListedAddresses(string ip, bool listed)
	{
		// IsBlackListed takes a list of IP address strings.
		Assert.Equal(listed, new NSLookup().IsBlackListed(new ArrayList { ip }));
	}
}

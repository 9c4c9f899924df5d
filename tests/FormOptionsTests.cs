using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MailRadar;
using MailRadar.EvdaNix;
using Xunit;

public class FormOptionsTests
{
	static MailRadar.XmlDatabase.XMLDatabase OpenXml()
	{
		var xml = new MailRadar.XmlDatabase.XMLDatabase();
		xml.Open();
		return xml;
	}

	// The handlers of a dialog that is not shown (PerformClick needs it on screen)
	static void Click(FormOptions form, string button)
	{
		typeof(FormOptions).GetMethod(button + "_Click", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(form, new object[] { form, System.EventArgs.Empty });
	}

	// Delete, Size, Subject, From; all visible, in that order
	static Database DatabaseWithColumns()
	{
		Database db = new Database();
		db.options.LVMailConfiguration = new ListViewConfiguration();
		string[] headings = { "Delete", "Size", "Subject", "From" };
		for (int i = 0; i < headings.Length; i++)
			db.options.LVMailConfiguration.Add(new ListViewColumnConfiguration(i, true, i, headings[i], 50, HorizontalAlignment.Left, typeof(ListViewTextSort)));
		return db;
	}

	static ListViewColumnConfiguration Column(Database db, string heading)
	{
		ListViewConfiguration c = db.options.LVMailConfiguration;
		return c.m_listViewColumnConfigurations[c.Find(heading)];
	}

	[Fact]
	public void OkWritesOptionsAndAccountsToDbAndTheSettingsFile()
	{
		TestEnv.FreshDirectory();
		Database db = new Database();
		using (FormOptions form = new FormOptions(OpenXml(), db))
		{
			form.radioButtonHeadersOnly.Checked = true;
			form.checkBoxUseTimer.Checked = true;
			form.textBoxTimerMins.Text = "1";
			form.textBoxDescription.Text = "sample";
			form.textBoxUserName.Text = "user";
			form.textBoxPop3Server.Text = "127.0.0.1";
			form.textBoxPort.Text = "1110";
			Click(form, "buttonAddAccount");
			Click(form, "buttonOK");

			Assert.True(form.m_dirtyView);
		}
		Assert.Equal((int)MailBox.message_retrieval.HeadersOnly, db.options.MessageRetrieval);
		Assert.Equal(1, db.options.TimerMins);

		Database again = new Database();
		Assert.Equal((int)MailBox.message_retrieval.HeadersOnly, again.options.MessageRetrieval);
		Assert.True(again.options.UseTimer);
		Assert.Equal(1, again.options.TimerMins);
		Assert.Equal(1, again.Accounts.Count);
		Assert.Equal("sample", again.Accounts[0].Description);
		Assert.Equal(1110, again.Accounts[0].Port);
		// no mail list was built, so there are no columns to change
		Assert.Null(again.options.LVMailConfiguration);
	}

	[Fact]
	public void CancelLeavesDbAndFileAsTheyWere()
	{
		TestEnv.FreshDirectory();
		Database db = DatabaseWithColumns();
		db.Accounts.Add(new Account("home", "user", "pass", "", "pop.example.org", "", 110));
		using (FormOptions form = new FormOptions(OpenXml(), db))
		{
			form.radioButtonHeadersOnly.Checked = true;
			form.listBoxAccounts.SelectedIndex = 0;
			form.textBoxPop3Server.Text = "other.example.org";
			Click(form, "buttonEditAccount");
			form.listBoxColumns.SelectedItem = "From";
			Click(form, "buttonMoveUp");
			form.checkBoxColumnVisible.Checked = false;
			// Cancel runs no code of the dialog: it closes it with DialogResult.Cancel
			Assert.Equal(DialogResult.Cancel, form.buttonCancel.DialogResult);

			Assert.False(form.m_dirtyView);
		}
		Assert.Equal((int)MailBox.message_retrieval.HeadersAndBody, db.options.MessageRetrieval);
		Assert.Equal("pop.example.org", db.Accounts[0].Pop3Server);
		Assert.Equal(3, Column(db, "From").Order);
		Assert.True(Column(db, "From").Visible);
		Assert.False(File.Exists(Database.FileName));
	}

	[Fact]
	public void ColumnMoveAndVisibilityReachTheConfiguration()
	{
		TestEnv.FreshDirectory();
		Database db = DatabaseWithColumns();
		using (FormOptions form = new FormOptions(OpenXml(), db))
		{
			form.listBoxColumns.SelectedItem = "Delete";
			Assert.False(form.checkBoxColumnVisible.Enabled);
			Click(form, "buttonMoveDown");
			form.listBoxColumns.SelectedItem = "From";
			Click(form, "buttonMoveUp");
			form.listBoxColumns.SelectedItem = "Size";
			Assert.True(form.checkBoxColumnVisible.Enabled);
			form.checkBoxColumnVisible.Checked = false;
			Click(form, "buttonOK");

			Assert.True(form.m_dirtyView);
		}
		Assert.Equal(0, Column(db, "Delete").Order);
		Assert.Equal(2, Column(db, "From").Order);
		Assert.Equal(3, Column(db, "Subject").Order);
		Assert.False(Column(db, "Size").Visible);

		Database again = new Database();
		Assert.Equal(2, Column(again, "From").Order);
		Assert.False(Column(again, "Size").Visible);
	}
}

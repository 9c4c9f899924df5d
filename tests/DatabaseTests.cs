using System.Drawing;
using System.IO;
using System.Reflection;
using MailRadar;
using MailRadar.EvdaNix;
using Xunit;

public class DatabaseTests
{
	[Fact]
	public void OptionsAccountsAndLicenceSurviveSaveAndLoad()
	{
		TestEnv.FreshDirectory();
		Database db = new Database();
		db.options.MessageRetrieval = (int)MailBox.message_retrieval.HeadersOnly;
		db.options.BlackListColour = Color.Red;
		db.options.UseTimer = true;
		db.Accounts.Add(new Account("home", "user", "pässwörd", "user@example.org", "pop.example.org", "smtp.example.org", 1110));
		db.License.LicenseKey = "KEY";
		db.License.EmailAddress = "user@example.org";
		db.SaveOptions();

		Database again = new Database();
		Assert.Equal((int)MailBox.message_retrieval.HeadersOnly, again.options.MessageRetrieval);
		Assert.Equal(Color.Red.ToArgb(), again.options.BlackListColour.ToArgb());
		Assert.True(again.options.UseTimer);
		Assert.Equal("pop.example.org", again.Accounts[0].Pop3Server);
		// the password is kept encrypted only, never the same way twice
		Assert.DoesNotContain("pässwörd", File.ReadAllText(Database.FileName));
		Assert.Equal("pässwörd", again.Accounts[0].Password);
		Assert.NotEqual(new Encryption("pass").encrypt(), new Encryption("pass").encrypt());
		// the mail box connects on the saved port, not on 110
		Assert.Equal(1110, typeof(MailBox).GetField("port", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(again.Accounts[0].mailBox));
		Assert.Equal("KEY", again.License.LicenseKey);
		Assert.Equal("user@example.org", again.License.EmailAddress);
	}

	[Theory]
	[InlineData(null)]
	[InlineData("<Contents><options>broken")]
	public void MissingOrUnreadableFileGivesTheDefaults(string content)
	{
		TestEnv.FreshDirectory();
		if (content != null)
			File.WriteAllText(Database.FileName, content);

		Database db = new Database();
		Assert.Equal((int)MailBox.message_retrieval.HeadersAndBody, db.options.MessageRetrieval);
		Assert.Equal(100, db.options.RetrieveNumberOfLines);
		Assert.True(db.options.UseStatusColouring);
		Assert.True(db.options.LargeEmailSizeLimit > 0);
		Assert.Equal(0, db.Accounts.Count);
		Assert.False(db.License.Activated);
	}
}

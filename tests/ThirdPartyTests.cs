/*
 * Checks how ThirdPartyList matches an address against address and domain entries. It also checks
 * how ApplicationEventsController stores a party that moves between lists. As the views here are
 * set up, type 2 is the friends list and type 1 is the blacklist.
 */
using System;
using System.IO;
using MailRadar;
using MailRadar.Views;
using MailRadar.XmlDatabase;
using Xunit;

public class ThirdPartyTests
{
	[Theory]
	[InlineData("Friend@Example.com", true)]	// same address, other case
	[InlineData("anyone@SPAM.org", true)]		// domain entry, other case
	[InlineData("friend@spam.org.net", false)]	// domain must be whole
	[InlineData("", false)]
	public void IsEmailAddressInList_MatchesAddressOrDomain(string email, bool expected)
	{
		ThirdPartyList list = new ThirdPartyList();
		list.Add(new ThirdParty(1, 2, "friend@example.com"));
		// The list holds a full address entry and a bare domain entry.
		list.Add(new ThirdParty(2, 1, "spam.org"));
		Assert.Equal(expected, list.IsEmailAddressInList(email));
	}

	[Fact]
	public void MovingPartyBetweenListsKeepsOneRow()
	{
		// Working in a new temporary directory means XMLDatabase starts from empty files.
		Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		XMLDatabase db = new XMLDatabase();
		db.Open();
		ThirdPartyListView friends = new ThirdPartyListView(2);
		ThirdPartyListView black = new ThirdPartyListView(1);
		ApplicationEventsController c = new ApplicationEventsController(null, new ListViewMail(), db, new ThirdPartyListView[] { friends, black });

		c.NewThirdParty(new ThirdParty(0, 2, "a@b.com"));
		// The same address is added again as type 1. The reopened store must then hold a single
		// row of type 1, and the address must have left the friends view.
		c.NewThirdParty(new ThirdParty(0, 1, "a@b.com"));

		XMLDatabase reopened = new XMLDatabase();
		reopened.Open();
		ThirdPartyList all = reopened.ThirdParties();
		Assert.Equal(1, all.Count);
		Assert.Equal(1, all[0].isnThirdPartyType);
		Assert.Empty(friends.Items);
		Assert.Single(black.Items);
	}
}

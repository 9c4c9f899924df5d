/*
 * Checks that rules and EALVs survive being saved by XMLDatabase and read back. Each test instance
 * moves the process into a new temporary directory, so the database starts empty. Data is written
 * through one opened instance and read through a freshly opened one, which proves it reached the
 * files. Apostrophes in names and values test how text is quoted.
 */
using System;
using System.Collections;
using System.IO;
using MailRadar;
using MailRadar.XmlDatabase;
using Xunit;

public class XmlDatabaseTests
{
	public XmlDatabaseTests()
	{
		// xUnit creates a new instance for every test, so each test gets its own directory.
		Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
	}

	static XMLDatabase OpenDb()
	{
		XMLDatabase db = new XMLDatabase();
		db.Open();
		return db;
	}

	static Rule MakeRule(string d)
	{
		// The value contains an apostrophe, and the last argument comes back as CaseSensitive.
		return new Rule(d, new Operand("Subject"), new Relationship("Contains"), "it's", true);
	}

	[Fact]
	public void RulesRoundTripThroughReopenedDatabase()
	{
		OpenDb().AddRule(MakeRule("O'Neil rule"));

		XMLDatabase db = OpenDb();
		ArrayList rules = db.Rules();
		Rule r = Assert.IsType<Rule>(Assert.Single(rules));
		Assert.Equal("O'Neil rule", r.Description);
		Assert.Equal("Subject", r.LeftOperand.Name);
		Assert.Equal("Contains", r.Relation.Name);
		Assert.Equal("it's", r.Value);
		Assert.True(r.CaseSensitive);
		Assert.True(db.RuleExists("O'Neil rule"));
	}

	[Fact]
	public void EalvAddExistsRuleExistsAndDeleteDropsLinks()
	{
		XMLDatabase db = OpenDb();
		Rule r1 = MakeRule("r1"), r2 = MakeRule("r2");
		db.AddRule(r1);
		db.AddRule(r2);
		db.AddEALV(new EALV("Lev'1", -1, 1, new EALVRule[] { new EALVRule(r1, true), new EALVRule(r2, false) }));
		db.AddEALV(new EALV("Other", -1, 2, new EALVRule[] { new EALVRule(r1, true) }));

		Assert.Equal(2, db.EALVs().Count);
		Assert.True(db.EALVExists("Lev'1"));
		Assert.True(db.EALVRuleExists("Lev'1", "r2"));
		Assert.False(db.EALVRuleExists("Other", "r2"));

		// The delete must remove this EALV's links to its rules while keeping the other EALV's
		// link to r1.
		db.DeleteEALV("Lev'1");

		db = OpenDb();
		Assert.False(db.EALVExists("Lev'1"));
		Assert.False(db.EALVRuleExists("Lev'1", "r1"));
		Assert.True(db.EALVRuleExists("Other", "r1"));
		Assert.Equal("Other", Assert.IsType<EALV>(Assert.Single(db.EALVs())).Name);
	}
}

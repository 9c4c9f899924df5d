/*
 * Checks the pieces of the mail window in isolation: column sorting through ListViewConfiguration
 * and ListViewSortManager, and the position of the StatusBarProgressPanel. Sorting is triggered by
 * invoking ListView's protected OnColumnClick, as a click on a header would, and each column's
 * texts are then read back in row order.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MailRadar;
using Xunit;

public class WindowPartsTests
{
	// Every column visible, so the list holds: state, Delete, then signatures 1..9 at columns 2..10.
	static ListViewMail MailList(int signature, string[] values)
	{
		ListViewConfiguration config = new ListViewConfiguration();
		string[] headings = { "Delete", "Size", "Subject", "From", "To", "Date", "Message Id", "Status", "ISP Spam Level", "ISP Spam Rating" };
		Type[] sorts = { typeof(ListViewTextSort), typeof(ListViewEmailSizeSort), typeof(ListViewTextSort), typeof(ListViewTextSort), typeof(ListViewTextSort),
			typeof(ListViewEmailDateSort), typeof(ListViewTextSort), typeof(ListViewTextSort), typeof(ListViewTextSort), typeof(ListViewSpamRatingSort) };
		for (int i = 0; i < headings.Length; i++)
			config.Add(new ListViewColumnConfiguration(i, true, i, headings[i], 100, HorizontalAlignment.Left, sorts[i]));
		ListViewMail lv = new ListViewMail();
		// Mono's ListView sorts only once it has a window handle, as it has on screen.
		IntPtr handle = lv.Handle;
		config.AddColumns(lv);
		foreach (string value in values)
		{
			ArrayList al = new ArrayList();
			for (int sig = 1; sig <= 9; sig++)
				al.Add(new DataItem(sig, sig == signature ? value : "x"));
			// The rows carry no message, because only their column texts are used.
			ListViewItemMail item = new ListViewItemMail(null, new MainForm.EmailClassification(0, ""));
			config.AddData(item, al);
			lv.Items.Add(item);
		}
		return lv;
	}

	static void Click(ListView lv, int column)
	{
		// Invoking the protected method raises ColumnClick as a click on the header would.
		typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(lv, new object[] { new ColumnClickEventArgs(column) });
	}

	static string[] Column(ListView lv, int column)
	{
		string[] texts = new string[lv.Items.Count];
		for (int i = 0; i < texts.Length; i++)
			texts[i] = lv.Items[i].SubItems[column].Text;
		return texts;
	}

	[Theory]
	[InlineData(2, new[] { "cherry", "apple", "banana" }, new[] { "apple", "banana", "cherry" })]
	[InlineData(1, new[] { "12k", "100.5k", "9k" }, new[] { "9k", "12k", "100.5k" })]
	[InlineData(5, new[] { "28 December 2021 10:00:00", "15 March 2020 09:00:00", "02 January 2022 23:59:59" },
		new[] { "15 March 2020 09:00:00", "28 December 2021 10:00:00", "02 January 2022 23:59:59" })]
	[InlineData(9, new[] { "85%", "abc", "9%" }, new[] { "abc", "9%", "85%" })]
	public void ColumnClickSortsByColumnTypeThenReverses(int signature, string[] values, string[] ascending)
	{
		// The invariant culture makes dates and the decimal point in "100.5k" read the same on any
		// machine.
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		ListViewMail lv = MailList(signature, values);
		// For example, signature 9 sits at column 10.
		int column = signature + 1;

		Click(lv, column);
		Assert.Equal(ascending, Column(lv, column));

		// A second click on the same column reverses the order.
		Click(lv, column);
		string[] descending = (string[])ascending.Clone();
		Array.Reverse(descending);
		Assert.Equal(descending, Column(lv, column));
	}

	[Fact]
	public void NullSortTypeLeavesColumnUnsortedAndRemoveUnhooks()
	{
		ListView lv = new ListView();
		IntPtr handle = lv.Handle;
		lv.Columns.Add("a");
		lv.Columns.Add("b");
		foreach (string s in new[] { "b", "c", "a" })
			lv.Items.Add(s).SubItems.Add(s);
		ListViewSortManager manager = new ListViewSortManager(lv, new Type[] { null, typeof(ListViewTextSort) });

		// Column 0 has a null sort type, so clicking it leaves the rows as they were added.
		Click(lv, 0);
		Assert.Equal(new[] { "b", "c", "a" }, Column(lv, 0));

		// Once the handler is removed, clicking a column that does have a sorter changes nothing
		// either.
		manager.RemoveColumnClick();
		Click(lv, 1);
		Assert.Equal(new[] { "b", "c", "a" }, Column(lv, 1));
	}

	[Theory]
	[InlineData(1, 4, 35)]
	[InlineData(9, 4, 110)]
	[InlineData(-3, 4, 10)]
	[InlineData(2, 0, 10)]
	public void ProgressStepStaysWithinStartAndEnd(int current, int total, long expected)
	{
		StatusBar bar = new StatusBar();
		bar.ShowPanels = true;
		StatusBarProgressPanel panel = new StatusBarProgressPanel();
		bar.Panels.Add(panel);
		panel.StartPoint = 10;
		panel.EndPoint = 110;

		panel.Step(current, total);
		Assert.Equal(expected, panel.ProgressPosition);

		// Reset puts the position back at StartPoint.
		panel.Reset();
		Assert.Equal(10, panel.ProgressPosition);
	}
}

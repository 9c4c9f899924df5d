using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class AboutTests
{
	[Fact]
	public void AboutBoxShowsNameAndVersion()
	{
		using (var form = new MailRadar.FormAbout())
		{
			var texts = form.Controls.Cast<Control>().Select(c => c.Text).ToList();
			Assert.Contains(texts, t => t.Contains(MailRadar.ProgramName.Name));
			// the program's version, as Application.ProductVersion gives it in the program
			Assert.Contains(texts, t => t.Contains(typeof(MailRadar.MainForm).Assembly.GetName().Version.ToString(3)));
			Assert.Contains("OK", texts);
		}
	}

	[Fact]
	public void HelpFileNamedByTheMenuIsBesideTheExe()
	{
		// Help.ShowHelp(this, "MailRadar.chm") in MainForm opens it from the program's folder.
		// CodeBase, not Location: the runner shadow-copies the exe without the file beside it.
		string dir = Path.GetDirectoryName(new System.Uri(typeof(MailRadar.MainForm).Assembly.CodeBase).LocalPath);
		byte[] head = File.ReadAllBytes(Path.Combine(dir, "MailRadar.chm")).Take(4).ToArray();
		Assert.Equal("ITSF", System.Text.Encoding.ASCII.GetString(head));
	}
}

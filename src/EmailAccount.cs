using System;

namespace LWMail
{
	/// <summary>
	/// Holds the preview modes that MainForm stores in DB.options.PreviewMode as 0, 1 and 2.
	/// </summary>
	public sealed class EmailAccount
	{
		public enum enumPreviewMode {HTML, TEXT, RAWTEXT};
	}
}

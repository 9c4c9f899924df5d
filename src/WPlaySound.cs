using System;
using System.Media;
using System.Threading;

namespace MailRadar
{
	/// <summary>
	/// Plays a sound file, such as the new mail sound, without holding up the window.
	/// </summary>
	public sealed class WPlaySound
	{
		// Plays the file on a background thread; a missing or unreadable file is ignored.
		public static void PlaySound ( string file )
		{
			Thread thread = new Thread ( new ParameterizedThreadStart ( Play ) );
			thread.IsBackground = true;
			thread.Start ( file );
		}

		private static void Play ( object file )
		{
			try
			{
				using ( SoundPlayer player = new SoundPlayer ( (string)file ) )
				{
					player.PlaySync();
				}
			}
			catch
			{
			}
		}
	}
}

namespace MailRadar
{
	// The program's name, as its window title shows it
	public sealed class ProgramName
	{
		public static string Name = "Mail Radar";
	}
}

// Stand-in for WMI's System.Management (Mono's throws NotImplementedException), for Main's
// single-instance check. It answers a "... WHERE Name='X'" process query by counting the running
// processes whose program is X, read from /proc/*/cmdline. Under Mono the process is named mono,
// so the program there is the first argument after mono's own options.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
	public class ManagementObjectSearcher
	{
		private string name;

		public ManagementObjectSearcher(string query)
		{
			Match m = Regex.Match(query, @"Name\s*=\s*'([^']*)'", RegexOptions.IgnoreCase);
			name = m.Success ? m.Groups[1].Value : string.Empty;
		}

		public ManagementObjectCollection Get()
		{
			int count = 0;
			foreach (string dir in Directory.GetDirectories("/proc"))
			{
				if (!Regex.IsMatch(Path.GetFileName(dir), @"^\d+$"))
				{
					continue;
				}
				string[] args;
				try
				{
					args = File.ReadAllText(Path.Combine(dir, "cmdline")).Split('\0');
				}
				catch (Exception)
				{
					continue;	// the process has ended or is not readable
				}
				if (string.Equals(ProgramOf(args), name, StringComparison.OrdinalIgnoreCase))
				{
					count++;
				}
			}
			return new ManagementObjectCollection(count);
		}

		// The program file name: argv[0], or under mono the first argument that is not an option.
		private static string ProgramOf(string[] args)
		{
			string program = Path.GetFileName(args[0]);
			if (program.StartsWith("mono", StringComparison.Ordinal))
			{
				for (int i = 1; i < args.Length; i++)
				{
					if (!args[i].StartsWith("-", StringComparison.Ordinal))
					{
						return Path.GetFileName(args[i]);
					}
				}
			}
			return program;
		}
	}

	public class ManagementObjectCollection
	{
		private int count;

		public ManagementObjectCollection(int count)
		{
			this.count = count;
		}

		public int Count
		{
			get
			{
				return count;
			}
		}
	}
}

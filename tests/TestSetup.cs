using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The program keeps its tables and settings in the current directory, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestEnv
{
	// A new empty folder as the current directory, as the program's start directory
	public static string FreshDirectory()
	{
		string dir = Path.Combine(Path.GetTempPath(), "mailradar-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.CurrentDirectory = dir;
		return dir;
	}

	public static string RepoRoot()
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "run.sh")))
			dir = Path.GetDirectoryName(dir);
		return dir;
	}

	public static void PumpUntil(Func<bool> done, int milliseconds = 30000)
	{
		Stopwatch sw = Stopwatch.StartNew();
		while (!done() && sw.ElapsedMilliseconds < milliseconds)
		{
			Application.DoEvents();
			Thread.Sleep(20);
		}
	}
}

// Closes every message box that comes up, from any thread, and keeps its text, so that none blocks a run
sealed class MessageBoxWatcher : IDisposable
{
	public readonly ArrayList Texts = ArrayList.Synchronized(new ArrayList());
	private volatile bool running = true;
	private readonly Thread thread;

	public MessageBoxWatcher()
	{
		thread = new Thread(Watch);
		thread.IsBackground = true;
		thread.Start();
	}

	private void Watch()
	{
		while (running)
		{
			Form[] forms;
			try
			{
				forms = new Form[Application.OpenForms.Count];
				((ICollection)Application.OpenForms).CopyTo(forms, 0);
			}
			catch (Exception)
			{
				continue;
			}
			foreach (Form f in forms)
			{
				if (f != null && f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated && f.Visible)
				{
					// the message is one of the form's string fields
					string text = f.Text;
					foreach (FieldInfo fi in f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
						if (fi.FieldType == typeof(string))
							text += " " + fi.GetValue(f);
					Texts.Add(text);
					try { f.BeginInvoke(new MethodInvoker(f.Close)); } catch (Exception) { }
				}
			}
			Thread.Sleep(100);
		}
	}

	public void Dispose()
	{
		running = false;
	}
}

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

namespace Brivanex.Internet
{
	/// <summary>
	/// Called by SoftwareUpdate.ApplyUpdates as: SoftwareUpdater "program.exe" "update1.zip" ...
	/// Waits for the program to end, unpacks the zips over its folder, deletes them and starts it again.
	/// </summary>
	internal static class SoftwareUpdater
	{
		private const int WaitSeconds = 60;

		private static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: SoftwareUpdater <program.exe> [update.zip ...]");
				return 2;
			}
			// Mono takes the folder of "dir\SoftwareUpdater.exe" (as ApplyUpdates starts it) for the parent of dir,
			// so SharpZipLib is looked up beside this file explicitly.
			AppDomain.CurrentDomain.AssemblyResolve += ResolveBesideMe;
			string program = Path.GetFullPath(Local(args[0]));
			string folder = Path.GetDirectoryName(program);
			for (int i = 0; i < WaitSeconds * 4 && Running(program); i++)
			{
				Thread.Sleep(250);
			}
			for (int i = 1; i < args.Length; i++)
			{
				string zip = Local(args[i]);
				Extract(zip, folder);
				File.Delete(zip);
			}
			ProcessStartInfo psi = new ProcessStartInfo(program);
			psi.WorkingDirectory = folder;
			Process.Start(psi);
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Extract(string zip, string folder)
		{
			new FastZip().ExtractZip(zip, folder, "");
		}

		private static Assembly ResolveBesideMe(object sender, ResolveEventArgs e)
		{
			string dir = Path.GetDirectoryName(Local(typeof(SoftwareUpdater).Assembly.Location));
			string file = Path.Combine(dir, new AssemblyName(e.Name).Name + ".dll");
			return File.Exists(file) ? Assembly.LoadFrom(file) : null;
		}

		private static bool Running(string program)
		{
			if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(program)).Length > 0)
			{
				return true;
			}
			// Mono names another managed process after the runtime (mono-sgen): find the assembly on its command line.
			foreach (string dir in Directory.Exists("/proc") ? Directory.GetDirectories("/proc") : new string[0])
			{
				try
				{
					string[] command = File.ReadAllText(dir + "/cmdline").Split('\0');
					string exe = Array.Find(command, a => a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
					byte[] cwd = new byte[4096];
					int length = readlink(dir + "/cwd", cwd, cwd.Length);
					if (exe != null && length > 0
						&& Path.GetFullPath(Path.Combine(Encoding.UTF8.GetString(cwd, 0, length), Local(exe))) == program)
					{
						return true;
					}
				}
				catch (Exception)
				{
				}
			}
			return false;
		}

		[DllImport("libc")]
		private static extern int readlink(string path, byte[] buffer, int size);

		private static string Local(string path)
		{
			return path.Replace('\\', Path.DirectorySeparatorChar);
		}
	}
}

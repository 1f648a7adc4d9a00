/*
 * Tests the web features: update checks, handing a newer program to SoftwareUpdater.exe, the
 * updater itself, proxy settings, registration, and opening the help file. Each test gets its own
 * temp folder. Up serves its "updates" folder and a registrations file through WebServer.exe on
 * port 8765. Offer writes the list of builds and Zip packs the files to serve. Open starts the
 * program with its update timer off. Check then runs Help > Check for updates and returns the
 * message texts that appeared. Dispose stops the program and the server, then clears the registry
 * keys and the folder, so port 8765 must be free between tests.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

namespace PersonalDocuments.Tests
{
	/// <summary>Jobs 15, 16, 17, 20 against the stand-in web server on 127.0.0.1:8765 (https as localhost), as App.config names it.</summary>
	public class WebTests : IDisposable
	{
		/// <summary>
		/// Trimmed so that Here + "/name" has a single separator.
		/// </summary>
		static readonly string Here = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets a fresh folder.
		/// </summary>
		readonly string temp = Path.Combine(Path.GetTempPath(), "webtests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// A snapshot taken at construction; Home subtracts it so that only zips saved during the
		/// test count.
		/// </summary>
		readonly string[] zips = Zips();
		Process server;
		Form1 main;

		public WebTests()
		{
			Directory.CreateDirectory(temp + "/updates");
			Ui.ForgetUser();
		}

		public void Dispose()
		{
			StartTests.Stop(main);
			Down();
			Ui.ForgetUser();
			Directory.Delete(temp, true);
		}

		void Up()
		{
			// Fails at once if the port is taken, since another listener would answer in place of
			// the server.
			Assert.False(Listening(), "port 8765 is already in use");
			// Arguments: the port, the folder it serves, the file where registrations are written,
			// and the certificate for https.
			server = Process.Start(new ProcessStartInfo("mono", "WebServer.exe 8765 " + temp + "/updates " + temp + "/registrations.txt /etc/ssl/private/webserver-stand-in.pfx")
				{ WorkingDirectory = Here, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			// Waits up to 100 × 100 ms = 10 s for the port to accept connections.
			for (int i = 0; i < 100 && !Listening(); i++)
				Thread.Sleep(100);
		}

		void Down()
		{
			if (server != null)
			{
				// WaitForExit after Kill lets the port close before a later Up checks Listening.
				server.Kill();
				server.WaitForExit();
				server = null;
			}
		}

		static bool Listening()
		{
			// A refused connection throws SocketException, which reads as "not listening".
			try { new TcpClient("127.0.0.1", 8765).Close(); return true; }
			catch (SocketException) { return false; }
		}

		void Offer(string program, string engine, string site = "https://localhost:8765/", bool bom = false)
		{
			// Two entries: the program's build downloads site + "app.zip", the engine's downloads
			// site + "engine.zip". With bom true, UTF8Encoding writes the byte-order mark.
			File.WriteAllText(temp + "/updates/applications.xml", "<software><application id=\"PERSONAL DOCUMENTS\"><release build=\"" + program
				+ "\" download=\"" + site + "app.zip\" /></application><application id=\"UPDATE ENGINE\"><release build=\"" + engine
				+ "\" download=\"" + site + "engine.zip\" /></application></software>", new UTF8Encoding(bom));
		}

		/// <summary>A zip holding the given files (name, content).</summary>
		string Zip(string name, params string[] files)
		{
			string dir = temp + "/" + name + ".d";
			Directory.CreateDirectory(dir);
			for (int i = 0; i < files.Length; i += 2)
				File.WriteAllText(dir + "/" + files[i], files[i + 1]);
			// Not recursive, with no filter, so every top-level file in the folder is packed,
			// including files copied there beforehand.
			new FastZip().CreateZip(temp + "/updates/" + name, dir, false, "");
			return temp + "/updates/" + name;
		}

		Form1 Open()
		{
			main = Ui.Start();
			Ui.Run(() => Ui.Get<System.Windows.Forms.Timer>(main, "tmrCheckUpdate").Enabled = false);
			return main;
		}

		static void Forget(params string[] titles)
		{
			// Reaches Ui's private answers by reflection and drops those never used, so they
			// cannot close a later dialog with the same title.
			Dictionary<string, Action<Form>> answers = Ui.Get<Dictionary<string, Action<Form>>>(typeof(Ui), "answers");
			lock (answers)
				foreach (string t in titles)
					answers.Remove(t);
		}

		static string SeenSince(int n)
		{
			// "Web Update" entries are the progress window and are left out; the rest are joined
			// one per line.
			lock (Ui.Seen)
				return string.Join("\n", Ui.Seen.Skip(n).Where(s => !s.StartsWith("Web Update")));
		}

		/// <summary>Help > Check for updates, pressing OK on every message; the messages seen, and a note if the Web Update window stayed open.</summary>
		static string Check(Form1 f)
		{
			// Counted first, so the result holds only messages from this check.
			int n = Ui.Seen.Count;
			string[] titles = { "Done", "Error", "Software update" };
			foreach (string t in titles)
				Ui.Answer(t, m => m.Close());
			Ui.Fire(f, "mnuUpdates_Click");
			// Polls up to 30 × 300 ms = 9 s for the Web Update window to close.
			bool open = true;
			// The program's own loop runs the check meanwhile: a pump here would take the quit message that
			// Application.Exit posts when the update is handed over, and the program would never end.
			for (int i = 0; i < 30 && open; i++, Thread.Sleep(300))
				open = Ui.Run(() => Application.OpenForms.Cast<Form>().Any(w => w.Text == "Web Update"));
			Forget(titles);
			return SeenSince(n) + (open ? "\nWeb Update left open" : "");
		}

		/// <summary>The arguments of the SoftwareUpdater.exe this process started; it is stopped, as here it would wait for the test runner to end.</summary>
		static string[] StopUpdater()
		{
			// A child is matched by its parent id in /proc/<pid>/stat. For "123 (mono) S 456 …"
			// the text after ") " is "S 456 …", and word [1] is "456".
			string me = Process.GetCurrentProcess().Id.ToString();
			// Up to 50 × 100 ms = 5 s.
			for (int i = 0; i < 50; i++, Thread.Sleep(100))
				foreach (string d in Directory.GetDirectories("/proc").Where(d => char.IsDigit(Path.GetFileName(d)[0])))
				{
					// A process can end between the listing and the reads; such errors skip that
					// entry.
					try
					{
						string stat = File.ReadAllText(d + "/stat");
						// cmdline is NUL-separated. The arguments after SoftwareUpdater.exe are
						// kept, without the empty trailing entry and with slashes in place of
						// backslashes.
						List<string> cmd = File.ReadAllText(d + "/cmdline").Split('\0').ToList();
						int at = cmd.FindIndex(a => a.EndsWith("SoftwareUpdater.exe"));
						if (at >= 0 && stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1] == me)
						{
							Process.GetProcessById(int.Parse(Path.GetFileName(d))).Kill();
							return cmd.Skip(at + 1).Where(a => a != "").Select(a => a.Replace('\\', '/')).ToArray();
						}
					}
					catch (Exception)
					{
					}
				}
			// Null when no such child appeared within 5 s.
			return null;
		}

		/// <summary>The zips in the user's folder, where SoftwareUpdate.Download saves them.</summary>
		static string[] Zips()
		{
			// CreateDirectory makes sure the folder exists, so GetFiles never fails on a missing
			// one.
			return Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).GetFiles("*.zip").Select(f => f.FullName).ToArray();
		}

		string[] Home()
		{
			return Zips().Except(this.zips).ToArray();
		}

		[Fact]
		public void CheckForUpdatesFindsTheLatestVersionInstallsANewerEngineAndReportsAServerDown()
		{
			Offer("1.7.0.0", "1.0.0.0");
			Up();
			// Start(true) leaves the silent check on; the 3 s pump covers its 2.5 s delay.
			main = Ui.Start(true);
			int n = Ui.Seen.Count;
			Ui.Answer("Done", m => m.Close());
			Ui.Run(() => Ui.Pump(3000));
			Assert.False(Ui.Run(() => Ui.Get<System.Windows.Forms.Timer>(main, "tmrCheckUpdate").Enabled));
			// No newer build is offered, so the silent check disables its timer and shows nothing.
			Assert.Equal("", SeenSince(n));
			Forget("Done");

			string seen = Check(main);
			Assert.StartsWith("Done", seen);
			Assert.Contains("You have the latest version", seen);
			// Builds compare part by part: 1.6.10.0 is older than 1.7.0.0.
			Offer("1.6.10.0", "1.0.0.0");
			Assert.StartsWith("Done", Check(main));

			Down();
			seen = Check(main);
			Assert.StartsWith("Error", seen);
			Assert.Contains("Unable to perform update", seen);

			string note = Here + "/EngineNote.txt";
			Offer("1.7.0.0", "1.0.0.1", "http://127.0.0.1:8765/");
			Zip("engine.zip", "EngineNote.txt", "engine 1.0.0.1");
			Up();
			try
			{
				// A file offered over plain http is not fetched: only https is trusted for updates.
				seen = Check(main);
				Assert.StartsWith("Error", seen);
				Assert.Contains("HTTPS only", seen);
				// The note is unpacked into the program's folder; it is absent because the zip was
				// never fetched.
				Assert.False(File.Exists(note));
				// The list saved as UTF-8 with a byte-order mark, as Windows editors write it; a list that
				// does not read shows its error in an untitled box, once for each application looked up.
				Offer("1.7.0.0", "1.0.0.1", bom: true);
				Action<Form> untitled = null;
				// The answer re-registers itself before closing, since each use removes it, so any
				// number of untitled boxes are closed.
				untitled = m => { Ui.Answer("", untitled); m.Close(); };
				Ui.Answer("", untitled);
				seen = Check(main);
				Forget("");
				// Empty means no box at all, not even "Done": the list with the mark was read and
				// the newer engine installed without a message.
				Assert.Equal("", seen);
				Assert.Equal("engine 1.0.0.1", File.ReadAllText(note));
				Assert.Empty(Home());
			}
			finally
			{
				// Here is shared by every test, so the unpacked note is removed.
				File.Delete(note);
			}
		}

		[Fact]
		public void NewerProgramIsDownloadedAndHandedToSoftwareUpdaterAndTheProgramEnds()
		{
			Open();
			Offer("1.7.0.1", "1.0.0.0");
			string zip = Zip("app.zip", "UpdateNote.txt", "1.7.0.1");
			Up();
			// Read now, while the program runs; it must be the updater's first argument.
			string program = Ui.Run(() => Application.ExecutablePath);
			string[] args = null;
			bool ended = false;
			try
			{
				Assert.StartsWith("Software update", Check(main));
				// The program ends on its own, so Dispose must not close this window.
				main = null;
				// Polls up to 10 s until the UI thread is no longer inside Application.Run, that
				// is, until Main has returned.
				for (int i = 0; i < 100 && !(ended = !Ui.Run(Ui.InRun)); i++)
					Thread.Sleep(100);
			}
			finally
			{
				// In finally, so the updater is stopped even when the wait fails.
				args = StopUpdater();
			}
			Assert.NotNull(args);
			string[] downloaded = Home();
			try
			{
				// Exactly two arguments: the program's path, then the one zip saved in the user's
				// folder.
				Assert.Equal(new[] { program, downloaded.Single() }, args);
				Assert.Equal(File.ReadAllBytes(zip), File.ReadAllBytes(downloaded[0]));
				Assert.True(ended, "the program did not end");
			}
			finally
			{
				foreach (string z in downloaded)
					File.Delete(z);
			}
		}

		[Fact]
		public void SoftwareUpdaterUnpacksTheZipOverTheProgramAndStartsItAgain()
		{
			string app = temp + "/program/App.exe";
			Directory.CreateDirectory(temp + "/program");
			// Two tiny programs write "old" or "new" to ran.txt beside themselves, which shows
			// which one the updater started.
			CSharpCodeProvider cs = new CSharpCodeProvider();
			foreach (string version in new[] { "old", "new" })
			{
				CompilerResults r = cs.CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = temp + "/" + version + ".exe" },
					"class P { static void Main() { System.IO.File.WriteAllText(System.AppDomain.CurrentDomain.BaseDirectory + \"/ran.txt\", \"" + version + "\"); } }");
				Assert.Empty(r.Errors);
			}
			// The program folder holds the old exe. The zip holds the new App.exe, copied in
			// before Zip packs the folder, along with UpdateNote.txt.
			File.Copy(temp + "/old.exe", app);
			Directory.CreateDirectory(temp + "/app.zip.d");
			File.Copy(temp + "/new.exe", temp + "/app.zip.d/App.exe");
			string zip = Zip("app.zip", "UpdateNote.txt", "1.7.0.1");

			// As SoftwareUpdate.ApplyUpdates starts it: the program's path, then each zip as Download saved it.
			Process updater = Process.Start(new ProcessStartInfo(Here + "\\SoftwareUpdater.exe", "\"" + app + "\" \"" + temp + "\\updates\\app.zip\""));
			// Waits 30 s for the updater, then up to 10 s for the restarted program. The extra 200
			// ms lets its write finish before the read.
			Assert.True(updater.WaitForExit(30000));
			for (int i = 0; i < 100 && !File.Exists(temp + "/program/ran.txt"); i++)
				Thread.Sleep(100);
			Thread.Sleep(200);
			Assert.Equal("new", File.ReadAllText(temp + "/program/ran.txt"));
			Assert.Equal("1.7.0.1", File.ReadAllText(temp + "/program/UpdateNote.txt"));
			// The updater removes the zip after unpacking it.
			Assert.False(File.Exists(zip));
		}

		[Fact]
		public void ProxyFromConnectionSettingsIsUsedByTheNextCheck()
		{
			// Mono never sends localhost through a proxy: the update list is named by a host only the proxy (the stand-in) can reach.
			string config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			string original = File.ReadAllText(config);
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			// Mono keeps the configuration it read for the process: a fresh configuration system reads the changed file.
			FieldInfo system = Type.GetType("System.Configuration.ConfigurationManager, System.Configuration, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
				.GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
			object read = system.GetValue(null);
			// The .invalid domain never resolves, so the list can be fetched only through the
			// proxy.
			File.WriteAllText(config, original.Replace("https://localhost:8765/applications.xml", "https://updates.example.invalid/applications.xml"));
			// Passing true lets Activator use the non-public constructor; the new instance rereads
			// the changed file.
			system.SetValue(null, Activator.CreateInstance(system.FieldType.Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true));
			try
			{
				Offer("1.7.0.0", "1.0.0.0");
				Up();
				Open();
				// Through 8765 the check succeeds. With port 1 it must end in Error, which shows
				// that the new setting replaced the one before it.
				foreach (string port in new[] { "8765", "1" })
				{
					Ui.Answer("Connection Settings for Web Update", d =>
					{
						Ui.Get<TextBox>(d, "txtServer").Text = "127.0.0.1";
						Ui.Get<TextBox>(d, "txtPort").Text = port;
						Ui.Get<TextBox>(d, "txtUser").Text = "me";
						Ui.Click(d, "OK");
					});
					Ui.Fire(main, "mnuConnectionSettings_Click");
					string seen = Check(main);
					Assert.StartsWith(port == "8765" ? "Done" : "Error", seen);
				}
			}
			finally
			{
				// The file, the cached configuration and the process-wide default proxy are all
				// restored to the values read at the start.
				File.WriteAllText(config, original);
				system.SetValue(null, read);
				WebRequest.DefaultWebProxy = proxy;
			}
		}

		[Fact]
		public void RegistrationIsAskedOnceAfterADocumentIsStoredWhenTheServiceAnswers()
		{
			Open();
			const string title = "Register Personal Documents";
			// Sets the program's registration timer to 50 ms and pumps for 1 s, so it fires within
			// this one step.
			Action timer = () => Ui.Run(() =>
			{
				main.tmrRegisterInfo.Interval = 50;
				main.tmrRegisterInfo.Enabled = true;
				Ui.Pump(1000);
			});
			int n = Ui.Seen.Count;
			Ui.Answer(title, r => r.Close());
			timer();
			// With the server down, no registration dialog appears.
			Assert.Equal("", SeenSince(n));

			Up();
			Ui.Answer(title, r =>
			{
				RegisterInfo ri = (RegisterInfo)r;
				ri.txtLastName.Text = "Doe";
				ri.txtFirstName.Text = "Jane";
				ri.txtEmail.Text = "jane@example.org";
				ri.txtCity.Text = "Springfield";
				ri.txtState.Text = "IL";
				ri.txtCountry.Text = "USA";
				Ui.Click(r, "OK");
			});
			timer();
			Assert.StartsWith(title, SeenSince(n));
			Assert.NotNull(Ui.Find("Thank you"));
			string file = temp + "/registrations.txt";
			for (int i = 0; i < 50 && !File.Exists(file); i++)
				Thread.Sleep(100);
			// Tab-separated: last name, first name, e-mail, city and state joined by a space,
			// country, Form1.MachineId, then a newline.
			Assert.Equal("Doe\tJane\tjane@example.org\tSpringfield IL\tUSA\t" + Form1.MachineId + "\n", File.ReadAllText(file));
			Assert.Equal("1", Registry.CurrentUser.OpenSubKey(@"Software\Brivanex Software\Registration").GetValue("Personal Documents").ToString());

			n = Ui.Seen.Count;
			Ui.Answer(title, r => r.Close());
			timer();
			Forget(title);
			// Once registered, the dialog is not shown again; the unused answer was dropped just
			// before.
			Assert.Equal("", SeenSince(n));
		}

		[Fact]
		public void HelpContentsOpensTheChmWithTheSystemHandler()
		{
			string chm = Here + "/PersonalDocuments.chm";
			// The first four bytes must be "ITSF", the CHM signature.
			using (FileStream s = File.OpenRead(chm))
				Assert.Equal("ITSF", new string(new BinaryReader(s).ReadChars(4)));
			// xdg-open picks the handler named for CHM files in mimeapps.list: here one that notes what it was given.
			Directory.CreateDirectory(temp + "/data/applications");
			File.WriteAllText(temp + "/probe.sh", "echo \"$1\" > " + temp + "/opened\n");
			File.WriteAllText(temp + "/data/applications/probe.desktop", "[Desktop Entry]\nType=Application\nName=probe\nExec=sh " + temp + "/probe.sh %f\n");
			// XDG_CONFIG_HOME leads xdg-open to this mimeapps.list, and XDG_DATA_HOME leads it to
			// the probe's desktop entry.
			File.WriteAllText(temp + "/mimeapps.list", "[Default Applications]\napplication/vnd.ms-htmlhelp=probe.desktop\n");
			string[] names = { "XDG_CONFIG_HOME", "XDG_DATA_HOME" };
			// The old values are kept and put back in finally; a null value removes the variable.
			string[] old = names.Select(Environment.GetEnvironmentVariable).ToArray();
			Environment.SetEnvironmentVariable(names[0], temp);
			Environment.SetEnvironmentVariable(names[1], temp + "/data");
			try
			{
				Open();
				Ui.Fire(main, "mnuContents_Click");
				for (int i = 0; i < 100 && !File.Exists(temp + "/opened"); i++)
					Thread.Sleep(100);
				Thread.Sleep(100);
				// The probe echoes the path it received, followed by a newline.
				Assert.Equal(chm + "\n", File.ReadAllText(temp + "/opened"));
			}
			finally
			{
				for (int i = 0; i < names.Length; i++)
					Environment.SetEnvironmentVariable(names[i], old[i]);
			}
		}
	}
}

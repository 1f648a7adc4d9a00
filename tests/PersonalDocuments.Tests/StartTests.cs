/*
 * Drives the real program through its start: a first trial run with its greeting and saved layout,
 * a missing database, trials that are expired or dated in the future, and refused activation
 * codes. Each test starts Main through Ui, which answers dialogs by title and records their texts
 * in Ui.Seen. StartTrial writes the first-run date the program checks. Stop must end every test
 * that got a main window back, so the next test finds no Main still running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using InnovativeSolutions.Encryption;
using Microsoft.Win32;
using Xunit;

namespace PersonalDocuments.Tests
{
	public class StartTests
	{
		/// <summary>
		/// Closes the window on the UI thread when there is one, then waits for Main to return;
		/// with a null form, as after a failed start, it only waits.
		/// </summary>
		internal static void Stop(Form f)
		{
			if (f != null)
				Ui.Run(() => f.Close());
			Ui.EndMain();
		}

		static void StartTrial(DateTime firstRun)
		{
			// A greeting still open from an earlier start would otherwise be matched by a later
			// Find or Answer for the same title.
			Ui.Run(() => Application.OpenForms.Cast<Form>().Where(n => n.Text == "Trial Version").ToList().ForEach(n => n.Close()));
			// Clears both keys, so only the date written below decides the trial's state.
			Ui.ForgetUser();
			RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\{69C1F60D-B103-4d81-BC6D-105F3588C7A4}");
			// The date goes in as its default text for the current culture, encrypted with Encrypt
			// in ECB mode.
			key.SetValue("ID", new Encrypt("ENCRYPTION_KEY_PLACEHOLDER").EncryptText(firstRun.ToString(), CipherMode.ECB));
			key.Close();
		}

		[Fact]
		public void FirstStartIsATrialThatGreetsAndKeepsTheWindowLayout()
		{
			Ui.ForgetUser();
			Form1 f = Ui.Start();
			// Ui.Start returns only once the title differs from the short "Personal Documents
			// 1.7", so here it carries the full version.
			Assert.Equal("Personal Documents 1.7.0.0", Ui.Run(() => f.Text));
			Form greeting = Ui.Find("Trial Version");
			Assert.Contains("will expire in 30 days", Ui.Run(() => Ui.TextOf(greeting)));
			// The width is changed and the program ended; the second start must restore 300, so
			// the layout has to survive from one run to the next.
			Ui.Run(() => Ui.Get<Panel>(f, "panel3").Width = 300);
			Stop(f);

			f = Ui.Start();
			Assert.Equal(300, Ui.Run(() => Ui.Get<Panel>(f, "panel3").Width));
			Stop(f);
		}

		[Fact]
		public void MissingDatabaseStopsTheStart()
		{
			Ui.ForgetUser();
			string path = Form1.databasePath;
			// The path is static and shared by every test, so the finally block restores it even
			// when an assertion fails.
			Form1.databasePath = path + ".missing";
			// Registered before Start, because the error box opens during the start itself.
			Ui.Answer("Critical Error", m => m.Close());
			try
			{
				Assert.Null(Ui.Start());
				Assert.Contains(Ui.Seen, s => s.StartsWith("Critical Error") && s.Contains("index.mdb.missing not found"));
			}
			finally
			{
				Form1.databasePath = path;
			}
			// Checked after the restore: a start that failed on the database wrote no trial key.
			Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\{69C1F60D-B103-4d81-BC6D-105F3588C7A4}"));
		}

		[Fact]
		public void ExpiredTrialAsksForTheActivationCode()
		{
			// 31 days back is one day past the 30 days that the first greeting announces.
			StartTrial(DateTime.Now.AddDays(-31));
			Ui.Answer("Enter activation code", d => d.Close());
			// An answer that does nothing still records the notice's text in Ui.Seen.
			Ui.Answer("Trial Version", n => { });
			Assert.Null(Ui.Start());
			Assert.Contains(Ui.Seen, s => s.StartsWith("Enter activation code"));
			Assert.Contains(Ui.Seen, s => s.StartsWith("Trial Version") && s.Contains("already expired"));
		}

		[Fact]
		public void TrialStartedInTheFutureCountsAsExpired()
		{
			StartTrial(DateTime.Now.AddDays(2));
			Ui.Answer("Enter activation code", d => d.Close());
			Ui.Answer("Trial Version", n => { });
			Assert.Null(Ui.Start());
			Assert.Contains(Ui.Seen, s => s.StartsWith("Trial Version") && s.Contains("in a future date"));
		}

		[Fact]
		public void AWrongOrEmptyActivationCodeIsRefusedAndTheCopyStaysATrial()
		{
			Ui.ForgetUser();
			Form1 f = Ui.Start();
			List<string> said = new List<string>();
			// BeginInvoke defers the steps until the dialog's modal loop runs. Each code registers
			// a fresh "Activation" answer, because an answer is removed once used.
			Ui.Answer("Enter activation code", d => d.BeginInvoke(new Action(() =>
			{
				foreach (string code in new[] { "0123456789ABCDEF", "" })
				{
					Ui.Answer("Activation", m => { said.Add(Ui.TextOf(m)); m.Close(); });
					Ui.Get<TextBox>(d, "txtCode").Text = code;
					Ui.Click(d, "OK");
				}
				d.Close();
			})));
			// Fire returns only after the handler, with its modal dialog, has returned, so said is
			// complete on the next line.
			Ui.Fire(f, "mnuActivation_Click");
			Assert.Equal(2, said.Count);
			Assert.All(said, s => Assert.Contains("The activation code is not valid for this computer.", s));
			Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Brivanex Software\Licenses"));

			Splash about = null;
			Ui.Answer("About", d => { about = (Splash)d; d.Close(); });
			Ui.Fire(f, "mnuAbout_Click");
			// An unactivated copy shows TRIAL VERSION in the About box.
			Assert.Equal("TRIAL VERSION", about.txtActivationCode.Text);
			Stop(f);
		}
	}
}

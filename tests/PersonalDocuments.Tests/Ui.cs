using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PersonalDocuments.Tests
{
	/// <summary>
	/// Runs every WinForms step of the tests on one thread, answers modal dialogs by their title
	/// while they are open, and reaches the program's private handlers by reflection.
	/// </summary>
	public static class Ui
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static readonly Dictionary<string, Action<Form>> answers = new Dictionary<string, Action<Form>>();
		public static readonly List<string> Seen = new List<string>();

		static Ui()
		{
			Thread t = new Thread(() =>
			{
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
				// Two timers: a dialog opened by a queued step blocks the tick that ran it, not the other one.
				System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
				answer.Interval = 100;
				answer.Tick += (s, e) => AnswerDialogs();
				answer.Start();
				System.Windows.Forms.Timer steps = new System.Windows.Forms.Timer();
				steps.Interval = 50;
				steps.Tick += (s, e) =>
				{
					Action next;
					while (queue.TryTake(out next))
						next();
				};
				steps.Start();
				foreach (Action a in queue.GetConsumingEnumerable())
					a();
			});
			t.IsBackground = true;
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
		}

		/// <summary>
		/// Starts PersonalDocuments.exe's own Main on the UI thread (it becomes the entry assembly, as
		/// when a user starts it) and returns its main window once Form1_Load has set its title, or null when the start ended
		/// without one.
		/// </summary>
		public static Form1 Start(bool checkUpdates = false)
		{
			bool ended = false;
			queue.Add(() =>
			{
				// Mono throws ObjectDisposedException from Application.Run when the main window
				// closes itself in its Load handler; the start has ended either way.
				try { AppDomain.CurrentDomain.ExecuteAssembly(typeof(Form1).Assembly.Location); }
				catch (ObjectDisposedException) { }
				finally { ended = true; }
			});
			for (int i = 0; i < 300; i++)
			{
				Thread.Sleep(100);
				Form1 main = ended ? null : Run(() => Application.OpenForms.OfType<Form1>().FirstOrDefault(f => f.Visible && f.Text != "Personal Documents 1.7"));
				if (main != null || ended)
				{
					// The silent update check 2.5 s after the start is left on only where a test asks for it.
					if (main != null && !checkUpdates)
						Run(() => Get<System.Windows.Forms.Timer>(main, "tmrCheckUpdate").Enabled = false);
					Run(() => Pump(300));
					return ended ? null : main;
				}
			}
			throw new TimeoutException("Personal Documents did not start");
		}

		public static T Run<T>(Func<T> f)
		{
			T result = default(T);
			Exception error = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				queue.Add(() =>
				{
					try { result = f(); }
					catch (Exception x) { error = x; }
					done.Set();
				});
				done.Wait();
			}
			if (error != null)
				throw new Exception(error.Message, error);
			return result;
		}

		public static void Run(Action a)
		{
			Run<object>(() => { a(); return null; });
		}

		/// <summary>The next dialog titled <paramref name="title"/> is handed to <paramref name="answer"/>.</summary>
		public static void Answer(string title, Action<Form> answer)
		{
			lock (answers) answers[title] = answer;
		}

		static void AnswerDialogs()
		{
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
			{
				Action<Form> a;
				lock (answers)
				{
					if (!f.Visible || !answers.TryGetValue(f.Text, out a))
						continue;
					answers.Remove(f.Text);
				}
				lock (Seen) Seen.Add(f.Text + ": " + TextOf(f));
				a(f);
			}
		}

		/// <summary>The title, the controls' texts and the form's own text fields (a message box's message).</summary>
		public static string TextOf(Control c)
		{
			string s = c.Text;
			foreach (FieldInfo fi in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
				if (fi.FieldType == typeof(string) && c is Form)
					s += " " + fi.GetValue(c);
			foreach (Control child in c.Controls)
				s += " " + TextOf(child);
			return s;
		}

		public static void Click(Form f, string buttonText)
		{
			Button b = All(f).OfType<Button>().First(x => x.Text.Replace("&", "") == buttonText);
			b.PerformClick();
		}

		public static IEnumerable<Control> All(Control c)
		{
			foreach (Control child in c.Controls)
			{
				yield return child;
				foreach (Control d in All(child))
					yield return d;
			}
		}

		/// <summary>An open window with that title, after letting the loop run a little.</summary>
		public static Form Find(string title)
		{
			return Run(() =>
			{
				Pump(300);
				return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Text == title);
			});
		}

		/// <summary>
		/// Waits for Main to return after its windows were closed; when the main window was closed inside
		/// a nested loop Mono never leaves Application.Run, so its context is ended as Application.Exit would.
		/// </summary>
		public static void EndMain()
		{
			for (int i = 0; i < 40 && Run(InRun); i++)
				Thread.Sleep(50);
			Run(() =>
			{
				if (!InRun())
					return;
				BindingFlags any = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				Type thread = typeof(Application).GetNestedType("MWFThread", any);
				object current = thread.GetProperty("Current", any).GetValue(null);
				((ApplicationContext)thread.GetProperty("Context", any).GetValue(current)).MainForm = null;
				Application.ExitThread();
			});
			for (int i = 0; i < 40 && Run(InRun); i++)
				Thread.Sleep(50);
		}

		/// <summary>
		/// Whether this step runs inside Application.Run, that is a Main that has not ended. Mono's
		/// Application.MessageLoop reads false there once a modal dialog inside it has closed.
		/// </summary>
		public static bool InRun()
		{
			return new System.Diagnostics.StackTrace().GetFrames().Any(s => s.GetMethod().DeclaringType == typeof(Application) && s.GetMethod().Name == "Run");
		}

		public static void Pump(int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public static object Call(object o, string method, params object[] args)
		{
			MethodInfo m = o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			try { return m.Invoke(o, args); }
			catch (TargetInvocationException x) { throw x.InnerException; }
		}

		public static T Get<T>(object o, string field)
		{
			Type t = o as Type ?? o.GetType();
			return (T)t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o is Type ? null : o);
		}

		/// <summary>Fires a private handler of the form, as a click on its button or menu item does.</summary>
		public static void Fire(object form, string handler)
		{
			Run(() => Call(form, handler, form, EventArgs.Empty));
		}

		public static void ForgetUser()
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\Brivanex Software", false);
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\{69C1F60D-B103-4d81-BC6D-105F3588C7A4}", false);
		}
	}
}

/*
 * Test helpers: one UI thread for every form, the message boxes answered as a user would, and the
 * local FTP server's folder (stubs/server/start.sh, FTP_DIR).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Ui
{
	static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

	public static readonly string ServerHome = Path.Combine(Environment.GetEnvironmentVariable("FTP_DIR") ?? "/tmp/ftpserver", "home");

	static Ui()
	{
		Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
		thread.IsBackground = true;
		thread.SetApartmentState(ApartmentState.STA);
		thread.Start();
	}

	/// <summary>Runs action on the UI thread and returns when it has.</summary>
	public static void Run(Action action)
	{
		Exception error = null;
		using (ManualResetEventSlim done = new ManualResetEventSlim())
		{
			work.Add(() => { try { action(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
			done.Wait();
		}
		if (error != null)
			ExceptionDispatchInfo.Capture(error).Throw();
	}

	/// <summary>Starts the form with fresh settings, as a user starting the program.</summary>
	public static T Start<T>(string appName) where T : Form, new()
	{
		Registry.CurrentUser.DeleteSubKeyTree("Software\\" + appName, false);
		T form = new T();
		form.Show();
		Application.DoEvents();
		return form;
	}

	public static T Find<T>(Control form, string name) where T : Control
	{
		return (T)form.Controls.Find(name, true)[0];
	}

	public static void Click(Control form, string name)
	{
		Find<Button>(form, name).PerformClick();
	}

	/// <summary>The menu item at path in the form's main menu.</summary>
	public static MenuItem Menu(Form form, params int[] path)
	{
		Menu menu = form.Menu;
		foreach (int i in path)
			menu = menu.MenuItems[i];
		return (MenuItem)menu;
	}

	/// <summary>Clicks button while the message boxes and other dialogs it opens are answered.</summary>
	public static Answers Press(Button button, Func<Form, bool> onDialog, Action onMessage, params DialogResult[] answers)
	{
		using (Answers shown = new Answers(onDialog, answers))
		{
			shown.OnMessage = onMessage;
			button.PerformClick();
			return shown;
		}
	}

	/// <summary>Pumps messages until done holds, for at most the given seconds.</summary>
	public static bool Wait(Func<bool> done, int seconds = 20)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!done() && DateTime.Now < end)
		{
			Application.DoEvents();
			Thread.Sleep(10);
		}
		return done();
	}

	/// <summary>
	/// Answers the next message boxes in turn (a dialog of another kind with onDialog), and
	/// records each box's caption and text. Dispose stops it.
	/// </summary>
	public sealed class Answers : IDisposable
	{
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		readonly Queue<DialogResult> answers;
		public readonly List<string> Shown = new List<string>();

		/// <summary>Runs after a message box is answered.</summary>
		public Action OnMessage;

		public Answers(params DialogResult[] answers) : this(null, answers)
		{
		}

		public Answers(Func<Form, bool> onDialog, params DialogResult[] answers)
		{
			this.answers = new Queue<DialogResult>(answers);
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				{
					if (form.GetType().Name == "MessageBoxForm" && form.Visible && this.answers.Count > 0)
					{
						Shown.Add(form.Text + ": " + form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form));
						form.DialogResult = this.answers.Dequeue();
						if (OnMessage != null)
							OnMessage();
					}
					else if (onDialog != null && form.Visible && form.Modal && form.GetType().Name != "MessageBoxForm" && onDialog(form))
						onDialog = null;
				}
			};
			timer.Start();
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}
}

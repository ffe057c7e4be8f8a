using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FishFaceTX.Tests
{
	/// <summary>
	/// Each test works in a folder of its own, which holds the port and joystick files, with the
	/// standard output and standard error of the programs caught.
	/// </summary>
	public abstract class Bench : IDisposable
	{
		private readonly string oldDir = Directory.GetCurrentDirectory();
		private readonly TextWriter oldOut = Console.Out, oldErr = Console.Error;
		private readonly StringWriter output = new StringWriter(), errors = new StringWriter();
		private Exception failure;

		protected Bench()
		{
			string dir = Path.Combine(Path.GetTempPath(), "fishface-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			Directory.SetCurrentDirectory(dir);
			Console.SetIn(new StringReader(""));
			Console.SetOut(output);
			Console.SetError(errors);
		}

		public void Dispose()
		{
			// ESC ends whatever a failed test left running.
			foreach (string port in new[] { "COM4", "COM25" })
				if (File.Exists(port))
					File.AppendAllText(port, "\nESC 1\n");
			Console.SetOut(oldOut);
			Console.SetError(oldErr);
			Directory.SetCurrentDirectory(oldDir);
		}

		protected string Out
		{
			get { lock (Console.Out) return output.ToString(); }
		}

		protected string Err
		{
			get { lock (Console.Error) return errors.ToString(); }
		}

		protected static void Write(string file, string text)
		{
			// The stand-in reads the file on other threads of this process, which Mono checks.
			using (StreamWriter w = new StreamWriter(new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
				w.Write(text);
		}

		protected void WaitFor(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < end)
				Thread.Sleep(10);
			Assert.True(done(), Err);
		}

		/// <summary>
		/// Starts a program's Main on a thread of its own.
		/// </summary>
		protected Thread Start(string program)
		{
			Thread t = new Thread(() =>
			{
				try { Assembly.Load(program).EntryPoint.Invoke(null, null); }
				catch (TargetInvocationException e) { failure = e.InnerException; }
			});
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
			return t;
		}

		protected Exception Ended(Thread t)
		{
			Assert.True(t.Join(10000));
			return failure;
		}

		protected Form OpenForm()
		{
			WaitFor(() => Application.OpenForms.Count > 0);
			return Application.OpenForms[0];
		}

		protected static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		protected static void Click(Form form)
		{
			form.BeginInvoke(new Action(Field<Button>(form, "cmdAction").PerformClick));
		}

		protected static void Close(Form form)
		{
			form.BeginInvoke(new Action(form.Close));
		}
	}
}

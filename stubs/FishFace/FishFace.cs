// Stand-in for the controller and its interface library, which these machines lack; one controller.
// The controller on a port is a text file named like the port (COM4, COM25) in the working
// directory, with lines NAME VALUE: I1..I8 are the inputs, I9 is FFT_COUNTER0, and ESC 1 stands for
// the pressed ESC key; a missing line is 0. It is read afresh at each query. Each change of an
// output is written as one line to standard error, such as "M1 Left 512" or "O5 Off".
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace FishFaceTX
{
	public enum Ctr { Main, Ext1, Ext2, Ext3, Ext4 }
	public enum Mot { M1, M2, M3, M4 }
	public enum Unv { I1, I2, I3, I4, I5, I6, I7, I8, FFT_COUNTER0 = 8 }
	public enum Cnt { C1, C2, C3, C4 }
	public enum Out { O1, O2, O3, O4, O5, O6, O7, O8 }
	public enum Dir { Off, Left, Right }

	public class FishFaceException : Exception
	{
		public FishFaceException(string message) : base(message)
		{
		}
	}

	public class FishFace
	{
		private readonly object sync = new object();
		private string portFile;
		private System.Threading.Timer motorTimer;
		private readonly Dir[] motorDir = new Dir[4];
		private readonly int[] motorSpeed = new int[4];
		private readonly uint[] motorTick = new uint[4];
		private readonly double[] counter = new double[4];
		private readonly int[] asked = new int[4];
		private readonly bool[] toEndSwitch = new bool[4];
		private readonly Dir[] lampDir = new Dir[8];

		public static string LibVersion
		{
			get { return "FishFace stand-in"; }
		}

		public static uint GetTickCount()
		{
			return (uint)Environment.TickCount;
		}

		public bool NotHalt { get; set; }

		public bool IsESC
		{
			get { return Value("ESC") != 0; }
		}

		public bool Finish()
		{
			return NotHalt || IsESC;
		}

		public void OpenController(string port)
		{
			string path = Path.GetFullPath(port);
			if (!File.Exists(path))
				throw new FishFaceException("No controller on " + port);
			portFile = path;
			motorTimer = new System.Threading.Timer(delegate { lock (sync) Advance(); }, null, 10, 10);
		}

		public void CloseController()
		{
			lock (sync)
			{
				if (motorTimer != null)
					motorTimer.Dispose();
				for (int i = 0; i < motorDir.Length; i++)
					Motor(i, Dir.Off, 0);
				for (int i = 0; i < lampDir.Length; i++)
					SetLamp((Out)i, Dir.Off);
			}
		}

		/// <summary>
		/// Waits the time given; while a window of the program is open, it keeps the windows working.
		/// </summary>
		public void Pause(int mSek)
		{
			uint start = GetTickCount();
			WaitUntil(() => GetTickCount() - start >= mSek);
		}

		public void SetMotor(Mot m, Dir d)
		{
			SetMotor(Ctr.Main, m, d, 512);
		}

		public void SetMotor(Mot m, Dir d, int speed)
		{
			SetMotor(Ctr.Main, m, d, speed);
		}

		public void SetMotor(Ctr c, Mot m, Dir d)
		{
			SetMotor(c, m, d, 512);
		}

		public void SetMotor(Ctr c, Mot m, Dir d, int speed)
		{
			Start(m, d, speed, 0, false, false);
		}

		public void StartMotor(Ctr c, Mot m, Dir d, int speed, int count)
		{
			Start(m, d, speed, count, false, true);
		}

		public void StartRobMotor(Mot m, Dir d, int speed, int count)
		{
			StartRobMotor(Ctr.Main, m, d, speed, count);
		}

		/// <summary>
		/// A move to the Left also ends at the motor's end switch, the input of its number.
		/// </summary>
		public void StartRobMotor(Ctr c, Mot m, Dir d, int speed, int count)
		{
			Start(m, d, speed, count, d == Dir.Left, true);
		}

		public int StopRobMotor(Ctr c, Mot m)
		{
			lock (sync)
			{
				Advance();
				Motor((int)m, Dir.Off, 0);
				return (int)counter[(int)m];
			}
		}

		/// <summary>
		/// Returns the count reached less the count asked.
		/// </summary>
		public int WaitForMotor(Mot m)
		{
			return WaitForMotor(Ctr.Main, m);
		}

		public int WaitForMotor(Ctr c, Mot m)
		{
			WaitUntil(() => motorDir[(int)m] == Dir.Off);
			lock (sync)
				return (int)counter[(int)m] - asked[(int)m];
		}

		public void WaitForMotors(params Mot[] motors)
		{
			foreach (Mot m in motors)
				WaitForMotor(Ctr.Main, m);
		}

		public int GetCounter(Ctr c, Cnt n)
		{
			lock (sync)
			{
				Advance();
				return (int)counter[(int)n];
			}
		}

		public void ClearCounter(Ctr c, Cnt n)
		{
			lock (sync)
			{
				Advance();
				counter[(int)n] = 0;
			}
		}

		public bool GetInput(Ctr c, Unv u)
		{
			return GetAnalog(c, u) != 0;
		}

		public bool GetTrack(Ctr c, Unv u)
		{
			return GetInput(c, u);
		}

		public int GetAnalog(Unv u)
		{
			return GetAnalog(Ctr.Main, u);
		}

		public int GetAnalog(Ctr c, Unv u)
		{
			return Value("I" + ((int)u + 1));
		}

		public int GetVoltage(Ctr c, Unv u)
		{
			return GetAnalog(c, u);
		}

		public int GetDistance(Unv u)
		{
			return GetAnalog(Ctr.Main, u);
		}

		public int GetDistance(Ctr c, Unv u)
		{
			return GetAnalog(c, u);
		}

		public void WaitForInput(Unv u)
		{
			WaitForInput(Ctr.Main, u, true);
		}

		public void WaitForInput(Unv u, bool value)
		{
			WaitForInput(Ctr.Main, u, value);
		}

		public void WaitForInput(Ctr c, Unv u, bool value)
		{
			WaitUntil(() => GetInput(c, u) == value);
		}

		/// <summary>
		/// Waits until the input changes to true.
		/// </summary>
		public void WaitForHigh(Unv u)
		{
			WaitForChange(u, true);
		}

		public void WaitForLow(Unv u)
		{
			WaitForChange(u, false);
		}

		public void SetLamp(Out o, Dir d)
		{
			lock (sync)
			{
				if (lampDir[(int)o] != d)
					Console.Error.WriteLine("{0} {1}", o, d);
				lampDir[(int)o] = d;
			}
		}

		private void WaitForChange(Unv u, bool to)
		{
			bool last = GetInput(Ctr.Main, u);
			WaitUntil(delegate
			{
				bool now = GetInput(Ctr.Main, u);
				bool changed = now == to && last != to;
				last = now;
				return changed;
			});
		}

		/// <summary>
		/// Every wait also ends once Finish() is true.
		/// </summary>
		private void WaitUntil(Func<bool> done)
		{
			while (!done() && !Finish())
			{
				if (Application.OpenForms.Count > 0)
					Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		private void Start(Mot m, Dir d, int speed, int count, bool endSwitch, bool clear)
		{
			int i = (int)m;
			lock (sync)
			{
				Advance();
				if (clear)
					counter[i] = 0;
				asked[i] = count;
				toEndSwitch[i] = endSwitch;
				Motor(i, d, speed);
			}
		}

		/// <summary>
		/// A running motor advances its counter by speed/2 counts a second, and a counted move ends
		/// at the count asked.
		/// </summary>
		private void Advance()
		{
			uint now = GetTickCount();
			for (int i = 0; i < motorDir.Length; i++)
			{
				if (motorDir[i] != Dir.Off)
				{
					counter[i] += (now - motorTick[i]) * motorSpeed[i] / 2000.0;
					if (asked[i] > 0 && counter[i] >= asked[i])
					{
						counter[i] = asked[i];
						Motor(i, Dir.Off, 0);
					}
					else if (toEndSwitch[i] && GetInput(Ctr.Main, (Unv)i))
						Motor(i, Dir.Off, 0);
				}
				motorTick[i] = now;
			}
		}

		private void Motor(int i, Dir d, int speed)
		{
			if (d == Dir.Off)
				speed = 0;
			if (motorDir[i] != d || motorSpeed[i] != speed)
				Console.Error.WriteLine(d == Dir.Off ? "{0} Off" : "{0} {1} {2}", (Mot)i, d, speed);
			motorDir[i] = d;
			motorSpeed[i] = speed;
		}

		private int Value(string name)
		{
			string path = portFile;
			if (path == null || !File.Exists(path))
				return 0;
			string[] lines;
			using (StreamReader r = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				lines = r.ReadToEnd().Split('\n');
			foreach (string line in lines)
			{
				string[] part = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (part.Length == 2 && part[0] == name)
					return int.Parse(part[1]);
			}
			return 0;
		}
	}
}

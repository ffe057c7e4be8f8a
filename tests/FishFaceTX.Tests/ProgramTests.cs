/*
 * Runs whole example programs through Bench.Start and drives them only through the COM4 or COM25
 * port file, the JOY0 joystick file and, for window programs, the cmdAction button of the form.
 * Each test checks the motor and lamp lines on standard error and the text that the program prints
 * or shows. It ends the program by writing ESC 1 to the port file.
 */
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FishFaceTX.Tests
{
	public class ProgramTests : Bench
	{
		[Fact]
		public void RadarTurm_HomesScansSwitchesLampAndEndsOnEsc()
		{
			// With I1 set, homing ends at once; I9 is the reading printed as Radarwert.
			Write("COM4", "I1 1\nI9 20\n");
			Thread t = Start("RadarTurm");
			WaitFor(() => Out.Contains("Position : 010 Radarwert : 0020"));
			Assert.StartsWith("M1 Left 512\nM1 Off\nM1 Right 512\n", Err);
			Assert.DoesNotContain("O2", Err);

			// After the reading drops to 10, lamp O2 is switched on.
			Write("COM4", "I1 1\nI9 10\n");
			WaitFor(() => Err.Contains("O2 Left"));
			// ESC ends the wait loops of the program; Ended returns null because Main finished
			// without an exception, after printing FINIS.
			Write("COM4", "ESC 1\n");
			Assert.Null(Ended(t));
			Assert.Contains("Radarwert : 0010", Out);
			Assert.EndsWith("FINIS\n", Out);
		}

		[Fact]
		public void RadarTurm_WithoutController_StopsWithFishFaceException()
		{
			// The fresh folder has no COM4, so Main fails with the FishFaceException that Start
			// unwraps.
			Assert.IsType<FishFaceException>(Ended(Start("RadarTurm")));
		}

		[Fact]
		public void TxExplorer_DrivesTracksByStickAndThrottleUntilEsc()
		{
			Write("COM25", "");
			// JOY0 holds four numbers; with all of them zero, the tracks run M1 Left 512 and M2
			// Left 448.
			Write("JOY0", "0 0 0 0");
			Thread t = Start("TxExplorer");
			Form form = OpenForm();
			Assert.Equal("Explorer ready for Action", Field<Label>(form, "lblStatus").Text);
			// Nothing is driven until cmdAction is clicked.
			Click(form);
			WaitFor(() => Err.Contains("M1 Left 512\nM2 Left 448\n"));

			Write("JOY0", "65535 32767 65535 0");
			WaitFor(() => Err.Contains("M1 Right 262\nM2 Left 262\n"));
			Write("JOY0", "65535 65535 0 0");
			WaitFor(() => Err.Contains("M1 Right 512\nM2 Right 448\n"));
			Write("COM25", "ESC 1");
			// After ESC, the hint label reads Das war's, and the motors are switched off last.
			WaitFor(() => Field<Label>(form, "lblHinweis").Text == "Das war's");
			Close(form);
			Assert.Null(Ended(t));
			Assert.EndsWith("M1 Off\nM2 Off\n", Err);
		}

		[Fact]
		public void TxExplorer_ReportsMissingControllerAndJoystick()
		{
			Thread t = Start("TxExplorer");
			Form form = OpenForm();
			// Without COM25, the status label shows the message that OpenController throws.
			Assert.Equal("No controller on COM25", Field<Label>(form, "lblStatus").Text);
			Close(form);
			Ended(t);

			Write("COM25", "");
			t = Start("TxExplorer");
			form = OpenForm();
			Click(form);
			// The port file now exists but JOY0 does not, so clicking reports the missing
			// joystick.
			WaitFor(() => Field<Label>(form, "lblStatus").Text == "Kein Joystick da");
			Close(form);
			Assert.Null(Ended(t));
		}

		[Fact]
		public void TxExplorerJoyVB_DrivesTracksUntilEsc()
		{
			Write("COM25", "");
			Write("JOY0", "0 0 0 0");
			Thread t = Start("TxExplorerJoyVB");
			WaitFor(() => Err.Contains("M1 Left 512\nM2 Left 448\n"));

			Write("JOY0", "65535 65535 0 0");
			WaitFor(() => Err.Contains("M1 Right 512\nM2 Right 448\n"));
			Write("COM25", "ESC 1");
			Assert.Null(Ended(t));
		}

		[Fact]
		public void TxExplorerJoyVB_WithoutJoystick_SaysSo()
		{
			Write("COM25", "");
			Assert.Null(Ended(Start("TxExplorerJoyVB")));
			// Out must hold exactly this text, with no newline.
			Assert.Equal("Kein JoyStick da", Out);
		}

		[Fact]
		public void TxExplorerLuxus_DrivesSwitchesHeadlampsAndBlinksOnButton2()
		{
			// I1 is the light reading; at 600 headlamp O7 is switched on, and at 400 it is
			// switched off.
			Write("COM25", "I1 600");
			Write("JOY0", "0 32767 0 0");
			Thread t = Start("TxExplorerLuxus");
			Form form = OpenForm();
			Click(form);
			WaitFor(() => Err.Contains("M1 Left 448\nM2 Right 448\n"));
			WaitFor(() => Err.Contains("O7 Left"));
			Assert.Equal("Helligkeitswert : 600", Field<Label>(form, "lblHell").Text);
			Write("JOY0", "65535 65535 2048 0");
			WaitFor(() => Err.Contains("M1 Right 504\nM2 Right 442\n"));

			// Holding the fourth number at 2 for 300 ms and then releasing it makes O5 switch on
			// and then off.
			Write("JOY0", "32767 32767 0 2");
			Thread.Sleep(300);
			Write("JOY0", "32767 32767 0 0");
			WaitFor(() => Err.Contains("O5 Left\nO5 Off\n"));
			Write("COM25", "I1 400");
			WaitFor(() => Err.Contains("O7 Off"));
			Write("COM25", "ESC 1");
			WaitFor(() => Field<Label>(form, "lblHinweis").Text == "Das war's");
			Close(form);
			Assert.Null(Ended(t));
		}

		[Fact]
		public void TxExplorerVBdeLuxe_DrivesSwitchesHeadlampsAndBlinksOncePerPress()
		{
			Write("COM25", "I1 600");
			Write("JOY0", "0 0 0 0");
			Thread t = Start("TxExplorerVBdeLuxe");
			WaitFor(() => Err.Contains("M1 Left 512\nM2 Left 448\n"));
			WaitFor(() => Err.Contains("O7 Left"));
			Write("JOY0", "65535 65535 0 0");
			WaitFor(() => Err.Contains("M1 Right 512\nM2 Right 448\n"));

			// Held over several passes, button 2 toggles the blinking once, on its release.
			Write("JOY0", "0 0 0 2");
			Thread.Sleep(1000);
			// While the button is held for a second, no O5 line may appear.
			Assert.DoesNotContain("O5", Err);
			Write("JOY0", "0 0 0 0");
			WaitFor(() => Err.Contains("O5 Left\n"));
			Write("COM25", "ESC 1");
			Assert.Null(Ended(t));
		}
	}
}

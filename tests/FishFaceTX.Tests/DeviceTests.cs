/*
 * Drives each device class of the library against the port file COM4 and checks both the events it
 * raises and the motor and lamp lines that Bench catches on standard error. Each test writes the
 * inputs, connects, acts, and then rewrites the file to change the inputs. The port file is read
 * afresh at each query, so a property read right after a Write already sees the new value, while
 * events come in later and are awaited with WaitFor. Counted and timed moves follow the rule that
 * a motor at speed s counts s/2 a second.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace FishFaceTX.Tests
{
	public class DeviceTests : Bench
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own FishControl, and
		/// no COM4 exists until Connect writes one.
		/// </summary>
		private readonly FishControl fc = new FishControl();

		private void Connect(string inputs)
		{
			// The inputs are written before connecting, because connecting to a port without its
			// file fails.
			Write("COM4", inputs);
			fc.Connect("COM4");
			fc.StartEvents();
			fc.Pause(100);
		}

		[Fact]
		public void Connect_WithoutController_ThrowsControllerProblem()
		{
			// Bench gives each test an empty folder, so COM4 is missing; the message expected is
			// ControllerProblem.Connect, not the text that OpenController throws.
			Assert.Equal("ControllerProblem.Connect", Assert.Throws<FishFaceException>(() => fc.Connect("COM4")).Message);
		}

		[Fact]
		public void BinaryInput_RaisesEdgesUntilDisConnect()
		{
			PushButton taster = new PushButton(fc, true, Ctr.Main, Unv.I2);
			List<string> edges = new List<string>();
			// The lists are locked because the events may be raised off the test thread while
			// WaitFor reads Count.
			taster.ChangedToTrue += delegate { lock (edges) edges.Add("true"); };
			taster.ChangedToFalse += delegate { lock (edges) edges.Add("false"); };
			// I2 is already true when the events start, and the expected list shows that this
			// first reading raises no ChangedToTrue.
			Connect("I2 1");
			Assert.True(taster.IsTrue);

			Write("COM4", "");
			WaitFor(() => edges.Count == 1);
			Write("COM4", "I2 1");
			WaitFor(() => edges.Count == 2);
			// After DisConnect, clearing I2 and pausing must add no third edge, so the list stays
			// false, true.
			fc.DisConnect();
			Write("COM4", "");
			fc.Pause(100);
			Assert.Equal(new[] { "false", "true" }, edges);
			Assert.Equal("PushButton : Main - I2", taster.ToString());
		}

		[Fact]
		public void RobMotor_HomesDrivesToClampedTargetsAndStops()
		{
			RobMotor arm = new RobMotor(fc, Ctr.Main, Mot.M1, 100);
			// I1 is the end switch of M1; since it is set, DriveHome ends at once and logs M1
			// Left, then Off.
			Connect("I1 1");
			arm.DriveHome();
			// Clears the end switch; otherwise later moves toward home, which run Left, would stop
			// at once.
			Write("COM4", "");
			arm.DriveTo(30);
			Assert.Equal(30, arm.ActualPosition);
			// 500 is above the maximum of 100 given to the constructor, so the arm stops at 100.
			arm.DriveTo(500);
			Assert.Equal(100, arm.ActualPosition);
			arm.DriveDelta(-20);
			Assert.Equal(80, arm.ActualPosition);

			// StartTo returns at once: from 80 the Left move needs 80 counts, about 312 ms at 256
			// counts a second, so stopping after 100 ms leaves roughly 55.
			arm.StartTo(0);
			fc.Pause(100);
			arm.Stop();
			Assert.InRange(arm.ActualPosition, 0, 79);
			// M1 is switched on and off once for each move: home, to 30, to 100, back by 20, and
			// the stopped StartTo.
			Assert.Equal("M1 Left 512\nM1 Off\nM1 Right 512\nM1 Off\nM1 Right 512\nM1 Off\nM1 Left 512\nM1 Off\nM1 Left 512\nM1 Off\n", Err);
			// The counter name follows the number of M1.
			Assert.Equal("C1", arm.ImpulseSwitchName);
			fc.DisConnect();
		}

		[Fact]
		public void RobMotor_StartHome_EndsAtEndSwitch()
		{
			RobMotor arm = new RobMotor(fc, Ctr.Main, Mot.M2, 100);
			Connect("");
			// StartHome only starts the move, so with I2 clear the log holds just the Left line.
			arm.StartHome();
			Assert.Equal("M2 Left 512\n", Err);
			// Setting the end switch of M2 lets the periodic motor check switch it off without a
			// further call.
			Write("COM4", "I2 1");
			WaitFor(() => Err == "M2 Left 512\nM2 Off\n");
			fc.DisConnect();
		}

		[Fact]
		public void RobMotors_MoveAllAndReportEveryPosition()
		{
			RobMotors robot = new RobMotors(fc, Ctr.Main, new RobData(Mot.M1, 100), new RobData(Mot.M2, 100));
			int[] reported = null;
			robot.ChangedPosition += (sender, pos) => reported = pos;
			// Both end switches are set so that MoveHome ends at once; they are cleared before
			// MoveTo.
			Connect("I1 1\nI2 1");
			robot.MoveHome();
			Write("COM4", "");
			robot.MoveTo(20, 40);
			Assert.Equal(20, robot[0].ActualPosition);
			Assert.Equal(40, robot[1].ActualPosition);
			// ChangedPosition reports one position for each motor.
			Assert.Equal(2, reported.Length);
			fc.DisConnect();
		}

		[Fact]
		public void Motor_TimedRunEndsAtTimeOrAtEndInput()
		{
			Motor motor = new Motor(fc, Ctr.Main, Mot.M3);
			D5KInput stop = new D5KInput(fc, Ctr.Main, Unv.I3);
			Connect("");
			uint start = FishFace.GetTickCount();
			// Backward runs M3 Right, and the call blocks for at least the 200 ms asked.
			motor.BackwardTime(300, 200);
			Assert.InRange(FishFace.GetTickCount() - start, 200u, 2000u);
			// With the stop input I3 already true, ForwardTime returns long before its 5000 ms.
			Write("COM4", "I3 1");
			start = FishFace.GetTickCount();
			motor.ForwardTime(512, 5000, stop);
			Assert.InRange(FishFace.GetTickCount() - start, 0u, 2000u);
			Assert.Equal("M3 Right 300\nM3 Off\nM3 Left 512\nM3 Off\n", Err);
			Assert.Equal(Dir.Off, motor.State);
			fc.DisConnect();
		}

		[Fact]
		public void LimitedMotor_RunsToItsEndSwitch()
		{
			LimitedMotor motor = new LimitedMotor(fc, true, Ctr.Main, Mot.M4, Unv.I4, Unv.I5);
			int left = 0, right = 0;
			motor.LeftToTrue += delegate { left++; };
			motor.RightToTrue += delegate { right++; };
			Connect("");
			motor.StartLeft();
			fc.Pause(100);
			// With neither end input set, ActualState still reads Off 100 ms after StartLeft, and
			// no LeftToTrue has fired yet.
			Assert.Equal(Dir.Off, motor.ActualState);
			Assert.Equal(0, left);
			// Setting I4 ends the left run, so WaitForDone returns and LeftToTrue fires once.
			Write("COM4", "I4 1");
			motor.WaitForDone();
			WaitFor(() => left == 1);

			// I4 is cleared before the right run starts.
			Write("COM4", "");
			motor.StartRight();
			fc.Pause(100);
			Write("COM4", "I5 1");
			motor.WaitForDone();
			// Once I5 has ended the run, ActualState reads Right.
			Assert.Equal(Dir.Right, motor.ActualState);
			WaitFor(() => right == 1);
			Assert.Equal("M4 Left 512\nM4 Off\nM4 Right 512\nM4 Off\n", Err);
			fc.DisConnect();
		}

		[Fact]
		public void TwinMotor_SteersByTwoMotors()
		{
			TwinMotor drive = new TwinMotor(fc, Ctr.Main, Mot.M1, Mot.M2);
			Connect("");
			// TurnLeft runs the two motors in opposite directions at the speed given; Right then
			// runs M1 alone at 512 and switches M2 off.
			drive.TurnLeft(400);
			drive.Right();
			drive.Stop();
			// Stop logs only M1 Off, because the log records changes and M2 is already off.
			Assert.Equal("M1 Right 400\nM2 Left 400\nM1 Left 512\nM2 Off\nM1 Off\n", Err);
			fc.DisConnect();
		}

		[Fact]
		public void TrailSensor_ReportsEachOfTheFourPatterns()
		{
			TrailSensor trail = new TrailSensor(fc, true, Ctr.Main, Unv.I6, Unv.I7);
			List<TrailState> events = new List<TrailState>();
			trail.ChangedToLeft += delegate { lock (events) events.Add(TrailState.Left); };
			trail.ChangedToRight += delegate { lock (events) events.Add(TrailState.Right); };
			trail.ChangedToTrail += delegate { lock (events) events.Add(TrailState.OnTrail); };
			trail.ChangedToOff += delegate { lock (events) events.Add(TrailState.OffTrail); };
			// I6 alone reads as Left, I7 alone as Right, neither as OnTrail and both as OffTrail;
			// unlike PushButton, the first reading raises an event.
			Connect("I6 1");
			Assert.Equal(TrailState.Left, trail.TrailPosition);
			WaitFor(() => events.Count == 1);
			Write("COM4", "I7 1");
			// TrailPosition reads the file at once, while the matching event arrives later.
			Assert.Equal(TrailState.Right, trail.TrailPosition);
			WaitFor(() => events.Count == 2);
			Write("COM4", "");
			Assert.Equal(TrailState.OnTrail, trail.TrailPosition);
			WaitFor(() => events.Count == 3);
			Write("COM4", "I6 1\nI7 1");
			Assert.Equal(TrailState.OffTrail, trail.TrailPosition);
			WaitFor(() => events.Count == 4);
			fc.DisConnect();
			Assert.Equal(new[] { TrailState.Left, TrailState.Right, TrailState.OnTrail, TrailState.OffTrail }, events.ToArray());
		}

		[Fact]
		public void AnalogInput_RaisesRangeChanges()
		{
			PhotoResistor light = new PhotoResistor(fc, true, Ctr.Main, Unv.I8);
			// 50 lies below 100 and so is Low, 500 lies between the limits and is Normal, and 1000
			// lies above 900 and is High; the first reading already raises an event.
			light.LimitLow = 100;
			light.LimitHigh = 900;
			List<string> ranges = new List<string>();
			light.ChangedToLow += (sender, value) => { lock (ranges) ranges.Add("Low " + value); };
			light.ChangedToNormal += (sender, value) => { lock (ranges) ranges.Add("Normal " + value); };
			light.ChangedToHigh += (sender, value) => { lock (ranges) ranges.Add("High " + value); };
			Connect("I8 50");
			WaitFor(() => ranges.Count == 1);
			Write("COM4", "I8 500");
			WaitFor(() => ranges.Count == 2);
			Assert.Equal(AnalogState.Normal, light.ActualRange);
			Write("COM4", "I8 1000");
			WaitFor(() => ranges.Count == 3);
			Assert.True(light.IsHigh);
			fc.DisConnect();
			Assert.Equal(new[] { "Low 50", "Normal 500", "High 1000" }, ranges);
		}

		[Fact]
		public void Drive2NXT_DrivesCountedStepsAndBlocksUntilDone()
		{
			Drive2NXT drive = new Drive2NXT(fc, Ctr.Main, Mot.M1, Mot.M2);
			CounterInput left = new CounterInput(fc, Ctr.Main, Cnt.C1);
			CounterInput right = new CounterInput(fc, Ctr.Main, Cnt.C2);
			Connect("");
			// Straight runs both motors Left for 20 counts each; the counters read exactly 20
			// because a counted move is cut off at the count asked.
			drive.Forward(Steering.Straight, 512, 20);
			Assert.Equal(20, left.ActualValue);
			Assert.Equal(20, right.ActualValue);
			// TurnRight runs M1 Left and M2 Right; each counted start clears its counter, so C2
			// shows 10, not 30.
			drive.Backward(Steering.TurnRight, 400, 10);
			Assert.Equal(10, right.ActualValue);
			Assert.Equal("M1 Left 512\nM2 Left 512\nM1 Off\nM2 Off\nM1 Left 400\nM2 Right 400\nM2 Off\nM1 Off\n", Err);
			right.ResetCounter();
			Assert.Equal(0, right.ActualValue);
			fc.DisConnect();
		}

		[Fact]
		public void Drive2NXT_StopAndBackSteeringWorkBothMotors()
		{
			Drive2NXT drive = new Drive2NXT(fc, Ctr.Main, Mot.M1, Mot.M2);
			Connect("");
			drive.Backward();
			// StopLeft switches M1 off and runs M2 alone; after a new Backward, StopRight does the
			// reverse.
			drive.Backward(Steering.StopLeft, 400, 10);
			drive.Backward();
			drive.Backward(Steering.StopRight, 400, 10);
			// BackLeft runs M2 the other way at 311 when 400 is asked, and switches M2 off after
			// M1 ends its 10 counts; Forward reverses both directions.
			drive.Backward(Steering.BackLeft, 400, 10);
			drive.Forward(Steering.BackLeft, 400, 10);
			Assert.Equal("M1 Right 512\nM2 Right 512\nM1 Off\nM2 Right 400\nM2 Off\n"
				+ "M1 Right 512\nM2 Right 512\nM2 Off\nM1 Right 400\nM1 Off\n"
				+ "M2 Left 311\nM1 Right 400\nM1 Off\nM2 Off\n"
				+ "M2 Right 311\nM1 Left 400\nM1 Off\nM2 Off\n", Err);
			fc.DisConnect();
		}
	}
}

// Example of the library: connects to the controller on COM4, drives a motor and a RobMotor, and
// prints what the devices report. With the stand-in, COM4 is a file; I1 is the RobMotor's end switch.
using System;
using FishFaceTX;

namespace FishFaceTXExample
{
	static class Example
	{
		static void Main()
		{
			FishControl fc = new FishControl();
			PushButton taster = new PushButton(fc, true, Ctr.Main, Unv.I2);
			taster.ChangedToTrue += delegate(BinaryInput sender) { Console.WriteLine(sender + " pressed"); };
			Motor motor = new Motor(fc, Ctr.Main, Mot.M2);
			RobMotor arm = new RobMotor(fc, Ctr.Main, Mot.M1, 100);
			fc.Connect("COM4");
			fc.StartEvents();
			Console.WriteLine(fc.LibVersion + " : " + fc.DeviceCount + " devices");

			motor.ForwardTime(1000);
			arm.DriveHome();
			arm.DriveTo(40);
			Console.WriteLine(arm.MotorName + " at " + arm.ActualPosition);
			arm.DriveDelta(20);
			Console.WriteLine(arm.MotorName + " at " + arm.ActualPosition + ", " + taster + " " + taster.IsTrue);

			fc.DisConnect();
		}
	}
}

/*
 * Drives a pair of encoder motors on one controller as a single vehicle. The plain Forward,
 * Backward and StopRun switch both motors together. The graduated Forward and Backward take a
 * Steering value, a speed and a count. In Straight both motors run the counted move. In every
 * other case one motor runs uncounted through tx.SetMotor, and the other runs the count through
 * its own EncoderMotor method, so the counted motor decides how long the free one runs. Every
 * hardware call goes through tx, which the base constructor's registration with FishControl sets.
 */
namespace FishFaceTX
{
	/// <summary>
	/// Nine cases run from the sharpest left to the sharpest right, with Straight in the middle.
	/// TurnLeft and TurnRight run the free motor at full Speed, the Back and Slight cases run it at
	/// the reduced low speed, and the Stop cases switch it off.
	/// </summary>
	public enum Steering { TurnLeft, BackLeft, StopLeft, SlightLeft, Straight, SlightRight, StopRight, BackRight, TurnRight }

	/// <summary>
	/// Two encoder motors driven as a pair. This device has no events, so EventLoop is never
	/// started for it.
	/// </summary>
	public class Drive2NXT : DeviceBase
	{
		#region Properties
		/// <summary>
		/// In tx calls each motor is addressed by its own ControllerNumber and ConnectorNumber,
		/// cast back to Ctr and Mot.
		/// </summary>
		private EncoderMotor leftMotor;
		private EncoderMotor rightMotor;
		#endregion
		#region Konstruktor
		/// <summary>
		/// 111 is this device's fixed connector number and events are off; both motors are built on
		/// the same ctrId.
		/// </summary>
		public Drive2NXT(FishControl fc, Ctr ctrId, Mot LeftMotor, Mot RightMotor) : base (fc, false, (int)ctrId, 111)
		{
			deviceType = "Drive2NXT";
			leftMotor = new EncoderMotor(fc, ctrId, LeftMotor);
			rightMotor = new EncoderMotor(fc, ctrId, RightMotor);
			}
		#endregion
		#region DeviceBase Members
		protected override void EventLoop()
		{
			// Abstrakte Methode der Basisklasse
		}
		#endregion
		#region Inherited methods
		/// <summary>
		/// 111 is no real connector, so the device type "Drive2NXT" is returned as the connector
		/// name.
		/// </summary>
		public override string ConnectorName {
			get {
				return DeviceType;
				}
			}
		#endregion
		
		#region Get-only methods
		/// <summary>
		/// These getters only pass through to the two EncoderMotor objects, so a caller can see
		/// which connectors the pair uses.
		/// </summary>
		public int LeftMotorNr {
			get {
				return leftMotor.ConnectorNumber;
				}
			}
		
		public string LeftMotorName{
			get {
				return leftMotor.ConnectorName;
				}
			}
		
		public int LeftImpulseSwitchNr {
			get {
				return leftMotor.ImpulseSwitchNr;
				}
			}
		
		public string LeftImpulseSwitchName{
			get {
				return leftMotor.ImpulseSwitchName;
				}
			}

		public int RightMotorNr {
			get {
				return rightMotor.ConnectorNumber;
				}
			}
		
		public string RightMotorName{
			get {
				return rightMotor.ConnectorName;
				}
			}
		
		public int RightImpulseSwitchNr {
			get {
				return rightMotor.ImpulseSwitchNr;
				}
			}
		
		public string RightImpulseSwitchName{
			get {
				return rightMotor.ImpulseSwitchName;
				}
			}
		
		#endregion

		#region Methods
		/// <summary>
		/// Forward drives both motors with RunLeft, and Backward with RunRight.
		/// </summary>
		public void Forward()
		{
			leftMotor.RunLeft();
			rightMotor.RunLeft();
		}
		
		public void Backward()
		{
			leftMotor.RunRight();
			rightMotor.RunRight();
		}
		
		/// <summary>
		/// Stops the left motor first, then the right.
		/// </summary>
		public void StopRun()
		{
			leftMotor.StopRun();
			rightMotor.StopRun();
		}

		// Graduiertes Fahren
		public void Forward(Steering Direction, int Speed, int Impulse)
		{
			// low is the midpoint between Speed and 222. Example: Speed 512 gives (512-222)/2+222
			// = 367. A Speed below 222 gives a low below 222.
			int low = (Speed - 222)/ 2 + 222;		//222 = Softstart low
			// A Direction outside the nine enum values matches no case, and the method returns
			// without moving either motor.
			switch(Direction)
			{
				case Steering.TurnLeft:
					// In the non-straight cases one motor runs free while the other counts
					// Impulse; the free motor is switched off when that blocking call returns,
					// except in the Stop cases, where it is already off.
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Left, Speed);
					rightMotor.Backward(Speed, Impulse);
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Off);
					break;
				case Steering.BackLeft:
					tx.SetMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Right, low);
					leftMotor.Forward(Speed, Impulse);
					tx.SetMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Off);
					break;
				// Here the idle motor is switched off before the counted move starts, so nothing
				// is left to switch off once it returns.
				case Steering.StopLeft:
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Off);
					rightMotor.Forward(Speed, Impulse);
					break;
				case Steering.SlightLeft:
					tx.SetMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Left, low);
					leftMotor.Backward(Speed, Impulse);
					tx.SetMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Off);
					break;
				case Steering.Straight:
					// Both motors start with the same count and the call blocks until both are
					// done.
					tx.StartMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Left, Speed, Impulse);
               		tx.StartMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Left, Speed, Impulse);
               		tx.WaitForMotors((Mot)leftMotor.ConnectorNumber, (Mot)rightMotor.ConnectorNumber);
					break;
				case Steering.SlightRight:
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Left, low);
					rightMotor.Backward(Speed, Impulse);
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Off);
					break;
				case Steering.StopRight:
					tx.SetMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Off);
					leftMotor.Forward(Speed, Impulse);
					break;
				case Steering.BackRight:
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Right, low);
					rightMotor.Forward(Speed, Impulse);
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Off);
					break;
				case Steering.TurnRight:
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Right, Speed);
					rightMotor.Forward(Speed, Impulse);
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Off);
					break;
				}
		}

		/// <summary>
		/// Each case uses the same free motor and counted motor as Forward does, and the free motor
		/// always turns the opposite way from Forward's.
		/// </summary>
		public void Backward(Steering Direction, int Speed, int Impulse)
		{
			// Integer division drops the half: Speed 511 gives (511-222)/2+222 = 144+222 = 366.
			int low = (Speed - 222) / 2 + 222;		//222 = Softstart low
			switch(Direction)
			{
				case Steering.TurnLeft:
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Right, Speed);
					rightMotor.Forward(Speed, Impulse);
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Off);
					break;
				case Steering.BackLeft:
					tx.SetMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Left, low);
					leftMotor.Backward(Speed, Impulse);
					tx.SetMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Off);
					break;
				case Steering.StopLeft:
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Off);
					rightMotor.Backward(Speed, Impulse);
					break;
				case Steering.SlightLeft:
					tx.SetMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Right, low);
					leftMotor.Backward(Speed, Impulse);
					tx.SetMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Off);
					break;
				// Both StartMotor calls go out before WaitForMotors, so the two motors start
				// together instead of one after the other.
				case Steering.Straight:
					tx.StartMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Right, Speed, Impulse);
               		tx.StartMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Right, Speed, Impulse);
               		tx.WaitForMotors((Mot)leftMotor.ConnectorNumber, (Mot)rightMotor.ConnectorNumber);
					break;
				case Steering.SlightRight:
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Right, low);
					rightMotor.Backward(Speed, Impulse);
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Off);
					break;
				case Steering.StopRight:
					tx.SetMotor((Ctr)rightMotor.ControllerNumber, (Mot)rightMotor.ConnectorNumber, Dir.Off);
					leftMotor.Backward(Speed, Impulse);
					break;
				case Steering.BackRight:
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Left, low);
					rightMotor.Backward(Speed, Impulse);
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Off);
					break;
				case Steering.TurnRight:
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Left, Speed);
					rightMotor.Backward(Speed, Impulse);
					tx.SetMotor((Ctr)leftMotor.ControllerNumber, (Mot)leftMotor.ConnectorNumber, Dir.Off);
					break;
				}
		}

		#endregion
		}
}

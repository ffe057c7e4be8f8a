namespace FishFaceTX
{
	/// <summary>
	/// Motor whose turns are counted by the counter of the same number.
	/// </summary>
	public class EncoderMotor : Motor
	{
		public EncoderMotor(FishControl fc, Ctr ctrId, Mot MotName) : base(fc, ctrId, MotName)
		{
		}

		public int ImpulseSwitchNr {
			get {
				return connectorNumber;
				}
			}

		public string ImpulseSwitchName{
			get {
				return ((Cnt)connectorNumber).ToString();
				}
			}

		public void RunLeft()
		{
			Left();
		}

		public void RunRight()
		{
			Right();
		}

		public void StopRun()
		{
			Off();
		}

		/// <summary>
		/// Runs Impulse counts and returns when the motor is done.
		/// </summary>
		public void Forward(int Speed, int Impulse)
		{
			Run(Dir.Left, Speed, Impulse);
		}

		public void Backward(int Speed, int Impulse)
		{
			Run(Dir.Right, Speed, Impulse);
		}

		private void Run(Dir direction, int Speed, int Impulse)
		{
			tx.StartMotor((Ctr)controllerNumber, (Mot)connectorNumber, direction, Speed, Impulse);
			tx.WaitForMotor((Ctr)controllerNumber, (Mot)connectorNumber);
		}
	}
}

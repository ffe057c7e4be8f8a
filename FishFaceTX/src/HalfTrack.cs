/*
 * A BinaryInput whose value comes from FishFace.GetTrack instead of GetInput, typed D10V;
 * TrailSensor uses two of them with BinaryInput's 22 ms polling.
 */
namespace FishFaceTX
{
	public class HalfTrack : BinaryInput
	{

		public HalfTrack (FishControl fc, Ctr ctrId, Unv InputName) : this(fc, false, ctrId, InputName)
		{
		}

		public HalfTrack (FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName) : base(fc, WithEvents, ctrId, InputName)
		{
			deviceType = "D10V";
		}
		
		#region Abstract wrapper
		public override bool ActualValue {
			get{
				return tx.GetTrack((Ctr)controllerNumber, (Unv)connectorNumber);
				}
			}
		#endregion
	}
}

/*
 * Reads a two-state input from the controller and, when events are on, polls it on a background
 * thread and raises ChangedToTrue or ChangedToFalse on each edge. BinaryInput holds the polling
 * loop and the wait helpers, while subclasses supply ActualValue. D5KInput reads that value with
 * GetInput, and PushButton, PhotoTransistor and ReedContact add nothing beyond their constructors.
 * The loop runs only after FishControl.StartEvents, and it stops once NotHalt turns true or IsESC
 * is set.
 */
namespace FishFaceTX
{
	public abstract class BinaryInput : DeviceBase
	{
		#region Event
		/// <summary>
		/// Backing delegates behind the synchronized add and remove accessors; EventLoop invokes
		/// them from the polling thread, so handlers run on that thread, not on the caller's.
		/// </summary>
		private Changed ChangedToTrueEvent;
		private Changed ChangedToFalseEvent;
		public event Changed ChangedToTrue
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		add {ChangedToTrueEvent += value;}
       		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		remove {ChangedToTrueEvent -= value;}
		}
		public event Changed ChangedToFalse
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		add {ChangedToFalseEvent += value;}
       		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		remove {ChangedToFalseEvent -= value;}
		}
		
		public delegate void Changed(BinaryInput sender);
		#endregion
		#region Konstruktoren
		/// <summary>
		/// Events default to off; only the four-argument form with WithEvents true gets a poll
		/// thread from StartEvents.
		/// </summary>
		public BinaryInput (FishControl fc, Ctr ctrId, Unv InputName) : this(fc, false, ctrId, InputName)
		{
		}

		public BinaryInput (FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName) : base(fc, WithEvents, (int)ctrId, (int)InputName)
		{
			deviceType = "D5K";
			// Overrides the base default of 11 ms, so each poll sleeps 22 ms; a pulse that starts
			// and ends within one sleep is not seen by EventLoop.
			threadInterval = 22;
		}
		#endregion
		
		#region Abstract methods
		/// <summary>
		/// Each read goes to the hardware; IsTrue, IsFalse and EventLoop all call it anew, and
		/// nothing is cached.
		/// </summary>
		public abstract bool ActualValue {get;}
		#endregion
		#region override methods
		protected override void EventLoop()
		{
			// Diese Methode der Basisklasse wird bei instantiierung in die Liste
			// eingetragen und in einem Thread ausgeführt, wenn withEvent=true ist.
			// Dies ist nur möglich außerhalb eines ROBOTIS-Bocks. Innerhalb regelt die
			// ROBOTIS-Block Klasse den Thread.
			oldValue = ActualValue;
			// oldValue is seeded from the current reading, so a state already present at start
			// raises no event; the loop runs while NotHalt is false and IsESC is false.
			while(!tx.NotHalt && !tx.IsESC){
				actValue = ActualValue;
				if(actValue != oldValue)
				{
					// Each handler is read once, so that one removed meanwhile leaves no null to call.
					Changed handler;
					if(actValue){
						if((handler = ChangedToTrueEvent) != null){
							handler(this);
							}
					}
					else if((handler = ChangedToFalseEvent) != null){
						handler(this);
						}
				}
				oldValue = actValue;
				System.Threading.Thread.Sleep(threadInterval);
				}
		}
		
		public override string ConnectorName {
			
			get{
				// connectorNumber is cast back to Unv, so the name is that enum member's name.
				return ((Unv)connectorNumber).ToString();
				}
			}
		#endregion
		
		#region Properties
		public bool IsFalse {
			get{
				return !ActualValue;
				}
			}
		public bool IsTrue{
			get{
				return ActualValue;
				}
			}
		#endregion
		
		#region methods
		/// <summary>
		/// Waits on the input of this device's controller, as GetInput in D5KInput reads it.
		/// </summary>
		public void WaitForTrue()
   		{
   			tx.WaitForInput((Ctr)controllerNumber, (Unv)connectorNumber, true);
   		}
	
		
		public void WaitForFalse()
   		{
   			tx.WaitForInput((Ctr)controllerNumber, (Unv)connectorNumber, false);
   		}
		
		/// <summary>
		/// WaitForHigh and WaitForLow pass only the connector to tx, not the controller number that
		/// WaitForTrue and WaitForFalse pass.
		/// </summary>
		public void WaitForHigh()
   		{
   			tx.WaitForHigh((Unv)connectorNumber);
   		}
		
		public void WaitForLow()
   		{
   			tx.WaitForLow((Unv)connectorNumber);
   		}
		#endregion


		#region Variable
		/// <summary>
		/// Written only by the poll thread: actValue keeps the latest reading and oldValue the one
		/// before it.
		/// </summary>
		private bool actValue, oldValue;
		#endregion
	}


	/// <summary>
	/// Binds ActualValue to FishFace.GetInput on this device's controller and connector.
	/// </summary>
	public class D5KInput : BinaryInput
	{
		public D5KInput (FishControl fc, Ctr ctrId, Unv InputName) : this(fc, false, ctrId, InputName)
		{
		}

		public D5KInput (FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName) : base(fc, WithEvents, ctrId, InputName)
		{
			deviceType = "D5K";
		}
		
		#region Abstract wrapper
		public override bool ActualValue {
			get{
				return tx.GetInput((Ctr)ControllerNumber, (Unv)connectorNumber);
				}
			}
		#endregion
		}

		/// <summary>
		/// PushButton, PhotoTransistor and ReedContact differ from D5KInput only by type, which
		/// shows in DeviceName and ToString.
		/// </summary>
		public class PushButton : D5KInput
		{
		public PushButton (FishControl fc, Ctr ctrId, Unv InputName) : this(fc, false, ctrId, InputName)
		{
		}

		public PushButton (FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName) :	base(fc, WithEvents, ctrId, InputName)
		{
		}
		}

		public class PhotoTransistor : D5KInput
		{
			public PhotoTransistor (FishControl fc, Ctr ctrId, Unv InputName) : this(fc, false, ctrId, InputName)
		{
		}

		public PhotoTransistor (FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName) : base(fc, WithEvents, ctrId, InputName)
		{
		}
		}

		public class ReedContact : D5KInput
		{
			public ReedContact (FishControl fc, Ctr ctrId, Unv InputName) : this(fc, false, ctrId, InputName)
		{
		}

		public ReedContact (FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName) : base(fc, WithEvents, ctrId, InputName)
		{
		}
	}
}

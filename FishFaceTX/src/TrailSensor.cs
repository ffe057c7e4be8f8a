/*
 * Combines two track inputs into one of four trail states and, with events on, reports changes of
 * that state. Each HalfTrack reads its own input through GetTrack. TrailPosition maps the pair:
 * only left true gives Left, only right true gives Right, both false give OnTrail and both true
 * give OffTrail. EventLoop polls TrailPosition every 22 ms on the thread that StartEvents starts.
 * On a change it raises ChangedState with the new state, then the one event that matches it.
 */
namespace FishFaceTX
{
	/// <summary>
	/// TrailPosition never returns Undef; EventLoop uses it as the starting previous state.
	/// </summary>
	public enum TrailState { Undef, Left, Right, OnTrail, OffTrail }

	public class TrailSensor : DeviceBase
	{
		#region Event DataHandling
		/// <summary>
		/// Backing delegates for the synchronized accessors below; they are invoked from the poll
		/// thread, so handlers run there.
		/// </summary>
		private Changed ChangedToLeftEvent;
		private Changed ChangedToRightEvent;
		private Changed ChangedToTrailEvent;
		private Changed ChangedToOffEvent;
		private ChangedTrail ChangedStateEvent;
		
		public event Changed ChangedToLeft
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		add {ChangedToLeftEvent += value;}
       		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		remove {ChangedToLeftEvent -= value;}
		}
		public event Changed ChangedToRight
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		add {ChangedToRightEvent += value;}
       		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		remove {ChangedToRightEvent -= value;}
		}
		public event Changed ChangedToTrail
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		add {ChangedToTrailEvent += value;}
       		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		remove {ChangedToTrailEvent -= value;}
		}
		public event Changed ChangedToOff
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		add {ChangedToOffEvent += value;}
       		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		remove {ChangedToOffEvent -= value;}
		}
                        
		public event ChangedTrail ChangedState
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		add {ChangedStateEvent += value;}
       		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		remove {ChangedStateEvent -= value;}
		}
		
		public delegate void Changed(TrailSensor sender);
		public delegate void ChangedTrail(TrailSensor sender, TrailState trailState);
		#endregion
		#region Properties
		#region Members
		/// <summary>
		/// Both tracks are built without events, so only this sensor polls; they register with the
		/// same FishControl right after the sensor itself.
		/// </summary>
		private HalfTrack trackLeft;
		private HalfTrack trackRight;
		private TrailState actTrailState, oldTrailState;
		#endregion
		#region Get-only
        public string ConNameLeft {
			get {
				return trackLeft.ConnectorName;
				}
			}
		public string ConNameRight {
			get {
				return trackRight.ConnectorName;
				}
			}
		public override string ConnectorName {
			get {
				return deviceType;
				}
			}
		public int ConNumberLeft {
			get {
				return trackLeft.ConnectorNumber;
				}
			}
		public int ConNumberRight{
			get {
				return trackRight.ConnectorNumber;
				}
			}
		/// <summary>
		/// Each property is true when its pattern is present, so TrailPosition picks the first check
		/// that matches: IsLeft is true only for left true and right false.
		/// </summary>
		public bool IsLeft
		{
			get{
				return trackLeft.IsTrue && trackRight.IsFalse;
				}
			}
		public bool IsRight{
			get{
				return trackLeft.IsFalse && trackRight.IsTrue;
				}
			}
		public bool IsOnTrail{
			get{
				return trackLeft.IsFalse && trackRight.IsFalse;
				}
			}
		public bool IsOffTrail{
			get{
				return trackLeft.IsTrue && trackRight.IsTrue;
				}
			}
		/// <summary>
		/// Each check reads the hardware again, up to six reads per call; the final branch needs no
		/// read, since any pattern not matched earlier has both inputs true.
		/// </summary>
		public TrailState TrailPosition{
			get {
				return (IsLeft) ? TrailState.Left :
				((IsRight) ? TrailState.Right :
				((IsOnTrail) ? TrailState.OnTrail : TrailState.OffTrail));
				}
			}
		#endregion
		#endregion
		#region Methods
		#region Konstruktoren
		public TrailSensor(FishControl fc, Ctr ctrId, Unv TrackLeft, Unv TrackRight) : this(fc, false, ctrId, TrackLeft, TrackRight)
		{
		}
		
		/// <summary>
		/// Connector number 108 goes to the base, and ConnectorName returns deviceType rather than
		/// an Unv name.
		/// </summary>
		public TrailSensor(FishControl fc, bool WithEvents, Ctr ctrId, Unv TrackLeft, Unv TrackRight) : base (fc, WithEvents, (int)ctrId, 108)
		{
			withEvents = WithEvents;
			deviceType = "TrailSensor";
			trackLeft = new HalfTrack(fc, ctrId, TrackLeft);
			trackRight = new HalfTrack(fc, ctrId, TrackRight);
			threadInterval = 22;
			}
		#endregion
		#region DataHandling
		protected override void EventLoop()
		{
			// Diese Methode der Basisklasse wird bei instantiierung in die Liste
			// eingetragen und in einem Thread ausgeführt, wenn withEvent=true ist.
			// Dies ist nur möglich außerhalb eines ROBOTIS-Bocks. Innerhalb regelt die
			// ROBOTIS-Block Klasse den Thread.
			oldTrailState = TrailState.Undef;
			// Starting from Undef makes the first poll count as a change, so handlers get the
			// initial state once events start.
			while(!tx.NotHalt && !tx.IsESC){
				actTrailState = TrailPosition;
				// ChangedState fires before the specific event; both run on this thread, so a slow
				// handler delays the next poll.
				if(actTrailState != oldTrailState){
					if(ChangedStateEvent != null){
                		ChangedStateEvent(this, actTrailState);
                		}
					// There is no case for Undef, which TrailPosition cannot produce.
					switch(actTrailState){
						case TrailState.Left:
							if(ChangedToLeftEvent != null){
                				ChangedToLeftEvent(this);
                				}
							break;
						case TrailState.Right:
							if(ChangedToRightEvent != null){
                				ChangedToRightEvent(this);
                				}
							break;
						case TrailState.OnTrail:
							if(ChangedToTrailEvent != null){
                				ChangedToTrailEvent(this);
                				}
							break;
						case TrailState.OffTrail:
							if(ChangedToOffEvent != null){
                				ChangedToOffEvent(this);
                				}
							break;
						}
					}
				oldTrailState = actTrailState;
				System.Threading.Thread.Sleep(threadInterval);
				}
		}
		#endregion
		#endregion
		}
}

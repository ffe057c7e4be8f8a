/*
 * Ties device objects to one FishFace controller connection and runs their polling threads.
 * FishControl owns the FishFace instance, and every DeviceBase constructor calls AddDevice, which
 * lists the device and hands it that instance. Connect opens the port, StartEvents starts a
 * background thread running EventLoop for each device with WithEvents set, and DisConnect sets
 * NotHalt to end those loops before closing. RobMotor drives one motor by counts against an end
 * switch input and a pulse counter. RobMotors moves several such motors as a group and reports
 * their positions together.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FishFaceTX
{
	/// <summary>
	/// Pairs a motor with the highest target RobMotor.StartTo accepts for it; RobMotors builds one
	/// RobMotor per entry.
	/// </summary>
	public struct RobData
	{
		public Mot MotName;
		public int MaxPos;
		
		public RobData(Mot MotName, int MaxPos)
		{
			this.MotName = MotName;
			this.MaxPos = MaxPos;
		}
	}
	
	public abstract class DeviceBase
	{
		#region Properties
		/// <summary>
		/// Set by FishControl.AddDevice during construction, not by this class; devices built
		/// inside other devices get the same instance.
		/// </summary>
		internal FishFace tx;
		protected int controllerNumber;
		protected string controllerName;
		protected int connectorNumber;
		protected string deviceType;
		protected string deviceText;
		protected bool withEvents;
		protected Thread deviceThread;
		protected abstract void EventLoop();
		/// <summary>
		/// Milliseconds each EventLoop sleeps between polls; the base default is 11, and subclasses
		/// set their own value in their constructors.
		/// </summary>
		protected int threadInterval;

		public abstract string ConnectorName {get;}


		public DeviceBase(FishControl fc, bool WithEvents, int ControllerNumber, int ConnectorNumber)
		{
			this.controllerNumber = ControllerNumber;
			controllerName = ((Ctr)ControllerNumber).ToString();
			connectorNumber = ConnectorNumber;
			deviceType = "undef";
			deviceText = "-";
			withEvents = WithEvents;
			threadInterval = 11;
			deviceThread = null;
			// Registration happens in the base constructor, before the subclass constructor body
			// runs, so tx is already set when subclass code uses it, and the device is listed
			// ahead of any devices it creates itself.
			fc.AddDevice(this);
		}

		// Get-only Properties
		#region Properties Get-only
		public int ControllerNumber{
			get{
				return controllerNumber;
				}
			}

		public string ControllerName{
			get{
				return controllerName;
				}
			}
		public int ConnectorNumber{
			get{
				return connectorNumber;
				}
			}
		public string DeviceType{
			get{
				return deviceType;
			}
		}
		public string DeviceName{
			get{
				// base.ToString is Object.ToString, which gives the full type name, so for
				// FishFaceTX.PushButton this yields PushButton.
				string s = base.ToString();
				return s.Substring(s.LastIndexOf('.') + 1);
			}
		}
		#endregion

		#region Properties Get-Set
		public string DeviceText{
			get{
				return deviceText;
				}
			set{
				deviceText = value;
				}
			}
		#endregion

		#region Overrides
		public override string ToString()
		{
			// Combines the type name, the controller enum name and ConnectorName, which each
			// subclass defines in its own way.
			return this.DeviceName + " : " + this.ControllerName + " - " + this.ConnectorName;
		}
		#endregion

		#region Optional Properties

		#region WithEvents
		public bool WithEvents{
			get{
				return withEvents;
				}
			set{
				withEvents = value;
				}
			}
		#endregion
		#region Interval
		public virtual int ThreadInterval {
			get{
				return threadInterval;
				}
			set{
				// Values below 11 are raised to 11: setting 5 gives 11, while setting 30 keeps 30.
				threadInterval = (value < 11) ? 11 : value;
				}
			}
		#endregion

		#endregion

		#endregion

		#region Methods
		internal bool StartThread()
		{
			// Each call creates a new thread, and IsBackground lets the process exit without
			// waiting for poll loops; when events are off, nothing starts and the result is false.
			if (withEvents){
				deviceThread = new Thread(this.EventLoop);
    			deviceThread.IsBackground = true;
				deviceThread.Start();
				return true;
				}
			return false;
		}

		internal void StopThread()
		{
			// Only a live thread of an event-enabled device is aborted; a loop that already ended
			// through NotHalt or IsESC is left alone.
			if(deviceThread != null && withEvents && deviceThread.IsAlive){
				deviceThread.Abort();
				}
		}
		#endregion
	}
	
	public class RobMotors : DeviceBase
	{
		#region Event
		private PositionS ChangedPositionEvent;
		public event PositionS ChangedPosition
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		add {ChangedPositionEvent += value;}
       		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		remove {ChangedPositionEvent -= value;}
		}

		public delegate void PositionS(RobMotors sender, int[] Pos);
		#endregion
		
		#region Properties
		private Dir stateValue;
		private RobMotor[] RMotListe;
		private int[] PosList;
		private int anzMot, anzPos;
		/// <summary>
		/// While true, member position changes are not forwarded as ChangedPosition; homing sets
		/// it, and Stop, WaitForDone, StartTo and StartDelta clear it.
		/// </summary>
		private bool noEvent;
		
		public Dir State{
                get{
                        return stateValue;
                }
        }

		public int MotorCount{
			get {
				return RMotListe.Length;
				}
			}

		/// <summary>
		/// The value goes to every member motor as well, so their poll loops run at the same rate,
		/// clamped to at least 11 by the base setter.
		/// </summary>
		public override int ThreadInterval{
			get{
				return base.ThreadInterval;
				}
			set{
				base.ThreadInterval = value;
				for(int i=0; i < anzMot; i++){
					RMotListe[i].ThreadInterval = value;
				}
			}
		}
		
		#endregion

		#region Konstruktor
		public RobMotors(FishControl fc, Ctr ctrId, params RobData[] RMotList)
			: this(fc, true, ctrId, RMotList)
		{
		}
		
		/// <summary>
		/// The base always receives true for events and connector number 102, whatever WithEvents
		/// says; only the member motors follow WithEvents.
		/// </summary>
		public RobMotors(FishControl fc, bool WithEvents, Ctr ctrId, params RobData[] RMotList) : base(fc, true, (int)ctrId, 102)
		{
			deviceType = "RobMotors";
			anzMot = RMotList.Length;
			anzPos = 0;
			stateValue = Dir.Off;
			RMotListe = new RobMotor[anzMot];
			for(int i = 0; i < anzMot; i++){
				// Member motors register with the same FishControl, so with events on StartEvents
				// starts their threads too.
				RMotListe[i] = new RobMotor(fc, WithEvents, ctrId, RMotList[i].MotName, RMotList[i].MaxPos);
				// Each member forwards its position reports to EventTrigger, so any member poll
				// can lead to a group report.
				if(WithEvents){
					RMotListe[i].WithEvents = true;
					RMotListe[i].ChangedPosition += new RobMotor.Position(this.EventTrigger);
					}
				}
			PosList = new int[anzMot];
			// Starts out suppressed, so no group report is raised until a move or Stop clears the
			// flag.
			noEvent = true;
		}

		#endregion
		
		#region DeviceBase Members
		protected override void EventLoop()
		{
			// Abstrakte Methode der Basisklasse
			// Bei einem ROBOTIS-Block wird wegen der Berechnung Ausgangsposition die
			// Eventauslösung von den Motor-Instanzen behandelt. Dort wird
			// EventTrigger aufgerufen.
		}
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Runs on a member motor's poll thread and copies ActualPosition of all members, not only
		/// the sender, into PosList. The same array instance is passed on every call and
		/// overwritten by the next one, so a handler that keeps it must copy it.
		/// </summary>
		private void EventTrigger(RobMotor sender, int Pos)
		{
			if(noEvent){
				return;
			}
			for(int i=0; i < anzMot; i++){
				PosList[i] = RMotListe[i].ActualPosition;
				}
			if(ChangedPositionEvent != null){
                ChangedPositionEvent(this, PosList);
                }
		}
		
		#region Inherited Methods
		public override string ConnectorName {
			get {
				return deviceType;
				}
			}
		#endregion

		/// <summary>
		/// StartHome returns after starting all members, while MoveHome homes them one after
		/// another, each DriveHome blocking until its switch input reads true.
		/// </summary>
		public void StartHome()
		{
			stateValue = Dir.Left;
			noEvent = true;
			for(int i=0; i < anzMot; i++){
				RMotListe[i].StartHome();
				}
		}

		public void MoveHome()
		{
			stateValue = Dir.Left;
			noEvent = true;
			for(int i=0; i < anzMot; i++){
				RMotListe[i].DriveHome();
				}
		}
		
		/// <summary>
		/// State goes back to Off, and group reports resume even after a homing call.
		/// </summary>
		public void Stop()
		{
			for(int i=0; i < anzMot; i++){
				RMotListe[i].Stop();
				}
			stateValue = Dir.Off;
			noEvent = false;
		}
		
		public void WaitForDone()
		{
			for(int i=0; i < anzMot; i++){
				RMotListe[i].WaitForDone();
				}
			stateValue = Dir.Off;
			noEvent = false;
		}
		
		/// <summary>
		/// Position i goes to member i. Fewer positions leave the remaining motors untouched, while
		/// more positions than motors make RMotListe[i] throw IndexOutOfRangeException. State is
		/// set to Left whatever the directions turn out to be.
		/// </summary>
		public void StartTo(params int[] DestPos)
		{
			anzPos = DestPos.Length;
			stateValue = Dir.Left;
			noEvent = false;
			for(int i=0; i < anzPos; i++){
				RMotListe[i].StartTo(DestPos[i]);
				}
		}
		
		/// <summary>
		/// WaitForDone waits on every member, including any that StartTo did not start.
		/// </summary>
		public void MoveTo(params int[] DestPos)
		{
			StartTo(DestPos);
			WaitForDone();
			}
		
		public void StartDelta(params int[] DestDelta)
		{
			anzPos = DestDelta.Length;
			stateValue = Dir.Left;
			noEvent = false;
			for(int i=0; i < anzPos; i++){
				RMotListe[i].StartDelta(DestDelta[i]);
				}
		}
		
		public void MoveDelta(params int[] DestDelta)
		{
			StartDelta(DestDelta);
			WaitForDone();
			}

		#endregion
		
		#region Indexer
		public RobMotor this[int index]
		{
			get {
				return RMotListe[index];
			}
		}
		#endregion
	}
	
	
	public class RobMotor : DeviceBase
	{
		#region Event
		private Position ChangedPositionEvent;
		public event Position ChangedPosition
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		add {ChangedPositionEvent += value;}
       		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
       		remove {ChangedPositionEvent -= value;}
		}

		public delegate void Position(RobMotor sender, int Pos);
		#endregion		
		
		#region Properties
		private Motor robMotor;
		private D5KInput endTaster;
		private CounterInput impulseTaster;
		private int maxPos;
		/// <summary>
		/// startPos is where a move begins and the base for relative moves, destPos is its target,
		/// and actPos is the latest computed position.
		/// </summary>
		private int startPos, destPos, actPos;
		private bool noEvent;
		private Dir stateValue;
		#endregion
		
		#region Konstruktor
		public RobMotor (FishControl fc, Ctr ctrId, Mot MotorName, int MaxPosition)
			: this(fc, false, ctrId, MotorName, MaxPosition)
		{
		}
		
		public RobMotor (FishControl fc, bool WithEvents, Ctr ctrId, Mot MotorName, int MaxPosition)
			: base(fc, WithEvents, (int)ctrId, (int)MotorName)
		{
			deviceType = "RobMotor";
			maxPos = MaxPosition;
			// startPos stays 9999 until homing, CurrentPosition, Stop or WaitForDone replaces it.
			startPos = 9999;
			destPos = 0;
			threadInterval = 11;
			withEvents = WithEvents;
			noEvent = false;
			// The motor, its end switch input and its pulse counter all use the same connector
			// index, cast to Mot, Unv and Cnt; the switch input is built without events and is
			// listed with fc as a device of its own.
			robMotor = new Motor(fc, ctrId, MotorName);
			endTaster = new D5KInput(fc, ctrId, (Unv)MotorName);
			impulseTaster = new CounterInput(fc, ctrId, (Cnt)MotorName);
		}
		#endregion

		#region DeviceBase Members
		protected override void EventLoop()
		{
			// Diese Methode der Basisklasse wird bei instantiierung in die Liste
			// eingetragen und in einem Thread ausgeführt, wenn withEvent=true ist.
			// Dies ist nur möglich außerhalb eines ROBOTIS-Bocks. Innerhalb regelt die
			// ROBOTIS-Block Klasse den Thread.
			while(!tx.NotHalt && !tx.IsESC){
				// While a move is under way (noEvent false), the counter value is added to or
				// taken from startPos, with the direction taken from comparing startPos and
				// destPos. Example: startPos 100, destPos 40 and counter 25 give actPos 75.
				// ChangedPosition is raised on every poll, even when actPos has not changed.
				if(!noEvent){
					int delta = tx.GetCounter((Ctr)controllerNumber, (Cnt)impulseTaster.ConnectorNumber);
					actPos = (startPos < destPos) ? (startPos + delta) : (startPos - delta);
					if(ChangedPositionEvent != null){
                		ChangedPositionEvent(this, actPos);
                		}
					}
				Thread.Sleep(threadInterval);
				}
		}
		#endregion
		
		#region Inherited Members
		public override string ConnectorName {
			get {
				return "RobMotor";
				}
			}

		#region Methods
		public void StartHome()
		{
			noEvent = true;
			stateValue = Dir.Left;
			// Starts the motor left without waiting and zeroes all positions at once, so positions
			// read while it still runs already say 0.
			tx.StartRobMotor((Ctr)controllerNumber, (Mot)robMotor.ConnectorNumber, Dir.Left, 512, 32111);
			startPos = 0;
			destPos = 0;
			actPos = 0;
		}
		
		public void DriveHome()
		{
			noEvent = true;
			stateValue = Dir.Left;
			// Blocks: the motor runs left until the input on the motor's connector number reads
			// true, which is the input endTaster is built on, and is then switched off.
			tx.SetMotor((Ctr)controllerNumber, (Mot)robMotor.ConnectorNumber, Dir.Left);
			tx.WaitForInput((Ctr)controllerNumber, (Unv)robMotor.ConnectorNumber, true);
			tx.SetMotor((Ctr)controllerNumber, (Mot)robMotor.ConnectorNumber, Dir.Off);
			startPos = 0;
			destPos = 0;
			actPos = 0;
		}
		#endregion
		#endregion
		
		#region Properties that return Values
		public int MotorNr {
			get {
				return robMotor.ConnectorNumber;
				}
			}
		
		public string MotorName{
			get {
				return robMotor.ConnectorName;
				}
			}
		
		public int EndSwitchNr {
			get {
				return endTaster.ConnectorNumber;
				}
			}
		
		public string EndSwitchName{
			get {
				return endTaster.ConnectorName;
				}
			}
			
		public int ImpulseSwitchNr {
			get {
				return impulseTaster.ConnectorNumber;
				}
			}
		
		public string ImpulseSwitchName{
			get {
				return impulseTaster.ConnectorName;
				}
			}
		#endregion
		
		#region Optional Properties
		public int MaxPosition{
			get {
				return maxPos;
				}
			}
		
		/// <summary>
		/// Reads and sets startPos, the base for StartDelta and for the positions computed in
		/// EventLoop, Stop and WaitForDone.
		/// </summary>
		public int CurrentPosition{
			get {
				return startPos;
				}
			set{
				startPos = value;
				}
			}
		
		public int ActualPosition{
			get {
				return actPos;
				}
			}
			
		#endregion
		
		#region Methods
		public void StartDelta(int Inc)
		{
			// Relative to startPos: startPos 100 and Inc -30 give StartTo(70).
			StartTo(startPos + Inc);
		}
		public void DriveDelta(int Inc)
		{
			StartDelta(Inc);
			WaitForDone();
		}

		public void StartTo(int Pos)
		{
			noEvent = false;
			// Only the upper limit applies: with maxPos 500, Pos 600 becomes 500, which from
			// startPos 100 drives Right for a count of 400. Pos 40 drives Left for 60. A target
			// equal to startPos starts nothing and leaves stateValue as it was. Negative targets
			// are not clamped.
			destPos = (Pos > maxPos) ? maxPos : Pos;
			if(destPos > startPos){
				stateValue = Dir.Right;
				tx.StartRobMotor((Ctr)controllerNumber, (Mot)robMotor.ConnectorNumber, this.stateValue, 512, destPos - startPos);
			}
			else if (startPos - destPos > 0){
				stateValue = Dir.Left;
				tx.StartRobMotor((Ctr)controllerNumber, (Mot)robMotor.ConnectorNumber, this.stateValue, 512, startPos - destPos);
				}
		}
		
		public void DriveTo(int Pos)
		{
			StartTo(Pos);
			WaitForDone();
		}
		
		public void Stop()
		{
			// The count returned by StopRobMotor is applied in the last direction; with stateValue
			// Off, actPos stays as it was and still becomes the new startPos.
			int delta = tx.StopRobMotor((Ctr)controllerNumber, (Mot)robMotor.ConnectorNumber);
			if(stateValue == Dir.Right){
				actPos = startPos + delta;
				}
			else if(stateValue == Dir.Left){
				actPos = startPos - delta;
				}
			startPos = actPos;
			this.noEvent = true;
			stateValue = Dir.Off;
		}
		
		public void WaitForDone()
		{
			int delta = tx.WaitForMotor((Ctr)controllerNumber, (Mot)robMotor.ConnectorNumber);
			// After the wait comes a 123 ms pause, then the counter is cleared so that the next
			// move's EventLoop count starts from zero. The result is measured from destPos:
			// destPos 70, direction Left and delta 2 give 68.
			tx.Pause(123);
			tx.ClearCounter((Ctr)controllerNumber, (Cnt)robMotor.ConnectorNumber);
			if(stateValue == Dir.Right){
				actPos = destPos + delta;
				}
			else if(stateValue == Dir.Left){
				actPos = destPos - delta;
				}
			startPos = actPos;
			this.noEvent = true;
			stateValue = Dir.Off;
		}
		#endregion
	}
	
	public class FishControl
	{
		#region Properties
		private FishFace tx;
		/// <summary>
		/// Holds every device in construction order, including devices built inside others, such as
		/// a RobMotor's end switch or a TrailSensor's two tracks.
		/// </summary>
		private List<DeviceBase> DeviceList = new List<DeviceBase>();
        #endregion
		#region Konstruktor
		public FishControl()
		{
			tx = new FishFace();
		}
		#endregion
		#region Properties Get-only
		public string LibVersion
		{
			get {
				return FishFace.LibVersion;
				}
			}
		#endregion
		#region Properties Get/Set
		public bool NotHalt
		{
			get { return tx.NotHalt; }
			set { tx.NotHalt = value; }
			}
		
		public FishFace ControllerInstance
		{
			get { return tx; }
			}
		
		#endregion
		
		internal void AddDevice(DeviceBase DeviceObject)
		{
			DeviceList.Add(DeviceObject);
			DeviceObject.tx = tx;
		}
		
		public void Connect(string ComName)
		{
			try{
				tx.OpenController(ComName);
			}
			catch(FishFaceException){
				// The caught exception is replaced by a new one carrying the message
				// ControllerProblem.Connect.
				throw new FishFaceException("ControllerProblem.Connect");
				}
		}
		
		public void DisConnect()
		{
			// Setting NotHalt true is the stop signal every EventLoop checks; threads still alive
			// are then aborted, and the 123 ms sleep comes before the port is closed.
			tx.NotHalt = true;
			foreach (DeviceBase dev in DeviceList){
				if(dev.WithEvents){
					dev.StopThread();
					}
				}
			System.Threading.Thread.Sleep(123);
			tx.CloseController();
			Application.DoEvents();
		}
		
		public void StartEvents()
		{
			// A device created after this call gets no thread unless StartEvents runs again.
			foreach (DeviceBase dev in DeviceList){
				if(dev.WithEvents){
					dev.StartThread();
					}
				}
		}
		
		public void Pause(int mSek)
		{
			tx.Pause(mSek);
		}
		
		public bool Finish()
		{
			return tx.Finish();
		}
		
		public int DeviceCount
		{
			get {
				return DeviceList.Count;
			}
		}
		
		public DeviceBase this[int index]
		{
			get {
				return DeviceList[index];
			}
		}
	}
}

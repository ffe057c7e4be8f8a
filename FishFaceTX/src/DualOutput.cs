namespace FishFaceTX
{
  #region Dual Output
  /// <summary>
  /// Dual analog output with 1 bit for direction signal left / right / off and 10 bit speed control 0 .. 512 .. 1023
  /// </summary>
  public class DualOutput : DeviceBase
  {
    /// <summary>
    /// The last commanded direction, not read back from the hardware.
    /// </summary>
    protected Dir stateValue;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="OutputName">the concerned output</param>
    public DualOutput(FishControl fc, Ctr ctrId, Mot OutputName)
      : this(fc, false, ctrId, OutputName)
    {
    }

    /// <summary>
    /// Constructor with events.
    /// </summary>
    /// <param name="WithEvents">The device is running with events</param>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="OutputName">the concerned output</param>
    public DualOutput(FishControl fc, bool WithEvents, Ctr ctrId, Mot OutputName)
      : base(fc, WithEvents, (int)ctrId, (int)OutputName)
    {
      deviceType = "Mot";
      stateValue = Dir.Off;
    }

    /// <summary>
    /// The output connector.
    /// </summary>
    public override string ConnectorName
    {
      get
      {
        return ((Mot)connectorNumber).ToString();
      }
    }

    public Dir State
    {
      get
      {
        return stateValue;
      }
    }

    protected override void EventLoop()
    {
    }

    /// <summary>
    /// Start left with speed 512.
    /// </summary>
    public void On()
    {
      // On is the same as Left.
      Left();
    }
    /// <summary>
    /// Start left with speed.
    /// </summary>
    /// <param name="speed">0..512..1023</param>
    public void On(int speed)
    {
      Left(speed);
    }

    /// <summary>
    /// Start left with speed 512.
    /// </summary>
    public void Left()
    {
      Left(512);
    }
    /// <summary>
    /// Start left with speed.
    /// </summary>
    /// <param name="speed">0..512..1023</param>
    public void Left(int speed)
    {
      // stateValue is updated only after SetMotor returns. If the call throws, State keeps the
      // previous direction.
      tx.SetMotor((Ctr)controllerNumber, (Mot)connectorNumber, Dir.Left, speed);
      stateValue = Dir.Left;
    }

    /// <summary>
    /// Start right with speed 512.
    /// </summary>
    public void Right()
    {
      Right(512);
    }
    /// <summary>
    /// Start right with speed.
    /// </summary>
    /// <param name="speed">0..512..1023</param>
    public void Right(int speed)
    {
      tx.SetMotor((Ctr)controllerNumber, (Mot)connectorNumber, Dir.Right, speed);
      stateValue = Dir.Right;
    }

    /// <summary>
    /// Switch the device off.
    /// </summary>
    public void Off()
    {
      // The overload without a speed stops the output.
      tx.SetMotor((Ctr)controllerNumber, (Mot)connectorNumber, Dir.Off);
      stateValue = Dir.Off;
    }

    /// <summary>
    /// Start with speed 512.
    /// </summary>
    /// <param name="dir">Left, Right, Off</param>
    public void Go(Dir dir)
    {
      Go(dir, 512);
    }
    /// <summary>
    /// Start with speed.
    /// </summary>
    /// <param name="dir">Left, Right, Off</param>
    /// <param name="speed">0..512..1023</param>
    public void Go(Dir dir, int speed)
    {
      tx.SetMotor((Ctr)controllerNumber, (Mot)connectorNumber, dir, speed);
      // Passing Dir.Off here records Off just like Off().
      stateValue = dir;
    }
  } // class Dual Output
  #endregion // Motor

  #region Motor
  /// <summary>
  /// Motor simulates a dual motor with 1 bit for directions and 10 bits for speed control 0 .. 512 .. 1023
  /// </summary>
  public class Motor : DualOutput
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="MotName">the concerned motor</param>
    public Motor(FishControl fc, Ctr ctrId, Mot MotName)
      : this(fc, false, ctrId, MotName)
    {
    }

    /// <summary>
    /// Constructor with events.
    /// </summary>
    /// <param name="WithEvents">The device is running with events</param>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="MotName">the concerned motor</param>
    public Motor(FishControl fc, bool WithEvents, Ctr ctrId, Mot MotName)
      : base(fc, ctrId, MotName)
    {
    }

    /// <summary>
    /// Tick value when the timed run started; WaitForDone measures from here.
    /// </summary>
    uint sZeit;	// Startzeit
    int mSek;		// Laufzeit

    // Start Forward/Backward/Up/Down with speed (Execution returns immediately to caller)
    public void StartForward(int speed, int mSek)
    {
      // The start time is taken before the motor is switched on, so the run time includes the
      // command itself.
      sZeit = FishFace.GetTickCount();
      this.mSek = mSek;
      Left(speed);
    }

    // Forward/Backward/Up/Down with 512 (Execution waits until done or term.input triggers)
    public void Forward()
    {
      // Plain Forward leaves sZeit and mSek untouched. A later WaitForDone measures against the
      // previous timed run.
      Left();
    }
    public void Forward(int speed)
    {
      Left(speed);
    }

    // Forward/Backward with time (Execution waits until done or term.input triggers)
    public void ForwardTime(int mSek)
    {
      ForwardTime(512, mSek);
    }
    public void ForwardTime(int speed, int mSek)
    {
      ForwardTime(speed, mSek, null);
    }
    public void ForwardTime(int speed, int mSek, D5KInput TermInput)
    {
      StartForward(speed, mSek);
      WaitForDone(TermInput);
    }

    // Start Forward/Backward/Up/Down with speed (Execution returns immediately to caller)
    public void StartBackward(int speed, int mSek)
    {
      sZeit = FishFace.GetTickCount();
      this.mSek = mSek;
      Right(speed);
    }

    // Forward/Backward/Up/Down with 512 (Execution waits until done or term.input triggers)
    public void Backward()
    {
      Right();
    }
    public void Backward(int speed)
    {
      Right(speed);
    }

    // Forward/Backward/Up/Down with time (Execution waits until done or term.input triggers)
    public void BackwardTime(int mSek)
    {
      BackwardTime(512, mSek);
    }
    public void BackwardTime(int speed, int mSek)
    {
      BackwardTime(speed, mSek, null);
    }
    public void BackwardTime(int speed, int mSek, D5KInput TermInput)
    {
      StartBackward(speed, mSek);
      WaitForDone(TermInput);
    }

    // Start Forward/Backward/Up/Down with speed (Execution returns immediately to caller)
    public void StartUp(int speed, int mSek)
    {
      // Up maps to Forward (Left) and Down maps to Backward (Right).
      StartForward(speed, mSek);
    }

    // Forward/Backward/Up/Down with 512 (Execution waits until done or term.input triggers)
    public void Up()
    {
      Left();
    }
    public void Up(int speed)
    {
      Left(speed);
    }

    // Forward/Backward/Up/Down with time (Execution waits until done or term.input triggers)
    public void UpTime(int mSek)
    {
      UpTime(512, mSek);
    }
    public void UpTime(int speed, int mSek)
    {
      ForwardTime(speed, mSek);
    }
    public void UpTime(int speed, int mSek, D5KInput TermInput)
    {
      ForwardTime(speed, mSek, TermInput);
    }

    // Start Forward/Backward/Up/Down with speed (Execution returns immediately to caller)
    public void StartDown(int speed, int mSek)
    {
      StartBackward(speed, mSek);
    }

    // Forward/Backward/Up/Down with 512 (Execution waits until done or term.input triggers)
    public void Down()
    {
      Right();
    }
    public void Down(int speed)
    {
      Right(speed);
    }

    // Forward/Backward/Up/Down with time (Execution waits until done or term.input triggers)
    public void DownTime(int mSek)
    {
      DownTime(512, mSek);
    }
    public void DownTime(int speed, int mSek)
    {
      BackwardTime(speed, mSek);
    }
    public void DownTime(int speed, int mSek, D5KInput TermInput)
    {
      BackwardTime(speed, mSek, TermInput);
    }

    // Wait for completion
    public virtual void WaitForDone()
    {
      WaitForDone(null);
    }

    public void WaitForDone(D5KInput TermInput)
    {
      // Unsigned subtraction gives the right elapsed time across a tick rollover. For example, a
      // start of 4294967000 and a current tick of 200 give 496 ms. An mSek of 0 or less skips the
      // loop and switches off at once.
      while (((FishFace.GetTickCount() - sZeit) < mSek) && !tx.NotHalt && !tx.IsESC)
      {
        // A closed end input stops the motor early.
        if (TermInput != null && TermInput.IsTrue)
        {
          Off();
          return;
        }
        // Polls about every 12 ms, which bounds how late the end input or timeout is noticed.
        tx.Pause(12);
      }
      // Also reached on halt or ESC, so the motor is always switched off when the wait ends.
      Off();
    }
  }
  #endregion Motor
} // name space FishFaceTX

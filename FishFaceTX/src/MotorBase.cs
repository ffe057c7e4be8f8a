using System.Threading;

namespace FishFaceTX
{
  #region Limited Motor
  /// <summary>
  /// A motor whose travel ends at two end switches. Moving left ends at the left switch, any other
  /// direction at the right one.
  /// </summary>
  public class LimitedMotor : DeviceBase
  {
    public delegate void Changed(LimitedMotor sender);

    private Changed onLeftToTrue = null;
    private Changed onRightToTrue = null;

    public event Changed LeftToTrue
    {
      add
      {
        onLeftToTrue += value;
      }
      remove
      {
        onLeftToTrue -= value;
      }
    }
    public event Changed RightToTrue
    {
      add
      {
        onRightToTrue += value;
      }
      remove
      {
        onRightToTrue -= value;
      }
    }

    Motor actMotor;
    BinaryInput leftSensor;
    BinaryInput rightSensor;
    Dir actState;

    public LimitedMotor(FishControl fc, Ctr ctrId, Mot OpMotor, Unv EndLeft, Unv EndRight)
      : this(fc, false, ctrId, OpMotor, EndLeft, EndRight)
    {
    }

    /// <summary>
    /// The base receives false for events and the fixed connector number 105. The events flag is
    /// set only afterwards, once the motor and sensors exist.
    /// </summary>
    public LimitedMotor(FishControl fc, bool WithEvents, Ctr ctrId, Mot OpMotor,
      Unv EndLeft, Unv EndRight)
      : base(fc, false, (int)ctrId, 105)
    {
      actMotor = new Motor(fc, ctrId, OpMotor);
      // The end switches are created without events; they are polled directly here.
      leftSensor = new D5KInput(fc, ctrId, EndLeft);
      rightSensor = new D5KInput(fc, ctrId, EndRight);
      actState = Dir.Off;

      deviceType = "LimitedMotor";
      withEvents = WithEvents;
    }

    Dir oldState;
    protected override void EventLoop()
    {
      // Starting from Off means an initial Off state raises nothing. Being at a switch at start
      // raises its event.
      oldState = Dir.Off;

      while (!tx.NotHalt && !tx.IsESC)
      {
        actState = ActualState;

        // Events fire only on change. A change to Off raises nothing.
        if (actState != oldState)
        {
          if (actState == Dir.Left)
          {
            if (onLeftToTrue != null)
            {
              onLeftToTrue(this);
            }
          }
          else
            if (actState == Dir.Right)
            {
              if (onRightToTrue != null)
              {
                onRightToTrue(this);
              }
            }
          oldState = actState;
        }

                Thread.Sleep(threadInterval);
      }
    }

    /// <summary>
    /// The device type.
    /// </summary>
    public override string ConnectorName
    {
      get
      {
        return deviceType;
      }
    }

    /// <summary>
    /// MotorNumber
    /// </summary>
    public int MotorNumber
    {
      get
      {
        return actMotor.ConnectorNumber;
      }
    }
    /// <summary>
    /// MotorName
    /// </summary>
    public string MotorName
    {
      get
      {
        return actMotor.ConnectorName;
      }
    }
    /// <summary>
    /// ConnectorNumberLeft
    /// </summary>
    public int ConNumberLeft
    {
      get
      {
        return leftSensor.ConnectorNumber;
      }
    }
    /// <summary>
    /// ConnectorNameLeft
    /// </summary>
    public string ConNameLeft
    {
      get
      {
        return leftSensor.ConnectorName;
      }
    }
    /// <summary>
    /// ConnectorNumberRight
    /// </summary>
    public int ConNumberRight
    {
      get
      {
        return rightSensor.ConnectorNumber;
      }
    }
    /// <summary>
    /// ConnectorNameRight
    /// </summary>
    public string ConNameRight
    {
      get
      {
        return rightSensor.ConnectorName;
      }
    }

    public bool IsLeft
    {
      get
      {
        return (actState == Dir.Left);
      }
    }
    public bool IsRight
    {
      get
      {
        return (actState == Dir.Right);
      }
    }

    public Dir ActualState
    {
      get
      {
        Dir value;

        // A motor commanded left reports Left only once its left switch is closed. With both
        // switches closed, the left one wins.
        if (actMotor.State == Dir.Left && leftSensor.IsTrue)
        {
          value = Dir.Left;
        }
        else
          if (leftSensor.IsTrue)
          {
            value = Dir.Left;
          }
          else
            if (rightSensor.IsTrue)
            {
              value = Dir.Right;
            }
            else
            {
              value = Dir.Off;
            }

        return value;
      }

    }


    /// <summary>
    /// Start left with speed. Execution returns immediately to caller.
    /// </summary>
    /// <param name="speed">0..512..1023</param>
    public void StartLeft(int speed)
    {
      // actState is set before the motor is commanded. If events run, the loop overwrites it with
      // ActualState.
      actState = Dir.Left;
      actMotor.Go(Dir.Left, speed);
    }

    /// <summary>
    /// Start left with speed 512. Execution returns immediately to caller.
    /// </summary>
    public void StartLeft()
    {
      actState = Dir.Left;
      actMotor.Left();
    }

    /// <summary>
    /// Move left with speed. Execution waits until the device is off.
    /// </summary>
    /// <param name="speed">0..512..1023</param>
    public void MoveLeft(int speed)
    {
      StartLeft(speed);
      WaitForDone();
    }

    /// <summary>
    /// Move left with speed 512. Execution waits until the device is off.
    /// </summary>
    public void MoveLeft()
    {
      StartLeft();
      WaitForDone();
    }

    /// <summary>
    /// Start right with speed. Execution returns immediately to caller.
    /// </summary>
    /// <param name="speed">0..512..1023</param>
    public void StartRight(int speed)
    {
      actState = Dir.Right;
      actMotor.Go(Dir.Right, speed);
    }

    /// <summary>
    /// Start right with speed 512. Execution returns immediately to caller.
    /// </summary>
    public void StartRight()
    {
      actState = Dir.Right;
      actMotor.Right();
    }

    /// <summary>
    /// Move right with speed. Execution waits until the device is off.
    /// </summary>
    /// <param name="speed">0..512..1023</param>
    public void MoveRight(int speed)
    {
      StartRight(speed);
      WaitForDone();
    }

    /// <summary>
    /// Move right with speed 512. Execution waits until the device is off.
    /// </summary>
    public void MoveRight()
    {
      StartRight();
      WaitForDone();
    }

    /// <summary>
    /// Wait until the device is off.
    /// </summary>
    public void WaitForDone()
    {
      // The switch waited on follows the motor's last commanded direction. Any state other than
      // Left, including Off, waits on the right switch.
      if (actMotor.State == Dir.Left)
      {
        leftSensor.WaitForTrue();
        actState = Dir.Left;
      }
      else
      {
        rightSensor.WaitForTrue();
        actState = Dir.Right;
      }

      // The motor is switched off only after the switch closes or the wait returns.
      actMotor.Off();
    }

  } // class Output Limited
  #endregion

  #region Twin Motor
  /// <summary>
  /// Two drive motors on one controller, steered by running them at different directions or speeds.
  /// Uses the fixed connector number 109.
  /// </summary>
  public class TwinMotor : DeviceBase
  {
    Motor leftMotor;
    Motor rightMotor;

    public TwinMotor(FishControl fc, Ctr ctrId, Mot LeftMotor, Mot RightMotor)
      : base(fc, false, (int)ctrId, 109)
    {
      deviceType = "TwinMotor";
      leftMotor = new Motor(fc, ctrId, LeftMotor);
      rightMotor = new Motor(fc, ctrId, RightMotor);
    }

    /// <summary>
    /// No events; all commands are one-shot.
    /// </summary>
    protected override void EventLoop()
    {
    }

    public override string ConnectorName
    {
      get
      {
        return deviceType;
      }
    }

    public void Run(Dir DirLeft, int SpeedLeft, Dir DirRight, int SpeedRight)
    {
      leftMotor.Go(DirLeft, SpeedLeft);
      rightMotor.Go(DirRight, SpeedRight);
    }

    public void Stop()
    {
      leftMotor.Off(); rightMotor.Off();
    }

    public void RunBackward(int SpeedLeft, int SpeedRight)
    {
      leftMotor.Backward(SpeedLeft);
      rightMotor.Backward(SpeedRight);
    }
    public void RunForward(int SpeedLeft, int SpeedRight)
    {
      leftMotor.Forward(SpeedLeft);
      rightMotor.Forward(SpeedRight);
    }

    public void Forward()
    {
      Forward(512);
    }
    public void Forward(int Speed)
    {
      leftMotor.Forward(Speed);
      rightMotor.Forward(Speed);
    }

    public void Backward()
    {
      Backward(512);
    }
    public void Backward(int Speed)
    {
      leftMotor.Backward(Speed);
      rightMotor.Backward(Speed);
    }

    public void Left()
    {
      Left(512);
    }
    /// <summary>
    /// Pivots by stopping the left motor and driving only the right one forward.
    /// </summary>
    public void Left(int Speed)
    {
      leftMotor.Off();
      rightMotor.Forward(Speed);
    }

    public void Right()
    {
      Right(512);
    }
    public void Right(int Speed)
    {
      leftMotor.Forward(Speed);
      rightMotor.Off();
    }

    public void TurnLeft()
    {
      TurnLeft(512);
    }
    /// <summary>
    /// Spins in place by running the motors in opposite directions.
    /// </summary>
    public void TurnLeft(int Speed)
    {
      leftMotor.Backward(Speed);
      rightMotor.Forward(Speed);
    }

    public void TurnRight()
    {
      TurnRight(512);
    }
    public void TurnRight(int Speed)
    {
      leftMotor.Forward(Speed);
      rightMotor.Backward(Speed);
    }
  } // class Twin Motor
  #endregion

} // name space FishFaceTX

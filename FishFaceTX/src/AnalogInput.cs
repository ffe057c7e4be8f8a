using System.Threading;

namespace FishFaceTX
{
  public enum AnalogState { Undef, Low, Normal, High }

  #region Analog Input

  /// <summary>
  /// Analog device. Range 0 .. 5100 mV.
  /// </summary>
  public abstract class AnalogInput : DeviceBase
  {
    /// <summary>
    /// Handler signature shared by the range events and CurrentValue; Value is the reading that
    /// triggered the call.
    /// </summary>
    public delegate void Limit(AnalogInput sender, int Value);

    private Limit onChangedToLow = null;
    private Limit onChangedToHigh = null;
    private Limit onChangedToNormal = null;

    /// <summary>
    /// On changing to low range.
    /// </summary>
    public event Limit ChangedToLow
    {
      add
      {
        onChangedToLow += value;
      }
      remove
      {
        onChangedToLow -= value;
      }
    }
    /// <summary>
    /// On changing to high range.
    /// </summary>
    public event Limit ChangedToHigh
    {
      add
      {
        onChangedToHigh += value;
      }
      remove
      {
        onChangedToHigh -= value;
      }
    }
    /// <summary>
    /// On changing to normal range.
    /// </summary>
    public event Limit ChangedToNormal
    {
      add
      {
        onChangedToNormal += value;
      }
      remove
      {
        onChangedToNormal -= value;
      }
    }

    private Limit onCurrentValue = null;
    /// <summary>
    /// Actual value. Realized by background thread.
    /// </summary>
    public event Limit CurrentValue
    {
      add
      {
        onCurrentValue += value;
      }
      remove
      {
        onCurrentValue -= value;
      }
    }

    private int limitLow;
    private int limitHigh;
    private int actValue;
    private AnalogState oldState;

    /// <summary>
    /// The actual analog value.
    /// </summary>
    public abstract int ActualValue
    {
      get;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="InputName">the concerned input</param>
    public AnalogInput(FishControl fc, Ctr ctrId, Unv InputName)
      : this(fc, false, ctrId, InputName)
    {
    }

    /// <summary>
    /// Constructor with events.
    /// </summary>
    /// <param name="WithEvents">The device is running with events</param>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="InputName">the concerned input</param>
    public AnalogInput(FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName)
      : base(fc, WithEvents, (int)ctrId, (int)InputName)
    {
      // Polls every 44 ms. With the default limits a reading below 0 counts as low and one above
      // 5001 counts as high. A reading of exactly 0 or 5001 falls in no range, so no range event
      // fires for it.
      threadInterval = 44;
      limitLow = 0;
      limitHigh = 5001;
    }

    /// <summary>
    /// The background thread calling events and delegates
    /// </summary>
    protected override void EventLoop()
    {
      // Undef matches no range, so the first reading always raises exactly one range event, unless
      // it sits exactly on a limit.
      oldState = AnalogState.Undef; // forcing change, ChangedTo[Low, High]

      // Runs while NotHalt is false and ESC is not pressed. Once either changes, the loop ends and
      // no further events are raised for this device.
      while (!tx.NotHalt && !tx.IsESC)
      {
        actValue = ActualValue;
        // Each handler is read once, so that one removed meanwhile leaves no null to call.
        Limit handler;
        // Each range event fires only on a transition. oldState remembers the last range reported,
        // so a steady reading raises nothing further.
        if (actValue < limitLow && oldState != AnalogState.Low)
        {
          oldState = AnalogState.Low;
          if ((handler = onChangedToLow) != null)
          {
            handler(this, actValue);
          }
        }
        else
          if (actValue > limitHigh && oldState != AnalogState.High)
          {
            oldState = AnalogState.High;
            if ((handler = onChangedToHigh) != null)
            {
              handler(this, actValue);
            }
          }
          else
            if (actValue < limitHigh && actValue > limitLow && oldState != AnalogState.Normal)
            {
              oldState = AnalogState.Normal;
              if ((handler = onChangedToNormal) != null)
              {
                handler(this, actValue);
              }
            }

        // Raised on every cycle, whether or not the range changed.
        if ((handler = onCurrentValue) != null)
        {
          handler(this, actValue);
        }

        // Also sets the pace of CurrentValue, about 22 calls per second at 44 ms.
        Thread.Sleep(threadInterval);
      }
    }

    /// <summary>
    /// The higher analog limit.
    /// </summary>
    public int LimitHigh
    {
      get
      {
        return limitHigh;
      }
      set
      {
        limitHigh = value;
      }
    }
    /// <summary>
    /// The lower analog limit.
    /// </summary>
    public int LimitLow
    {
      get
      {
        return limitLow;
      }
      set
      {
        limitLow = value;
      }
    }

    /// <summary>
    /// True, if the actual analog value is lower than the lower limit
    /// </summary>
    public bool IsLow
    {
      get
      {
        // Reads the hardware afresh on every access, with no cached value.
        if (ActualValue < limitLow)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
    }
    /// <summary>
    /// True, if the actual analog value is higher than the higher limit
    /// </summary>
    public bool IsHigh
    {
      get
      {
        if (ActualValue > limitHigh)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
    }
    /// <summary>
    /// True, if the actual analog value is between the limits
    /// </summary>
    public bool IsNormal
    {
      get
      {
        // Reads once, so both comparisons test the same sample.
        int val = ActualValue;
        if (val < limitLow || val > limitHigh)
        {
          return false;
        }
        else
        {
          return true;
        }
      }
    }

    /// <summary>
    /// The actual analog value is low or normal or high
    /// </summary>
    public AnalogState ActualRange
    {
      get
      {
        // Each check reads the hardware again, up to three times. Undef can come back only when
        // the reading changes between these reads.
        if (IsLow)
        {
          return AnalogState.Low;
        }
        else if (IsHigh)
        {
          return AnalogState.High;
        }
        else if (IsNormal)
        {
          return AnalogState.Normal;
        }
        else
        {
          return AnalogState.Undef;
        }
      }
    }

    /// <summary>
    /// Execution waits until the actual analog value is lower than the lower limit.
    /// Or runtime has terminated, stopped or ESC pressed.
    /// </summary>
    public void WaitForLow()
    {
      // Returns at once if the runtime is already halted or ESC is pressed, even when the value is
      // not low.
      while (!tx.NotHalt && !tx.IsESC && !IsLow)
      {
                Thread.Sleep(threadInterval);
      }
    }
    /// <summary>
    /// Execution waits until the actual analog value is higher than the higher limit.
    /// Or runtime has terminated, stopped or ESC pressed.
    /// </summary>
    public void WaitForHigh()
    {
      while (!tx.NotHalt && !tx.IsESC && !IsHigh)
      {
                Thread.Sleep(threadInterval);
      }
    }
  } // Analog Input
  #endregion

  #region A10V Analog 0 .. 5100 mV
  /// <summary>
  /// 0 .. 5100 mV. With option: -3750 .. +3750 mV for color sensors
  /// </summary>
  public class A10VInput : AnalogInput
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="InputName">the concerned input</param>
    public A10VInput(FishControl fc, Ctr ctrId, Unv InputName)
      : this(fc, false, ctrId, InputName)
    {
    }

    /// <summary>
    /// Constructor with events.
    /// </summary>
    /// <param name="WithEvents">The device is running with events</param>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="InputName">the concerned input</param>
    public A10VInput(FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName)
      : base(fc, WithEvents, ctrId, InputName)
    {
      deviceType = "A10V";
    }

    /// <summary>
    /// The connector to test voltage.
    /// </summary>
    public override string ConnectorName
    {
      get
      {
        return ((Unv)connectorNumber).ToString();
      }
    }

    /// <summary>
    /// The voltage.
    /// </summary>
        public override int ActualValue
        {
            get
            {
                // Voltage reading from the controller for this connector.
                return tx.GetVoltage((Ctr)controllerNumber, (Unv)connectorNumber);
            }
        }

  } // class A10VInput
  #endregion

  #region Color sensor
  public class ColorSensor : A10VInput
  {
    public ColorSensor(FishControl fc, Ctr ctrId, Unv InputName)
      : this(fc, false, ctrId, InputName)
    {
    }

    public ColorSensor(FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName)
      : base(fc, WithEvents, ctrId, InputName)
    {
    }
  }
  #endregion ColorSensor

  #region A5K Analog 0 .. 5000 mV
  /// <summary>
  /// 0 .. 5100 mV. For resistors (NTC, PHOTORESIST, POTENTIOMETER)
  /// </summary>
  public class A5KInput : AnalogInput
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="InputName">the concerned input</param>
    public A5KInput(FishControl fc, Ctr ctrId, Unv InputName)
      : this(fc, false, ctrId, InputName)
    {
    }

    /// <summary>
    /// Constructor with events.
    /// </summary>
    /// <param name="WithEvents">The device is running with events</param>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="InputName">the concerned input</param>
    public A5KInput(FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName)
      : base(fc, WithEvents, ctrId, InputName)
    {
      deviceType = "A5K";
    }

    /// <summary>
    /// The connector to test voltage.
    /// </summary>
    public override string ConnectorName
    {
      get
      {
        return ((Unv)connectorNumber).ToString();
      }
    }

    /// <summary>
    /// The voltage.
    /// </summary>
        public override int ActualValue
        {
            get
            {
                // Resistance-type analog reading, unlike A10VInput which reads voltage.
                return tx.GetAnalog((Ctr)controllerNumber, (Unv)connectorNumber);
            }
        }

  } // class A5KInput
  #endregion

    #region PhotoResistor
    /// <summary>
    /// PhotoResistor. See <a href="http://www.fishertechnik.de/en/spares/121617">121617</a>
    /// </summary>
    public class PhotoResistor : A5KInput
    {
        public PhotoResistor(FishControl fc, Ctr ctrId, Unv InputName)
            : this(fc, false, ctrId, InputName)
        {
        }

        public PhotoResistor(FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName)
            : base(fc, WithEvents, ctrId, InputName)
        {
          // Same interval as the base default; kept explicit per sensor type.
          threadInterval = 44;
        }
    } // class PhotoResistor
    #endregion

    #region NTC
    /// <summary>
    /// NTC. See <a href="http://www.fishertechnik.de/en/spares/121855">121855</a>
    /// </summary>
    public class NTC : A5KInput
    {
        public NTC(FishControl fc, Ctr ctrId, Unv InputName)
            : this(fc, false, ctrId, InputName)
        {
        }

        public NTC(FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName)
            : base(fc, WithEvents, ctrId, InputName)
        {
          threadInterval = 44;
        }
    } // class NTC
    #endregion

    #region PotentioMeter
    /// <summary>
    /// PotentioMeter
    /// </summary>
    public class PotentioMeter : A5KInput
    {
        public PotentioMeter(FishControl fc, Ctr ctrId, Unv InputName)
            : this(fc, false, ctrId, InputName)
        {
        }

        public PotentioMeter(FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName)
            : base(fc, WithEvents, ctrId, InputName)
        {
          threadInterval = 44;
        }

    } // class PotentioMeter
    #endregion

#region Distance sensor
  /// <summary>
  /// With distance sensor
  /// </summary>
  public class DistanceSensor : AnalogInput
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="InputName">the concerned input</param>
    public DistanceSensor(FishControl fc, Ctr ctrId, Unv InputName)
      : this(fc, false, ctrId, InputName)
    {
    }

    /// <summary>
    /// Constructor with events.
    /// </summary>
    /// <param name="WithEvents">The device is running with events</param>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="InputName">the concerned input</param>
    public DistanceSensor(FishControl fc, bool WithEvents, Ctr ctrId, Unv InputName)
      : base(fc, WithEvents, ctrId, InputName)
    {
      deviceType = "Dist";
    }

    /// <summary>
    /// The connector to test distance.
    /// </summary>
    public override string ConnectorName
    {
      get
      {
        return ((Unv)connectorNumber).ToString();
      }
    }

    /// <summary>
    /// The distance.
    /// </summary>
        public override int ActualValue
        {
            get
            {
                // Distance reading, compared against the same limits as the voltage devices.
                return tx.GetDistance((Ctr)controllerNumber, (Unv)connectorNumber);
            }
        }

  } // class DistanceSensor
  #endregion
} // name space FishFaceTX

using System.Threading;

namespace FishFaceTX
{
  #region Counter Input
  public class CounterInput : DeviceBase
  {
    /// <summary>
    /// Value is the raw counter reading at the time of the call.
    /// </summary>
    public delegate void Counter(CounterInput sender, int Value);

    private Counter onCounter = null;
    /// <summary>
    /// Actual value. Realized by background thread.
    /// </summary>
    public event Counter CurrentValue
    {
      add
      {
        onCounter += value;
      }
      remove
      {
        onCounter -= value;
      }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="CounterName">the concerned counter</param>
    public CounterInput(FishControl fc, Ctr ctrId, Cnt CounterName)
      : this(fc, false, ctrId, CounterName)
    {
    }

    /// <summary>
    /// Constructor with events.
    /// </summary>
    /// <param name="WithEvents">The device is running with events</param>
    /// <param name="ctrId">controller switch 0..4.</param>
    /// <param name="CounterName">the concerned counter</param>
    public CounterInput(FishControl fc, bool WithEvents, Ctr ctrId, Cnt CounterName)
      : base(fc, WithEvents, (int)ctrId, (int)CounterName)
    {
      // Polls every 22 ms, twice as often as the analog devices.
      threadInterval = 22;
      deviceType = "Count";
    }

    /// <summary>
    /// The background thread calling events and delegates
    /// </summary>
    protected override void EventLoop()
    {
      while (!tx.NotHalt && !tx.IsESC)
      {
        // The counter is read only when a handler is attached. The value is delivered on every
        // cycle, not only when it changes.
        if (onCounter != null) onCounter(this, tx.GetCounter((Ctr)controllerNumber, (Cnt)connectorNumber));
        Thread.Sleep(threadInterval);
      }
    }

    /// <summary>
    /// Reset counter
    /// </summary>
    public void ResetCounter()
    {
      // Clears the count on the controller; ActualValue reads it again from the hardware.
      tx.ClearCounter((Ctr)controllerNumber, (Cnt)connectorNumber);
    }

    /// <summary>
    /// The counter connector.
    /// </summary>
    public override string ConnectorName
    {
      get
      {
        return ((Cnt)connectorNumber).ToString();
      }
    }

    /// <summary>
    /// The counter value.
    /// </summary>
        public int ActualValue
        {
            get
            {
                return tx.GetCounter((Ctr)controllerNumber, (Cnt)connectorNumber);
            }
        }

  } // class CounterInput
  #endregion

} // name space FishFaceTX

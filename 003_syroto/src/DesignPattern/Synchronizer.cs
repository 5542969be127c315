/*
 * Calls Synchronize periodically from a System.Threading.Timer callback; by default Synchronize
 * calls the delegate given to the constructor or SetSynchronizeFunction, and a subclass may
 * override it. Each tick stops the timer, runs Synchronize and restarts the timer in a finally
 * block, so runs never overlap and the next run starts one interval after the previous one
 * finished, even if it threw. StopTimer and ContinueTimer need the timer that StartTimer creates.
 */
using syroto.Utils;

using System.Threading;

namespace syroto.DesignPattern
{
  public class Synchronizer
  {
    #region Fields
    private Timer timer;
    private int intervall;
    private Tools.SimpleProcedureDelegate synchronizeFunction = null;
    #endregion

    #region Methods
    /// <summary>
    /// With no delegate set, this does nothing unless a subclass overrides it.
    /// </summary>
    public virtual void Synchronize()
    {
      if (synchronizeFunction != null)
        synchronizeFunction();
    }

    private void ProcessSynchronize(object stateInfo)
    {
      this.StopTimer();
      try
      {
        this.Synchronize();
      }
      finally
      {
        this.ContinueTimer();
      }
    }

    /// <summary>
    /// The first call creates the timer with due time 0, so the first run is immediate; later calls
    /// restart it with a full interval of delay.
    /// </summary>
    public void StartTimer(int intervall)
    {
      this.intervall = intervall;
      if (timer == null)
        timer = new Timer(ProcessSynchronize, null, 0, intervall);
      else
        ContinueTimer();
    }

    /// <summary>
    /// Needs StartTimer to have run first; with no timer, the call on the null field throws
    /// NullReferenceException.
    /// </summary>
    public void StopTimer()
    {
      timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
    }

    private void ContinueTimer()
    {
      timer.Change(intervall, intervall);
    }

    public void SetSynchronizeFunction(Tools.SimpleProcedureDelegate synchronizeFunction)
    {
      this.synchronizeFunction = synchronizeFunction;
    }
    #endregion

    #region Construction/Destruction
    public Synchronizer()
      : base()
    {
    }

    /// <summary>
    /// The timer starts before any delegate is set, so its immediate first tick only does work if a
    /// subclass overrides Synchronize.
    /// </summary>
    public Synchronizer(int intervall)
      : this()
    {
      StartTimer(intervall);
    }

    public Synchronizer(Tools.SimpleProcedureDelegate synchronizeFunction)
      : this()
    {
      SetSynchronizeFunction(synchronizeFunction);
    }

    /// <summary>
    /// The delegate is stored before the timer starts, so the immediate first tick already calls
    /// it.
    /// </summary>
    public Synchronizer(Tools.SimpleProcedureDelegate synchronizeFunction, int intervall)
      : this(synchronizeFunction)
    {
      StartTimer(intervall);
    }
    #endregion
  }
}

/*
 * Runs an Execute implementation repeatedly on its own thread, sleeping between runs. For each
 * concrete T, IntervallExecutor<T> keeps one static executor and its thread, created on the first
 * GetExcecutorThread call and returned unstarted, so the caller must Start it. The loop in
 * ProcessExecute never ends.
 */
using System.Threading;

namespace syroto.DesignPattern
{
  public abstract class BaseExecutor
  {
    internal Thread execThread = null;
    
    public abstract void Execute();
    internal virtual void ProcessExecute()
    {
      this.Execute();
    }
  }

  public abstract class IntervallExecutor<T> : BaseExecutor
    where T : BaseExecutor, new()
  {
    /// <summary>
    /// Static fields exist once per closed generic type, so each T has its own executor and
    /// interval.
    /// </summary>
    private static BaseExecutor executor = null;
    private static int sleepIntervall;

    protected IntervallExecutor()
      : base()
    {
    }

    /// <summary>
    /// The interval is overwritten on every call, even after the thread exists, and the running
    /// loop uses the newest value.
    /// </summary>
    public static System.Threading.Thread GetExcecutorThread(int intervall)
    {
      IntervallExecutor<T>.sleepIntervall = intervall;
      if (executor == null)
      {
        executor = new T();
        executor.execThread = new Thread(executor.ProcessExecute);
      }
      return executor.execThread;
    }

    public static System.Threading.Thread GetExcecutorThread()
    {
      return GetExcecutorThread(1000);
    }

    /// <summary>
    /// The interval is read again on each pass, so a later GetExcecutorThread call changes the
    /// pause after the next Execute.
    /// </summary>
    internal override void ProcessExecute()
    {
      while (true)
      {
        base.ProcessExecute();
        Thread.Sleep(IntervallExecutor<T>.sleepIntervall);
      }
    }
  }
}

/*
 * Checks the DesignPattern types with small local classes. Beobachter records each value it is
 * notified with, Zentrale is a singleton with a private constructor, and Zaehler counts Execute
 * calls in a shared static counter. The tests cover which queue operations notify, notification on
 * a changed value, the single instance, the Synchronizer timer and the repeating executor thread.
 */
using System.Collections.Generic;
using System.Threading;
using syroto.DesignPattern;
using Xunit;

namespace syroto.Tests.Syroto
{
  public class Beobachter : IObserver
  {
    public readonly List<object> Werte = new List<object>();
    public void OnObservableChanged(IObservable observable) { Werte.Add(observable.GetValue()); }
  }

  public class Zentrale : Singleton<Zentrale>
  {
    private Zentrale() { }
  }

  public class Zaehler : IntervallExecutor<Zaehler>
  {
    public static int Aufrufe;
    /// <summary>
    /// The counter is incremented atomically because Execute runs on the executor thread while the
    /// test thread reads it.
    /// </summary>
    public override void Execute() { Interlocked.Increment(ref Aufrufe); }
  }

  public class DesignPatternTests
  {
    [Fact]
    public void ObservableQueueSignalsOnObservableEnqueueAndArrays()
    {
      var beobachter = new Beobachter();
      var queue = new ObservableQueue<string>(beobachter);
      queue.Enqueue("still");
      queue.ObservableEnqueue("A");
      queue.Enqueue(new[] { "B", "C" });
      queue.Enqueue("D", false);

      // Only ObservableEnqueue and the array overload notified, giving two values. Plain Enqueue
      // and Enqueue with false stay silent.
      Assert.Equal(2, beobachter.Werte.Count);
      Assert.Same(queue, beobachter.Werte[0]);
      // Dequeueing joins the items in order, silent ones included, and leaves the queue empty.
      Assert.Equal("stillABCD", queue.DequeueAllAsString());
      Assert.Empty(queue);
      Assert.Empty(queue.DequeueAll());
      queue.RemoveObserver(beobachter);
      queue.ObservableEnqueue("E");
      Assert.Equal(2, beobachter.Werte.Count);
    }

    [Fact]
    public void ObservableNotifiesOnAChangedValue()
    {
      var beobachter = new Beobachter();
      var erste = new List<int>();
      var observable = new Observable<List<int>>(beobachter, erste);
      // Assigning the same list again does not notify. Two distinct empty lists still count as
      // different, so only the switch to zweite is recorded.
      observable.Value = erste;
      var zweite = new List<int>();
      observable.Value = zweite;

      Assert.Equal(new object[] { zweite }, beobachter.Werte);
      Assert.Equal(typeof(List<int>), observable.GetValueType());
    }

    [Fact]
    public void SingletonGivesOneInstanceThroughAPrivateConstructor()
    {
      Assert.NotNull(Zentrale.Instance);
      Assert.Same(Zentrale.Instance, Singleton<Zentrale>.Instance);
    }

    [Fact]
    public void SynchronizerRunsItsFunctionOnItsTimer()
    {
      int runs = 0;
      var twice = new ManualResetEvent(false);
      // The timer period is 50 ms. The event is set on the second run, which shows that the
      // function repeats.
      var synchronizer = new Synchronizer(() => { if (Interlocked.Increment(ref runs) == 2) twice.Set(); }, 50);
      try
      {
        Assert.True(twice.WaitOne(5000));
      }
      finally
      {
        // StopTimer runs in the finally block so the timer stops calling after the test.
        synchronizer.StopTimer();
      }
    }

    [Fact]
    public void IntervallExecutorThreadRunsExecuteRepeatedly()
    {
      // The same thread comes back on a second call. It is made a background thread so it cannot
      // keep the test process alive.
      Thread thread = Zaehler.GetExcecutorThread(10);
      Assert.Same(thread, Zaehler.GetExcecutorThread(10));
      thread.IsBackground = true;
      thread.Start();
      // Polls for up to about five seconds until Execute has run three times.
      for (int i = 0; i < 500 && Volatile.Read(ref Zaehler.Aufrufe) < 3; i++)
        Thread.Sleep(10);
      Assert.True(Volatile.Read(ref Zaehler.Aufrufe) >= 3);
    }
  }
}

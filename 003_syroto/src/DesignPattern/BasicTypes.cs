/*
 * Provides two observer-pattern containers and a lazily built singleton base. ObservableQueue<T>
 * is a Queue<T> that calls OnObservableChanged(this) on each registered observer after its
 * signalling enqueue methods. Observable<T> holds one value and tells its observers when a
 * different reference is assigned. Singleton<T> creates its single instance by reflection inside a
 * nested class, so creation waits until Instance is first read; DemoSingletonController shows this
 * with a message box from its private constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace syroto.DesignPattern
{
  #region ObservableQueue
  /// <summary>
  /// The base Queue&lt;T&gt;.Enqueue and Dequeue are still callable and notify nobody; only
  /// ObservableEnqueue, Enqueue(item, true), Enqueue(T[]) and Signal reach the observers.
  /// </summary>
  public class ObservableQueue<T> : Queue<T>, IObservable
  {
    #region Construction/Destruction
    public ObservableQueue()
      : base()
    {
    }
    public ObservableQueue(int capacity)
      : base(capacity)
    {
    }
    public ObservableQueue(IEnumerable<T> collection)
      : base(collection)
    {
    }
    public ObservableQueue(IObserver observer)
      : this()
    {
      this.AddObserver(observer);
    }
    public ObservableQueue(int capacity, IObserver observer)
      : this(capacity)
    {
      this.AddObserver(observer);
    }
    public ObservableQueue(IEnumerable<T> collection, IObserver observer)
      : this(collection)
    {
      this.AddObserver(observer);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Field initializers run before any constructor body, so the observer-taking constructors can
    /// already add to this list.
    /// </summary>
    private List<IObserver> observers = new List<IObserver>();

    public void AddObserver(IObserver observer)
    {
      observers.Add(observer);
    }

    public void RemoveObserver(IObserver observer)
    {
      observers.Remove(observer);
    }

    /// <summary>
    /// Returns the queue itself, not an element, so an observer reads the contents through it.
    /// </summary>
    public object GetValue()
    {
      return this;
    }

    /// <summary>
    /// Items are joined with no separator, so a queue holding 1, 2, 3 yields "123" and is left
    /// empty; an empty queue yields "".
    /// </summary>
    public virtual string DequeueAllAsString()
    {
      return this.DequeueAll().Aggregate("",(a,e) => a + e.ToString());
    }
    #endregion

    #region Queue operations
    /// <summary>
    /// The lock covers only the enqueue; observers are called after it is released.
    /// </summary>
    public void ObservableEnqueue(T item)
    {
      lock(this)
        this.Enqueue(item);
      Signal();
    }

    /// <summary>
    /// Here the observers run while the lock is held; because the lock is reentrant on the same
    /// thread, an observer may still call DequeueAll from OnObservableChanged.
    /// </summary>
    public void Enqueue(T item, Boolean doSignal)
    {
      lock(this)
      {
        this.Enqueue(item);
        if(doSignal)
          Signal();
      }
    }

    public void Signal()
    {
      foreach (IObserver observer in observers)
        observer.OnObservableChanged(this);
    }

    /// <summary>
    /// All items go in under one lock and observers get one notification afterwards, also for an
    /// empty array.
    /// </summary>
    public void Enqueue(T[] values)
    {
      lock(this)
      {
        foreach (var value in values)
          this.Enqueue(value);
      }
      this.Signal();
    }

    /// <summary>
    /// The array is sized from Count under the same lock that drains the queue, so no other locked
    /// call can add or remove items in between; an empty queue gives an empty array.
    /// </summary>
    public T[] DequeueAll()
    {
      lock(this)
      {
        T[] allElements = new T[this.Count];
        int index = 0;
        while (this.Count > 0)
        {
          T item = this.Dequeue();
          allElements[index] = item;
          index++;
        }
        return allElements;
      }
    }
    #endregion
  }
  #endregion

  #region Observable
  public class Observable<T> : IObservable
  {
    #region Construction/Destruction
    public Observable(T value)
      : base()
    {
      this.Value = value;
    }
    /// <summary>
    /// Value is assigned before the observer is added, so this observer is not told about the
    /// initial value.
    /// </summary>
    public Observable(IObserver observer, T value)
      : this(value)
    {
      this.AddObserver(observer);
    }
    #endregion

    #region Fields
    private T value;
    #endregion

    #region Properties
    public T Value
    {
      get { return this.value; }
      set 
      {
        // Reference comparison: assigning the same object again notifies nobody, while an equal
        // but distinct object does; value types are boxed separately for the call, so every
        // assignment of a value type notifies.
        if (!Object.ReferenceEquals(value, this.value))
        {
          this.value = value;
          foreach (IObserver observer in observers)
            observer.OnObservableChanged(this);
        }
      }
    }
    #endregion

    #region Methods
    private List<IObserver> observers = new List<IObserver>();

    public void AddObserver(IObserver observer)
    {
      observers.Add(observer);
    }

    public void RemoveObserver(IObserver observer)
    {
      observers.Remove(observer);
    }

    public object GetValue()
    {
      return this.Value;
    }

    /// <summary>
    /// Returns the declared T, not the runtime type of the current Value.
    /// </summary>
    public Type GetValueType()
    {
      return typeof(T);
    }

    #endregion
  }
  #endregion

  #region Singleton<T>
  public class Singleton<T> where T : class
  {
    public static T Instance
    {
      get
      {
        return SingletonCreator.instance;
      }
    }

    private class SingletonCreator
    {
      /// <summary>
      /// An explicit static constructor keeps the runtime from initializing instance early, so T is
      /// built on the first read of Instance; type initialization runs once, giving one instance.
      /// </summary>
      static SingletonCreator() { }

      /// <summary>
      /// The binding flags find only a non-public parameterless constructor, so T must declare one,
      /// as DemoSingletonController does.
      /// </summary>
      internal static readonly T instance =
        typeof(T).InvokeMember(typeof(T).Name,
        System.Reflection.BindingFlags.Instance |
        System.Reflection.BindingFlags.NonPublic |
        System.Reflection.BindingFlags.CreateInstance,
        null, null, null) as T;
    }
  }
  #endregion

  #region Try/Test
  public class DemoSingletonController : Singleton<DemoSingletonController>
  {
    private DemoSingletonController()
    {
      System.Windows.Forms.MessageBox.Show("DemoSingletonController instanziert!");
    }

    public static void Test()
    {
      // The first call shows the message box; later calls return the same instance without
      // building it again.
      var test = Singleton<DemoSingletonController>.Instance;
    }
  }
  #endregion
}

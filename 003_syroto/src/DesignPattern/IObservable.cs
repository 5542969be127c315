using System;

namespace syroto.DesignPattern
{
    /// <summary>
    /// Base interface for the observer pattern.
    /// </summary>
    public interface IObservable
    {
        /// <summary>
        /// The current value that observers read after they are notified.
        /// </summary>
        object GetValue();
    }
}

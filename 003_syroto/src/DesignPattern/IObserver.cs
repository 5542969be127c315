using System;

namespace syroto.DesignPattern
{
    /// <summary>
    /// Base interface for the observer pattern.
    /// </summary>
    public interface IObserver
    {
        /// <summary>
        /// Called with the observable whose value changed, so one observer can watch several
        /// sources.
        /// </summary>
        void OnObservableChanged( IObservable observable );
    }
}

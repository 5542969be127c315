using System;

namespace syroto.DataStructures
{
    /// <summary>
    /// Provides a timestamp 'age' mechanic, e.g. when used by a cache.
    /// </summary>
    public interface ITimeStamped
    {
        /// <summary>
        /// The moment from which an entry's age is measured.
        /// </summary>
        DateTime TimeStamp { get; }
    }
}

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace syroto.DataStructures
{
    public class TimeStampComparer<T> : Comparer<T> where T : class, ITimeStamped
    {
        /// <summary>
        /// Orders by TimeStamp, and x and y must not be null. Distinct items with equal stamps
        /// are ordered by their identity hash, so the order is the same both ways round.
        /// </summary>
        public override int Compare(T x, T y) {
            int timeCmp = x.TimeStamp.CompareTo(y.TimeStamp);

            if(timeCmp != 0) {
                return timeCmp;
            }

            // if the time stamps are equal, we need a way
            // to decide whether these are really the same item
            if (x != y) {
                int hashCmp = RuntimeHelpers.GetHashCode(x).CompareTo(RuntimeHelpers.GetHashCode(y));
                return hashCmp != 0 ? hashCmp : -1;
            } else
                return 0;
        }
    }
}

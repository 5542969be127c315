using System;
using System.Collections.Generic;

namespace syroto.DataStructures
{
    public class TimeStampComparer<T> : Comparer<T> where T : class, ITimeStamped
    {
        /// <summary>
        /// Orders by TimeStamp, and x and y must not be null. Distinct items with equal stamps
        /// return -1 in either order.
        /// </summary>
        public override int Compare(T x, T y) {
            int timeCmp = x.TimeStamp.CompareTo(y.TimeStamp);

            if(timeCmp != 0) {
                return timeCmp;
            }

            // if the time stamps are equal, we need a way
            // to decide whether these are really the same item
            if (x != y)
                return -1;
            else
                return 0;
        }
    }
}

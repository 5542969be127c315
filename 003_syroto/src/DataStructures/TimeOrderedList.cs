/*
 * List kept in TimeStamp order through TimeStampComparer, with binary-search insertion and removal
 * at either end.
 */
using System.Collections.Generic;

namespace syroto.DataStructures
{
    public class TimeOrderedList<T> : List<T> where T : class, ITimeStamped {

        /// <summary>
        /// When nothing compares equal, BinarySearch returns the bitwise complement of the
        /// insertion point, so ~position keeps the order. TimeStampComparer returns 0 only for the
        /// same instance, so only a second insert of the same object is skipped. The order holds
        /// only while items come in through this Insert; base members such as Add can break it.
        /// </summary>
        public new void Insert(T item) {
            int position = Search(item);

            if (position < 0) {
                base.Insert(~position, item);
            } else {
                // do nothing if element already exists
                return;
            }
        }

        /// <summary>
        /// Takes the latest item off the end, or gives null when the list is empty; RemoveFirst
        /// does the same for the earliest item.
        /// </summary>
        public T RemoveLast() {
            if (this.Count > 0) {
                T item = this[Count - 1];
                RemoveAt(this.Count - 1);
                return item;
            } else {
                return null;
            }
        }

        public T RemoveFirst() {
            if (this.Count > 0) {
                T item = this[0];
                RemoveAt(0);
                return item;
            } else {
                return null;
            }
        }

        public virtual int Search(T item) {
            return BinarySearch(item, new TimeStampComparer<T>());
        }
    }
}

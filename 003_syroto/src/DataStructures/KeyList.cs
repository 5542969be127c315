/*
 * String dictionary whose Add(key) stores each key as its own value.
 */
using System.Collections.Specialized;

namespace syroto.DataStructures
{
    public class KeyList : StringDictionary {

        public void Add(string key) {
            base.Add(key, key);
        }
    }
}

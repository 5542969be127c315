/*
 * Base for enum-like classes whose values are public static fields of NamedConstant subclasses.
 * Each constructor call gives the new instance a running Index for its concrete type. The static
 * lookups read the type's public static fields by reflection once, cache them by field name and
 * return them by name, by index or as a list. Name maps an instance back to its field name through
 * that cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;

namespace syroto.DataStructures
{
    public class NamedConstant
    {
        public string Name
        {
            get
            {
                Dictionary<string, NamedConstant> nameValueMap = GetInstances(this.GetType());
                try
                {
                    // == on object compares references, so a field matches only when its Value is
                    // the very same object as this instance's; an equal number boxed separately
                    // does not match. With no match, First throws and "<unknown>" is returned.
                    return nameValueMap.Where(kvp => kvp.Value.Value == this.Value).First().Key;
                }
                catch (Exception)
                {
                    return "<unknown>";
                }
            }
        }
        public object Value { get; private set; }
        public int Index { get; private set; }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        /// <summary>
        /// Counters are kept per runtime type, so each subclass counts from 0 on its own: the first
        /// instance built gets Index 0, the next 1, in construction order.
        /// </summary>
        private static Dictionary<Type, int> indexCounters = new Dictionary<Type, int>();

        protected NamedConstant(object value)
        {
            Value = value;
            if (!indexCounters.ContainsKey(this.GetType()))
            {
                indexCounters.Add(this.GetType(), 0);
            }
            this.Index = indexCounters[this.GetType()];
            indexCounters[this.GetType()]++;
        }

        private static Dictionary<Type, Dictionary<string, NamedConstant>> instanceLists;

        /// <summary>
        /// Each public static field of the type is cast to NamedConstant, so a field of any other
        /// type makes the cast throw. The result is cached per type on the first call, and later
        /// calls return that same dictionary.
        /// </summary>
        private static Dictionary<string, NamedConstant> GetInstances(Type type)
        {
            if (instanceLists == null)
            {
                instanceLists = new Dictionary<Type, Dictionary<string, NamedConstant>>();
            }
            Dictionary<string, NamedConstant> items;
            if (!instanceLists.TryGetValue(type, out items))
            {
                items = new Dictionary<string, NamedConstant>();
                FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
                foreach (FieldInfo fi in fields)
                {
                    items.Add(fi.Name, (NamedConstant)fi.GetValue(null));
                }
                instanceLists.Add(type, items);
            }
            return items;
        }

        public static Dictionary<string, NamedConstant> GetInstances<T>() where T : NamedConstant
        {
            return GetInstances(typeof(T));
        }

        protected static ICollection GetCollection<T>() where T : NamedConstant
        {
            return GetInstances<T>().Values;
        }

        public static IList GetList<T>() where T : NamedConstant {
            return GetInstances<T>().Values.ToList<NamedConstant>();
        }

        public static T Get<T>(string name) where T : NamedConstant
        {
            Dictionary<string, NamedConstant> values = GetInstances<T>();
            NamedConstant result;
            if (!values.TryGetValue(name, out result)) {
                // An unknown name gives null, while the index lookup below throws instead.
                return null;
            }
            return (T)result;
        }

        public static T Get<T>(int index) where T : NamedConstant
        {
            // Scans all cached instances of the type for the matching Index.
            IEnumerable<NamedConstant> res = GetInstances<T>().Values.Where(nc => nc.Index == index);
            if (res.Count() == 0)
            {
                throw new Exception(String.Format("{0}.Get: index ({1}) out of bounds", typeof(T), index));
            }
            return (T)res.First();
        }
    }
}

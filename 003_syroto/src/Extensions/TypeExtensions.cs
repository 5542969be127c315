using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using syroto.Utils;

namespace syroto.Extensions
{
  public static class TypeExtensions
  {
    /// <summary>
    /// The public instance properties and fields of the type, properties first.
    /// </summary>
    public static IEnumerable<MemberInfo> GetPropertiesAndFields(this Type type)
    {
      return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>()
        .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance));
    }

    /// <summary>
    /// The properties and fields of the type and of all its derived classes in mapDerivedClasses.
    /// </summary>
    public static IEnumerable<MemberInfo> GetAllPropertiesAndFields(this Type type, Dictionary<Type, IEnumerable<Type>> mapDerivedClasses)
    {
      var derivedClasses = new List<Type>();
      Tools.RetrieveDerivedClasses(type, derivedClasses, mapDerivedClasses);
      return type.GetPropertiesAndFields().Concat(derivedClasses.SelectMany(t => t.GetPropertiesAndFields()));
    }
  }
}

/*
 * Writes an object graph to CommonLogger, one line per member, with nested objects and collection
 * items indented further. LogObject is the recursive worker and the public Log overloads start it
 * with an empty parent list and an optional set of member names to skip. GetNestedMemberValue
 * forwards to Tools.GetMemberValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using syroto.Logging;
using syroto.Utils;

namespace syroto.Extensions
{
  public static class ObjectExtensions
  {
    #region Object logging
    /// <summary>
    /// Writes obj and its members recursively, indenting two spaces per level. The order of checks
    /// matters, because later branches rely on earlier ones having returned. parents holds the
    /// objects and collections above obj.
    /// </summary>
    private static void LogObject(String prefix, MemberInfo sourceMember, List<Object> parents,
                                  Object obj, Dictionary<String, String> exclusionList)
    {
      // Exclusion is by member name at every depth; collection items have no source member and are
      // never excluded.
      if (sourceMember != null)
        if (exclusionList != null)
          if (exclusionList.ContainsKey(sourceMember.Name))
            return;
      if (obj == null)
      {
        if (sourceMember != null)
          CommonLogger.Log("{0}{1}: null", prefix, sourceMember.Name);
        else
          CommonLogger.Log("{0}Value: null", prefix);
        return;
      }
      Type objType = obj.GetType();
      // Type objects at runtime are of the internal RuntimeType class, so comparing with
      // typeof(Type) alone would not catch them.
      if ((objType == typeof(Type)) || (objType.Name == "RuntimeType"))
      {
        if (sourceMember != null)
          CommonLogger.Log("{0}{1}: {2}", prefix, sourceMember.Name, ((Type)obj).Name);
        else
          CommonLogger.Log("{0}Value: {1}", prefix, ((Type)obj).Name);
        return;
      }
      // KeyValuePair is a value type but has Key and Value members, so it is kept out of the
      // value-type branch and logged member by member.
      Boolean containerItem = objType.Name == "KeyValuePair`2";
      if (objType.IsValueType && !containerItem)
      {
        if (sourceMember != null)
          CommonLogger.Log("{0}{1}: {2}", prefix, sourceMember.Name, obj.ToString());
        else
          CommonLogger.Log("{0}Value: {1}", prefix, obj.ToString());
        return;
      }
      // String is tested before the IEnumerable branch; otherwise, as an IEnumerable of chars, it
      // would be logged one character per line.
      if (objType == typeof(String))
      {
        if (sourceMember != null)
          CommonLogger.Log("{0}{1}: {2}", prefix, sourceMember.Name, obj.ToString());
        else
          CommonLogger.Log("{0}Value: {1}", prefix, obj.ToString());
        return;
      }
      if (objType.GetInterfaces().Contains(typeof(System.Collections.IEnumerable)))
      {
        if (sourceMember != null)
          CommonLogger.Log("{0}{1}:", prefix, sourceMember.Name);
        else
          CommonLogger.Log("{0}Values:", prefix);
        // Each item gets its own copy of the parent list with the collection added, so sibling
        // items do not see each other as parents.
        foreach (object collItem in (System.Collections.IEnumerable)obj)
          LogObject(prefix + "  ", null, new List<Object>(parents) { obj }, collItem, exclusionList);
        return;
      }
      if ((objType.IsClass && objType != typeof(String)) || containerItem)
      {
        if (sourceMember != null)
          CommonLogger.Log("{0}{1}:", prefix, sourceMember.Name);
        else
          CommonLogger.Log("{0}[{1}]:", prefix, objType.Name);

        var subMembers = objType.GetPropertiesAndFields();
        foreach (MemberInfo subMember in subMembers)
        {
          // A property getter that throws yields "" here, which is then logged as a string.
          object subObj = subMember.GetMemberValue(obj);
          // The object itself and all above it are compared, by reference; null members are
          // logged as null.
          if (subObj != null && (subObj == obj || parents.Any(p => p == subObj)))
            CommonLogger.Log("{0}  {1}: (back reference)", prefix, subMember.Name);
          else
            LogObject(prefix + "  ", subMember, new List<Object>(parents) { obj }, subObj, exclusionList);
        }
      }
    }

    public static void Log(this Object obj)
    { LogObject("", null, new List<Object>(), obj, null); }

    public static void Log(this Object obj, String text)
    { 
      CommonLogger.Log(text);
      // The two-space prefix indents the dump under the heading text.
      LogObject("  ", null, new List<Object>(), obj, null);
    }

    public static void Log(this Object obj, String[] exclusions)
    {
      // Dictionary.Add throws ArgumentException if the same name is given twice.
      Dictionary<String, String> exclusionList = new Dictionary<String, String>();
      foreach (String exclusion in exclusions)
        exclusionList.Add(exclusion, exclusion);
      LogObject("", null, new List<Object>(), obj, exclusionList);
    }
    #endregion

    public static Object GetNestedMemberValue(this Object obj, String memberName)
    {
      return Tools.GetMemberValue(obj, memberName);
    }
  }
}

/*
 * Reads the type or the value of a field or property through one MemberInfo; any other member kind
 * throws.
 */
using System;
using System.Reflection;

namespace syroto.Extensions
{
  public static class MemberInfoExtensions
  {
    public static Type GetMemberType(this MemberInfo memberInfo)
    {
      if (memberInfo.MemberType == MemberTypes.Field)
        return ((FieldInfo)memberInfo).FieldType;
      if (memberInfo.MemberType == MemberTypes.Property)
        return ((PropertyInfo)memberInfo).PropertyType;
      throw new Exception("GetMemberType failed: unallowed kind of memberInfo");
    }

    /// <summary>
    /// Field reads are not guarded, but any exception from a property getter, such as one needing
    /// index arguments, is replaced by an empty string.
    /// </summary>
    public static Object GetMemberValue(this MemberInfo memberInfo, Object obj)
    {
      if (memberInfo.MemberType == MemberTypes.Field)
        return ((FieldInfo)memberInfo).GetValue(obj);
      if (memberInfo.MemberType == MemberTypes.Property)
      {
        Object resValue = null;
        try
        {
          resValue = ((PropertyInfo)memberInfo).GetValue(obj, null);
        }
        catch
        { resValue = ""; }
        return resValue;
      }
      throw new Exception("GetMemberValue failed: unallowed kind of memberInfo");
    }
  }
}

/*
 * Lets enum members carry an optional text through StringValueAttribute, which
 * StringEnum.GetStringValue reads by reflection, and adds an In membership test for enum values.
 */
using System;
using System.Linq;

namespace syroto.Extensions
{
  #region EnumExtensions
  public static class EnumExtensions
  {
    #region Methods
    public static String StringValue(this Enum enumItem)
    {
      return StringEnum.GetStringValue(enumItem);
    }

    /// <summary>
    /// Enum equality compares both type and value, so a member of another enum with the same number
    /// does not match.
    /// </summary>
    public static Boolean In(this Enum value, params Enum[] values)
    {
      return values.Contains(value);
    }
    #endregion
  }
  #endregion

  #region StringEnum
  public class StringValueAttribute : Attribute
  {
    #region Construction/Destruction
    private string _value;

    public StringValueAttribute(string value) 
    {
      _value = value;
    }
    #endregion

    #region Properties
    public string Value
    {
      get { return _value; }
    }
    #endregion
  }

  public static class StringEnum
  {
    /// <summary>
    /// The text of the StringValueAttribute on the enum member, or null when it has none.
    /// </summary>
    public static string GetStringValue(Enum value)
    {
      // A value that is not a single named member, such as combined flags or an undefined number,
      // has no field of that name, so null is returned.
      var field = value.GetType().GetField(value.ToString());
      var attributes = field == null ? null : (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
      return attributes != null && attributes.Length > 0 ? attributes[0].Value : null;
    }
  }
  #endregion
}

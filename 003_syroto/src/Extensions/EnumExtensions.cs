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
    /// Enum.Equals also compares the enum type, so equal numbers from different enums don't match.
    /// </summary>
    public static Boolean In(this Enum value, params Enum[] values)
    {
      return values.Contains(value);
    }
    #endregion
  }
  #endregion

  #region StringEnum
  /// <summary>
  /// Holds a fixed text for the member it is applied to.
  /// </summary>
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
  #endregion
}

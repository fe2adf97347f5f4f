/*
 * Converts between enum values and display strings by position. The strings come from a
 * comma-separated string resource in ReferenceDictionary, keyed by EnumType's full name. The
 * resource is split on the first read of AvailableValues and then kept. Convert finds the value's
 * index among Enum.GetValues and returns the string at that index, and ConvertBack does the
 * reverse. Both return UnsetValue until EnumType and ReferenceDictionary are both set. They throw
 * if the key is missing or if the string count differs from the enum's member count.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WPFCustomControls.Converters {

  /// <summary>
  /// Takes an enum value and a resource string and converts between them.
  /// </summary>
  [ValueConversion(typeof(Enum), typeof(string))]
  public class EnumConverter : IValueConverter {
    /// <summary>
    /// The type of the enumeration
    /// </summary>
    public Type EnumType { get; set; }
    /// <summary>
    /// The resource that is the key to the list of available values.
    /// </summary>
    public ResourceDictionary ReferenceDictionary {
      get {
        return mReferenceDictionary;
      }
      set {
        if (value == mReferenceDictionary) {
          return;
        }
        mReferenceDictionary = value;
      }
    }
    
    /// <summary>
    /// Convert from enum to string -- generating the string if necessary
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      if (!CheckPreconditions()) {
        return DependencyProperty.UnsetValue;
      }
      Array values = Enum.GetValues(EnumType);
      CheckArrayLength(values);
      // Pairing is by position: if GetValues yields A, B, C and the resource is "x,y,z", then B is
      // at index 1 and converts to "y".
      return AvailableValues[Array.IndexOf(values, value)];
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      if (!CheckPreconditions()) {
        return DependencyProperty.UnsetValue;
      }
      Array values = Enum.GetValues(EnumType);
      CheckArrayLength(values);
      // This reverses the lookup: "y" is found at index 1 of the split strings and yields the enum
      // value at index 1.
      return values.GetValue(Array.IndexOf<object>(AvailableValues, value));
    }

    private void CheckArrayLength(Array enumValues) {
      if (AvailableValues.Length != enumValues.Length) {
        throw new Exception("The number of values does not match the enum length for class " + EnumType.Name);
      }
    }

    private string[] mAvailableValues;
    private ResourceDictionary mReferenceDictionary;

    public string[] AvailableValues {
      get {
        if (mAvailableValues == null) {
          GenerateAvailableValues();
        }
        return mAvailableValues;
      }
      set {
        mAvailableValues = value;
      }
    }

    private void GenerateAvailableValues() {
      if (!CheckPreconditions()) {
        return;
      }
      var text = (string) ReferenceDictionary[GetLookupKey()];
      // Split uses commas only, so any spaces after a comma stay in the strings: "x, y" gives "x"
      // and " y".
      mAvailableValues = text.Split(',');
    }

    private bool CheckPreconditions() {
      if (null == ReferenceDictionary || null == EnumType) {
        return false;
      }
      if (!ReferenceDictionary.Contains(GetLookupKey())) {
        throw new Exception("The reference dictionary does not contain a value with the key " + GetLookupKey());
      }
      return true;
    }

    private string GetLookupKey() {
      return (null != EnumType) ? EnumType.FullName : null;
    }
  }
}

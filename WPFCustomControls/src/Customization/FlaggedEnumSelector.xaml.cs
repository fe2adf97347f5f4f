using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CSharpUtilities;

namespace WPFCustomControls.Customization {
  /// <summary>
  /// Interaction logic for FlaggedEnumSelector.xaml
  /// </summary>
  public partial class FlaggedEnumSelector : UserControl {
    /// <summary>
    /// Value holds the combined flags; a change re-derives the ticked entries and the closed box
    /// title.
    /// </summary>
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value", typeof(Enum),
            typeof(FlaggedEnumSelector), new FrameworkPropertyMetadata(null, OnValueChanged));
    /// <summary>
    /// Comma-separated display names, one per enum member in declaration order, including the zero
    /// or default member, which is later removed from the list.
    /// </summary>
    public static readonly DependencyProperty EnumValueListProperty =
        DependencyProperty.Register("EnumValueList", typeof(string),
            typeof(FlaggedEnumSelector), new FrameworkPropertyMetadata(null, OnEnumValueListChanged));

    /// <summary>
    /// Items stays null until a Value is known; ArrangeComboContents fills it only once.
    /// </summary>
    public static readonly DependencyProperty ItemsProperty =
      DependencyProperty.Register("Items", typeof(ReadOnlyCollection<EnumSelectionEntry>),
          typeof(FlaggedEnumSelector), new FrameworkPropertyMetadata(null, OnItemsChanged));

    public static readonly DependencyProperty ComboTitleProperty =
      DependencyProperty.Register("ComboTitle", typeof(string),
          typeof(FlaggedEnumSelector), new FrameworkPropertyMetadata(string.Empty));

    /// <summary>
    /// Matches the ", " that Enum.ToString puts between flag names, so "Read, Write" splits into
    /// "Read" and "Write".
    /// </summary>
    private static readonly string[] CommaSeparatorForEnumValues = { ", " };

    private static void OnValueChanged(object sender, DependencyPropertyChangedEventArgs args) {
      FlaggedEnumSelector selector = (FlaggedEnumSelector) sender;
      selector.OnValueChanged(args);
    }

    private static void OnEnumValueListChanged(object sender, DependencyPropertyChangedEventArgs args) {
      FlaggedEnumSelector selector = (FlaggedEnumSelector)sender;
      selector.OnEnumValueListChanged(args);
    }

    private static void OnItemsChanged(object sender, DependencyPropertyChangedEventArgs args) {
      FlaggedEnumSelector selector = (FlaggedEnumSelector)sender;
      selector.OnItemsChanged(args);
    }

    public FlaggedEnumSelector() {
        InitializeComponent();
        mComboBox.SelectionChanged += HandleSelectionChanged;
        RootGrid.DataContext = this;
    }

    private void HandleSelectionChanged(object sender, SelectionChangedEventArgs e) {
        AdjustComboTitle();
    }

    private ReadOnlyCollection<EnumSelectionEntry> Items {
      get {
        return (ReadOnlyCollection<EnumSelectionEntry>) GetValue(ItemsProperty);
      }
      set {
        SetValue(ItemsProperty, value);
      }
    }

    public event DependencyPropertyChangedEventHandler ItemsChanged;
    protected virtual void OnItemsChanged(DependencyPropertyChangedEventArgs args){
        DelegateCaller.Call(ItemsChanged, this, args);
    }

    public Enum Value {
      get {
        return (Enum) GetValue(ValueProperty);
      }
      set {
        SetValue(ValueProperty, value);
      }
    }

    public string ComboTitle {
      get {
        return (string) GetValue(ComboTitleProperty);
      }
      set {
        SetValue(ComboTitleProperty, value);
      }
    }

    public event DependencyPropertyChangedEventHandler SelectedEnumChanged;
    protected virtual void OnValueChanged(DependencyPropertyChangedEventArgs args){
        DelegateCaller.Call(SelectedEnumChanged, this, args);
        ArrangeComboContents();
        AdjustComboTitle();
    }

    /// <summary>
    /// The checkbox ignores hit testing, so this handler is the only way a click toggles an entry;
    /// toggling raises IsCheckedChanged, which rebuilds Value.
    /// </summary>
    private void HandleMouseUpOnComboItem(object sender, MouseEventArgs args) {
      var entry = (EnumSelectionEntry)((FrameworkElement)sender).DataContext;
      entry.IsChecked = !entry.IsChecked;
    }

    /// <summary>
    /// This property works in conjunction with the list of items that are brought in for
    /// selection -- when those are set, this value will be the set of VISIBLE names
    /// </summary>
    public string EnumValueList {
      get {
        return (string)GetValue(EnumValueListProperty);
      }
      set {
        SetValue(EnumValueListProperty, value);
      }
    }

    public event DependencyPropertyChangedEventHandler EnumValueListChanged;
    protected virtual void OnEnumValueListChanged(DependencyPropertyChangedEventArgs args){
      DelegateCaller.Call(EnumValueListChanged, this, args);
      SetComboContents();
    }

    /// <summary>
    /// The names pair with the enum's members, so a list set before Value waits for it and is
    /// read when the entries are first built.
    /// </summary>
    private void SetComboContents() {
      if (EnumValueList != null && Value != null) {
        GenerateAvailableValues(EnumValueList.Split(','));
        Items = new ReadOnlyCollection<EnumSelectionEntry>(AvailableValues);
      }
      ArrangeComboContents();
      if (Items != null) {
        AdjustComboTitle();
      }
    }

    /// <summary>
    /// Items is built only while null; after that a Value change re-ticks the entries.
    /// </summary>
    private void ArrangeComboContents() {
      if (Value != null) {
        EnumType = Value.GetType();
      }
      if (Items == null && Value != null) {
        var values = AvailableValues;
        if (values != null) {
          SetupValues(values);
          Items = new ReadOnlyCollection<EnumSelectionEntry>(values);
        }
      } else if (Value != null) {
        SetupValues(AvailableValues);
      }
    }

    /// <summary>
    /// Ticks each entry from Value and hooks it to EnumChanged once; an entry is unhooked while it
    /// is ticked, so ticking from Value does not write Value back.
    /// </summary>
    private void SetupValues(EnumSelectionEntry[] values) {
        // A value with no named flags, such as the zero member, yields no matching names and
        // leaves every entry unticked.
        var items = Value.ToString().Split(CommaSeparatorForEnumValues, StringSplitOptions.RemoveEmptyEntries);
        foreach (var entry in values) {
            entry.IsCheckedChanged -= EnumChanged;
            entry.IsChecked = items.Contains(entry.EnumRootValue);
            entry.IsCheckedChanged += EnumChanged;
        }
    }

    private Enum DefaultValue { get; set; }
    private string DefaultValueText { get; set; }

    /// <summary>
    /// Rebuilds the flag text in entry order, for example "Read, Write", and parses it back; with
    /// nothing ticked Value falls back to the zero or first member.
    /// </summary>
    private void EnumChanged(object sender, EventArgs args) {
        var value = string.Empty;
        foreach (var entry in AvailableValues) {
            if (entry.IsChecked && value != string.Empty) {
                value += ", ";
                value += entry.EnumRootValue;
            } else if (entry.IsChecked && value == string.Empty) {
                value += entry.EnumRootValue;
            }
        }
        if (!string.IsNullOrEmpty(value)) {
            // Enum.Parse throws if an entry's root name is not a member of EnumType.
            Value = (Enum)Enum.Parse(EnumType, value);
            return;
        } 
        Value = DefaultValue;
    }

    /// <summary>
    /// Shows the display names of ticked entries joined by " | ", for example "Read | Write"; with
    /// none ticked it shows the default member's text.
    /// </summary>
    private void AdjustComboTitle() {
      string result = string.Empty;
      foreach (var selectionEntry in AvailableValues) {
        if (selectionEntry.IsChecked && result != string.Empty) {
          result += " | ";
          result += selectionEntry.EnumText;
        }
        else if (selectionEntry.IsChecked && result == string.Empty) {
          result += selectionEntry.EnumText;
        }
      }
      ComboTitle = (result != string.Empty) ? result : DefaultValueText;
    }

    internal class EnumSelectionEntry: DependencyObject{
        internal static readonly DependencyProperty IsCheckedProperty
            = DependencyProperty.Register(
                "IsChecked",
                typeof (bool),
                 typeof (EnumSelectionEntry), new FrameworkPropertyMetadata(false, OnIsCheckedPropertyChanged));

        private static void OnIsCheckedPropertyChanged(object sender, DependencyPropertyChangedEventArgs args) {
            EnumSelectionEntry source = (EnumSelectionEntry) sender;
            source.OnIsCheckedChanged(EventArgs.Empty);
        }

        internal EnumSelectionEntry() {
            IsChecked = false;
        }

        public string EnumRootValue { get; set; }
        public string EnumText { get; set; }

        public bool IsChecked {
            get { return (bool) GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public event EventHandler<EventArgs> IsCheckedChanged;

        protected void OnIsCheckedChanged(EventArgs args) {
            DelegateCaller.Call(IsCheckedChanged, this, args);
        }
    }

    /// <summary>
    /// The names come from EnumValueList when it is set, else from the resource looked up by the
    /// enum's full type name, which throws if it is missing or EnumType is still null.
    /// </summary>
    private void GenerateAvailableValues() {
      var text = EnumValueList ?? (string)FindResource(GetLookupKey());
      var values = text.Split(',');
      GenerateAvailableValues(values);
    }

    /// <summary>
    /// Display names pair with enum names by position, so the list must not hold more names than
    /// the enum has members, or rootValues[i] throws.
    /// </summary>
    private void GenerateAvailableValues(string[] values) {
      List<EnumSelectionEntry> valueList = new List<EnumSelectionEntry>(values.Length);
      var rootValues = Enum.GetNames(EnumType);
      for (int i = 0; i < values.Length; i++) {
        valueList.Add(new EnumSelectionEntry{IsChecked = false, EnumText = values[i], EnumRootValue = rootValues[i]});
      }
      EstablishDefaultValue(valueList);
      AvailableValues = valueList.ToArray();
    }

    /// <summary>
    /// Removing the zero member keeps "none" from being ticked alongside real flags; its text
    /// becomes the title when nothing is ticked.
    /// </summary>
    void EstablishDefaultValue(List<EnumSelectionEntry> values) {
        IList enumValues = Enum.GetValues(EnumType);
        // IndexOf compares boxed values, so an int 0 never equals a boxed enum member and this
        // usually gives -1, leaving the first member as default.
        int index = enumValues.IndexOf(0);
        if (-1 == index) {
            index = 0; // essentially assume the first value to be the default.
        }
        // establish the default value for later use
        DefaultValue = (Enum) enumValues[index];
        // remove it from the visible combobox items
        DefaultValueText = values[index].EnumText;
        values.RemoveAt(index);
    }

    private string GetLookupKey() {
      return (null != EnumType) ? EnumType.FullName : null;
    }

    /// <summary>
    /// Built lazily from the names on first read; every caller here therefore needs EnumType set
    /// first.
    /// </summary>
    private EnumSelectionEntry[] AvailableValues {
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

    private EnumSelectionEntry[] mAvailableValues;
    private Type EnumType { get; set; }
  }
}

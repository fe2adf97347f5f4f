/*
 * Lets the user pick an enum value from a combo box. The list of choices comes from a
 * comma-separated string or, failing that, from the converter. Setting EnumValueList fills the
 * converter's available values and the private Items property. Setting SelectedEnum gives the
 * converter the enum's runtime type. Both paths end in ArrangeComboContents or OnItemsChanged,
 * which bind the combo box's SelectedValue two-way to SelectedEnum through the shared
 * EnumConverter.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using CSharpUtilities;
using WPFCustomControls.Converters;

namespace WPFCustomControls.Customization
{
  /// <summary>
  /// Interaction logic for EnumSelector.xaml
  /// </summary>
  public partial class EnumSelector
  {
    /// <summary>
    /// Starts as an empty delegate, so raising it needs no null check; the same holds for the other
    /// two events.
    /// </summary>
    public event DependencyPropertyChangedEventHandler ItemsChanged=delegate{};

    public static DependencyProperty SelectedEnumProperty = DependencyProperty.Register("SelectedEnum",
                                                                                        typeof(Enum), 
                                                                                        typeof(EnumSelector), 
                                                                                        new FrameworkPropertyMetadata(null,
                                                                                                                      OnSelectedEnumrChanged));

    public static DependencyProperty EnumValueListProperty = DependencyProperty.Register("EnumValueList", 
                                                                                         typeof(string), 
                                                                                         typeof(EnumSelector), 
                                                                                         new FrameworkPropertyMetadata(null, 
                                                                                         OnEnumValueListChanged));

    public static void OnSelectedEnumrChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
      ((EnumSelector)sender).OnSelectedEnumChanged(args);
    }

    public static void OnEnumValueListChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
      ((EnumSelector)sender).OnEnumValueListChanged(args);
    }

    /// <summary>
    /// Holds the combo box's list of choices. A change raises ItemsChanged and rebinds the
    /// selection.
    /// </summary>
    private static DependencyProperty ItemsProperty = DependencyProperty.Register("Items", 
                                                                                  typeof(ReadOnlyCollection<string>), 
                                                                                  typeof(EnumSelector),
                                                                                  new FrameworkPropertyMetadata(null, OnItemsChanged));
    public static void OnItemsChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
      ((EnumSelector)sender).OnItemsChanged(args);
    }

    private ReadOnlyCollection<string> Items
    {
      get { return (ReadOnlyCollection<string>)GetValue(ItemsProperty); }
      set
      {
        SetValue(ItemsProperty, value);
      }
    }

    protected virtual void OnItemsChanged(DependencyPropertyChangedEventArgs args)
    {
      ItemsChanged.Call(this, args);
      // Rebinds even while SelectedEnum is still null, whereas ArrangeComboContents waits for a
      // selection.
      SetupSelectedValueBinding();
    }

    public Enum SelectedEnum
    {
      get { return (Enum)GetValue(SelectedEnumProperty); }
      set
      {
        SetValue(SelectedEnumProperty, value);
      }
    }

    public event DependencyPropertyChangedEventHandler SelectedEnumChanged=delegate{};

    protected virtual void OnSelectedEnumChanged(DependencyPropertyChangedEventArgs args)
    {
      SelectedEnumChanged.Call(this, args);
      // The enum's type may have changed, so the converter and binding are refreshed.
      ArrangeComboContents();
    }

    public string EnumValueList
    {
      get { return (string)GetValue(EnumValueListProperty); }
      set
      {
        SetValue(EnumValueListProperty, value);
      }
    }

    public event DependencyPropertyChangedEventHandler EnumValueListChanged = delegate { };

    protected virtual void OnEnumValueListChanged(DependencyPropertyChangedEventArgs args)
    {
      EnumValueListChanged.Call(this, args);
      SetComboContents();
    }

    private void SetComboContents()
    {
      if (EnumValueList!=null)
      {
        // Split does not trim spaces: "A, B" yields "A" and " B". An empty string yields a single
        // empty item.
        Converter.AvailableValues = EnumValueList.Split(',');
        // Assigning Items runs OnItemsChanged, which binds the selection before
        // ArrangeComboContents runs.
        Items=new ReadOnlyCollection<string>(Converter.AvailableValues);
      }
      // Still runs when EnumValueList is null, so a selected enum can supply the type and the
      // fallback list.
      ArrangeComboContents();
    }

    private void ArrangeComboContents()
    {
      if (SelectedEnum != null)
      {
        // Uses the runtime type, so the converter follows whichever enum type is assigned.
        Converter.EnumType = SelectedEnum.GetType();
      }

      // With no explicit list, the converter gets this control's resources, and its own
      // AvailableValues become the items if it has any.
      if (Items==null)
      {
        Converter.ReferenceDictionary = Resources;

        var values = Converter.AvailableValues;

        if (values!=null)
        {
          Items = new ReadOnlyCollection<string>(values);
        }
      }

      // Binding waits for both, so setting a selection with no items leaves the combo box unbound
      // for now.
      if (Items != null && SelectedEnum!=null)
      {
        SetupSelectedValueBinding();
      }
    }

    private void SetupSelectedValueBinding()
    {
      // SetBinding replaces any earlier binding on SelectedValue, so repeated calls still leave
      // only one binding.
      var binding = new System.Windows.Data.Binding("SelectedEnum");
      binding.Source = this;
      binding.Converter = Converter;
      binding.Mode = System.Windows.Data.BindingMode.TwoWay;
      mComboBox.SetBinding(System.Windows.Controls.ComboBox.SelectedValueProperty, binding);
    }

    private EnumConverter Converter
    {
      get;
      set;
    }

    public EnumSelector()
    {
      InitializeComponent();
      Converter = new EnumConverter();
      // Bindings inside RootGrid resolve against this control.
      RootGrid.DataContext = this;
    }
  }
}

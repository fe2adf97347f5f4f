/*
 * Wraps a ContextQuery in a WPF dependency object with a label, an active flag and a visibility,
 * so views can bind to each entry. Changes to Active and Query pass from WPF's static property
 * callbacks to protected virtual hooks and then to public events. Subclasses or listeners can
 * react at either step. Label and Visibility raise no events of their own.
 */
using System.Windows;
using CSharpUtilities;
using WPFCustomControls.ContextQueries;

namespace WPFCustomControls.Customization.ViewModel {

    public class ContextQueryEntry : DependencyObject {

        /// <summary>
        /// Defaults to false; WPF runs the callback only when the stored value really changes, so
        /// setting Active to its current value raises no ActiveChanged.
        /// </summary>
        public static readonly DependencyProperty ActiveProperty = DependencyProperty.Register(
                nameof(ContextQueryEntry.Active),
                typeof(bool),
                typeof(ContextQueryEntry),
                new PropertyMetadata(false, ContextQueryEntry.OnActivePropertyChanged)
                );

        /// <summary>
        /// Registered without metadata, so Label starts as null and has no change callback.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
                nameof(ContextQueryEntry.Label),
                typeof(string),
                typeof(ContextQueryEntry)
                );

        /// <summary>
        /// Defaults to null; each replacement of the query reaches QueryChanged through the
        /// callback.
        /// </summary>
        public static readonly DependencyProperty QueryProperty = DependencyProperty.Register(
                nameof(ContextQueryEntry.Query),
                typeof(ContextQuery),
                typeof(ContextQueryEntry),
                new PropertyMetadata(null, ContextQueryEntry.OnQueryPropertyChanged)
                );

        /// <summary>
        /// Defaults to Visible, so a new entry shows until something hides or collapses it.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register(
                nameof(ContextQueryEntry.Visibility),
                typeof(Visibility),
                typeof(ContextQueryEntry),
                new PropertyMetadata(Visibility.Visible)
                );

        public bool Active {
            get {
                return (bool)this.GetValue(ContextQueryEntry.ActiveProperty);
            }
            set {
                this.SetValue(ContextQueryEntry.ActiveProperty, value);
            }
        }
        public event DependencyPropertyChangedEventHandler ActiveChanged;

        /// <summary>
        /// Override point for subclasses; args carries the old and new bool values.
        /// </summary>
        protected virtual void OnActiveChanged( DependencyPropertyChangedEventArgs args ) {
            DelegateCaller.Call( this.ActiveChanged, this, args );
        }

        /// <summary>
        /// Static because property metadata takes a static callback; the type check routes it to
        /// the instance hook and ignores any other sender.
        /// </summary>
        private static void OnActivePropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs args ) {
            if(sender is ContextQueryEntry entry)
                entry.OnActiveChanged( args );
        }

        public string Label {
            get {
                return (string)this.GetValue(ContextQueryEntry.LabelProperty);
            }
            set {
                this.SetValue(ContextQueryEntry.LabelProperty, value);
            }
        }

        public ContextQuery Query {
            get {
                return (ContextQuery)this.GetValue(ContextQueryEntry.QueryProperty);
            }
            set {
                this.SetValue(ContextQueryEntry.QueryProperty, value);
            }
        }
        public event DependencyPropertyChangedEventHandler QueryChanged;

        /// <summary>
        /// args.OldValue or NewValue may be null, since Query allows null.
        /// </summary>
        protected virtual void OnQueryChanged( DependencyPropertyChangedEventArgs args ) {
            DelegateCaller.Call( this.QueryChanged, this, args );
        }

        private static void OnQueryPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs args ) {
            if(sender is ContextQueryEntry entry)
                entry.OnQueryChanged( args );
        }

        public Visibility Visibility {
            get {
                return (Visibility)this.GetValue(ContextQueryEntry.VisibilityProperty);
            }
            set {
                this.SetValue(ContextQueryEntry.VisibilityProperty, value);
            }
        }
    }

}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WPFCustomControls
{
    /// <summary>
    /// Keeps the reverse bindings of one ribbon: at most one binding for each target and target
    /// property. Bindings are found by reference, never by their Key, which RestoreBindings sets
    /// after storing.
    /// </summary>
    public class ReverseBindingStorage
    {
        #region Fields
        private readonly List<ReverseBinding> mBindings = new List<ReverseBinding>();
        #endregion

        #region Properties
        /// <summary>
        /// Every stored binding, in the order it was stored.
        /// </summary>
        public ReadOnlyCollection<ReverseBinding> Bindings
        {
            get { return mBindings.AsReadOnly(); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The binding that drives the target's property, or null when nothing is bound to it.
        /// </summary>
        public ReverseBinding FetchBinding(object target, string propertyName)
        {
            return mBindings.FirstOrDefault(binding => binding.Target == target && binding.TargetProperty == propertyName);
        }

        /// <summary>
        /// A null binding, or one already stored, is ignored. A stored binding of the same target
        /// and property is removed first, so one binding drives each property.
        /// </summary>
        public void StoreBinding(ReverseBinding binding)
        {
            if (binding == null || mBindings.Contains(binding))
            {
                return;
            }

            ReverseBinding replaced = FetchBinding(binding.Target, binding.TargetProperty);
            if (replaced != null)
            {
                RemoveBinding(replaced);
            }
            mBindings.Add(binding);
        }

        /// <summary>
        /// Breaks the binding and forgets it.
        /// </summary>
        public void RemoveBinding(ReverseBinding binding)
        {
            binding.BreakBinding();
            mBindings.Remove(binding);
        }

        /// <summary>
        /// Breaks and forgets every binding of the target.
        /// </summary>
        public void RemoveAllBindings(object target)
        {
            foreach (ReverseBinding binding in FindByTarget(target))
            {
                RemoveBinding(binding);
            }
        }

        /// <summary>
        /// The bindings of the target; an empty array when there are none.
        /// </summary>
        public ReverseBinding[] FindByTarget(object target)
        {
            return mBindings.Where(binding => binding.Target == target).ToArray();
        }

        /// <summary>
        /// Breaks every binding but keeps it: the ribbon is unloading, RestoreBindings establishes
        /// the same bindings again on the next load, and Save still writes them.
        /// </summary>
        public void ReleaseBindings()
        {
            foreach (ReverseBinding binding in mBindings)
            {
                binding.BreakBinding();
            }
        }
        #endregion
    }
}

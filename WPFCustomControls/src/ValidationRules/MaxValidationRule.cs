/*
 * Base class for validation rules. Its static constructor loads, once, a resource dictionary of
 * result messages from this assembly, which derived rules look up by key.
 */
using System;

using System.Windows.Controls;
using System.Windows;
using CSharpUtilities;

namespace WPFCustomControls.ValidationRules
{
    public abstract class MaxValidationRule : ValidationRule
    {

        static MaxValidationRule()
        {
            Messages = new ResourceDictionary() { Source = new System.Uri(typeof(MaxValidationRule).Assembly.GetName().Name + ";component/Resources/StringResources/ValidationRuleResults.xaml", UriKind.RelativeOrAbsolute) };
        }

        protected static ResourceDictionary Messages { get; private set; }
    }
}

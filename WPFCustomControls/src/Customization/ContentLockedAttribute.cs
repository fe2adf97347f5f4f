/*
 * Declares an empty attribute that carries information only by being applied.
 */
using System;

namespace WPFCustomControls.Customization
{
    class ContentLockedAttribute : Attribute
    {
    }
}

/*
 * A content control that looks up its default style by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFCustomControls
{
	public class ViewportContainer : ContentControl
	{
		static ViewportContainer()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewportContainer), new FrameworkPropertyMetadata(typeof(ViewportContainer)));
		}
	}

}

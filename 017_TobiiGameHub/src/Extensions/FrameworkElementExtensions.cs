/*
 * WPF helpers: an attached boolean that marks whether gaze is near an element, false by default,
 * and a search for the first visual descendant of a given type.
 */
using System.Windows;
using System.Windows.Media;

namespace Tobii.GameHub.Extensions
{
	public static class FrameworkElementExtensions
	{
		public static readonly DependencyProperty HasGazeNearbyProperty =
			DependencyProperty.RegisterAttached("HasGazeNearby", typeof(bool), typeof(FrameworkElementExtensions),
				new FrameworkPropertyMetadata(false));

		public static void SetHasGazeNearby(this DependencyObject element, bool value)
		{
			element.SetValue(HasGazeNearbyProperty, value);
		}

		public static bool GetHasGazeNearby(this DependencyObject element)
		{
			return (bool)element.GetValue(HasGazeNearbyProperty);
		}

		/// <summary>
		/// Direct children are checked first, then the search recurses depth-first into each child
		/// in order, so the nearest match at the top level wins.
		/// </summary>
		public static T GetDescendantByType<T>(this Visual element) where T : class
		{
			if (element == null)
			{
				return null;
			}
			// Only an exact type match counts for the element itself, but children are tested with
			// an as-cast, so a subtype does match there.
			if (element.GetType() == typeof(T))
			{
				return element as T;
			}
			T foundElement = null;
			// Applying the template creates the templated children, so an element that has not
			// been shown yet can still be searched.
			if (element is FrameworkElement)
			{
				(element as FrameworkElement).ApplyTemplate();
			}
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
			{
				foundElement = VisualTreeHelper.GetChild(element, i) as T;
				if (foundElement != null)
				{
					break;
				}
			}
			if (foundElement == null)
			{
				for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
				{
					foundElement = GetDescendantByType<T>(VisualTreeHelper.GetChild(element, i) as Visual);
					if (foundElement != null)
					{
						break;
					}
				}
			}
			return foundElement;
		}
	}
}

/*
 * Runs the "Spinner" storyboard from the control's resources while the control is visible and
 * stops it when hidden or collapsed; SpinnerBrush is a brush property that defaults to black.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Tobii.Branding.Controls
{
	/// <summary>
	///     Interaction logic for Spinner.xaml
	/// </summary>
	public partial class Spinner
	{
		public static readonly DependencyProperty SpinnerBrushProperty =
			DependencyProperty.Register("SpinnerBrush", typeof(Brush), typeof(Spinner), new PropertyMetadata(Brushes.Black));

		public Spinner()
		{
			InitializeComponent();
			IsVisibleChanged += OnIsVisibleChanged;
		}

		public Brush SpinnerBrush
		{
			get { return (Brush)GetValue(SpinnerBrushProperty); }
			set { SetValue(SpinnerBrushProperty, value); }
		}

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			var spinnerStoryboard = (System.Windows.Media.Animation.Storyboard)Resources["Spinner"];
			// Switches on the control's own Visibility rather than the event's new value, so if an
			// ancestor hides it while Visibility stays Visible, Begin is called again.
			switch (Visibility)
			{
				case Visibility.Visible:
					spinnerStoryboard.Begin();
					break;
				case Visibility.Hidden:
					spinnerStoryboard.Stop();
					break;
				case Visibility.Collapsed:
					spinnerStoryboard.Stop();
					break;
				default:
					// Reached only for a Visibility value outside the three defined members.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}

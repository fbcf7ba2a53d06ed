/*
 * Provides a two-thumb range control in which the lower and higher values are each driven by their
 * own templated Slider, with repeat buttons on either side of each thumb and one text box per
 * value. OnApplyTemplate finds the named parts and rewires their events. Slider moves,
 * repeat-button clicks and text-box focus loss all write LowerValue or HigherValue after clamping
 * them into order. Changes to the range or values, a container resize or a slider load run
 * UpdateView. UpdateView pushes clamped values back into the parts and sizes the repeat buttons in
 * proportion. With IsMirrored and a CenterValue, the lower value follows the higher value
 * reflected about the center.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Tobii.Branding.ThemesExtensions;

namespace Tobii.Branding.Controls
{
	/// <summary>
	/// OnApplyTemplate resolves each of these names with an as-cast, so a missing or wrongly typed
	/// part leaves its field null instead of throwing.
	/// </summary>
	[TemplatePart(Name = PART_LowerDecreaseRepeatButton, Type = typeof(RepeatButton))]
	[TemplatePart(Name = PART_LowerIncreaseRepeatButton, Type = typeof(RepeatButton))]
	[TemplatePart(Name = PART_HigherDecreaseRepeatButton, Type = typeof(RepeatButton))]
	[TemplatePart(Name = PART_HigherIncreaseRepeatButton, Type = typeof(RepeatButton))]
	[TemplatePart(Name = PART_LowerSlider, Type = typeof(Slider))]
	[TemplatePart(Name = PART_HigherSlider, Type = typeof(Slider))]
	[TemplatePart(Name = PART_LowerInput, Type = typeof(TextBox))]
	[TemplatePart(Name = PART_HigherInput, Type = typeof(TextBox))]
	[TemplatePart(Name = PART_SliderContainer, Type = typeof(Panel))]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Mirrored", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "MouseOverMirrored", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	public class RangeSlider : Control
	{
		public const string PART_LowerDecreaseRepeatButton = "PART_LowerDecreaseRepeatButton";
		public const string PART_LowerIncreaseRepeatButton = "PART_LowerIncreaseRepeatButton";
		public const string PART_HigherDecreaseRepeatButton = "PART_HigherDecreaseRepeatButton";
		public const string PART_HigherIncreaseRepeatButton = "PART_HigherIncreaseRepeatButton";

		public const string PART_LowerSlider = "PART_LowerSlider";
		public const string PART_HigherSlider = "PART_HigherSlider";

		public const string PART_LowerInput = "PART_LowerInput";
		public const string PART_HigherInput = "PART_HigherInput";

		public const string PART_SliderContainer = "PART_SliderContainer";

		/// <summary>
		/// These hold the parts of the template now applied and are replaced on every
		/// OnApplyTemplate, after their handlers are detached.
		/// </summary>
		private RepeatButton _lowerDecreaseRepeatButton;
		private RepeatButton _lowerIncreaseRepeatButton;
		private RepeatButton _higherDecreaseRepeatButton;
		private RepeatButton _higherIncreaseRepeatButton;

		private Slider _lowerSlider;
		private Slider _higherSlider;

		private TextBox _lowerInput;
		private TextBox _higherInput;

		private Panel _sliderContainer;

		/// <summary>
		/// Minimum and Maximum may be set in either order, because every reader takes Math.Min and
		/// Math.Max of the pair; Minimum 10 with Maximum -10 behaves as the range -10 to 10.
		/// </summary>
		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(-10.0, OnLayoutAffectingPropertyChanged));
		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(10.0, OnLayoutAffectingPropertyChanged));

		/// <summary>
		/// When null, there is no fixed split: UpdateView splits the two sliders at the midpoint of
		/// the current values.
		/// </summary>
		public static readonly DependencyProperty CenterValueProperty = DependencyProperty.Register("CenterValue", typeof(double?), typeof(RangeSlider), new FrameworkPropertyMetadata(null, OnLayoutAffectingPropertyChanged));

		/// <summary>
		/// UpdateView clamps only what the sliders and text boxes display and never writes back to
		/// these properties, so a stored value can sit outside the range until a user edit clamps
		/// it.
		/// </summary>
		public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register("LowerValue", typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(0.0, OnLayoutAffectingPropertyChanged));
		public static readonly DependencyProperty HigherValueProperty = DependencyProperty.Register("HigherValue", typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(0.0, OnLayoutAffectingPropertyChanged));

		public static readonly DependencyProperty LowerValueToolTipProperty = DependencyProperty.Register("LowerValueToolTip", typeof(object), typeof(RangeSlider), new FrameworkPropertyMetadata((object)null));
		public static readonly DependencyProperty HigherValueToolTipProperty = DependencyProperty.Register("HigherValueToolTip", typeof(object), typeof(RangeSlider), new FrameworkPropertyMetadata((object)null));

		public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(0.1));
		/// <summary>
		/// LargeChange is the step a repeat-button click adds or subtracts when
		/// IsMoveToPointEnabled is false; when it is true, a click instead jumps the slider to the
		/// value under the mouse.
		/// </summary>
		public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(1.0));
		public static readonly DependencyProperty IsMoveToPointEnabledProperty = DependencyProperty.Register("IsMoveToPointEnabled", typeof(bool), typeof(RangeSlider), new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty IsMirroredProperty = DependencyProperty.Register("IsMirrored", typeof(bool), typeof(RangeSlider), new FrameworkPropertyMetadata(false, OnIsMirroredChanged));

		public RangeSlider()
		{
			// Subscribed here rather than in the template so the Disabled visual state follows
			// IsEnabled even before a template is applied.
			IsEnabledChanged += OnIsEnabledChanged;
		}

		public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
		public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }

		public double? CenterValue { get { return (double?)GetValue(CenterValueProperty); } set { SetValue(CenterValueProperty, value); } }

		public double LowerValue { get { return (double)GetValue(LowerValueProperty); } set { SetValue(LowerValueProperty, value); } }
		public double HigherValue { get { return (double)GetValue(HigherValueProperty); } set { SetValue(HigherValueProperty, value); } }

		public object LowerValueToolTip { get { return GetValue(LowerValueToolTipProperty); } set { SetValue(LowerValueToolTipProperty, value); } }
		public object HigherValueToolTip { get { return GetValue(HigherValueToolTipProperty); } set { SetValue(HigherValueToolTipProperty, value); } }

		public double SmallChange { get { return (double)GetValue(SmallChangeProperty); } set { SetValue(SmallChangeProperty, value); } }
		public double LargeChange { get { return (double)GetValue(LargeChangeProperty); } set { SetValue(LargeChangeProperty, value); } }
		public bool IsMoveToPointEnabled { get { return (bool)GetValue(IsMoveToPointEnabledProperty); } set { SetValue(IsMoveToPointEnabledProperty, value); } }

		public bool IsMirrored { get { return (bool)GetValue(IsMirroredProperty); } set { SetValue(IsMirroredProperty, value); } }
		
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Each part follows the same pattern: unhook the old instance, look up the new one,
			// hook it. This keeps a reapplied template from leaving old parts wired to this
			// control or doubling subscriptions on the same part.
			if (_lowerDecreaseRepeatButton != null)
			{
				_lowerDecreaseRepeatButton.Click -= OnLowerDecreaseRepeatButtonClicked;
			}

			_lowerDecreaseRepeatButton = Template.FindName(PART_LowerDecreaseRepeatButton, this) as RepeatButton;
			if (_lowerDecreaseRepeatButton != null)
			{
				_lowerDecreaseRepeatButton.Click += OnLowerDecreaseRepeatButtonClicked;
			}

			if (_lowerIncreaseRepeatButton != null)
			{
				_lowerIncreaseRepeatButton.Click -= OnLowerIncreaseRepeatButtonClicked;
			}

			_lowerIncreaseRepeatButton = Template.FindName(PART_LowerIncreaseRepeatButton, this) as RepeatButton;
			if (_lowerIncreaseRepeatButton != null)
			{
				_lowerIncreaseRepeatButton.Click += OnLowerIncreaseRepeatButtonClicked;
			}

			if (_higherDecreaseRepeatButton != null)
			{
				_higherDecreaseRepeatButton.Click -= OnHigherDecreaseRepeatButtonClicked;
			}

			_higherDecreaseRepeatButton = Template.FindName(PART_HigherDecreaseRepeatButton, this) as RepeatButton;
			if (_higherDecreaseRepeatButton != null)
			{
				_higherDecreaseRepeatButton.Click += OnHigherDecreaseRepeatButtonClicked;
			}

			if (_higherIncreaseRepeatButton != null)
			{
				_higherIncreaseRepeatButton.Click -= OnHigherIncreaseRepeatButtonClicked;
			}

			_higherIncreaseRepeatButton = Template.FindName(PART_HigherIncreaseRepeatButton, this) as RepeatButton;
			if (_higherIncreaseRepeatButton != null)
			{
				_higherIncreaseRepeatButton.Click += OnHigherIncreaseRepeatButtonClicked;
			}

			if (_lowerSlider != null)
			{
				_lowerSlider.ValueChanged -= OnLowerSliderValueChanged;
				_lowerSlider.Loaded -= OnSliderLoaded;
			}
			
			_lowerSlider = Template.FindName(PART_LowerSlider, this) as Slider;
			if (_lowerSlider != null)
			{
				// Slider Loaded triggers the first UpdateView once the slider's own template
				// exists, so its bounds and the button widths are set.
				_lowerSlider.Loaded += OnSliderLoaded;
				_lowerSlider.ValueChanged += OnLowerSliderValueChanged;
			}

			if (_higherSlider != null)
			{
				_higherSlider.ValueChanged -= OnHigherSliderValueChanged;
				_higherSlider.Loaded -= OnSliderLoaded;
			}
			
			_higherSlider = Template.FindName(PART_HigherSlider, this) as Slider;
			if (_higherSlider != null)
			{
				_higherSlider.Loaded += OnSliderLoaded;
				_higherSlider.ValueChanged += OnHigherSliderValueChanged;
			}

			if (_lowerInput != null)
			{
				_lowerInput.LostFocus -= OnLowerInputLostFocus;
				_lowerInput.LostKeyboardFocus -= OnLowerInputLostFocus;
			}
			
			_lowerInput = Template.FindName(PART_LowerInput, this) as TextBox;
			if (_lowerInput != null)
			{
				// Both focus events commit the text, so leaving the box by keyboard or by logical
				// focus change each applies the entry.
				_lowerInput.LostKeyboardFocus += OnLowerInputLostFocus;
				_lowerInput.LostFocus += OnLowerInputLostFocus;
			}

			if (_higherInput != null)
			{
				_higherInput.LostFocus -= OnHigherInputLostFocus;
				_higherInput.LostKeyboardFocus -= OnHigherInputLostFocus;
			}

			_higherInput = Template.FindName(PART_HigherInput, this) as TextBox;
			if (_higherInput != null)
			{
				_higherInput.LostKeyboardFocus += OnHigherInputLostFocus;
				_higherInput.LostFocus += OnHigherInputLostFocus;
			}

			if (_sliderContainer != null)
			{
				_sliderContainer.SizeChanged -= OnSizeChanged;
				_sliderContainer.Loaded -= OnLoaded;
			}

			_sliderContainer = Template.FindName(PART_SliderContainer, this) as Panel;
			if (_sliderContainer != null)
			{
				// Container Loaded only sets the visual state; button widths depend on its
				// ActualWidth, which SizeChanged reports.
				_sliderContainer.Loaded += OnLoaded;
				_sliderContainer.SizeChanged += OnSizeChanged;
			}
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			UpdateVisualState(true);
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			UpdateVisualState(true);
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			UpdateVisualState(true);
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateView();
		}

		private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateVisualState(true);
		}

		private void OnLowerDecreaseRepeatButtonClicked(object sender, RoutedEventArgs e)
		{
			// The slider coerces its Value into its own Minimum and Maximum, and its ValueChanged
			// handler then clamps LowerValue again.
			if (!IsMoveToPointEnabled)
			{
				_lowerSlider.Value -= LargeChange;
			}
			else
			{
				// Looks up the slider's track by name; if the slider template has none, the click
				// changes nothing.
				var track = _lowerSlider.Template.FindName("PART_Track", _lowerSlider) as Track;

				if (track != null)
				{
					_lowerSlider.Value = track.ValueFromPoint(Mouse.GetPosition(track));
				}
			}
		}

		private void OnLowerIncreaseRepeatButtonClicked(object sender, RoutedEventArgs e)
		{
			// UpdateView caps the lower slider at the split point, so its Maximum is raised first.
			// For example, with range -10 to 10, no CenterValue, lower 0 and higher 0.5, the split
			// is 0.25 and a step of 1 would be clamped to 0.25. With the cap raised the slider
			// reaches 1 and OnLowerSliderValueChanged caps LowerValue at 0.5; the resulting
			// UpdateView restores the cap.
			if (!IsMoveToPointEnabled)
			{
				_lowerSlider.Maximum = Maximum; // Workaround.
				_lowerSlider.Value += LargeChange;
			}
			else
			{
				var track = _lowerSlider.Template.FindName("PART_Track", _lowerSlider) as Track;

				if (track != null)
				{
					_lowerSlider.Value = track.ValueFromPoint(Mouse.GetPosition(track));
				}
			}
		}

		private void OnHigherDecreaseRepeatButtonClicked(object sender, RoutedEventArgs e)
		{
			// Mirrors the lower-increase case: the higher slider's floor is lowered to the full
			// Minimum so a step can pass the split point, and the value handler then floors
			// HigherValue at LowerValue.
			if (!IsMoveToPointEnabled)
			{
				_higherSlider.Minimum = Minimum; // Workaround.
				_higherSlider.Value -= LargeChange;
			}
			else
			{
				var track = _higherSlider.Template.FindName("PART_Track", _higherSlider) as Track;

				if (track != null)
				{
					_higherSlider.Value = track.ValueFromPoint(Mouse.GetPosition(track));
				}
			}
		}

		private void OnHigherIncreaseRepeatButtonClicked(object sender, RoutedEventArgs e)
		{
			if (!IsMoveToPointEnabled)
			{
				_higherSlider.Value += LargeChange;
			}
			else
			{
				var track = _higherSlider.Template.FindName("PART_Track", _higherSlider) as Track;

				if (track != null)
				{
					_higherSlider.Value = track.ValueFromPoint(Mouse.GetPosition(track));
				}
			}
		}

		private void OnSliderLoaded(object sender, RoutedEventArgs e)
		{
			UpdateView();
		}

		/// <summary>
		/// First clamps the current pair into order (lower within the range, higher between lower
		/// and Maximum), then limits the slider value to the span from the range minimum up to that
		/// higher value. With range -10 to 10, lower 0, higher 3 and the slider at 5, LowerValue
		/// becomes 3.
		/// </summary>
		private void OnLowerSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			var minValue = Math.Min(Minimum, Maximum);
			var maxValue = Math.Max(Minimum, Maximum);

			var currentLowerValue = Math.Min(Math.Max(LowerValue, minValue), maxValue);
			var currentHigherValue = Math.Min(Math.Max(HigherValue, currentLowerValue), maxValue);

			LowerValue = Math.Max(minValue, Math.Min(currentHigherValue, _lowerSlider.Value));
		}

		/// <summary>
		/// Floors the slider value at the clamped LowerValue and caps it at the range maximum. When
		/// mirrored with a center, it then derives LowerValue by reflection: center 0 and higher 4
		/// give lower -4.
		/// </summary>
		private void OnHigherSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			var minValue = Math.Min(Minimum, Maximum);
			var maxValue = Math.Max(Minimum, Maximum);

			var currentLowerValue = Math.Min(Math.Max(LowerValue, minValue), maxValue);

			HigherValue = Math.Max(currentLowerValue, Math.Min(maxValue, _higherSlider.Value));

			if (IsMirrored && CenterValue != null)
			{
				LowerValue = 2 * CenterValue.Value - HigherValue;
			}
		}

		private void OnLowerInputLostFocus(object sender, RoutedEventArgs e)
		{
			var minValue = Math.Min(Minimum, Maximum);
			var maxValue = Math.Max(Minimum, Maximum);

			var currentLowerValue = Math.Min(Math.Max(LowerValue, minValue), maxValue);
			var currentHigherValue = Math.Min(Math.Max(HigherValue, currentLowerValue), maxValue);

			// Pushes the typed text through any binding on Text before the numeric value is read
			// from the box.
			var bindingExpression = BindingOperations.GetBindingExpression(_lowerInput, TextBox.TextProperty);
			bindingExpression?.UpdateSource();

			// A null numeric value counts as 0, and the result is limited to the span from the
			// range minimum to the current higher value.
			LowerValue = Math.Max(minValue, Math.Min(currentHigherValue, TextBoxExtension.GetNumericValue(_lowerInput) ?? 0));

			// Called explicitly because if clamping leaves LowerValue unchanged, no property
			// callback fires and the box would keep the rejected text; this rewrites it with the
			// clamped value.
			UpdateView();
		}

		private void OnHigherInputLostFocus(object sender, RoutedEventArgs e)
		{
			var minValue = Math.Min(Minimum, Maximum);
			var maxValue = Math.Max(Minimum, Maximum);

			var currentLowerValue = Math.Min(Math.Max(LowerValue, minValue), maxValue);

			var bindingExpression = BindingOperations.GetBindingExpression(_higherInput, TextBox.TextProperty);
			bindingExpression?.UpdateSource();

			// Same rules as the higher slider handler: a null numeric value counts as 0, it is
			// floored at the clamped LowerValue, and it is mirrored into LowerValue when a center
			// is set.
			HigherValue = Math.Max(currentLowerValue, Math.Min(maxValue, TextBoxExtension.GetNumericValue(_higherInput) ?? 0));

			if (IsMirrored && CenterValue != null)
			{
				LowerValue = 2 * CenterValue.Value - HigherValue;
			}

			UpdateView();
		}

		/// <summary>
		/// Worked example: range -10 to 10, no CenterValue, lower -2, higher 6 and a container 232
		/// wide. Width is 200, the split is 2, the lower slider spans -10 to 2 and the higher one 2
		/// to 10. The button widths come out 80, 56, 56 and 40. Without a container, width is 0.
		/// </summary>
		private void UpdateView()
		{
			// Subtracts a fixed 32 from the container width; a null container yields 0 through the
			// null-conditional and null-coalescing operators.
			var width = _sliderContainer?.ActualWidth - 32 ?? 0;

			var minValue = Math.Min(Minimum, Maximum);
			var maxValue = Math.Max(Minimum, Maximum);
			var centerValue = CenterValue ?? maxValue;
			var currentLowerValue = Math.Min(Math.Max(LowerValue, minValue), centerValue);
			var currentHigherValue = Math.Min(Math.Max(HigherValue, CenterValue ?? currentLowerValue), maxValue);
			// The split point is CenterValue when set, otherwise the midpoint of the clamped
			// values, and either way is kept inside the range.
			var centerBalance = Math.Min(Math.Max(CenterValue ?? (currentHigherValue + currentLowerValue) * 0.5, minValue), maxValue);

			if (IsMirrored && CenterValue != null)
			{
				currentLowerValue = 2 * centerBalance - currentHigherValue;
			}

			if (_lowerSlider != null)
			{
				// The handler is detached while bounds and value are pushed, so these writes, and
				// any coercion of Value by the new bounds, are not reported back as user moves
				// that would rewrite LowerValue.
				_lowerSlider.ValueChanged -= OnLowerSliderValueChanged;
				_lowerSlider.Minimum = minValue; // Workaround.
				_lowerSlider.Maximum = centerBalance; // Workaround.
				_lowerSlider.Minimum = minValue;
				_lowerSlider.Value = currentLowerValue;
				_lowerSlider.ValueChanged += OnLowerSliderValueChanged;
			}

			if (_lowerInput != null)
			{
				TextBoxExtension.SetNumericValue(_lowerInput, currentLowerValue);
			}

			if (_higherSlider != null)
			{
				_higherSlider.ValueChanged -= OnHigherSliderValueChanged;
				_higherSlider.Maximum = maxValue; // Workaround.
				_higherSlider.Minimum = centerBalance; // Workaround.
				_higherSlider.Maximum = maxValue;
				_higherSlider.Value = currentHigherValue;
				_higherSlider.ValueChanged += OnHigherSliderValueChanged;
			}

			if (_higherInput != null)
			{
				TextBoxExtension.SetNumericValue(_higherInput, currentHigherValue);
			}

			var range = maxValue - minValue;

			// Skips sizing when Minimum equals Maximum, which would divide by zero; the buttons
			// keep their last widths.
			if (range > 0)
			{
				if (_lowerDecreaseRepeatButton != null)
				{
					// Math.Max keeps widths non-negative, for example when the container is
					// narrower than 32 and width goes negative.
					_lowerDecreaseRepeatButton.Width = Math.Max(((width) * (currentLowerValue - minValue)) / range, 0);
				}

				if (_lowerIncreaseRepeatButton != null)
				{
					_lowerIncreaseRepeatButton.Width = Math.Max(((width) * (centerBalance - currentLowerValue)) / range + 16, 0);
				}

				if (_higherDecreaseRepeatButton != null)
				{
					_higherDecreaseRepeatButton.Width = Math.Max(((width) * (currentHigherValue - centerBalance)) / range + 16, 0);
				}

				if (_higherIncreaseRepeatButton != null)
				{
					_higherIncreaseRepeatButton.Width = Math.Max(((width) * (maxValue - currentHigherValue)) / range, 0);
				}
			}
		}

		private void UpdateVisualState(bool useTransitions)
		{
			// Disabled takes precedence over mouse-over, which takes precedence over the resting
			// state; the last two each have a mirrored variant.
			if (!IsEnabled)
			{
				VisualStateManager.GoToState(this, "Disabled", useTransitions);
			}
			else if (IsMouseOver)
			{
				VisualStateManager.GoToState(this, IsMirrored ? "MouseOverMirrored" : "MouseOver", useTransitions);
			}
			else
			{
				VisualStateManager.GoToState(this, IsMirrored ? "Mirrored" : "Normal", useTransitions);
			}
		}

		/// <summary>
		/// Shared by the range and value properties so any of them re-lays out the sliders and
		/// buttons.
		/// </summary>
		private static void OnLayoutAffectingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var rangeSlider = d as RangeSlider;
			rangeSlider?.UpdateView();
		}

		/// <summary>
		/// Mirroring changes both where the lower value is placed and which visual state applies,
		/// so both are refreshed.
		/// </summary>
		private static void OnIsMirroredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var rangeSlider = d as RangeSlider;

			if (rangeSlider != null)
			{
				rangeSlider.UpdateView();
				rangeSlider.UpdateVisualState(true);
			}
		}
	}
}

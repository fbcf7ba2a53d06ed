#nullable enable

using Tobii.Branding.ThemesExtensions;
using Tobii.Branding.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Tobii.Branding.Controls.CanvasSlider
{
    /// <summary>
    /// Represents a control that allows a user to select a value by dragging a thumb
    /// along a canvas of arbitrary shape. The thumb's geometry and the logic that
    /// maps a point to a value is defined by a <see cref="ICanvasSliderValueMapping"/>
    /// implementation.
    /// </summary>
    [TemplatePart(Name = PART_Canvas, Type = typeof(Canvas))]
    [TemplatePart(Name = PART_Thumb, Type = typeof(Thumb))]
    [TemplatePart(Name = PART_DecreaseRepeatButton, Type = typeof(RepeatButton))]
    [TemplatePart(Name = PART_IncreaseRepeatButton, Type = typeof(RepeatButton))]
    [TemplatePart(Name = PART_EditPopup, Type = typeof(Popup))]
    [TemplatePart(Name = PART_EditTextBox, Type = typeof(TextBox))]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Editing", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    public class CanvasSlider : Control
    {
        public const string PART_Canvas = "PART_Canvas";
        public const string PART_Thumb = "PART_Thumb";
        public const string PART_DecreaseRepeatButton = "PART_DecreaseRepeatButton";
        public const string PART_IncreaseRepeatButton = "PART_IncreaseRepeatButton";
        public const string PART_EditPopup = "PART_EditPopup";
        public const string PART_EditTextBox = "PART_EditTextBox";

        private Canvas? _canvas;
        private Thumb? _thumb;
        private RepeatButton? _decreaseRepeatButton;
        private RepeatButton? _increaseRepeatButton;
        private Popup? _editPopup;
        private TextBox? _editTextBox;

        private bool _isUpdatingTextBox;

        #region Public Events

        /// <summary>
        /// Identifies the <see cref="ValueChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>), typeof(CanvasSlider));

        /// <summary>
        /// Occurs when the <see cref="Value"/> property changes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(0d, OnValuePropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the current value of the slider.
        /// </summary>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="Minimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(0d, OnLayoutAffectingPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the minimum permitted value of the slider.
        /// </summary>
        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="Maximum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(1d, OnLayoutAffectingPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the maximum permitted value of the slider.
        /// </summary>
        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="ValueMapping"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueMappingProperty =
            DependencyProperty.Register("ValueMapping", typeof(ICanvasSliderValueMapping), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(null, OnValueMappingPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the current value mapping of the slider.
        /// </summary>
        public ICanvasSliderValueMapping? ValueMapping
        {
            get => (ICanvasSliderValueMapping?)GetValue(ValueMappingProperty);
            set => SetValue(ValueMappingProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="GeometryProvider"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GeometryProviderProperty =
            DependencyProperty.Register("GeometryProvider", typeof(ICanvasSliderGeometryProvider), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(null, OnGeometryProviderPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the current geometry provider of the slider.
        /// </summary>
        public ICanvasSliderGeometryProvider? GeometryProvider
        {
            get => (ICanvasSliderGeometryProvider?)GetValue(GeometryProviderProperty);
            set => SetValue(GeometryProviderProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="ClipGeometry"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClipGeometryProperty =
            DependencyProperty.Register("ClipGeometry", typeof(Geometry), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets a clip geometry for the Canvas used in the control template.
        /// </summary>
        public Geometry? ClipGeometry
        {
            get => (Geometry?)GetValue(ClipGeometryProperty);
            set => SetValue(ClipGeometryProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="SmallChange"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty =
            DependencyProperty.Register("SmallChange", typeof(double), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(0.1d));

        /// <summary>
        /// Gets or sets the size of a small change of the <see cref="Value"/>.
        /// </summary>
        public double SmallChange
        {
            get => (double)GetValue(SmallChangeProperty);
            set => SetValue(SmallChangeProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="LargeChange"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty =
            DependencyProperty.Register("LargeChange", typeof(double), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(1d));

        /// <summary>
        /// Gets or sets a value that is added or subtracted from the <see cref="Value"/>
        /// when a user clicks on either of the sections of the track.
        /// </summary>
        public double LargeChange
        {
            get => (double)GetValue(LargeChangeProperty);
            set => SetValue(LargeChangeProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="IsMoveToPointEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMoveToPointEnabledProperty =
            DependencyProperty.Register("IsMoveToPointEnabled", typeof(bool), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="Thumb"/> moves to
        /// a clicked position.
        /// </summary>
        public bool IsMoveToPointEnabled
        {
            get => (bool)GetValue(IsMoveToPointEnabledProperty);
            set => SetValue(IsMoveToPointEnabledProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="IsEditable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(bool), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the user can type numbers instead
        /// of dragging the slider.
        /// </summary>
        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="InputFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InputFormatProperty =
            DependencyProperty.Register("InputFormat", typeof(string), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets a value that controls the formatting of the input field.
        /// </summary>
        public string? InputFormat
        {
            get => (string?)GetValue(InputFormatProperty);
            set => SetValue(InputFormatProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="InputPlaceholder"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InputPlaceholderProperty =
            DependencyProperty.Register("InputPlaceholder", typeof(string), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets a placeholder string displayed when the input is empty.
        /// </summary>
        public string? InputPlaceholder
        {
            get => (string?)GetValue(InputPlaceholderProperty);
            set => SetValue(InputPlaceholderProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="InputWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InputWidthProperty =
            DependencyProperty.Register("InputWidth", typeof(double), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(75d));

        /// <summary>
        /// Gets or sets a value indicating the width of the numeric input field.
        /// </summary>
        public double InputWidth
        {
            get => (double)GetValue(InputWidthProperty);
            set => SetValue(InputWidthProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="Label"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets a value indicating an implicit label next to the numeric
        /// input field that is visible when editing.
        /// </summary>
        public string? Label
        {
            get => (string?)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="ThumbToolTip"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ThumbToolTipProperty =
            DependencyProperty.Register("ThumbToolTip", typeof(object), typeof(CanvasSlider),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets a tooltip for the slider thumb.
        /// </summary>
        public object? ThumbToolTip
        {
            get => GetValue(ThumbToolTipProperty);
            set => SetValue(ThumbToolTipProperty, value);
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CanvasSlider"/> class.
        /// </summary>
        public CanvasSlider()
        {
            Loaded += OnLoaded;
            IsEnabledChanged += OnIsEnabledChanged;
            Focusable = true;
        }

        #endregion Constructors

        #region Framework Elements Event Handlers

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing part leaves its field null; every later use checks for null, so a template
            // may omit any part and the related feature simply does nothing.
            _canvas = Template.FindName(PART_Canvas, this) as Canvas;

            // Handlers are detached from the previous template's parts before the new lookup, so
            // re-applying a template never leaves the old thumb wired to this control or doubles
            // the handlers on a reused part.
            if (_thumb != null)
            {
                _thumb.DragStarted -= OnThumbDragStarted;
                _thumb.DragDelta -= OnThumbDragDelta;
                _thumb.MouseLeave -= OnMouseOverChanged;
                _thumb.MouseEnter -= OnMouseOverChanged;
            }

            _thumb = Template.FindName(PART_Thumb, this) as Thumb;

            if (_thumb != null)
            {
                _thumb.MouseEnter += OnMouseOverChanged;
                _thumb.MouseLeave += OnMouseOverChanged;
                _thumb.DragDelta += OnThumbDragDelta;
                _thumb.DragStarted += OnThumbDragStarted;
            }

            if (_decreaseRepeatButton != null)
            {
                _decreaseRepeatButton.Click -= OnDecreaseRepeatButtonClicked;
                _decreaseRepeatButton.MouseLeave -= OnMouseOverChanged;
                _decreaseRepeatButton.MouseEnter -= OnMouseOverChanged;
            }

            _decreaseRepeatButton = Template.FindName(PART_DecreaseRepeatButton, this) as RepeatButton;

            if (_decreaseRepeatButton != null)
            {
                _decreaseRepeatButton.MouseEnter += OnMouseOverChanged;
                _decreaseRepeatButton.MouseLeave += OnMouseOverChanged;
                _decreaseRepeatButton.Click += OnDecreaseRepeatButtonClicked;
            }

            if (_increaseRepeatButton != null)
            {
                _increaseRepeatButton.Click -= OnIncreaseRepeatButtonClicked;
                _increaseRepeatButton.MouseLeave -= OnMouseOverChanged;
                _increaseRepeatButton.MouseEnter -= OnMouseOverChanged;
            }

            _increaseRepeatButton = Template.FindName(PART_IncreaseRepeatButton, this) as RepeatButton;

            if (_increaseRepeatButton != null)
            {
                _increaseRepeatButton.MouseEnter += OnMouseOverChanged;
                _increaseRepeatButton.MouseLeave += OnMouseOverChanged;
                _increaseRepeatButton.Click += OnIncreaseRepeatButtonClicked;
            }

            // Opening or closing the popup is what moves the control into or out of the Editing
            // visual state.
            if (_editPopup != null)
            {
                _editPopup.Opened -= OnEditingChanged;
                _editPopup.Closed -= OnEditingChanged;
            }

            _editPopup = Template.FindName(PART_EditPopup, this) as Popup;

            if (_editPopup != null)
            {
                _editPopup.Closed += OnEditingChanged;
                _editPopup.Opened += OnEditingChanged;
            }

            // The text box needs no handler cleanup because nothing is subscribed to it here; it
            // is only written to from UpdateView.
            _editTextBox = Template.FindName(PART_EditTextBox, this) as TextBox;
        }

        #endregion Framework Elements Event Handlers

        #region Protected Methods

        /// <summary>
        /// Raised when <see cref="Value"/> property changes.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            RoutedPropertyChangedEventArgs<double> args =
                new RoutedPropertyChangedEventArgs<double>(oldValue, newValue)
                {
                    RoutedEvent = ValueChangedEvent
                };

            RaiseEvent(args);
        }

        #endregion Protected Methods

        #region Private Methods

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateView();
            UpdateVisualState(useTransitions: true);
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVisualState(useTransitions: true);
        }

        private void OnMouseOverChanged(object sender, MouseEventArgs e)
        {
            UpdateVisualState(true);
        }

        private void OnEditingChanged(object sender, EventArgs e)
        {
            UpdateVisualState(true);
        }

        private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            // Dragging the thumb opens the edit popup when editing is allowed, so the Editing
            // state appears as soon as a drag begins.
            if (IsEditable && _editPopup != null)
            {
                _editPopup.IsOpen = true;
            }
        }

        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (_canvas != null)
            {
                // The pointer position is read directly instead of summing the drag deltas, so the
                // thumb follows the pointer along the mapped shape and does not drift on a curved
                // or clipped track.
                Point point = Mouse.GetPosition(_canvas);
                // Minimum and Maximum are ordered first, so a reversed range such as Minimum 10
                // and Maximum 0 still maps onto the range 0 to 10.
                double min = Math.Min(Minimum, Maximum);
                double max = Math.Max(Minimum, Maximum);
                // Without a mapping the value falls back to 0, which the clamp then moves into
                // range; with range 5 to 10 the result is 5.
                double value = ValueMapping?.GetValueForPoint(point, min, max) ?? 0;

                Value = MathExt.Clamp(value, min, max);
            }
        }

        private void OnDecreaseRepeatButtonClicked(object sender, RoutedEventArgs e)
        {
            // With move-to-point on, clicking either side of the track jumps to the clicked point
            // rather than stepping by LargeChange.
            if (IsMoveToPointEnabled && _canvas != null)
            {
                Point point = Mouse.GetPosition(_canvas);
                double min = Math.Min(Minimum, Maximum);
                double max = Math.Max(Minimum, Maximum);
                double value = ValueMapping?.GetValueForPoint(point, min, max) ?? 0;

                Value = MathExt.Clamp(value, min, max);
            }
            else
            {
                // This clamp passes Minimum and Maximum unordered, unlike the move-to-point
                // branch, so the result depends on MathExt.Clamp when the range is reversed.
                Value = MathExt.Clamp(Value - LargeChange, Minimum, Maximum);
            }
        }

        private void OnIncreaseRepeatButtonClicked(object sender, RoutedEventArgs e)
        {
            if (IsMoveToPointEnabled && _canvas != null)
            {
                Point point = Mouse.GetPosition(_canvas);
                double min = Math.Min(Minimum, Maximum);
                double max = Math.Max(Minimum, Maximum);
                double value = ValueMapping?.GetValueForPoint(point, min, max) ?? 0;

                Value = MathExt.Clamp(value, min, max);
            }
            else
            {
                // Example: Value 0.5, LargeChange 1 and range 0 to 1 gives 1.5, which is clamped
                // to 1.
                Value = MathExt.Clamp(Value + LargeChange, Minimum, Maximum);
            }
        }

        /// <summary>
        /// Raised when a property of the mapping changes, such as its size or end points, so the
        /// thumb and track are placed again.
        /// </summary>
        private void OnMappingChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            // This guard also stops re-entry while the text box is being written, in case writing
            // the number leads back into a Value change.
            if (_canvas == null || _thumb == null || _isUpdatingTextBox)
            {
                // No template, nothing to update.
                return;
            }

            double min = Math.Min(Minimum, Maximum);
            double max = Math.Max(Minimum, Maximum);
            // The value is only clamped for placing the thumb; the Value property itself is not
            // changed, so an out-of-range Value stays as set.
            double value = Math.Min(Math.Max(Value, min), max);
            // Margins are applied here (false), so the thumb stays inside the track's start and
            // end margins, while the geometry provider ignores them.
            Point point = ValueMapping?.GetPointForValue(value, min, max, false) ?? new Point(0, 0);

            // Update the thumb position.
            Canvas.SetLeft(_thumb, point.X);
            // Canvas.SetLeft and SetTop move the thumb's top-left corner, so the template is
            // expected to offset the thumb if it should be centred on the point.
            Canvas.SetTop(_thumb, point.Y);

            // Sync the value back to get a proper value for a non-perfect click-to-set.
            value = MathExt.Clamp(ValueMapping?.GetValueForPoint(point, min, max) ?? 0, min, max);

            // Update the track geometry.
            GeometryProvider?.UpdateGeometry(ValueMapping, min, max, value);

            // Update the input textbox.
            if (_editTextBox != null)
            {
                // The flag is cleared in finally so that an exception from setting the text never
                // leaves UpdateView permanently disabled.
                _isUpdatingTextBox = true;

                try
                {
                    TextBoxExtension.SetNumericValue(_editTextBox, value);
                }
                finally
                {
                    _isUpdatingTextBox = false;
                }
            }
        }

        /// <summary>
        /// The states are checked in order Disabled, Editing, MouseOver, Normal, and the first
        /// match wins, so a disabled control never shows hover or editing.
        /// </summary>
        private void UpdateVisualState(bool useTransitions)
        {
            // Start from the simplest.
            if (!IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
                return;
            }

            // The editing state takes precedence over the hover state.
            if (_editPopup?.IsOpen == true)
            {
                VisualStateManager.GoToState(this, "Editing", useTransitions);
                return;
            }

            // Hover counts only over the thumb and the two repeat buttons, not over the rest of
            // the control.
            if (_thumb?.IsMouseOver == true ||
                _decreaseRepeatButton?.IsMouseOver == true ||
                _increaseRepeatButton?.IsMouseOver == true)
            {
                VisualStateManager.GoToState(this, "MouseOver", useTransitions);
                return;
            }

            VisualStateManager.GoToState(this, "Normal", useTransitions);
        }

        /// <summary>
        /// The view is updated before ValueChanged is raised, so handlers see the thumb already in
        /// its new place.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CanvasSlider canvasSlider)
            {
                canvasSlider.UpdateView();
                canvasSlider.OnValueChanged((double)e.OldValue, (double)e.NewValue);
            }
        }

        /// <summary>
        /// A change of Minimum or Maximum only repositions the thumb; it does not clamp Value or
        /// raise ValueChanged.
        /// </summary>
        private static void OnLayoutAffectingPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CanvasSlider canvasSlider)
            {
                canvasSlider.UpdateView();
            }
        }

        /// <summary>
        /// Moving the subscription from the old mapping to the new one keeps an old mapping from
        /// holding this control alive or redrawing it.
        /// </summary>
        private static void OnValueMappingPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CanvasSlider canvasSlider)
            {
                // Unlike the other property handlers, this one does not call UpdateView, so a new
                // mapping shows only once the view is next updated.
                if (e.OldValue is ICanvasSliderValueMapping oldValueMapping)
                {
                    oldValueMapping.MappingChanged -= canvasSlider.OnMappingChanged;
                }

                if (e.NewValue is ICanvasSliderValueMapping newValueMapping)
                {
                    newValueMapping.MappingChanged += canvasSlider.OnMappingChanged;
                }
            }
        }

        private static void OnGeometryProviderPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CanvasSlider canvasSlider)
            {
                canvasSlider.UpdateView();
            }
        }

        #endregion Private Methods
    }
}

/*
 * Draws a bar beside the selected tab of a linked TabControl and slides it to a newly selected
 * tab. Setting ParentTabControl hooks that tab control's selection, load, size and mouse events. A
 * selection change with both an old and a new TabItem animates the bar's length and position on
 * the template canvas. Loading, resizing and other selection changes drop running animations and
 * snap the bar into place. Each tab's position comes from translating its origin into canvas
 * coordinates and trimming its padding, and after every move the visual state is set to Disabled,
 * MouseOver or Normal.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Tobii.Branding.Controls
{
  /// <summary>
  /// The three CommonStates listed here are the only states UpdateVisualState ever enters.
  /// </summary>
  [TemplatePart (Name = PART_Canvas, Type = typeof (Canvas))]
  [TemplatePart (Name = PART_Indicator, Type = typeof (Border))]
  [TemplateVisualState (Name = "Normal", GroupName = "CommonStates")]
  [TemplateVisualState (Name = "MouseOver", GroupName = "CommonStates")]
  [TemplateVisualState (Name = "Disabled", GroupName = "CommonStates")]
  public class AnimatedTabIndicator : Control
  {
    public AnimatedTabIndicator()
    {
      // Snapping is skipped until the selected tab reports IsLoaded, so it is retried from this
      // control's Loaded and again from the tab control's Loaded, which is hooked when
      // ParentTabControl is set.
      Loaded += OnLoaded;
    }

    #region Properties

    /// <summary>
    /// Specifies the identifier for the <see cref="ParentTabControlProperty" /> dependency property.
    /// </summary>
    public static readonly DependencyProperty ParentTabControlProperty = DependencyProperty.Register
    (
      "ParentTabControl",
      typeof (TabControl),
      typeof (AnimatedTabIndicator),
      new FrameworkPropertyMetadata (default (TabControl), OnParentTabControlPropertyChanged)
    );

    /// <summary>
    /// The tab control whose selection the bar follows; when the bar is positioned, its
    /// TabStripPlacement must be Left or Top, otherwise NotImplementedException is thrown.
    /// </summary>
    public TabControl ParentTabControl
    {
      get { return (TabControl) GetValue (ParentTabControlProperty); }
      set { SetValue (ParentTabControlProperty, value); }
    }

    public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register
    (
      "AnimationDuration",
      typeof (Duration),
      typeof (AnimatedTabIndicator),
      new FrameworkPropertyMetadata (new Duration (TimeSpan.FromSeconds (0.1)))
    );

    /// <summary>
    /// Read at the start of each transition, so a change affects only the next selection; defaults
    /// to 0.1 seconds.
    /// </summary>
    public Duration AnimationDuration
    {
      get { return (Duration) GetValue (AnimationDurationProperty); }
      set { SetValue (AnimationDurationProperty, value); }
    }

    /// <summary>
    /// Attached property that is read from the parent TabControl, not from this control: it becomes
    /// this control's Width for a Left strip or its Height for a Top strip. Defaults to 3.0.
    /// </summary>
    public static readonly DependencyProperty ThicknessProperty = DependencyProperty.RegisterAttached
    (
      "Thickness",
      typeof (double),
      typeof (AnimatedTabIndicator),
      new FrameworkPropertyMetadata (3.0)
    );

    public static double GetThickness(DependencyObject obj)
    {
      return (double) obj.GetValue (ThicknessProperty);
    }

    public static void SetThickness(DependencyObject obj, double value)
    {
      obj.SetValue (ThicknessProperty, value);
    }

    #endregion

    #region Template parts

    public const string PART_Canvas = "PART_Canvas";
    public const string PART_Indicator = "PART_Indicator";
    private Canvas _canvas;
    private Border _indicator;

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // The as casts leave a field null when a part is missing or of another type, and both
      // positioning methods then do nothing.
      _canvas = Template.FindName (PART_Canvas, this) as Canvas;
      _indicator = Template.FindName (PART_Indicator, this) as Border;
    }

    #endregion

    #region Logic

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      SetCurrentWithoutAnimating();
    }

    private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Only TabItem entries count. If the new selection is empty or holds plain data items, the
      // old tab is not looked up and the bar snaps instead of animating; a first selection with no
      // removed item snaps too.
      var newTabItem = e.AddedItems.OfType<TabItem>().FirstOrDefault();
      var oldTabItem = newTabItem != null ? e.RemovedItems.OfType<TabItem>().FirstOrDefault() : null;
      if (oldTabItem != null)
      {
        AnimateTransition (oldTabItem, newTabItem);
      }
      else
      {
        SetCurrentWithoutAnimating();
      }

      // Marking it handled stops later handlers on the bubbling route unless they were registered
      // for handled events.
      e.Handled = true;
    }

    /// <summary>
    /// Animates from the old tab's geometry to the new tab's along the strip axis only; the
    /// cross-axis size and offset keep whatever the last snap set.
    /// </summary>
    private void AnimateTransition(Control oldItem, Control newItem)
    {
      var parentTabControl = ParentTabControl;
      if (parentTabControl != null && _canvas != null && _indicator != null)
      {
        var duration = AnimationDuration;

        if (parentTabControl.TabStripPlacement == Dock.Left)
        {
          // Length is the tab height minus top and bottom padding, floored at 0: ActualHeight 40
          // with padding 6 and 6 gives 28, and a tab smaller than its padding gives 0 rather than
          // a negative height.
          var oldHeight = Math.Max(oldItem.ActualHeight - oldItem.Padding.Top - oldItem.Padding.Bottom, 0);
          var newHeight = Math.Max(newItem.ActualHeight - newItem.Padding.Top - newItem.Padding.Bottom, 0);
          _indicator.BeginAnimation (FrameworkElement.HeightProperty, new DoubleAnimation (oldHeight, newHeight, duration));

          // TranslatePoint maps the tab's top-left into canvas coordinates, and adding the top
          // padding aligns the bar with the padded content; a tab at Y 80 with top padding 6 gives
          // Top 86.
          var oldTop = oldItem.TranslatePoint (new Point (0, 0), _canvas).Y + oldItem.Padding.Top;
          var newTop = newItem.TranslatePoint (new Point (0, 0), _canvas).Y + newItem.Padding.Top;
          _indicator.BeginAnimation (Canvas.TopProperty, new DoubleAnimation (oldTop, newTop, duration));
        }
        else if (parentTabControl.TabStripPlacement == Dock.Top)
        {
          var oldWidth = Math.Max(oldItem.ActualWidth - oldItem.Padding.Left - oldItem.Padding.Right, 0);
          var newWidth = Math.Max(newItem.ActualWidth - newItem.Padding.Left - newItem.Padding.Right, 0);
          _indicator.BeginAnimation (FrameworkElement.WidthProperty, new DoubleAnimation (oldWidth, newWidth, duration));

          var oldLeft = oldItem.TranslatePoint (new Point (0, 0), _canvas).X + oldItem.Padding.Left;
          var newLeft = newItem.TranslatePoint (new Point (0, 0), _canvas).X + newItem.Padding.Left;
          _indicator.BeginAnimation (Canvas.LeftProperty, new DoubleAnimation (oldLeft, newLeft, duration));
        }
        else
        {
          // Right and Bottom placements throw here, just as they do when snapping.
          throw new NotImplementedException ("AnimatedTabIndicator currently only supported for Left and Top tab placement.");
        }

        UpdateVisualState (useTransitions: true);
      }
    }

    /// <summary>
    /// Snaps the bar to the current selection, but only once the parent is set, the selection is a
    /// loaded TabItem and both template parts exist.
    /// </summary>
    private void SetCurrentWithoutAnimating()
    {
      var parentTabControl = ParentTabControl;
      if (parentTabControl != null)
      {
        var selectedItem = parentTabControl.SelectedItem as TabItem;
        if (selectedItem != null && selectedItem.IsLoaded && _canvas != null && _indicator != null)
        {
          // An active animation overrides local values, so each one is removed with null first;
          // otherwise the direct assignments below would stay hidden behind the last animated
          // values.
          _indicator.BeginAnimation (FrameworkElement.WidthProperty, null);
          _indicator.BeginAnimation (FrameworkElement.HeightProperty, null);
          _indicator.BeginAnimation (Canvas.LeftProperty, null);
          _indicator.BeginAnimation (Canvas.TopProperty, null);
          if (parentTabControl.TabStripPlacement == Dock.Left)
          {
            // Left strip: this control is as wide as the tab control's Thickness and NaN leaves
            // its height to layout. The bar takes that width at Left 0 and the padded height of
            // the selected tab.
            Width = GetThickness (parentTabControl);
            Height = double.NaN;
            _indicator.Width = Width;
            _indicator.Height = Math.Max(selectedItem.ActualHeight - selectedItem.Padding.Top - selectedItem.Padding.Bottom, 0);
            Canvas.SetLeft (_indicator, 0);
            Canvas.SetTop (_indicator, selectedItem.TranslatePoint (new Point (0, 0), _canvas).Y + selectedItem.Padding.Top);
          }
          else if (parentTabControl.TabStripPlacement == Dock.Top)
          {
            // Top strip mirrors the Left case: the width is left to layout, the height is set to
            // Thickness, and the bar sits at Top 0.
            Width = double.NaN;
            Height = GetThickness (parentTabControl);
            _indicator.Width = Math.Max(selectedItem.ActualWidth - selectedItem.Padding.Left - selectedItem.Padding.Right, 0);
            _indicator.Height = Height;
            Canvas.SetLeft (_indicator, selectedItem.TranslatePoint (new Point (0, 0), _canvas).X + selectedItem.Padding.Left);
            Canvas.SetTop (_indicator, 0);
          }
          else
          {
            throw new NotImplementedException ("AnimatedTabIndicator currently only supported for Left and Top tab placement.");
          }

          UpdateVisualState (useTransitions: true);
        }
      }
    }

    /// <summary>
    /// Moves all six event subscriptions from the old TabControl to the new one, so a replaced tab
    /// control's events stop reaching this indicator; a null old or new value skips that half.
    /// </summary>
    private static void OnParentTabControlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var tabIndicator = d as AnimatedTabIndicator;
      if (tabIndicator != null)
      {
        if (e.OldValue is TabControl oldParent)
        {
          oldParent.SizeChanged -= tabIndicator.OnSizeChanged;
          oldParent.Loaded -= tabIndicator.OnLoaded;
          oldParent.SelectionChanged -= tabIndicator.OnTabControlSelectionChanged;
          oldParent.MouseEnter -= tabIndicator.OnMouseEnter;
          oldParent.MouseLeave -= tabIndicator.OnMouseLeave;
          oldParent.MouseMove -= tabIndicator.OnMouseMove;
        }

        if (e.NewValue is TabControl newParent)
        {
          newParent.MouseMove += tabIndicator.OnMouseMove;
          newParent.MouseLeave += tabIndicator.OnMouseLeave;
          newParent.MouseEnter += tabIndicator.OnMouseEnter;
          newParent.SelectionChanged += tabIndicator.OnTabControlSelectionChanged;
          newParent.Loaded += tabIndicator.OnLoaded;
          newParent.SizeChanged += tabIndicator.OnSizeChanged;
        }
      }
    }

    /// <summary>
    /// Resizing the tab control can move or resize tabs, so the bar snaps again and any slide in
    /// progress is dropped.
    /// </summary>
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      SetCurrentWithoutAnimating();
    }

    /// <summary>
    /// MouseOver is chosen only when the pointer is over the selected TabItem and not over the tab
    /// control's PART_SelectedContentHost; every other enabled case gives Normal.
    /// </summary>
    private void UpdateVisualState(bool useTransitions)
    {
      if (!IsEnabled)
      {
        VisualStateManager.GoToState (this, "Disabled", useTransitions);
      }
      else
      {
        var tabControl = ParentTabControl;
        if (tabControl != null)
        {
          var selectedItem = tabControl.SelectedItem as TabItem;
          if (selectedItem != null && selectedItem.IsMouseOver)
          {
            // Looked up by name in the tab control's template; if that template has no such
            // element, being over the selected tab is enough for MouseOver.
            var selectedContentHost = tabControl.Template.FindName ("PART_SelectedContentHost", tabControl) as FrameworkElement;

            if (selectedContentHost == null || !selectedContentHost.IsMouseOver)
            {
              VisualStateManager.GoToState (this, "MouseOver", useTransitions);
              return;
            }
          }
        }

        VisualStateManager.GoToState (this, "Normal", useTransitions);
      }
    }

    /// <summary>
    /// Move, enter and leave on the tab control all re-evaluate the state, because hovering depends
    /// on which element is currently under the pointer.
    /// </summary>
    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      UpdateVisualState (true);
    }

    private void OnMouseLeave(object sender, MouseEventArgs e)
    {
      UpdateVisualState (true);
    }

    private void OnMouseEnter(object sender, MouseEventArgs e)
    {
      UpdateVisualState (true);
    }

    #endregion
  }
}

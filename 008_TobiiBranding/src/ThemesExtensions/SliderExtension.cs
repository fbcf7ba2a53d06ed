/*
 * Declares attached properties for sliders: a label, a switch for an input box plus that box's
 * format, placeholder and width, and a thumb tooltip. None of them has a change callback, so
 * setting them only stores a value, and nothing changes unless a style, template or binding reads
 * it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.Branding.ThemesExtensions
{
  public static class SliderExtension
  {
    /// <summary>
    /// Defaults to null, as InputFormat and InputPlaceholder also do.
    /// </summary>
    public static readonly DependencyProperty LabelProperty = DependencyProperty.RegisterAttached
    (
      "Label",
      typeof (string),
      typeof (SliderExtension),
      new FrameworkPropertyMetadata (default (object))
    );

    public static string GetLabel(DependencyObject obj)
    {
      return (string) obj.GetValue (LabelProperty);
    }

    public static void SetLabel(DependencyObject obj, string value)
    {
      obj.SetValue (LabelProperty, value);
    }

    /// <summary>
    /// Defaults to false, so the input box stays hidden unless ShowInput is set explicitly.
    /// </summary>
    public static readonly DependencyProperty ShowInputProperty = DependencyProperty.RegisterAttached
    (
      "ShowInput",
      typeof (bool),
      typeof (SliderExtension),
      new FrameworkPropertyMetadata (false)
    );

    public static bool GetShowInput(DependencyObject obj)
    {
      return (bool) obj.GetValue (ShowInputProperty);
    }

    public static void SetShowInput(DependencyObject obj, bool value)
    {
      obj.SetValue (ShowInputProperty, value);
    }

    /// <summary>
    /// Stored exactly as given; nothing in this class parses or checks the format string.
    /// </summary>
    public static readonly DependencyProperty InputFormatProperty = DependencyProperty.RegisterAttached
    (
      "InputFormat",
      typeof (string),
      typeof (SliderExtension), 
      new FrameworkPropertyMetadata (default (object))
    );

    public static string GetInputFormat(DependencyObject obj)
    {
      return (string) obj.GetValue(InputFormatProperty);
    }

    public static void SetInputFormat(DependencyObject obj, string value)
    {
      obj.SetValue (InputFormatProperty, value);
    }

    public static readonly DependencyProperty InputPlaceholderProperty = DependencyProperty.RegisterAttached
    (
      "InputPlaceholder",
      typeof (string),
      typeof (SliderExtension),
      new FrameworkPropertyMetadata (default (object))
    );

    public static string GetInputPlaceholder(DependencyObject obj)
    {
      return (string) obj.GetValue (InputPlaceholderProperty);
    }

    public static void SetInputPlaceholder(DependencyObject obj, string value)
    {
      obj.SetValue(InputPlaceholderProperty, value);
    }

    /// <summary>
    /// Defaults to 75 when InputWidth is not set.
    /// </summary>
    public static readonly DependencyProperty InputWidthProperty = DependencyProperty.RegisterAttached
    (
      "InputWidth",
      typeof (double),
      typeof (SliderExtension),
      new FrameworkPropertyMetadata (75d)
    );

    public static double GetInputWidth(DependencyObject obj)
    {
      return (double) obj.GetValue (InputWidthProperty);
    }

    public static void SetInputWidth(DependencyObject obj, double value)
    {
      obj.SetValue (InputWidthProperty, value);
    }

    /// <summary>
    /// Typed as object, so any tooltip content, such as a string or an element, can be stored; it
    /// defaults to null.
    /// </summary>
    public static readonly DependencyProperty ThumbToolTipProperty = DependencyProperty.RegisterAttached
    (
      "ThumbToolTip",
      typeof (object),
      typeof (SliderExtension),
      new FrameworkPropertyMetadata (default (object))
    );

    public static object GetThumbToolTip(DependencyObject obj)
    {
      return obj.GetValue (ThumbToolTipProperty);
    }

    public static void SetThumbToolTip(DependencyObject obj, object value)
    {
      obj.SetValue (ThumbToolTipProperty, value);
    }
  }
}

using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Convert = System.Convert;
using DataFormats = System.Windows.DataFormats;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Tobii.Branding.Utils;

namespace Tobii.Branding.ThemesExtensions
{
    /// <summary>
    /// Provides attached properties for customizing the appearance of <see cref="TextBox"/> controls.
    /// </summary>
    public static class TextBoxExtension
    {
        /// <summary>
        /// Holds the compiled Regex per text box so the input and paste handlers do not re-parse
        /// the pattern on every keystroke; the leading underscore keeps the name apart from the
        /// public properties.
        /// </summary>
        private static readonly DependencyProperty AttachedRegexFilterProperty = DependencyProperty.RegisterAttached
        (
          "_AttachedRegexFilter",
          typeof (Regex),
          typeof (TextBoxExtension));

        /// <summary>
        /// Gets or sets a regular expression for filtering input keystrokes on the attached <see cref="TextBox"/>.
        /// <para>
        /// When the value of this property is <c>null</c>, no input filtering is applied and all keystrokes are
        /// accepted into the text box.
        /// </para>
        /// <para>
        /// If the new text resulting from a keystroke does not match the regular expression, the keystroke is
        /// discarded.
        /// </para>
        /// </summary>
        /// <remarks>
        /// Pasting from the clipboard also ignores keystrokes if the pasted text does not match the specified
        /// regular expression, but does not involve keystroke filtering per se.
        /// </remarks>
        public static readonly DependencyProperty RegexFilterProperty = DependencyProperty.RegisterAttached
        (
            "RegexFilter",
            typeof (string),
            typeof (TextBoxExtension),
            new FrameworkPropertyMetadata ((s, e) =>
              {
                  TextBox textBox = s as TextBox;
                  if (textBox != null)
                  {
                      // A pattern that is not a valid regular expression throws here, when the
                      // property is set, not later during typing.
                      textBox.SetValue (AttachedRegexFilterProperty, e.NewValue != null ? new Regex((string) e.NewValue) : null);
                      // Handlers are attached only on a null-to-value change and removed only on
                      // value-to-null, so swapping one pattern for another reuses the existing
                      // handlers and never subscribes twice.
                      if (e.OldValue != null && e.NewValue == null)
                      {
                          DataObject.RemovePastingHandler (textBox, OnPaste);
                          textBox.PreviewTextInput -= OnPreviewTextInput;
                      }
                      else if (e.OldValue == null && e.NewValue != null)
                      {
                          textBox.PreviewTextInput += OnPreviewTextInput;
                          DataObject.AddPastingHandler (textBox, OnPaste);
                      }
                  }
              }));

        /// <summary>
        /// Handles typed text; setting Handled drops the keystroke before it reaches the text.
        /// </summary>
        private static void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                Regex regex = tb.GetValue (AttachedRegexFilterProperty) as Regex;

                if (regex != null)
                {
                    // Format new text correctly, because PreviewTextInput event fires
                    // before input textbox value is changed
                    string resultValue = tb.SelectionLength > 0
                      ? tb.Text.Substring (0, tb.SelectionStart) + e.Text + tb.Text.Substring (tb.SelectionStart + tb.SelectionLength)
                      : tb.Text.Insert (tb.SelectionStart, e.Text);

                    // IsMatch is not anchored, so a pattern matches any substring unless it uses ^
                    // and $; for example "[0-9]" accepts "a1" while "^[0-9]*$" does not.
                    e.Handled = !regex.IsMatch (resultValue);
                }
            }
        }

        /// <summary>
        /// Applies the same filter to pasted text, checking the text that would result once the
        /// paste replaces the selection.
        /// </summary>
        private static void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                Regex regex = tb.GetValue (AttachedRegexFilterProperty) as Regex;
                if (regex != null)
                {
                    if (e.DataObject.GetDataPresent (DataFormats.Text))
                    {
                        // A null result from the clipboard data becomes an empty string so the
                        // insert below never receives null.
                        string text = Convert.ToString(e.DataObject.GetData(DataFormats.Text)) ?? string.Empty;

                        // Format new text correctly, because DataObjectPastingEventArgs event fires
                        // before input textbox value is changed
                        string resultValue = tb.SelectionLength > 0
                          ? tb.Text.Substring(0, tb.SelectionStart) + text + tb.Text.Substring(tb.SelectionStart + tb.SelectionLength)
                          : tb.Text.Insert (tb.SelectionStart, text);

                        if (!regex.IsMatch(resultValue))
                        {
                            e.CancelCommand();
                        }
                    }
                    else
                    {
                        // Paste data with no text format is always refused while a filter is set.
                        e.CancelCommand();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating whether the text in the attached <see cref="TextBox"/> is
        /// automatically selected when the  <see cref="TextBox"/> gains focus.
        /// </summary>
        public static readonly DependencyProperty AutoSelectAllTextProperty = DependencyProperty.RegisterAttached
        (
          "AutoSelectAllText",
          typeof (bool),
          typeof (TextBoxExtension),
          new FrameworkPropertyMetadata ((s, e) =>
            {
                TextBox textBox = s as TextBox;
                if (textBox != null)
                {
                    if ((bool) e.NewValue)
                    {
                        // Mouse capture is hooked as well as focus, since a click into an already
                        // focused box raises capture but not a new GotFocus.
                        textBox.GotFocus += OnGotFocus;
                        textBox.GotMouseCapture += OnGotFocus;
                    }
                    else
                    {
                        textBox.GotMouseCapture -= OnGotFocus;
                        textBox.GotFocus -= OnGotFocus;
                    }
                }
            }
        ));

        private static void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Gets or sets a value determining whether the attached <see cref="TextBox"/> should lose keyboard focus
        /// when the Return key is pressed.
        /// </summary>
        public static readonly DependencyProperty UnfocusOnReturnProperty = DependencyProperty.RegisterAttached
        (
          "UnfocusOnReturn",
          typeof (bool),
          typeof (TextBoxExtension),
          new FrameworkPropertyMetadata ((s, e) =>
            {
                TextBox textBox = s as TextBox;
                if (textBox != null)
                {
                    if ((bool) e.NewValue)
                    {
                        textBox.PreviewKeyDown += OnPreviewKeyDown;
                    }
                    else
                    {
                        textBox.PreviewKeyDown -= OnPreviewKeyDown;
                    }
                }
            }
          ));

        /// <summary>
        /// Records whether this extension has bound Text to NumericValue, so the binding is created
        /// once and can be told apart when removed or rebuilt.
        /// </summary>
        private static readonly DependencyProperty IsNumericValueBoundProperty = DependencyProperty.RegisterAttached
        (
          "_IsNumericValueBound",
          typeof(bool),
          typeof(TextBoxExtension)
        );

        /// <summary>
        /// Gets or sets a numeric value corresponding to the text in the attached <see cref="TextBox"/>.
        /// <para>
        /// Uses the value of <see cref="NumericValueFormatProperty"/> when parsing the text.
        /// </para>
        /// <para>
        /// If the text in the text box is empty, the value of this property is <c>null</c>.
        /// </para>
        /// </summary>
        public static readonly DependencyProperty NumericValueProperty = DependencyProperty.RegisterAttached
        (
          "NumericValue",
          typeof (double?),
          typeof (TextBoxExtension), 
          new FrameworkPropertyMetadata (default (object), OnNumericValueChanged)
        );

        /// <summary>
        /// The binding from Text to NumericValue is created when NumericValue becomes non-null;
        /// setting it to null while the text is not empty drops the binding, which clears the text.
        /// </summary>
        private static void OnNumericValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = d as TextBox;

            if (tb != null)
            {
                // The flag check keeps later value changes from recreating a binding that already
                // exists.
                if (e.NewValue != null && !((bool) tb.GetValue (IsNumericValueBoundProperty))) // null -> value
                {
                    // Text is bound back to this same text box's NumericValue, updated on lost
                    // focus so partial input is not parsed on every keystroke.
                    Binding binding = new Binding
                    {
                        Source = tb,
                        Path = new PropertyPath (NumericValueProperty),
                        Mode = BindingMode.TwoWay,
                        Converter = new DoubleToStringConverter(),
                        ConverterParameter = GetNumericValueFormat(tb),
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                    };

                    BindingOperations.SetBinding (tb, TextBox.TextProperty, binding);
                    tb.SetValue (IsNumericValueBoundProperty, true);
                }
                else if (e.NewValue == null && !string.IsNullOrEmpty (tb.Text)) // value -> null
                {
                    BindingOperations.ClearBinding (tb, TextBox.TextProperty);
                    tb.SetValue (IsNumericValueBoundProperty, false);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value representing the format to use parsing the value of
        /// <see cref="NumericValueProperty"/> from the text in the attached <see cref="TextBox"/>.
        /// </summary>
        public static readonly DependencyProperty NumericValueFormatProperty = DependencyProperty.RegisterAttached
        (
          "NumericValueFormat",
          typeof (string),
          typeof(TextBoxExtension),
          new FrameworkPropertyMetadata (default (object), OnNumericValueFormatChanged)
        );

        /// <summary>
        /// A Binding cannot be changed once in use, so a new format is applied by building and
        /// setting a fresh binding; with no binding yet, the format is read when the first one is
        /// made.
        /// </summary>
        private static void OnNumericValueFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = d as TextBox;

            if (tb != null)
            {
                if ((bool) tb.GetValue (IsNumericValueBoundProperty))
                {
                    Binding binding = new Binding
                    {
                        Source = tb,
                        Path = new PropertyPath (NumericValueProperty),
                        Mode = BindingMode.TwoWay,
                        Converter = new DoubleToStringConverter(),
                        ConverterParameter = GetNumericValueFormat (tb),
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                    };

                    BindingOperations.SetBinding (tb, TextBox.TextProperty, binding);
                }
            }
        }

        /// <summary>
        /// Return clears both the logical focus in the focus scope and the keyboard focus; lost
        /// focus then pushes the text through the LostFocus binding into NumericValue.
        /// </summary>
        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null && e.Key == Key.Return)
            {
                // make text box lose focus
                FocusManager.SetFocusedElement (FocusManager.GetFocusScope(textBox), null);
                Keyboard.ClearFocus();
            }
        }

        /// <summary>
        /// Gets or sets a value used as a watermark on the attached <see cref="TextBox"/> if there is no
        /// input to display.
        /// </summary>
        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.RegisterAttached
        (
          "Placeholder",
          typeof (string),
          typeof (TextBoxExtension),
          new FrameworkPropertyMetadata (default (object)));

        /// <summary>
        /// Gets the value of the <see cref="RegexFilterProperty"/> attached property for the specified
        /// <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> from which to get the value of the <see cref="RegexFilterProperty"/>
        /// attached property.
        /// </param>
        /// <returns>
        /// The value of the <see cref="RegexFilterProperty"/> attached property.
        /// </returns>
        public static string GetRegexFilter(DependencyObject obj)
        {
            // Returns the pattern text; the compiled Regex is kept in a separate private attached
            // property.
            return (string) obj.GetValue (RegexFilterProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="RegexFilterProperty"/> attached property to the specified value on
        /// the specified <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> on which to set the value of the <see cref="RegexFilterProperty"/>
        /// attached property.
        /// </param>
        /// <param name="value">
        /// Value to set on the <see cref="RegexFilterProperty"/> attached property.
        /// </param>
        public static void SetRegexFilter(DependencyObject obj, string value)
        {
            obj.SetValue (RegexFilterProperty, value);
        }

        /// <summary>
        /// Gets the value of the <see cref="AutoSelectAllTextProperty"/> attached property for the specified
        /// <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> from which to get the value of the
        /// <see cref="AutoSelectAllTextProperty"/> attached property.
        /// </param>
        /// <returns>
        /// The value of the <see cref="AutoSelectAllTextProperty"/> attached property.
        /// </returns>
        public static bool GetAutoSelectAllText(DependencyObject obj)
        {
            return (bool) obj.GetValue (AutoSelectAllTextProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="AutoSelectAllTextProperty"/> attached property to the specified value on
        /// the specified <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> on which to set the value of the
        /// <see cref="AutoSelectAllTextProperty"/> attached property.
        /// </param>
        /// <param name="value">
        /// Value to set on the <see cref="AutoSelectAllTextProperty"/> attached property.
        /// </param>
        public static void SetAutoSelectAllText(DependencyObject obj, bool value)
        {
            obj.SetValue (AutoSelectAllTextProperty, value);
        }

        /// <summary>
        /// Gets the value of the <see cref="UnfocusOnReturnProperty"/> attached property for the specified
        /// <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> from which to get the value of the
        /// <see cref="UnfocusOnReturnProperty"/> attached property.
        /// </param>
        /// <returns>
        /// The value of the <see cref="UnfocusOnReturnProperty"/> attached property.
        /// </returns>
        public static bool GetUnfocusOnReturn(DependencyObject obj)
        {
            return (bool) obj.GetValue (UnfocusOnReturnProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="UnfocusOnReturnProperty"/> attached property to the specified value on
        /// the specified <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> on which to set the value of the
        /// <see cref="UnfocusOnReturnProperty"/> attached property.
        /// </param>
        /// <param name="value">
        /// Value to set on the <see cref="UnfocusOnReturnProperty"/> attached property.
        /// </param>
        public static void SetUnfocusOnReturn(DependencyObject obj, bool value)
        {
            obj.SetValue (UnfocusOnReturnProperty, value);
        }

        /// <summary>
        /// Gets the value of the <see cref="NumericValueProperty"/> attached property for the specified
        /// <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> from which to get the value of the
        /// <see cref="NumericValueProperty"/> attached property.
        /// </param>
        /// <returns>
        /// The value of the <see cref="NumericValueProperty"/> attached property.
        /// </returns>
        public static double? GetNumericValue(DependencyObject obj)
        {
            return (double?) obj.GetValue(NumericValueProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="NumericValueProperty"/> attached property to the specified value on
        /// the specified <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> on which to set the value of the <see cref="NumericValueProperty"/>
        /// attached property.
        /// </param>
        /// <param name="value">
        /// Value to set on the <see cref="NumericValueProperty"/> attached property.
        /// </param>
        public static void SetNumericValue(DependencyObject obj, double? value)
        {
            obj.SetValue (NumericValueProperty, value);
        }

        /// <summary>
        /// Gets the value of the <see cref="NumericValueFormatProperty"/> attached property for the specified
        /// <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> from which to get the value of the
        /// <see cref="NumericValueFormatProperty"/> attached property.
        /// </param>
        /// <returns>
        /// The value of the <see cref="NumericValueFormatProperty"/> attached property.
        /// </returns>
        public static string GetNumericValueFormat(DependencyObject obj)
        {
            return (string) obj.GetValue (NumericValueFormatProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="NumericValueFormatProperty"/> attached property to the specified
        /// <paramref name="value"/> on the specified <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> on which to set the value of the
        /// <see cref="NumericValueFormatProperty"/> attached property.
        /// </param>
        /// <param name="value">
        /// Value to set on the <see cref="NumericValueFormatProperty"/> attached property.
        /// </param>
        public static void SetNumericValueFormat(DependencyObject obj, string value)
        {
            obj.SetValue (NumericValueFormatProperty, value);
        }

        /// <summary>
        /// Gets the value of the <see cref="PlaceholderProperty"/> attached property for the specified
        /// <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> from which to get the value of the
        /// <see cref="PlaceholderProperty"/> attached property.
        /// </param>
        /// <returns>
        /// The value of the <see cref="PlaceholderProperty"/> attached property.
        /// </returns>
        public static string GetPlaceholder(DependencyObject obj)
        {
            return (string) obj.GetValue(PlaceholderProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="PlaceholderProperty"/> attached property to the specified value on
        /// the specified <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> on which to set the value of the <see cref="PlaceholderProperty"/>
        /// attached property.
        /// </param>
        /// <param name="value">
        /// Value to set on the <see cref="PlaceholderProperty"/> attached property.
        /// </param>
        public static void SetPlaceholder(DependencyObject obj, string value)
        {
            obj.SetValue (PlaceholderProperty, value);
        }
    }
}

// Stand-in for Caliburn.Micro.Platform 3.x: Message.Attach, its parser, ActionMessage and
// ActionExecutionContext.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using InteractivityEventTrigger = System.Windows.Interactivity.EventTrigger;
using TriggerBase = System.Windows.Interactivity.TriggerBase;

namespace Caliburn.Micro
{
    /// <summary>
    /// Message.Attach="[Event SelectionChanged] = [Action Method(ElementName)]; Other" (or just
    /// "Method(args)" on the element's default event) adds triggers that call view model methods.
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        private static readonly DependencyProperty MessageTriggersProperty = DependencyProperty.RegisterAttached(
            "MessageTriggers", typeof(List<TriggerBase>), typeof(Message), new PropertyMetadata(null));

        public static void SetAttach(DependencyObject d, string attachText)
        {
            d.SetValue(AttachProperty, attachText);
        }

        public static string GetAttach(DependencyObject d)
        {
            return d.GetValue(AttachProperty) as string;
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            var allTriggers = Interaction.GetTriggers(d);
            if (d.GetValue(MessageTriggersProperty) is List<TriggerBase> previous)
            {
                foreach (var trigger in previous)
                {
                    allTriggers.Remove(trigger);
                }
            }

            var created = Parser.Parse(d, e.NewValue as string);
            foreach (var trigger in created)
            {
                allTriggers.Add(trigger);
            }

            d.SetValue(MessageTriggersProperty, created);
        }
    }

    internal static class Parser
    {
        public static List<TriggerBase> Parse(DependencyObject target, string text)
        {
            var triggers = new List<TriggerBase>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return triggers;
            }

            foreach (var messageText in Split(text, ';'))
            {
                var actionText = messageText.Trim();
                if (actionText.Length == 0)
                {
                    continue;
                }

                string eventName;
                if (actionText.StartsWith("["))
                {
                    var parts = actionText.Split(new[] { '=' }, 2);
                    var triggerText = parts[0].Trim().TrimStart('[').TrimEnd(']').Trim();
                    eventName = triggerText.StartsWith("Event ") ? triggerText.Substring("Event ".Length).Trim() : triggerText;
                    actionText = parts.Length > 1 ? parts[1].Trim().TrimStart('[').TrimEnd(']').Trim() : string.Empty;
                    if (actionText.StartsWith("Action "))
                    {
                        actionText = actionText.Substring("Action ".Length).Trim();
                    }
                }
                else
                {
                    eventName = DefaultEventFor(target);
                }

                var trigger = new InteractivityEventTrigger { EventName = eventName };
                trigger.Actions.Add(CreateMessage(actionText));
                triggers.Add(trigger);
            }

            return triggers;
        }

        private static string DefaultEventFor(DependencyObject target)
        {
            switch (target)
            {
                case ButtonBase _:
                case MenuItem _:
                    return "Click";
                case TextBox _:
                    return "TextChanged";
                case Selector _:
                    return "SelectionChanged";
                default:
                    return "Loaded";
            }
        }

        /// <summary>
        /// "Method(arg1, arg2)" gives the method name and the raw parameter texts.
        /// </summary>
        private static ActionMessage CreateMessage(string messageText)
        {
            var message = new ActionMessage();
            var openingParenthesis = messageText.IndexOf('(');
            if (openingParenthesis < 0)
            {
                message.MethodName = messageText.Trim();
                return message;
            }

            message.MethodName = messageText.Substring(0, openingParenthesis).Trim();
            var closingParenthesis = messageText.LastIndexOf(')');
            var parameterText = messageText.Substring(openingParenthesis + 1,
                (closingParenthesis < 0 ? messageText.Length : closingParenthesis) - openingParenthesis - 1);
            message.Parameters.AddRange(Split(parameterText, ',').Select(p => p.Trim()).Where(p => p.Length > 0));
            return message;
        }

        private static IEnumerable<string> Split(string text, char separator)
        {
            var current = new StringBuilder();
            var inQuotes = false;
            var depth = 0;
            foreach (var c in text)
            {
                if (c == '\'')
                {
                    inQuotes = !inQuotes;
                }
                else if (!inQuotes && (c == '(' || c == '['))
                {
                    depth++;
                }
                else if (!inQuotes && (c == ')' || c == ']'))
                {
                    depth--;
                }

                if (c == separator && !inQuotes && depth == 0)
                {
                    yield return current.ToString();
                    current.Clear();
                    continue;
                }

                current.Append(c);
            }

            yield return current.ToString();
        }
    }

    public class ActionExecutionContext
    {
        public ActionMessage Message { get; set; }

        public FrameworkElement Source { get; set; }

        public object Target { get; set; }

        public MethodInfo Method { get; set; }
    }

    /// <summary>
    /// Calls MethodName on the data context of the element it is attached to, unless a
    /// Can{MethodName} property says false.
    /// </summary>
    public class ActionMessage : TriggerAction<FrameworkElement>
    {
        public string MethodName { get; set; }

        internal List<string> Parameters { get; } = new List<string>();

        /// <summary>
        /// Runs an action; handlers may be added to see every action invoked.
        /// </summary>
        public static Action<ActionExecutionContext> InvokeAction = context =>
        {
            var values = DetermineParameters(context);
            // A returned Task or IResult is not run as a coroutine here, unlike the package.
            context.Method.Invoke(context.Target, values);
        };

        protected override void Invoke(object eventArgs)
        {
            var target = AssociatedObject?.DataContext;
            if (target == null)
            {
                return;
            }

            var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == MethodName).ToList();
            // The package matches on name and parameter count only; this stub falls back to the
            // first public method of that name.
            var method = methods.FirstOrDefault(m => m.GetParameters().Length == Parameters.Count) ?? methods.FirstOrDefault();
            if (method == null)
            {
                throw new InvalidOperationException($"No target found for method {MethodName}.");
            }

            var guard = target.GetType().GetProperty("Can" + MethodName);
            // On a false guard this stub skips the call; the package instead disables the element
            // and by default does not check the guard during invocation.
            if (guard != null && guard.PropertyType == typeof(bool) && !(bool)guard.GetValue(target))
            {
                return;
            }

            InvokeAction(new ActionExecutionContext
            {
                Message = this,
                Source = AssociatedObject,
                Target = target,
                Method = method
            });
        }

        private static object[] DetermineParameters(ActionExecutionContext context)
        {
            var parameterInfos = context.Method.GetParameters();
            var specs = context.Message.Parameters;
            var values = new object[parameterInfos.Length];
            for (var i = 0; i < parameterInfos.Length; i++)
            {
                if (i >= specs.Count || specs[i] == "$default")
                {
                    // Nothing given for it: its default value.
                    values[i] = parameterInfos[i].HasDefaultValue
                        ? parameterInfos[i].DefaultValue
                        : CoerceValue(parameterInfos[i].ParameterType, null);
                    continue;
                }

                values[i] = CoerceValue(parameterInfos[i].ParameterType, Evaluate(specs[i], context));
            }

            return values;
        }

        /// <summary>
        /// The value of the element the parameter names; otherwise the text itself.
        /// </summary>
        private static object Evaluate(string spec, ActionExecutionContext context)
        {
            if (context.Source?.FindName(spec) is FrameworkElement element)
            {
                switch (element)
                {
                    case TextBox textBox:
                        return textBox.Text;
                    case ToggleButton toggleButton:
                        return toggleButton.IsChecked;
                    case Selector selector:
                        return selector.SelectedItem;
                    case RangeBase rangeBase:
                        return rangeBase.Value;
                    default:
                        return element.DataContext;
                }
            }

            // Special values such as $eventArgs, $dataContext or $source are not handled here and
            // come back as the text itself, unlike the package.
            return spec;
        }

        private static object CoerceValue(Type destinationType, object value)
        {
            if (value == null)
            {
                return destinationType.IsValueType ? Activator.CreateInstance(destinationType) : null;
            }

            if (destinationType.IsInstanceOfType(value))
            {
                return value;
            }

            var underlying = Nullable.GetUnderlyingType(destinationType) ?? destinationType;
            if (underlying.IsEnum)
            {
                return Enum.Parse(underlying, value.ToString(), true);
            }

            return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
        }
    }
}

// Stand-in for Caliburn.Micro 3.x: INotifyPropertyChangedEx and PropertyChangedBase.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Caliburn.Micro
{
    public interface INotifyPropertyChangedEx : INotifyPropertyChanged
    {
        void NotifyOfPropertyChange(string propertyName);

        void Refresh();
    }

    /// <summary>
    /// Raises PropertyChanged on the UI thread (through Execute).
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChangedEx
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Refresh()
        {
            NotifyOfPropertyChange(string.Empty);
        }

        public virtual void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            // Caliburn.Micro also skips raising when IsNotifying is false. This stub has no
            // IsNotifying, so it always raises.
            if (PropertyChanged != null)
            {
                Execute.OnUIThread(() => OnPropertyChanged(new PropertyChangedEventArgs(propertyName)));
            }
        }

        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(property.GetMemberInfo().Name);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Assigns the field and notifies when the value differs; returns whether it changed.
        /// </summary>
        public virtual bool Set<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (Equals(oldValue, newValue))
            {
                return false;
            }

            oldValue = newValue;
            NotifyOfPropertyChange(propertyName ?? string.Empty);
            return true;
        }
    }

    internal static class ExpressionExtensions
    {
        public static System.Reflection.MemberInfo GetMemberInfo(this Expression expression)
        {
            var lambda = (LambdaExpression)expression;
            MemberExpression memberExpression = lambda.Body is UnaryExpression unary
                ? (MemberExpression)unary.Operand
                : (MemberExpression)lambda.Body;
            return memberExpression.Member;
        }
    }
}

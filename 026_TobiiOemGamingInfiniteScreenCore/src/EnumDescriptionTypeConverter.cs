using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	/// <summary>
	/// Shows an enum member as the text of its Description attribute, or its name without one.
	/// </summary>
	public class EnumDescriptionTypeConverter : EnumConverter
	{
		public EnumDescriptionTypeConverter(Type type) : base(type)
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value != null)
			{
				// By value: a member with a second name may ToString as either name.
				var description = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => value.Equals(f.GetValue(null)))
					.SelectMany(f => f.GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>()).FirstOrDefault();
				if (description != null)
				{
					return description.Description;
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}

/*
 * Extends the TimePicker with three bindable settings: a border flag and a lower and upper time
 * bound. Each is a plain one-way bindable property with a default, read and written through
 * GetValue and SetValue. The class itself never reads these values or checks Time against the
 * bounds, and nothing stops MinimumTime from being set above MaximumTime.
 */
using System;
using Xamarin.Forms;

namespace QuariTor.Views
{
    public class ExtendedTimePicker : TimePicker
    {
		public ExtendedTimePicker()
		{
		}

		/// <summary>
		/// Defaults to true, so HasBorder reads true until a binding or setter changes it.
		/// </summary>
		public static readonly BindableProperty HasBorderProperty =
			BindableProperty.Create(
				propertyName: nameof(HasBorder),
				returnType: typeof(bool),
				declaringType: typeof(ExtendedTimePicker),
				defaultValue: true,
				defaultBindingMode: BindingMode.OneWay);

		public bool HasBorder
		{
			get { return (bool)GetValue(HasBorderProperty); }
			set { SetValue(HasBorderProperty, value); }
		}

		public static readonly BindableProperty MinimumTimeProperty =
			BindableProperty.Create(
				propertyName: nameof(MinimumTime),
				returnType: typeof(TimeSpan),
				declaringType: typeof(ExtendedTimePicker),
				defaultValue: TimeSpan.Zero,
				defaultBindingMode: BindingMode.OneWay);
		
		public TimeSpan MinimumTime
		{
			get { return (TimeSpan)GetValue(MinimumTimeProperty); }
			set { SetValue(MinimumTimeProperty, value); }
		}
		
		/// <summary>
		/// Defaults to 24 hours, so together with the zero MinimumTime the default range covers a
		/// whole day.
		/// </summary>
		public static readonly BindableProperty MaximumTimeProperty =
			BindableProperty.Create(
				propertyName: nameof(MaximumTime),
				returnType: typeof(TimeSpan),
				declaringType: typeof(ExtendedTimePicker),
				defaultValue: new TimeSpan(24, 0,0),
				defaultBindingMode: BindingMode.OneWay);
		
		public TimeSpan MaximumTime
		{
			get { return (TimeSpan)GetValue(MaximumTimeProperty); }
			set { SetValue(MaximumTimeProperty, value); }
		}
    }
}

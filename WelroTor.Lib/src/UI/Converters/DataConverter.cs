/*
 * Small binding converters: a DateTime to a foreground color, a bool to a Visibility, an enum to a
 * radio-button bool and back, a fixed comparison of two values, the last segment of a path, and an
 * inverted Visibility.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Common.Constants;
using WelroTor.Lib.UI.Converters.Base;

namespace WelroTor.Lib.UI.Converters
{
    [ValueConversion(typeof(DateTime), typeof(SolidColorBrush))]
    public class DateTimeForegroundConverter : Converter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime v)
            {
                // The default DateTime gets the lighter fixed brush and any other value gets the
                // darker one; input that is not a DateTime throws.
                return v == default(DateTime) ? new SolidColorBrush(System.Windows.Media.Color.FromRgb(212, 212, 212)) : new SolidColorBrush(System.Windows.Media.Color.FromRgb(34, 34, 34));
            }

            throw new NotSupportedException("DateTimeForegroundConverter - value is not DateTime");
        }
    }

    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BooleanVisibilityConverter : Converter
    {
        public override object Convert(object value, Type t, object parameter, CultureInfo c)
        {
            if (value is bool b)
            {
                // Anything that is not a bool, null included, is collapsed.
                return b ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
    }

    [ValueConversion(typeof(Enum), typeof(bool))]
    public class EnumBooleanConverter : Converter
    {
        public override object Convert(object value, Type t, object parameter, CultureInfo c)
        {
            if (parameter == null)
            {
                return false;
            }

            var p = parameter.ToString();

            // True only when the parameter names a defined member of the value's enum type and
            // that member equals the value. With value A, parameter "A" gives true and parameter
            // "B" gives false.
            return value != null && !string.IsNullOrEmpty(p) && Enum.IsDefined(value.GetType(), p) &&
                   Enum.Parse(value.GetType(), p).Equals(value);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo c)
        {
            // An unchecked radio leaves the selection to the one that was checked.
            if (value is false)
                return Binding.DoNothing;

            if (parameter == null)
            {
                return false;
            }

            var parameterString = parameter.ToString();

            // When the parameter names no member of the target enum, a non-null value maps to the
            // member whose numeric value is zero, and a null value throws.
            if (value == null || string.IsNullOrEmpty(parameterString) || !Enum.IsDefined(targetType, parameterString))
            {
                if (value != null)
                {
                    return Enum.Parse(targetType, "0");
                }
                throw new NullReferenceException();
            }

            // A checked radio selects the member named by its parameter.
            return Enum.Parse(targetType, parameterString);
        }
    }

    [ValueConversion(typeof(object), typeof(bool))]
    [System.Windows.Markup.MarkupExtensionReturnType(typeof(EnumComparator))]
    public class EnumComparator : MarkupConverter
    {
        /// <summary>
        /// ConstructorArgument tells XAML serialization which constructor parameter sets this
        /// property.
        /// </summary>
        [System.Windows.Markup.ConstructorArgument("Value")]
        public object Value { get; set; }

        [System.Windows.Markup.ConstructorArgument("Key")]
        public object Key { get; set; }
        public EnumComparator(object value, object key)
        {
            Value = value;
            Key = key;
        }

        public override object Convert(object v, Type t, object p, CultureInfo c)
        {
            // The bound value is ignored; the result depends only on whether Value and Key have
            // the same string form.
            return Value.ToString() == Key.ToString();
        }
    }


    [ValueConversion(typeof(string), typeof(string))]
    public class ShortPath : Converter
    {
        public override object Convert(object v, Type t, object p, CultureInfo c)
        {

            return Shorten(v as string);
        }

        public static string Shorten(string path)
        {
            // Keeps what follows the last Env.SEP. Without a separator, LastIndexOf returns -1 and
            // the whole path is kept. Example: a path of length 10 with its last separator at
            // index 3 gives start 4 and length 6. Null passes through as null.
            return path?.Substring(path.LastIndexOf(Env.SEP) + 1, path.Length - path.LastIndexOf(Env.SEP) - 1);
        }
    }

    [ValueConversion(typeof(Enum), typeof(Enum))]
    public class VisibilityInverter : Converter
    {
        public override object Convert(object v, Type t, object p, CultureInfo c)
        {
            // Hidden is treated like Visible and becomes Collapsed, and ConvertBack applies the
            // same inversion.
            return (Visibility)v == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        }

        public override object ConvertBack(object v, Type t, object p, CultureInfo c)
        {
            return (Visibility)v == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

/*
 * Base classes for WPF value converters. Subclasses implement only Convert, and ConvertBack throws
 * NotSupportedException unless it is overridden. MultiConverter does not allow that override,
 * because its ConvertBack is not virtual.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelroTor.Lib.UI.Converters.Base
{
    public abstract class Converter : IValueConverter
    {
        public abstract object Convert(object v, Type t, object p, CultureInfo c);

        public virtual object ConvertBack(object v, Type t, object p, CultureInfo c)
        {
            throw new NotSupportedException();
        }
    }

    public abstract class MultiConverter : IMultiValueConverter
    {
        public abstract object Convert(object[] v, Type t, object p, CultureInfo c);

        public object[] ConvertBack(object v, Type[] t, object p, CultureInfo c)
        {
            throw new NotSupportedException();
        }
    }

    public abstract class MarkupConverter : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        public abstract object Convert(object v, Type t, object p, CultureInfo c);

        /// <summary>
        /// Returning itself lets a subclass be written inline in XAML as a markup extension and act
        /// directly as the binding converter, with no resource entry.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public virtual object ConvertBack(object v, Type t, object p, CultureInfo c)
        {
            throw new NotSupportedException();
        }
    }
}

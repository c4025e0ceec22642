using System;
using System.Reflection;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml;

namespace WelroTor.Lib.UI.Controls
{
    /// <summary>
    /// Loads a view's XAML also for its code-only subclasses in other assemblies.
    /// </summary>
    public static class UserControlExtensions
    {
        /// <summary>
        /// Loads the XAML of the control's nearest WelroTor.Lib class (Builder, BaseTab, Terminal)
        /// into the control. The generated InitializeComponent (Application.LoadComponent) refuses a
        /// control whose class sits in another assembly than the XAML, so for those the compiled
        /// XAML is read into the control here.
        /// </summary>
        public static void InitComponent(this UserControl control)
        {
            var type = control.GetType();
            while (type.Assembly != typeof(UserControlExtensions).Assembly)
                type = type.BaseType;

            if (control.GetType().Assembly == type.Assembly)
            {
                ((IComponentConnector)control).InitializeComponent();
                return;
            }

            var path = type.Namespace.Substring("WelroTor.Lib.".Length).Replace('.', '/');
            var uri = new Uri($"/WelroTor.Lib;component/{path}/{type.Name}.xaml".ToLowerInvariant(), UriKind.Relative);
            using var stream = Application.GetResourceStream(uri).Stream;
            var reader = new Baml2006Reader(stream, new XamlReaderSettings { LocalAssembly = type.Assembly });
            var names = new NameScope();
            NameScope.SetNameScope(control, names);
            var writer = new XamlObjectWriter(reader.SchemaContext, new XamlObjectWriterSettings { RootObjectInstance = control, ExternalNameScope = names, RegisterNamesOnExternalNamescope = true });
            XamlServices.Transform(reader, writer);

            // The named elements' fields are filled by name, as the generated loader would.
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (names.FindName(field.Name) is object element && field.FieldType.IsInstanceOfType(element))
                    field.SetValue(control, element);
        }
    }
}

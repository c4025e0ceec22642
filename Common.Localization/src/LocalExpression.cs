using System;
using System.Windows.Markup;
using System.Xaml;

namespace Common.Localization
{
    /// <summary>
    /// XAML markup extension: the text of the localization item with the given name, searched in
    /// the XAML root's class (and its nested localization nodes).
    /// </summary>
    public class LocalExpression : MarkupExtension
    {
        public string Name { get; set; }

        public LocalExpression(string name) => Name = name;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var root = (serviceProvider.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider)?.RootObject;
            return root == null ? Name : LocalizationNode.SearchItem(root.GetType(), Name)?.ToString() ?? Name;
        }
    }
}

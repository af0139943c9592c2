/*
 * Shell content item with an extra bindable string, Glyph, so an icon glyph can be bound or styled
 * per tab or flyout entry.
 */
using Microsoft.Maui.Controls;


namespace Analitico.Models
{
    public class FAShellContent : ShellContent
    {
        public static readonly BindableProperty GlyphProperty = BindableProperty.Create(nameof(Glyph), typeof(string), typeof(BaseShellItem), default(string), BindingMode.OneWay);

        /// <summary>
        /// Goes through GetValue/SetValue so bindings see each change; it is null until set.
        /// </summary>
        public string Glyph
        {
            get { return (string)GetValue(GlyphProperty); }
            set { SetValue(GlyphProperty, value); }
        }
    }
}

/*
 * A horizontal row showing one data item. Its bindable Title, Value and Glyph are plain strings
 * that default to empty. The constructor makes the control its own binding context, so its markup
 * binds to them.
 */
using Microsoft.Maui.Controls;

namespace Analitico.Views.Site.Components;

/// <summary>
/// One item of data: its icon (a FASolid glyph), its title and its value.
/// </summary>
public partial class IconItemDisplayer : HorizontalStackLayout {

    private static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(IconItemDisplayer), string.Empty);
    public string Title {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    private static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(IconItemDisplayer), string.Empty);
    public string Value {
        get => (string)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    private static readonly BindableProperty GlyphProperty = BindableProperty.Create(nameof(Glyph), typeof(string), typeof(IconItemDisplayer), string.Empty);
    public string Glyph {
        get => (string)GetValue(GlyphProperty);
        set => SetValue(GlyphProperty, value);
    }

    public IconItemDisplayer() {
        InitializeComponent();
        BindingContext = this;
    }
}

using Microsoft.Maui.Controls;

namespace Analitico.Views.Site.Components;

/// <summary>
/// A section of a page: its title, then the views placed inside it.
/// </summary>
public partial class Content : VerticalStackLayout {

    private static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Content), string.Empty);
    public string Title {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public Content() {
        InitializeComponent();
    }
}

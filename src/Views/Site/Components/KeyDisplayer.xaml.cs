/*
 * Shows a titled key that the user can tap to copy. It is built as a vertical stack whose Title,
 * Value and Placeholder are bindable string properties that default to empty.
 */
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;

namespace Analitico.Views.Site.Components;

public partial class KeyDisplayer : VerticalStackLayout {


    private static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(KeyDisplayer), string.Empty);
    public string Title {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    private static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(KeyDisplayer), string.Empty);
    public string Value {
        get => (string)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    private static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(KeyDisplayer), string.Empty);
    public string Placeholder {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    public KeyDisplayer() {
        InitializeComponent();
        // Making itself the binding context lets the XAML bind directly to Title, Value and
        // Placeholder rather than to whatever context the parent supplies.
        BindingContext = this;
    }


    private async void CopyToClipboard(object sender, TappedEventArgs e) {
        // Copies txtKey.Text, the text the control is showing, rather than reading the Value
        // property.
        await Clipboard.SetTextAsync(txtKey.Text);
    }
}

/*
 * A reusable labeled text field. It has bindable title, placeholder, text, length limit and
 * password flag, an event raised when the entry is completed, and methods that move focus to or
 * from the named view txtEntry. The constructor makes the control its own binding context, so
 * bindings in its markup read these properties.
 */
using Microsoft.Maui.Controls;

namespace Analitico.Views.Site.Components;

/// <summary>
/// A titled entry inside a border; completing the entry raises ExecuteOnComplete.
/// </summary>
public partial class BorderEntry : VerticalStackLayout {

    private static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(BorderEntry), string.Empty);
    public string Title {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    private static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(BorderEntry), string.Empty);
    public string Placeholder {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    /// <summary>
    /// Text binds two-way by default, so a binding on it carries changes back to its source.
    /// </summary>
    private static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(BorderEntry), string.Empty, BindingMode.TwoWay);
    public string Text {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// The default of int.MaxValue leaves the length unlimited until a page sets one.
    /// </summary>
    private static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(BorderEntry), int.MaxValue);
    public int MaxLength {
        get => (int)GetValue(MaxLengthProperty);
        set => SetValue(MaxLengthProperty, value);
    }

    private static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(BorderEntry), false);
    public bool IsPassword {
        get => (bool)GetValue(IsPasswordProperty);
        set => SetValue(IsPasswordProperty, value);
    }

    public event EventHandler ExecuteOnComplete;

    public BorderEntry() {
        InitializeComponent();
        BindingContext = this;
    }

    public void TxtFocus() => txtEntry.Focus();

    public void TxtUnfocus() => txtEntry.Unfocus();

    /// <summary>
    /// Re-raised with this control as the sender, not the view that completed.
    /// </summary>
    private void OnCompleted(object sender, EventArgs e) => ExecuteOnComplete?.Invoke(this, e);
}

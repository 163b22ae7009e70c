using Xamarin.Forms;

namespace BralaNix.CustomControl
{
    /// <summary>
    /// A spinner with a line of text under it, shown only while IsLoading is true.
    /// </summary>
    public class LoadingIndicator : ContentView
    {
        public static readonly BindableProperty IsLoadingProperty =
            BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(LoadingIndicator), false,
                propertyChanged: (b, o, n) => ((LoadingIndicator)b).IsVisible = (bool)n);

        public static readonly BindableProperty LoadingIndicatorColorProperty =
            BindableProperty.Create(nameof(LoadingIndicatorColor), typeof(Color), typeof(LoadingIndicator), Color.Default);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(LoadingIndicator), string.Empty);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(LoadingIndicator), Color.Default);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(LoadingIndicator), 14.0);

        public LoadingIndicator()
        {
            IsVisible = false;
            var spinner = new ActivityIndicator { IsRunning = true };
            spinner.SetBinding(ActivityIndicator.ColorProperty, new Binding(nameof(LoadingIndicatorColor), source: this));
            var label = new Label { HorizontalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(TextFontSize), source: this));
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Children = { spinner, label }
            };
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public Color LoadingIndicatorColor
        {
            get { return (Color)GetValue(LoadingIndicatorColorProperty); }
            set { SetValue(LoadingIndicatorColorProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double TextFontSize
        {
            get { return (double)GetValue(TextFontSizeProperty); }
            set { SetValue(TextFontSizeProperty, value); }
        }
    }
}

using Xamarin.Forms;

namespace BralaNix.Views.ControlTemplates
{
    /// <summary>
    /// A spinner over the page, shown only while ShowBusy is true.
    /// </summary>
    public class BusyTemplate : ContentView
    {
        public static readonly BindableProperty ShowBusyProperty =
            BindableProperty.Create(nameof(ShowBusy), typeof(bool), typeof(BusyTemplate), false,
                propertyChanged: (b, o, n) => ((BusyTemplate)b).IsVisible = (bool)n);

        public BusyTemplate()
        {
            IsVisible = false;
            Content = new ActivityIndicator { IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        }

        public bool ShowBusy
        {
            get { return (bool)GetValue(ShowBusyProperty); }
            set { SetValue(ShowBusyProperty, value); }
        }
    }
}

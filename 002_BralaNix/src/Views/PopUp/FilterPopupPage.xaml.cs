/*
 * Presents a popup where the user picks either a date-range filter or a time window, stores the
 * choice in App's static strings, and broadcasts it on apply. The constructor shows one of two
 * sections and re-checks the boxes that match the stored values. Tap handlers only tick a box. The
 * CheckedChanged handlers then record the value and untick the others, so the boxes act like radio
 * buttons. The apply handlers close the popup and then send the stored value through
 * MessagingCenter.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.PopUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// An _index of 1 shows only the hours section. Any other value shows the year section,
        /// hides the hours section and changes the header.
        /// </summary>
        public FilterPopupPage(int _index)
        {
            InitializeComponent();
            if (_index == 1)
            {
                stkYear.IsVisible = false;
            }
            else
            {
                stkYear.IsVisible = true;
                stkHours.IsVisible = false;
                lblHeader.Text = "Filter Results";
            }

            // Each box checked here raises its CheckedChanged handler, which writes the same
            // string back to App.
            GetSelectedCheck(App.selectedFilter);
            GetSelectedCheck(App.selectedTime);
        }

        void Filter_Tapped(object sender, EventArgs e)
        {
            // Values without a case do nothing. Ticking a box here runs Filter_CheckedChanged,
            // which clears the other boxes.
            switch (Convert.ToInt16(((TappedEventArgs)(e)).Parameter))
            {
                case 2: chkWeek.IsChecked = true; break;
                case 3: chkMonth.IsChecked = true; break;
                case 4: chkYear.IsChecked = true; break;
            }
        }

        void Time_Tapped(object sender, EventArgs e)
        {
            switch (Convert.ToInt16(((TappedEventArgs)(e)).Parameter))
            {
                case 1: chkHour.IsChecked = true; break;
                case 2: chkToday.IsChecked = true; break;
            }
        }

        async void ClosePop_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void stkHours_Apply_Tapped(object sender, EventArgs e)
        {
            // The popup closes before the message goes out, so subscribers get App.selectedTime
            // after dismissal.
            await PopupNavigation.Instance.PopAsync(true);
            MessagingCenter.Send<object, string>("Time", "Time", App.selectedTime);
        }

        async void stkYear_Apply_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            MessagingCenter.Send<object, string>("Filter", "Filter", App.selectedFilter);
        }

        void Filter_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            CheckBox filter = sender as CheckBox;

            // Only a newly checked box changes the stored value; unchecking leaves it as it was.
            // For example, a TabIndex of 3 stores "Last Month" and unticks the week and year
            // boxes.
            if (filter.IsChecked)
            {
                switch (filter.TabIndex)
                {
                    case 1: App.selectedFilter = "Average"; chkWeek.IsChecked = false; chkMonth.IsChecked = false; chkYear.IsChecked = false; break;
                    case 2: App.selectedFilter = "Last Week"; chkMonth.IsChecked = false; chkYear.IsChecked = false; break;
                    case 3: App.selectedFilter = "Last Month"; chkWeek.IsChecked = false; chkYear.IsChecked = false; break;
                    case 4: App.selectedFilter = "Last Year"; chkWeek.IsChecked = false; chkMonth.IsChecked = false; break;
                }
            }
        }

        void Time_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            CheckBox filter = sender as CheckBox;

            if (filter.IsChecked)
            {
                switch (filter.TabIndex)
                {
                    case 5: App.selectedTime = "This Hour"; chkToday.IsChecked = false; break;
                    case 6: App.selectedTime = "Today"; chkHour.IsChecked = false; break;
                }
            }
        }

        /// <summary>
        /// Comparisons are exact, so "Average", null or any unlisted string leaves every box as it
        /// is.
        /// </summary>
        public void GetSelectedCheck(string ISchecked)
        {
            if (ISchecked == "Last Week")
                chkWeek.IsChecked = true;
            else if (ISchecked == "Last Month")
                chkMonth.IsChecked = true;
            else if (ISchecked == "Last Year")
                chkYear.IsChecked = true;
            else if (ISchecked == "This Hour")
                chkHour.IsChecked = true;
            else if (ISchecked == "Today")
                chkToday.IsChecked = true;
        }
    }
}

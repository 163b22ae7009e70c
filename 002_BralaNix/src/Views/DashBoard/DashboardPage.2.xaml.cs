/*
 * Handles the dashboard's period and hour filter choices. Each handler writes the chosen label
 * into the page's title text, updates the filter fields on vm, empties SalesList and CarsList, and
 * then calls GetLocationSummaryData.
 */
using System;
using BralaNix.Models.DashBoard;
using BralaNix.ViewModels.DashBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using Acr.UserDialogs;
using BralaNix.Models;
using System.Net.Http;
using Newtonsoft.Json;

namespace BralaNix.Views.DashBoard
{
    public partial class DashboardPage : ContentPage
    {
        private void OnPeriodFilterSelected(object sender, string selectedFilter)
        {
            // Only the three labels tested below set a value; any other label leaves the range
            // empty.
            string DateRangeValue = string.Empty;
            filterTitle_Year.Text = selectedFilter;
            filterDetails.Text = "vs " + selectedFilter;

            if (selectedFilter == "Last Week")
            {
                DateRangeValue = "LastWeek";
                filterDetails.Text = "vs Last Week";
            }
            else
            {
                filterDetails.Text = "vs " + selectedFilter;
            }

            // For example, "Last Month" becomes "LastMonth" in vm.dateRange.
            if (selectedFilter == "Last Month")
            {
                DateRangeValue = "LastMonth";
            }
            else if (selectedFilter == "Last Year")
            {
                DateRangeValue = "LastYear";
            }
            // When vm is null, only the labels change.
            if (vm != null)
            {
                vm.dateRange = DateRangeValue;
                vm.SalesList.Clear();
                vm.CarsList.Clear();
                vm.GetLocationSummaryData();
            }
        }

        private void OnHourFilterSelected(object sender, string selectedFilter)
        {
            filterTitle_Hour.Text = selectedFilter;
            if (vm != null)
            {
                // Only isThisHour differs between the two branches. The dates are set the same way
                // in both.
                if (selectedFilter == "Today")
                {
                    vm.isThisHour = false;
                    // Both dates are UTC in 24-hour format, and toDate is about one second before
                    // fromDate. For example, 2:00:00 PM gives fromDate "…14:00:00" and toDate
                    // "…13:59:59".
                    vm.fromDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                    vm.toDate = DateTime.UtcNow.AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    vm.isThisHour = true;
                    vm.fromDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                    vm.toDate = DateTime.UtcNow.AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");
                }
                vm.SalesList.Clear();
                vm.CarsList.Clear();
                vm.GetLocationSummaryData();
            }
        }
    }
}

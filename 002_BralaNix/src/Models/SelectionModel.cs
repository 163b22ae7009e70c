/*
 * Assorted shapes: donut chart rows, selectable locations, the login request and response, a
 * dashboard setting request and month, value and target chart points. LocationResponseModel is the
 * one type with behavior: it inherits BaseViewModel so a change to IsChecked can notify a bound
 * view.
 */
using System;
using System.Collections.Generic;
using BralaNix.ViewModels;
using Xamarin.Forms;
namespace BralaNix.Models
{
    public class DonutChartModel
    {
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public string SalesCar { get; set; }
        public string Amount { get; set; }
    }
    public class DonutChartData
    {
        public List<DonutChartModel> DonutChartModel { get; set; }
    }

    public class LocationResponseModel : BaseViewModel
    {
        public string name { get; set; }
        public string locationGroup { get; set; }        
        /// <summary>
        /// Nullable, so a location without a count differs from one with zero cars.
        /// </summary>
        public int? totalCars { get; set; }
        public string address { get; set; }
        public string locationId { get; set; }        

        bool _IsChecked;
        /// <summary>
        /// The setter raises OnPropertyChanged on every assignment, even when the value is
        /// unchanged. The name passed must stay "IsChecked", or bound views will not see the
        /// change.
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }

    public class LocationRequestModel
    {
        public string Status { get; set; }
    }

    public class LoginModel
    {
        public string userName { get; set; }
        public string Password { get; set; }
        public string callingApplication { get; set; }
    }

    public class DashbaordSettingRequest
    {
        public int id { get; set; }
    }


    public class ChartModel
    {
        public string Month { get; set; }
        public double Value { get; set; }
        public double Target { get; set; }
    }

    /// <summary>
    /// issued and expires are non-nullable DateTime, so on an object where they are never set they
    /// hold DateTime.MinValue.
    /// </summary>
    public class LoginResponseModel
    {
        public string accessToken { get; set; }
        public DateTime issued { get; set; }
        public DateTime expires { get; set; }
        public int loggedCustomerID { get; set; }
        public bool status { get; set; }
        public object message { get; set; }
        public string customerCode { get; set; }
        public string userName { get; set; }
        public object customerGuid { get; set; }
        public object firstname { get; set; }
        public object lastname { get; set; }
        public object isActive { get; set; }
        public object otp { get; set; }
        public object customerEmail { get; set; }
        public int customerIdentityID { get; set; }
        public string locationId { get; set; }
        public object sBarcode { get; set; }
        public object preferedHomeLocation { get; set; }
        public object dtBirthday { get; set; }
        public int userId { get; set; }
    }
}

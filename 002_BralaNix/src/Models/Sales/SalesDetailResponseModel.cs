/*
 * Sales detail shapes: per-title sales-per-car values with pace and progress fields, totals for
 * several periods and car-wash chart points. The file also holds the date-range request.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace BralaNix.Models.Sales
{
    public class SalesDetail
    {
        public string title { get; set; }

        public double salesCar { get; set; }
        public double toPace { get; set; }
        public string AnimatedProgress { get; set; }

        public double percentage { get; set; }
    }


    public class CarwashList : Entry
    {
        public string key { get; set; }

        public double value { get; set; }
    }

    /// <summary>
    /// Only totalSales is typed. The period totals are object, so each holds whatever JSON value
    /// arrives, number or null.
    /// </summary>
    public class SalesDetailResonseModel
    {
        public List<SalesDetail> salesDetails { get; set; }
        public double totalSales { get; set; }
        public object totalSalesThisHour { get; set; }
        public object totalSalesToday { get; set; }
        public object totalSalesLastHour { get; set; }
        public object totalSalesThisWeek { get; set; }
        public List<CarwashList> carwashList { get; set; }
    }

    public class SalesDetailRequestModel
    {
        public string fromDate { get; set; }
        public string toDate { get; set; }
    }
}

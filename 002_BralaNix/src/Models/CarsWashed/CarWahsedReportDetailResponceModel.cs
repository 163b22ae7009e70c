/*
 * Response shapes for the cars-washed detail: series points that each carry a location, title and
 * value, the x-axis labels, and a derived car total.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BralaNix.Models.CarsWashed
{
    public class WashedByHourDetailDataModel : Entry
    {
        public string key { get; set; }

        public double value { get; set; }
    }

    public class Series
    {
        public string locationId { get; set; }
        public string title { get; set; }
        public double value { get; set; }
    }

    public class CarWashedDetailsResponceModel
    {
        public List<Series> series { get; set; }
        internal bool status;

        public List<string> xAxisValues { get; set; }

        public object transactionCount { get; set; }
        /// <summary>
        /// Sums every series value: values 3 and 4.5 give "7.5 Cars", and a null or empty series
        /// gives "0 Cars".
        /// </summary>
        public string TotalCars
        {
            get
            {
                if (series != null)
                {
                    return series.Sum(x => x.value).ToString() + " Cars";
                }

                return "0 Cars";
            }
        }
    }
}

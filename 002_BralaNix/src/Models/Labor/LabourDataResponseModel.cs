/*
 * Labor detail shapes: per-title values with a pace target and progress fields, a total hour count
 * and cars-per-man-hour chart points. The file also holds the date-range request that asks for
 * them.
 */
using System.Collections.Generic;
using Xamarin.Forms;
namespace BralaNix.Models.Labor
{
    public class LabourData
    {
        public string title { get; set; }
        public double value { get; set; }

        public double toPace { get; set; }

        public string AnimatedProgress { get; set; }
        public double percentage { get; set; }
    }

    public class CarsperManhourList : Entry
    {
        public string key { get; set; }

        public double value { get; set; }
    }

    public class LabourDataResponseModel
    {
        public List<LabourData> labourData { get; set; }
        public double totalHour { get; set; }
        public List<CarsperManhourList> carsperManhour { get; set; }
    }

    /// <summary>
    /// Dates travel as strings, and the caller decides their format.
    /// </summary>
    public class LaborDetailRequestModel
    {
        public string fromDate { get; set; }
        public string toDate { get; set; }
    }
}

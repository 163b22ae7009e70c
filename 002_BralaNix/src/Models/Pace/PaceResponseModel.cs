/*
 * Pace response shapes: the dashboard summary, with its counters typed as strings or non-nullable
 * numbers, and a list of per-location pace values. The request carries only a status string.
 */
using System.Collections.Generic;

namespace BralaNix.Models.Pace
{
    public class LocationPaceInfo
    {
        public string locationCode { get; set; }
        public int pace { get; set; }
        /// <summary>
        /// With an internal setter, only code in this assembly can assign AnimatedProgress, while
        /// pace and percentage remain publicly settable.
        /// </summary>
        public string AnimatedProgress { get; internal set; }
        public double percentage { get; set; }
    }
    public class PaceResponseModel
    {
        public string currently { get; set; }
        public string sales { get; set; }
        public string labour { get; set; }
        public string compare { get; set; }
        public string almanac { get; set; }
        public string multiSite { get; set; }
        public double asp { get; set; }
        public string carsAllDay { get; set; }
        /// <summary>
        /// Unlike DashBoardModel, these counts are plain int, so an unset count is 0 rather than
        /// null.
        /// </summary>
        public int employeeCount { get; set; }
        public string totalCarWashed { get; set; }
        public string carsThisHour { get; set; }
        public string carsLastHour { get; set; }
        public int memberships { get; set; }
        public int signUps { get; set; }
        public double signUpRate { get; set; }
        public string extraPerCar { get; set; }
        public string basePerCar { get; set; }
        public string laborPerMinute { get; set; }
        public string pace { get; set; }
        public string clockedInCount { get; set; }
        public double labor { get; set; }
        public double totalCarWashedCount { get; set; }
        public double totalSales { get; set; }
        public List<LocationPaceInfo> locationPaceInfo { get; set; }
    }
    public class DashboardPaceRequestModel
    {
        public string status { get; set; }
    }
}

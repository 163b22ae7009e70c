/*
 * Data shapes for the dashboard: the main summary response, dashboard settings with their widget
 * list, and per-location car and sales rows. Most members are plain JSON fields. The rest are
 * read-only properties that turn those fields into display text, image names, colors and show/hide
 * flags for bound views. LocationCar and LocationSale share one pattern. The percentage field
 * drives ArrowImg, the Per colors and the Per flags, and the diff field drives DiffArrowImg, the
 * Diff colors and the Diff flags. The alternate background colors are the only display values not
 * derived here; callers set them.
 */
using System;
using System.Collections.Generic;

namespace BralaNix.Models.DashBoard
{
    public class DashBoardModel
    {
        /// <summary>
        /// Sections typed as object accept whatever JSON shape arrives, and nothing in this class
        /// reads them.
        /// </summary>
        public object currently { get; set; }
        public object sales { get; set; }
        public object labour { get; set; }
        public object compare { get; set; }
        public object almanac { get; set; }
        public object multiSite { get; set; }
        public double asp { get; set; }
        public object carsAllDay { get; set; }
        /// <summary>
        /// Nullable, so a missing count can be told apart from zero. ClockedInValue passes this
        /// value through unchanged.
        /// </summary>
        public int? employeeCount { get; set; }
        public object totalCarWashed { get; set; }
        public object carsThisHour { get; set; }
        public object carsLastHour { get; set; }
        public int? memberships { get; set; }
        public int? signUps { get; set; }
        public double signUpRate { get; set; }
        public object extraPerCar { get; set; }
        public object basePerCar { get; set; }
        public object laborPerMinute { get; set; }
        public object pace { get; set; }
        public int? clockedInCount { get; set; }
        public double labor { get; set; }
        public double totalCarWashedCount { get; set; }
        public double totalSales { get; set; }
        /// <summary>
        /// Math.Round rounds halves to even before "N0" formatting: 1234.5 gives "1,234", 1235.5
        /// gives "1,236" and 2499.7 gives "2,500". Digit grouping follows the current culture.
        /// </summary>
        public string totalSalesValue
        {
            get
            {
                return Math.Round(totalSales).ToString("N0");
            }
        }

        public List<object> locationPaceInfo { get; set; }

        /// <summary>
        /// A null clockedInCount reads as 0, so bindings always get an int.
        /// </summary>
        public int ClockedIn
        {
            get
            {
                return this.clockedInCount ?? 0;
            }
        }

        /// <summary>
        /// When App.LocationId is "all" in any letter case, this returns employeeCount; otherwise
        /// it returns clockedInCount. Either result may be null. A null App.LocationId throws
        /// NullReferenceException from ToLower.
        /// </summary>
        public int? ClockedInValue
        {
            get
            {
                if (App.LocationId.ToLower().Equals("all"))
                {
                    return employeeCount;
                }
                else
                {
                    return clockedInCount;
                }
            }
        }
    }

    public class DashBoardRequestModel
    {
        public string Status { get; set; }
    }

    /// <summary>
    /// The date fields have different types: dtCreated is DateTime, while dtUpdated and the creator
    /// and updater fields are object and accept any JSON value, null included.
    /// </summary>
    public class DashboardWidget
    {
        public int id { get; set; }
        public int dashboardId { get; set; }
        public int widgetId { get; set; }
        public int sequence { get; set; }
        public bool bDeleted { get; set; }
        public DateTime dtCreated { get; set; }
        public object sCreatedBy { get; set; }
        public object dtUpdated { get; set; }
        public object sUpdatedBy { get; set; }
        public string widgetName { get; set; }
    }

    public class DashboardSettingResponse
    {
        public int id { get; set; }
        public string name { get; set; }
        public Object userLevelId { get; set; }
        public Object userLevelName { get; set; }
        public int? userId { get; set; }
        public string userName { get; set; }
        public Object totalRowCount { get; set; }
        public List<DashboardWidget> dashboardWidgets { get; set; }
    }

    /// <summary>
    /// One location's car count, with its change given both as a difference and as a percentage.
    /// </summary>
    public class LocationCar
    {
        public string locationId { get; set; }
        public string sName { get; set; }
        public string sCode { get; set; }
        public int carcount { get; set; }
        public int carcountDiff { get; set; }
        public double carcountPercentage { get; set; }
        /// <summary>
        /// Formats with current-culture digit grouping and no decimals: 12345 gives "12,345".
        /// </summary>
        public string carcountValue
        {
            get
            {
                return carcount.ToString("N0");
            }
        }
        public string carcountDiffValue
        {
            get
            {
                // The difference is shown with two decimals, for example 5 becomes "5.00" and -3
                // becomes "-3.00".
                return carcountDiff.ToString("N2");
            }
        }

        /// <summary>
        /// Zero counts as down: a percentage of 0 gives "List_downArrow", while TopCarsPerColor and
        /// BottamCarsPerColor take their first branch for 0.
        /// </summary>
        public string ArrowImg
        {
            get
            {
                if (carcountPercentage > 0)
                {
                    return "List_upArrow";
                }
                else
                {
                    return "List_downArrow";
                }
            }
        }

        /// <summary>
        /// Same rule applied to carcountDiff: 0 gives "List_downArrow" and 1 gives "List_upArrow".
        /// </summary>
        public string DiffArrowImg
        {
            get
            {
                if (carcountDiff > 0)
                {
                    return "List_upArrow";
                }
                else
                {
                    return "List_downArrow";
                }
            }
        }


        /// <summary>
        /// Returns the first hex value for a percentage of zero or more and the second for a
        /// negative one. BottamCarsPerColor pairs with this property and uses the same test.
        /// </summary>
        public Xamarin.Forms.Color TopCarsPerColor
        {
            get
            {
                if (carcountPercentage >= 0)
                {
                    return Xamarin.Forms.Color.FromHex("#64C653");
                }
                else
                {
                    return Xamarin.Forms.Color.FromHex("#e4052d");
                }
            }
        }

        public Xamarin.Forms.Color BottamCarsPerColor
        {
            get
            {
                if (carcountPercentage >= 0)
                {
                    return Xamarin.Forms.Color.FromHex("#479539");
                }
                else
                {
                    return Xamarin.Forms.Color.FromHex("#b10020");
                }
            }
        }

        /// <summary>
        /// Diff counterpart of TopCarsPerColor: a carcountDiff of 0 takes the first branch and -1
        /// takes the second.
        /// </summary>
        public Xamarin.Forms.Color TopCarsDiffColor
        {
            get
            {
                if (carcountDiff >= 0)
                {
                    return Xamarin.Forms.Color.FromHex("#64C653");
                }
                else
                {
                    return Xamarin.Forms.Color.FromHex("#e4052d");
                }
            }
        }

        public Xamarin.Forms.Color BottamCarsDiffColor
        {
            get
            {
                if (carcountDiff >= 0)
                {
                    return Xamarin.Forms.Color.FromHex("#479539");
                }
                else
                {
                    return Xamarin.Forms.Color.FromHex("#b10020");
                }
            }
        }

        /// <summary>
        /// Exactly one of IsShowfrmRedPerCars and IsShowfrmGrnPerCars is true. A percentage of 0 or
        /// below sets Red, and one above 0 sets Grn. The two Diff flags split carcountDiff the same
        /// way.
        /// </summary>
        public bool IsShowfrmRedPerCars
        {
            get
            {
                if (carcountPercentage > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool IsShowfrmGrnPerCars
        {
            get
            {
                if (carcountPercentage <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool IsShowfrmRedDiffCars
        {
            get
            {
                if (carcountDiff <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsShowfrmGrnDiffCars
        {
            get
            {
                if (carcountDiff <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Not derived from the data; whoever builds the list sets it for each row.
        /// </summary>
        public Xamarin.Forms.Color AlternateCarsBgColor { get; set; }
    }

    /// <summary>
    /// Sales counterpart of LocationCar. It holds double amounts and applies the same arrow, color
    /// and flag rules to salesPercentage and salesDiff.
    /// </summary>
    public class LocationSale
    {
        public string locationId { get; set; }
        public string sName { get; set; }
        public string sCode { get; set; }
        public double sales { get; set; }
        public double salesDiff { get; set; }
        public double salesPercentage { get; set; }
        /// <summary>
        /// Two decimals and no currency sign: 1234.5 gives "1,234.50".
        /// </summary>
        public string salesValue
        {
            get
            {
                return sales.ToString("N2");
            }
        }
        /// <summary>
        /// The sign comes after the "$": -12.5 gives "$-12.50" and 7 gives "$7.00".
        /// </summary>
        public string salesDiffValue
        {
            get
            {

                return "$" + salesDiff.ToString("N2");
            }
        }

        /// <summary>
        /// As in LocationCar, a percentage of 0 gives the down arrow.
        /// </summary>
        public string ArrowImg
        {
            get
            {
                if (salesPercentage > 0)
                {
                    return "List_upArrow";
                }
                else
                {
                    return "List_downArrow";
                }
            }
        }

        public string DiffArrowImg
        {
            get
            {
                if (salesDiff > 0)
                {
                    return "List_upArrow";
                }
                else
                {
                    return "List_downArrow";
                }
            }
        }

        public Xamarin.Forms.Color TopSalesPerColor
        {
            get
            {
                if (salesPercentage >= 0)
                {
                    return Xamarin.Forms.Color.FromHex("#64C653");
                }
                else
                {
                    return Xamarin.Forms.Color.FromHex("#e4052d");
                }
            }
        }

        public Xamarin.Forms.Color BottamSalesPerColor
        {
            get
            {
                if (salesPercentage >= 0)
                {
                    return Xamarin.Forms.Color.FromHex("#479539");
                }
                else
                {
                    return Xamarin.Forms.Color.FromHex("#b10020");
                }
            }
        }

        public Xamarin.Forms.Color TopSalesDiffColor
        {
            get
            {
                if (salesDiff >= 0)
                {
                    return Xamarin.Forms.Color.FromHex("#64C653");
                }
                else
                {
                    return Xamarin.Forms.Color.FromHex("#e4052d");
                }
            }
        }

        public Xamarin.Forms.Color BottamSalesDiffColor
        {
            get
            {
                if (salesDiff >= 0)
                {
                    return Xamarin.Forms.Color.FromHex("#479539");
                }
                else
                {
                    return Xamarin.Forms.Color.FromHex("#b10020");
                }
            }
        }

        /// <summary>
        /// The Red and Grn pairs are complementary and split at 0, with 0 counted as Red.
        /// </summary>
        public bool IsShowfrmRedPerSales
        {
            get
            {
                if (salesPercentage > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool IsShowfrmGrnPerSales
        {
            get
            {
                if (salesPercentage <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool IsShowfrmRedDiffSales
        {
            get
            {
                if (salesDiff <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsShowfrmGrnDiffSales
        {
            get
            {
                if (salesDiff <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public Xamarin.Forms.Color AlternateSalesBgColor { get; set; }
    }

    /// <summary>
    /// Both per-location lists, the car rows and the sales rows, arrive in one response.
    /// </summary>
    public class ResponseSalesCarsList
    {
        public List<LocationCar> locationCars { get; set; }
        public List<LocationSale> locationSales { get; set; }
    }
}

using System;

namespace BralaNix.Models.CarsWashed
{
    public class CarsWashedResponseModel
    {
        public string title { get; set; }
        public double carCount { get; set; }
        public double salesPerCar { get; set; }
        public double? totalSales { get; set; }
        public string TotalSalesValue
        {
            get
            {
                // Convert.ToInt32 turns a null totalSales into 0 and rounds to a whole number. For
                // example, 1234.4 gives "Sales: $ 1,234" and null gives "Sales: $ 0".
                int number = Convert.ToInt32(totalSales);

                string text = string.Format("{0:N0}", number);

                return "Sales: $ " + text;
            }
        }
    }

    public class CarsWashedRequestModel
    {
        public string Status { get; set; }
    }
}

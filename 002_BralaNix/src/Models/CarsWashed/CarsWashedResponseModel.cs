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
                // Convert.ToInt32 turns a null totalSales into 0, but the returned text uses the
                // raw value. For example, 12.5 gives "Sales: $ 12.5" and null gives "Sales: $ ".
                int number = Convert.ToInt32(totalSales);

                string.Format("{0:N0}", number);

                return "Sales: $ " + totalSales.ToString();
            }
        }
    }

    public class CarsWashedRequestModel
    {
        public string Status { get; set; }
    }
}

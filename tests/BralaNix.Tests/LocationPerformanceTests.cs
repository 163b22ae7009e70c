using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace BralaNix.Tests
{
    /// <summary>Job 11: location performance (settings menu, Location Performance).</summary>
    public class LocationPerformanceTests
    {
        static IEnumerable<int> Today => Enumerable.Range(8, TestApp.Hour - 7);

        static string Arrow(double value) => value > 0 ? "List_upArrow" : "List_downArrow";

        /// <summary>
        /// What a tab shows, comparing the hours of today with the same hours `back` days earlier:
        /// the totals (sum, average percentage, summed difference) and the rows in the order given.
        /// </summary>
        static (string Totals, string Rows) Expect(Func<int, int, int, double> figure, bool sales, IEnumerable<int> hours, int back, params int[] order)
        {
            string money = sales ? "$" : "";
            var sites = order.Select(s =>
            {
                double now = hours.Sum(h => figure(s, 0, h)), then = hours.Sum(h => figure(s, -back, h)), diff = now - then;
                double pct = then == 0 ? 0 : Math.Round(diff / then * 100, 2, MidpointRounding.AwayFromZero);
                return (s, now, diff, pct);
            }).ToList();
            string rows = string.Join("\n", sites.Select(r => $"- Site {r.s} | {money}{r.now.ToString(sales ? "N2" : "N0")} | (image {Arrow(r.pct)}) | {r.pct:F2}% | (image {Arrow(r.diff)}) | {money}{r.diff:N2}"));
            double sum = sites.Sum(r => r.now), pcts = sites.Sum(r => r.pct), diffs = sites.Sum(r => r.diff);
            string totals = $"{money}{sum.ToString(sales ? "N2" : "N0")}\n(image {Arrow(pcts)})\n{Math.Round(pcts / sites.Count, 2)}%\n(image {Arrow(diffs)})\n{money}{diffs:N2}";
            return (totals, rows);
        }

        static async Task<TestApp> OpenAsync(Server.DataFile data = null)
        {
            var app = await TestApp.StartAsync(data);
            app.LogIn();
            app.Phone.Tap("Menu");
            app.Phone.Tap("Location Performance");
            return app;
        }

        [Fact]
        public async Task TheTabsShowEachSiteAgainstLastWeekAndEachHeaderSortsBothLists()
        {
            await using var app = await OpenAsync();
            string screen = app.Phone.Screen();

            // Sales first, by name from Z to A.
            var sales = Expect(TestData.Sales, true, Today, 7, 3, 2, 1);
            Assert.Contains("Today\nLast Week", screen);
            Assert.Contains(sales.Totals, screen);
            Assert.Contains(sales.Rows, screen);

            // A header sorts both lists, ascending; a second tap reverses them.
            Assert.Contains(Expect(TestData.Sales, true, Today, 7, 1, 2, 3).Rows, app.Phone.Tap("Sales $"));
            screen = app.Phone.Tap("Total Cars");
            var cars = Expect((s, d, h) => TestData.Cars(s, d, h), false, Today, 7, 1, 2, 3);
            Assert.Contains("Cars\n(image UpArrow.png)", screen);
            Assert.Contains(cars.Totals, screen);
            Assert.Contains(cars.Rows, screen);
            Assert.Contains(Expect((s, d, h) => TestData.Cars(s, d, h), false, Today, 7, 3, 2, 1).Rows, app.Phone.Tap("Cars"));
            Assert.Contains(sales.Rows, app.Phone.Tap("Total Sales"));
        }

        [Fact]
        public async Task WithNoSitesTheAveragePercentagesAreZero()
        {
            var data = TestData.Build();
            data.Customers[0].Locations.Clear();
            data.Customers[0].Users.RemoveAt(1); // the one-site user, whose site is gone
            await using var app = await OpenAsync(data);
            string screen = app.Phone.Screen();
            Assert.Contains("$0.00\n(image List_downArrow)\n0%\n", screen);
        }

        [Fact]
        public async Task TheFiltersReloadAgainstThePeriodAndTimeAndTheyStayOnReturning()
        {
            // Four weeks back each site sold fewer cars than a week back (site n: n cars an hour
            // fewer), so Last Month compares otherwise than Last Week.
            static double Sales(int s, int d, int h) => (TestData.Cars(s, d, h) - (d == -28 ? s : 0)) * 12.5;
            var data = TestData.Build();
            foreach (var site in data.Customers[0].Locations)
            {
                foreach (var f in site.Hourly.Where(f => f.Day == -28))
                {
                    f.Cars -= int.Parse(site.Code.Substring(1));
                    f.Sales = f.Cars * 12.5;
                }
            }
            await using var app = await OpenAsync(data);

            app.Phone.Tap("Last Week");
            app.Phone.Tap("Last Month");
            string screen = app.Phone.Tap("Apply");
            Assert.Contains("Today\nLast Month", screen);
            Assert.Contains("vs Last Month", screen);
            Assert.Contains(Expect(Sales, true, Today, 28, 3, 2, 1).Rows, screen);

            // The page takes one filter tap in two seconds.
            await Task.Delay(2100);
            app.Phone.Tap("Today");
            app.Phone.Tap("This Hour");
            screen = app.Phone.Tap("Apply");
            var thisHour = Expect(Sales, true, new[] { TestApp.Hour }, 28, 3, 2, 1);
            Assert.Contains("This Hour\nLast Month", screen);
            Assert.Contains(thisHour.Totals, screen);
            Assert.Contains(thisHour.Rows, screen);

            // Coming back, the page loads against the filters it shows.
            app.Phone.Tap("Back");
            screen = app.Phone.Tap("Location Performance");
            Assert.Contains("This Hour\nLast Month", screen);
            Assert.Contains("vs Last Month", screen);
            Assert.Contains(thisHour.Rows, screen);
        }
    }
}

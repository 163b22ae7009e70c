/*
 * Drives the app's figure pages against an in-process server and checks each screen's text against
 * totals rebuilt from TestData's site, day and hour functions. Sum, Cars and Hours recompute what
 * the server reports at its pinned clock: a past day counts all ten open hours, and today counts
 * only hours 8 through the current local hour. Each test starts its own TestApp, logs in as the
 * owner and taps through to a page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Device;
using Xunit;

namespace BralaNix.Tests
{
    /// <summary>Jobs 4-10: the figures pages, each checked against TestData's figures.</summary>
    public class FiguresTests
    {
        static readonly int[] All = { 1, 2, 3 };
        /// <summary>
        /// The local hour of the server's pinned 13:30 UTC, which bounds today's figures.
        /// </summary>
        static int Now => TestApp.Hour;

        /// <summary>A figure summed over the sites' open hours of a day: so far today (up to hour now), or one hour.</summary>
        static double Sum(Func<int, int, int, double> f, int[] sites, int day, int? hour = null, int? now = null) =>
            sites.Sum(s => Enumerable.Range(8, 10).Where(h => hour == null ? day < 0 || h <= (now ?? Now) : h == hour).Sum(h => f(s, day, h)));

        /// <summary>
        /// For day 0, with Now at 13 and site 1, hours 8..13 give 6+0, 6+1, 6+2, 6+3, 6+0, 6+1 = 43
        /// cars.
        /// </summary>
        static double Cars(int[] sites, int day, int? hour = null, int? now = null) => Sum((s, d, h) => TestData.Cars(s, d, h), sites, day, hour, now);

        /// <summary>Labour hours of a day (each site: A 8..13, B 12..18), so far today.</summary>
        static double Hours(int day) => 3 * (day < 0 ? 11 : Math.Max(0, Math.Min(13, Now + 1) - 8) + Math.Max(0, Math.Min(18, Now + 1) - 12));

        /// <summary>
        /// Expected top of the home page: sales so far in whole dollars, cars so far, and the cars
        /// of hour now and of hour now - 1.
        /// </summary>
        static string Home(int[] sites, int now) =>
            $"Sales\n${Math.Round(Sum(TestData.Sales, sites, 0, null, now)):N0}\nCars Washed\n{Cars(sites, 0, null, now)}\n" +
            $"This Hour {Cars(sites, 0, now)}\nLast Hour {Cars(sites, 0, now - 1)}\n";

        [Fact]
        public async Task HomeShowsTodaysFiguresAndOnlyTheUsersWidgetsAndReloads()
        {
            await using var app = await TestApp.StartAsync();
            string screen = app.LogIn();
            // Hours(0) at Now 13: each site counts 5 hours of shift A and 2 of shift B through the
            // end of the current hour, so 3 × 7 = 21.00 hrs.
            Assert.Contains(Home(All, Now) + $"Labor\n{Hours(0):N2} hrs\nClocked In 6\nASP\n", screen);
            Assert.Contains("Pace", screen);
            Assert.Contains("Memberships", screen);
            Assert.EndsWith("Replication Status", screen);

            // An hour later, Reload asks the server again.
            app.Server.UtcNow = () => DateTime.UtcNow.Date.AddHours(14.5);
            // The server now reads 14:30 UTC, one local hour past the test's Now.
            Assert.Contains(Home(All, Now + 1), app.Phone.Tap("Reload"));

            // The one-site user has three widgets and the figures of that site.
            using var phone = Phone.Start(app.Server.BaseUrl);
            screen = TestApp.LogIn(phone, TestData.SiteUser, TestData.SiteUserPassword);
            // The user bound to location 102, site 2, has widgets 10, 1 and 4, so Replication
            // Status follows the figures directly.
            Assert.Contains(Home(new[] { 2 }, Now + 1) + "Replication Status", screen);
            Assert.DoesNotContain("Labor", screen);
            Assert.DoesNotContain("Pace", screen);
        }

        [Fact]
        public async Task ChoosingALocationScopesHomeAndAllBringsEverySiteBack()
        {
            await using var app = await TestApp.StartAsync();
            app.LogIn();
            string screen = app.Phone.Tap("Locationtxt");
            Assert.Contains("[x] chkAll", screen);
            Assert.Contains("- [ ] | Site 1 | 1 Main Street\n- [ ] | Site 2 | 2 Main Street\n- [ ] | Site 3 | 3 Main Street", screen);

            Assert.Contains("- [x] | Site 3", app.Phone.Tap("Site 3"));
            screen = app.Phone.Tap("Continue");
            // After Continue the header names the chosen site, and each figure covers site 3
            // alone.
            Assert.StartsWith("== HomePage ==\n[Menu]\nSite 3\n[Reload]\n" + Home(new[] { 3 }, Now), screen);

            app.Phone.Tap("Locationtxt");
            Assert.Contains("[x] chkAll", app.Phone.Tap("View all locations"));
            screen = app.Phone.Tap("Continue");
            Assert.StartsWith("== HomePage ==\n[Menu]\nAll Location", screen);
            Assert.Contains("[Reload]\n" + Home(All, Now), screen);
        }

        [Fact]
        public async Task CarsWashedShowsTheHourlyChartAndItsDetailsReloadEachRange()
        {
            await using var app = await TestApp.StartAsync();
            app.LogIn();
            string screen = app.Phone.Tap("Cars Washed");
            // Range takes Now - 7 values starting at 8, so Now 13 gives 8..13.
            var hours = Enumerable.Range(8, Now - 7);
            // 12-hour labels: 11 reads 11 AM, 12 reads 12 PM and 13 reads 1 PM.
            string chart = string.Join("; ", hours.Select(h => $"{(h > 12 ? h - 12 : h)} {(h < 12 ? "AM" : "PM")} {Cars(All, 0, h)}"));
            Assert.Contains($"Total Car Washed by Hour\n{Cars(All, 0)}\n(image ViewDetailChevron)\n(chart: {chart})", screen);
            double Sales(int? hour) => Sum(TestData.Sales, All, 0, hour);
            Assert.Contains($"- This Hour | Cars: {Cars(All, 0, Now)} | Sales: ${Sales(Now):N0}\n" +
                $"- Last Hour | Cars: {Cars(All, 0, Now - 1)} | Sales: ${Sales(Now - 1):N0}\n- Today | Cars: {Cars(All, 0)} | Sales: ${Sales(null):N0}", screen);

            // Offset back to this week's Monday: Sunday (0) gives -6, Monday (1) gives 0 and
            // Wednesday (3) gives -2.
            int monday = -(((int)DateTime.Today.DayOfWeek + 6) % 7);
            // Day offsets are inclusive; This Month starts at 1 - Day, the 1st, and Last Week ends
            // the day before this Monday.
            var ranges = new[] { ("This Week", monday, 0), ("Last Week", monday - 7, monday - 1), ("This Month", 1 - DateTime.Today.Day, 0), ("Today", 0, 0) };
            app.Phone.Tap("ViewDetailChevron");
            foreach (var (tab, from, to) in ranges)
            {
                screen = app.Phone.Tap(tab);
                var perSite = All.Select(s => Enumerable.Range(from, to - from + 1).Sum(d => Cars(new[] { s }, d))).ToList();
                Assert.Contains($"Total Car Washed \n{perSite.Sum()} \n(chart: S1 {perSite[0]}; S2 {perSite[1]}; S3 {perSite[2]})", screen);
            }
        }

        [Fact]
        public async Task SalesShowsAChartADayTheTotalAndGaugesAndANewWeekReloadsThem()
        {
            await using var app = await TestApp.StartAsync();
            app.LogIn();
            Assert.Contains(Sales(-7, 0), app.Phone.Tap("Sales"));
            app.Phone.Tap("lbldatepicker");
            // The picked date ends the week shown, so picking 14 days back gives days -21 to -14.
            Assert.Contains(Sales(-21, -14), app.Phone.Date("datepicker", DateTime.Today.AddDays(-14)));
        }

        /// <summary>
        /// Sales per car is rounded to 2 places away from zero and then shown with no decimals;
        /// each chart point is a day's sales in whole dollars.
        /// </summary>
        static string Sales(int from, int to)
        {
            var days = Enumerable.Range(from, to - from + 1).ToList();
            double sales = days.Sum(d => Sum(TestData.Sales, All, d)), cars = days.Sum(d => Cars(All, d));
            string chart = string.Join("; ", days.Select(d => $"{DateTime.Today.AddDays(d):MMM dd} ${Math.Round(Sum(TestData.Sales, All, d)):N0}"));
            return $"- Total Sales | {sales:N0}\n- Sales $ / Car | {Math.Round(sales / cars, 2, MidpointRounding.AwayFromZero):N0}\n[image Icon_Stats]\n" +
                $"Week {DateTime.Today.AddDays(from):MMM dd} To {DateTime.Today.AddDays(to):MMM dd}\n(image Dropdown)\n${sales:N0}\n(chart: {chart})";
        }

        [Fact]
        public async Task LabourShowsTheChartTheTotalAndGaugesAndANewWeekReloadsThem()
        {
            await using var app = await TestApp.StartAsync();
            app.LogIn();
            Assert.Contains(Labour(-7, 0), app.Phone.Tap("Labor"));
            app.Phone.Tap("lbldatepicker");
            Assert.Contains(Labour(-21, -14), app.Phone.Date("datepicker", DateTime.Today.AddDays(-14)));
        }

        static string Labour(int from, int to)
        {
            var days = Enumerable.Range(from, to - from + 1).ToList();
            // For day -7 every site counts ten hours with (-d) % 3 = 1: 83 + 103 + 123 = 309 cars
            // over Hours(-7) = 33 gives 9.36, which adds Math.Round(9.36) = 9 to the total; that
            // Math.Round sends midpoints to even.
            var perDay = days.Select(d => Math.Round(Cars(All, d) / Hours(d), 2, MidpointRounding.AwayFromZero)).ToList();
            double hours = days.Sum(Hours), cars = days.Sum(d => Cars(All, d));
            string chart = string.Join("; ", days.Select((d, i) => $"{DateTime.Today.AddDays(d):MMM dd} {perDay[i]}"));
            // The page's total is the sum of the days' cars per man-hour, each rounded.
            return $"- Labor Hours | {hours:N0}\n- Cars Per Man Hour | {Math.Round(cars / hours, 2, MidpointRounding.AwayFromZero):N0}\n[image Icon_Stats]\n" +
                $"Week {DateTime.Today.AddDays(from):MMM dd} To {DateTime.Today.AddDays(to):MMM dd}\n(image Dropdown)\n${perDay.Sum(v => (int)Math.Round(v)):N0}\n(chart: {chart})";
        }

        [Fact]
        public async Task PaceShowsARingPerSiteWithItsPace()
        {
            await using var app = await TestApp.StartAsync();
            app.LogIn();
            // The added newline lets the last row match as well. At Now 13, site 1 has 43 cars in
            // 6 hours: 43 × 10 / 6 = 71.67, shown as 72.
            string screen = app.Phone.Tap("Pace") + "\n";
            // Pace: the cars so far projected over the 10 open hours, as a % of the 100 cars target.
            foreach (int s in All)
                Assert.Contains($"- {(int)Math.Round(Cars(new[] { s }, 0) * 10 / (Now - 7), MidpointRounding.AwayFromZero)} | S{s}\n", screen);
        }

        [Fact]
        public async Task ReplicationStatusShowsARowPerSiteTheOneInErrorRed()
        {
            await using var app = await TestApp.StartAsync();
            app.LogIn();
            // Only site 2 is built with an Error status, so only its row has the red frame.
            string screen = app.Phone.Tap("Replication Status");
            Assert.Contains("- S1 | Up to date | (frame #FF2665BA) | Success\n" +
                "- S2 | Site server did not answer | (frame Red) | Error\n- S3 | Up to date | (frame #FF2665BA) | Success", screen);
        }
    }
}

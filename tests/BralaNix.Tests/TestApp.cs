using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Device;
using BralaNix.Server;

namespace BralaNix.Tests
{
    /// <summary>
    /// The tests' own data: one customer "quavavex", an all-sites owner with every widget and a
    /// one-site user with three; three sites open 8..17, the second with a replication error.
    /// Every figure is a plain function of site, day and hour, so a test can sum what it expects.
    /// </summary>
    public static class TestData
    {
        public const string Customer = "quavavex";
        public const string Owner = "owner", OwnerPassword = "Owner#1";
        public const string SiteUser = "eastgate", SiteUserPassword = "East#2";
        public static readonly int[] Days = Enumerable.Range(-35, 36).Concat(Enumerable.Range(-371, 8)).ToArray();

        public static int Cars(int site, int day, int hour) => 4 + 2 * site + hour % 4 + (-day) % 3;
        public static double Sales(int site, int day, int hour) => Cars(site, day, hour) * 12.5;

        public static DataFile Build()
        {
            var names = new Dictionary<int, string> { [1] = "Sales", [4] = "Replication", [5] = "Pace", [8] = "Labour", [10] = "Cars washed", [11] = "Membership", [12] = "ASP" };
            var data = new DataFile { Widgets = names.Select(w => new WidgetInfo { WidgetId = w.Key, WidgetName = w.Value }).ToList() };
            var customer = new Customer { CustomerId = 1, Code = Customer, Name = "Quavavex Car Wash" };
            customer.Users.Add(new User { UserId = 21, UserName = Owner, Password = OwnerPassword, Email = "owner@quavavex.example", Widgets = new List<int> { 10, 1, 8, 12, 5, 11, 4 } });
            customer.Users.Add(new User { UserId = 22, UserName = SiteUser, Password = SiteUserPassword, Email = "east@quavavex.example", LocationId = "102", Widgets = new List<int> { 10, 1, 4 } });
            for (int site = 1; site <= 3; site++)
            {
                var s = new Site
                {
                    LocationId = "10" + site, Name = "Site " + site, Code = "S" + site, Group = "G", Address = site + " Main Street",
                    OpenHour = 8, CloseHour = 18,
                    Targets = new Targets { Cars = 100, Sales = 1250, LabourHours = 20, CarsPerManHour = 5 },
                    Replication = new Replication { Status = site == 2 ? "Error" : "Success", Description = site == 2 ? "Site server did not answer" : "Up to date" },
                };
                foreach (int day in Days)
                {
                    for (int hour = 8; hour < 18; hour++)
                        s.Hourly.Add(new HourFigures { Day = day, Hour = hour, Cars = Cars(site, day, hour), Sales = Sales(site, day, hour), Members = hour % 2, SignUps = hour % 3 });
                    s.Shifts.Add(new Shift { Day = day, Employee = "A" + site, Start = 8, End = 13 });
                    s.Shifts.Add(new Shift { Day = day, Employee = "B" + site, Start = 12, End = 18 });
                }
                customer.Locations.Add(s);
            }
            data.Customers.Add(customer);
            return data;
        }

        public static string Write(DataFile data)
        {
            string path = Path.Combine(Path.GetTempPath(), "bralanix-data-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, JsonSerializer.Serialize(data));
            return path;
        }
    }

    /// <summary>
    /// The server started in-process on the tests' own data, its clock pinned to 13:30 of today
    /// (UTC), and a phone with a data folder of the test's own.
    /// </summary>
    public sealed class TestApp : IAsyncDisposable
    {
        public ServerHost Server { get; private set; }
        public Phone Phone { get; private set; }
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "bralanix-app-" + Guid.NewGuid().ToString("N"));
        string dataFile;

        /// <summary>The caller's local hour that the server sees.</summary>
        public static int Hour => DateTime.UtcNow.Date.AddHours(13.5).ToLocalTime().Hour;

        public static async Task<TestApp> StartAsync(DataFile data = null)
        {
            var app = new TestApp { dataFile = TestData.Write(data ?? TestData.Build()) };
            app.Server = await ServerHost.StartAsync(app.dataFile);
            DateTime pinned = DateTime.UtcNow.Date.AddHours(13.5);
            app.Server.UtcNow = () => pinned;
            app.Phone = Phone.Start(app.Server.BaseUrl, app.DataFolder);
            return app;
        }

        /// <summary>Starts the app again on the same data folder, as a person reopening it.</summary>
        public Phone Restart()
        {
            Phone.Dispose();
            return Phone = Phone.Start(Server.BaseUrl, DataFolder);
        }

        public string LogIn(string user = TestData.Owner, string password = TestData.OwnerPassword, string code = TestData.Customer)
        {
            return LogIn(Phone, user, password, code);
        }

        /// <summary>Fills the log-in page of the phone and taps Log In.</summary>
        public static string LogIn(Phone phone, string user, string password, string code = TestData.Customer)
        {
            phone.Type("username", user);
            phone.Type("Type your organization code", code);
            phone.Type("passwordtxt", password);
            return phone.Tap("Log In");
        }

        public async ValueTask DisposeAsync()
        {
            Phone?.Dispose();
            await Server.DisposeAsync();
            File.Delete(dataFile);
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }
    }
}

// Stand-in for the BralaNix REST API (the real one cannot be reached here): the data file and every
// call of shared/server-api.md. Every answer is computed from the data file; only error texts are fixed.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace BralaNix.Server;

// ---- The data file (data.json). Days are relative to the caller's local today (0, -1, ...), hours local.

public sealed class DataFile
{
    public List<WidgetInfo> Widgets { get; set; } = new();
    public List<Customer> Customers { get; set; } = new();

    static readonly JsonSerializerOptions ReadOptions = new()
    {
        PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true,
    };

    /// <summary>Reads and checks a data file (throws InvalidDataException when it is inconsistent).</summary>
    public static DataFile Load(string path)
    {
        var d = JsonSerializer.Deserialize<DataFile>(File.ReadAllText(path), ReadOptions)
            ?? throw new InvalidDataException($"{path}: empty data file.");
        void Check(bool ok, string what) { if (!ok) throw new InvalidDataException($"{path}: {what}"); }
        foreach (var c in d.Customers)
        {
            Check(!string.IsNullOrEmpty(c.Code), "a customer has no code");
            foreach (var u in c.Users)
            {
                Check(u.LocationId == null || c.Locations.Any(l => l.LocationId == u.LocationId), $"user {u.UserName}: unknown locationId");
                Check(u.Widgets.All(w => d.Widgets.Any(x => x.WidgetId == w)), $"user {u.UserName}: unknown widget id");
            }
            foreach (var l in c.Locations)
            {
                Check(0 <= l.OpenHour && l.OpenHour < l.CloseHour && l.CloseHour <= 24, $"site {l.LocationId}: bad open/close hours");
                foreach (var h in l.Hourly)
                {
                    Check(h.Hour >= 0 && h.Hour < 24 && h.Day <= 0, $"site {l.LocationId}: bad hour {h.Day}/{h.Hour}");
                    Check(l.ByHour.TryAdd((h.Day, h.Hour), h), $"site {l.LocationId}: hour {h.Day}/{h.Hour} given twice");
                }
                Check(l.Shifts.All(s => 0 <= s.Start && s.Start < s.End && s.End <= 24), $"site {l.LocationId}: bad shift hours");
            }
        }
        return d;
    }
}

public sealed class WidgetInfo { public int WidgetId { get; set; } public string WidgetName { get; set; } = ""; }

public sealed class Customer
{
    public int CustomerId { get; set; }
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
    public List<User> Users { get; set; } = new();
    public List<Site> Locations { get; set; } = new();
}

public sealed class User
{
    public int UserId { get; set; }
    public string UserName { get; set; } = "";
    public string Password { get; set; } = "";
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    /// <summary>Home site, null for all sites.</summary>
    public string? LocationId { get; set; }
    public DateTime Created { get; set; }
    /// <summary>Widget ids in display order.</summary>
    public List<int> Widgets { get; set; } = new();
}

public sealed class Site
{
    public string LocationId { get; set; } = "";
    public string Name { get; set; } = "";
    public string Code { get; set; } = "";
    public string Group { get; set; } = "";
    public string Address { get; set; } = "";
    /// <summary>Open hours are OpenHour .. CloseHour - 1.</summary>
    public int OpenHour { get; set; }
    public int CloseHour { get; set; }
    public Targets Targets { get; set; } = new();
    public Replication Replication { get; set; } = new();
    public List<HourFigures> Hourly { get; set; } = new();
    public List<Shift> Shifts { get; set; } = new();
    internal Dictionary<(int Day, int Hour), HourFigures> ByHour { get; } = new();
}

/// <summary>Targets per day.</summary>
public sealed class Targets
{
    public double Cars { get; set; }
    public double Sales { get; set; }
    public double LabourHours { get; set; }
    public double CarsPerManHour { get; set; }
}

public sealed class Replication { public string Status { get; set; } = ""; public string Description { get; set; } = ""; }

public sealed class HourFigures
{
    public int Day { get; set; }
    public int Hour { get; set; }
    public int Cars { get; set; }
    public double Sales { get; set; }
    public int Members { get; set; }
    public int SignUps { get; set; }
}

/// <summary>Worked hours Start .. End - 1 of day Day.</summary>
public sealed class Shift
{
    public int Day { get; set; }
    public string Employee { get; set; } = "";
    public int Start { get; set; }
    public int End { get; set; }
}

// ---- The calls.

sealed class ApiError(int status, string message) : Exception(message) { public int Status { get; } = status; }

/// <summary>An authenticated call: who, which sites, and the caller's local now.</summary>
sealed record Call(Customer Customer, User User, List<Site> Scope, DateTime LocalNow)
{
    public int Hour => LocalNow.Hour;
    public DateTime Today => LocalNow.Date;
}

sealed class Api(DataFile data)
{
    sealed class Session { public string CustomerCode = ""; public int UserId; public DateTime Expires; }

    static readonly JsonSerializerOptions Write = new() { PropertyNamingPolicy = null, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonSerializerOptions Read = new() { PropertyNameCaseInsensitive = true };
    sealed record LoginBody(string? UserName, string? Password, string? CallingApplication);

    readonly ConcurrentDictionary<string, Session> sessions = new();
    public Func<DateTime> UtcNow { get; set; } = () => DateTime.UtcNow;
    public void ExpireSessions() { foreach (var s in sessions.Values) s.Expires = DateTime.MinValue; }

    public void Map(WebApplication app)
    {
        var api = app.MapGroup("/api");
        // Each handler's object is written as JSON; an ApiError becomes {isError, message} with its status.
        void On(string method, string path, Func<HttpContext, Task<object>> handler) =>
            api.MapMethods(path, new[] { method }, async (HttpContext x) =>
            {
                IResult result;
                try { result = Results.Json(await handler(x), Write); }
                catch (ApiError e) { result = Results.Json(new { isError = true, message = e.Message }, Write, statusCode: e.Status); }
                await result.ExecuteAsync(x);
            });
        void Post(string path, Func<HttpContext, object> handler) => On("POST", path, x => Task.FromResult(handler(x)));

        On("POST", "/Login/OwnerLogin", Login);
        Post("/Dashboard/GetDashboardData", x => Dashboard(Auth(x, true), false));
        Post("/Dashboard/GetDashboardPaceData", x => Dashboard(Auth(x, true), true));
        Post("/Dashboard/GetDashboardSetting", x => Setting(Auth(x, false), x.Request.Query["userId"]));
        Post("/Dashboard/GetdashboardLocationsDetails", x => Locations(Auth(x, true, scoped: false)));
        Post("/Dashboard/GetCarWashedByHourDetailData", x => CarsByHour(Auth(x, true)));
        Post("/Dashboard/GetCarWashedAnSalesByHour", x => CarsAndSalesByHour(Auth(x, true)));
        On("POST", "/Dashboard/GetOwnerCarWashedData", async x => OwnerCars(Auth(x, true), await Form(x)));
        On("POST", "/Dashboard/GetTotalSalesDetailData", async x => SalesDetail(Auth(x, true), await Form(x)));
        On("POST", "/Dashboard/GetLabourDetailData", async x => LabourDetail(Auth(x, true), await Form(x)));
        Post("/Dashboard/GetReplicationStatusList", x => Replications(Auth(x, false)));
        On("GET", "/Locations/GetLocationSummaryData", x => Task.FromResult(Summary(Auth(x, false), x.Request.Query)));
    }

    static ApiError Bad(string message) => new(400, message);

    Customer? FindCustomer(string? code) =>
        data.Customers.FirstOrDefault(c => string.Equals(c.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase));

    async Task<object> Login(HttpContext x)
    {
        var customer = FindCustomer(x.Request.Headers["X-Customer-Code"]) ?? throw Bad("Invalid organization code.");
        LoginBody? body;
        try { body = await JsonSerializer.DeserializeAsync<LoginBody>(x.Request.Body, Read); }
        catch (JsonException) { throw Bad("The body must be JSON {userName, Password, callingApplication}."); }
        var user = customer.Users.FirstOrDefault(u =>
            string.Equals(u.UserName, body?.UserName, StringComparison.OrdinalIgnoreCase) && u.Password == body?.Password);
        if (user == null) return new { status = false, message = "Invalid username or password." };
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
        var issued = UtcNow();
        var session = new Session { CustomerCode = customer.Code, UserId = user.UserId, Expires = issued.AddHours(12) };
        sessions[token] = session;
        return new
        {
            status = true, message = "Login successful.", accessToken = token, issued, expires = session.Expires,
            loggedCustomerID = customer.CustomerId, customerIdentityID = user.UserId, customerCode = customer.Code,
            userName = user.UserName, firstname = user.FirstName, lastname = user.LastName, isActive = true,
            customerEmail = user.Email, locationId = user.LocationId, preferedHomeLocation = user.LocationId, userId = user.UserId,
        };
    }

    /// <summary>Session (470), then scope and utcOffset (400).</summary>
    Call Auth(HttpContext x, bool needsOffset, bool scoped = true)
    {
        var h = x.Request.Headers;
        var customer = FindCustomer(h["X-Customer-Code"]);
        string token = h["X-Authentication-Token"].ToString().Trim();
        if (customer == null || token.Length == 0 || !sessions.TryGetValue(token, out var s)
            || s.Expires <= UtcNow() || s.CustomerCode != customer.Code)
            throw new ApiError(470, "Session has been expired, please login again.");
        var user = customer.Users.First(u => u.UserId == s.UserId);

        var scope = customer.Locations;
        var id = h["X-Location-Id"].ToString().Trim();
        if (scoped && id.Length > 0 && !id.Equals("all", StringComparison.OrdinalIgnoreCase))
        {
            scope = customer.Locations.Where(l => l.LocationId == id).ToList();
            if (scope.Count == 0) throw Bad($"Unknown location id '{id}'.");
        }

        var local = default(DateTime);
        if (needsOffset)
        {
            var text = h["utcOffset"].ToString().Replace('\u2212', '-');
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var minutes)
                || !double.IsFinite(minutes) || Math.Abs(minutes) > 14 * 60)
                throw Bad("The utcOffset header (minutes from UTC) is missing or not valid.");
            local = UtcNow().AddMinutes(minutes);
        }
        return new Call(customer, user, scope, local);
    }

    static async Task<IFormCollection> Form(HttpContext x) =>
        x.Request.HasFormContentType ? await x.Request.ReadFormAsync() : throw Bad("The body must be form data.");

    // ---- Figures. A slot is (day, hour); it has happened when it is before today or today up to the current hour.

    static bool Happened(int day, int hour, int nowHour) => day < 0 || (day == 0 && hour <= nowHour);

    static List<(int Day, int Hour)> DaySlots(int from, int to, int nowHour) =>
        Enumerable.Range(from, Math.Max(0, to - from + 1))
            .SelectMany(d => Enumerable.Range(0, 24).Where(h => Happened(d, h, nowHour)).Select(h => (d, h))).ToList();

    static (int Day, int Hour) Move((int Day, int Hour) slot, int hours)
    {
        int abs = slot.Day * 24 + slot.Hour + hours;
        return ((int)Math.Floor(abs / 24.0), ((abs % 24) + 24) % 24);
    }

    static List<HourFigures> Figures(IEnumerable<Site> sites, IEnumerable<(int Day, int Hour)> slots) =>
        sites.SelectMany(s => slots.Select(k => s.ByHour.GetValueOrDefault(k)).OfType<HourFigures>()).ToList();

    /// <summary>Hours worked in a day's shifts up to now (whole day for past days).</summary>
    static double LabourHours(Site s, int day, int nowHour)
    {
        int limit = day < 0 ? 24 : day == 0 ? nowHour + 1 : 0;
        return s.Shifts.Where(x => x.Day == day).Sum(x => Math.Max(0, Math.Min(x.End, limit) - x.Start));
    }

    /// <summary>Cars projected for the whole open day: cars so far * open hours / open hours so far.</summary>
    static int Pace(Site s, Call c)
    {
        int elapsed = Enumerable.Range(s.OpenHour, s.CloseHour - s.OpenHour).Count(h => h <= c.Hour);
        int cars = Figures(new[] { s }, DaySlots(0, 0, c.Hour)).Sum(f => f.Cars);
        return elapsed == 0 ? 0 : (int)Math.Round((double)cars * (s.CloseHour - s.OpenHour) / elapsed, MidpointRounding.AwayFromZero);
    }

    static double R(double v) => Math.Round(v, 2, MidpointRounding.AwayFromZero);
    static double Ratio(double a, double b) => b == 0 ? 0 : a / b;
    static double Pct(double part, double whole) => R(Ratio(part, whole) * 100);
    static string Day(Call c, int day) => c.Today.AddDays(day).ToString("MMM dd", CultureInfo.InvariantCulture);
    static string HourLabel(int h) => $"{(h % 12 == 0 ? 12 : h % 12)} {(h < 12 ? "AM" : "PM")}";
    static string S(object v) => Convert.ToString(v, CultureInfo.InvariantCulture)!;

    object Dashboard(Call c, bool paceModel)
    {
        var today = Figures(c.Scope, DaySlots(0, 0, c.Hour));
        int cars = today.Sum(f => f.Cars), members = today.Sum(f => f.Members), signUps = today.Sum(f => f.SignUps);
        double sales = R(today.Sum(f => f.Sales));
        int thisHour = Figures(c.Scope, new[] { (0, c.Hour) }).Sum(f => f.Cars);
        int lastHour = Figures(c.Scope, new[] { Move((0, c.Hour), -1) }).Sum(f => f.Cars);
        var shifts = c.Scope.SelectMany(s => s.Shifts.Where(x => x.Day == 0)).ToList();
        int employees = shifts.Select(x => x.Employee).Distinct().Count();
        int clockedIn = shifts.Count(x => x.Start <= c.Hour && c.Hour < x.End);
        double labor = R(c.Scope.Sum(s => LabourHours(s, 0, c.Hour)));
        var paces = c.Scope.Select(s => (Site: s, Pace: Pace(s, c))).ToList();
        int pace = paces.Sum(p => p.Pace);
        var paceInfo = paces.Select(p => new
        {
            locationCode = p.Site.Code,
            pace = (int)Math.Round(Ratio(p.Pace * 100.0, p.Site.Targets.Cars), MidpointRounding.AwayFromZero),
        }).ToList();
        double asp = R(Ratio(sales, cars)), signUpRate = Pct(signUps, cars);
        if (!paceModel)
            return new
            {
                asp, carsAllDay = cars, employeeCount = employees, totalCarWashed = cars, carsThisHour = thisHour,
                carsLastHour = lastHour, memberships = members, signUps, signUpRate, pace, clockedInCount = clockedIn,
                labor, totalCarWashedCount = cars, totalSales = sales, locationPaceInfo = paceInfo,
            };
        return new
        {
            asp, carsAllDay = S(cars), employeeCount = employees, totalCarWashed = S(cars), carsThisHour = S(thisHour),
            carsLastHour = S(lastHour), memberships = members, signUps, signUpRate, pace = S(pace), clockedInCount = S(clockedIn),
            labor, totalCarWashedCount = cars, totalSales = sales, locationPaceInfo = paceInfo,
        };
    }

    object Setting(Call c, string? userId)
    {
        if (!int.TryParse(userId, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id)) throw Bad("userId is missing or not a number.");
        if (id != c.User.UserId) throw Bad("userId is not the signed-in user.");
        var u = c.User;
        var widgets = u.Widgets.Select((w, i) => new
        {
            id = u.UserId * 100 + i + 1, dashboardId = u.UserId, widgetId = w, sequence = i + 1, bDeleted = false,
            dtCreated = u.Created, sCreatedBy = u.UserName, dtUpdated = (object?)null, sUpdatedBy = (object?)null,
            widgetName = data.Widgets.First(x => x.WidgetId == w).WidgetName,
        }).ToList();
        return new
        {
            id = u.UserId, name = $"{u.UserName}'s dashboard", userLevelId = (object?)null, userLevelName = (object?)null,
            userId = u.UserId, userName = u.UserName, totalRowCount = widgets.Count, dashboardWidgets = widgets,
        };
    }

    object Locations(Call c)
    {
        var slots = DaySlots(0, 0, c.Hour);
        return c.Customer.Locations.Select(s => new
        {
            locationId = s.LocationId, name = s.Name, locationGroup = s.Group, address = s.Address,
            totalCars = Figures(new[] { s }, slots).Sum(f => f.Cars),
        }).ToList();
    }

    object CarsByHour(Call c) =>
        c.Scope.SelectMany(s => Enumerable.Range(s.OpenHour, s.CloseHour - s.OpenHour)).Distinct().Where(h => h <= c.Hour).Order()
            .Select(h => new { key = HourLabel(h), value = Figures(c.Scope, new[] { (0, h) }).Sum(f => f.Cars) }).ToList();

    object CarsAndSalesByHour(Call c)
    {
        object Row(string title, IEnumerable<(int, int)> slots)
        {
            var f = Figures(c.Scope, slots);
            int cars = f.Sum(x => x.Cars);
            double sales = R(f.Sum(x => x.Sales));
            return new { title, carCount = cars, totalSales = sales, salesPerCar = R(Ratio(sales, cars)) };
        }
        return new[]
        {
            Row("This Hour", new[] { (0, c.Hour) }), Row("Last Hour", new[] { Move((0, c.Hour), -1) }), Row("Today", DaySlots(0, 0, c.Hour)),
        };
    }

    static int Monday(Call c) => -(((int)c.Today.DayOfWeek + 6) % 7);

    object OwnerCars(Call c, IFormCollection form)
    {
        int monday = Monday(c);
        var (from, to) = form["dateRangeType"].ToString().Trim() switch
        {
            "1" => (0, 0), // today
            "2" => (monday, 0), // this week, from Monday
            "3" => (monday - 7, monday - 1), // last week, Monday to Sunday
            "4" => (1 - c.Today.Day, 0), // this month
            _ => throw Bad("dateRangeType must be 1, 2, 3 or 4."),
        };
        var slots = DaySlots(from, to, c.Hour);
        var series = c.Scope.Select(s => new
        {
            locationId = s.LocationId, title = s.Code, value = Figures(new[] { s }, slots).Sum(f => f.Cars),
        }).ToList();
        return new { series, xAxisValues = series.Select(s => s.title).ToList(), transactionCount = series.Sum(s => s.value) };
    }

    /// <summary>fromDate/toDate (MM-dd-yyyy, the caller's local dates) as days relative to today; both empty: the last seven days.</summary>
    static (int From, int To) DayRange(Call c, IFormCollection form)
    {
        string f = form["fromDate"].ToString().Trim(), t = form["toDate"].ToString().Trim();
        if (f.Length == 0 && t.Length == 0) return (-6, 0);
        int Parse(string v) => DateTime.TryParseExact(v, "MM-dd-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            ? (d - c.Today).Days : throw Bad("fromDate and toDate must be dates as MM-dd-yyyy.");
        int from = Parse(f), to = Parse(t);
        if (from > to || to - from > 366) throw Bad("fromDate must not be after toDate, and the range at most a year.");
        return (from, to);
    }

    object SalesDetail(Call c, IFormCollection form)
    {
        var (from, to) = DayRange(c, form);
        var days = Enumerable.Range(from, to - from + 1).ToList();
        var list = days.Select(d => new { key = Day(c, d), value = R(Figures(c.Scope, DaySlots(d, d, c.Hour)).Sum(f => f.Sales)) }).ToList();
        var all = Figures(c.Scope, DaySlots(from, to, c.Hour));
        double sales = R(all.Sum(f => f.Sales));
        int cars = all.Sum(f => f.Cars);
        int targetDays = days.Count(d => d <= 0);
        double salesTarget = c.Scope.Sum(s => s.Targets.Sales) * targetDays, carsTarget = c.Scope.Sum(s => s.Targets.Cars) * targetDays;
        double SalesOf(IEnumerable<(int, int)> slots) => R(Figures(c.Scope, slots).Sum(f => f.Sales));
        return new
        {
            carwashList = list,
            totalSales = sales,
            totalSalesToday = SalesOf(DaySlots(0, 0, c.Hour)),
            totalSalesThisHour = SalesOf(new[] { (0, c.Hour) }),
            totalSalesLastHour = SalesOf(new[] { Move((0, c.Hour), -1) }),
            totalSalesThisWeek = SalesOf(DaySlots(Monday(c), 0, c.Hour)),
            salesDetails = new[]
            {
                new { title = "Total Sales", salesCar = sales, toPace = Pct(sales, salesTarget) },
                new { title = "Sales $/Cars", salesCar = R(Ratio(sales, cars)), toPace = Pct(Ratio(sales, cars), Ratio(salesTarget, carsTarget)) },
            },
        };
    }

    object LabourDetail(Call c, IFormCollection form)
    {
        var (from, to) = DayRange(c, form);
        var days = Enumerable.Range(from, to - from + 1).ToList();
        double HoursOf(int d) => c.Scope.Sum(s => LabourHours(s, d, c.Hour));
        int CarsOf(int d) => Figures(c.Scope, DaySlots(d, d, c.Hour)).Sum(f => f.Cars);
        var list = days.Select(d => new { key = Day(c, d), value = R(Ratio(CarsOf(d), HoursOf(d))) }).ToList();
        double hours = days.Sum(HoursOf);
        int cars = days.Sum(CarsOf);
        int targetDays = days.Count(d => d <= 0);
        double hoursTarget = c.Scope.Sum(s => s.Targets.LabourHours) * targetDays;
        double cpmhTarget = c.Scope.Average(s => s.Targets.CarsPerManHour);
        return new
        {
            carsperManhour = list,
            totalHour = R(hours),
            labourData = new[]
            {
                new { title = "Labor Hours", value = R(hours), toPace = Pct(hours, hoursTarget) },
                new { title = "Cars Per Man Hour", value = R(Ratio(cars, hours)), toPace = Pct(Ratio(cars, hours), cpmhTarget) },
            },
        };
    }

    object Replications(Call c) =>
        c.Scope.Select(s => new { locationCode = s.Code, description = s.Replication.Description, status = s.Replication.Status }).ToList();

    /// <summary>StartDate is the caller's local midnight in UTC, so the caller's offset is StartDate's way to a
    /// midnight (taken within +-12 h: any whole-day error gives the same local hours and relative days).</summary>
    object Summary(Call c0, IQueryCollection q)
    {
        DateTime Parse(string name) => DateTime.TryParseExact(q[name].ToString().Trim(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var d) ? d : throw Bad($"{name} must be yyyy-MM-dd HH:mm:ss (UTC).");
        DateTime start = Parse("StartDate"), end = Parse("EndDate");
        int back = q["dateRangeType"].ToString().Trim().ToLowerInvariant() switch
        {
            "lastweek" => 7, "lastmonth" => 28, "lastyear" => 364,
            _ => throw Bad("dateRangeType must be LastWeek, LastMonth or LastYear."),
        };
        bool thisHour = false;
        var ih = q["isThisHour"].ToString().Trim();
        if (ih.Length > 0 && !bool.TryParse(ih, out thisHour)) throw Bad("isThisHour must be True or False.");
        if (end < start || end - start > TimeSpan.FromDays(400)) throw Bad("EndDate must not be before StartDate, nor more than 400 days after it.");

        double offset = ((start.Date - start).TotalMinutes % 1440 + 1440) % 1440;
        if (offset > 720) offset -= 1440;
        var c = c0 with { LocalNow = UtcNow().AddMinutes(offset) };
        var slots = new List<(int Day, int Hour)>();
        if (thisHour) slots.Add((0, c.Hour));
        else
        {
            var t = start.AddMinutes(offset);
            for (t = t.Date.AddHours(t.Hour); t <= end.AddMinutes(offset); t = t.AddHours(1))
                if (Happened((t.Date - c.Today).Days, t.Hour, c.Hour)) slots.Add(((t.Date - c.Today).Days, t.Hour));
        }
        var earlier = slots.Select(k => (k.Day - back, k.Hour)).ToList();
        var rows = c.Scope.Select(s => (Site: s, Now: Figures(new[] { s }, slots), Then: Figures(new[] { s }, earlier))).ToList();
        return new
        {
            locationSales = rows.Select(r =>
            {
                double now = R(r.Now.Sum(f => f.Sales)), then = R(r.Then.Sum(f => f.Sales));
                return new
                {
                    locationId = r.Site.LocationId, sName = r.Site.Name, sCode = r.Site.Code,
                    sales = now, salesDiff = R(now - then), salesPercentage = Pct(now - then, then),
                };
            }).ToList(),
            locationCars = rows.Select(r =>
            {
                int now = r.Now.Sum(f => f.Cars), then = r.Then.Sum(f => f.Cars);
                return new
                {
                    locationId = r.Site.LocationId, sName = r.Site.Name, sCode = r.Site.Code,
                    carcount = now, carcountDiff = now - then, carcountPercentage = Pct(now - then, then),
                };
            }).ToList(),
        };
    }
}

// Stand-in for the BralaNix REST API (the real one cannot be reached here): the host. Program.Main
// and ServerHost.StartAsync (for tests, in-process on a free loopback port) build it the same way.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace BralaNix.Server;

internal static class Program
{
    // dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--data FILE]
    public static Task Main(string[] args) => ServerHost.Build(args).RunAsync();
}

/// <summary>The server started in-process, e.g. by a test; dispose it to stop it.</summary>
public sealed class ServerHost : IAsyncDisposable
{
    readonly WebApplication app;
    readonly Api api;

    ServerHost(WebApplication app, string root)
    {
        this.app = app;
        api = app.Services.GetRequiredService<Api>();
        BaseUrl = root.TrimEnd('/') + "/api/";
    }

    /// <summary>The data file used when no --data is given: data.json next to the assembly.</summary>
    public static string DefaultDataFile => Path.Combine(AppContext.BaseDirectory, "data.json");

    /// <summary>What the app's App.BaseAddress must be set to: http://127.0.0.1:PORT/api/</summary>
    public string BaseUrl { get; }

    /// <summary>The server's "now" (UTC); tests may replace it to fix the time of day.</summary>
    public Func<DateTime> UtcNow { get => api.UtcNow; set => api.UtcNow = value; }

    /// <summary>Makes every access token issued so far expired (the next call with one answers 470).</summary>
    public void ExpireSessions() => api.ExpireSessions();

    /// <summary>Starts the server on http://127.0.0.1 and a free port, with the given data file
    /// (null: <see cref="DefaultDataFile"/>).</summary>
    public static async Task<ServerHost> StartAsync(string? dataFile = null)
    {
        var args = new List<string> { "--urls", "http://127.0.0.1:0" };
        if (dataFile != null) args.AddRange(new[] { "--data", dataFile });
        var app = Build(args.ToArray());
        await app.StartAsync();
        var url = app.Urls.First(u => u.StartsWith("http://127.0.0.1:", StringComparison.Ordinal));
        return new ServerHost(app, url);
    }

    /// <summary>Builds the server from command-line style arguments: --urls (ports are kept, the host
    /// is always 127.0.0.1; default http://127.0.0.1:5080) and --data FILE.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ApplicationName = typeof(ServerHost).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

        // Loopback only, whatever host --urls (or ASPNETCORE_URLS) names.
        var urls = (builder.Configuration["urls"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var ports = urls.Select(u => Uri.TryCreate(u.Replace("*", "localhost").Replace("+", "localhost"), UriKind.Absolute, out var uri)
                ? uri.Port : throw new ArgumentException($"Bad --urls entry '{u}'."))
            .DefaultIfEmpty(5080).Distinct();
        builder.WebHost.UseUrls(ports.Select(p => $"http://127.0.0.1:{p}").ToArray());

        var dataFile = Path.GetFullPath(builder.Configuration["data"] ?? DefaultDataFile);
        builder.Services.AddSingleton(new Api(DataFile.Load(dataFile)));

        var app = builder.Build();
        app.Services.GetRequiredService<Api>().Map(app);
        return app;
    }

    public async ValueTask DisposeAsync()
    {
        await app.StopAsync();
        await app.DisposeAsync();
    }
}

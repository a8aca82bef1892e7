// Replaces the backend API host and the Strava API host: one ASP.NET Core app on a loopback URL
using VellaTecApi.Endpoints;
using VellaTecApi.Models;
using VellaTecApi.Services;

namespace VellaTecApi
{
    public static class ApiHost
    {
        private static volatile bool acceptPurchases;

        public static bool PurchasesAccepted => acceptPurchases;

        // Test-only: purchases are refused unless a test's own call accepts them.
        public static void AcceptPurchases(bool accept)
        {
            acceptPurchases = accept;
        }

        // Standalone: dotnet run --project stubs/VellaTecApi --urls http://127.0.0.1:5080
        public static async Task Main(string[] args)
        {
            await Build(args).RunAsync();
        }

        // In-process: a fresh in-memory state per call; the caller stops the app.
        public static async Task<WebApplication> StartAsync(string url)
        {
            var app = Build(Array.Empty<string>());
            app.Urls.Add(url);
            await app.StartAsync();
            return app;
        }

        private static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ApplicationName = typeof(ApiHost).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory
            });
            var app = builder.Build();
            var store = new Store(app.Configuration.GetSection("Users").Get<List<User>>() ?? new List<User>(), Path.Combine(AppContext.BaseDirectory, "Data"));

            // One request at a time: the in-memory state needs no other locking.
            var gate = new SemaphoreSlim(1);
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    await next(context);
                }
                finally
                {
                    gate.Release();
                }
            });

            app.MapAccounts(store);
            app.MapFriends(store);
            app.MapWays(store);
            app.MapOccurrences(store);
            app.MapPlaces(store);
            app.MapImagery();
            app.MapStrava(store);
            return app;
        }
    }
}

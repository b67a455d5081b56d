// Stand-in for the game's servers (game data, analytics, settings file, location lookup, web API):
// a plain local replacement, not the real services. This is the command line entry point.

using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace Servers
{
    public static class Program
    {
        // Usage: Servers [--port N] [--data DIR] [--settings FILE] [--lat X] [--lon Y]
        public static async Task Main(string[] args)
        {
            int port = 5080;
            string dataFolder = Path.Combine(Directory.GetCurrentDirectory(), "server-data");
            string settingsFile = Path.Combine(AppContext.BaseDirectory, "2048.setting.txt");
            double lat = 37.5665;
            double lon = 126.978;

            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                    case "--data": dataFolder = Path.GetFullPath(args[i + 1]); break;
                    case "--settings": settingsFile = Path.GetFullPath(args[i + 1]); break;
                    case "--lat": lat = double.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                    case "--lon": lon = double.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }

            WebApplication app = StandInServers.Start(port, dataFolder, settingsFile, lat, lon);
            await app.WaitForShutdownAsync();
            await app.DisposeAsync();
        }
    }
}

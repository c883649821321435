using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace FenreVel
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            // The default builder loads appsettings, environment variables and command-line
            // arguments into IConfiguration.
            return Host.CreateDefaultBuilder(args).ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder.UseStartup<Startup>();
            });
        }
    }
}

/*
 * Entry point that sets the Npgsql timestamp switch, then builds and runs a default web host whose
 * services and pipeline come from Startup.
 */
using System;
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
            // DateTime values are stored as timestamp without time zone, whatever their Kind.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
            // The switch is set before building, so it is in place before any database access.
            return Host.CreateDefaultBuilder(args).ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder.UseStartup<Startup>();
            });
        }
    }
}

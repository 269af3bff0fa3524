/*
 * Runs one sign-in command against IDravezaAuthorizeService from the command line. It builds
 * configuration from appsettings.json and boots the ABP module with that configuration in its
 * container. It then resolves the service, picks the call from args[0] and prints the result as
 * indented JSON. The exit code is 0 on success and 1 on any exception.
 */
using System;
using System.Threading.Tasks;
using Abp;
using Abp.Modules;
using Castle.MicroKernel.Registration;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Saas.Draveza.OAuth2;
using Saas.Draveza.OAuth2.Services;

namespace Saas.Draveza.OAuth2.Example
{
    /// <summary>
    /// The host application's startup module.
    /// </summary>
    [DependsOn(typeof(SaasDravezaAuthorizeModule))]
    public class ExampleModule : AbpModule
    {
    }

    public static class Program
    {
        /// <summary>
        /// Usage: authorize CODE | token CODE | user ACCESS_TOKEN | refresh REFRESH_TOKEN
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            // The file is looked up beside the executable, not in the working directory; a missing
            // file throws here, before the try block, so no exit code 1 is returned.
            var configuration = new ConfigurationBuilder()
                .AddJsonFile(System.IO.Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
                .Build();
            using var bootstrapper = AbpBootstrapper.Create<ExampleModule>();
            // IConfiguration must be in the container before Initialize, as ModuleTests.Boot also
            // does, so the module can read its settings during startup.
            bootstrapper.IocManager.IocContainer.Register(Component.For<IConfiguration>().Instance(configuration));
            bootstrapper.Initialize();
            var service = bootstrapper.IocManager.Resolve<IDravezaAuthorizeService>();

            try
            {
                // The throw expression sits inside the try, so a wrong argument count prints the
                // usage text and returns 1; matching is case-sensitive, so "Token abc" is an
                // unknown command.
                object result = args.Length != 2 ? throw new ArgumentException("Usage: authorize CODE | token CODE | user ACCESS_TOKEN | refresh REFRESH_TOKEN") : args[0] switch
                {
                    "authorize" => await service.Authorize(args[1]),
                    "token" => await service.AccessTokenAsync(args[1]),
                    "user" => await service.GetUserDataAsync(args[1]),
                    "refresh" => await service.RefreshTokenAsync(args[1]),
                    _ => throw new ArgumentException($"Unknown command: {args[0]}")
                };
                // The result is typed object so each command's different return type serializes
                // the same way.
                Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
                return 0;
            }
            catch (Exception ex)
            {
                // Only the message is written, without a stack trace.
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}

/*
 * Configures the ASP.NET Core host that Program builds on a Unity container; the framework calls
 * ConfigureServices first, then ConfigureContainer, then Configure. ConfigureServices registers
 * controllers, JSON, MQTT, Swagger, persistence and messaging services, including one shared
 * ModuleControllerActivator.Manager that has no base container yet. ConfigureContainer gives that
 * manager the built container, creates each listed module provider and registers it with a
 * ModuleManager, then finalizes the registrations. Configure builds the request pipeline and keeps
 * the application services, so the legacy core can be resolved and started once the host is
 * running.
 */
using System;
using System.Reflection;
using Melmedex.Artemis.AnsCommon.Interop;
using Melmedex.Artemis.Data.Contracts.Util;
using Melmedex.Artemis.Data.Contracts.Util.Json;
using Melmedex.Artemis.Data.LiteDb.Repositories.Composition;
using Melmedex.Artemis.Geometry.ModelManager.Composition;
using Melmedex.Artemis.Geometry.PartManager.Composition;
using Melmedex.Artemis.Legacy.Communication;
using Melmedex.Artemis.Legacy.Composition;
using Melmedex.Artemis.Legacy.Core;
using Melmedex.Artemis.Module.Contracts;
using Melmedex.Artemis.Module.Contracts.Messaging;
using Melmedex.Artemis.Module.Contracts.Persistence;
using Melmedex.Artemis.Module.Contracts.Progress;
using Melmedex.Artemis.Module.Contracts.Providers;
using Melmedex.Artemis.Server.Hosting.Legacy;
using Melmedex.Artemis.Server.Hosting.Modules;
using Melmedex.Artemis.Server.Hosting.Persistence;
using Melmedex.Artemis.Services.Geometry.Composition;
using Melmedex.Artemis.Services.Mesh.Composition;
using Melmedex.Artemis.Services.Physics.Composition;
using Melmedex.Artemis.Services.Pam.Composition;
using Melmedex.Artemis.Services.Results.Composition;
using Melmedex.Artemis.Services.System.Composition;
using Melmedex.Artemis.Rules.Composition;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.NewtonsoftJson;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MQTTnet.AspNetCore;
using NSwag.Generation.AspNetCore;
using Unity;
using Unity.Microsoft.DependencyInjection;
using Unity.Resolution;
using Geometry_PAMProvider = Melmedex.Artemis.Geometry.PartManager.Providers.PartManagerProvider;
using Geometry_ModelProvider = Melmedex.Artemis.Geometry.ModelManager.Providers.ModelManagerProvider;
using Graphics_GraphiteProvider = Melmedex.Artemis.Graphics.Graphite.Providers.GraphiteProvider;
using Graphics_GraphiteFluentProvider = Melmedex.Artemis.Graphics.Graphite.Fluent.Providers.FluentGraphiteProvider;
using Graphics_GraphiteHydraProvider = Melmedex.Artemis.Graphics.Graphite.Hydra.Providers.HydraGraphiteProvider;
using Graphics_GraphiteLumericalProvider = Melmedex.Artemis.Graphics.Graphite.Lumerical.Providers.LumericalGraphiteProvider;
using Graphics_GraphiteMapdlProvider = Melmedex.Artemis.Graphics.Graphite.Mapdl.Providers.MapdlGraphiteProvider;
using MapdlData_MapdlSolveDataProvider = Melmedex.Artemis.Common.MapdlSolveData.Providers.MapdlSolveDataProvider;
using Mesh_HydraConverterProvider = Melmedex.Artemis.Mesh.Hydra.Providers.HydraProvider;
using Mesh_PAMAbstractProvider = Melmedex.Artemis.Mesh.Pam.Core.Providers.PamProvider;
using Mesh_PAMFluentProvider = Melmedex.Artemis.Mesh.Pam.Fluent.Providers.FluentPamProvider;
using Mesh_PAMMapdlProvider = Melmedex.Artemis.Mesh.Pam.Mapdl.Providers.MapdlPamProvider;
using Physics_FluentProxyProvider = Melmedex.Artemis.Proxy.Fluent.Providers.FluentProxyProvider;
using Physics_MapdlProxyProvider = Melmedex.Artemis.Proxy.Mapdl.Providers.MapdlProxyProvider;
using Physics_LumericalProxyProvider = Melmedex.Artemis.Proxy.Lumerical.Providers.LumericalProxyProvider;
using Post_FluentPostProvider = Melmedex.Artemis.Post.Fluent.Providers.FluentPostProvider;
using Post_MapdlPostProvider = Melmedex.Artemis.Post.Mapdl.Providers.MapdlPostProvider;
using Proximity_FacetProximityDetection = Melmedex.Artemis.Proximity.FacetProximityDetection.Providers.FacetProximityDetectionProvider;

namespace Melmedex.Artemis.Server
{
    /// <summary>
    /// The main startup entrypoint class for ARTEMIS.
    /// </summary>
    public class Startup
    {
        /// <summary>
        /// Set in Configure and read only in BeforeStart; Configure returns before
        /// ApplicationStarted fires, so the field is assigned by the time BeforeStart uses it.
        /// </summary>
        private IServiceProvider? _applicationServices;

        /// <summary>
        /// The configuration provider.
        /// </summary>
        public IConfiguration Configuration { get; }

        /// <summary>
        /// Construct a startup instance.
        /// </summary>
        /// <param name="configuration">The service configuration.</param>
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// Creates a startup container.
        /// </summary>
        /// <param name="container">The container to configure.</param>
        /// <seealso href="https://docs.microsoft.com/en-us/aspnet/core/fundamentals/startup?view=aspnetcore-3.1#configurecontainer-guidelines"/>
        public void ConfigureContainer(IUnityContainer container)
        {
            // Resolved from the container being configured, so it writes to the logging providers
            // set up in Program; every provider failure below is logged through it instead of
            // being thrown.
            var baseLogger = container.Resolve<ILogger<Startup>>();
                
            // This is the single instance registered in ConfigureServices; Initialize gives it the
            // root container and throws if called a second time, and until it runs, Manager.Create
            // throws for every controller request.
            var moduleActivatorManager = container.Resolve<ModuleControllerActivator.Manager>();
            moduleActivatorManager.Initialize(container);

            // Built before any provider exists and registered as IModuleManager at once, so
            // anything resolved from the container afterwards receives this same instance.
            var moduleManager = new ModuleManager(container, Configuration);
            container.RegisterInstance<IModuleManager>(moduleManager);

            // The array order is the order in which providers reach RegisterProvider; a new module
            // is enabled by adding its provider type to this list.
            Type[] moduleTypes =
            {
                typeof(Geometry_ModelProvider),
                typeof(Geometry_PAMProvider),
                typeof(Mesh_HydraConverterProvider),
                typeof(MapdlData_MapdlSolveDataProvider),
                typeof(Physics_FluentProxyProvider),
                typeof(Physics_MapdlProxyProvider),
                typeof(Physics_LumericalProxyProvider),
                typeof(Post_FluentPostProvider),
                typeof(Post_MapdlPostProvider),
                typeof(Mesh_PAMAbstractProvider),
                typeof(Mesh_PAMMapdlProvider),
                typeof(Mesh_PAMFluentProvider),
                typeof(Graphics_GraphiteProvider),
                typeof(Graphics_GraphiteHydraProvider),
                typeof(Graphics_GraphiteLumericalProvider),
                typeof(Graphics_GraphiteFluentProvider),
                typeof(Graphics_GraphiteMapdlProvider),
                typeof(Proximity_FacetProximityDetection)
            };
            foreach (Type t in moduleTypes)
            {
                // Each type gets its own try block, so a failing provider is logged and the loop
                // continues with the next type.
                try
                {
                    // Activator.CreateInstance needs a public parameterless constructor and throws
                    // otherwise, which lands in the catch below; a type that can be built but does
                    // not implement IModuleProvider is logged and skipped without registration.
                    if (!(Activator.CreateInstance(t) is IModuleProvider provider))
                    {
                        baseLogger.LogError(t.FullName + " from assembly " + t.Assembly.FullName +
                                        " is not a valid IModuleProvider");
                        continue;
                    }

                    moduleManager.RegisterProvider(provider, baseLogger);
                }
                catch (Exception ex)
                {
                    baseLogger.LogError(ex, "Exception when creating module provider " + t.FullName +
                                          " from assembly " + t.Assembly.FullName);
                }
            }

            // Runs once, after every listed type has been tried, and receives the manager
            // initialized above; providers that failed above are simply absent from the
            // registrations at this point.
            moduleManager.FinalizeRegistrations(moduleActivatorManager, baseLogger);
        }

        /// <summary>
        /// Performs internal configuration of the service provider.
        /// </summary>
        /// <param name="services">The service collection.</param>
        /// <seealso href="https://docs.microsoft.com/en-us/aspnet/core/fundamentals/startup?view=aspnetcore-3.1#configureservices-guidelines"/>
        public void ConfigureServices(IServiceCollection services)
        {
            // Read through the host configuration, so the value can come from any source the
            // default builder loads, such as environment variables; a missing or empty value skips
            // the assembly resolver registration entirely.
            string? melmedexInstall = Configuration["ANSYSINSTALL"];
            if (!string.IsNullOrEmpty(melmedexInstall))
            {
                AnsCommonInterop.RegisterAssemblyResolvers(melmedexInstall);
            }
            DtoUtil.RegisterDtoKnownTypes();

            // Each Add...Controllers call adds its controllers to this MVC builder;
            // AddControllersAsServices registers the controller types as services, which lets
            // Manager.Create resolve them from the root container or a module's child container,
            // and the Newtonsoft converter applies to every controller's JSON.
            services.AddControllers()
                    .AddPhysicsControllers()
                    .AddResultsControllers()
                    .AddLegacyArtemisControllers()
                    .AddModelManagerControllers()
                    .AddPartManagerControllers()
                    .AddGeometryControllers()
                    .AddMeshControllers()
                    .AddPamControllers()
                    .AddSystemControllers()
                    .AddControllersAsServices()
                    .AddNewtonsoftJson(options =>
                    {
                        // Globally register Artemis's serialization converter.
                        options.SerializerSettings.Converters.Add(ArtemisJsonInheritanceConverter.Instance);
                    });

            // This sets the ASP.NET to use our existing IControllerActivator 
            services.AddSingleton<IControllerActivator, ModuleControllerActivator>();

            // MQTT
            // The server's default communication timeout is 30 seconds; it keeps at most 255
            // pending messages per client and keeps sessions between reconnects.
            services.AddHostedMqttServer(mqttServer =>
                        mqttServer.WithDefaultCommunicationTimeout(TimeSpan.FromSeconds(30))
                            .WithMaxPendingMessagesPerClient(255)
                            .WithPersistentSessions(true)
                            .WithDefaultEndpoint())
                    .AddMqttWebSocketServerAdapter()
                    .AddMqttConnectionHandler();

            // PostProcess runs on each generated OpenAPI document and overwrites its version,
            // title and description; Configure serves the document through UseOpenApi, and the
            // Swagger UI only in development.
            services.AddSwaggerDocument(config =>
            {
                config.PostProcess = document =>
                {
                    document.Info.Version = "v1";
                    document.Info.Title = "Artemis API";
                    document.Info.Description = "A physics exposure and solver management API for engineering simulation.";
                };
            });

            services.AddGrpc();

            services.AddLiteDbBacking()
                    .AddRules()
                    .AddLegacyArtemis();
            // Binds LocalFileManagerOptions to the DirectoryService section and registers
            // LocalFileManager as the IFileManager singleton; its constructor runs on first
            // resolution, fills in any missing temp and data paths, creates both folders and
            // points the process TEMP variable at the temp folder.
            LocalFileManager.AddAsService(services, Configuration);

            // Registered as a singleton, so a single publisher instance is shared by every
            // consumer for the life of the host.
            services.AddSingleton<IMessagePublisher, MqttMessagePublisher>();

            // Progress broker
            services.AddScoped(typeof(IProgressReporter<>), typeof(ProgressReporter<>));

            // Duplicate this from our manager
            services.AddSingleton(new ModuleControllerActivator.Manager());

            services.AddSingleton<IControllerResolver, LegacyControllerResolver>();
        }

        /// <summary>
        /// Performs pipeline configuration of the service provider.
        /// </summary>
        /// <param name="app">The application builder</param>
        /// <param name="env">The web host environment.</param>
        /// <param name="applicationLifetime">The application's lifetime.</param>
        /// <seealso href="https://docs.microsoft.com/en-us/aspnet/core/fundamentals/startup?view=aspnetcore-3.1#configure-guidelines"/>
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IHostApplicationLifetime applicationLifetime)
        {	
            // Kept for BeforeStart, which runs from a lifetime callback where no
            // IApplicationBuilder is available.
            _applicationServices = app.ApplicationServices;
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
                app.UseSwaggerUi();
            }

            // The order matters here: routing must come before authorization and endpoints, so
            // that authorization sees the selected endpoint, and both the controller routes and
            // the MQTT WebSocket path are dispatched by the endpoint middleware.
            app.UseHttpsRedirection()
            .UseRouting()
            .UseAuthorization()
            .UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                // Serves MQTT over WebSockets at /mqtt, using the WebSocket adapter and the
                // connection handler added in ConfigureServices.
                endpoints.MapMqtt("/mqtt");
            });

             // These follow UseEndpoints, so they only see requests that matched no endpoint; a
             // request for a controller route never reaches the OpenApi or static file middleware.
             app.UseOpenApi();
             app.UseMqttServer(server =>
             {
             });
             app.UseStaticFiles();

            // ApplicationStarted fires only after the host has fully started, so BeforeStart runs
            // after this method has returned and after the pipeline above is in place.
            applicationLifetime.ApplicationStopping.Register(() => BeforeShutdown());
            applicationLifetime.ApplicationStarted.Register(() => BeforeStart());
        }

        private void BeforeShutdown()
        {

        }

        private void BeforeStart()
        {
            // GetRequiredService throws if no ILegacyCore is registered; the core is resolved from
            // the root application services, not from a request scope.
            _applicationServices.GetRequiredService<ILegacyCore>().Start();
        }
    }
}

// Stand-in for the composition of the modules and services, which are not here: each extension
// registers nothing and returns what it was given, except the two named below.
using Melmedex.Artemis.Legacy.Core;
using Melmedex.Artemis.Services.System;
using Microsoft.Extensions.DependencyInjection;

namespace Melmedex.Artemis.Services.Physics.Composition
{
    /// <summary>
    /// Stand-in composition.
    /// </summary>
    public static class MvcBuilderExtensions
    {
        /// <summary>
        /// Adds the controllers.
        /// </summary>
        public static IMvcBuilder AddPhysicsControllers(this IMvcBuilder builder)
        {
            return builder;
        }
    }
}

namespace Melmedex.Artemis.Services.Results.Composition
{
    /// <summary>
    /// Stand-in composition.
    /// </summary>
    public static class MvcBuilderExtensions
    {
        /// <summary>
        /// Adds the controllers.
        /// </summary>
        public static IMvcBuilder AddResultsControllers(this IMvcBuilder builder)
        {
            return builder;
        }
    }
}

namespace Melmedex.Artemis.Geometry.ModelManager.Composition
{
    /// <summary>
    /// Stand-in composition.
    /// </summary>
    public static class MvcBuilderExtensions
    {
        /// <summary>
        /// Adds the controllers.
        /// </summary>
        public static IMvcBuilder AddModelManagerControllers(this IMvcBuilder builder)
        {
            return builder;
        }
    }
}

namespace Melmedex.Artemis.Geometry.PartManager.Composition
{
    /// <summary>
    /// Stand-in composition.
    /// </summary>
    public static class MvcBuilderExtensions
    {
        /// <summary>
        /// Adds the controllers.
        /// </summary>
        public static IMvcBuilder AddPartManagerControllers(this IMvcBuilder builder)
        {
            return builder;
        }
    }
}

namespace Melmedex.Artemis.Services.Geometry.Composition
{
    /// <summary>
    /// Stand-in composition.
    /// </summary>
    public static class MvcBuilderExtensions
    {
        /// <summary>
        /// Adds the controllers.
        /// </summary>
        public static IMvcBuilder AddGeometryControllers(this IMvcBuilder builder)
        {
            return builder;
        }
    }
}

namespace Melmedex.Artemis.Services.Mesh.Composition
{
    /// <summary>
    /// Stand-in composition.
    /// </summary>
    public static class MvcBuilderExtensions
    {
        /// <summary>
        /// Adds the controllers.
        /// </summary>
        public static IMvcBuilder AddMeshControllers(this IMvcBuilder builder)
        {
            return builder;
        }
    }
}

namespace Melmedex.Artemis.Services.Pam.Composition
{
    /// <summary>
    /// Stand-in composition.
    /// </summary>
    public static class MvcBuilderExtensions
    {
        /// <summary>
        /// Adds the controllers.
        /// </summary>
        public static IMvcBuilder AddPamControllers(this IMvcBuilder builder)
        {
            return builder;
        }
    }
}

namespace Melmedex.Artemis.Services.System.Composition
{
    /// <summary>
    /// Stand-in composition.
    /// </summary>
    public static class MvcBuilderExtensions
    {
        /// <summary>
        /// Adds the controllers.
        /// </summary>
        public static IMvcBuilder AddSystemControllers(this IMvcBuilder builder)
        {
            // Adds this assembly, which holds the System controller.
            return builder.AddApplicationPart(typeof(SystemController).Assembly);
        }
    }
}

namespace Melmedex.Artemis.Data.LiteDb.Repositories.Composition
{
    /// <summary>
    /// Stand-in composition.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Adds the services.
        /// </summary>
        public static IServiceCollection AddLiteDbBacking(this IServiceCollection services)
        {
            return services;
        }
    }
}

namespace Melmedex.Artemis.Rules.Composition
{
    /// <summary>
    /// Stand-in composition.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Adds the services.
        /// </summary>
        public static IServiceCollection AddRules(this IServiceCollection services)
        {
            return services;
        }
    }
}

namespace Melmedex.Artemis.Legacy.Composition
{
    /// <summary>
    /// Stand-in composition of the legacy core.
    /// </summary>
    public static class LegacyExtensions
    {
        /// <summary>
        /// Registers the legacy core as a singleton.
        /// </summary>
        public static IServiceCollection AddLegacyArtemis(this IServiceCollection services)
        {
            return services.AddSingleton<ILegacyCore, LegacyCore>();
        }

        /// <summary>
        /// Adds the legacy controllers.
        /// </summary>
        public static IMvcBuilder AddLegacyArtemisControllers(this IMvcBuilder builder)
        {
            return builder;
        }
    }
}

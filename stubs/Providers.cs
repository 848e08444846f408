// Stand-in for the module providers, which are not here: each is named after its module and adds no
// services of its own.
using Melmedex.Artemis.Module.Contracts.Providers;

namespace Melmedex.Artemis.Module.Providers
{
    /// <summary>
    /// The shared base of the stand-in providers.
    /// </summary>
    public abstract class StandInModuleProvider : IModuleProvider
    {
        /// <inheritdoc />
        public string Identifier => GetType().Name;

        /// <inheritdoc />
        public void ConfigureServices(IConfigContainer container)
        {
        }
    }
}

namespace Melmedex.Artemis.Geometry.PartManager.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class PartManagerProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Geometry.ModelManager.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class ModelManagerProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Graphics.Graphite.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class GraphiteProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Graphics.Graphite.Fluent.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class FluentGraphiteProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Graphics.Graphite.Hydra.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class HydraGraphiteProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Graphics.Graphite.Lumerical.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class LumericalGraphiteProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Graphics.Graphite.Mapdl.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class MapdlGraphiteProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Common.MapdlSolveData.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class MapdlSolveDataProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Mesh.Hydra.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class HydraProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Mesh.Pam.Core.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class PamProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Mesh.Pam.Fluent.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class FluentPamProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Mesh.Pam.Mapdl.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class MapdlPamProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Proxy.Fluent.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class FluentProxyProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Proxy.Mapdl.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class MapdlProxyProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Proxy.Lumerical.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class LumericalProxyProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Post.Fluent.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class FluentPostProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Post.Mapdl.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class MapdlPostProvider : Module.Providers.StandInModuleProvider { }
}

namespace Melmedex.Artemis.Proximity.FacetProximityDetection.Providers
{
    /// <summary>Stand-in provider.</summary>
    public class FacetProximityDetectionProvider : Module.Providers.StandInModuleProvider { }
}

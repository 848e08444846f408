using Melmedex.Artemis.Legacy.Communication;
using Melmedex.Artemis.Server.Hosting.Modules;

namespace Melmedex.Artemis.Server.Hosting.Legacy
{
    /// <summary>
    /// Resolves controllers for the legacy core through the module controller activator, so a
    /// module's controller comes from its own container.
    /// </summary>
    internal class LegacyControllerResolver : IControllerResolver
    {
        private readonly ModuleControllerActivator.Manager _manager;

        public LegacyControllerResolver(ModuleControllerActivator.Manager manager)
        {
            _manager = manager;
        }

        public T Resolve<T>()
        {
            return _manager.Create<T>();
        }
    }
}

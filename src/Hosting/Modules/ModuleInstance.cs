/*
 * Holds one module's identifier, Unity container, registration and assembly as read-only values
 * set once in the constructor; the class is internal, so only its own assembly can create it.
 */
using System.Reflection;
using Unity;

namespace Melmedex.Artemis.Server.Hosting.Modules
{
    internal class ModuleInstance
    {
        public string Identifier { get; }
        public IUnityContainer Container { get; }
        public ModuleRegistration Registration { get; }
        public Assembly Assembly { get; }

        public ModuleInstance(string identifier, IUnityContainer container, ModuleRegistration registration, Assembly assembly)
        {
            Identifier = identifier;
            Container = container;
            Registration = registration;
            Assembly = assembly;
        }
    }
}

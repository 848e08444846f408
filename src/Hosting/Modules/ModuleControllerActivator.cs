using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Unity;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Reflection;

namespace Melmedex.Artemis.Server.Hosting.Modules
{
    /// <summary>
    /// Provides the ability to resolve controllers based per-module containers.
    /// </summary>
    public class ModuleControllerActivator : IControllerActivator
    {
        private readonly Manager _manager;

        /// <summary>
        /// Constructs an instance of this type.
        /// </summary>
        /// <param name="manager">The backing module controller manager.</param>
        public ModuleControllerActivator(Manager manager)
        {
            _manager = manager;
        }

        /// <inheritdoc />
        public object Create(ControllerContext context)
        {
            // MVC calls this activator, and it hands off to the shared Manager singleton.
            return _manager.Create(context);
        }

        /// <inheritdoc />
        public void Release(ControllerContext context, object controller)
        {
            _manager.Release(context, controller);
        }

        /// <inheritdoc cref="IControllerActivator" />
        public class Manager
        {
            /// <summary>
            /// Constructs an instance with a single base container.
            /// </summary>
            /// <param name="baseContainer"></param>
            public Manager(IUnityContainer baseContainer)
            {
                _baseContainer = baseContainer;
            }

            /// <summary> Construct an instance of this type used for container initialization. </summary>
            public Manager()
            {
                // NOP
            }

            /// <summary>
            /// Initializes the manager with the given base container if not done so already.
            /// </summary>
            /// <param name="baseContainer">A container.</param>
            public void Initialize(IUnityContainer baseContainer)
            {
                if (_baseContainer != null)
                    throw new InvalidOperationException("The activator has already been initialized");
                _baseContainer = baseContainer;
            }

            /// <summary>
            /// Registers a child unity container that is specific to an assembly.
            /// </summary>
            /// <param name="assembly">An assembly.</param>
            /// <param name="container">A container.</param>
            public void RegisterSubContainer(Assembly assembly, IUnityContainer container)
            {
                lock (_containerMapLock)
                {
                    // A later registration for the same assembly replaces the earlier one.
                    _containerMap[assembly] = container;
                }
            }

            /// <inheritdoc />
            public object Create(ControllerContext context)
            {
                // Create and Create<T> throw until Initialize or the one-argument constructor has
                // set the base container.
                if (_baseContainer == null)
                    throw new InvalidOperationException("The activator has not been initialized");

                lock (_containerMapLock)
                {
                    Type controllerType = context.ActionDescriptor.ControllerTypeInfo.AsType();
                    // Controllers from an assembly with a registered sub-container are resolved
                    // there; all others come from the base container.
                    if (_containerMap.TryGetValue(controllerType.Assembly, out IUnityContainer? childContainer))
                    {
                        return childContainer.Resolve(controllerType);
                    }

                    return _baseContainer.Resolve(controllerType);
                }
            }

            /// <inheritdoc />
            public void Release(ControllerContext context, object controller)
            {
                // Only IDisposable controllers are disposed here; others are left alone.
                if (controller is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }

            /// <summary>
            /// Resolves the given type.
            /// </summary>
            /// <typeparam name="T">The type of object to resolve.</typeparam>
            /// <returns>The resolved object.</returns>
            public T Create<T>()
            {
                if (_baseContainer == null)
                    throw new InvalidOperationException("The activator has not been initialized");

                lock (_containerMapLock)
                {
                    Type controllerType = typeof(T);
                    if (_containerMap.TryGetValue(controllerType.Assembly, out IUnityContainer? childContainer))
                    {
                        return childContainer.Resolve<T>();
                    }

                    return _baseContainer.Resolve<T>();
                }
            }

            /// <summary>
            /// The backing unity container.
            /// </summary>
            protected IUnityContainer _baseContainer;

            private readonly object _containerMapLock = new object();
            private readonly IDictionary<Assembly, IUnityContainer> _containerMap = new Dictionary<Assembly, IUnityContainer>();
        }
    }
}

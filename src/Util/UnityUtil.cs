using System;
using Unity;
using Unity.Microsoft.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace Melmedex.Artemis.Server.Util
{
    /// <summary>
    /// Utilities for working with Unity.
    /// </summary>
    public static class UnityUtil
    {
        /// <summary>
        /// Wraps a service provider with the given service collection with access to the parent container.
        /// </summary>
        /// <param name="container">The dependency-injection container.</param>
        /// <param name="serviceCollection">The collection of services to register in the child container.</param>
        /// <returns>The child container, which can be used to construct any number of service providers.</returns>
        public static IUnityContainer WrapChildServiceProviderContainer(this IUnityContainer container, IServiceCollection serviceCollection)
        {
            // Use unity's build provider on the container
            ServiceProviderFactory factory = new ServiceProviderFactory(container);
            // Builds a child container from the parent and fills it with the given services; the
            // provider made next is discarded, so only the container is returned.
            IUnityContainer scopedContainer = ((IServiceProviderFactory<IUnityContainer>)factory).CreateBuilder(serviceCollection);
            factory.CreateServiceProvider(scopedContainer);
            return scopedContainer;
        }

        /// <summary>
        /// Creates an MS <see cref="IServiceProvider"/> from the given Unity container.
        /// </summary>
        /// <param name="container">The dependency-injection container.</param>
        /// <returns>A DI service provider wrapping unity's functionality.</returns>
        public static IServiceProvider ToServiceProvider(this IUnityContainer container)
        {
            // Wraps the container itself, so the provider sees exactly the container's
            // registrations.
            ServiceProviderFactory factory = new ServiceProviderFactory(container);
            return factory.CreateServiceProvider(container);
        }

    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Artemis.Contracts.Data;

namespace Melmedex.Artemis.Data.Contracts.Util
{
    /// <summary>
    /// Utilities for the data transfer objects.
    /// </summary>
    public static class DtoUtil
    {
        /// <summary>
        /// The version of the DTO contracts, written into project archives.
        /// </summary>
        public const string DtoVersion = "1.0";

        /// <summary>
        /// The concrete DTO types by type name, as recorded by <see cref="RegisterDtoKnownTypes"/>.
        /// </summary>
        public static IReadOnlyDictionary<string, Type> KnownTypes { get; private set; } = new Dictionary<string, Type>();

        /// <summary>
        /// Records every concrete <see cref="ArtemisDto"/> subclass of the DTO assembly by its type name.
        /// </summary>
        public static void RegisterDtoKnownTypes()
        {
            KnownTypes = typeof(ArtemisDto).Assembly.GetTypes()
                .Where(type => !type.IsAbstract && typeof(ArtemisDto).IsAssignableFrom(type))
                .ToDictionary(type => type.Name);
        }
    }
}

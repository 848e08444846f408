using System;
using Melmedex.Artemis.Contracts.Data;
using Newtonsoft.Json.Linq;
using NJsonSchema.NewtonsoftJson.Converters;

namespace Melmedex.Artemis.Data.Contracts.Util.Json
{
    /// <summary>
    /// Writes a DTO's type name as its discriminator and reads it back as that type.
    /// </summary>
    public class ArtemisJsonInheritanceConverter : JsonInheritanceConverter
    {
        /// <summary>
        /// The converter that the server registers globally.
        /// </summary>
        public static ArtemisJsonInheritanceConverter Instance { get; } = new ArtemisJsonInheritanceConverter();

        private ArtemisJsonInheritanceConverter() : base(typeof(ArtemisDto))
        {
        }

        /// <inheritdoc />
        protected override Type GetDiscriminatorType(JObject jObject, Type objectType, string? discriminatorValue)
        {
            // Types recorded by DtoUtil.RegisterDtoKnownTypes win; others fall back to the base lookup.
            return DtoUtil.KnownTypes.TryGetValue(discriminatorValue ?? string.Empty, out Type? type)
                ? type
                : base.GetDiscriminatorType(jObject, objectType, discriminatorValue);
        }
    }
}

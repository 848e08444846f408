/*
 * Marker attribute with no members, hidden from editor completion lists.
 */
using System.ComponentModel;

namespace Microsoft.CodeAnalysis
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EmbeddedAttribute : System.Attribute
    {
        public EmbeddedAttribute()
        {

        }
    }
}

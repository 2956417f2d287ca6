/*
 * Declares an empty serializable marker type, hidden from designers and from editor browsing.
 */
namespace QueryEngine
{
    using System;
    using System.ComponentModel;

    [Serializable, DesignTimeVisible(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class SentinelMarker
    {
    }
}

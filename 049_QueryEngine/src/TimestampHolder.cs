/*
 * Holds a DateTime exposed through a virtual getter, plus one shared static marker instance.
 */
namespace QueryEngine
{
    using System;

    [Serializable]
    internal class TimestampHolder
    {
        private DateTime timestamp;

        public virtual DateTime GetTimestamp() => 
            this.timestamp;

        private static SentinelMarker sentinel = new SentinelMarker();
    }
}

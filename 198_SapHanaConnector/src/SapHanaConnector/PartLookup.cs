/*
 * Looks up parts of a reply that PartReader has already read and returns them as their specific
 * classes. Each Find method searches every segment in reading order for the first part of one
 * kind. It casts that part to the class ReadPart creates for that kind, for example 48 to
 * NameTableSection and 10 to ByteBlob, and returns null when no segment holds one. Only parts that
 * ReadPart has already consumed are visible, so reading must come first.
 */
using System;
using System.Net.Sockets;

namespace SapHanaConnector
{
    internal sealed class PartLookup
    {
        public static NameTableSection FindKoVPart(PartReader reader)
        {
            var part = FindPart(reader, 48);
            // The cast holds because ReadPart builds a NameTableSection for every kind 48 part.
            return part != null ? (NameTableSection)part : null;
        }

        public static ByteBlob FindKodPart(PartReader reader)
        {
            var part = FindPart(reader, 10);
            return part != null ? (ByteBlob)part : null;
        }

        public static RecordTableSection FindKojPart(PartReader reader)
        {
            var part = FindPart(reader, 47);
            return part != null ? (RecordTableSection)part : null;
        }

        public static EntryList FindKouPart(PartReader reader)
        {
            var part = FindPart(reader, 39);
            return part != null ? (EntryList)part : null;
        }
        public static IndexTable FindKoGPart(PartReader reader)
        {
            var part = FindPart(reader, 12);
            return part != null ? (IndexTable)part : null;
        }
        public static BinaryBlock FindKoIPart(PartReader reader)
        {
            var part = FindPart(reader, 13);
            return part != null ? (BinaryBlock)part : null;
        }

        public static TableWriter FindKoMPart(PartReader reader)
        {
            var part = FindPart(reader, 5);
            return part != null ? (TableWriter)part : null;
        }

        /// <summary>
        /// Checks segment kinds, not part kinds: it returns true as soon as any segment header read
        /// so far has Kind 9.
        /// </summary>
        public static bool HasKind9Segment(PartReader reader)
        {
            var enumerator = reader.segments.p();
            try
            {
                while (enumerator.MoveNext())
                {
                    MessageSegment segment = enumerator.Current;
                    if (segment != null && segment.Kind == 9)
                    {
                        return true;
                    }
                }
            }
            finally
            {
                // The enumerator is disposed on every exit, including the early return.
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first match, so if several segments carry the same part kind, the earlier
        /// segment wins.
        /// </summary>
        private static MessagePart FindPart(PartReader reader, int kind)
        {
            MessagePart temp;
            var enumerator = reader.segments.p();
            try
            {
                while (enumerator.MoveNext())
                {
                    MessageSegment segment = enumerator.Current;
                    temp = segment.FindPart(kind);
                    if (temp != null)
                    {
                        return temp;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            return null;
        }
    }
}

/*
 * Decodes one row of column values from a reader, choosing a read routine for each column by its
 * type code and the protocol version. q reads every column in order and stores a failing column's
 * exception in its slot instead of stopping. r first reads a null bitmap with RJ, skips the
 * columns it marks, and lets exceptions propagate. Both fill the caller's values array by
 * position, so values must be at least as long as columns. Both hand each remaining column to D,
 * which does the actual type dispatch.
 */
namespace ruo240C
{
    using System;
    internal sealed class KCN
    {
        /// <summary>
        /// The reader is consumed sequentially, so the columns array must follow the order in which
        /// values arrive in the stream. The method returns the shared KsW.V result rather than a
        /// per-row object, so the row's data lives only in values.
        /// </summary>
        public static KsJ q(Kdl reader, KsE[] columns, object[] values, long tdsVersion)
        {
            for (int index = 0; index < columns.Length; index++)
            {
                // Codes 34, 35 and 99 carry a prefix before their data. Kqx.hj yields its length:
                // zero means the value is null and nothing else follows. Otherwise that many bytes
                // plus 8 more are read and discarded before D decodes the data.
                switch (columns[index].h.dnc)
                {
                    case 34:
                    case 35:
                    case 99:
                        int pointerLength = Kqx.hj(reader);
                        if (pointerLength == 0)
                        {
                            values[index] = null;
                            continue;
                        }
                        reader.uR(pointerLength);
                        reader.uR(8);
                        break;
                }
                // A failure in one column does not abort the row: the exception object itself
                // becomes that column's value. Callers must therefore check a value's type before
                // using it.
                try
                {
                    values[index] = D(reader, tdsVersion, columns[index]);
                }
                catch (System.Exception ex)
                {
                    values[index] = ex;
                }
            }
            return KsW.V;
        }
        /// <summary>
        /// Maps the column's type code to one reader routine and returns that routine's result
        /// directly. Several codes switch routine depending on whether tdsVersion is below KqF.dlx
        /// or at least KqF.o. An unknown code returns null without reading anything, which the
        /// caller cannot tell apart from a null value.
        /// </summary>
        public static object D(Kdl reader, long tdsVersion, KsE column)
        {
            byte[] metadata = column.m;
            int typeCode = column.h.dnc;
            long maxLength = column.h.o;
            short precision = column.h.V;
            short scale = column.h.dne;
            byte[] bytes;
            switch (typeCode)
            {
                case 31:
                    return reader.I(tdsVersion);
                case 34:
                    return reader.uI(tdsVersion);
                case 35:
                    return reader.W(tdsVersion, column);
                case 36:
                    // Below KqF.dlx this code is read as a raw block whose size comes from
                    // reader.TN(), instead of through the metadata-based routine.
                    if (tdsVersion < KqF.dlx)
                    {
                        return reader.uR(reader.TN());
                    }
                    return reader.I(column, metadata);
                case 37:
                    return reader.v(tdsVersion);
                case 38:
                    return reader.p(column, metadata, tdsVersion);
                case 39:
                    return reader.E(column, tdsVersion);
                case 40:
                    return reader.G(column, metadata);
                case 41:
                    return reader.b(column, metadata, scale);
                case 42:
                    return reader.q(column, scale);
                case 43:
                    return reader.j(column, metadata, scale);
                case 45:
                    return reader.W(tdsVersion);
                case 47:
                    return reader.b(column, tdsVersion);
                case 48:
                    return reader.x(tdsVersion);
                case 50:
                    return reader.p(tdsVersion);
                case 52:
                    return reader.S(tdsVersion);
                case 55:
                case 63:
                    return reader.E();
                case 56:
                    return reader.G(tdsVersion);
                case 58:
                    return reader.A(column);
                case 59:
                    return reader.q(tdsVersion);
                case 60:
                    return reader.b(tdsVersion);
                case 61:
                    return reader.E(column);
                case 62:
                    return reader.k(tdsVersion);
                case 64:
                    return reader.x(tdsVersion);
                case 65:
                    return reader.S(tdsVersion);
                case 66:
                    return reader.G(tdsVersion);
                case 67:
                    return reader.f(tdsVersion);
                case 68:
                    return reader.p(column, metadata, tdsVersion);
                case 98:
                    return reader.v(column, tdsVersion);
                case 99:
                    return reader.ux(column);
                case 103:
                    // Code 103 always throws, and 104 throws below KqF.dlx. q turns such an
                    // exception into the column's value, while r lets it escape.
                    throw new System.Exception(ErrorMessages.r("SENSITIVITY"));
                case 104:
                    if (tdsVersion < KqF.dlx)
                    {
                        throw new System.Exception(ErrorMessages.r("BOUNDARY"));
                    }
                    return reader.y(column, metadata, tdsVersion);
                case 106:
                case 108:
                    return reader.S(column, metadata, tdsVersion, precision, scale);
                case 109:
                    return reader.m(column, metadata, tdsVersion);
                case 110:
                    return reader.D(column, metadata, tdsVersion);
                case 111:
                    return reader.S(column, metadata);
                case 122:
                    return reader.r(tdsVersion);
                case 127:
                case 191:
                    return reader.f(tdsVersion);
                case 165:
                    // A declared maximum length of exactly 65535 at version KqF.o or later selects
                    // the W routine. Any other length, such as 8000, or an older version takes the
                    // G path with maxLength.
                    if (maxLength == 65535L && tdsVersion >= KqF.o)
                    {
                        return reader.W();
                    }
                    return reader.G(column, metadata, tdsVersion, maxLength);
                case 167:
                    if (tdsVersion < KqF.dlx)
                    {
                        return reader.RJ(reader.TN(), column);
                    }
                    if (maxLength == 65535L && tdsVersion >= KqF.o)
                    {
                        bytes = reader.W();
                        // After reading through W, the column's N is reset to 0 and A records the
                        // number of bytes read, or 0 when W returned null.
                        column.N = 0;
                        column.A = bytes == null ? 0 : bytes.Length;
                        return bytes;
                    }
                    return reader.k(column, metadata);
                case 173:
                case 225:
                    return reader.L(column, metadata, tdsVersion);
                case 175:
                    return reader.O(tdsVersion, column, metadata);
                case 231:
                    if (maxLength == 65535L && tdsVersion >= KqF.o)
                    {
                        return reader.up(column);
                    }
                    return reader.r(column, metadata);
                case 239:
                    return reader.f(column, metadata);
                case 240:
                    if (tdsVersion >= KqF.o)
                    {
                        return reader.W();
                    }
                    return reader.x();
                case 241:
                    if (tdsVersion >= KqF.o)
                    {
                        bytes = reader.W();
                        column.N = 0;
                        column.A = bytes == null ? 0 : bytes.Length;
                        return bytes;
                    }
                    return reader.A();
                default:
                    return null;
            }
        }
        /// <summary>
        /// Unlike q, this method does not catch exceptions from D, so one bad column aborts the
        /// whole row. The result pairs the null flags with the values array.
        /// </summary>
        public static KsJ r(Kdl reader, KsE[] columns, object[] values, long tdsVersion)
        {
            bool[] nulls = new bool[columns.Length];
            RJ(reader, nulls);
            for (int index = 0; index < columns.Length; index++)
            {
                // Columns flagged in the bitmap have no bytes in the stream, so they are skipped
                // without reading.
                if (nulls[index])
                {
                    values[index] = null;
                    continue;
                }
                switch (columns[index].h.dnc)
                {
                    case 34:
                    case 35:
                    case 99:
                        int pointerLength = Kqx.hj(reader);
                        if (pointerLength == 0)
                        {
                            values[index] = null;
                            continue;
                        }
                        reader.uR(pointerLength);
                        reader.uR(8);
                        break;
                }
                values[index] = D(reader, tdsVersion, columns[index]);
            }
            return new Ksi(nulls, values);
        }
        /// <summary>
        /// Fills nulls from a bitmap of (nulls.Length + 7) / 8 bytes, least significant bit first:
        /// column i is bit i % 8 of byte i / 8.
        /// </summary>
        public static void RJ(Kdl reader, bool[] nulls)
        {
            try
            {
                // Example: 10 columns need 2 bytes. The loop expands byte 0 into flags 0 through
                // 7, and the tail reads bits 0 and 1 of byte 1 into flags 8 and 9, ignoring that
                // byte's other six bits.
                int byteCount = (nulls.Length + 7) / 8;
                byte[] bitmap = reader.uR(byteCount);
                int position = 0;
                byte bits;
                // Every byte except the last holds a full group of eight flags, so it is unrolled
                // here. The last byte may be partial and is handled bit by bit below.
                for (int i = 0; i < byteCount - 1; i++)
                {
                    bits = bitmap[i];
                    nulls[position] = (bits & 1) > 0;
                    nulls[position + 1] = (bits >> 1 & 1) > 0;
                    nulls[position + 2] = (bits >> 2 & 1) > 0;
                    nulls[position + 3] = (bits >> 3 & 1) > 0;
                    nulls[position + 4] = (bits >> 4 & 1) > 0;
                    nulls[position + 5] = (bits >> 5 & 1) > 0;
                    nulls[position + 6] = (bits >> 6 & 1) > 0;
                    nulls[position + 7] = (bits >> 7 & 1) > 0;
                    position += 8;
                }
                bits = bitmap[byteCount - 1];
                while (position < nulls.Length)
                {
                    nulls[position] = (bits & 1) > 0;
                    bits >>= 1;
                    position++;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception raised while reading or unpacking the bitmap is wrapped in tE with
                // the TDSClientProtocol tag.
                throw new tE("TDSClientProtocol", KaK.E(ex));
            }
        }
    }
}

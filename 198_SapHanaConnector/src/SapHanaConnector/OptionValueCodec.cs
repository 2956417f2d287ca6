/*
 * Converts option values between the wire and .NET objects, choosing the encoding from a numeric
 * value type. ReadOptionValue takes a value from an IValueStream and WriteOptionValue puts one
 * into a BsonWriter. Both handle the same six types: 28 boolean, 3 int, 4 long, 7 double, 29
 * string and 33 byte array. WriteOptionValue also returns how many bytes it counted, so callers
 * can add the value's size to their totals.
 */
using System;
using System.Data.Common;
using System.Transactions;
namespace SapHanaConnector
{
    /// <summary>
    /// Reads and writes option values according to their value type.</summary>
    /// <remarks>
    /// Refer to <see href="https://help.sap.com/viewer/ea73bde519564a2e96b578b7c1a09b7d/Cloud/en-US/d67be9ba9e7c42c390d742a6de48fdba.html">Option Value Type</see> for more information.
    /// </remarks>
    internal sealed class OptionValueCodec
    {
        /// <summary>
        /// Get data option value based on value type.
        /// </summary>
        public static object ReadOptionValue(int valueType, IValueStream stream)
        {
            object result = null; 
            var valueBoolean = 0;
            int valueInt;
            int valueLengthIndicator;
            byte[] valueBytes;

            switch (valueType)
            {
                // Boolean: any value from BD above zero reads as true, and zero or below reads as
                // false.
                case 28:
                    valueBoolean = stream.BD();
                    if (valueBoolean > 0)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;

                case 4:
                    result = stream.Bq();
                    break;

                case 3:
                    result = stream.Bn();
                    break;

                case 7:
                    result = stream.Bw();
                    break;

                // String: BA gives the byte length, yA reads exactly that many bytes, and they are
                // decoded as UTF-8.
                case 29:
                    valueLengthIndicator = stream.BA();
                    valueBytes = stream.yA(valueLengthIndicator);
                    result = BsonConverter.DecodeUtf8(valueBytes, 0, valueLengthIndicator);
                    break;

                // Byte array: same length-prefixed layout as type 29, but the bytes are returned
                // without decoding.
                case 33:
                    valueLengthIndicator = stream.BA();
                    valueBytes = stream.yA(valueLengthIndicator);
                    result = valueBytes;
                    break;

                // Any other type throws an exception that reports the stream position, because no
                // length is known for reading such a value.
                default:
                    valueInt = ((ResponseStream)stream).GetPosition();
                    throw new Exception("Unknown option value type " + valueType + " at " + valueInt);
            }

            return result;
        }

        /// <summary>
        /// Serialize the option value to the writer based on the option value type.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="valueType">The option value type.</param>
        /// <param name="obj">The option value need to be serialized.</param>
        /// <returns>Returns the serialized bytes' count.</returns>
        public static int WriteOptionValue(BsonWriter writer, int valueType, object obj)
        {
            var totalCount = 0;
            // A null value writes nothing and counts 0 bytes, whatever the value type.
            if (null == obj)
            {
                return totalCount;
            }

            switch (valueType)
            {
                // Each cast requires obj to hold exactly the boxed type for valueType; for
                // example, a boxed int passed with type 4 fails the (long) unboxing.
                case 3:
                    int valueInt = (int)obj;
                    totalCount = 4;
                    writer.ik(valueInt);
                    break;

                case 4:
                    long valueLong = (long)obj;
                    totalCount = 8;
                    writer.iS(valueLong);
                    break;

                case 7:
                    double valueDouble = (double)obj;
                    totalCount = 8;
                    writer.iF(valueDouble);
                    break;

                // Booleans are written as 1 or 0 and counted as one byte, which matches the read
                // side's greater-than-zero test.
                case 28:
                    var valueBoolean = (bool)obj;
                    if (valueBoolean)
                    {
                        writer.ii(1);
                    }
                    else
                    {
                        writer.ii(0);
                    }
                    totalCount = 1;
                    break;

                // Strings leave both the writing and the byte count to WriteStringElement.
                case 29:
                    totalCount = BsonConverter.WriteStringElement(writer, (string)obj);
                    break;

                // Byte arrays count 2 bytes for the length written by iy plus the array length; a
                // 10-byte array returns 12.
                case 33:
                    var valueBytes = (byte[])obj;
                    writer.iy(valueBytes.Length);
                    totalCount += 2;
                    writer.yD(valueBytes);
                    totalCount += valueBytes.Length;
                    break;

                default:
                    throw new Exception("It doesn't support to write option value type " + valueType);
            }

            return totalCount;
        }
    }
}

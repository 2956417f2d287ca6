namespace DataProvider
{
using System;

/// <summary>
/// An internal class used to manage cached results.
/// This class maintains an array of objects values.  Each object can
/// be null and still be set.
/// </summary>

    internal class CachedRow
    {
        // array that contains all results for this row of the cache.
        private object[] containedObjs;

        // flags for the values that have been set.
        private byte[] resultCached;

        private RowCache owner;

        /// <summary></summary>
        /// <param name="inObjs">The unconverted values for a row of the cache.</param>
        public CachedRow(RowCache parentKache, object[] inObjs)
        {
            owner = parentKache;
            containedObjs = inObjs;
            // Throws when inObjs is null; the flags start unset even though the values are
            // present.
            resultCached = new byte[inObjs.Length];
        }


        /// check to see if the value at the index has been set
        public bool IsSet(int inIndex)
        {
            bool bValidIndex;

            // Out-of-range indexes report false instead of throwing.
            if (-1 < inIndex && inIndex < resultCached.Length)
            {
                bValidIndex = resultCached[inIndex] == (byte)1;
            }
            else
            {
                bValidIndex = false;
            }
            return bValidIndex;
        }

        /// <summary>Get the value at index.  This call converts
        /// the value if necessary.</summary>
        public object GetValue(int inIndex, int inType)
        {
            object retValue = null;

            if (-1 < inIndex && inIndex < resultCached.Length)
            {
                object value = containedObjs[inIndex];

                // Type -99 asks for the raw value; null is never converted.
                if ((value == null) || (inType == -99))
                {
                    retValue = value;
                }
                else
                {
                    // Throws when the row has no owner cache, as with the insert row, and a
                    // non-raw type is requested on a non-null value.
                    ValueConverter2 conversion = owner.GetConverter();

                    switch (inType)
                    {
                        case 3:
                            retValue = conversion.ReadBool( value, false)
                                    ; break;
                        case 14:
                            retValue = conversion.ReadByte( value, 0)
                                    ; break;
                        case 10:
                            retValue = conversion.ToInt16( value, 0)
                                    ; break;
                        case 11:
                            retValue = conversion.ReadInt( value, 0)
                                    ; break;
                        case 12:
                            retValue = conversion.ReadLong( value, 0)
                                    ; break;
                        case 8:
                            retValue = conversion.ReadDouble( value, 0)
                                    ; break;
                        case 15:
                            retValue = conversion.ToSingle( value, 0f)
                                    ; break;
                        case 16:
                            retValue = conversion.ReadString( value, null)
                                    ; break;
                        case 5:
                            retValue = conversion.ToDate( value, null)
                                    ; break;
                        default:
                            retValue = value; break;
                    }
                }

            }
            else
            {
                // The message gives a 1-based range although the check itself is 0-based.
                String msg = "Index out of range: The index must be between 1 and {0}.";
                throw new DetailedException("ResultSetCacheRow", ErrorFactory5.q(msg,inIndex));
            }

            return retValue;
        }

        /// <summary>Set the value at index.  This does not convert
        /// the value.</summary>
        public void SetValue(int inIndex, Object inObject)
        {
            // Writes outside the array are silently ignored.
            if (-1 < inIndex && inIndex < containedObjs.Length)
            {
                containedObjs[inIndex] = inObject;
                resultCached[inIndex] = (byte)1;
            }
        }
    }
}

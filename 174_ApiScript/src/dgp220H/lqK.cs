namespace dgp220H
{
    /// <summary>
    /// Contains the methods of reading <see cref="vh"/> subclass's data.
    /// </summary>
    internal abstract class lqK
    {
        /// <summary>
        /// The object to convert from BSON to sub type.
        /// </summary>
        protected internal readonly aXs S;

        /// <summary>
        /// The db Connection.
        /// </summary>
        protected internal readonly lNO connection;

        /// <summary>
        /// The default decimal value.
        /// </summary>
        private static readonly decimal ZERO = new decimal(0);

        /// <summary>
        /// Initializes a new instance of the <see cref="lqK"/> class.
        /// </summary>
        protected internal lqK(lNO connection)
        {
            this.S = connection.dkz;
            this.connection = connection;
        }

        /// <summary>
        /// Helps the successors to convert a value into subtype.
        /// </summary>
        /// <param name="metaInfo">the column information.</param>
        /// <param name="column">the sub type to convert into.</param>
        /// <param name="value">the value before conversion.</param>
        /// <returns>the value of sub class type had been changed.</returns>
        protected internal object U(XFN metaInfo, int column, object value)
        {
            if (null == value)
            {
                // A null value is never converted.
                return value;
            }
            int s0 = metaInfo.S();
            // For a source type of 6, an int64 value is turned into a date unless it is below
            // lqh.c, in which case it becomes null.
            if (s0 == 6)
            {
                if (column == 6)
                {
                    long temp = (long)value;
                    if (temp < lqh.c)
                    {
                        return null;
                    }
                    return lrN.e(temp);
                }
                else if (column == 16)
                {
                    return lrN.I((long)value, S);
                }
            }
            else if (s0 == 1)
            {
                if (column == 16)
                {
                    return value;
                }
                else
                {
                    return yh.wR((string)value);
                }
            }
            else if (s0 == 9)
            {
                byte[] binary = yh.wR((string)value);
                string type = lrZ.K(131);
                if (yh.oC(type, metaInfo.gH("__SOURCE_BSON_TYPE_NAME")) || yh.oC(type, metaInfo.gH("other:datasourcedatatype")))
                {
                    // The binary data type is processed as HEX values.
                    binary = lqh.n(binary, this.connection.U);
                }
                System.Guid uuid = S.T(binary);
                if (column == 16)
                {
                    return S.OP(uuid, null);
                }
                return uuid;
            }

            // Any other source type is converted by the target type, and most targets fall back to
            // a zero value; type 16 falls back to null.
            switch (column)
            {
                case 3:
                    return S.Oc(value, false);

                case 2:
                    return S.OW(value, 0);

                case 10:
                    return S.Oy(value, 0);

                case 11:
                    return S.Ox(value, 0);

                case 12:
                    return S.OJ(value, 0L);

                case 15:
                    return S.Or(value, 0f);

                case 8:
                    return S.OH(value, 0d);

                case 7:
                    return S.Ot(value, ZERO);

                case 16:
                    return S.OP(value, null);

                default:
                    return value;
            }
        }
    }
}

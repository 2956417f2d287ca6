using System;

namespace fpp240k
{


    /// <summary>
    /// RowDescription (B). Describes the rows that will be returned by the next query.
    /// </summary>
    internal sealed class HLe : HKy
    {
        private eNA[] fields;
        private short[] formatCodes;

        public override MessageType Qj()
        {
            return BackendMessageType.H;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            // Row Description (F)
            // Specifies the number of fields in a row (can be zero).
            // Then, for each field, there is the following:

            int pos = 0; // entire message length counted in base class

            // A field count of zero leaves both arrays empty.
            int numFields = NAD.C(data, pos);
            pos += 2;

            eNA[] props = new eNA[numFields];
            formatCodes = new short[numFields];

            // Column metadata is looked up only for Hep connections, when T().SS() is false and
            // the connection is not HeX, or when Hep.q() is true.
            bool isClientAwaitingResponse =
            !connection.T().SS()
            && (connection is Hep && !(connection is HeX));

            if (!isClientAwaitingResponse)
                isClientAwaitingResponse = (connection is Hep && ((Hep)connection).q());

            // A null collection turns off the per-column lookup below.
            ese<string, eNA> typesCollection = (isClientAwaitingResponse) ? new ese<string, eNA>() : null;

            try
            {

                for (int i = 0; i < numFields; i++)
                {

                    // Field Name

                    int end = T(data, pos);
                    String fieldName = A(data, pos, end - pos - 1);
                    pos = end;

                    // Table OID (0 if none available)

                    long tableOID = NAD.T(data, pos);
                    pos += 4;

                    String tableOIDStr = System.Convert.ToString(tableOID);

                    /// Attribute number attribute of the table

                    short attribIndex = NAD.C(data, pos);
                    pos += 2;

                    String attribNumber = System.Convert.ToString(attribIndex);
                    String tableSchem = "";
                    String tableCat = "";
                    String tableName = "";

                    /// Field type. See section 8.9 in PostgreSQL ref guide for
                    /// internal types (don't be surprised to see strange type references in 
                    /// result set (like "_int8" instead of "bigint", etc))
                    /// 

                    eNA prop = null;
                    // Columns with no source table, meaning table OID 0 or attribute number 0,
                    // cannot be looked up and are decoded from the wire type data.
                    if (typesCollection != null && !vG.nv(tableOIDStr) && !tableOIDStr.Equals("0") && !attribNumber.Equals("0"))
                    {

                        // The key pairs the table OID with the attribute number, for example
                        // "[16384][2]".
                        String ik = (String.Format("[{0}][{1}]", tableOIDStr, attribNumber));
                        if (typesCollection.ContainsKey(ik))
                        {
                            prop = typesCollection.I(ik);
                        }
                        else
                        {
                            try
                            {
                                // A single call may fill in entries for several columns, so later
                                // columns of the same table are found in the cache.
                                connection.T().V(tableOIDStr, attribNumber, typesCollection);
                                if (typesCollection.ContainsKey(ik))
                                {
                                    prop = typesCollection.I(ik);
                                }
                            }
                            catch (Exception ex)
                            {
                                Heu.O(2, connection.T(),
                                    "Result set metadata could not be fetched: " + ex.Message);
                                // The failure is logged and then rethrown, so the message is not
                                // half parsed.
                                throw;
                            }
                        }
                    }

                    // When the lookup found nothing, the type OID, size, modifier and format code
                    // are read here in that order, using 12 bytes.
                    if (prop == null)
                    {
                        long typeOID = NAD.T(data, pos);
                        pos += 4;

                        // The data type size (see pg_type.typlen).
                        // Note that negative values denote variable-width types.

                        short typeSize = NAD.C(data, pos);
                        pos += 2;

                        int typeModifier = NAD.J(data, pos);
                        pos += 4;

                        // The format code being used for the field.
                        // Currently will be zero (text) or one (binary).
                        // In a RowDescription returned from the statement variant of Describe,
                        // the format code is not yet known and will always be zero.

                        formatCodes[i] = NAD.C(data, pos);
                        pos += 2;

                        string nativeType = connection.T().T(System.Convert.ToString(typeOID), isClientAwaitingResponse);

                        String labelType = null;
                        // Names beginning with an underscore are array types; labelType holds the
                        // element type name without the prefix.
                        if (nativeType != null && nativeType.StartsWith("_"))
                            labelType = Npe.L(nativeType, 1);

                        int[] arrParams = connection.T().OQ().sQ(typeSize, typeModifier, nativeType, labelType);

                        // length and precision or array dimension(s) are first two slots

                        int length = arrParams[0];
                        int precision = arrParams[1];

                        int constraint = arrParams[2];

                        int colType = connection.T().OQ().FN(nativeType);
                        LAr colAttr = connection.T().u().p(colType, length, precision, constraint);

                        int displaySize = colAttr.Y;
                        int natives = colAttr.n;
                        int colums = colAttr.B;

                        var attribsList = new LpZ<string>();
                        attribsList.Add("native type");
                        attribsList.Add(nativeType);
                        // A negative constraint marks unlimited scale, which is recorded only when
                        // QD() allows it.
                        if (constraint < 0 && connection.T().OQ().QD())
                        {
                            attribsList.Add("native scale");
                            attribsList.Add("unlimited");
                        }

                        prop = new eNA(i, tableSchem, tableCat, tableName, tableName, fieldName, fieldName, colType, 0, displaySize, natives, colums,
                            false, false, false, false, false, false, false, null, null, attribsList);
                    }
                    else
                    {

                        // skip type data, we have all these in the specified connection instance
                        pos += 10;

                        // Format code here does matter!
                        formatCodes[i] = NAD.C(data, pos);
                        pos += 2;

                        // The cached property is copied with this field's ordinal and name, so the
                        // shared cache entry keeps its own values.
                        prop = eNA.c(i, prop.d(), prop.wP(), prop.q(), fieldName, prop);
                    }

                    props[i] = prop;
                }
            }
            finally
            {
                // Oy runs even when a lookup throws.
                connection.T().Oy();
            }

            fields = props;
            return data;
        }

        /// <summary>
        /// After Describe statement this field returns the answer (including
        /// columns to be provided with execution) of statement describe.
        /// </summary>
        public eNA[] K()
        {
            return fields;
        }

        /// <summary>
        /// Determines what format will columns be returned in (for Select).
        /// Used for type 1 detection (bin/txt)
        /// </summary>
        public short[] g()
        {
            return formatCodes;
        }

    }
}

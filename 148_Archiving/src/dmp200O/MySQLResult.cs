using System;
using System.Data;
using System.Text;

using EvdeFen.ODBCm.MySQL;
using EvdeFen.ODBCm;
namespace dmp200O {
    // Internal classes are not documented.
    
    /// <summary>
    /// Summary text for MySqlResult.
    /// </summary>
    ///<exclude/>
    internal class Vhe : wM, wU, ke, rB {

        private OPV[] savedColumns;
        /// <summary>
        /// Column schemas built lazily by CS; B sets this to null for each new row set, so the next
        /// CS call rebuilds them from the new fields.
        /// </summary>
        private OPV[] columns;
        private VVP handshake;
        private bool zeroDatesAsNull;
        protected internal VhO H;
        private Vhh connection;
        /// <summary>
        /// Result phase: 0 after a reset, 1 after an OK packet, 2 after an error packet, 3 while a
        /// row set is being read. Cb reads rows only in state 3.
        /// </summary>
        private int state;
        /// <summary>
        /// Update count from the last OK packet, or -1 while a row set is current; Ce returns it.
        /// </summary>
        protected internal int a;
        /// <summary>
        /// Becomes true on the first B call; from then on B returns -1 as soon as q is false.
        /// </summary>
        private bool resultsStarted = false;
        private int lastPacketIndex;

        /// <summary>
        /// Last insert id from the latest OK packet when it is positive, otherwise null; l()
        /// returns it.
        /// </summary>
        protected internal object cod;

        private int cursorOption = -1;
        /// <summary>
        /// Set by B when an OK packet with bit 8 set came before the current header; it makes B
        /// call the Lm hook, and F returns it.
        /// </summary>
        private bool okPacketRead;
        private Bh converter;
        private gh typeInfo = null;

        /// <summary>
        /// True once the current row set has ended; Cb returns false from then on until B starts a
        /// new row set.
        /// </summary>
        protected internal bool coe;
        private VCe[] paramFields;
        private VCe[] fields;
        /// <summary>
        /// Status bit 8 from the latest OK packet or EOF packet; when it is false, A, Cg and B read
        /// no further result.
        /// </summary>
        protected internal bool q;
        private VVY query;

        /// <summary>
        /// Row holder: K holds the current row packet, and B holds per-value start (g), length (k),
        /// type (a) and encoding (L), which BindRow and VVM.P fill in.
        /// </summary>
        protected internal VCA coi;

        /// <summary>
        /// s(null, null) runs first so the per-result fields start cleared; B and Cb dereference H
        /// and connection, so s has to be called with real values before them.
        /// </summary>
        public Vhe(VVY query, VVP handshakeResponse)
        {
            s((VhO)null, (Vhh)null);
            this.query = query;
            handshake = handshakeResponse;
            if (handshake != null)
                converter = handshake.H();
            else
                converter = null;

            okPacketRead = false;
            coe = false;
            zeroDatesAsNull = false;

            // A null handshake response, which the converter above tolerates, gets the default
            // settings.
            if (handshake != null && handshake.D() is jh)
                typeInfo = ((jh) handshake.D()).CJ();
            else
                typeInfo = new gC(null); // Use default settings.
        }

        // We don't need the methods below.
        public bool CC()
        {
            throw new Cg("MySqlResult", "Moving previous is not supported by current cursor.");
        }

        /// <summary>
        /// Advances to the next row and returns true when a row's bytes are now bound in coi.K.
        /// Each call passes the previous buffer to connection.I and clears coi.K, so the earlier
        /// row's values are no longer reachable through coi.
        /// </summary>
        public bool Cb()
        {
            if (columns == null)
            {
                // The columns have not been read yet.
                CS();
            }

            // Nothing is read once the row set has ended or when the current result is not a row
            // set, but the held buffer is still passed to connection.I.
            if (coe == true || state != 3)
            {
                if (coi != null && coi.K != null)
                {
                    // Recall the current buffer.
                    connection.I(coi.K);
                }
                return false;
            }

            int columnCount = fields.Length;
            if (columnCount > 0)
            {
                if (coi.K != null)
                {
                    // Recall the current buffer.
                    connection.I(coi.K);
                }
                coi.K = null;

                byte[] bytes = connection.O(true);

                // A null buffer counts as length 0 and is handed to VVr.N as is.
                int len = (bytes == null) ? 0 : VVM.y(bytes);
                try
                {
                    int firstByte = VVr.N(bytes, len);

                    // Is this the end of the rows?
                    if (firstByte == 0xfe)
                    {
                        // The packet is an EOF packet.
                        VCI packet = new VCI();
                        VVr.T(bytes, -1, packet);

                        // Check the server status.
                        q = packet.B(8);

                        // Mark the last row.
                        coe = true;

                        return false;
                    }

                    // A leading 0 ends the rows only when Lu allows it; in this class Lu is false,
                    // so such a packet is bound as an ordinary row.
                    if (firstByte == 0x0 && Lu())
                    {
                        // Found a ok packet when cache text result.
                        // According to the MySql document.
                        // When using the original text protocol, 
                        // this packet serves a dual purpose. 
                        // It was introduced in MySql 5.7.5 
                        // as a replacement for EOF packets as a way to indicate an overall result set 
                        // (this does not apply to intermediate EOFs that are still used to delineate 
                        // sections of the result set, as described previously). 
                        // To avoid processing packets differently depending on whether the client tolerates EOF, 
                        // a client not interested in the ok_data can use the same logic here; 
                        // the only exception is that the contents of the packet must be checked to see whether 
                        // it is an OK or EOF packet. 
                        // To ensure that the packet is distinguishable from a data value, 
                        // it must begin with 0 (the usual header byte), and be encoded to be at least 7 bytes. 
                        // (If the client does not support the CLIENT_SESSION _TRACK feature, 
                        // a packet with a message length less than 9 bytes cannot be discriminated correctly, 
                        // so the end of the result set cannot be detected. 
                        // To handle this case, the server encodes all ok_from_server packets to be at least 7 bytes.) 
                        // The EOF packet must be recognized and not treated as a row after result set metadata 
                        // (that is, column definitions) if the client does not have the CLIENT_DEPRECATE_EOF capability.
                        return kw(bytes);
                    }

                    // 255 starts an error packet; error code 1053 is raised as OVZ and any other
                    // code as Cg.
                    if (firstByte == 255)
                    {
                        VCC errorPacket = VVM.T(new VCs(bytes), H.j(), H.dc());
                        if (errorPacket.F() == 1053)
                            throw new OVZ("QueryResult", errorPacket.s());
                        else
                            throw new Cg("QueryResult", errorPacket.O());
                    }

                    // Bind the row buffer to the values.
                    BindRow(bytes);

                    // Parse each value of the row.
                    VVM.P(coi, bytes, columnCount);
                }
                catch (VCj cf)
                {
                    // Protocol parse failures surface as Cg carrying 'Invalid row packet.' plus
                    // details from Isj.D.
                    IsU errorInformation = new IsU();
                    errorInformation.O(VCN.O("Invalid row packet."));
                    errorInformation.r(Isj.D(cf));
                    throw new Cg("QueryResult", errorInformation.v());
                }
            }
            // With zero columns no packet is read, so the result only reports whether a buffer is
            // still bound.
            return (coi.K != null);
        }

        /// <summary>
        /// Subclass hook: when it returns true, Cb hands a row packet whose first byte is 0 to kw
        /// instead of binding it.
        /// </summary>
        protected internal virtual bool Lu()
        {
            return false;
        }
        /// <summary>
        /// Handles such a packet, and its value becomes Cb's result; the base version reports no
        /// row.
        /// </summary>
        protected internal virtual bool kw(byte[] bytes)
        {
            return false;
        }

        public bool Vf(int i)
        {
            throw new Cg("MySqlResult", "Moving absolute is not supported by current cursor.");
        }
        /// <summary>
        /// Drains the rest of the current row set, then resets per-result state. Any exception
        /// while draining ends the loop and is dropped, so Reset still runs. Reset leaves q alone,
        /// so A and Cg can still tell whether another result follows.
        /// </summary>
        public void Ci()
        {
            // Read all the data.
            try
            {
                while (Cb());
            }
            catch (Exception)
            {
                // Just ignore the currupt packet.
            }
            Reset();
        }

        /// <summary>
        /// Skips the remaining results. Each pass drains rows and reads the next header, and the
        /// loop stops when q is false or B returns anything other than 0, such as 1 for a final OK
        /// packet or 4.
        /// </summary>
        public void A()
        {
            do 
            {
                Ci();
            } while (q && B() == 0);
        }

        /// <summary>
        /// Built once per row set from fields; gives an empty array when there are no fields.
        /// </summary>
        public OPV[] CS()
        {
            int fieldCount;
            IAF encodingSource;
            if (columns == null)
            {
                fieldCount = Cd();
                columns = new OPt[fieldCount];

                encodingSource = new IAF();
                for (int i = 0; i < fieldCount; i++)
                {
                    VCe field = fields[i];
                    columns[i] = CreateColumn(encodingSource, i, field);
                }
            }
            return columns;
        }

        public object Vo(int i)
        {
            OPV column = columns[i];
            int mySqlType = column.P();
            bool isUnsigned = IsUnsigned(column);

            if (H.Q() && mySqlType == 1)
            {
                string nominalType = column.dz("ProviderType");
                if (nominalType != null)
                {
                    int iNominalType = NU.Z(nominalType, -1);
                    if (iNominalType == 249 || iNominalType == 250 || iNominalType == 251)
                    {
                        mySqlType = 16;
                    }
                }
            }

            return l(i, mySqlType, isUnsigned);
        }

        /// <summary>
        /// Converts with an explicit system type and treats the value as signed; this is the same
        /// path Vhw uses for its saved row.
        /// </summary>
        public object YC(int i, int j)
        {
            return
                this.j(i, j);
        }

        public object l(int i, int j, bool isUnsigned)
        {
            return
                this.N(i, j, isUnsigned);
        }

        public int Cd()
        {
            int ret = (fields != null) ? fields.Length : 0;
            return ret;
        }

        public void y(int i)
        {
            cursorOption = i;
        }

        public int I()
        {
            return cursorOption;
        }
        public int Ce()
        {
            return this.a;
        }
        public void Vk(Be p0)
        {
        }

        public object l()
        {
            return cod;
        }

        /// <summary>
        /// Binds the owner and the connection and clears per-result state; unlike Reset it also
        /// clears q.
        /// </summary>
        public void s(VhO aValue, Vhh connection)
        {
            H = aValue;
            this.connection = connection;
            state = 0;
            q = false;
            a = -1;
            cod = null;
            paramFields = new VCe[0];
            fields = new VCe[0];
            coi = new VCA();
            lastPacketIndex = 0;
            savedColumns = null;
        }
        /// <summary>
        /// Clears per-result state after Ci but keeps q, coe and resultsStarted, so the next B call
        /// can decide whether another result exists.
        /// </summary>
        private void Reset()
        {
            // Reset the status of the query
            state = 0;
            cod = null;
            a = -1;
            paramFields = new VCe[0];
            fields = new VCe[0];
            coi = new VCA();
            lastPacketIndex = 0;
            savedColumns = null;
        }
        public bool s()
        {
            return state == 1;
        }
        /// <summary>
        /// Returns null instead of throwing for an index outside fields.
        /// </summary>
        public VCe G(int i)
        {
            VCe ret = null;
            if (i > -1 && fields != null && i < fields.Length)
            {
                ret = fields[i];
            }
            return ret;
        }

        /// <summary>
        /// Drains the current result and moves on to the next one. It returns true only when bit 8
        /// was set and B then found a row set; when q is false, B is not called at all. Any failure
        /// is rethrown as Cg.
        /// </summary>
        public bool Cg()
        {
            try
            {
                Ci();
                // Read until the packet contains the last-row.
                return q && B() == 0;
            }
            catch (Exception ex)
            {
                throw new Cg("", Isj.D(ex));
            }
        }

        public virtual bool Ct()
        {
            return false;
        }

        public bool F()
        {
            return okPacketRead;
        }
        /// <summary>
        /// Takes the packet from connection.s(true, true) and returns VVr.c's value for it; the
        /// local q shadows the field, which stays unchanged.
        /// </summary>
        public int Q()
        {
            byte[] bytes = connection.s(true, true);
            int len = (bytes == null) ? 0 : bytes.Length;
            int q = VVr.c(bytes, len);
            return q;
        }

        /// <summary>
        /// Reads the header of the next result. It returns 0 when column definitions were read, 1
        /// for a final OK packet, 4 when the Lm hook took over after a preceding OK packet, and -1
        /// when q says no result follows. Error packets and local-file requests throw.
        /// </summary>
        public int B()
        {
            if (resultsStarted && !q)
                return -1;

            resultsStarted = true;
            state = 0;

            okPacketRead = false;

            VCC errorPacket;
            VCL okPacket;
            int columnCount;
            while (true)
            {
                byte[] head = connection.O(true);
                columnCount = VVr.c(head, -1);

                // Column count 0 is an OK packet. While its bit 8 is set, the loop reads the next
                // header at once, so several OK packets can be consumed in one call, each one
                // overwriting a and cod.
                if (columnCount == 0)
                {
                    okPacket = VVM.F(new VCs(head), H.j(), H.dc());

                    state = 1;
                    a = okPacket.l();
                    int lastInsertId = okPacket.r();
                    if (lastInsertId > 0)
                        cod = lastInsertId;
                    else
                        cod = null;

                    q = okPacket.X(8);
                    if (!q)
                        return state;

                    okPacketRead = true;
                    continue;
                }
                else if (columnCount == 255)
                {
                    state = 2;
                    try
                    {
                        errorPacket = VVM.T(new VCs(head), H.j(), H.dc());
                        if (errorPacket.F() == 1053)
                            throw new OVZ("QueryResult", errorPacket.s());
                    }
                    catch (VCj ex)
                    {
                        throw new Cg("QueryResult", VCV.v(ex));
                    }
                    q = false;
                    throw new Cg("QueryResult", errorPacket.O());
                }
                else if (columnCount == 251)
                {
                    // The result is a file.
                    q = false;
                    throw VCN.y("QueryResult", "The packet '{0}' is not supported.", "Protocol::LOCAL_INFILE_Data");
                }

                break;
            }
            // Reading the meta-data.
            if (columnCount <= 0)
                throw VCN.y("QueryResult", "Invalid column count.");

            // ReadFields also reads the EOF packet that follows the definitions and refreshes q
            // from it.
            fields = ReadFields(columnCount);

            coi.X();
            columns = null;

            state = 3;
            a = -1;

            // Index of the last entry in connection.E() once the metadata has been read, exposed
            // by ix; it is -1 when that list is empty.
            lastPacketIndex = connection.E().Count - 1;

            coe = false;

            // An OK packet with bit 8 set came before this row set. Lm may consume rows here (Vhw
            // reads the first one), and B then returns 4.
            if (okPacketRead)
            {
                if (Lm())
                    return 4;
                if (state != 3)
                    return -1;
            }

            return 0;
        }

        public int ix()
        {
            return lastPacketIndex;
        }

        /// <summary>
        /// Reads i parameter definitions and then a column definitions, each block followed by its
        /// EOF packet; the parameter a shadows the field a, which is not changed.
        /// </summary>
        public void P(int i, int a)
        {
            paramFields = ReadFields(i);
            fields = ReadFields(a);
            coi.X();
        }

        public void s(bool bValue)
        {
            zeroDatesAsNull = bValue;
        }
        protected internal virtual bool Lm()
        {
            return false;
        }
        /// <summary>
        /// Gives raw access to one value of the current row without conversion. The buffer is null
        /// when the length is -1, and the result is always true.
        /// </summary>
        public bool R(int index, out byte[] ret, out int wValueStart, out int wValueLen, out System.Text.Encoding encoding)
        {
            VhM field = coi.B[index];
            encoding = field.L;
            ret = field.k == -1 ? null : coi.K;
            wValueStart = field.g;
            wValueLen = field.k;

            return true;
        }


        /// <summary>
        /// Builds the schema for one column. Length, precision and scale come from the field's type
        /// code, and the options list holds alternating key and value strings that Vo and
        /// IsUnsigned read back through dz.
        /// </summary>
        private OPt CreateColumn(IAF encodingHelper, int ordinal, VCe field)
        {
            // Create the column schema.
            string schemaName = null;

            string tableName = field.t;
            // When VVr.q is false, the table name is reported as the schema name and the table
            // name is left empty.
            if (!VVr.q)
            {
                schemaName = tableName;
                tableName = "";
            }
            string fieldName = field.L;

            string realName = field.C;
            string dataType = field.h;
            string oringinalTypeName = field.K;
            if (NU.Iz(dataType))
            {
                dataType = oringinalTypeName;
            }

            VCO set = field.y();
            int systemType = VVM.fb(field.cou, field.P, field.c(), field.v());
            // Type 13 gets system type 10 unless NU.kQ, given the YearIsDateType setting and true,
            // holds.
            if (field.cou == 13 && !(NU.kQ(handshake.D().VY("YearIsDateType"), true)))
            {
                systemType = 10;
            }

            int length = field.P;

            int numericPrecision = 0;
            int numericScale = 0;

            switch (field.cou)
            {
                // Precision and length come from typeInfo for the system type, not from the
                // field's reported length.
                case 1:
                case 2:
                case 3:
                case 8:
                case 9:
                    numericScale = 0;
                    numericPrecision = typeInfo.W(systemType);
                    length = typeInfo.r(systemType);
                    break;

                case 0:
                case 246:
                    // The reported length leaves room for a sign, plus one more character when
                    // field.c() (stored as IsUnsigned) is false. A length of 10 gives precision 9
                    // for c() true and 8 for c() false.
                    numericPrecision = length;
                    if (field.c() == false)
                        numericPrecision -= 1; // for signed.
                    numericPrecision -= 1; // Always for sign.
                    numericScale = field.cow;
                    length = typeInfo.r(systemType);
                    break;

                case 4:
                case 5:
                    numericPrecision = typeInfo.W(systemType);
                    numericScale = typeInfo.O(systemType); // scale.
                    // A scale of 31 or more from typeInfo is reported as -1.
                    if (numericScale >= 31)
                        numericScale = -1;
                    length = typeInfo.r(systemType);
                    break;

                case 16:
                    numericPrecision = length;
                    numericScale = 0;
                    break;

                case 15:
                case 247:
                case 248:
                case 253:
                case 254:
                    // The length is divided by set.N(): a length of 30 with N() returning 3
                    // becomes 10.
                    length /= set.N();
                    numericPrecision = length;
                    break;

                case 7:
                case 10:
                case 11:
                case 12:
                case 13:
                case 17:
                case 18:
                case 19:
                    numericPrecision = length;
                    numericScale = field.cow;
                    break;

                case 252:
                    // Negative lengths are clamped to Int32.MaxValue, and the division by set.N()
                    // is skipped when field.v() or field.T() holds.
                    if (length < 0)
                        length = Int32.MaxValue;
                    if (field.v() || field.T())
                    {
                        numericPrecision = length;
                    }
                    else
                    {
                        length /= set.N();
                        numericPrecision = length;
                    }
                    numericScale = 0;
                    break;

                case 249:
                case 250:
                case 251:
                    if (length < 0)
                        length = Int32.MaxValue;
                    numericPrecision = length;
                    numericScale = 0;
                    break;

                case 255:
                    length = numericPrecision = 25;
                    numericScale = -1;
                    break;

                default:
                    numericPrecision = length;
                    numericScale = 0;
                    break;
            }

            // Key and value pairs: SystemDataType with VVM.X's runtime type, IsUnsigned with
            // field.c(), and ProviderType with field.G().
            Ohs<string> options = new Ohs<string>();
            string runtimeType = VVM.X(field.cou, field.P, field.c(), field.v());
            options.Add("SystemDataType");
            options.Add(runtimeType);
            options.Add("IsUnsigned");
            options.Add(field.c() ? "true" : "false");
            options.Add("ProviderType");
            options.Add(field.G() + "");
            OPt ret = new OPt(
               ordinal,
               schemaName,
               tableName,
               fieldName,
               realName,
               dataType,
               oringinalTypeName,
               systemType,
               0,
               length,
               numericPrecision,
               numericScale,
               false,
               false,
               false,
               ((field.s() == false) ? true : false),
               ((field.Q()) ? true : false),
               field.j(),
               field.Q(),
               null,
               null,
               options);

            return ret;
        }

        ///<exclude/>
        protected internal object j(int valueIndex, int systemType)
        {
            object ret = Q(coi, valueIndex, systemType);
            return ret;
        }
        protected internal object N(int valueIndex, int systemType, bool isUnsigned)
        {
            object ret = this.I(coi, valueIndex, systemType, isUnsigned);
            return ret;
        }

        ///<exclude/>
        protected internal object Q(VCA values, int valueIndex, int systemType)
        {
            return
                this.I(values, valueIndex, systemType, false);
        }

        /// <summary>
        /// Converts one value of the given row holder. System type 1 returns a copy of the raw
        /// bytes. Other types first decode the bytes to a string with the value's encoding. The
        /// system type then selects special handling for times, dates, datetimes and unsigned
        /// widening, and everything else goes to converter.O with the string, the final type and
        /// the precision.
        /// </summary>
        protected internal object I(VCA values, int valueIndex, int systemType, bool isUnsigned)
        {
            VhM wValue = values.B[valueIndex];
            String wString = null;

            if (systemType != 1)
            {
                // A negative length leaves wString null, which the next check turns into a null
                // result.
                if (wValue.k > -1)
                {
                    if (16 == wValue.a) // BIT
                    {
                        wString = VCt.H(values.K, wValue.g, wValue.k) + "";
                    }
                    else
                    {
                        wString = wValue.L.GetString(values.K, wValue.g, wValue.k);
                    }
                }

                // A NULL value returns null, except for DATETIME and TIMESTAMP (12 and 7) when zero
                // dates are read as null, which go on to the zero-date check.
                if (wString == null && (!zeroDatesAsNull || !(12 == wValue.a || 7 == wValue.a)))
                {
                    return null;
                }
            }
            else if (wValue.k < 0)
            {
                return null;
            }

            // Only types 7, 8 and 15 take a precision, from the field's cow value; for the others
            // it stays -1.
            int wPrecision = -1;

            switch (systemType)
            {
                case 2:
                case 10:
                    // Unsigned values move to the next wider type (2 or 10 become 11, 11 becomes
                    // 12). When NU.kQ on YearIsDateType is false, types 2 and 10 end up as 10 even
                    // when unsigned.
                    if (isUnsigned)
                    {
                        systemType = 11;
                    }

                    if (NU.kQ(handshake.D().VY("YearIsDateType"), true) == false)
                    {
                        systemType = 10;
                    }
                    break;
                case 11:
                    if (isUnsigned)
                    {
                        systemType = 12;
                    }
                    break;
                case 7:
                case 8:
                case 15:
                    wPrecision = G(valueIndex).cow;
                    break;
                case 1:
                    // The new array has exactly the value's length, and g is the value's start in
                    // values.K.
                    byte[] retData = new byte[wValue.k];
                    IAg.O(values.K, wValue.g, retData, 0, wValue.k);
                    return retData;
            
                case 17:
                    // Zero times become null only under zeroDatesAsNull; otherwise ParseTime
                    // returns null for a null string.
                    if (zeroDatesAsNull && IsZeroDate(wString, wValue.a))
                    {
                        return null;
                    }
                    return ParseTime(wString);

                case 5:
                    if (zeroDatesAsNull && IsZeroDate(wString, wValue.a))
                    {
                        return null;
                    }

                    // Year values parse through CY.P with the 'yyyy' pattern. A DATE value goes
                    // through ParseDate, and if that throws, the code falls through to
                    // converter.O, as other column types do.
                    if (13 == wValue.a)
                    {
                        return CY.P(wString, "yyyy");
                    }
                    else if (10 == wValue.a)
                    {
                        try
                        {
                            return ParseDate(wString);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    break;

                case 6:
                    if (zeroDatesAsNull && IsZeroDate(wString, wValue.a))
                    {
                        return null;
                    }

                    if (12 == wValue.a || 7 == wValue.a)
                    {
                        // For DATETIME, if there is a '.', the fraction of the second is appended.
                        DateTime timeThruMySQL = DateTime.ParseExact(wString.Substring(0, 19), "yyyy-MM-dd HH:mm:ss", null);
                        if (wString.Length > 19)
                        {
                            string fraction = wString.Substring(20);
                            // The fraction is scaled to ticks: '123' adds 123 × 10^(7−3) =
                            // 1,230,000 ticks, that is 0.123 s.
                            timeThruMySQL = timeThruMySQL.AddTicks(Int32.Parse(fraction) * (int)Math.Pow(10, (7 - fraction.Length)));
                        }
                        // The parsed value is treated as being in the time zone from H.dy() and
                        // converted to the local zone.
                        TimeZoneInfo serverTimeZone = H.dy();
                        return TimeZoneInfo.ConvertTime(timeThruMySQL, serverTimeZone, TimeZoneInfo.Local);
                    }
                    else if (10 == wValue.a)
                    {
                        // A DATE column read as this type becomes a CY from ParseDate; if that
                        // fails, the string goes to converter.O.
                        try
                        {
                            return ParseDate(wString);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    break;
                case 3:
                    // If the converter throws, type 3 falls back to a bool that says whether a
                    // string was read.
                    try
                    {
                        return converter.O(wString, systemType, wPrecision);
                    }
                    catch (Exception)
                    {
                        return (wString != null);
                    }

            }
            return converter.O(wString, systemType, wPrecision);
        }

        /// <summary>
        /// Parses hours, minutes, seconds and milliseconds from fixed offsets counted back from the
        /// '.' or from the end of the text. A null text gives null.
        /// </summary>
        private static object ParseTime(string text)
        {
            int iHourPart = 0;
            int iMinutePart = 0;
            int iSecondPart = 0;
            int iMillisecPart = 0;

            int iFractionSeperatorPos = -1;
            int iTextLen = 0;

            if (text == null)
            {
                return null;
            }

            try
            {
                iTextLen = text.Length;
                iFractionSeperatorPos = text.LastIndexOf('.');
                if (iFractionSeperatorPos > 0 && iFractionSeperatorPos < (iTextLen - 1))
                {
                    // The fraction is padded with '00' and cut to three digits, so '.7' gives 700
                    // ms and '.123456' gives 123 ms.
                    iMillisecPart = Int32.Parse((text.Substring(iFractionSeperatorPos + 1) + "00").Substring(0, 3));
                    iSecondPart = Int32.Parse(text.Substring(iFractionSeperatorPos - 2, 2));
                    iMinutePart = Int32.Parse(text.Substring((iFractionSeperatorPos - 5), 2));

                    // The hours are everything before the minutes, so they may have more than two
                    // digits or a leading '-'.
                    iHourPart = Int32.Parse(text.Substring(0, iFractionSeperatorPos - 6));
                }
                else
                {
                    // Without a fraction, '838:59:59' gives 59 seconds, 59 minutes and 838 hours.
                    iSecondPart = Int32.Parse(text.Substring(iTextLen - 2)); 
                    iMinutePart = Int32.Parse(text.Substring((iTextLen - 5), 2));

                    iHourPart = Int32.Parse(text.Substring(0, iTextLen - 6));
                }

                // Whether the avlue is negative.
                if (iHourPart < 0)
                {
                    // Tracing '-12:34:56.7': the hours are -12, so the other parts become -34, -56
                    // and -700, and the TimeSpan is negative throughout.
                    iMinutePart = - iMinutePart;
                    iSecondPart = -iSecondPart;
                    iMillisecPart = -iMillisecPart;

                }
                // TimeSpan accepts hours above 23, so 838 hours become 34 days and 22 hours.
                return new TimeSpan(0, iHourPart, iMinutePart, iSecondPart, iMillisecPart);

            }
            catch (Exception)
            {
                // Any parse failure, including text too short for the fixed offsets, becomes a
                // format error naming the value and 'Time'.
                throw VCN.y("Parse", "The data format of the value '{0}' is invalid for type '{1}'.", text, "Time");
            }
        }
        private static CY ParseDate(string text)
        {
            try
            {
                // Reads characters 0-3, 5-6 and 8-9 as year, month and day without checking the
                // separators. Failures here or in the CY constructor become a format error naming
                // 'Date'.
                int iYearPart = Int32.Parse(text.Substring(0, 4)); // 0001..9999 (0000 is unsupported aswell).
                int iMonthPart = Int32.Parse(text.Substring(5, 2));
                int iDayPart = Int32.Parse(text.Substring(8, 2));

                return new CY(iYearPart, iMonthPart, iDayPart);
            }
            catch (Exception) {
                throw VCN.y("Parse", "The data format of the value '{0}' is invalid for type '{1}'.", text, "Date");
            }
        }
        /// <summary>
        /// Reads columnCount definition packets, decodes each with H.dc() and attaches H.j for the
        /// field's cot value. An empty packet throws. The closing EOF packet is read only when at
        /// least one definition was expected, so a count of 0 returns an empty array without
        /// reading.
        /// </summary>
        private VCe[] ReadFields(int columnCount)
        {
            Ohs<VCe> fieldList = new Ohs<VCe>();
            System.Text.Encoding encoding = H.dc();

            for (int i = 0; i < columnCount; i++)
            {
                byte[] ret = connection.O(true);
                int len = (ret == null) ? 0 : ret.Length;
                if (len == 0)
                {
                    throw VCN.y("QueryResult", "No expected response packet from server.");
                }
                VCe field;
                try
                {
                    field = VVM.B(new VCs(ret), encoding, false);
                    field.M(H.j((int)field.cot));
                }
                catch (VCj ex)
                {
                    throw new Cg("QueryResult", VCV.v(ex));
                }

                fieldList.Add(field);
            }
            if (columnCount > 0)
            {
                try
                {
                    // EOF packet read. 
                    byte[] ret = connection.O(true);
                    int len = (ret == null) ? 0 : ret.Length;

                    VCI packet = new VCI();
                    VVr.T(ret, len, packet);

                    // q is refreshed from this EOF packet's status (value & 8).
                    q = ((packet.I() & 8) > 0);
                }
                catch (VCj ex)
                {
                    throw new Cg("QueryResult", VCV.v(ex));
                }
            }
            return fieldList.j(typeof(VCe));
        }

        /// <summary>
        /// Stores the row bytes in coi.K. The per-value type and encoding are set up only when
        /// coi.O() holds.
        /// </summary>
        private void BindRow(byte[] bytes)
        {
            coi.K = bytes;

            if (coi.O())
            {
                // Reset the bytes of the length.
                coi.N(fields.Length);

                // Reset each values.
                System.Text.Encoding encoding = H.dc();
                for (int i = 0; i < fields.Length; i++)
                {
                    VCe field = fields[i];
                    VhM value = coi.B[i];

                    value.a = field.cou;

                    VCO characterSet = field.y();
                    // A field without a character set falls back to the connection encoding from
                    // H.dc().
                    if (characterSet == null)
                    {
                        // If no character set.
                        value.L = encoding;
                    }
                    else
                    {
                        value.L = characterSet.O();
                    }
                }
            }
        }


        /// <summary>
        /// Reads the IsUnsigned option that CreateColumn stored, passing it to NU.kQ with false; a
        /// null column counts as signed.
        /// </summary>
        private bool IsUnsigned(OPV column)
        {
            if (column == null)
            {
                return false;
            }
            string opt = column.dz("IsUnsigned");
            return NU.kQ(opt, false);
        }

        /// <summary>
        /// Checks whether the value is null or the zero value of its date or time column type.
        /// </summary>
        /// <param name="sValue">The string value parsed from MySql.</param>
        /// <param name="iType">the column type of string's value.</param>
        /// <returns></returns>
        private bool IsZeroDate(string sValue, int iType)
        {
            // A null value counts as zero. For the listed types, the value is compared with its
            // zero pattern through IPN.E, so type 10 with '0000-00-00' gives true. A non-null
            // value of any other type gives false.
            String chkStr = null;
            switch (iType) {

				case 13:
					chkStr = "0000";
					break;

				case 10:
					chkStr = "0000-00-00";
					break;

				case 11:
				case 19:
					chkStr = "00:00:00";
					break;

				case 7:
				case 12:
				case 17:
				case 18:
					chkStr = "0000-00-00 00:00:00";
					break;
			}

            if (sValue != null && (chkStr == null || !IPN.E(sValue, chkStr)))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Query result that keeps the first row of a result set read after an OK packet.
    /// </summary>
    ///<exclude/>
    internal class Vhw : Vhe, LI {

        /// <summary>
        /// Copy of the first row taken by Lm and read by Yb; it is null when no row was available.
        /// </summary>
        private VCA firstRow;
        /// <summary>
        /// Built once by BuildColumnIndex and not rebuilt afterwards, even if building stopped
        /// partway.
        /// </summary>
        private OhY columnIndex;

        public Vhw(VVY query, VVP handshakeResponse)
            : base(query, handshakeResponse)
        {
        }

        public override bool Ct()
        {
            return true;
        }

        /// <summary>
        /// Column descriptors are offered only when an OK packet came before the row set (F);
        /// otherwise the result is null.
        /// </summary>
        public Oxh[] CR()
        {
            if (!F())
                return null;

            BuildColumnIndex();
            return columnIndex.E();
        }

        /// <summary>
        /// Finds the index through columnIndex.W and converts that value of firstRow as signed; an
        /// unknown name or a missing saved row gives null.
        /// </summary>
        public object Yb(string name, int systemType)
        {
            if (firstRow != null)
            {
                BuildColumnIndex();
                int index = columnIndex.W(name);
                if (index > -1)
                {
                    return Q(firstRow, index, systemType);
                }
            }
            return null;
        }

        public object VL(int i)
        {
            return null;
        }

        /// <summary>
        /// Runs when B finds an OK packet before the row set. It reads one row at once and saves
        /// coi.P() as firstRow, then returns true so B reports 4 even when no row was read.
        /// </summary>
        protected internal override bool Lm()
        {
            if (Cb() && coi != null)
            {
                firstRow = coi.P();
            }
            return true;
        }

        /// <summary>
        /// Makes Cb hand packets starting with 0 to kw, which ends the row set.
        /// </summary>
        protected internal override bool Lu()
        {
            return true;
        }

        /// <summary>
        /// Treats the packet as an OK packet that ends the rows. It records q, the update count and
        /// the insert id as B does, sets coe, and returns false so Cb reports no row.
        /// </summary>
        protected internal override bool kw(byte[] bytes)
        {
            VCL okPacket = VVM.F(new VCs(bytes), H.j(), H.dc());
            q = okPacket.X(8);
            a = okPacket.l();
            int lastInsertId = okPacket.r();
            if (lastInsertId > 0)
                cod = lastInsertId;
            else
                cod = null;

            // Mark the last row.
            coe = true;
            return false;
        }

        /// <summary>
        /// Each column becomes an Oxh with ordinal i and the column's own name, type and size
        /// values. An exception from CS or a constructor ends the loop silently and keeps the
        /// entries already added.
        /// </summary>
        private void BuildColumnIndex()
        {
            if (columnIndex == null)
            {
                columnIndex = new OhY();
                try
                {
                    OPV[] columns = CS();
                    for (int i = 0; i < columns.Length; i++)
                    {
                        OPV column = columns[i];
                        columnIndex.T(new Oxh(i, "", null, null, null, column.s(), 4, column.P(), column.W(), column.y(), column.OL(), false, true, column.OO(), null, null));
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}

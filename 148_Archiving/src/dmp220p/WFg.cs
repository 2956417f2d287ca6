/*
 * Reads a server response packet by packet from a WYW source and exposes it as a forward-only
 * cursor. eI reads the head of the next result: an OK response ends in state 1, an error response
 * throws, and a column count leads to ReadColumns and state 3. The trailer after the column
 * definitions and the flags in OK and end-of-rows packets set cvz, which tells E, Cz and Wp
 * whether another result follows. WO pulls one row packet at a time into p, and WN lazily builds
 * column metadata with CreateColumn and one reader per column with CreateReader. Wg, lQ and their
 * helpers decode a cell of the current row through its reader, while M, Wp and E drain the
 * remaining rows and reset.
 */
using System;

namespace dmp220p
{
    internal class WFg : Yd, KS, QS, lhS
    {
        /// <summary>
        /// Calls the virtual Fd(null, null) first to set the packet state; in a subclass that call
        /// runs the override instead. With a client, both converters come from it, and all three
        /// flags start false.
        /// </summary>
        public WFg(WFF statement, WFa client)
        {
            this.Fd(null, null);
            this.statement = statement;
            this.r = client;
            bool flag = this.r != null;
            if (flag)
            {
                this.converter = this.r.k();
                this.dateConverter = this.r.L();
            }
            else
            {
                this.converter = null;
                this.dateConverter = null;
            }
            this.hadOkPacket = false;
            this.cvw = false;
            this.convertOptionA = false;
            // A null client, which the branch above allows for, gets the default type info.
            flag = this.r == null || !(this.r.i() is dV);
            if (flag)
            {
                this.typeInfo = new IJ(null);
            }
            else
            {
                this.typeInfo = ((dV)this.r.i()).uI();
            }
        }

        /// <summary>
        /// Backward movement is not supported, so this always throws.
        /// </summary>
        public bool We()
        {
            throw new uI("MySqlResult", "Moving previous is not supported by current cursor.");
        }

        /// <summary>
        /// Advances to the next row and returns whether one is loaded in p. Column info is built
        /// first so that readers exist before any cell is read. When the result is not a row set
        /// (state other than 3), or the end-of-rows packet has already been seen, any row buffer
        /// still held goes back to packetReader.H and the method returns false.
        /// </summary>
        public virtual bool WO()
        {
            bool flag = this.columnInfos == null;
            if (flag)
            {
                this.WN();
            }
            flag = this.cvw || 3 != this.state;
            bool result;
            if (flag)
            {
                flag = this.p == null || this.p.d == null;
                if (flag)
                {
                    result = false;
                }
                else
                {
                    this.packetReader.H(this.p.d);
                    result = false;
                }
            }
            else
            {
                int columnCount = this.columns.Length;
                flag = columnCount <= 0;
                if (flag)
                {
                    result = (this.p.d != null);
                }
                else
                {
                    // The previous row's buffer is passed back to packetReader.H before a new
                    // packet is read, so only one row buffer is held at a time.
                    flag = this.p.d != null;
                    if (flag)
                    {
                        this.packetReader.H(this.p.d);
                    }
                    this.p.d = null;
                    byte[] array = this.packetReader.R(true);
                    // A null packet gives length 0; otherwise the length comes from WFd.n.
                    int length = array == null ? 0 : WFd.n(array);
                    try
                    {
                        int headerStatusField = WFx.G(array, length);
                        // Header 254 ends the row set. The status flags are parsed and bit 8 is
                        // stored in cvz, which records whether another result follows. cvw is set
                        // so that further calls return false, and no row is loaded.
                        flag = 254 == headerStatusField;
                        if (flag)
                        {
                            Wae statusFlags = new Wae();
                            WFx.j(array, -1, statusFlags);
                            this.cvz = statusFlags.M(8);
                            this.cvw = true;
                            return false;
                        }
                        else
                        {
                            // Header 0 goes to the dN hook only when er() allows it; with this
                            // class's hooks the branch is skipped and such a packet is loaded as a
                            // row.
                            flag = 0 == headerStatusField && this.er();
                            if (flag)
                            {
                                return this.dN(array);
                            }
                            else
                            {
                                flag = 255 == headerStatusField;
                                // Error code 1053 gets its own exception type, lYx, with the
                                // packet's M() text; any other error becomes a uI with its w()
                                // text.
                                if (flag)
                                {
                                    WaN errorPacket = WFd.U(new WBN(array), this.cvs.L(), this.cvs.n());
                                    flag = errorPacket.o() == 1053;
                                    if (flag)
                                    {
                                        throw new lYx("QueryResult", errorPacket.M());
                                    }
                                    throw new uI("QueryResult", errorPacket.w());
                                }
                                else
                                {
                                    // Any other packet is the next row. SetRow keeps the buffer
                                    // and prepares the cells, and rowMode then chooses how the
                                    // cells are filled: through WFd.X with columnInfos, or through
                                    // WFd.H without.
                                    this.SetRow(array);
                                    flag = this.rowMode;
                                    if (flag)
                                    {
                                        WFd.X(this.p, array, columnCount, this.columnInfos);
                                    }
                                    else
                                    {
                                        WFd.H(this.p, array, columnCount);
                                    }
                                }
                            }
                        }
                    }
                    catch (WVh inner)
                    {
                        // A WVh raised while parsing becomes a uI whose message starts with
                        // 'Invalid row packet.' and is followed by the inner error text.
                        hzV message = new hzV();
                        message.U(Wam.q("Invalid row packet.", new object[0]));
                        message.q(hzl.X(inner));
                        throw new uI("QueryResult", message.D());
                    }
                    result = (this.p.d != null);
                }
            }
            return result;
        }

        /// <summary>
        /// Must be set before WN builds the readers, because CreateReader passes rowMode into each
        /// reader when it creates it; WO also uses it to choose how cells are filled.
        /// </summary>
        public void s(bool value)
        {
            this.rowMode = value;
        }

        /// <summary>
        /// Hooks for subclasses: er() decides whether a row packet with header 0 goes to dN(), and
        /// dN's return value becomes WO's result. Both return false in this class.
        /// </summary>
        protected internal virtual bool er()
        {
            bool result = false;
            return result;
        }

        protected internal virtual bool dN(byte[] packet)
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Absolute positioning throws here; WFB overrides this to return false instead.
        /// </summary>
        public virtual bool Wu(int position)
        {
            throw new uI("MySqlResult", "Moving absolute is not supported by current cursor.");
        }

        /// <summary>
        /// Drains any rows left and resets the cursor through M(). If no further result is pending
        /// (cvz false) and r.j() holds, r.q(false) is called. r.P() then runs when b(), ex() and
        /// j() all hold on the client. r must be set, because it is used without a null check.
        /// </summary>
        public virtual void Wp()
        {
            this.M();
            bool flag = !this.cvz && this.r.j();
            if (flag)
            {
                this.r.q(false);
            }
            flag = (this.r.b() && this.r.ex() && this.r.j());
            if (flag)
            {
                this.r.P();
            }
        }

        /// <summary>
        /// Calls WO until it returns false, discarding any exception, so a broken row stream still
        /// ends in Reset. Reset keeps cvz, and that is how callers learn after draining whether
        /// another result follows.
        /// </summary>
        protected internal void M()
        {
            try
            {
                while (this.WO())
                {
                }
            }
            catch (System.Exception)
            {
            }
            this.Reset();
        }

        /// <summary>
        /// Drains every remaining result. After each drain, if cvz says another result follows and
        /// eI() returns 0 (a new row set is ready), that set is drained too. Example: with two row
        /// sets followed by an OK, the loop drains both sets; eI then returns 1 for the final OK,
        /// which ends the loop.
        /// </summary>
        public void E()
        {
            do
            {
                this.M();
            }
            while (this.cvz && this.eI() == 0);
            bool flag = this.r.b() && this.r.ex() && this.r.j();
            if (flag)
            {
                this.r.P();
            }
        }

        /// <summary>
        /// Built once per row set, since eI clears columnInfos when new column definitions arrive.
        /// Each column gets an lmC from CreateColumn, all sharing one hQO context, and a reader
        /// made with the charset looked up from the definition's o value. With zero columns nothing
        /// is built and null is returned.
        /// </summary>
        public virtual lNK[] WN()
        {
            bool flag = this.columnInfos == null;
            if (flag)
            {
                int count = this.Wm();
                flag = count > 0;
                if (flag)
                {
                    this.columnInfos = new lmC[count];
                    this.readers = new WYJ[count];
                    hQO context = new hQO();
                    for (int i = 0; i < count; i++)
                    {
                        WaQ definition = this.columns[i];
                        lmC column = this.CreateColumn(context, i, definition);
                        this.columnInfos[i] = column;
                        Wax encoding = this.cvs.y((int)definition.o);
                        this.readers[i] = this.CreateReader(column, encoding);
                    }
                }
            }
            return this.columnInfos;
        }

        /// <summary>
        /// Chooses the reader class from the data type that CreateColumn set. For types 2, 10 and
        /// 11 the IsUnsigned property switches the reader: 2 uses WYI or WYr, 10 uses WYI or WYd,
        /// and 11 uses WYx or WYI, the first of each pair being for unsigned. Type 12 uses WYt when
        /// SystemDataType is BIT, WYp when unsigned, and WYx otherwise. Unlisted types use WYt when
        /// MySQLProviderType is '16' and WYK otherwise. WYr, WYd, WYI and WYx receive charset.b();
        /// the rest receive charset.D().
        /// </summary>
        private WYJ CreateReader(lmC column, Wax charset)
        {
            WYJ reader;
            bool isUnsigned = Bd.hy("true", column.Yr("IsUnsigned"));
            int dataType = column.H();
            switch (dataType)
            {
                case 14:
                    reader = new WYr(charset.b(), column, this.converter);
                    ((WYr)reader).i(this.rowMode);
                    break;
                case 18:
                    reader = new WYd(charset.b(), column, this.converter);
                    ((WYd)reader).v(this.rowMode);
                    break;
                case 19:
                    reader = new WYI(charset.b(), column, this.converter, isUnsigned);
                    ((WYI)reader).i(this.rowMode);
                    break;
                case 20:
                    reader = new WYx(charset.b(), column, this.converter, isUnsigned);
                    ((WYx)reader).v(this.rowMode);
                    break;
                case 2:
                    if (isUnsigned)
                    {
                        reader = new WYI(charset.b(), column, this.converter, true);
                        ((WYI)reader).i(this.rowMode);
                    }
                    else
                    {
                        reader = new WYr(charset.b(), column, this.converter);
                        ((WYr)reader).i(this.rowMode);
                    }
                    break;
                case 10:
                    if (isUnsigned)
                    {
                        reader = new WYI(charset.b(), column, this.converter, true);
                        ((WYI)reader).i(this.rowMode);
                    }
                    else
                    {
                        reader = new WYd(charset.b(), column, this.converter);
                        ((WYd)reader).v(this.rowMode);
                    }
                    break;
                case 11:
                    if (isUnsigned)
                    {
                        reader = new WYx(charset.b(), column, this.converter, true);
                        ((WYx)reader).v(this.rowMode);
                    }
                    else
                    {
                        reader = new WYI(charset.b(), column, this.converter, false);
                        ((WYI)reader).i(this.rowMode);
                    }
                    break;
                case 12:
                    if (Bd.hy("BIT", column.Yr("SystemDataType")))
                    {
                        reader = new WYt(charset.D(), column, this.converter);
                    }
                    else
                    {
                        if (isUnsigned)
                        {
                            reader = new WYp(charset.D(), column, this.converter);
                        }
                        else
                        {
                            reader = new WYx(charset.b(), column, this.converter, false);
                            ((WYx)reader).v(this.rowMode);
                        }
                    }
                    break;
                case 7:
                    reader = new WYp(charset.D(), column, this.converter);
                    break;
                case 8:
                    reader = new WYe(charset.D(), column, this.converter, this.dateConverter);
                    ((WYe)reader).D(this.rowMode);
                    break;
                case 15:
                    reader = new WYO(charset.D(), column, this.converter, this.dateConverter);
                    ((WYO)reader).M(this.rowMode);
                    break;
                case 5:
                    reader = new WYm(charset.D(), column, this.converter, this.convertOptionA);
                    ((WYm)reader).f(this.rowMode);
                    break;
                case 6:
                    reader = new WYN(charset.D(), column, this.converter, this.convertOptionB, this.convertOptionA, this.cvs.A());
                    ((WYN)reader).v(this.rowMode);
                    break;
                case 17:
                    reader = new WYQ(charset.D(), column, this.converter);
                    ((WYQ)reader).b(this.rowMode);
                    break;
                case 1:
                    reader = new WYt(charset.D(), column, this.converter);
                    break;
                default:
                    if (Bd.hy("16", column.Yr("MySQLProviderType")))
                    {
                        reader = new WYt(charset.D(), column, this.converter);
                    }
                    else
                    {
                        reader = new WYK(charset.D(), column, this.converter);
                    }
                    break;
            }
            return reader;
        }

        /// <summary>
        /// Reads the current row's cell at index using the column's declared type. When cvs.E()
        /// holds and the type is 1, a MySQLProviderType of 249, 250 or 251 changes the type to 16
        /// before decoding; for example, provider type '251' on a type 1 column is read as type 16.
        /// The IsUnsigned property is passed on to P.
        /// </summary>
        public virtual object Wg(int index)
        {
            lNK column = this.columnInfos[index];
            int dataType = column.H();
            bool isUnsigned = this.IsUnsigned(column);
            bool flag = this.cvs.E() && 1 == dataType;
            if (flag)
            {
                string text = column.Yr("MySQLProviderType");
                flag = (text != null);
                if (flag)
                {
                    int providerType = Bd.Z(text, -1);
                    flag = (providerType == 249 || 250 == providerType || 251 == providerType);
                    if (flag)
                    {
                        dataType = 16;
                    }
                }
            }
            return this.P(index, dataType, isUnsigned);
        }

        /// <summary>
        /// Decodes with a type chosen by the caller instead of the column's own, passing false as
        /// the unsigned flag.
        /// </summary>
        public virtual object lQ(int index, int dataType)
        {
            return this.f(index, dataType);
        }

        public object P(int index, int dataType, bool isUnsigned)
        {
            return this.G(index, dataType, isUnsigned);
        }

        public virtual int Wm()
        {
            return (this.columns == null) ? 0 : this.columns.Length;
        }

        public void M(int value)
        {
            this.resultFlags = value;
        }

        public int w()
        {
            int result = this.resultFlags;
            return result;
        }

        /// <summary>
        /// Stays -1 until an OK response sets it in eI; Fd and Reset put it back to -1.
        /// </summary>
        public virtual int WQ()
        {
            int result = this.N;
            return result;
        }

        public virtual void WB(mY value)
        {
        }

        /// <summary>
        /// The insert id from the last OK response when it was positive, and null otherwise.
        /// </summary>
        public object v()
        {
            object result = this.cvv;
            return result;
        }

        /// <summary>
        /// Resets everything and takes the new client parameters and packet source; unlike Reset,
        /// this also clears cvz.
        /// </summary>
        public virtual void Fd(WFz clientParams, WYW reader)
        {
            this.cvs = clientParams;
            this.packetReader = reader;
            this.state = 0;
            this.cvz = false;
            this.N = -1;
            this.cvv = null;
            this.parameterColumns = new WaQ[0];
            this.columns = new WaQ[0];
            this.p = new WVC();
            this.packetIndex = 0;
            this.savedColumns = null;
        }

        /// <summary>
        /// Clears the per-result state between results. cvz, started, hadOkPacket, columnInfos and
        /// readers keep their values; eI clears columnInfos when the next column set arrives.
        /// </summary>
        private void Reset()
        {
            this.state = 0;
            this.cvv = null;
            this.N = -1;
            this.parameterColumns = new WaQ[0];
            this.columns = new WaQ[0];
            this.p = new WVC();
            this.packetIndex = 0;
            this.savedColumns = null;
        }

        /// <summary>
        /// True only after an OK response (state 1).
        /// </summary>
        public bool b()
        {
            bool result = 1 == this.state;
            return result;
        }

        /// <summary>
        /// Drains the current result with Wp and moves on. Returns true only when another result
        /// was flagged and eI() reports a new row set (0). Any failure is rethrown as a uI with an
        /// empty source name.
        /// </summary>
        public bool Cz()
        {
            bool result;
            try
            {
                this.Wp();
                result = (this.cvz && this.eI() == 0);
            }
            catch (System.Exception ex)
            {
                throw new uI("", hzl.X(ex));
            }
            return result;
        }

        public virtual bool uS()
        {
            bool result = false;
            return result;
        }

        public bool P()
        {
            bool result = this.hadOkPacket;
            return result;
        }

        /// <summary>
        /// Reads one packet through packetReader.v(true, true) and returns WFx.b's value for it,
        /// using length 0 for a null packet.
        /// </summary>
        public int A()
        {
            byte[] array = this.packetReader.v(true, true);
            int length = (array == null) ? 0 : array.Length;
            int result = WFx.b(array, length);
            return result;
        }

        /// <summary>
        /// Reads the head of the next result. It returns -1 once a result has been read and no
        /// further result is flagged, and 1 (the state) for a plain OK response with nothing after
        /// it. It returns 0 when column definitions have been read and rows can be fetched, and 4
        /// when the ed() hook accepts an OK-then-rows sequence.
        /// </summary>
        public virtual int eI()
        {
            bool flag = this.started && !this.cvz;
            int result;
            if (flag)
            {
                result = -1;
            }
            else
            {
                this.started = true;
                this.state = 0;
                this.hadOkPacket = false;
                int columnCount;
                while (true)
                {
                    byte[] array = this.packetReader.R(true);
                    // Header 0 is an OK response, 255 an error, and 251 a local file request; any
                    // other value is taken as the column count.
                    columnCount = WFx.b(array, -1);
                    flag = (0 == columnCount);
                    if (flag)
                    {
                        WVS okPacket = WFd.P(new WBN(array), this.cvs.L(), this.cvs.n());
                        this.state = 1;
                        this.N = okPacket.R();
                        int insertId = okPacket.G();
                        flag = (insertId > 0);
                        if (flag)
                        {
                            this.cvv = insertId;
                        }
                        else
                        {
                            this.cvv = null;
                        }
                        // When the OK carries flag 8, another result follows, so hadOkPacket is
                        // set and the loop reads the next packet instead of returning.
                        this.cvz = okPacket.y(8);
                        flag = !this.cvz;
                        if (flag)
                        {
                            return this.state;
                        }
                        this.hadOkPacket = true;
                    }
                    else
                    {
                        flag = (255 == columnCount);
                        if (flag)
                        {
                            // State 2 marks the failure before parsing, and cvz is cleared so that
                            // E and Cz stop instead of reading further results.
                            this.state = 2;
                            WaN errorPacket;
                            try
                            {
                                errorPacket = WFd.U(new WBN(array), this.cvs.L(), this.cvs.n());
                                flag = (1053 == errorPacket.o());
                                if (flag)
                                {
                                    throw new lYx("QueryResult", errorPacket.M());
                                }
                            }
                            catch (WVh ex)
                            {
                                throw new uI("QueryResult", WaO.y(ex));
                            }
                            this.cvz = false;
                            throw new uI("QueryResult", errorPacket.w());
                        }
                        // Local file requests are refused: cvz is cleared and the exception names
                        // the packet type.
                        flag = (251 == columnCount);
                        if (flag)
                        {
                            this.cvz = false;
                            throw Wam.M("QueryResult", "The packet '{0}' is not supported.", new object[]
                            {
                                "Protocol::LOCAL_INFILE_Data"
                            });
                        }
                        break;
                    }
                }
                // Only a negative count is rejected here, because 0 is handled as an OK response
                // above and never reaches this point.
                flag = (columnCount <= 0);
                if (flag)
                {
                    throw Wam.M("QueryResult", "Invalid column count.", new object[0]);
                }
                // After the definitions are read, p is prepared for rows and columnInfos is
                // cleared so that WN rebuilds it for the new columns. packetIndex records the
                // position of the last packet in packetReader.n().
                this.columns = this.ReadColumns(columnCount);
                this.p.R();
                this.columnInfos = null;
                this.state = 3;
                this.N = -1;
                this.packetIndex = this.packetReader.n().Count - 1;
                this.cvw = false;
                flag = this.hadOkPacket;
                // With this class's ed(), which returns false, state is still 3 and the result is
                // 0; -1 comes out only if an override of ed() changes state.
                if (flag)
                {
                    flag = this.ed();
                    if (flag)
                    {
                        result = 4;
                    }
                    else
                    {
                        flag = (3 != this.state);
                        if (flag)
                        {
                            result = -1;
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                }
                else
                {
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// The packetReader.n() index captured when the last column set was read, or 0 after a
        /// reset.
        /// </summary>
        public int BN()
        {
            int result = this.packetIndex;
            return result;
        }

        /// <summary>
        /// Reads parameter definitions and then column definitions from the same packet stream.
        /// Each non-empty group consumes its own trailing status packet, so counts of 2 and 3 read
        /// 2 + 1 + 3 + 1 = 7 packets.
        /// </summary>
        public void H(int parameterCount, int columnCount)
        {
            this.parameterColumns = this.ReadColumns(parameterCount);
            this.columns = this.ReadColumns(columnCount);
            this.p.R();
        }

        /// <summary>
        /// convertOptionA goes to the WYm and WYN readers and convertOptionB only to WYN, so both
        /// must be set before WN builds the readers.
        /// </summary>
        public void y(bool value)
        {
            this.convertOptionA = value;
        }

        public void G(bool value)
        {
            this.convertOptionB = value;
        }

        protected internal virtual bool ed()
        {
            bool result = false;
            return result;
        }

        public bool WO(int index, int dataType)
        {
            bool result = 16 == dataType;
            return result;
        }

        /// <summary>
        /// Exposes the raw bytes of a cell in the current row without decoding them. A cell length
        /// of -1 yields null data, while offset and length are still copied as stored. The call
        /// always returns true.
        /// </summary>
        public bool J(int index, out byte[] data, out int offset, out int length, out System.Text.Encoding encoding)
        {
            WaV cell = this.p.J[index];
            encoding = cell.C;
            data = ((cell.b == -1) ? null : this.p.d);
            offset = cell.D;
            length = cell.b;
            return true;
        }

        /// <summary>
        /// Turns a column definition into an lmC. Depending on WFx.b for the client's i() value,
        /// the definition's B value becomes either the schema with a null catalog, or the catalog
        /// with an empty schema. When Bd.Qf(columnName) holds, the base column name is used
        /// instead.
        /// </summary>
        private lmC CreateColumn(hQO context, int index, WaQ definition)
        {
            string baseName = definition.B;
            string catalogName;
            string schemaName;
            bool flag = WFx.b(this.r.i());
            if (flag)
            {
                catalogName = null;
                schemaName = baseName;
            }
            else
            {
                catalogName = baseName;
                schemaName = "";
            }
            string tableName = definition.m;
            string baseTableName = definition.czk;
            string columnName = definition.J;
            string baseColumnName = definition.Y;
            flag = Bd.Qf(columnName);
            if (flag)
            {
                columnName = baseColumnName;
            }
            Wax charset = definition.P();
            int dataType = WFd.o(definition.czl, definition.n, definition.k(), definition.X());
            // Wire type 13 is mapped to data type 10 unless the YearIsDateType option holds, as
            // checked by Bd.hW with true as its second argument.
            flag = (definition.czl == 13 && !Bd.hW(this.r.i().Wr("YearIsDateType"), true));
            if (flag)
            {
                dataType = 10;
            }
            int columnSize = definition.n;
            int precision;
            int scale = 0;
            // Precision, scale and size depend on the wire type czl. For 0 and 246, precision is
            // the size minus one, minus one more when definition.k() is false, so a size of 12
            // gives 11 or 10. For 4 and 5, a scale of 31 or more becomes -1. For 15, 247, 248, 253
            // and 254, the size is divided by charset.R(), so a size of 300 with R() of 3 gives
            // 100.
            switch (definition.czl)
            {
                case 1:
                case 2:
                case 3:
                case 8:
                case 9:
                    scale = 0;
                    // For wire types 1, 2, 3, 8 and 9, precision and size come from typeInfo for
                    // the mapped data type, and the declared size is ignored.
                    precision = this.typeInfo.T(dataType);
                    columnSize = this.typeInfo.L(dataType);
                    break;
                case 0:
                case 246:
                    precision = columnSize;
                    flag = !definition.k();
                    if (flag)
                    {
                        precision--;
                    }
                    precision--;
                    scale = definition.q;
                    columnSize = this.typeInfo.L(dataType);
                    break;
                case 4:
                case 5:
                    precision = this.typeInfo.T(dataType);
                    scale = this.typeInfo.j(dataType);
                    flag = (scale >= 31);
                    if (flag)
                    {
                        scale = -1;
                    }
                    columnSize = this.typeInfo.L(dataType);
                    break;
                case 16:
                    precision = columnSize;
                    scale = 0;
                    break;
                case 15:
                case 247:
                case 248:
                case 253:
                case 254:
                    columnSize /= charset.R();
                    precision = columnSize;
                    break;
                case 7:
                case 10:
                case 11:
                case 12:
                case 13:
                case 17:
                case 18:
                case 19:
                    precision = columnSize;
                    scale = definition.q;
                    break;
                case 252:
                    // For 252, and for 249 to 251 below, a negative size becomes int.MaxValue.
                    flag = (columnSize < 0);
                    if (flag)
                    {
                        columnSize = int.MaxValue;
                    }
                    // The size stays in bytes when definition.X() or L() holds; otherwise it is
                    // divided by charset.R(), as for the string-like types above.
                    flag = (definition.X() || definition.L());
                    if (flag)
                    {
                        precision = columnSize;
                    }
                    else
                    {
                        columnSize /= charset.R();
                        precision = columnSize;
                    }
                    scale = 0;
                    break;
                case 249:
                case 250:
                case 251:
                    flag = (columnSize < 0);
                    if (flag)
                    {
                        columnSize = int.MaxValue;
                    }
                    precision = columnSize;
                    scale = 0;
                    break;
                case 255:
                    // Type 255 gets a fixed size and precision of 25 with scale -1; type 245
                    // reports -1 for both.
                    precision = (columnSize = 25);
                    scale = -1;
                    break;
                case 245:
                    precision = (columnSize = -1);
                    scale = 0;
                    break;
                default:
                    precision = columnSize;
                    scale = 0;
                    break;
            }
            // Properties are stored as a flat list of name-value pairs, and CreateReader, Wg and
            // IsUnsigned read them back by name.
            laK<string> properties = new laK<string>();
            string systemDataType = WFd.y(definition.czl, definition.n, definition.k(), definition.X());
            properties.Add("SystemDataType");
            properties.Add(systemDataType);
            properties.Add("IsUnsigned");
            bool reportSigned = Bd.hW(this.r.i().Wr("ReportSignedTypes"), false);
            // IsUnsigned is 'true' only when definition.k() holds and the ReportSignedTypes option
            // does not.
            properties.Add(definition.k() ? (reportSigned ? "false" : "true") : "false");
            properties.Add("MySQLProviderType");
            // MySQLProviderType keeps definition.s() as text, which Wg and CreateReader compare
            // against.
            properties.Add(definition.s().ToString());
            return new lmC(index, catalogName, schemaName, tableName, baseTableName, columnName, baseColumnName, dataType, 0, columnSize, precision, scale, false, false, false, !definition.H(), definition.R(), definition.j(), definition.R(), null, null, properties);
        }

        protected internal object f(int index, int dataType)
        {
            return this.R(this.p, index, dataType);
        }

        protected internal object G(int index, int dataType, bool isUnsigned)
        {
            return this.y(this.p, index, dataType, isUnsigned);
        }

        protected internal object R(WVC row, int index, int dataType)
        {
            return this.y(row, index, dataType, false);
        }

        /// <summary>
        /// Decodes one cell of the given row. A type 1 cell with a negative length returns null at
        /// once. For types 2 and 10, a disabled YearIsDateType option switches decoding to type 10.
        /// Type 3 reads the cell as text and hands it to the converter with scale -1. All other
        /// cases reset the column's reader with ez(), load the cell bytes through CK, and return
        /// dz's value for the type.
        /// </summary>
        protected internal object y(WVC row, int index, int dataType, bool isUnsigned)
        {
            WaV cell = row.J[index];
            WYJ reader = this.readers[index];
            bool flag = dataType == 1 && cell.b < 0;
            if (flag)
            {
                return null;
            }
            int length = cell.b;
            int offset = cell.D;
            int scale = -1;
            switch (dataType)
            {
                case 2:
                case 10:
                    flag = !Bd.hW(this.r.i().Wr("YearIsDateType"), true);
                    if (flag)
                    {
                        dataType = 10;
                    }
                    break;
                case 3:
                    string text = this.ReadString(row, dataType, cell);
                    try
                    {
                        return this.converter.y(text, dataType, scale);
                    }
                    catch (System.Exception)
                    {
                        return text != null;
                    }
            }
            reader.ez();
            reader.CK(row.d, offset, length);
            return reader.dz(dataType);
        }

        /// <summary>
        /// Returns null for type 1 or for a cell whose length is -1. A cell of wire type 16 is read
        /// through WBp.f and converted with ToString; other cells are decoded with the cell's own
        /// encoding.
        /// </summary>
        private string ReadString(WVC row, int dataType, WaV cell)
        {
            string result = null;
            bool flag = 1 == dataType;
            if (!flag)
            {
                flag = (cell.b > -1);
                if (flag)
                {
                    flag = (16 == cell.R);
                    if (flag)
                    {
                        result = WBp.f(row.d, cell.D, cell.b).ToString();
                    }
                    else
                    {
                        flag = (12 == cell.R || 7 == cell.R);
                        if (flag)
                        {
                            result = cell.C.GetString(row.d, cell.D, cell.b);
                        }
                        else
                        {
                            result = cell.C.GetString(row.d, cell.D, cell.b);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads count definition packets in order. A null or empty packet aborts, and so does a
        /// charset number the client parameters cannot resolve. When count is above zero, one more
        /// packet follows the definitions; its status flags set cvz, so the more-results state is
        /// known before any row is read. With count 0 no packet is read.
        /// </summary>
        private WaQ[] ReadColumns(int count)
        {
            laK<WaQ> list = new laK<WaQ>();
            System.Text.Encoding encoding = this.cvs.n();
            bool flag;
            for (int i = 0; i < count; i++)
            {
                byte[] array = this.packetReader.R(true);
                int length = array == null ? 0 : array.Length;
                flag = 0 == length;
                if (flag)
                {
                    throw Wam.M("QueryResult", "No expected response packet from server.", new object[0]);
                }
                WBp packet = new WBN(array);
                WaQ definition = WFd.i(packet, encoding, false);
                Wax charset = this.cvs.y((int)definition.o);
                flag = (charset == null);
                if (flag)
                {
                    throw Wam.M(null, "The Charset {0} is not supported", new object[]
                    {
                        definition.o
                    });
                }
                definition.L(charset);
                list.Add(definition);
            }
            flag = (count > 0);
            if (flag)
            {
                byte[] array2 = this.packetReader.R(true);
                int length2 = (array2 == null) ? 0 : array2.Length;
                Wae statusFlags = new Wae();
                WFx.j(array2, length2, statusFlags);
                this.cvz = ((statusFlags.D() & 8) > 0);
            }
            return list.s(typeof(WaQ));
        }

        /// <summary>
        /// Keeps the packet as the current row. When p.c() holds, cells are prepared for
        /// columns.Length columns. Each cell takes its column's wire type and its charset's
        /// encoding, or the connection encoding when the definition has no charset.
        /// </summary>
        private void SetRow(byte[] data)
        {
            this.p.d = data;
            bool flag = this.p.c();
            if (flag)
            {
                this.p.y(this.columns.Length);
                System.Text.Encoding encoding = this.cvs.n();
                for (int i = 0; i < this.columns.Length; i++)
                {
                    WaQ definition = this.columns[i];
                    WaV cell = this.p.J[i];
                    cell.R = definition.czl;
                    Wax charset = definition.P();
                    flag = (charset == null);
                    if (flag)
                    {
                        cell.C = encoding;
                    }
                    else
                    {
                        cell.C = charset.D();
                    }
                }
            }
        }

        /// <summary>
        /// A null column gives false; otherwise the IsUnsigned property is checked through Bd.hW
        /// with false as its second argument.
        /// </summary>
        private bool IsUnsigned(lNK column)
        {
            bool flag = column == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                string value = column.Yr("IsUnsigned");
                result = Bd.hW(value, false);
            }
            return result;
        }

        private mg converter;

        private mg dateConverter;

        /// <summary>
        /// Client parameters that supply encodings and charsets; set by Fd.
        /// </summary>
        protected internal WFz cvs;

        private WYW packetReader;

        /// <summary>
        /// 0 before a result is read, 1 after an OK response, 2 after an error, and 3 while column
        /// definitions and rows are available.
        /// </summary>
        private int state;

        /// <summary>
        /// The count from the last OK response, or -1 otherwise; returned by WQ.
        /// </summary>
        protected internal int N;

        protected internal object cvv;

        /// <summary>
        /// Set when the end-of-rows packet has been read, and cleared by eI for each new row set.
        /// </summary>
        protected internal bool cvw;

        private WaQ[] parameterColumns;

        private WaQ[] columns;

        /// <summary>
        /// True when the last OK, end-of-rows or column trailer packet carried flag 8, meaning
        /// another result follows; E, Cz and Wp read it.
        /// </summary>
        protected internal bool cvz;

        /// <summary>
        /// The current row: its packet buffer d and its per-column cells J.
        /// </summary>
        protected internal WVC p;

        private lNK[] savedColumns;

        private lNK[] columnInfos;

        /// <summary>
        /// One reader per column, in the same order as columnInfos.
        /// </summary>
        private WYJ[] readers;

        private WFF statement;

        private bool hadOkPacket;

        private int packetIndex;

        private bool convertOptionA;

        private bool convertOptionB;

        protected internal WFa r;

        private bool rowMode;

        /// <summary>
        /// Set by the first eI call; together with a false cvz, it makes later eI calls return -1.
        /// </summary>
        private bool started = false;

        /// <summary>
        /// Stays -1 until M(int) sets it.
        /// </summary>
        private int resultFlags = -1;

        /// <summary>
        /// Type limits that CreateColumn uses, chosen in the constructor.
        /// </summary>
        private IV typeInfo = null;
    }
}

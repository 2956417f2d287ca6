/*
 * Handles one client session of a database wire protocol. OOf sits between the session stream and
 * the OWO engine and forwards bytes from its d callback to the owning OOv server, while Oul
 * exposes that server to result writers through Ouq. Oug encodes an OuS row source as a metadata
 * token, row tokens and a done token, flushing each piece through Ouq; when a batched send asks to
 * pause, an Oui is parked on the connection and later resumed or finished. Oue extends this for
 * server cursors, which Ouh tracks by id, and runs inserts through the same parse and vr execution
 * path. Ouj caches one Xv catalog per upper-cased name, OuT joins split packets, OuO and Oun keep
 * named options and variables, and Ouy registers and evaluates the COLLATIONNAME and
 * SERVERPROPERTY functions through Oup and its OuC executors.
 */
namespace ck150I
{
    /// <summary>
    /// Connects the OWO engine held in tls to the session: J feeds bytes into the engine, AT
    /// captures bytes that l hands back, and d forwards delivered data to the owning server.
    /// </summary>
    internal sealed class OOf : OOd, lAp
    {

        private OOv server;

        private OWO tls;

        private byte[] received;

        /// <summary>
        /// The engine is created once per instance; n later attaches the stream and registers this
        /// object as both of its callbacks through Tw and TC.
        /// </summary>
        public OOf(OOv owner) { server = owner; tls = new OWO(false, false, 40, "Microsoft Unified Security Protocol Provider", 0, false, 0); }

        /// <summary>
        /// Attaches the stream, applies the engine settings and registers this instance through Tw
        /// and TC, then clears received so that l cannot return bytes from an earlier use.
        /// </summary>
        public void n(OTM stream)
        {
            tls.Td(stream);
            tls.TB(0xc0);
            tls.Ty("*");
            tls.TT(false);
            tls.Tw(this);
            tls.TC(this);
            received = null;
        }

        /// <summary>
        /// Returns the copy stored by the most recent AT call, or null when that call had no bytes;
        /// the same array comes back until AT or n replaces it.
        /// </summary>
        public byte[] l()
        {
            byte[] data = received;
            return data;
        }

        public void W() {}

        /// <summary>
        /// Null or zero-length input is ignored, so the engine's Ar is only called with at least
        /// one byte.
        /// </summary>
        public void J(byte[] data)
        {
            bool empty = (data == null) || !(data.Length > 0);
            if (!empty)
            {
                tls.Ar(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Keeps a private copy of the count bytes starting at offset, so later reuse of the
        /// caller's buffer cannot change what l returns. A null buffer, or a count of zero or less,
        /// stores null instead. The return value is 0 in every case.
        /// </summary>
        public int AT(byte[] buffer, int offset, int count)
        {
            int result;
            bool empty = (buffer == null) || !(count > 0);
            if (!empty)
            {
                received = new byte[count];
                lip.D(buffer, offset, received, 0, count);
            }
            else
            {
                received = null;
            }

            result = 0;
            return result;
        }

        /// <summary>
        /// Forwards the slice, converted by lgy.O, to the owning server as a call with the values 0
        /// and 18; first and last are not used.
        /// </summary>
        public void d(byte[] data, int offset, int count, int first, int last)
        {
            server.n((short)0, (short)18, lgy.O(data, offset, count));
        }

        /// <summary>
        /// The remaining callbacks do nothing.
        /// </summary>
        public void hU(byte[] data) {}

        public void hB(lgC error) {}

        public void hT() {}

        public void hQ(bool value) {}

        public void hd() {}

        public void ho(string message) {}

        public void T(byte[] data, string first, string second, string third, bool[] flags) {}
    }

    internal sealed class OOA
    {
        public OlW D = null;

        public OlK l = null;

        public int crh = 0;

        public OOA() {}
    }

    internal class OOz
    {
        /// <summary>
        /// Ouj.FindConnectionString walks this array and returns W of the first non-null entry
        /// whose Q matches the requested catalog name.
        /// </summary>
        public OOr[] l;

        public short E;

        public int cri;

        public string D;

        public long d;

        public OOe k;

        public OlX h;

        public string w;

        public string H;

        public long Y;

        public string crj;

        public OuO U;

        public Oun Q;

        public System.DateTime crk;

        public Oun B;

        public OOz() {}
    }

    /// <summary>
    /// Implements Ouq for the result writers by delegating to the OOv server, and holds the single
    /// Oui batch that is waiting to resume.
    /// </summary>
    internal sealed class Oul : Ouq
    {
        private OOv server;

        private Oui pendingBatch;

        public Oul(OOv owner) { server = owner; }

        /// <summary>
        /// Reads d from the server's f() record; the writers pass this value to their Ole encoding
        /// calls.
        /// </summary>
        public long hU()
        {
            long id = server.f().d;
            return id;
        }

        public OOe hB()
        {
            OOe collation = server.f().k;
            return collation;
        }

        /// <summary>
        /// Sends with the server's last argument false; AU below passes true and returns the
        /// server's answer, which Oug.E treats as a request to pause the row stream.
        /// </summary>
        public void Ad(short type, byte[] data, int status) { server.I(type, data, status, false); }

        public Xv hS(string name)
        {
            Xv catalog = server.E(name);
            return catalog;
        }

        public string jZ(OOn statement, bool flag)
        {
            string text = server.jZ(statement, flag);
            return text;
        }

        public bool AU(short type, byte[] data, int status)
        {
            bool suspended = server.I(type, data, status, true);
            return suspended;
        }

        /// <summary>
        /// Passing null clears the slot; hS reports whether a batch is waiting, and Oug uses that
        /// to decide whether to write the done token itself.
        /// </summary>
        public void hw(Oui batch) { pendingBatch = batch; }

        public Oui hQ()
        {
            Oui batch = pendingBatch;
            return batch;
        }

        public bool hS()
        {
            bool pending = !(pendingBatch == null);
            return pending;
        }
    }

    /// <summary>
    /// Fixed table of three named session options, each with its own type.
    /// </summary>
    internal class OuO
    {
        private Ouu[] options;

        public OuO()
        {
            options = new Ouu[3];
            options[0] = new Ouu("NO_BROWSETABLE", OOy.J);
            options[1] = new Ouu("XACT_ABORT", OOy.J);
            options[2] = new Ouu("COLLATIONNAME", OOy.b(128, OlB.D(38735446068L)));
        }

        /// <summary>
        /// Finds the option named name and applies value according to the k code of its type. For
        /// 0x68 the stored value becomes true only when value matches ON, and the result is 185 for
        /// true and 186 for false; for 0xe7 nothing is stored and 249 is returned. Any other type
        /// code, or a name that matches no option, throws OlC with level 16.
        /// </summary>
        public short W(string name, string value)
        {
            foreach (Ouu option in options)
            {
                if (!lBd.D(name, option.J()))
                {
                    continue;
                }

                switch (option.W().k)
                {
                    case 0x68:
                        bool enabled = Matches(value, "ON");
                        option.p(enabled);
                        return enabled ? (short)185 : (short)186;
                    case 0xe7:
                        return 249;
                    default:
                        throw new OlC(16, Olg.am);
                }
            }

            throw new OlC(16, Olg.aj);
        }

        /// <summary>
        /// Returns the first option whose name matches, or null, without changing it.
        /// </summary>
        public Ouu M(string name)
        {
            foreach (Ouu option in options)
            {
                if (lBd.D(name, option.J()))
                {
                    return option;
                }
            }

            return null;
        }

        /// <summary>
        /// A null value counts as no match instead of being passed to lBd.D.
        /// </summary>
        private static bool Matches(string value, string expected)
        {
            return value != null && lBd.D(value, expected);
        }
    }

    /// <summary>
    /// Name, type and current value of one option or variable; value stays null until p sets it.
    /// </summary>
    internal class Ouu
    {
        private string name;

        private OOy type;

        private object value;

        public Ouu(string optionName, OOy optionType) { name = optionName; type = optionType; }

        public string J()
        {
            string result = name;
            return result;
        }

        public OOy W()
        {
            OOy result = type;
            return result;
        }

        public object R()
        {
            object result = value;
            return result;
        }

        public void p(object newValue) { value = newValue; }

        /// <summary>
        /// Uses string.Equals, an ordinal case-sensitive comparison, unlike OuO which matches names
        /// through lBd.D.
        /// </summary>
        public bool l(string otherName)
        {
            bool equal = name.Equals(otherName);
            return equal;
        }
    }

    /// <summary>
    /// Declared variables kept in insertion order; a name must be declared with J before D can set
    /// its value.
    /// </summary>
    internal class Oun
    {
        private liX<Ouu> entries;

        public Oun() { entries = new liX<Ouu>(); }

        /// <summary>
        /// Declaring a name that t already finds throws OlC with level 15, so the list never holds
        /// two entries with the same name.
        /// </summary>
        public void J(string name, OOy type)
        {
            Ouu entry = t(name);

            bool missing = entry == null;
            if (!missing)
            {
                throw new OlC(15, Olg.v(name));
            }

            entry = new Ouu(name, type);
            entries.Add(entry);
        }

        /// <summary>
        /// Setting an undeclared name throws OlC with level 15 rather than adding it.
        /// </summary>
        public void D(string name, object value)
        {
            Ouu entry = t(name);

            bool found = !(entry == null);
            if (!found)
            {
                throw new OlC(15, Olg.M(name));
            }

            entry.p(value);
        }

        /// <summary>
        /// Linear scan that returns the first entry whose name matches exactly, or null.
        /// </summary>
        public Ouu t(string name)
        {
            foreach (Ouu entry in entries)
            {
                if (entry.l(name))
                {
                    return entry;
                }
            }

            return null;
        }
    }

    internal sealed class OuW
    {
        public static string n(string user)
        {
            string message = "The user '" + user + "' has successfully logged in.";
            return message;
        }
    }

    /// <summary>
    /// Collects the packets of one split message until the final one arrives, then v joins them
    /// into a single packet.
    /// </summary>
    internal sealed class OuT
    {
        public void s(OlK packet) { packets.Add(packet); }

        /// <summary>
        /// Reports whether more packets are expected: true when bit 0 of the newest packet's j.A is
        /// clear. For example A = 0x00 gives true and A = 0x01 gives false. With no packets stored
        /// it returns false.
        /// </summary>
        public bool J()
        {
            OlK last = Last();

            bool expectingMore;
            bool missing = last == null;
            if (!missing)
            {
                expectingMore = ((last.j.A & 0x1) == 0);
            }
            else
            {
                expectingMore = false;
            }

            return expectingMore;
        }

        /// <summary>
        /// Builds one packet whose header values b, k and C come from the first stored packet,
        /// whose cpu is set to 1, whose c adds up every packet's c, and whose A comes from the last
        /// packet. Payloads are appended to one OOg in the order the packets were added, and
        /// merged.C is refreshed from the buffer after each append. With no stored packets the
        /// result is null.
        /// </summary>
        public OlK v()
        {
            OlK merged = null;
            OOg buffer = new OOg();
            OlK last = null;
            liX<OlK> sorted = SortBySequence(packets);
            foreach (OlK packet in packets)
            {
                if (merged == null)
                {
                    merged = new OlK();
                    merged.j.b = packet.j.b;
                    merged.j.k = packet.j.k;
                    merged.j.cpu = 1;
                    merged.j.C = packet.j.C;
                }

                merged.j.c += packet.j.c;
                // An IO failure while appending is rethrown as OlC with level 16.
                try
                {
                    buffer.hF(packet.C);
                }
                catch (System.IO.IOException exception)
                {
                    throw new OlC(16, lgC.v(exception));
                }

                merged.C = buffer.n();
                last = packet;
            }

            if (last != null)
            {
                merged.j.A = last.j.A;
            }

            // Emptying the store here means the next message starts a fresh packet list, and a
            // second call returns null.
            packets.Clear();
            return merged;
        }

        private static liX<OlK> SortBySequence(liX<OlK> source)
        {
            liX<OlK> sorted = new liX<OlK>();
            sorted.q(source);
            for (int i = 0; i < sorted.Y(); i++)
            {
                OlK current = sorted.p(i);
                for (int k = i + 1; k < sorted.Y(); k++)
                {
                    OlK other = sorted.p(k);
                    if (other.j.cpu < current.j.cpu)
                    {
                        sorted.u(other, i);
                        sorted.u(current, k);
                    }
                }
            }

            return sorted;
        }

        private OlK Last()
        {
            OlK last;
            bool empty = packets.Y() <= 0;
            if (!empty)
            {
                last = packets.p(packets.Y() - 1);
            }
            else
            {
                last = null;
            }

            return last;
        }

        private liX<OlK> packets = new liX<OlK>();
    }

    /// <summary>
    /// Per-session cache of Xv catalogs keyed by upper-cased name; locking on cache serializes
    /// lookups with u.
    /// </summary>
    internal sealed class Ouj
    {
        private OOz session;

        private lBu<string, Xv> cache = new lBu<string, Xv>();

        public Ouj(OOz owner) { session = owner; }

        /// <summary>
        /// A null name falls back to the literal DB_BUILD_IN_FUNCTION. On a miss, a new catalog
        /// receives every key/value pair that ve parses from the matching connection string,
        /// skipping pairs whose key c is null; then UK is called and the catalog is stored. Because
        /// the key is upper-cased, sales and SALES share one catalog.
        /// </summary>
        public Xv v(string name)
        {
            if (name == null)
            {
                name = "DB_BUILD_IN_FUNCTION";
            }

            lock (cache)
            {
                string key = name.ToUpper();
                if (cache.ContainsKey(key))
                {
                    return cache.K(key);
                }

                // An unknown name gets an empty connection string, so its catalog is stored with
                // no pairs set.
                Xv catalog = new Xv("TDS Remoting ODBC");
                string connection = FindConnectionString(name);
                if (connection != null && connection.Length > 0)
                {
                    ve parser = new ve(connection);
                    vg pair;
                    while ((pair = parser.v()) != null)
                    {
                        if (pair.c != null)
                        {
                            catalog.K(pair.c, pair.k);
                        }
                    }
                }

                catalog.UK();
                cache.f(key, catalog);
                return catalog;
            }
        }

        /// <summary>
        /// Calls UO on every cached catalog and ignores any exception, so one failure does not stop
        /// the rest; the cache is then emptied and later v calls build fresh catalogs.
        /// </summary>
        public void u()
        {
            lock (cache)
            {
                lif keys = cache.E();
                while (keys.XI())
                {
                    string key = (string)keys.Xm();
                    Xv catalog = cache.K(key);
                    try
                    {
                        catalog.UO();
                    }
                    catch (System.Exception)
                    {}
                }

                cache.Clear();
            }
        }

        /// <summary>
        /// Returns W of the first session entry whose Q matches name, or an empty string when
        /// nothing matches or the session holds no entries.
        /// </summary>
        private string FindConnectionString(string name)
        {
            if (name != null && session != null && session.l != null)
            {
                foreach (OOr entry in session.l)
                {
                    if (entry != null && lBd.D(name, entry.Q))
                    {
                        return entry.W;
                    }
                }
            }

            return "";
        }
    }

    /// <summary>
    /// Cursors registered for a session, found by the id that p() returns.
    /// </summary>
    internal sealed class Ouh
    {
        private liX<Oue> cursors;

        public Ouh() { cursors = new liX<Oue>(); }

        public void Y(Oue cursor) { cursors.Add(cursor); }

        /// <summary>
        /// Linear search in which the first cursor with the id wins; null means none matched.
        /// </summary>
        public Oue E(int id)
        {
            foreach (Oue cursor in cursors)
            {
                if (cursor.p() == id)
                {
                    return cursor;
                }
            }

            return null;
        }

        /// <summary>
        /// Calls M on every registered cursor without removing any of them from the list.
        /// </summary>
        public void b()
        {
            foreach (Oue cursor in cursors)
            {
                cursor.M();
            }
        }
    }

    /// <summary>
    /// State of a row stream that paused: the writer, the row source, the buffer U and the running
    /// count v of rows sent so far.
    /// </summary>
    internal class Oui
    {
        internal Oug crm;

        internal OuS crn;

        internal int v;

        internal OOg U;

        public Oui(Oug writer, OuS rows, int count)
        {
            v = count;
            crn = rows;
            crm = writer;
            U = new OOg();
        }

        /// <summary>
        /// Finishes the stream by having the writer send its done token 0xc1 carrying the total
        /// count v.
        /// </summary>
        public void c(Ouq connection) { crm.g(connection, U, 0xc1, v); }

        /// <summary>
        /// Adds the rows sent by one more partial pass, so counts add up across resumes: 10 rows
        /// before the pause and 5 after give v = 15.
        /// </summary>
        public void H(int count) { v += count; }

        /// <summary>
        /// Resumes by running the writer's row loop again in batched mode on the same row source
        /// and buffer.
        /// </summary>
        public void i(Ouq connection) { crm.E(connection, crn, U, true); }
    }

    /// <summary>
    /// Base writer that encodes a row set. The metadata writer H fills the per-column arrays U, o,
    /// b, v and cro, and the row loop E reads them, so H must run before E on the same instance.
    /// </summary>
    internal abstract class Oug
    {
        protected internal byte[] U;

        protected internal short[] o;

        protected internal byte[] b;

        protected internal byte[] v;

        protected internal bool[] cro;

        public abstract void AB(Ouq p0, OOn p1, object[] p2);

        protected internal Oug() {}

        public virtual void M() {}

        /// <summary>
        /// Writes a whole result: metadata and rows through the four-argument H, then the done
        /// token with the row count. When a batch was parked, the done token is left to Oui.c
        /// instead. Any failure is rethrown as OlC with level 16.
        /// </summary>
        protected internal virtual void D(Ouq connection, OuS rows, short token, bool batched)
        {
            OOg buffer = new OOg();
            try
            {
                int count = H(connection, rows, buffer, batched);
                bool pending = connection.hS();
                if (!pending)
                {
                    g(connection, buffer, token, count);
                }
            }
            catch (System.Exception exception)
            {
                throw new OlC(16, lgC.v(exception));
            }
        }

        /// <summary>
        /// Flushes whatever is buffered with status 0, encodes the done token with the count into
        /// the emptied buffer, then flushes that with status 3 as the final piece.
        /// </summary>
        protected internal virtual void g(Ouq connection, OOg buffer, short token, int count)
        {
            long id = connection.hU();
            I(connection, 4, buffer, false);
            Ole.w(buffer, id, 16, token, (long)count);
            I(connection, 4, buffer, true);
        }

        /// <summary>
        /// Clears any older pending batch first, so E only sees a batch parked during this call.
        /// When no batch was parked, rows still in the buffer are sent with status 0.
        /// </summary>
        protected internal virtual int H(Ouq connection, OuS rows, OOg buffer, bool batched)
        {
            int count = 0;
            try
            {
                connection.hw(null);
                H(connection, rows, buffer);
                count = E(connection, rows, buffer, batched);
                bool pending = connection.hS();
                if (!pending)
                {
                    n(connection, 4, buffer, 0);
                }
            }
            catch (System.Exception exception)
            {
                throw new OlC(16, lgC.v(exception));
            }

            return count;
        }

        /// <summary>
        /// Encodes each row as token 209 followed by one value per column, using the arrays filled
        /// by H. Unbatched, each row is sent at once through n. Batched, each row goes through R;
        /// when the connection answers that it must pause, the count so far is added to the pending
        /// Oui, or a new Oui is parked, and the loop stops. When the loop ends without a pause and
        /// a batch was pending, that batch gets the final count, sends its done token and is
        /// cleared.
        /// </summary>
        protected internal virtual int E(Ouq connection, OuS rows, OOg buffer, bool batched)
        {
            long id = connection.hU();
            OOe collation = connection.hB();
            int rowCount = 0;
            int columnCount = rows.hw();
            bool suspended = false;
            Oui pending = connection.hQ();

            try
            {
                while (rows.hr())
                {
                    buffer.hU(209);
                    for (int column = 0; column < columnCount; column++)
                    {
                        object value = rows.hr(column);
                        Ole.B(buffer, id, U[column], collation, o[column], b[column], v[column], value);
                    }

                    rowCount++;
                    if (batched)
                    {
                        suspended = R(connection, 4, buffer, 0);
                        if (suspended)
                        {
                            if (pending != null)
                            {
                                pending.H(rowCount);
                            }
                            else
                            {
                                connection.hw(new Oui(this, rows, rowCount));
                            }

                            break;
                        }
                    }
                    else
                    {
                        n(connection, 4, buffer, 0);
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw new OlC(16, lgC.v(exception));
            }

            // Reached on a resumed pass that ran to the end: with 10 rows before the pause and 5
            // now, the done token carries 15.
            if (!suspended && pending != null)
            {
                pending.H(rowCount);
                pending.c(connection);
                connection.hw(null);
            }

            return rowCount;
        }

        /// <summary>
        /// Writes token 129 and the column count, then one entry per column with a flag word: 0x1
        /// when j is set, 0x4 when R is clear and 0x10 when e is set, so j true, R false and e
        /// false give 0x5. Each column's P, V, A, T and e are saved by index for E, and the buffer
        /// is flushed with status 0 after every entry.
        /// </summary>
        protected internal void H(Ouq connection, OuS rows, OOg buffer)
        {
            long id = connection.hU();
            OOe collation = connection.hB();
            int columnCount = rows.hw();
            U = new byte[columnCount];
            o = new short[columnCount];
            b = new byte[columnCount];
            v = new byte[columnCount];
            cro = new bool[columnCount];
            int index = 0;
            try
            {
                buffer.hU(129);
                buffer.hS(columnCount);
                OuM column = new OuM();
                OOB table = rows.hF();
                // A null table from hF leaves the table name parts null in every entry.
                string[] tableName = table == null ? null : table.p();

                for (int position = 0; position < columnCount; position++)
                {
                    short flags = 0;

                    rows.Nk(position, column);

                    if (column.j)
                    {
                        flags |= 0x1;
                    }

                    if (!column.R)
                    {
                        flags |= 0x4;
                    }

                    if (column.e)
                    {
                        flags |= 0x10;
                    }

                    Ole.e(buffer, id, tableName, column.o, 0, column.P, (short)column.V, (byte)column.A, (byte)column.T, flags, collation);

                    U[index] = column.P;
                    o[index] = (short)column.V;
                    b[index] = (byte)column.A;
                    v[index] = (byte)column.T;
                    cro[index] = column.e;
                    index++;
                    I(connection, 4, buffer, false);
                }
            }
            catch (System.IO.IOException exception)
            {
                throw exception;
            }
            catch (OlC exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Sends the buffer contents through AU and empties the buffer; the result is true when the
        /// connection wants the stream paused.
        /// </summary>
        internal static bool R(Ouq connection, short type, OOg buffer, int status)
        {
            bool suspended = connection.AU(type, buffer.n(), status);
            buffer.G();
            return suspended;
        }

        /// <summary>
        /// Sends through Ad with the given status and empties the buffer so the next token starts
        /// fresh.
        /// </summary>
        internal static void n(Ouq connection, short type, OOg buffer, int status)
        {
            connection.Ad(type, buffer.n(), status);
            buffer.G();
        }

        /// <summary>
        /// Same as n, except that status is 3 when last is set and 0 otherwise.
        /// </summary>
        internal static void I(Ouq connection, short type, OOg buffer, bool last)
        {
            connection.Ad(type, buffer.n(), last ? 3 : 0);
            buffer.G();
        }

        /// <summary>
        /// Shortcut for w with no bound parameters.
        /// </summary>
        internal OuX t(Ouq connection, OOn statement, int mode, Xv catalog, int[] result)
        {
            OuX plan = w(connection, statement, mode, catalog, result, null);
            return plan;
        }

        /// <summary>
        /// Turns a statement into an OuX plan. When the statement has a parsed query, the
        /// SupportSchemaName setting renames its table to r.s taken from OOn.q, and CONVERT
        /// wrappers are stripped from P. The query is rendered with the configured identifier
        /// quotes, or through c() when lMu.ex flags either quote. The text is then parsed and run
        /// through vr in the given mode. result[0] receives bbg[0] when an array is supplied, and
        /// any failure becomes OlC with level 15.
        /// </summary>
        internal OuX w(Ouq connection, OOn statement, int mode, Xv catalog, int[] result, lBj<XB> parameters)
        {
            try
            {
                string sql = null;
                fy query = statement.x();

                if (query != null)
                {
                    bool supportsSchema = ldu.U.b("SupportSchemaName");

                    if (supportsSchema)
                    {
                        // The map entries are read before removal so that they can be added back
                        // under the qualified key; with r = a and s = b the new key is a.b.
                        string alias = query.G.K(query.U);

                        query.G.J(query.U);

                        Ar table = query.w.K(query.bec.bew);

                        query.w.J(query.bec.bew);

                        OOB name = OOn.q(query.bec.bew);

                        string qualified = name.r + "." + name.s;

                        query.U = qualified;
                        query.bec.bew = qualified;
                        query.G.f(qualified, alias);
                        query.w.f(qualified, table);
                    }

                    if (query.P != null)
                    {
                        query.P = UnwrapConvert(query.P);
                    }

                    string openQuote = ldu.U.q("IdentifierOpenQuote");

                    string closeQuote = ldu.U.q("IdentifierCloseQuote");
                    bool missingQuotes = lMu.ex(openQuote) || lMu.ex(closeQuote);
                    if (!missingQuotes)
                    {
                        sql = query.NS(new fe(openQuote + "{0}" + closeQuote, "@", true, false, true, false, false));
                    }
                    else
                    {
                        sql = query.c();
                    }
                }
                else
                {
                    sql = statement.c();
                }

                AM parsed = AM.n(sql);
                Xe context = new Xe();
                context.u(catalog);
                context.a(1);
                context.D(parsed);
                vr executor = new vr(catalog);
                executor.bbe = context;
                executor.L = mode;
                executor.j = context.l();
                executor.D(parameters);
                Kz plan = executor.a(parsed);
                if (result != null && result.Length > 0)
                {
                    result[0] = executor.bbg[0];
                }

                return new OuX(statement.x(), plan, connection.hU());
            }
            catch (System.Exception exception)
            {
                throw new OlC(15, lgC.v(exception));
            }
        }

        /// <summary>
        /// Rewrites a comparison whose operand is a CONVERT call with at least two arguments, the
        /// one at index 1 being an Ar, so that this Ar takes the call's place; ben is checked
        /// before p. Nested fA nodes are handled by recursion and rebuilt only when a side changed,
        /// so an untouched tree comes back as the same object.
        /// </summary>
        private ff UnwrapConvert(ff expression)
        {
            if (expression is Aq)
            {
                Aq comparison = (Aq)expression;
                if (comparison.ben != null && lMu.kW(((fK)comparison.ben).J, "CONVERT") && comparison.ben.J.O() >= 2 && comparison.ben.J.H(1) is Ar)
                {
                    expression = new Aq(comparison.D, comparison.beo, (Ar)comparison.ben.J.H(1));
                }
                else if (comparison.p != null && lMu.kW(((fK)comparison.p).J, "CONVERT") && comparison.p.J.O() >= 2 && comparison.p.J.H(1) is Ar)
                {
                    expression = new Aq((Ar)comparison.p.J.H(1), comparison.beo, comparison.bep);
                }
            }
            else if (expression is fA)
            {
                fA logical = (fA)expression;
                ff left = UnwrapConvert(logical.K);

                ff right = UnwrapConvert(logical.Y);

                if (!ReferenceEquals(left, logical.K) || !ReferenceEquals(right, logical.Y))
                {
                    expression = new fA(logical.d, left, right);
                }
            }

            return expression;
        }
    }

    /// <summary>
    /// Server cursor: the constructor takes the open parameters, l opens the cursor and sends its
    /// metadata and output values, W sends a short reply, and v runs a cursor operation.
    /// </summary>
    internal class Oue : Oug
    {
        private Ouq session;

        private int cursorId;

        private string statement;

        private int scrollOptions;

        private int concurrencyOptions;

        private int rowCount;

        private long descriptor;

        /// <summary>
        /// Accepts at most five parameters and reads entries 1 to 4: the statement text and three
        /// integers, where a null value becomes 0. A longer array throws OlC with level 16. Fewer
        /// entries, or a value of another type, throw inside the try and are rethrown as OlC with
        /// level 16. Each instance takes a new id from NextCursorId.
        /// </summary>
        public Oue(Ouq owner, OOM[] parameters)
        {
            session = owner;
            bool valid = parameters.Length <= 5;

            if (!valid)
            {
                throw new OlC(16, "Parameters are invalid.");
            }

            try
            {
                descriptor = session.hU();
                cursorId = NextCursorId();
                statement = (string)parameters[1].F;

                scrollOptions = parameters[2].F == null ? 0 : (int)parameters[2].F;

                concurrencyOptions = parameters[3].F == null ? 0 : (int)parameters[3].F;

                rowCount = parameters[4].F == null ? 0 : (int)parameters[4].F;
            }
            catch (System.Exception exception)
            {
                throw new OlC(16, lMu.Dq(exception));
            }
        }

        /// <summary>
        /// The table name from the statement's query selects the catalog, and a plan is built in
        /// mode 2. Then come the column metadata with the extra ROWSTAT column, the three-part
        /// table name and the column info. Ole.H tokens follow, carrying the cursor id and the
        /// constants 2, 4 and 65535, and a final Ole.E token is flushed as the last piece.
        /// </summary>
        public void l()
        {
            try
            {
                OOn query = OOn.p(statement);
                OOB table = OOn.q(query.x().U);

                Xv catalog = session.hS(table.K);

                OuX plan = t(session, query, 2, catalog, null);
                OOg buffer = new OOg();
                WriteColumns(session, plan, buffer);
                WriteTableName(session, table, buffer);
                WriteColumnInfo(session, plan, buffer);
                Ole.H(buffer, descriptor, 17, 193, 0L);
                Ole.H(buffer, 0);
                OOy intType = OOy.E(4);
                Ole.H(buffer, descriptor, 0, (string)null, 1, 0, 0, intType, cursorId);
                Ole.H(buffer, descriptor, 2, (string)null, 1, 0, 0, intType, 2);
                Ole.H(buffer, descriptor, 3, (string)null, 1, 0, 0, intType, 4);
                Ole.H(buffer, descriptor, 4, (string)null, 1, 0, 0, intType, 65535);
                Ole.E(buffer, descriptor, 0, 224, 0L);
                Oug.I(session, 4, buffer, true);
            }
            catch (System.Exception exception)
            {
                throw new OlC(0, lMu.Dq(exception));
            }
        }

        /// <summary>
        /// Sends only the closing Ole.H and Ole.E tokens, flushed as the last piece.
        /// </summary>
        public void W()
        {
            try
            {
                OOg buffer = new OOg();
                Ole.H(buffer, 0);
                Ole.E(buffer, descriptor, 0, 224, 0L);
                Oug.I(session, 4, buffer, true);
            }
            catch (System.Exception exception)
            {
                throw new OlC(0, lMu.Dq(exception));
            }
        }

        public void v(OOM[] parameters)
        {
            try
            {
                OOg buffer = new OOg();

                int operation = (int)parameters[1].F;

                int row = (int)parameters[2].F;

                OOB table = OOn.q((string)parameters[3].F);

                Xv catalog = session.hS(table.K);

                if (operation == CursorInsert)
                {
                    if (parameters.Length < 5)
                    {
                        throw new OlC(0, "Invalid parameters of cursor operation insert.");
                    }

                    lBj<XB> values = new lBj<XB>();
                    lBz placeholders = new lBz();
                    lBz sql = new lBz();
                    sql.CP("INSERT INTO ").CP(QuoteIdentifier(table.s)).CP(" (");
                    for (int index = 4; index < parameters.Length; index++)
                    {
                        string column = parameters[index].U;
                        column = lBd.R(column, 1);

                        object value = parameters[index].F;
                        string parameterName = "p" + index;
                        XB parameter = new XB(parameterName, value);
                        values.Add(parameter);
                        sql.CP(QuoteIdentifier(column));
                        // No comma follows the final entry, so the column list and the placeholder
                        // list stay aligned.
                        if (index < parameters.Length - 1)
                        {
                            sql.CP(",");
                        }

                        placeholders.CP("@").CP(parameterName);
                        if (index < parameters.Length - 1)
                        {
                            placeholders.CP(",");
                        }
                    }

                    sql.CP(") VALUES (").CP(placeholders.ToString()).CP(")");
                    AM parsed = AM.n(sql.ToString());
                    int[] affected = new int[1];
                    Execute(parsed, catalog, values, affected);
                    Ole.H(buffer, descriptor, 17, 195, affected[0]);
                }
                else
                {
                    throw new OlC(0, "Unsupported cursor command.");
                }

                Ole.H(buffer, 0);

                Ole.E(buffer, descriptor, 0, 224, 0L);
                Oug.I(session, 4, buffer, true);
            }
            catch (System.Exception exception)
            {
                throw new OlC(0, lMu.Dq(exception));
            }
        }

        public override void AB(Ouq connection, OOn query, object[] values) {}

        public int p()
        {
            int id = cursorId;
            return id;
        }

        /// <summary>
        /// Same encoding as Oug's metadata writer, but with no table name parts, a count one higher
        /// and a trailing fixed ROWSTAT column; it does not fill the per-column arrays.
        /// </summary>
        private void WriteColumns(Ouq connection, OuS rows, OOg buffer)
        {
            long id = connection.hU();
            OOe collation = connection.hB();

            int count = rows.hw() + 1;
            buffer.hU(129);
            buffer.hS(count);

            OuM column = new OuM();
            for (int position = 0; position < rows.hw(); position++)
            {
                short flags = 0;
                rows.Nk(position, column);

                if (column.j)
                {
                    flags |= 0x1;
                }

                if (!column.R)
                {
                    flags |= 0x4;
                }

                if (column.e)
                {
                    flags |= 0x10;
                }

                Ole.e(buffer, id, (string[])null, column.o, 0, column.P, (short)column.V, (byte)column.A, (byte)column.T, flags, collation);
                I(connection, 4, buffer, false);
            }

            Ole.e(buffer, id, (string[])null, "ROWSTAT", 0, 56, 4, (byte)0, (byte)0, 0, collation);
            I(connection, 4, buffer, false);
        }

        /// <summary>
        /// Sends K, r and s of the table as a three-element name and flushes it at once.
        /// </summary>
        private void WriteTableName(Ouq connection, OOB table, OOg buffer)
        {
            string[] parts = new string[3];
            parts[0] = table.K;
            parts[1] = table.r;
            parts[2] = table.s;

            Ole.D(buffer, session.hU(), parts);
            I(connection, 4, buffer, false);
        }

        /// <summary>
        /// Writes token 165 with length (count + 1) * 3, then one entry per column plus a trailing
        /// one; 4 columns give a length of 15. Column numbers start at 1 and are cast to byte, so
        /// past 255 they wrap. Status is 8 for columns with e set and 0 otherwise, and the trailing
        /// entry uses number count + 1 with the values 0 and 20.
        /// </summary>
        private void WriteColumnInfo(Ouq connection, OuS rows, OOg buffer)
        {
            try
            {
                int count = rows.hw();
                buffer.hU(165);
                buffer.hS((count + 1) * 3);

                OuM column = new OuM();
                for (int position = 0; position < count; position++)
                {
                    rows.Nk(position, column);

                    byte status;
                    if (column.e)
                    {
                        status = 8;
                    }
                    else
                    {
                        status = 0;
                    }

                    Ole.g(buffer, (byte)(position + 1), 1, status);
                }

                Ole.g(buffer, (byte)(count + 1), 0, 20);
                I(connection, 4, buffer, false);
            }
            catch (System.Exception exception)
            {
                throw new OlC(0, lMu.Dq(exception));
            }
        }

        /// <summary>
        /// Wraps name in the configured quotes, falling back to double quotes when lMu.ex flags
        /// either one, and doubles each close quote inside the name, so a"b becomes "a""b". A null
        /// name is returned unchanged.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            if (name == null)
            {
                return name;
            }

            string openQuote = ldu.U.q("IdentifierOpenQuote");
            string closeQuote = ldu.U.q("IdentifierCloseQuote");
            if (lMu.ex(openQuote) || lMu.ex(closeQuote))
            {
                openQuote = "\"";
                closeQuote = "\"";
            }

            return openQuote + name.Replace(closeQuote, closeQuote + closeQuote) + closeQuote;
        }

        /// <summary>
        /// Increments a static counter shared by every Oue. When it reaches 0xffffff it resets and
        /// returns 0, so the id after 16777214 is 0 and the next is 1.
        /// </summary>
        private static int NextCursorId()
        {
            cursorCounter++;
            if (cursorCounter == 0xffffff)
            {
                cursorCounter = 0;
            }

            return cursorCounter;
        }

        /// <summary>
        /// Same parse and vr pipeline as Oug.w, but with mode 0 and the bound XB values added to
        /// executor.W() before running. The enumerator is disposed even when adding fails,
        /// result[0] takes bbg[0], and any failure becomes OlC with level 15.
        /// </summary>
        private void Execute(AM query, Xv catalog, lBj<XB> values, int[] result)
        {
            try
            {
                Xe context = new Xe();
                context.u(catalog);
                context.a(1);
                context.D(query);

                vr executor = new vr(catalog);
                executor.bbe = context;
                executor.L = 0;
                executor.j = context.l();

                if (values != null)
                {
                    lBi<XB> enumerator = values.p();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            XB value = enumerator.get_Current();

                            executor.W().Add(value);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                }

                executor.a(query);

                if (result != null && result.Length > 0)
                {
                    result[0] = executor.bbg[0];
                }
            }
            catch (System.Exception exception)
            {
                throw new OlC(15, lgC.v(exception));
            }
        }

        private static int cursorCounter = 0;

        /// <summary>
        /// Operation code that v treats as an insert.
        /// </summary>
        private static int CursorInsert = 4;
    }

    /// <summary>
    /// Scratch record that OuS.Nk fills for one column; callers reuse one instance across their
    /// loop, so its values are copied out before the next Nk call.
    /// </summary>
    internal class OuM
    {
        public string o;

        public byte P;

        public int V;

        public int A;

        public int T;

        public bool j;

        public bool R;

        public bool e;

        public OuM() {}
    }

    /// <summary>
    /// Registry and evaluator for built-in functions. O must run before b or v can find
    /// COLLATIONNAME or SERVERPROPERTY, and it registers each one both with vv and in the local
    /// map.
    /// </summary>
    internal class Ouy
    {
        private An expression;

        private static lBu<string, Oup> functions = new lBu<string, Oup>();

        /// <summary>
        /// Both functions take exactly one argument, since their minimum and maximum argument
        /// counts are 1.
        /// </summary>
        public static void O()
        {
            Oup collation = new Oup("COLLATIONNAME", "string", 1, 1, OOy.b(128, OlB.D(38735446068L)), new Our());

            vv.v(collation);
            functions.f("COLLATIONNAME", collation);
            Oup serverProperty = new Oup("SERVERPROPERTY", "string", 1, 1, OOy.b(200, OlB.D(38735446068L)), new OuK());

            vv.v(serverProperty);
            functions.f("SERVERPROPERTY", serverProperty);
        }

        /// <summary>
        /// Keys are the upper-case names that O registers.
        /// </summary>
        public static bool b(string name)
        {
            bool exists = functions.ContainsKey(name);
            return exists;
        }

        public static Oup v(string name)
        {
            Oup function = functions.K(name);
            return function;
        }

        /// <summary>
        /// Cast nodes are normalized once at construction, so H always evaluates the rewritten
        /// tree.
        /// </summary>
        public Ouy(An node)
        {
            expression = node;
            NormalizeCasts(expression);
        }

        /// <summary>
        /// Evaluates against a fresh Xv catalog and vv context on each call; any failure becomes
        /// OlC with level 16.
        /// </summary>
        public object H()
        {
            try
            {
                Xv catalog = new Xv("TDS Remoting ODBC");

                vv context = new vv(catalog);

                vK evaluator = vK.v(expression, context, "", null);

                return evaluator.J(null);
            }
            catch (System.Exception exception)
            {
                throw new OlC(16, lgC.v(exception));
            }
        }

        /// <summary>
        /// For a node named cast, a second child whose bew equals sysname in any case is renamed to
        /// string; any other node has its An children searched recursively.
        /// </summary>
        private static void NormalizeCasts(An node)
        {
            string name = ((fK)node).J;

            if (name != null && lBd.D(name, "cast"))
            {
                Ar type = (Ar)node.J[1];
                if ("sysname".Equals(type.bew, System.StringComparison.OrdinalIgnoreCase))
                {
                    type.bew = "string";
                }
            }
            else
            {
                foreach (object child in node.J)
                {
                    if (child is An)
                    {
                        NormalizeCasts((An)child);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Function definition whose evaluation is delegated to an OuC executor and which also carries
    /// a result type that c() returns.
    /// </summary>
    internal class Oup : vd
    {
        private OuC executor = null;

        private string name = null;

        private OOy dataType = null;

        public Oup(string functionName, string returnType, int minArguments, int maxArguments, OOy type, OuC functionExecutor) : base (functionName, returnType, minArguments, maxArguments)
        {
            name = functionName;
            executor = functionExecutor;
            dataType = type;
        }

        public override string Q(ljX context, An node, string[] arguments, string[] values)
        {
            string result = executor.e(context, node, arguments, values);
            return result;
        }

        public OOy c()
        {
            OOy type = dataType;
            return type;
        }
    }

    internal abstract class OuC
    {
        public abstract string e(ljX p0, An p1, string[] p2, string[] p3);

        protected OuC() {}
    }

    /// <summary>
    /// Resolves the first argument to a name, taken from A.bew of an fK or bew of an Ar, and
    /// returns s() of the collation that OlB.p finds for it. With no arguments, or no matching
    /// collation, it returns null; any other kind of argument throws lWX.
    /// </summary>
    internal sealed class Our : OuC
    {
        public override string e(ljX context, An node, string[] arguments, string[] values)
        {
            if (node.J.Count > 0)
            {
                object argument = node.J[0];
                string collationName;
                if (argument is fK)
                {
                    collationName = ((fK)argument).A.bew;
                }
                else if (argument is Ar)
                {
                    collationName = ((Ar)argument).bew;
                }
                else
                {
                    throw new lWX("CollationNameExecutor", Olg.am);
                }

                OOe collation = OlB.p(collationName);

                if (collation != null)
                {
                    return collation.s();
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Answers only EDITION given as the single argument, choosing the 32-bit text when IntPtr.Size
    /// is 4 and the 64-bit text otherwise; any other input yields an empty string.
    /// </summary>
    internal sealed class OuK : OuC
    {
        public override string e(ljX context, An node, string[] arguments, string[] values)
        {
            if (arguments != null && arguments.Length == 1)
            {
                string property = arguments[0];
                if (lBd.D(property, "EDITION"))
                {
                    bool is32Bit = 4 == System.IntPtr.Size;
                    if (is32Bit)
                    {
                        return "Developer Edition (32-bit)";
                    }

                    return "Developer Edition (64-bit)";
                }
            }

            return "";
        }
    }
}

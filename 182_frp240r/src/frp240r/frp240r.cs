using System;
using System.Collections.Generic;
using frp240sBQW;
namespace frp240r {
    internal abstract class OlN {
        private string instanceId;
        /// <summary>
        /// Gets one entry per E call, in call order; the entry is null when E received null
        /// parameters.
        /// </summary>
        private JMJ<TOV> parameterSets;
        /// <summary>
        /// rowCounts and errors are appended together by h, so entry i of each describes the same
        /// row.
        /// </summary>
        private JMJ<int> rowCounts;
        private JMJ<Exception> errors;
        private OSW owner;
        protected internal abstract bool HH(JzM query);
        protected internal abstract void FT(JbN parsed, TOV parameters, bool returnParameters);
        protected internal abstract void HD(OGV context);
        protected internal OlN(OSW owner) {
            this.owner = owner;
            parameterSets = new JMJ<TOV>();
            rowCounts = new JMJ<int>();
            this.errors = new JMJ<Exception>();
            // Post-increment of the shared static counter, so instances get "1", "2", "3" in
            // construction order.
            instanceId = Convert.ToString(nextInstanceId++);
        }
        /// <summary>
        /// Appends to both lists in one step so they stay the same length; Hv and HA read them by
        /// the same row index.
        /// </summary>
        protected internal void h(int count, Exception error) {
            rowCounts.Add(count);
            this.errors.Add(error);
        }
        /// <summary>
        /// The row is built by FT before the parameters are recorded, so a binding failure in FT
        /// throws before anything is added to parameterSets.
        /// </summary>
        public void E(JbN parsed, TOV parameters) {
            this.FT(parsed, parameters, false);
            TOV copy = null;
            TOu parameter;
            if (parameters != null) {
                copy = new TOV();
                JFV<TOu> enumerator = parameters.P();
                try {
                    while (enumerator.MoveNext()) {
                        parameter = enumerator.get_Current();
                        // Stores each parameter's mH() result in a fresh TOV instead of keeping
                        // the caller's collection object.
                        copy.Add((TOu)parameter.mH());
                    }
                } finally {
                    if (enumerator != null) {
                        System.IDisposable disposable = enumerator;
                        disposable.Dispose();
                    }
                }
            }
            // Added even when null, so c() counts every execution and n(i) lines up with the i-th
            // call.
            parameterSets.Add(copy);
        }
        public bool a(JzM query) {
            bool result = this.HH(query);
            return result;
        }
        public TOV n(int index) {
            TOV result = parameterSets.XC(index);
            return result;
        }
        public int c() {
            int result = parameterSets.Ty();
            return result;
        }
        /// <summary>
        /// Yields 0 for any index not yet reported, for example before M has run, instead of
        /// reading past the list.
        /// </summary>
        public virtual int Hv(int index) {
            int result = rowCounts.Ty() > index ? rowCounts.XC(index) : 0;
            return result;
        }
        /// <summary>
        /// Unlike Hv, this has no range check; the index must already have been recorded by h.
        /// </summary>
        public virtual Exception HA(int index) {
            Exception result = this.errors.XC(index);
            return result;
        }
        public void M(OGV context) {
            HD(context);
        }
        protected internal OSW a() {
            OSW result = owner;
            return result;
        }
        private static int nextInstanceId = 1;
    }
    /// <summary>
    /// Adds row building and batched execution to OlN; rows queue in pendingRows until HD drains
    /// them through n.
    /// </summary>
    internal abstract class OlP<TBatch> : OlN where TBatch : Olz {
        /// <summary>
        /// Read from the owner's parsed statement at construction; HH compares later queries
        /// against it.
        /// </summary>
        private string targetName;
        private JFY<JbG> columns;
        /// <summary>
        /// Each call must remove the rows it takes from the list; n counts the consumed rows as the
        /// size before minus the size after and loops until the list is empty.
        /// </summary>
        protected internal abstract TBatch GH(int index, JMJ<JMJ<object>> rows, OGV context, OSW owner);
        /// <summary>
        /// May return null, in which case HH falls back to the columns given at construction.
        /// </summary>
        protected internal abstract JFY<JbG> He(JbN parsed);
        protected internal OlP(OSW owner, JFY<JbG> columns) : base(owner) {
            columnNames = new TNV<string, object>();
            pendingRows = new JMJ<JMJ<object>>();
            this.columns = columns;
            JbN parsed = owner.AZ().W();
            this.targetName = parsed.k();
            JbG column;
            string name;
            JFV<JbG> enumerator = columns.P();
            try {
                while (enumerator.MoveNext()) {
                    column = enumerator.get_Current();
                    // Lowercasing makes HH's column comparison case-insensitive; columnNames works
                    // as a set, with each key mapped to itself.
                    name = column.I().ToLower();
                    columnNames.u(name, name);
                }
            } finally {
                if (enumerator != null) {
                    System.IDisposable disposable = enumerator;
                    disposable.Dispose();
                }
            }
        }
        private TNV<string, object> columnNames;
        private JMJ<JMJ<object>> pendingRows;
        protected internal void B(JMJ<object> row) {
            pendingRows.Add(row);
        }
        /// <summary>
        /// Finds the parameter whose mm() name matches the marker's name and returns its value, or
        /// the parameter itself when returnParameter is true.
        /// </summary>
        protected internal object Y(Tdc marker, TOV parameters, bool returnParameter) {
            string name = marker.B();
            object value;
            TOu match;
            // A name beginning with "@" is passed through OKV.u(name, 1) before matching; the
            // error message below puts the "@" back.
            if (!cJ.vm(name) && name.StartsWith("@")) {
                name = OKV.u(name, 1);
            }
            value = null;
            match = null;
            JFV<TOu> enumerator = parameters.P();
            TOu parameter;
            try {
                while (enumerator.MoveNext()) {
                    parameter = enumerator.get_Current();
                    // The first matching parameter wins; the break stops the search.
                    if (OKV.B(name, parameter.mm())) {
                        value = parameter.mw();
                        match = parameter;
                        // Only HX values are touched: type code 17 calls bg(2), code 5 calls
                        // bg(1), and other codes leave the value unchanged. This changes the
                        // object held by the parameter.
                        if (value is HX) {
                            if (parameter.mU() == 17) {
                                ((HX)value).bg(2);
                            } else {
                                if (parameter.mU() == 5) {
                                    ((HX)value).bg(1);
                                }
                            }
                        }
                        break;
                    }
                }
            } finally {
                if (enumerator != null) {
                    System.IDisposable disposable = enumerator;
                    disposable.Dispose();
                }
            }
            // A marker that no parameter matches throws, so a single missing name fails the whole
            // FT call.
            if (match == null) {
                throw new Exception("Unable to bind the parameter @" + name);
            }
            object result = returnParameter ? match : value;
            return result;
        }
        /// <summary>
        /// The default run casts the batch to OlF, so TBatch must be an OlF at runtime unless a
        /// subclass overrides this.
        /// </summary>
        protected internal virtual void Tm(TBatch batch, OGV context) {
            ((OlF)(object)batch).P(false);
        }
        protected internal override bool HH(JzM query) {
            JbN parsed = query.W();
            TNV<string, object> matched;
            int count;
            JbG column;
            string name;
            bool result;
            // A different target name rejects the query without looking at its columns.
            if (!cJ.DE(this.targetName, parsed.k())) {
                result = false;
            } else {
                matched = new TNV<string, object>();
                count = 0;
                JFV<JbG> enumerator = (He(parsed) ?? this.columns).P();
                try {
                    while (enumerator.MoveNext()) {
                        column = enumerator.get_Current();
                        name = column.I().ToLower();
                        // Counts each stored column at most once, however often it repeats in the
                        // query.
                        if (columnNames.ContainsKey(name) && !matched.ContainsKey(name)) {
                            matched.u(name, name);
                            count++;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        System.IDisposable disposable = enumerator;
                        disposable.Dispose();
                    }
                }
                // True only when every stored column appears; extra query columns do not matter.
                // For stored {a, b}, query columns A, b, c give count 2 and true, while a, a gives
                // count 1 and false.
                result = count == columnNames.f();
            }
            return result;
        }
        /// <summary>
        /// Builds one value per stored column, in column order, and queues the row.
        /// </summary>
        protected internal override void FT(JbN parsed, TOV parameters, bool returnParameters) {
            JMJ<object> row = new JMJ<object>();
            int index = 0;
            Tdc marker = null;
            JbG column = null;
            JbG target = null;
            TdM expression = null;
            object value;
            while (index < this.columns.q()) {
                column = this.columns.O(index);
                value = null;
                // A column holding a marker is bound from the parameters through Y.
                if (column.CD()) {
                    marker = (Tdc)column.CH();
                    value = this.Y(marker, parameters, returnParameters);
                } else {
                    // Otherwise the value comes from the column at the same index in He(parsed),
                    // which must have at least as many columns as this.columns.
                    target = He(parsed).O(index);
                    // When Cv() is true the value stays null.
                    if (!target.Cv()) {
                        expression = target.s();
                        value = expression == null ? null : expression.n();
                    }
                }
                row.Add(value);
                index++;
            }
            B(row);
        }
        /// <summary>
        /// Runs every queued row in batches and reports one h entry per row, whether the row ran,
        /// failed or was skipped.
        /// </summary>
        protected internal override void HD(OGV context) {
            bool stopped = false;
            bool completedEarly = false;
            // Drains all pending rows into batches before any of them runs.
            JMJ<TBatch> batches = n(context);
            TBatch batch;
            int result;
            Exception error;
            int rowCount, row;
            OHz<TBatch> enumerator = batches.B();
            try {
                while (enumerator.MoveNext()) {
                    batch = enumerator.get_Current();
                    result = 0;
                    error = null;
                    rowCount = batch.t();
                    // Once stopped, the remaining batches are not run. This method only ever sets
                    // completedEarly to false, so skipped rows record 0 with a null error.
                    if (stopped) {
                        if (completedEarly) {
                            result = 1;
                        }
                        for (row = 0; row < rowCount; row++) {
                            h(result, error);
                        }
                        continue;
                    }
                    try {
                        Tm(batch, context);
                    } catch (Exception ex) {
                        error = ex;
                        completedEarly = false;
                        stopped = context.el() != OSu.ContinueOnError;
                    }
                    for (row = 0; row < rowCount; row++) {
                        // A successful batch reports its own per-row count from Dr(row).
                        h((error == null ? batch.Dr(row) : 0), error);
                    }
                }
            } finally {
                if (enumerator != null) {
                    System.IDisposable disposable = enumerator;
                    disposable.Dispose();
                }
            }
        }
        /// <summary>
        /// Splits pendingRows into batches, numbered from 1, until none remain.
        /// </summary>
        protected internal JMJ<TBatch> n(OGV context) {
            var batches = new JMJ<TBatch>();
            int index = 0;
            // The do-while yields at least one batch even when no rows are pending.
            do {
                int before = pendingRows.Ty();
                TBatch batch = this.GH(++index, pendingRows, context, this.a().er());
                // Tells the batch how many rows it took. With 10 pending rows and a GH that takes
                // 4, the first batch gets h(4), 6 remain, and the next call uses index 2.
                batch.h(before - pendingRows.Ty());
                batches.Add(batch);
            } while (pendingRows.Ty() > 0);
            var result = batches;
            return result;
        }
    }
    internal abstract class Oll : OlP<OGd> {
        /// <summary>
        /// Non-null only when the parsed statement has no columns; in that case FT builds rows from
        /// these groups instead of from the columns.
        /// </summary>
        private JFY<Jbl[]> parameterGroups;
        protected internal abstract OGd GD(int index, JMJ<JMJ<object>> rows, OGV context, OSW owner);
        /// <summary>
        /// The column list for the base class is the parsed statement's CC().
        /// </summary>
        protected internal Oll(OSW owner) : base(owner, owner.AZ().W().CC()) {
            parameterGroups = ((owner.AZ().W().CC().q() > 0) ? null : owner.AZ().DW().I());
        }
        protected internal override OGd GH(int index, JMJ<JMJ<object>> rows, OGV context, OSW owner) {
            OGd batch = GD(index, rows, context, owner);
            return batch;
        }
        protected internal override JFY<JbG> He(JbN parsed) {
            JFY<JbG> columns = parsed.CC();
            return columns;
        }
        /// <summary>
        /// With no parameter groups, the column-based row building in OlP applies unchanged.
        /// </summary>
        protected internal override void FT(JbN parsed, TOV parameters, bool returnParameters) {
            if (parameterGroups == null) {
                base.FT(parsed, parameters, returnParameters);
            } else {
                JMJ<object> row = new JMJ<object>();
                int group = 0, index;
                Tdc marker;
                TdM expression;
                // Flattens every group into one row: each Tdc item, in group then item order, adds
                // one value, and items of other types are skipped.
                while (group < this.parameterGroups.q()) {
                    Jbl[] items = this.parameterGroups.O(group);
                    for (index = 0; index < items.Length; index++) {
                        Jbl item = items[index];
                        if (!(item is Tdc)) {
                            continue;
                        }
                        marker = (Tdc)item;
                        object value;
                        // Markers where L() is false are bound from the parameters. Otherwise the
                        // marker's own expression supplies the value, and the value is null when
                        // there is no expression or its kind is Tdr.Default.
                        if (!marker.L()) {
                            value = this.Y(marker, parameters, returnParameters);
                        } else {
                            expression = marker.Cw();
                            value = expression == null || expression.s() == Tdr.Default ? null : expression.n();
                        }
                        row.Add(value);
                    }
                    group++;
                }
                // All groups together produce a single queued row.
                this.B(row);
            }
        }
    }
    /// <summary>
    /// Replaces OlP's batch loop with hooks: TU runs before each batch, To can end the run early,
    /// and Fb reports each batch's rows.
    /// </summary>
    internal abstract class OlG : Oll {
        protected internal abstract void TU(OGd batch, OGV context);
        protected internal abstract bool To(OGd batch, OGV context);
        protected internal abstract void Fb(int rowCount, int result, Exception error);
        public OlG(OSW owner) : base(owner) {
            owner.De(cJ.c());
        }
        /// <summary>
        /// TU is called for every batch, including batches skipped after a stop.
        /// </summary>
        protected internal override void HD(OGV context) {
            bool stopped = false;
            bool completedEarly = false;
            JMJ<OGd> batches = this.n(context);
            OGd batch;
            int result;
            Exception error;
            int rowCount;
            OHz<OGd> enumerator = batches.B();
            try {
                while (enumerator.MoveNext()) {
                    batch = enumerator.get_Current();
                    this.TU(batch, context);
                    result = 0;
                    error = null;
                    rowCount = batch.t();
                    // After To has reported completion, completedEarly is true and skipped batches
                    // report result 1. After a failure they report 0.
                    if (stopped) {
                        if (completedEarly) {
                            result = 1;
                        }
                        this.Fb(rowCount, result, error);
                    } else {
                        try {
                            // The batch runs directly through its own P(false), not through Tm.
                            batch.P(false);
                            // A true result from To stops all later batches but still counts as
                            // success for this one.
                            if (this.To(batch, context)) {
                                stopped = true;
                                completedEarly = true;
                            }
                        } catch (Exception ex) {
                            error = ex;
                            completedEarly = false;
                            stopped = context.el() != OSu.ContinueOnError;
                        }
                        // Result 1 is passed even when error is set; Olb's Fb turns it into 0
                        // whenever error is non-null.
                        this.Fb(rowCount, 1, error);
                    }
                }
            } finally {
                if (enumerator != null) {
                    System.IDisposable disposable = enumerator;
                    disposable.Dispose();
                }
            }
        }
        public override int Hv(int index) {
            int result = base.Hv(index);
            return result;
        }
    }
    /// <summary>
    /// Concrete batch runner: builds OGT batches, registers each with the context's pJ() before it
    /// runs, and ends early when the batch's vv() is true.
    /// </summary>
    internal sealed class Olb : OlG {
        public Olb(OSW owner) : base(owner) {
            // Together with the OlG base constructor, an Olb calls owner.De(cJ.c()) twice.
            owner.De(cJ.c());
        }
        protected internal override OGd GD(int index, JMJ<JMJ<object>> rows, OGV context, OSW owner) {
            var batch = new OGT(index, rows, context, owner);
            return batch;
        }
        protected internal override void TU(OGd batch, OGV context) {
            ((OGY)(object)context.pJ()).DJ((OGJ)(object)batch);
        }
        protected internal override bool To(OGd batch, OGV context) {
            bool result = ((OGJ)(object)batch).vv();
            return result;
        }
        /// <summary>
        /// Records one h entry per row, with 0 in place of the result when an error is present.
        /// </summary>
        protected internal override void Fb(int rowCount, int result, Exception error) {
            for (int row = 0; row < rowCount; row++) {
                h((error == null ? result : 0), error);
            }
        }
    }
    internal abstract partial class OlF : El, qE {
        public partial class up {
            /// <summary>
            /// With null columns, kinds and scales stay null: u() then returns 0, but t() and n()
            /// return null.
            /// </summary>
            private TJz[] columnInfos;
            private OlF.up.uD[] kinds;
            private int[] scales;
            internal up(TJz[] columns) {
                columnInfos = columns;
                if (columns == null) {
                    return;
                }
                this.kinds = new OlF.up.uD[columns.Length];
                scales = new int[columns.Length];
                for (int index = 0; index < columns.Length; index++) {
                    TJz column = columns[index];
                    // Checks run in a fixed order and the first OzF test that passes decides the
                    // kind, so a column passing several tests gets the earliest one; Other is the
                    // fallback.
                    if (OzF.P(column)) {
                        this.kinds[index] = OlF.up.uD.Decimal;
                    } else {
                        if (OzF.Y(column)) {
                            this.kinds[index] = OlF.up.uD.Money;
                        } else {
                            if (OzF.k(column)) {
                                this.kinds[index] = OlF.up.uD.Binary;
                            } else {
                                if (OzF.x(column)) {
                                    this.kinds[index] = OlF.up.uD.Parsed;
                                } else {
                                    if (OzF.R(column)) {
                                        this.kinds[index] = OlF.up.uD.Timestamp;
                                    } else {
                                        if (OzF.W(column)) {
                                            this.kinds[index] = OlF.up.uD.Date;
                                        } else {
                                            if (OzF.n(column)) {
                                                this.kinds[index] = OlF.up.uD.VarBinary;
                                            } else {
                                                this.kinds[index] = OlF.up.uD.Other;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The scale entry is 0 when the column lacks a "native scale" attribute and -1
                    // when it has one; Ge passes -1 on as the scale for Decimal columns.
                    if ((column.bb("native scale") == null)) {
                        scales[index] = 0;
                    } else {
                        scales[index] = -1;
                    }
                }
            }
            public TJz[] R() {
                TJz[] result = columnInfos;
                return result;
            }
            public OlF.up.uD[] t() {
                OlF.up.uD[] result = this.kinds;
                return result;
            }
            public int[] n() {
                int[] result = scales;
                return result;
            }
            public int u() {
                int result = ((columnInfos == null) ? 0 : columnInfos.Length);
                return result;
            }
        }
        /// <summary>
        /// Metadata of the result being read; k installs it, and QK moves nextColumns into it.
        /// </summary>
        private OlF.up columns;
        private short[] rowBufferMask;
        /// <summary>
        /// Metadata held for the following result by a until QK installs it.
        /// </summary>
        private OlF.up nextColumns;
        private short[] nextRowBufferMask;
        private OSA queryResult;
        private OGV context;
        private object[] currentRow;
        /// <summary>
        /// Set by u(status, ...) when the server finishes; WaitForRows then reports no more rows
        /// once the queue is empty.
        /// </summary>
        private bool fetchFinished;
        /// <summary>
        /// Set by j and cleared by WaitForRows, which then calls queryResult.Ay().
        /// </summary>
        private bool resultSetEnded;
        private int updateCount;
        /// <summary>
        /// Set when f(bool) sends a cancel, so u does not log the resulting interruption as
        /// unexpected.
        /// </summary>
        private bool canceled;
        private bool cancelRequested;
        private bool marked;
        /// <summary>
        /// Marks column metadata as provisional: M() treats it as absent, and a replaces it at once
        /// instead of queuing the new columns.
        /// </summary>
        public sealed class uL : OlF.up {
            internal uL(TJz[] columns) : base(columns) {
            }
        }
        public abstract bool Qr();
        protected internal abstract void vy();
        protected internal abstract YJS FC(YTX command, bool keepCursor, bool reset);
        protected internal abstract void Hp(bool succeeded);
        protected internal abstract YJS TS(bool keepCursor, bool reset);
        protected internal abstract void vX();
        protected internal abstract void HZ(bool value);
        protected internal abstract int Fm(string[] status, string message, bool flag);
        protected internal abstract int vT();
        protected internal abstract void DK(long[] values);
        protected internal abstract int[] vb();
        protected internal abstract bool vC();
        protected internal abstract bool vm();
        protected internal abstract string vU();
        protected internal abstract string vo();
        protected internal abstract int vS();
        /// <summary>
        /// Shared between the producer, I, and the readers, ReadRow and f; every access to it locks
        /// the queue itself.
        /// </summary>
        private readonly Queue<object[]> rows = new Queue<object[]>();
        /// <summary>
        /// Taken from the static counter and used only to label log messages.
        /// </summary>
        private int resultSetId = resultSetCounter++;
        protected internal OlF(OGV context) {
            this.context = context;
        }
        /// <summary>
        /// Trims leading and trailing characters other than digits, '+', '-', ',' and '.', then
        /// passes the start and exclusive end indexes to OKV.Y. For "$1,234.50 " start is 1 and end
        /// is 9; for empty text both are 0.
        /// </summary>
        private static string ExtractNumber(string text) {
            int position = 0;
            bool searching = true;
            while (searching && (position < text.Length)) {
                switch (text[position]) {
                case '+':
                case ',':
                case '-':
                case '.':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    searching = false;
                    break;
                default:
                    position++;
                    break;
                }
            }
            int start = position;
            position = text.Length - 1;
            searching = true;
            // The backward scan stops at index 0 without testing it, so end is never below 1 for
            // non-empty text.
            while (searching && (position > 0)) {
                switch (text[position]) {
                case '+':
                case ',':
                case '-':
                case '.':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    searching = false;
                    break;
                default:
                    position--;
                    break;
                }
            }
            int end = position + 1;
            string result = OKV.Y(text, start, end);
            return result;
        }
        /// <summary>
        /// Reads pairs of hex digits, after an optional "\x" prefix, into bytes; "\x0aff" gives
        /// {0x0A, 0xFF}. An odd digit count makes the last Substring call throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static byte[] DecodeHex(string text) {
            string hex;
            if (text.StartsWith("\\x")) {
                hex = OKV.u(text, 2);
            } else {
                hex = text;
            }
            int length = hex.Length;
            byte[] bytes = new byte[length / 2];
            int position = 0;
            while (position < length) {
                bytes[position / 2] = System.Convert.ToByte(hex.Substring(position, 2), 16);
                position += 2;
            }
            var result = bytes;
            return result;
        }
        private string FormatValue(object value) {
            // Formats with the context's Ay().O() provider, so the text of numbers and dates
            // follows that setting.
            string text = System.Convert.ToString(value, this.context.Ay().O());
            string result = text;
            return result;
        }
        private HX ParseTimestamp(string text, int scale, TJz column) {
            // Text containing " BC" after its first character yields a zero HX instead of being
            // parsed; other text is parsed by lK with type code 6 and the given scale.
            int eraIndex = text.IndexOf(" BC");
            HX result;
            if (eraIndex > 0) {
                result = new HX(0L);
            } else {
                result = (HX)context.AX().lK(text, 6, scale);
            }
            return result;
        }
        /// <summary>
        /// Used when Olc.K is set. Besides "BC" dates, it maps text beginning with "-" or "0000" to
        /// a zero HX.
        /// </summary>
        private HX ParseDateChecked(string text) {
            HX parsed, result;
            if (text.StartsWith("-") || text.StartsWith("0000")) {
                result = new HX(0L);
            } else {
                if (text.EndsWith("BC")) {
                    result = new HX(0L);
                } else {
                    parsed = (HX)context.AX().lK(text, 5, 0);
                    result = parsed;
                }
            }
            return result;
        }
        private HX ParseDate(string text) {
            HX parsed, result;
            if (text.EndsWith("BC")) {
                result = new HX(0L);
            } else {
                parsed = (HX)context.AX().lK(text, 5, 0);
                result = parsed;
            }
            return result;
        }
        /// <summary>
        /// Does not block: it checks the queue, handles a pending end of result set, then checks
        /// again, and passes the outcome to context.PR.
        /// </summary>
        private bool WaitForRows() {
            lock (this.rows) {
                if (this.rows.Count > 0) {
                    return this.context.PR(true);
                }
                if (this.fetchFinished) {
                    return this.context.PR(false);
                }
                // The end-of-result flag is cleared before queryResult.Ay() is called, so a
                // repeated call does not call Ay() again.
                if (this.resultSetEnded) {
                    this.resultSetEnded = false;
                    if (this.queryResult != null) {
                        this.queryResult.Ay();
                    }
                }
                if (this.rows.Count > 0) {
                    return this.context.PR(true);
                }
            }
            // A second locked check covers rows that arrived after the first lock was released.
            lock (this.rows) {
                if (this.rows.Count > 0) {
                    return this.context.PR(true);
                }
            }
            return this.context.PR(false);
        }
        private void CheckCanceled() {
            // Throws once for a pending cancel; the flag is reset first, so later calls go on.
            if (this.cancelRequested) {
                this.cancelRequested = false;
                throw new Exception("canceling statement due to user request");
            }
            // Reached only when nothing was pending; the flag is already false here.
            this.cancelRequested = false;
        }
        /// <summary>
        /// The vC() result tells P whether a cancel is outstanding; P then passes reset as false to
        /// TS and FC.
        /// </summary>
        private bool ResetCancel() {
            cancelRequested = false;
            bool result = vC();
            return result;
        }
        private void UpdateCancel() {
            // Runs in P's finally block, so the flag reflects vm() after every execution attempt,
            // including failed ones.
            cancelRequested = vm();
        }
        /// <summary>
        /// TS runs first; a YTO reply is processed through Ay(), and when its a() is true the
        /// caller skips the execute request.
        /// </summary>
        private bool ShouldExecute(bool keepCursor, bool reset) {
            YJS response = this.TS(keepCursor, reset);
            if (response is YTO) {
                YTc.n((OSi)response).Ay();
                if (((YTO)response).a()) {
                    return false;
                }
            }
            return true;
        }
        internal void f() {
            vX();
        }
        /// <summary>
        /// Clears any unfinished previous query first, then prepares, sends the execute and starts
        /// reading. Hp always runs and receives false when anything threw.
        /// </summary>
        internal void P(bool keepCursor) {
            this.f(false);
            bool succeeded = false;
            try {
                vy();
                bool pending = this.ResetCancel();
                // Reset before the request so WaitForRows does not report the previous result's
                // end for the new one.
                this.fetchFinished = false;
                if (this.ShouldExecute(keepCursor, !pending)) {
                    this.queryResult = YTc.n((OSi)this.FC(YTX.Execute, keepCursor, !pending));
                    this.queryResult.Ay();
                }
                succeeded = true;
            } finally {
                this.UpdateCancel();
                this.Hp(succeeded);
            }
        }
        protected internal OGV V() {
            OGV result = context;
            return result;
        }
        public virtual bool vw() {
            bool result = false;
            return result;
        }
        public void k() {
            HZ(false);
        }
        /// <summary>
        /// Moves to the next result when one is queued. A pending cancel throws first and leaves
        /// the queued columns in place.
        /// </summary>
        public bool QK() {
            if (this.nextColumns != null) {
                this.CheckCanceled();
                lock (this.rows) {
                    this.fetchFinished = false;
                    this.k(this.nextColumns, this.nextRowBufferMask);
                    // Clears the queued result: with null columns, a always takes its else branch
                    // and sets nextColumns and nextRowBufferMask to null.
                    this.a(null, null);
                }
                return true;
            }
            return false;
        }
        public bool JD() {
            bool result = false;
            return result;
        }
        /// <summary>
        /// peek leaves the row in the queue. A null entry in the queue reads as no row.
        /// </summary>
        private bool ReadRow(bool peek) {
            bool found;
            if (this.WaitForRows()) {
                lock (this.rows) {
                    this.currentRow = (peek ? this.rows.Peek() : this.rows.Dequeue());
                    found = this.currentRow != null;
                }
            } else {
                this.currentRow = null;
                found = false;
            }
            return found;
        }
        /// <summary>
        /// The cancel check runs after the read, so a pending cancel throws even when a row was
        /// found.
        /// </summary>
        protected internal virtual bool vN() {
            bool found = this.ReadRow(true);
            this.CheckCanceled();
            bool result = found;
            return result;
        }
        public virtual bool Jv() {
            bool found = this.ReadRow(false);
            this.CheckCanceled();
            bool result = found;
            return result;
        }
        /// <summary>
        /// Only direction -1 re-executes, keeping the cursor when the current query result's
        /// AX().AU().AH() is true; other directions only report whether rows are available.
        /// </summary>
        public bool FJ(int direction) {
            if (direction == -1) {
                bool keepCursor = this.queryResult != null && this.queryResult.AX().AU().AH();
                this.P(keepCursor);
            }
            bool available = this.WaitForRows();
            return available;
        }
        /// <summary>
        /// Ends the result set: drains the query, calls HZ(false) and context.eX(), then drops the
        /// current and buffered rows. A pending cancel throws last.
        /// </summary>
        public void JA() {
            this.f(false);
            this.k();
            this.context.eX();
            this.currentRow = null;
            this.rows.Clear();
            this.CheckCanceled();
        }
        public TJz[] Je() {
            TJz[] result = this.columns != null ? this.columns.R() : null;
            return result;
        }
        /// <summary>
        /// True only when real column metadata is installed, not null and not a provisional uL.
        /// </summary>
        protected internal bool M() {
            bool result = this.columns != null && !(this.columns is OlF.uL);
            return result;
        }
        public OlF.up.uD[] O() {
            OlF.up.uD[] result = this.columns != null ? this.columns.t() : null;
            return result;
        }
        public int[] u() {
            int[] result = this.columns != null ? this.columns.n() : null;
            return result;
        }
        /// <summary>
        /// Returns the raw cell without conversion; indexes outside 0 to Jp() - 1 give null.
        /// </summary>
        public object d(int index) {
            object result = index >= 0 && index < Jp() ? this.currentRow[index] : null;
            return result;
        }
        /// <summary>
        /// Converts the cell to the column's own type code W() through Ge.
        /// </summary>
        public object FF(int index) {
            object result = index >= 0 && index < Jp() ? Ge(index, Je()[index].W()) : null;
            return result;
        }
        /// <summary>
        /// Converts the current row's cell to targetType. Nulls, and the code -99, return the raw
        /// value. Otherwise the value is formatted to text, adjusted by the column kind, and handed
        /// to lK at the end.
        /// </summary>
        public object Ge(int index, int targetType) {
            if (this.currentRow == null || index < 0 || index >= this.Jp()) {
                return null;
            }
            object value = this.currentRow[index];
            if (value == null || targetType == -99) {
                return value;
            }
            TJz column = Je()[index];
            OlF.up.uD kind = O()[index];
            // When the requested type equals the column's type and the row buffer mask has a
            // non-zero entry for this index, the value is returned as stored.
            if (targetType == column.W()) {
                short[] mask = this.s();
                if (!(index >= mask.Length || mask[index] == 0)) {
                    return value;
                }
                if (targetType == 16) {
                    if (kind == OlF.up.uD.Parsed) {
                        return context.Pn(FormatValue(value));
                    }
                    return value;
                }
                // Type 23 assumes a string cell and drops trailing whitespace, so "abc  " becomes
                // "abc".
                if (targetType == 23) {
                    string text = (string)value;
                    return text.TrimEnd();
                }
            }
            int scale = column.O();
            string converted = FormatValue(value);
            if (converted == null) {
                return null;
            }
            if (kind == OlF.up.uD.Decimal) {
                // A column with a "native scale" attribute converts with scale -1 instead of the
                // column's O().
                if (this.u()[index] == -1) {
                    scale = -1;
                }
            } else if (kind == OlF.up.uD.Binary || kind == OlF.up.uD.VarBinary) {
                // Binary cells arrive as hex text; type 1 gets the bytes, and any other type gets
                // iF's rendering of them.
                byte[] bytes = DecodeHex(converted);
                if (targetType == 1) {
                    return bytes;
                }
                converted = context.AX().iF(bytes);
            } else if (kind == OlF.up.uD.Parsed) {
                return context.Pn(converted);
            } else if (kind == OlF.up.uD.Money) {
                // Money text keeps only its numeric core, as ExtractNumber trims it, before
                // conversion.
                converted = ExtractNumber(converted);
            } else if (targetType != 16) {
                // Timestamps and dates are parsed into HX and returned directly for types 6 and 5
                // respectively; for other targets they are formatted back to text for lK.
                if (kind == OlF.up.uD.Timestamp) {
                    HX timestamp = ParseTimestamp(converted, scale, column);
                    if (targetType == 6) {
                        return timestamp;
                    }
                    converted = FormatValue(timestamp);
                } else if (kind == OlF.up.uD.Date) {
                    HX date = (Olc.K ? ParseDateChecked(converted) : ParseDate(converted));
                    if (targetType == 5) {
                        return date;
                    }
                    converted = FormatValue(date);
                }
            } else if (kind == OlF.up.uD.Timestamp) {
                HX timestamp = ParseTimestamp(converted, scale, column);
                return context.AX().iF(timestamp);
            }
            return context.AX().lK(converted, targetType, scale);
        }
        public int Jp() {
            int result = this.columns == null ? 0 : this.columns.u();
            return result;
        }
        public int JZ() {
            int result = this.updateCount;
            return result;
        }
        public void FQ(SA value) {
        }
        /// <summary>
        /// Logs the mask only when YTc.K is set, as, for example, "ResultSet #3, binary row buffer
        /// mask: 0, 1" after the prefix.
        /// </summary>
        public void O(short[] mask, string prefix) {
            if (YTc.K && mask != null) {
                var message = new OKc(prefix).NH("ResultSet #").NH(this.resultSetId).NH(", binary row buffer mask: ");
                for (int i = (0); i < mask.Length; i++) {
                    if (i > 0) {
                        message.NH(", ");
                    }
                    message.NH(mask[i]);
                }
                YTc.n(6, context, message.ToString());
            }
        }
        public virtual void k(OlF.up columns, short[] mask) {
            this.columns = columns;
            rowBufferMask = mask;
            O(mask, "");
        }
        /// <summary>
        /// With provisional uL metadata in place, new columns replace it at once and false is
        /// returned. Otherwise they are queued for QK and true is returned.
        /// </summary>
        public bool a(OlF.up columns, short[] mask) {
            bool result;
            if (columns != null && (this.columns is OlF.uL)) {
                k(columns, mask);
                a(null, null);
                result = false;
            } else {
                O(mask, "(for next result) ");
                nextColumns = columns;
                nextRowBufferMask = mask;
                result = true;
            }
            return result;
        }
        public short[] s() {
            short[] result = rowBufferMask;
            return result;
        }
        /// <summary>
        /// Producer side: a row whose length differs from the column count is logged and dropped.
        /// Columns must be installed before the first row arrives.
        /// </summary>
        public void I(object[] row) {
            lock (this.rows) {
                if (this.columns.u() != row.Length) {
                    context.x(4, (Kr)KE.l, "Accepted row size is different than expected size.", new object[] {});
                    return;
                }
                this.rows.Enqueue(row);
                YTc.q(this.rows);
            }
        }
        public void u(string status, string message, bool interrupted) {
            // Only the first call after a reset acts, so updateCount comes from the first
            // completion report.
            if (fetchFinished) {
                return;
            }
            lock (this.rows) {
                fetchFinished = true;
                try {
                    // The marked flag set by z is passed to Fm along with the status text split by
                    // cJ.vR on spaces.
                    this.updateCount = this.Fm(cJ.vR(status, ' '), message, this.Ht());
                } finally {
                    YTc.q(this.rows);
                }
            }
            // An interruption is logged as unexpected unless f(bool) had sent a cancel; either way
            // the canceled flag is cleared.
            if (interrupted) {
                if (!canceled) {
                    YTc.n(6, context, "Unexpected query interruption !!!");
                }
                canceled = false;
            }
        }
        public void V(long[] values) {
            DK(values);
        }
        public int[] I() {
            int[] result = vb();
            return result;
        }
        /// <summary>
        /// Marks the end of the current result once and takes updateCount from vT(). Without real
        /// column metadata, fetchFinished is cleared so reading can continue.
        /// </summary>
        public void j() {
            if (this.resultSetEnded) {
                return;
            }
            lock (this.rows) {
                this.updateCount = this.vT();
                resultSetEnded = true;
                if (!M()) {
                    fetchFinished = false;
                }
            }
        }
        /// <summary>
        /// Finishes an unread query before the next use: it reads or cancels the remaining rows,
        /// then calls vX and drops queryResult. It does nothing unless context.AA().x() is true and
        /// a query result exists.
        /// </summary>
        public void f(bool forceCancel) {
            canceled = false;
            if (!context.AA().x()) {
                return;
            }
            if (queryResult == null) {
                return;
            }
            int discarded = 0;
            bool fetched = false, cleared = false, canceledQuery = false;
            try {
                // Forced cancel is honoured only for OlS instances.
                forceCancel = forceCancel && this is OlS;
                // This probe consumes a row. When no row is available and there is no forced
                // cancel, it returns and queryResult is kept.
                if (!forceCancel && !this.ReadRow(false)) {
                    return;
                }
                fetched = true;
                lock (this.rows) {
                    // A finished fetch only drops buffered rows, and queryResult is left set on
                    // this path.
                    if (this.fetchFinished) {
                        discarded = this.rows.Count;
                        this.rows.Clear();
                        return;
                    }
                }
                cleared = true;
                if (forceCancel || context.eA()) {
                    YTc.t(2, context, "Canceling query: {0}", this is OlS ? (object)((OlS)this).x() : null);
                    // The cancel request goes out only while rows are still coming; buffered rows
                    // are dropped either way, and reading continues until the result's end.
                    lock (this.rows) {
                        if (!this.fetchFinished) {
                            context.Y(queryResult.AX());
                            canceled = true;
                            canceledQuery = true;
                        }
                        discarded = this.rows.Count;
                        this.rows.Clear();
                    }
                    while (this.context.AA().x() && this.ReadRow(false) && !resultSetEnded) {
                        discarded++;
                    }
                    queryResult.AX().AC();
                    if (YTc.K) {
                        YTc.n(6, context, "Sync cancel query.");
                    }
                }
                while (context.AA().x() && ReadRow(false)) {
                    discarded++;
                }
                f();
                queryResult = null;
            }
            catch (Exception ex) {
                YTc.t(2, context, "Cleaning error: {0}", ex.Message);
            }
            finally {
                // Logs how many rows were thrown away and whether that happened with a cancel,
                // without one, or before the query was cleared.
                if (fetched && (discarded > 0)) {
                    YTc.t(2, context, "{0} fetched rows {1}.", discarded, cleared ? (canceledQuery ? "discarded with canceling" : "discarded") : "ignored");
                }
            }
        }
        public void z() {
            this.marked = true;
        }
        public bool Ht() {
            bool result = this.marked;
            return result;
        }
        /// <summary>
        /// pending selects the provisional uL variant, which a later a call replaces directly.
        /// </summary>
        public static OlF.up s(TJz[] columns, bool pending) {
            OlF.up result = (pending ? new OlF.uL(columns) : new OlF.up(columns));
            return result;
        }
        private static int resultSetCounter = 0;
        private static OHb eraDateFormat = new OHb("yyyy-MM-dd GG");
        private static OHb dateFormat = new OHb("yyyy-MM-dd");
    }
}

/*
 * Holds per-sheet cells with formulas, compiles their formula text only when asked, and
 * recalculates them through a shared dirty list. SheetPartition stores one sheet's CellRecord
 * objects under keys packed from row and column. Each CellRecord keeps its compiled expression,
 * any text still waiting to be compiled, cached texts, its last result and a State byte. Assigning
 * an expression or changing a result puts cells on the engine's dirtyCells list, and RecalcDirty
 * evaluates that list in order, so newly dirtied dependents are handled in the same pass. Row and
 * column edits collect the affected cells, detach them, rebind cloned and re-resolved expressions
 * (named and chart references too), and then rebuild the partition key map.
 */
namespace App.Failures {
    internal class FormulaEngine {
        private FormulaParser parser;
        /// <summary>
        /// Stored by SetError; RecalcDirty reads it whenever a cell evaluates to Sentinel.J and
        /// either throws or logs, depending on StrictErrors.
        /// </summary>
        private FormulaException pendingError;
        /// <summary>
        /// Set by each row or column insert/delete before rebinding, and returned unchanged by
        /// GetPendingChange until the next such edit.
        /// </summary>
        private CellRange lastChange;     /* Last operation. */
        public DiagnosticsHost Diagnostics;       /* Used to handle errors. */
        public DependencyRegistry Cells;
        public SheetHost Host;
        /// <summary>
        /// CellRecord reads and writes this list directly, from SetCachedValue, AssignValue and the
        /// partition delete methods. The loop in RecalcDirty also picks up entries appended while
        /// it is running.
        /// </summary>
        private ObjectList dirtyCells;     /* Cells awaiting recalculation. */
        /// <summary>
        /// Filled by AssignValue when the assigned expression is a volatile FunctionCallNode. A
        /// non-full RecalcDirty re-dirties every cell on this list.
        /// </summary>
        private ObjectList volatileCells;     /* Cells holding volatile functions. */
        /// <summary>
        /// Scratch list that the structural edits fill (CollectDependents, CollectFormulaCells,
        /// RebindFormulas) and that RebindFormulas empties after rebinding.
        /// </summary>
        private ObjectList pendingCells;
        /// <summary>
        /// One SheetPartition per sheet index, created on demand by GetOrCreateCell. Lookups scan
        /// it in order and stop at the first matching SheetIndex.
        /// </summary>
        private ObjectList partitions;
        /// <summary>
        /// Keys are upper-cased names, qualified as SHEET!NAME when DefineName resolves a scope to
        /// a sheet name; every value stored here is a ReferenceNode.
        /// </summary>
        private CommentMap<string, ExpressionNode> names;
        /// <summary>
        /// Keyed "chartkey" plus the count at insertion time; this map is created by Reset, not by
        /// the constructor.
        /// </summary>
        private CommentMap<string, ExpressionNode> charts;
        public bool IsSuspended = false;
        /// <summary>
        /// Selects which text form is produced: GetText returns the display text when this is true
        /// and the formatted text when it is false. Several methods clear it temporarily and then
        /// restore the saved value.
        /// </summary>
        public bool IsEvaluating = false;
        /// <summary>
        /// When false, parse and evaluation errors are thrown as ProcessingException 508; when
        /// true, they are logged through Diagnostics and processing goes on.
        /// </summary>
        public bool StrictErrors = false;
        public bool IsInitialized = false;
        public bool IsClean = false;
        public bool RecalcOnInit = false;
        /// <summary>
        /// When true, SetCellText, RemoveCell and each row/column edit end with a non-full
        /// RecalcDirty.
        /// </summary>
        public bool AutoCalculate = false;
        /// <summary>
        /// Checked inside the compile and recalc loops; RecalcDirty clears it in its finally block,
        /// so a cancel affects only the pass that is running.
        /// </summary>
        public bool IsCancelled = false;
        public bool IsLocked = false;
        /// <summary>
        /// Set to 3 for the duration of RecalcDirty and back to 0 in its finally block.
        /// </summary>
        public int EvalPhase = 0;
        public string ListSeparator = ",";

        /// <summary>
        /// Creates every working collection except charts, which stays unset until Reset creates
        /// it.
        /// </summary>
        public FormulaEngine(SheetHost host) {
            Host = host;
            Diagnostics = new DiagnosticsHost();
            Cells = new DependencyRegistry();
            parser = new FormulaParser(this);
            dirtyCells = new ObjectList();
            volatileCells = new ObjectList();
            pendingCells = new ObjectList();
            this.partitions = new ObjectList();
            names = new CommentMap<string, ExpressionNode>();
        }

        /// <summary>
        /// Runs a recalculation pass. A full pass marks every formula cell dirty; a partial pass
        /// adds only the volatile cells to whatever is already dirty. It compiles pending formula
        /// text first if the engine is not initialized, then evaluates each dirty cell. The dirty
        /// list is cleared only when the pass finishes without being cancelled, so a cancelled pass
        /// leaves its remaining work queued.
        /// </summary>
        public void RecalcDirty(bool full) {
            EvalPhase = 3;
            try {
                // Clearing IsClean here stops PrepareCalculation from taking its early return that
                // only clears the dirty list, so a full pass always compiles when it is not yet
                // initialized.
                if (full) {
                    this.IsClean = false;
                }

                // Compiling through PrepareCalculation assigns expressions, which pushes the
                // compiled cells onto dirtyCells before the evaluation loop below starts.
                if (!IsInitialized) {
                    PrepareCalculation(RecalcOnInit);
                }

                if (full) {
                    for (int i = 0; i < this.partitions.O(); i++) {
                        SheetPartition partition = (SheetPartition)this.partitions.a(i);

                        if (partition == null) {
                            continue;
                        }

                        foreach (CellRecord cell in partition.Cells.q()) {
                            if (IsCancelled) {
                                break;
                            }

                            // State 1 marks the cell for evaluation; cells already on the list
                            // keep their current state and are not added twice.
                            if (cell.HasFormula() && !dirtyCells.Contains(cell)) {
                                cell.State = 1;
                                dirtyCells.Add(cell);
                            }
                        }
                    }
                } else {
                    for (int i = 0; i < volatileCells.O(); i++) {
                        if (IsCancelled) {
                            break;
                        }
                        CellRecord cell = (CellRecord)volatileCells.a(i);

                        if (!dirtyCells.Contains(cell)) {
                            cell.State = 1;
                            dirtyCells.e(cell);
                        }
                    }
                }

                // The bound is re-read on every iteration, so dependents that SetCachedValue
                // appends during evaluation are evaluated in this same pass. For example, if A1
                // changes and B1 depends on it, B1 is appended and then reached later in the loop.
                for (int i = 0; i < dirtyCells.O(); i++) {
                    if (IsCancelled) {
                        break;
                    }
                    CellRecord cell = (CellRecord)dirtyCells.a(i);

                    // State 0 means the cell was already evaluated, for example when it was pulled
                    // in as a precedent of an earlier cell during this pass, so it is skipped.
                    if (cell.State == 0) {
                        continue;
                    }
                    object result = cell.Evaluate();

                    // A Sentinel.J result together with a stored error aborts the pass in
                    // non-strict mode; the finally block still resets IsCancelled and EvalPhase.
                    if (result == (object)Sentinel.J && pendingError != null && !StrictErrors) {
                        throw new ProcessingException(508, pendingError.g());
                    }

                    if (result == (object)Sentinel.J && pendingError != null && StrictErrors) {
                        Diagnostics.x().Xo(pendingError.q(), pendingError.g());
                    }
                }

                // The queue is emptied and the engine marked clean only when every entry has been
                // visited.
                if (!IsCancelled) {
                    dirtyCells.Clear();
                    this.IsClean = true;
                }
            } finally {
                IsCancelled = false;
                EvalPhase = 0;
            }
        }

        /// <summary>
        /// The error is only stored here; RecalcDirty acts on it the next time a cell returns
        /// Sentinel.J.
        /// </summary>
        public void SetError(FormulaException error) {
            pendingError = error;
        }

        /// <summary>
        /// Empties every registry and list and creates the chart map if it does not exist yet, so
        /// after Reset AddChart and GetChartFormula have a map to work with.
        /// </summary>
        public void Reset() {
            Cells.Clear();
            parser.Reset();
            dirtyCells.Clear();
            volatileCells.Clear();
            pendingCells.Clear();
            this.partitions.Clear();
            names.V();

            if (charts == null) {
                charts = new CommentMap<string, ExpressionNode>();
            } else {
                charts.V();
            }
        }

        public void ParseSource(FormulaSource source) {
            parser.SetOutput(source);
        }

        public DiagnosticsHost GetDiagnostics() {
            return Diagnostics;
        }

        public CellRange GetPendingChange() {
            return lastChange;
        }

        /// <summary>
        /// Resolves a defined name by trying the workbook-level key first and then the
        /// sheet-qualified key. For example, "Rate" on a sheet named Sheet1 tries "RATE" and then
        /// "SHEET1!RATE". Null or empty input returns null.
        /// </summary>
        public ExpressionNode FindName(string name, int sheet) {
            if (name == null || name.Equals("")) {
                return null;
            }
            string key = name.ToUpper();

            if (names.q(key)) {
                return names.b(key);
            }
            // The qualified lookup is tried only when StringUtil2.TU does not hold for the sheet
            // string that Host.HHC returns.
            string sheetName = Host.HHC(sheet);

            if (!StringUtil2.TU(sheetName)) {
                key = (sheetName + "!" + name).ToUpper();

                if (names.q(key)) {
                    return names.b(key);
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the partition for the sheet and delegates to its FindCell. When create is false
        /// and the sheet has no partition, it returns null without allocating anything. When create
        /// is true, a new partition is appended to partitions first.
        /// </summary>
        public CellRecord GetOrCreateCell(int sheet, int row, int column, bool create) {
            for (int i = 0; i < this.partitions.O(); i++) {
                SheetPartition partition = (SheetPartition)this.partitions.a(i);

                if (partition.SheetIndex == sheet) {
                    return partition.FindCell(row, column, create);
                }
            }

            if (!create) {
                return null;
            }
            SheetPartition created = new SheetPartition(sheet, this);
            this.partitions.Add(created);
            return created.FindCell(row, column, create);
        }

        /// <summary>
        /// Read-only lookup: passing false means no cell or partition is created. The text form
        /// depends on IsEvaluating, and GetText compiles pending text first.
        /// </summary>
        public string GetCellDisplay(int sheet, int row, int column) {
            CellRecord cell = GetOrCreateCell(sheet, row, column, false);
            return cell == null ? null : cell.GetText();
        }

        /// <summary>
        /// Returns null for a missing cell and for a cell with no compiled expression; otherwise it
        /// returns the formatted text form.
        /// </summary>
        public string GetCellText(int sheet, int row, int column) {
            CellRecord cell = GetOrCreateCell(sheet, row, column, false);
            return cell == null || !cell.HasFormula() ? null : cell.GetFormattedText();
        }

        public ExpressionNode GetCellValue(int sheet, int row, int column) {
            CellRecord cell = GetOrCreateCell(sheet, row, column, false);
            return cell == null ? null : cell.GetValue();
        }

        /// <summary>
        /// Collects the defined names whose referenced expression is a ReferenceNode into three
        /// caller-supplied lists, with IsEvaluating cleared so that ToText produces the formatted
        /// form. Names with error references are added only when includeInvalid is set, and
        /// referencesOnly keeps only range and cell references.
        /// </summary>
        public void CollectNames(ObjectList nameList, ObjectList formulaList, ObjectList addressList, bool includeInvalid, bool referencesOnly) {
            bool saved = IsEvaluating;
            IsEvaluating = false;

            foreach (string key in names.F()) {
                ExpressionNode node = names.b(key);

                if (!(node is ReferenceNode)) {
                    continue;
                }
                ReferenceNode reference = (ReferenceNode)node;

                // An error can sit on the name node itself or on what it references; either case
                // counts as invalid and is never emitted through the normal branch below.
                if (reference == ExpressionNode.ErrorReference || reference.GetReferenced() == ExpressionNode.ErrorReference || reference.GetReferenced() is ErrorNode) {
                    if (includeInvalid) {
                        nameList.Add(reference.GetReferenceText());
                        formulaList.Add(reference.GetSheet());
                        addressList.e(reference.GetAddress());
                    }
                    continue;
                }

                if (referencesOnly && !(reference.GetReferenced() is RangeReference || reference.GetReferenced() is CellReference)) {
                    continue;
                }
                string nameText = reference.ToText(0, 0, 0);
                string formula = reference.GetReferenced().ToText(0, 0, 0);

                // Entries whose text is rejected by StringUtil2.TU, or whose formula contains the
                // text of Sentinel.y, are dropped.
                if (!StringUtil2.TU(nameText) && !StringUtil2.TU(formula) && !formula.Contains(Sentinel.y.x())) {
                    nameList.e(nameText);
                    formulaList.e(formula);
                    addressList.e(reference.GetAddress());
                }
            }
            IsEvaluating = saved;
        }

        public int GetNameCount() {
            return names.M();
        }

        /// <summary>
        /// Returns the formula text behind a defined name, rendered in formatted form. The name is
        /// upper-cased but not sheet-qualified, so a sheet-scoped name must be passed already as
        /// SHEET!NAME. It returns "" for empty input, an unknown key or an error reference.
        /// </summary>
        public string GetNameFormula(string name) {
            if (name == null || name.Equals("")) {
                return "";
            }
            name = name.ToUpper();
            bool saved = IsEvaluating;
            IsEvaluating = false;
            string formula = "";

            if (names.q(name)) {
                ExpressionNode node = names.b(name);

                if (node is ReferenceNode) {
                    ReferenceNode reference = (ReferenceNode)node;

                    if (reference != ExpressionNode.ErrorReference && reference.GetReferenced() != ExpressionNode.ErrorReference) {
                        formula = reference.GetReferenced().ToText(0, 0, 0);
                    }
                }
            }
            IsEvaluating = saved;
            return formula;
        }

        /// <summary>
        /// Works like GetNameFormula but against the chart map, and the key is used exactly as
        /// given, with no upper-casing.
        /// </summary>
        public string GetChartFormula(string key) {
            if (key == null || key.Equals("")) {
                return "";
            }
            bool saved = IsEvaluating;
            IsEvaluating = false;
            string formula = "";

            if (charts.q(key)) {
                ExpressionNode node = charts.b(key);

                if (node is ReferenceNode) {
                    ReferenceNode reference = (ReferenceNode)node;

                    if (reference != ExpressionNode.ErrorReference && reference.GetReferenced() != ExpressionNode.ErrorReference) {
                        formula = reference.GetReferenced().ToText(0, 0, 0);
                    }
                }
            }
            IsEvaluating = saved;
            return formula;
        }

        /// <summary>
        /// Stores the text as pending on the cell (created if needed); it is compiled later, by
        /// PrepareCalculation or by GetText or GetValue. With AutoCalculate on, the recalc that
        /// follows compiles it because SetFormulaText cleared IsInitialized.
        /// </summary>
        public void SetCellText(int sheet, int row, int column, string text) {
            CellRecord cell = GetOrCreateCell(sheet, row, column, true);
            cell.SetFormulaText(text);

            if (AutoCalculate) {
                RecalcDirty(false);
            }
        }

        /// <summary>
        /// Sets the pending and formatted text together, so the later Compile parses it with
        /// IsEvaluating cleared; no recalculation is triggered here.
        /// </summary>
        public void SetCellLiteral(int sheet, int row, int column, string text) {
            CellRecord cell = GetOrCreateCell(sheet, row, column, true);
            cell.SetLiteralText(text);
        }

        /// <summary>
        /// Replaces the cell's expression directly, bypassing parsing; AssignValue marks the cell
        /// dirty unless the value is null or ErrorReference.
        /// </summary>
        public void SetCellValue(int sheet, int row, int column, ExpressionNode value) {
            CellRecord cell = GetOrCreateCell(sheet, row, column, true);
            cell.AssignValue(value);
        }

        /// <summary>
        /// The key is the upper-cased name, or SHEET!NAME when the scope resolves to a non-empty
        /// sheet name. For example, a scope that maps to Sheet2 stores "Total" as "SHEET2!TOTAL".
        /// The entry starts with CircularMarker as its referenced node and keeps the formula text
        /// and scope.
        /// </summary>
        public void DefineName(string name, string formula, bool hidden, string scope) {
            string key = name.ToUpper();

            if (!StringUtil2.TU(scope)) {
                string sheetName = Host.HHf(CellUtil.U(scope, 0));

                if (!StringUtil2.TU(sheetName)) {
                    key = (sheetName + "!" + name).ToUpper();
                }
            }
            names.w(key, new ReferenceNode(name, ExpressionNode.CircularMarker, this, formula, scope));
        }

        /// <summary>
        /// Parses the formula against sheet 0 and stores it under a generated key. With two charts
        /// already stored, the key is "chartkey2". The key is returned even when parsing fails and
        /// nothing was stored, and the failure is only logged.
        /// </summary>
        public string AddChart(string formula) {
            int count = charts.M();
            string key = "chartkey" + count;
            bool saved = IsEvaluating;
            IsEvaluating = false;

            try {
                // IsEvaluating is cleared only while parsing; it is restored on both the success
                // path and the catch path.
                ExpressionNode node = ParseFormula(formula, 0);
                IsEvaluating = saved;

                if (node == ExpressionNode.ErrorReference) {
                    throw new FormulaException(508, "Unable to parse the reference or formula defined in chart {" + formula + "}.");
                }
                // The parsed node is reset before it is stored under its key.
                node.Reset();
                charts.w(key, new ReferenceNode(key, node, this));
            } catch (FormulaException ex) {
                IsEvaluating = saved;
                Diagnostics.x().Xo(ex.q(), ex.g());
            }
            return key;
        }

        /// <summary>
        /// Removes only an exact upper-cased key; a sheet-scoped name must be passed as SHEET!NAME.
        /// </summary>
        public void RemoveName(string name) {
            string key = name.ToUpper();

            if (names.q(key)) {
                names.g(key);
            }
        }

        public void SetConfig(ConfigRecord config) {
            Diagnostics.x(config);
        }

        /// <summary>
        /// Deletes a cell. Its listed dependents and any cells the registry reports as affected at
        /// that address are queued for recalculation, and the cell is dropped from its partition,
        /// the dirty and volatile lists and the registry. The registry lookup runs even when no
        /// cell existed at the address.
        /// </summary>
        public void RemoveCell(int sheet, int row, int column, object tag) {
            SheetPartition partition = FindPartition(sheet);

            if (partition != null) {
                CellRecord cell = partition.FindCell(row, column, false);

                // Dependents are dirtied before removal, while the cell's dependents list is still
                // reachable.
                if (cell != null && cell.dependents != null) {
                    for (int i = 0; i < cell.dependents.Count; i++) {
                        CellRecord dependent = (CellRecord)cell.dependents[i];
                        dependent.State = 1;

                        if (!dirtyCells.Contains(dependent)) {
                            dirtyCells.e(dependent);
                        }
                    }
                }

                if (cell != null) {
                    partition.TryRemoveCell(row, column);
                    dirtyCells.Remove(cell);
                    volatileCells.Remove(cell);
                    Cells.Remove(cell);
                }
            }
            CellList<CellRecord> affected = Cells.FindAffected(sheet, row, column);

            if (affected != null) {
                for (int i = 0; i < affected.Count; i++) {
                    CellRecord dependent = affected[i];
                    dependent.State = 1;

                    if (!dirtyCells.Contains(dependent)) {
                        dirtyCells.e(dependent);
                    }
                }
            }

            if (AutoCalculate) {
                RecalcDirty(false);
            }
        }

        /// <summary>
        /// Each row/column edit follows the same order. First it makes sure formulas are compiled.
        /// Then it gathers the cells that must be rebound into pendingCells, records lastChange,
        /// detaches cells from the registry and their expressions, rebinds cloned and resolved
        /// expressions, and finally rebuilds the partition's key map. A count of zero or less does
        /// nothing.
        /// </summary>
        public void InsertRows(int sheet, int start, int count) {
            if (count > 0) {
                if (!IsInitialized) {
                    // Forced compilation means every cell has an expression to clone and resolve
                    // before positions move.
                    PrepareCalculation(true);
                }
                CollectDependents(sheet, -1, start);
                CollectFormulaCells(sheet, -1, start + count);
                lastChange = new CellRange(sheet, 1, start, count);
                DetachFrom(sheet, -1, start);
                // Rebinding runs before the key map is rebuilt below.
                RebindFormulas();
                SheetPartition partition = FindPartition(sheet);

                if (partition != null) {
                    partition.DeleteColumns(start, count);
                }

                if (AutoCalculate) {
                    RecalcDirty(false);
                }
            }
        }

        /// <summary>
        /// Same order of steps as the other row/column edits, with its own region arguments and
        /// lastChange kind.
        /// </summary>
        public void InsertColumns(int sheet, int start, int count) {
            if (count > 0) {
                if (!IsInitialized) {
                    PrepareCalculation(true);
                }
                CollectDependents(sheet, -1, start);
                CollectFormulaCells(sheet, -1, start);
                lastChange = new CellRange(sheet, 2, start, count);
                DetachFrom(sheet, -1, start);
                RebindFormulas();
                SheetPartition partition = FindPartition(sheet);

                if (partition != null) {
                    partition.ShiftColumns(start, count);
                }

                if (AutoCalculate) {
                    RecalcDirty(false);
                }
            }
        }

        /// <summary>
        /// Same order of steps as the other row/column edits; here the region starts at start on
        /// the first axis.
        /// </summary>
        public void DeleteColumns(int sheet, int start, int count) {
            if (count > 0) {
                if (!IsInitialized) {
                    PrepareCalculation(true);
                }
                CollectDependents(sheet, start, -1);
                CollectFormulaCells(sheet, start + count, -1);
                lastChange = new CellRange(sheet, 4, start, count);
                DetachFrom(sheet, start, -1);
                RebindFormulas();
                SheetPartition partition = FindPartition(sheet);

                if (partition != null) {
                    partition.DeleteRows(start, count);
                }

                if (AutoCalculate) {
                    RecalcDirty(false);
                }
            }
        }

        /// <summary>
        /// Same order of steps as the other row/column edits, with start passed on the row axis.
        /// </summary>
        public void DeleteRows(int sheet, int start, int count) {
            if (count > 0) {
                if (!IsInitialized) {
                    PrepareCalculation(true);
                }
                CollectDependents(sheet, start, -1);
                CollectFormulaCells(sheet, start, -1);
                lastChange = new CellRange(sheet, 3, start, count);
                DetachFrom(sheet, start, -1);
                RebindFormulas();
                SheetPartition partition = FindPartition(sheet);

                if (partition != null) {
                    partition.ShiftRows(start, count);
                }

                if (AutoCalculate) {
                    RecalcDirty(false);
                }
            }
        }

        /// <summary>
        /// Drops the partition only; the registry and the dirty and volatile lists keep any
        /// references to its cells.
        /// </summary>
        public void RemovePartition(int sheet) {
            SheetPartition partition = FindPartition(sheet);

            if (partition != null) {
                this.partitions.Remove(partition);
            }
        }

        /// <summary>
        /// Compiles every cell's pending formula text. When not forced and the engine is already
        /// clean, it just empties the dirty list and compiles nothing.
        /// </summary>
        public void PrepareCalculation(bool force) {
            if (!force && this.IsClean) {
                dirtyCells.Clear();
                return;
            }

            for (int i = 0; i < this.partitions.O(); i++) {
                SheetPartition partition = (SheetPartition)this.partitions.a(i);

                if (partition == null) {
                    continue;
                }
                // The cells are copied first and compiled from the copy, so enumeration of the
                // partition map is finished before any Compile call runs.
                ObjectList snapshot = new ObjectList();

                foreach (CellRecord cell in partition.Cells.q()) {
                    snapshot.Add(cell);
                }

                for (int j = 0; j < snapshot.O(); j++) {
                    CellRecord cell = (CellRecord)snapshot.a(j);

                    if (IsCancelled) {
                        break;
                    }
                    cell.Compile();
                }
            }

            // Reached while clean only on a forced pass; the dirty entries that compiling added
            // through AssignValue are then discarded.
            if (this.IsClean) {
                dirtyCells.Clear();
            }

            // A cancelled compile leaves IsInitialized false, so the next RecalcDirty compiles
            // again.
            if (!IsCancelled) {
                IsInitialized = true;
            }
        }

        public ExpressionNode ParseFormula(string formula, int sheet) {
            return parser.Parse(sheet, 0, 0, formula);
        }

        /// <summary>
        /// Moves the dirty cells into pendingCells (without duplicates) and re-resolves each
        /// pending cell's expression; AssignValue queues those cells as dirty again for the next
        /// recalc. It then re-resolves every named and chart reference against position 0,0,0.
        /// </summary>
        private void RebindFormulas() {
            for (int i = 0; i < dirtyCells.O(); i++) {
                CellRecord cell = (CellRecord)dirtyCells.a(i);

                if (!pendingCells.Contains(cell)) {
                    pendingCells.e(cell);
                }
            }
            dirtyCells.Clear();

            // RebindValue does not add to pendingCells, so the bound stays fixed during this loop.
            for (int i = 0; i < pendingCells.O(); i++) {
                ((CellRecord)pendingCells.a(i)).RebindValue();
            }
            pendingCells.Clear();

            // Each entry is cloned before Resolve; if any step throws, the exception is swallowed
            // and that entry keeps its previous reference, while the other entries are still
            // processed.
            foreach (ExpressionNode node in names.q()) {
                try {
                    ExpressionNode referenced = ((ReferenceNode)node).GetReferenced();
                    referenced = (ExpressionNode)referenced.Clone();
                    referenced = referenced.Resolve(0, 0, 0);
                    ((ReferenceNode)node).SetReferenced(referenced);
                } catch (System.Exception) {
                }
            }

            foreach (ExpressionNode node in charts.q()) {
                try {
                    ExpressionNode referenced = ((ReferenceNode)node).GetReferenced();
                    referenced = (ExpressionNode)referenced.Clone();
                    referenced = referenced.Resolve(0, 0, 0);
                    ((ReferenceNode)node).SetReferenced(referenced);
                } catch (System.Exception) {
                }
            }
        }

        /// <summary>
        /// A negative row or column is clamped to 0, which lifts the limit on that axis. For
        /// example, (sheet, 4, -1) takes every cell in row 4 or below, in any column. Matching
        /// cells leave the registry and detach from their expressions.
        /// </summary>
        private void DetachFrom(int sheet, int row, int column) {
            row = row < 0 ? 0 : row;
            column = column < 0 ? 0 : column;
            SheetPartition partition = FindPartition(sheet);

            if (partition != null) {
                foreach (CellRecord cell in partition.Cells.q()) {
                    if (cell.Row < row || cell.Column < column) {
                        continue;
                    }
                    Cells.Remove(cell);
                    cell.Detach();
                }
            }
        }

        /// <summary>
        /// Queues the dependents of every cell in the region, plus each cell yielded from the
        /// registry's handlers, into pendingCells without duplicates. The region uses the same
        /// clamping as DetachFrom.
        /// </summary>
        private void CollectDependents(int sheet, int row, int column) {
            row = row < 0 ? 0 : row;
            column = column < 0 ? 0 : column;
            SheetPartition partition = FindPartition(sheet);

            if (partition != null) {
                foreach (CellRecord cell in partition.Cells.q()) {
                    if (cell.Row < row || cell.Column < column) {
                        continue;
                    }

                    if (cell.dependents == null) {
                        continue;
                    }

                    for (int i = 0; i < cell.dependents.O(); i++) {
                        if (!pendingCells.Contains(cell.dependents.a(i))) {
                            pendingCells.e(cell.dependents.a(i));
                        }
                    }
                }
            }
            CellEnumerator handlers = Cells.GetHandlers().F();

            while (handlers.Zm()) {
                CellRecord cell = (CellRecord)handlers.BZ();

                if (!pendingCells.Contains(cell)) {
                    pendingCells.Add(cell);
                }
            }
        }

        /// <summary>
        /// Removes every cell in the region from the registry and queues those that have a compiled
        /// expression for rebinding.
        /// </summary>
        private void CollectFormulaCells(int sheet, int row, int column) {
            row = row < 0 ? 0 : row;
            column = column < 0 ? 0 : column;
            SheetPartition partition = FindPartition(sheet);

            if (partition != null) {
                foreach (CellRecord cell in partition.Cells.q()) {
                    if (cell.Row < row || cell.Column < column) {
                        continue;
                    }
                    Cells.Remove(cell);

                    if (cell.HasFormula() && !pendingCells.Contains(cell)) {
                        pendingCells.e(cell);
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan of the partitions; the first partition whose SheetIndex matches wins, and
        /// null is returned when none matches.
        /// </summary>
        private SheetPartition FindPartition(int sheet) {
            for (int i = 0; i < this.partitions.O(); i++) {
                SheetPartition partition = (SheetPartition)this.partitions.a(i);

                if (partition.SheetIndex == sheet) {
                    return partition;
                }
            }
            return null;
        }

        /// <summary>
        /// Holds one sheet's cells keyed by PackKey. The row/column methods rebuild the map from
        /// scratch because shifting a cell changes its key.
        /// </summary>
        public sealed class SheetPartition {
            public CommentMap<long, CellRecord> Cells;
            public FormulaEngine owner;
            public int SheetIndex = -1;

            public SheetPartition(int sheetIndex, FormulaEngine engine) {
                SheetIndex = sheetIndex;
                Cells = new CommentMap<long, CellRecord>();
                owner = engine;
            }

            /// <summary>
            /// The row goes in the upper 32 bits and the column in the lower bits. For example, row
            /// 2, column 5 gives 2·2^32 + 5 = 8589934597.
            /// </summary>
            public long PackKey(int row, int column) {
                return (long)row << 32 | column;
            }

            /// <summary>
            /// Removes the map entry only and returns whether one existed; the caller clears the
            /// engine lists.
            /// </summary>
            public bool TryRemoveCell(int row, int column) {
                long key = this.PackKey(row, column);

                if (Cells.q(key)) {
                    Cells.g(key);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Returns the existing cell. Otherwise it creates one only when create is true and
            /// stores it under its packed key; if not, it returns null.
            /// </summary>
            public CellRecord FindCell(int row, int column, bool create) {
                long key = this.PackKey(row, column);

                if (Cells.q(key)) {
                    return Cells.b(key);
                }
                CellRecord cell = null;

                if (create) {
                    cell = new CellRecord(SheetIndex, row, column, owner);
                    Cells.w(key, cell);
                }
                return cell;
            }

            /// <summary>
            /// Cells in columns [start, start+count) are dropped from the engine's lists and
            /// registry and left out of the new map. Other cells shift via ShiftColumn: with start
            /// 2 and count 3, columns 2–4 go away, column 6 becomes 3, and column 1 stays put.
            /// </summary>
            public void DeleteColumns(int start, int count) {
                CommentMap<long, CellRecord> shifted = new CommentMap<long, CellRecord>();

                foreach (CellRecord cell in Cells.q()) {
                    if (cell.Column >= start && cell.Column < start + count) {
                        owner.dirtyCells.Remove(cell);
                        owner.volatileCells.Remove(cell);
                        owner.Cells.Remove(cell);
                    } else {
                        cell.ShiftColumn(start, -count);
                        shifted.w(this.PackKey(cell.Row, cell.Column), cell);
                    }
                }
                Cells = shifted;
            }

            /// <summary>
            /// Every cell is offered the shift, but ShiftColumn moves only those at or after start;
            /// all cells are re-keyed into a fresh map.
            /// </summary>
            public void ShiftColumns(int start, int count) {
                CommentMap<long, CellRecord> shifted = new CommentMap<long, CellRecord>();

                foreach (CellRecord cell in Cells.q()) {
                    cell.ShiftColumn(start, count);
                    shifted.w(this.PackKey(cell.Row, cell.Column), cell);
                }
                Cells = shifted;
            }

            /// <summary>
            /// Row counterpart of DeleteColumns: rows [start, start+count) are removed, and later
            /// rows move up by count before re-keying.
            /// </summary>
            public void DeleteRows(int start, int count) {
                CommentMap<long, CellRecord> shifted = new CommentMap<long, CellRecord>();

                foreach (CellRecord cell in Cells.q()) {
                    if (cell.Row >= start && cell.Row < start + count) {
                        owner.dirtyCells.Remove(cell);
                        owner.volatileCells.Remove(cell);
                        owner.Cells.Remove(cell);
                    } else {
                        cell.ShiftRow(start, -count);
                        shifted.w(this.PackKey(cell.Row, cell.Column), cell);
                    }
                }
                Cells = shifted;
            }

            /// <summary>
            /// Row counterpart of ShiftColumns: only rows at or after start move by count, and the
            /// map is rebuilt with new keys.
            /// </summary>
            public void ShiftRows(int start, int count) {
                CommentMap<long, CellRecord> shifted = new CommentMap<long, CellRecord>();

                foreach (CellRecord cell in Cells.q()) {
                    cell.ShiftRow(start, count);
                    shifted.w(this.PackKey(cell.Row, cell.Column), cell);
                }
                Cells = shifted;
            }
        }

        /// <summary>
        /// One cell. Value is the compiled expression; pendingFormula is text waiting for Compile.
        /// formattedText and displayText are cached renderings made with IsEvaluating false and
        /// true. cachedValue is the last result. State is 0 once evaluated, 1 when it needs
        /// evaluation, and 2 while an evaluation is running.
        /// </summary>
        public sealed class CellRecord {
            public ExpressionNode Value;
            private string formattedText;
            private string displayText;
            private string pendingFormula;
            private object cachedValue;
            private FormulaEngine engine;
            public byte State;
            /// <summary>
            /// Cells that SetCachedValue and RemoveCell mark dirty when this cell's value changes
            /// or the cell is removed.
            /// </summary>
            public ObjectList dependents;
            public int Sheet = -1;
            public int Column = -1;
            public int Row = -1;

            public CellRecord(int sheet, int row, int column, FormulaEngine owner) {
                Sheet = sheet;
                Row = row;
                Column = column;
                engine = owner;
            }

            /// <summary>
            /// Only columns at or after start move. For example, with start 3 and delta -2, column
            /// 5 becomes 3 and column 2 is unchanged.
            /// </summary>
            public void ShiftColumn(int start, int delta) {
                if (Column >= start) {
                    Column += delta;
                }
            }

            public void ShiftRow(int start, int delta) {
                if (Row >= start) {
                    Row += delta;
                }
            }

            /// <summary>
            /// Drops the expression and both cached texts, then stores the value; dependents are
            /// dirtied only if the value really changes.
            /// </summary>
            public void ResetValue(object value) {
                this.Value = null;
                formattedText = null;
                displayText = null;
                SetCachedValue(value);
            }

            /// <summary>
            /// Stores a new result and dirties dependents only when the value changes. A null value
            /// counts as a change only when the cached value is non-null. A non-null value counts
            /// only when it is not Equal to the cached one, so re-storing the same number does
            /// nothing.
            /// </summary>
            private void SetCachedValue(object value) {
                if ((value != null || value != cachedValue) && (value == null || !value.Equals(cachedValue))) {
                    cachedValue = value;

                    if (dependents != null) {
                        for (int i = 0; i < dependents.Count; i++) {
                            CellRecord dependent = (CellRecord)dependents[i];
                            dependent.State = 1;

                            if (!engine.dirtyCells.Contains(dependent)) {
                                engine.dirtyCells.e(dependent);
                            }
                        }
                    }
                    // Besides the cell's own dependents list, cells that the registry reports for
                    // this address are dirtied too.
                    CellList<CellRecord> affected = engine.Cells.FindAffected(Sheet, Row, Column);

                    if (affected != null) {
                        for (int i = 0; i < affected.Count; i++) {
                            CellRecord dependent = affected[i];
                            dependent.State = 1;

                            if (!engine.dirtyCells.Contains(dependent)) {
                                engine.dirtyCells.e(dependent);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Renders the cached result as plain text. Sentinel.J and Sentinel.n give "", and any
            /// other Sentinel gives its own text. An ArgumentList with more than one entry per
            /// list.L() gives the text of Sentinel.a; otherwise its first item is used, with "" for
            /// none or null.
            /// </summary>
            public string GetRawText() {
                if (cachedValue is Sentinel) {
                    if (cachedValue == (object)Sentinel.J || cachedValue == (object)Sentinel.n) {
                        return "";
                    }
                    return ((Sentinel)cachedValue).x();
                }

                if (cachedValue is ArgumentList) {
                    ArgumentList list = (ArgumentList)cachedValue;

                    if (list.L() > 1) {
                        return Sentinel.a.x();
                    }
                    object[] items = list.d(false);

                    if (items.Length <= 0) {
                        return "";
                    }
                    return items[0] == null ? "" : items[0].ToString();
                }
                return ValueFormatter.d(cachedValue);
            }

            /// <summary>
            /// Evaluates the expression only when the cell has one, is not ErrorReference and is
            /// not at State 0; in every case it returns cachedValue, except for a SyncRoot result.
            /// </summary>
            public object Evaluate() {
                if (this.Value != null && State != 0 && this.Value != ExpressionNode.ErrorReference) {
                    switch (State) {
                    // Reaching a cell that is already at State 2 means its evaluation is
                    // re-entered; Sentinel.n is cached instead of evaluating again.
                    case 2:
                        SetCachedValue(Sentinel.n);
                        break;
                    case 1:
                        // State 2 is set before evaluating, so a re-entrant call during this
                        // evaluation takes the branch above.
                        State = 2;
                        object result = this.Value.Evaluate(Row, Column, Sheet);

                        // A SyncRoot result puts the cell back to dirty and returns without
                        // caching anything, so a later pass evaluates it again.
                        if (result == ExpressionNode.SyncRoot) {
                            State = 1;
                            return result;
                        }
                        SetCachedValue(result);

                        // The host receives a type code chosen by the result's kind (Sentinel,
                        // bool, string or other), and then the raw text.
                        if (result is Sentinel) {
                            engine.Host.XC(Sheet, Row, Column, 3);
                        } else if (result is bool) {
                            engine.Host.XC(Sheet, Row, Column, 2);
                        } else if (result is string) {
                            engine.Host.XC(Sheet, Row, Column, 4);
                        } else {
                            engine.Host.XC(Sheet, Row, Column, 1);
                        }
                        engine.Host.XG(Sheet, Row, Column, GetRawText());
                        State = 0;
                        break;
                    }
                }
                // For a clean cell this returns the previous result without re-evaluating.
                return cachedValue;
            }

            public bool HasFormula() {
                return this.Value != null;
            }

            /// <summary>
            /// Built lazily with IsEvaluating cleared, cached until AssignValue clears it, and
            /// never built for ErrorReference.
            /// </summary>
            public string GetFormattedText() {
                if (formattedText == null && this.Value != null && this.Value != ExpressionNode.ErrorReference) {
                    bool saved = engine.IsEvaluating;
                    engine.IsEvaluating = false;
                    formattedText = this.Value.ToText(Row, Column, Sheet);
                    engine.IsEvaluating = saved;
                }
                return formattedText;
            }

            /// <summary>
            /// Display form: rendered with IsEvaluating set and cached in the same way.
            /// </summary>
            public string GetDisplayText() {
                if (displayText == null && this.Value != null) {
                    bool saved = engine.IsEvaluating;
                    engine.IsEvaluating = true;
                    displayText = this.Value.ToText(Row, Column, Sheet);
                    engine.IsEvaluating = saved;
                }
                return displayText;
            }

            /// <summary>
            /// Compiles any pending text first, so the cell's text reflects its latest formula
            /// input.
            /// </summary>
            public string GetText() {
                Compile();
                return engine.IsEvaluating ? GetDisplayText() : GetFormattedText();
            }

            /// <summary>
            /// Records new formula text without parsing it. Any cached result is cleared first,
            /// which dirties dependents. Text equal to a cached rendering or to the current pending
            /// text is ignored, and null is accepted only when the cell has an expression. Accepted
            /// text clears IsInitialized and IsClean, so the next RecalcDirty compiles it.
            /// </summary>
            public void SetFormulaText(string text) {
                if (cachedValue != null) {
                    SetCachedValue(null);
                }

                if ((text != null || this.Value != null) && (text == null || !text.Equals(formattedText) && !text.Equals(displayText) && !text.Equals(pendingFormula))) {
                    pendingFormula = text;
                    engine.IsInitialized = false;
                    engine.IsClean = false;
                }
            }

            public void SetLiteralText(string text) {
                formattedText = pendingFormula = text;
                engine.IsInitialized = false;
                engine.IsClean = false;
            }

            /// <summary>
            /// Clones the expression, resolves it at the cell's current position and reassigns it;
            /// a NotSupportedException leaves the old expression in place.
            /// </summary>
            public void RebindValue() {
                if (this.Value != null) {
                    try {
                        ExpressionNode node = (ExpressionNode)this.Value.Clone();
                        node = node.Resolve(Row, Column, Sheet);
                        AssignValue(node);
                    } catch (System.NotSupportedException) {
                    }
                }
            }

            /// <summary>
            /// Parses pendingFormula into an expression and assigns it; empty or null pending text
            /// makes this a no-op. The parse mode follows whichever cached text is non-empty: the
            /// formatted text first, then the display text, otherwise the current flag.
            /// IsEvaluating is restored on every path.
            /// </summary>
            internal void Compile() {
                if (pendingFormula == null || pendingFormula.Length <= 0) {
                    return;
                }
                bool saved = engine.IsEvaluating;

                if (formattedText != null && formattedText.Length > 0) {
                    engine.IsEvaluating = false;
                } else if (displayText != null && displayText.Length > 0) {
                    engine.IsEvaluating = true;
                }
                ExpressionNode node = null;

                try {
                    node = engine.parser.Parse(Sheet, Row, Column, pendingFormula);

                    // An unparseable formula yields ErrorReference, which is logged, assigned, and
                    // never evaluated.
                    if (node == ExpressionNode.ErrorReference) {
                        engine.Diagnostics.x().Xo(508, "Invalid formula: " + pendingFormula);
                    }
                } catch (FormulaException ex) {
                    // In non-strict mode the flag is restored before throwing, and the cell keeps
                    // its old expression and pending text.
                    if (!engine.StrictErrors) {
                        engine.IsEvaluating = saved;
                        throw new ProcessingException(508, StringUtil2.mP(ex));
                    }
                    engine.Diagnostics.x().Xo(ex.q(), StringUtil2.mP(ex));
                }
                engine.IsEvaluating = saved;
                // After a strict-mode parse exception, node is still null, so the cell's
                // expression is cleared.
                AssignValue(node);

                if (node != ExpressionNode.ErrorReference) {
                    pendingFormula = null;
                    formattedText = null;
                    displayText = null;
                }
            }

            public ExpressionNode GetValue() {
                Compile();
                return this.Value;
            }

            /// <summary>
            /// Swaps the expression, keeping the engine's lists consistent. The cell leaves the
            /// volatile list and registry, the old expression detaches and the new one attaches,
            /// and all cached and pending texts are cleared. A real expression then marks the cell
            /// dirty and, when volatile, puts it back on the volatile list.
            /// </summary>
            public void AssignValue(ExpressionNode value) {
                engine.volatileCells.Remove(this);
                engine.Cells.Remove(this);

                if (this.Value != null) {
                    this.Value.Detach(this);
                }
                this.Value = value;

                if (this.Value != null) {
                    this.Value.Attach(this);
                }
                formattedText = null;
                displayText = null;
                pendingFormula = null;

                if (this.Value != null && this.Value != ExpressionNode.ErrorReference) {
                    State = 1;

                    if (!engine.dirtyCells.Contains(this)) {
                        engine.dirtyCells.e(this);
                    }

                    if (this.Value is FunctionCallNode && ((FunctionCallNode)this.Value).IsVolatile()) {
                        engine.volatileCells.Add(this);
                    }
                }
            }

            /// <summary>
            /// Detaches the expression from this cell but keeps Value, so RebindValue can still
            /// clone it afterwards.
            /// </summary>
            public void Detach() {
                if (this.Value != null) {
                    this.Value.Detach(this);
                }
            }
        }
    }
}

/*
 * Builds a MongoDB aggregate command for a find-style query: Serialize writes the collection name
 * and a pipeline array, sometimes nested under $query. WritePipeline adds stages in a fixed order.
 * The group stage stores each selected field under an alias g0, g1, … taken from its position in
 * the selected field list. Later stages reach those values through the aliases: WriteNamedField
 * and WriteSortKeys rewrite field references to them, and $project maps each alias back to an
 * output name. The stage field tells WriteNamedField which match stage is being written, so only
 * the post-group match uses aliases.
 */
namespace DbBatchProcessing {
    internal sealed class AggregateQuery : FindCommandBase {
        /// <summary>
        /// Set to 2 just before the pre-group match and to 1 just before the post-group match; it
        /// starts at 0, which WriteNamedField handles the same way as 1.
        /// </summary>
        private int stage;
        protected internal AggregateQuery(DatabaseContext context, CommandSpec spec) : base(context, spec) {
        }
        protected internal override byte[] Serialize() {
            BsonWriter writer = new BsonWriter(null);
            writer.q();
            byte[] result;
            // When Yh reports false for bwg, the command goes inside a $query document and V
            // writes bwg beside it; otherwise the command fields sit at the top level.
            bool noModifiers = QueryHelpers.Yh(((CommandBase)this).q.bwg);
            if (!noModifiers) {
                writer.H("$query", 3);
                this.WriteAggregateCommand(writer);
                writer.G();
                CommandBase.V(writer, ((CommandBase)this).q.bwg);
            } else {
                this.WriteAggregateCommand(writer);
            }
            writer.x();
            result = writer.t();
            return result;
        }
        protected internal override void WriteNamedField(BsonWriter writer, ClauseContext clause) {
            Expression expression = clause.q();
            if (expression is Field) {
                // The pre-group match runs while the original field names still exist, so the base
                // writer is used unchanged.
                if (2 == stage) {
                    base.WriteNamedField(writer, clause);
                } else {
                    // If the referenced field is one of the selected fields, its value now lives
                    // in the group output under g plus its index; for example, the second selected
                    // field becomes g1.
                    Field selected = CommandBase.dl.q(((CommandBase)this).r, (Field)expression);
                    if (selected != null) {
                        int index = ((CommandBase)this).r.IndexOf(selected);
                        Field alias = new FieldRef("g" + index);
                        Operand operand;
                        // The selected field's own operand is reused when it has one; otherwise a
                        // Result is built from its name and the clause's value.
                        if (selected.Y() != null) {
                            operand = selected.Y();
                        } else {
                            Result value = new Result(selected.P(), clause.G().Kp().P(), 2000);
                            operand = new Operand(value);
                        }
                        alias.I(operand);
                        // The new clause keeps the original clause's Y and G parts, so only the
                        // field name changes.
                        base.WriteNamedField(writer, new ClauseContext(alias, clause.Y(), clause.G()));
                    } else {
                        // Fields that are not selected are written under their own names.
                        base.WriteNamedField(writer, clause);
                    }
                }
            } else {
                base.WriteNamedField(writer, clause);
            }
        }
        protected internal override void WriteSortKeys(BsonWriter writer, ItemList<SortKey> keys) {
            ItemCursor<SortKey> cursor = keys.u();
            try {
                while (cursor.MoveNext()) {
                    SortKey key = cursor.Current;
                    // A sort key on a selected field is renamed to its group alias, because after
                    // $group only g0, g1, … exist; a descending sort on the first selected field
                    // writes {"g0": "-1"}.
                    Field selected = CommandBase.dl.q(((CommandBase)this).r, (Field)key.M());
                    string name = key.k();
                    if (selected != null) {
                        int index = ((CommandBase)this).r.IndexOf(selected);
                        name = "g" + index;
                    }
                    // Ascending writes 1; every other direction writes -1.
                    if (key.H() == SortDirection.Ascending) {
                        writer.H(name, 16);
                        writer.f("1");
                        writer.G();
                    } else {
                        writer.H(name, 16);
                        writer.f("-1");
                        writer.G();
                    }
                }
            } finally {
                if (cursor != null) {
                    ((System.IDisposable)cursor).Dispose();
                }
            }
        }
        private void WriteAggregateCommand(BsonWriter writer) {
            // The collection name comes from U.P(), the same value the drop command uses.
            writer.H("aggregate", 2);
            writer.f(this.U.P());
            writer.G();
            writer.H("pipeline", 4);
            WritePipeline(writer);
            writer.G();
            // An empty cursor document is added only for server version 3.5 (p.b) or later.
            // Otherwise the command has no cursor field.
            if (((CommandBase)this).q.X.p > 3 || (((CommandBase)this).q.X.p == 3 && ((CommandBase)this).q.X.b >= 5)) {
                writer.H("cursor", 3);
                writer.G();
            }
        }
        private void WritePipeline(BsonWriter writer) {
            // Starts at -1 and is increased before each stage is written, so array keys stay
            // contiguous whatever stages are skipped; a query with only a group and a limit gives
            // keys "0" and "1".
            int stageIndex = -1;
            // Stage order is: match on n, group, match on r, sort, project, skip, limit. Moving a
            // stage changes which field names it can see.
            if (n != null) {
                stage = 2;
                stageIndex++;
                writer.H(stageIndex + "", 3);
                this.WriteMatch(writer, n);
                writer.G();
            }
            // When K is set, the group keys are all selected fields followed by every item of X;
            // WriteGroup drops any key that repeats.
            if (K) {
                stageIndex++;
                ItemList<Expression> groupItems = new ItemList<Expression>();
                ItemCursor<Field> fieldCursor = ((CommandBase)this).r.u();
                try {
                    while (fieldCursor.MoveNext()) {
                        Field field = fieldCursor.Current;
                        groupItems.Add(field);
                    }
                } finally {
                    if (fieldCursor != null) {
                        ((System.IDisposable)fieldCursor).Dispose();
                    }
                }
                if (X != null) {
                    ItemCursor<Expression> groupCursor = X.u();
                    try {
                        while (groupCursor.MoveNext()) {
                            Expression groupItem = groupCursor.Current;
                            groupItems.Add(groupItem);
                        }
                    } finally {
                        if (groupCursor != null) {
                            ((System.IDisposable)groupCursor).Dispose();
                        }
                    }
                }
                writer.H(stageIndex + "", 3);
                this.WriteGroup(writer, groupItems);
                writer.G();
            } else if (X != null) {
                stageIndex++;
                writer.H(stageIndex + "", 3);
                this.WriteGroup(writer, X);
                writer.G();
            }
            // This unqualified r is an Expression passed to WriteMatch, not the selected field
            // list reached through the CommandBase cast.
            if (r != null) {
                stage = 1;
                stageIndex++;
                writer.H(stageIndex + "", 3);
                this.WriteMatch(writer, r);
                writer.G();
            }
            // An empty sort list emits no stage.
            if (bvr != null && bvr.P() > 0) {
                stageIndex++;
                writer.H(stageIndex + "", 3);
                WriteSort(writer, bvr);
                writer.G();
            }
            // The projection maps every g alias back to a result name, so it must follow every
            // stage that refers to the aliases.
            if (((CommandBase)this).r != null && ((CommandBase)this).r.P() > 0) {
                stageIndex++;
                writer.H(stageIndex + "", 3);
                WriteProject(writer, ((CommandBase)this).r);
                writer.G();
            }
            // -1 means unset for both skip and limit, so a zero count is still written. Skip comes
            // first, so the limit applies only to rows left after the skip.
            if (c != -1) {
                stageIndex++;
                writer.H(stageIndex + "", 3);
                this.WriteSkip(writer, c);
                writer.G();
            }
            if (bvm != -1) {
                stageIndex++;
                writer.H(stageIndex + "", 3);
                WriteLimit(writer, bvm);
                writer.G();
            }
        }
        private void WriteMatch(BsonWriter writer, Expression condition) {
            writer.H("$match", 3);
            Y(writer, condition);
            writer.G();
        }
        private void WriteProject(BsonWriter writer, ItemList<Field> fields) {
            writer.H("$project", 3);
            // _id is written first through dl.M with a null source, before any selected field.
            CommandBase.dl.M(writer, "_id", null);
            for (int i = 0; i < fields.P(); i++) {
                Field field = fields.R(i);
                if (field is GroupAccumulator) {
                    GroupAccumulator accumulator = (GroupAccumulator)field;
                    Expression argument = accumulator.P().R(0);
                    // Selected field i is always read from $gi, the alias WriteGroup gave it.
                    if (QueryHelpers.Yi("count_distinct", ((Field)accumulator).P())) {
                        CommandBase.dl.x(writer, field.V(), "$g" + i);
                        continue;
                    } else if (QueryHelpers.Yi("count", ((Field)accumulator).P()) && !(argument is LiteralValue)) {
                        bool grouped = false;
                        string argumentName = ((Field)argument).P();
                        ItemCursor<Expression> cursor = X != null ? X.u() : null;
                        try {
                            while (cursor != null && cursor.MoveNext()) {
                                Expression groupItem = cursor.Current;
                                if (groupItem is FieldRef) {
                                    FieldRef reference = (FieldRef)groupItem;
                                    if (QueryHelpers.Yi(reference.P(), argumentName)) {
                                        grouped = true;
                                        break;
                                    }
                                }
                            }
                        } finally {
                            if (cursor != null) {
                                ((System.IDisposable)cursor).Dispose();
                            }
                        }
                        if (!grouped) {
                            CommandBase.dl.q(writer, false, field.V(), "$g" + i);
                            continue;
                        }
                    }
                }
                // When Kh is true the output name is V(); otherwise it is built from V() and P()
                // and joined with underscores.
                if (field.Kh()) {
                    CommandBase.dl.M(writer, field.V(), "$g" + i);
                } else {
                    NameBuilder path = NameBuilder.Y(field.V(), field.P(), ",", ((CommandBase)this).q.t[0]);
                    CommandBase.dl.M(writer, NameBuilder.br(path, "_"), "$g" + i);
                }
            }
            writer.G();
        }
        private void WriteGroup(BsonWriter writer, ItemList<Expression> groupItems) {
            writer.H("$group", 3);
            ValueMap<string, NameBuilder> keys;
            // With no group items, _id is written with the BSON null type, so every document falls
            // into one group.
            if (groupItems.P() == 0) {
                writer.H("_id", 10);
                writer.G();
            } else {
                writer.H("_id", 3);
                keys = new ValueMap<string, NameBuilder>();
                // Only FieldRef items become group keys; each key name is built the same way as
                // the projection names, and its value is the dotted field path prefixed with $.
                for (int i = 0; i < groupItems.P(); i++) {
                    Expression item = groupItems.R(i);
                    if (!(item is FieldRef)) {
                        continue;
                    }
                    FieldRef reference = (FieldRef)item;
                    // A group item that is also selected is resolved to the selected field, so
                    // both share one key name.
                    Field field = CommandBase.dl.q(((CommandBase)this).r, reference);
                    if (null == field) {
                        field = reference;
                    }
                    NameBuilder path = NameBuilder.Y(field.P(), field.P(), ",", ((CommandBase)this).q.t[0]);
                    string key;
                    if (field.Kh()) {
                        key = field.V();
                    } else {
                        key = NameBuilder.br(path, "_");
                    }
                    // Duplicate key names are skipped, so a field that is both selected and listed
                    // in X is grouped once.
                    if (keys.ContainsKey(key)) {
                        continue;
                    }
                    keys.M(key, path);
                    writer.H(key, 2);
                    writer.f("$" + NameBuilder.br(path, "."));
                    writer.G();
                }
                writer.G();
            }
            // Every selected field i gets an accumulator named gi, which later stages read by
            // position.
            for (int i = 0; i < ((CommandBase)this).r.P(); i++) {
                Field field = ((CommandBase)this).r.R(i);
                string alias = "g" + i;
                if (field is GroupAccumulator) {
                    GroupAccumulator accumulator = (GroupAccumulator)field;
                    string op = CommandBase.dl.I(((Field)accumulator).P());
                    Expression argument = accumulator.P().R(0);
                    string source;
                    // Accumulators whose first argument is not a Field get no gi entry.
                    if (argument is Field) {
                        source = "$" + ((Field)argument).P();
                    } else {
                        continue;
                    }
                    if (QueryHelpers.Yi("count", ((Field)accumulator).P())) {
                        // A count over a literal counts rows in the group with $sum 1.
                        if (argument is LiteralValue) {
                            CommandBase.dl.R(writer, alias, "$sum", 16, "1");
                            continue;
                        } else {
                            bool grouped = false;
                            string argumentName = ((Field)argument).P();
                            ItemCursor<Expression> cursor = X != null ? X.u() : null;
                            try {
                                while (cursor != null && cursor.MoveNext()) {
                                    Expression groupItem = cursor.Current;
                                    if (groupItem is FieldRef) {
                                        FieldRef reference = (FieldRef)groupItem;
                                        if (QueryHelpers.Yi(reference.P(), argumentName)) {
                                            grouped = true;
                                            break;
                                        }
                                    }
                                }
                            } finally {
                                if (cursor != null) {
                                    ((System.IDisposable)cursor).Dispose();
                                }
                            }
                            // A count on a field that is itself a group key also becomes $sum 1,
                            // since that field holds one value in each group.
                            if (grouped) {
                                CommandBase.dl.R(writer, alias, "$sum", 16, "1");
                                continue;
                            }
                        }
                    }
                    // Any other accumulator uses the operator that dl.I maps from its name,
                    // applied to $ plus the argument's name.
                    CommandBase.dl.Y(writer, alias, op, source);
                } else {
                    // A plain selected field takes its value from the first document of each
                    // group, using the dotted path.
                    string op = "$first";
                    NameBuilder path = NameBuilder.Y(field.P(), field.P(), ",", ((CommandBase)this).q.t[0]);
                    string source = "$" + NameBuilder.br(path, ".");
                    CommandBase.dl.Y(writer, alias, op, source);
                }
            }
            writer.G();
        }
        private void WriteSort(BsonWriter writer, ItemList<SortKey> keys) {
            writer.H("$sort", 3);
            WriteSortKeys(writer, keys);
            writer.G();
        }
        private void WriteSkip(BsonWriter writer, int count) {
            writer.H("$skip", 16);
            writer.f(count + "");
            writer.G();
        }
        private void WriteLimit(BsonWriter writer, int count) {
            writer.H("$limit", 16);
            writer.f(count + "");
            writer.G();
        }
        protected internal override byte[] GetTrailer() {
            // Returns the shared CommandBase.l array itself.
            byte[] trailer = CommandBase.l;
            return trailer;
        }
    }
}

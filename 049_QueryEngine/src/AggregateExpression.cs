/*
 * Computes SQL-style aggregate results for a query expression. The expression picks an Accumulator
 * by matching its own name against the AggregateFunction names. Control runs in this order:
 * BindArguments stores the argument and turns a "*" record into a constant-one argument, Bind
 * builds the accumulator, AdvanceRow points it at the state slot for a position in an IRowVisitor,
 * Evaluate feeds each input value through Combine, and Accumulate finishes the state held at that
 * slot. Each per-group running value lives in a CountingValue, which holds both a value and a
 * count. The accumulators change that object in place.
 */
namespace QueryEngine
{
    using System;

    internal class AggregateExpression : AliasedExpression, IIndexed, ColumnRef2, IRelation, IMatcher, IValue
    {
        /// <summary>
        /// Built by Bind. It stays null until then, so AdvanceRow, Evaluate, Accumulate and
        /// CreateDescriptor all need Bind to have run first.
        /// </summary>
        private AggregateExpression.Accumulator accumulator;
        private RoutineReference routine;
        /// <summary>
        /// Set only through BindArguments. When the input is a "*" record, a constant-one query
        /// stands in its place.
        /// </summary>
        private ColumnRef2 argument;
        private int indexValue;
        private int depthValue;
        /// <summary>
        /// Cached on the first CreateDescriptor call, so the result type is read from the
        /// accumulator only once.
        /// </summary>
        private ColumnMetadata resultDescriptor;
        /// <summary>
        /// Once set, BindArguments ignores later calls, and EvaluateDefault feeds
        /// ConstantValue2.One instead of evaluating the argument.
        /// </summary>
        private bool isStar = false;
        /// <summary>
        /// The visitor passed to the latest AdvanceRow, returned by GetRows.
        /// </summary>
        private IRowVisitor rows;
        
        /// <summary>
        /// Base for all running-aggregate strategies. A subclass supplies AccumulateValue and may
        /// override how state is created, finished and typed. The accumulator itself holds only the
        /// state and position of the most recent Advance, so one instance serves every position in
        /// turn.
        /// </summary>
        protected abstract class Accumulator
        {
            private ComparerSource context;
            private ColumnMetadata metadata;
            /// <summary>
            /// Current position's state, replaced on every Advance; Combine works on it, so Advance
            /// must come before the first Combine.
            /// </summary>
            private CountingValue state;
            private int position;
            public abstract IValue AccumulateValue(CountingValue state, IValue value);
            
            protected Accumulator(ColumnMetadata metadata, ComparerSource context)
            {
                this.metadata = metadata;
                this.context = context;
            }
            
            protected ComparerSource GetContext()
            {
                ComparerSource result = this.context;
                return result;
            }
            
            public virtual IValue Finish(CountingValue state)
            {
                IValue result = state;
                return result;
            }
            
            public virtual CountingValue CreateState(IRowVisitor rows, int position, bool increment)
            {
                // Reuses the state already stored at the position when the visitor reaches that
                // far; otherwise it starts a fresh state with a null value. The fresh object is
                // not added to the visitor here.
                CountingValue result = rows.Count <= position ? new CountingValue(null) : (CountingValue)rows.GetAt(position);
                return result;
            }
            
            public IValue Combine(IValue value)
            {
                IValue result;
                // Null or SQL-null inputs never reach AccumulateValue, so they neither change the
                // value nor bump the count.
                bool hasValue = value != null && !value.IsNull();
                if (!hasValue)
                {
                    result = this.state;
                }
                else
                {
                    result = this.AccumulateValue(this.state, value);
                }

                return result;
            }
            
            public IValue FinishRow(IRowVisitor rows)
            {
                // Reads the state back from the visitor at the position saved by the last Advance,
                // so the visitor must hold a CountingValue there; the cast throws otherwise.
                CountingValue current = (CountingValue)rows.GetAt(this.position);
                IValue result = this.Finish(current);
                return result;
            }
            
            public virtual int GetResultType()
            {
                // The metadata's GetPrecision value serves as the type code; without metadata the
                // code is -99.
                int result = this.metadata == null ? -99 : this.metadata.GetPrecision();
                return result;
            }
            
            /// <summary>
            /// Position is saved before the state is created so FinishRow later reads the same
            /// slot.
            /// </summary>
            public void Advance(IRowVisitor rows, int position, bool increment)
            {
                this.position = position;
                this.state = this.CreateState(rows, position, increment);
            }
        }
        
        /// <summary>
        /// Fallback for unmatched function names: the state is returned untouched, so its value
        /// stays whatever it started as.
        /// </summary>
        private sealed class PassThroughAccumulator : AggregateExpression.Accumulator
        {
            public PassThroughAccumulator(ColumnMetadata metadata, ComparerSource context) : base(metadata, context)
            {
            }
            
            public override IValue AccumulateValue(CountingValue state, IValue value)
            {
                IValue result = state;
                return result;
            }
        }
        
        private class NumericAccumulator : AggregateExpression.Accumulator
        {
            public NumericAccumulator(ColumnMetadata metadata, ComparerSource context) : base(metadata, context)
            {
            }
            
            /// <summary>
            /// Sums values and counts them. The first non-null input becomes the value directly,
            /// and later inputs are added with ValueBase.Add. For example, Integer inputs 3 and 4
            /// give a first value of 3L, then 7, with a count of 2.
            /// </summary>
            public override IValue AccumulateValue(CountingValue state, IValue value)
            {
                bool isFirst = state.IsNull();
                object converted;
                IValue result;
                bool differs = !isFirst;
                if (!differs)
                {
                    converted = value.GetValue();
                    // Widens the first value: Integer and Short become long, while Byte becomes
                    // int. Any other type is stored unchanged.
                    differs = !(value.GetTypeCode() == ValueBase.DataTypeKind.Integer.GetCode());
                    if (!differs)
                    {
                        converted = (long)(int)converted;
                    }
                    else
                    {
                        differs = !(value.GetTypeCode() == ValueBase.DataTypeKind.Short.GetCode());
                        if (!differs)
                        {
                            converted = (long)(short)converted;
                        }
                        else
                        {
                            differs = !(value.GetTypeCode() == ValueBase.DataTypeKind.Byte.GetCode());
                            if (!differs)
                            {
                                converted = (int)(byte)converted;
                            }
                        }
                    }

                    state.ReplaceValue(converted);
                }
                else
                {
                    // Add gives a new value whose raw object replaces the state's value, so the
                    // same state instance is kept.
                    state.ReplaceValue(ValueBase.Add(state, value, this.GetContext()).GetValue());
                }

                // Counts each non-null input, including the first. The averaging subclasses divide
                // by this count.
                state.Increment();
                result = state;
                return result;
            }
            
            public override int GetResultType()
            {
                int baseType = base.GetResultType();
                int result;
                // Widens the summed type: code 2 maps to 11, and 10 or 11 map to 12.
                // ConstantValue2 pairs 11 with an int zero and 12 with a long zero.
                switch (baseType)
                {
                case 2:
                    result = 11;
                    break;
                case 10:
                case 11:
                    result = 12;
                    break;
                default:
                    result = baseType;
                    break;
                }

                return result;
            }
        }
        
        /// <summary>
        /// Sums through NumericAccumulator and divides by a count in Finish. Subclasses change the
        /// divisor and how the quotient is boxed.
        /// </summary>
        private class RunningAccumulator : AggregateExpression.NumericAccumulator
        {
            private int resultType = -99;
            public RunningAccumulator(ColumnMetadata metadata, ComparerSource context) : base(metadata, context)
            {
            }
            
            protected virtual long GetLongValue(CountingValue state)
            {
                long result = state.GetCount();
                return result;
            }
            
            protected virtual object GetBoxedValue(IValue value)
            {
                object result = value.GetValue();
                return result;
            }
            
            public override IValue Finish(CountingValue state)
            {
                IValue quotient, result;
                bool hasValue = state != null && !state.IsNull();
                if (!hasValue)
                {
                    result = state;
                }
                else
                {
                    // Divides the sum by GetLongValue (the count here). For example, inputs 2, 4
                    // and 9 give 15 / 3 = 5. The state is rewritten in place, so finishing the
                    // same state twice would divide again.
                    quotient = ValueBase.Divide(state, this.GetLongValue(state));
                    state.ReplaceValue(this.GetBoxedValue(quotient));
                    result = state;
                }

                return result;
            }
            
            public override int GetResultType()
            {
                int baseType, result;
                // The result type is worked out once and cached, with -99 marking "not yet
                // computed". It is 7 when the base type is 7, and 8 for any other base type.
                bool unknown = this.resultType == -99;
                if (!unknown)
                {
                    result = this.resultType;
                }
                else
                {
                    baseType = base.GetResultType();
                    this.resultType = baseType == 7 ? 7 : 8;
                    result = this.resultType;
                }

                return result;
            }
        }
        
        /// <summary>
        /// Uses AggregateAccumulator states. It checks only the first non-null input to decide
        /// whether values are stored, and Finish hands the state to DefaultValueFor instead of
        /// dividing.
        /// </summary>
        private sealed class FirstValueAccumulator : AggregateExpression.RunningAccumulator
        {
            private bool isNumeric = false;
            /// <summary>
            /// Both flags belong to the accumulator, not to a state, and Advance does not reset
            /// them. So the first value seen across all positions decides isNumeric for good.
            /// </summary>
            private bool isFirst = true;
            public FirstValueAccumulator(ColumnMetadata metadata, ComparerSource context) : base(metadata, context)
            {
            }
            
            public override CountingValue CreateState(IRowVisitor rows, int position, bool increment)
            {
                CountingValue result = rows.Count <= position ? new AggregateAccumulator() : (CountingValue)rows.GetAt(position);
                return result;
            }
            
            public override IValue AccumulateValue(CountingValue state, IValue value)
            {
                int typeCode;
                IValue result;
                // Only the very first non-null input sets isNumeric, by matching its type code
                // against the seven numeric kinds.
                bool skip = !this.isFirst || value.IsNull();
                if (!skip)
                {
                    typeCode = value.GetTypeCode();
                    this.isNumeric = typeCode == ValueBase.DataTypeKind.Decimal.GetCode() || typeCode == ValueBase.DataTypeKind.Double.GetCode() || typeCode == ValueBase.DataTypeKind.Float.GetCode() || typeCode == ValueBase.DataTypeKind.Integer.GetCode() || typeCode == ValueBase.DataTypeKind.Long.GetCode() || typeCode == ValueBase.DataTypeKind.Byte.GetCode() || typeCode == ValueBase.DataTypeKind.Short.GetCode();
                    this.isFirst = false;
                }

                skip = !this.isNumeric;
                if (!skip)
                {
                    // When the first input was numeric, every input replaces the state, so the
                    // state ends with the most recent value. Nothing is stored otherwise, and the
                    // count is never incremented.
                    state.ReplaceValue(value);
                }

                result = state;
                return result;
            }
            
            public override IValue Finish(CountingValue state)
            {
                AggregateAccumulator aggregate;
                IValue result;
                bool hasValue = state != null && !state.IsNull();
                if (!hasValue)
                {
                    result = state;
                }
                else
                {
                    // The cast needs a state created by this class's CreateState; a plain
                    // CountingValue would throw InvalidCastException.
                    aggregate = (AggregateAccumulator)state;
                    aggregate.DefaultValueFor(this.GetResultType(), this.GetContext());
                    result = state;
                }

                return result;
            }
        }
        
        /// <summary>
        /// Keeps a running mean in the AccumulatorValue's second slot and sums the products of
        /// deviations in its main value (Welford's online method). Finish then divides by the
        /// count. For example, inputs 2, 4 and 6 move the mean through 2, 3 and 4 while the sum
        /// goes 0, 2, 8. That gives 8/3 here, and 8/2 = 4 in the count-minus-one subclass.
        /// </summary>
        private class RunningAverageAccumulator : AggregateExpression.RunningAccumulator
        {
            public RunningAverageAccumulator(ColumnMetadata metadata, ComparerSource context) : base(metadata, context)
            {
            }
            
            public override CountingValue CreateState(IRowVisitor rows, int position, bool increment)
            {
                CountingValue result = rows.Count <= position ? new AccumulatorValue(null) : (CountingValue)rows.GetAt(position);
                return result;
            }
            
            public override IValue AccumulateValue(CountingValue state, IValue value)
            {
                AccumulatorValue running = (AccumulatorValue)state;
                long count = running.GetCount();
                count++;
                IValue mean = running.GetValue2();
                IValue delta = ValueBase.Subtract(value, mean, this.GetContext());
                mean = ValueBase.Add(mean, ValueBase.Divide(delta, count), this.GetContext());
                running.SetValue(mean);
                IValue deltaAfter = ValueBase.Subtract(value, mean, this.GetContext());
                object first = delta.GetValue();
                object second = deltaAfter.GetValue();
                // Both deviations must be boxed decimals; any other boxed type makes the unboxing
                // casts throw InvalidCastException.
                IValue product = new ValueNode((object)((decimal)first * (decimal)second));
                state.ReplaceValue(state.IsNull() ? product.GetValue() : ValueBase.Add(state, product, this.GetContext()).GetValue());
                state.Increment();
                IValue result = state;
                return result;
            }
            
            public override IValue Finish(CountingValue state)
            {
                // Divides the stored sum by GetLongValue and boxes it through GetBoxedValue, so
                // the square-root subclasses take their root here, before any double conversion.
                base.Finish(state);
                int resultType = this.GetResultType();
                IValue result;
                // Only result type 8 with a non-null value is converted, unboxing as decimal and
                // then casting to double.
                bool keep = resultType != 8 || state.IsNull();
                if (!keep)
                {
                    state.ReplaceValue((Object)(double)(decimal)state.GetValue());
                }

                result = state;
                return result;
            }
            
            protected override object GetBoxedValue(IValue value)
            {
                object result = value.GetValue();
                return result;
            }
        }
        
        private class PreviousValueAccumulator : AggregateExpression.RunningAverageAccumulator
        {
            public PreviousValueAccumulator(ColumnMetadata metadata, ComparerSource context) : base(metadata, context)
            {
            }
            
            /// <summary>
            /// Divides by count minus one; a single input therefore gives a zero divisor.
            /// </summary>
            protected override long GetLongValue(CountingValue state)
            {
                long result = state.GetCount() - 1;
                return result;
            }
        }
        
        private sealed class SqrtPreviousAccumulator : AggregateExpression.PreviousValueAccumulator
        {
            public SqrtPreviousAccumulator(ColumnMetadata metadata, ComparerSource context) : base(metadata, context)
            {
            }
            
            /// <summary>
            /// Square root of the count-minus-one quotient, computed through double and cast back
            /// to decimal. A null quotient stays null. For example, 4 gives 2.
            /// </summary>
            protected override object GetBoxedValue(IValue value)
            {
                decimal number;
                object result;
                bool hasValue = !value.IsNull();
                if (!hasValue)
                {
                    result = null;
                }
                else
                {
                    number = (decimal)value.GetValue();
                    result = (decimal)System.Math.Sqrt((double)number);
                }

                return result;
            }
        }
        
        private sealed class SqrtAccumulator : AggregateExpression.RunningAverageAccumulator
        {
            public SqrtAccumulator(ColumnMetadata metadata, ComparerSource context) : base(metadata, context)
            {
            }
            
            /// <summary>
            /// Same square root over the count-divided quotient, without a null check, so a null
            /// quotient reaches the decimal unboxing and fails there.
            /// </summary>
            protected override object GetBoxedValue(IValue value)
            {
                decimal number = (decimal)value.GetValue();
                object result = (decimal)System.Math.Sqrt((double)number);
                return result;
            }
        }
        
        /// <summary>
        /// Counts inputs rather than their values: when the increment flag from the latest
        /// CreateState is set, each Combine call bumps the count and stores it as an int. A fresh
        /// state starts at value 0.
        /// </summary>
        private class RowNumberAccumulator : AggregateExpression.Accumulator
        {
            private bool increment;
            public RowNumberAccumulator(ComparerSource context) : base(null, context)
            {
            }
            
            protected virtual Object ToBoxedValue(CountingValue state)
            {
                object result = (int)state.GetCount();
                return result;
            }
            
            public override CountingValue CreateState(IRowVisitor rows, int position, bool increment)
            {
                // The flag is stored on the accumulator, so the most recent Advance decides
                // whether every later Combine counts.
                this.increment = increment;
                CountingValue result = rows.Count <= position ? new CountingValue((object)0) : (CountingValue)rows.GetAt(position);
                return result;
            }
            
            public override IValue AccumulateValue(CountingValue state, IValue value)
            {
                IValue result;
                bool skip = !this.increment;
                if (!skip)
                {
                    result = state;
                }
                else
                {
                    state.Increment();
                    state.ReplaceValue(this.ToBoxedValue(state));
                    result = state;
                }

                return result;
            }
            
            public override int GetResultType()
            {
                int result = 11;
                return result;
            }
        }
        
        private sealed class RankAccumulator : AggregateExpression.RowNumberAccumulator
        {
            public RankAccumulator(ComparerSource context) : base(context)
            {
            }
            
            /// <summary>
            /// Stores the count as returned by GetCount instead of narrowing it to int, matching
            /// result type 12.
            /// </summary>
            protected override object ToBoxedValue(CountingValue state)
            {
                object result = state.GetCount();
                return result;
            }
            
            public override int GetResultType()
            {
                int result = 12;
                return result;
            }
        }
        
        private sealed class MaxAccumulator : AggregateExpression.Accumulator
        {
            public MaxAccumulator(ColumnMetadata metadata, ComparerSource context) : base(metadata, context)
            {
            }
            
            /// <summary>
            /// The input replaces the state when CompareValues on the state against the input is
            /// positive; otherwise the state's own value is written back. CreateAccumulator uses
            /// this class for MinName.
            /// </summary>
            public override IValue AccumulateValue(CountingValue state, IValue value)
            {
                IValue chosen = state.IsNull() ? value : state.CompareValues(value, this.GetContext()) > 0 ? value : state;
                state.ReplaceValue(chosen.GetValue());
                IValue result = state;
                return result;
            }
        }
        
        private sealed class MinAccumulator : AggregateExpression.Accumulator
        {
            public MinAccumulator(ColumnMetadata metadata, ComparerSource context) : base(metadata, context)
            {
            }
            
            /// <summary>
            /// The input replaces the state when CompareValues on the state against the input is
            /// negative. CreateAccumulator uses this class for MaxName.
            /// </summary>
            public override IValue AccumulateValue(CountingValue state, IValue value)
            {
                IValue chosen = state.IsNull() ? value : state.CompareValues(value, this.GetContext()) < 0 ? value : state;
                state.ReplaceValue(chosen.GetValue());
                IValue result = state;
                return result;
            }
        }
        
        /// <summary>
        /// The name comes from routine.h(). The routine is registered, so Contains(routine) returns
        /// true for this expression.
        /// </summary>
        public AggregateExpression(RoutineReference routine, IRelation parent) : base(routine.h(), parent)
        {
            this.routine = routine;
            this.Register(routine);
        }
        
        /// <summary>
        /// The accumulator is advanced first, then the visitor is kept for GetRows. Bind must
        /// already have built the accumulator.
        /// </summary>
        public void AdvanceRow(IRowVisitor rows, int position, bool increment)
        {
            this.accumulator.Advance(rows, position, increment);
            this.rows = rows;
        }

        /// <summary>
        /// Appended to generated aliases for "*" arguments that have no alias of their own.
        /// </summary>
        private static int aliasSuffix = 1;
        
        /// <summary>
        /// Matches this expression's name against the AggregateFunction names in a fixed order. The
        /// argument's descriptor (ordinal -1) supplies the metadata for the type-aware
        /// accumulators, and a name that matches nothing gets PassThroughAccumulator.
        /// </summary>
        protected virtual AggregateExpression.Accumulator CreateAccumulator(ColumnRef2 source, ComparerSource context)
        {
            ColumnMetadata metadata = source.GetDescriptor(-1, 0);
            AggregateExpression.Accumulator result;
            bool mismatch = !IdentifierComparer.NamesEqual(this.GetName(), AggregateFunction.CountName);
            if (!mismatch)
            {
                result = new AggregateExpression.RowNumberAccumulator(context);
            }
            else
            {
                mismatch = !IdentifierComparer.NamesEqual(this.GetName(), AggregateFunction.CountBigName);
                if (!mismatch)
                {
                    result = new AggregateExpression.RankAccumulator(context);
                }
                else
                {
                    // The two counting names are tested before this check, so "*" is accepted only
                    // for them. Any other function bound to "*" throws here.
                    mismatch = !this.isStar;
                    if (!mismatch)
                    {
                        throw new Exception("Aggregate function " + this.GetName().ToUpper() + " cannot contain \'*\' argument");
                    }

                    mismatch = !IdentifierComparer.NamesEqual(this.GetName(), AggregateFunction.AverageName);
                    if (!mismatch)
                    {
                        result = new AggregateExpression.RunningAccumulator(metadata, context);
                    }
                    else
                    {
                        mismatch = !IdentifierComparer.NamesEqual(this.GetName(), AggregateFunction.VarianceName);
                        if (!mismatch)
                        {
                            result = new AggregateExpression.PreviousValueAccumulator(metadata, context);
                        }
                        else
                        {
                            mismatch = !IdentifierComparer.NamesEqual(this.GetName(), AggregateFunction.VariancePopName);
                            if (!mismatch)
                            {
                                result = new AggregateExpression.RunningAverageAccumulator(metadata, context);
                            }
                            else
                            {
                                mismatch = !IdentifierComparer.NamesEqual(this.GetName(), AggregateFunction.StdDevName);
                                if (!mismatch)
                                {
                                    result = new AggregateExpression.SqrtPreviousAccumulator(metadata, context);
                                }
                                else
                                {
                                    mismatch = !IdentifierComparer.NamesEqual(this.GetName(), AggregateFunction.StdDevPopName);
                                    if (!mismatch)
                                    {
                                        result = new AggregateExpression.SqrtAccumulator(metadata, context);
                                    }
                                    else
                                    {
                                        mismatch = !IdentifierComparer.NamesEqual(this.GetName(), AggregateFunction.MinName);
                                        if (!mismatch)
                                        {
                                            result = new AggregateExpression.MaxAccumulator(metadata, context);
                                        }
                                        else
                                        {
                                            mismatch = !IdentifierComparer.NamesEqual(this.GetName(), AggregateFunction.MaxName);
                                            if (!mismatch)
                                            {
                                                result = new AggregateExpression.MinAccumulator(metadata, context);
                                            }
                                            else
                                            {
                                                mismatch = !IdentifierComparer.NamesEqual(this.GetName(), AggregateFunction.SumName);
                                                if (!mismatch)
                                                {
                                                    result = new AggregateExpression.NumericAccumulator(metadata, context);
                                                }
                                                else
                                                {
                                                    mismatch = !IdentifierComparer.NamesEqual(this.GetName(), AggregateFunction.MedianName);
                                                    if (!mismatch)
                                                    {
                                                        result = new AggregateExpression.FirstValueAccumulator(metadata, context);
                                                    }
                                                    else
                                                    {
                                                        result = new AggregateExpression.PassThroughAccumulator(metadata, context);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// The assertion requires BindArguments to have supplied an argument. The argument is bound
        /// before the accumulator is built, so the descriptor read in CreateAccumulator comes from
        /// a bound argument.
        /// </summary>
        public override void Bind(ExecutionContext context)
        {
            AssertHelper.Assert(!(this.argument == null));
            this.argument.Bind(context);
            this.accumulator = this.CreateAccumulator(this.argument, context.co());
        }
        
        protected override IValue EvaluateDefault(IRowVisitor rows)
        {
            // A "*" argument always contributes the constant one, so counting does not depend on
            // what the replacement query would evaluate to.
            IValue value = this.isStar ? ConstantValue2.One : this.argument.Evaluate(rows);
            IValue result = this.accumulator.Combine(value);
            return result;
        }
        
        /// <summary>
        /// Produces the finished value for the slot chosen by the last AdvanceRow.
        /// </summary>
        public override IValue Accumulate(IRowVisitor rows)
        {
            IValue result = this.accumulator.FinishRow(rows);
            return result;
        }
        
        /// <summary>
        /// Stores the replacement as the argument unless "*" was already seen. A Record whose cD()
        /// is "*" marks the expression as starred, and a constant-one PageQuery replaces it under
        /// the record's alias or a generated one.
        /// </summary>
        public override void BindArguments(ColumnRef2 previous, ColumnRef2 replacement)
        {
            Record record;
            string alias;
            bool skip;
            if (!this.isStar)
            {
                skip = replacement == null || !(replacement is Record);
                if (!skip)
                {
                    record = (Record)replacement;
                    skip = !IdentifierComparer.NamesEqual(record.cD(), "*");
                    if (!skip)
                    {
                        this.isStar = true;
                        alias = record.Do();
                        skip = !IdentifierComparer.IsNullOrEmpty(alias);
                        if (!skip)
                        {
                            // For example, an expression named COUNT with an empty alias gets
                            // "COUNT_1".
                            alias = this.GetName() + "_" + AggregateExpression.aliasSuffix;
                        }

                        replacement = new PageQuery(new ColumnRef((ValueKind)4, "1"), this, alias);
                    }
                }

                this.argument = replacement;
            }
        }
        
        public override TypedList<ColumnRef2> GetArguments()
        {
            TypedList<ColumnRef2> list, result;
            bool hasArgument = !(this.argument == null);
            if (!hasArgument)
            {
                result = null;
            }
            else
            {
                list = new TypedList<ColumnRef2>();
                list.Add(this.argument);
                result = list;
            }

            return result;
        }
        
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            return result;
        }
        
        /// <summary>
        /// Whether an aggregate sits inside the argument; false while no argument is bound.
        /// </summary>
        public override bool IsAggregate()
        {
            bool result = this.argument != null && this.argument.IsAggregate();
            return result;
        }
        
        /// <summary>
        /// Always false, unlike the base, which asks the parent.
        /// </summary>
        public override bool IsDistinct()
        {
            bool result = false;
            return result;
        }
        
        public override bool IsAggregateOnly()
        {
            bool result = true;
            return result;
        }
        
        public override string GetArgumentName()
        {
            string result = this.argument.GetArgumentName();
            return result;
        }
        
        /// <summary>
        /// True for the averaging, variance, standard-deviation and MedianName accumulators, which
        /// all derive from RunningAccumulator; false before Bind.
        /// </summary>
        public bool UsesRunningCount()
        {
            bool result = this.accumulator != null && this.accumulator is AggregateExpression.RunningAccumulator;
            return result;
        }
        
        public bool IsCountFunction()
        {
            bool result = IdentifierComparer.NamesEqual(this.GetName(), "COUNT");
            return result;
        }
        
        /// <summary>
        /// Prefers routine.n() and falls back to ColumnBinder.f(routine) when that is null or
        /// empty.
        /// </summary>
        public override string GetDisplayName()
        {
            string name = this.routine.n();
            string result = IdentifierComparer.IsNullOrEmpty(name) ? ColumnBinder.f(this.routine) : name;
            return result;
        }
        
        public override int Index()
        {
            int result = this.indexValue;
            return result;
        }
        
        public override void SetIndex(int index)
        {
            this.indexValue = index;
        }
        
        public override int Depth()
        {
            int result = this.depthValue;
            return result;
        }
        
        public override void SetDepth(int depth)
        {
            this.depthValue = depth;
        }
        
        /// <summary>
        /// Returns a one-element array holding this expression itself.
        /// </summary>
        public override IRelation[] GetOperands()
        {
            IRelation[] result;
            IRelation[] operands = new IRelation[1];
            operands[0] = this;
            result = operands;
            return result;
        }

        /// <summary>
        /// Built once from the accumulator's result type, with size, scale and precision derived
        /// from it by ColumnTypeMapper. Later calls return the cached descriptor whatever ordinal
        /// they pass.
        /// </summary>
        protected override ColumnMetadata CreateDescriptor(int ordinal, int options)
        {
            int typeCode, size, scale, precision;
            ColumnMetadata result;
            bool missing = this.resultDescriptor == null;
            if (!missing)
            {
                result = this.resultDescriptor;
            }
            else
            {
                typeCode = this.accumulator.GetResultType();
                size = ColumnTypeMapper.t(typeCode);
                scale = ColumnTypeMapper.W(typeCode);
                precision = ColumnTypeMapper.p(typeCode, size);
                this.resultDescriptor = new ExtendedDescriptor(ordinal, "", "", "", "", this.GetName(), this.GetDisplayName(), typeCode, 0, size, precision, scale, false, false, false, true, true, false, false, null, null, null);
                result = this.resultDescriptor;
            }

            return result;
        }
        
        public IRowVisitor GetRows()
        {
            IRowVisitor result = this.rows;
            return result;
        }
    }
}

/*
 * Per-row window function strategies built on WindowFunction hooks. SelectRow picks the state for
 * a row index, either reusing the item stored in rows or creating a fresh state of the kind the
 * function needs. Compute folds one input into that state, and Finish, where overridden, converts
 * the state into the result. GetFunctionId, GetScale and GetBufferSize report result type codes,
 * and Handle rejects clause combinations a function cannot take. Several functions read row
 * position from their WindowOperator owner through IsFirstRow and GetFrameEnd.
 */
using System;
using EvdeFen.Sql;

namespace QueryRewriting {
	/// <summary>
	/// Keeps the first value converted to a wider type, merges later values through NodeBase.k, and
	/// calls Increment on the state for every Compute.
	/// </summary>
	internal class WidenedValueFunction : WindowFunction {
		public WidenedValueFunction(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor)
            : base(expression, column, cursor) { }
		
		protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 input) {
			
			// Only the first value is widened, following the type code; for example, an INT16 held
			// as Int16 is stored as Int64 and a UINT8 byte as UInt32. Codes not listed are stored
			// unchanged.
			if (state.IsHeldObjectEmpty()) {
				
				Object value = input.GetHeldObject();

                int type = input.GetHeldIndex();

                if (type == NodeBase.OA.R.l()) { 
					value = (Int64)(int)value;
				} else if (type == NodeBase.OA.cmu.l()) { //INT16
					
					value = (Int64)(Int16)value;
					
				} else if (type == NodeBase.OA.cmt.l()) { //INT8
					
					value = (Int32)(SByte)value;
					
				} else if (type == NodeBase.OA.T.l()) { //UINT32
					
					value = (UInt64)(UInt32)value;
						
				} else if (type == NodeBase.OA.n.l()) { //UINT16
					
					value = (UInt64)(UInt16)value;
					
				} else if (type == NodeBase.OA.o.l()) {	//UINT8
					
					value = (UInt32)(Byte)value;
				}

                state.SetHeldObject(value);

            } else {
				// Later rows combine the running state with the input through NodeBase.k in the
				// function context, and only the resulting held object is kept.
				state.SetHeldObject(NodeBase.k((IObjectHolder2)state, input, GetContext()).GetHeldObject());
			}
			
			state.Increment();
			
			return state;
		}
		
		/// <summary>
		/// Maps the base code to the wider result code: 14 becomes 11, 10 and 11 become 12, and all
		/// others pass through.
		/// </summary>
		public override int GetFunctionId() {
			
			int type = base.GetFunctionId();

            int code = type;

            switch (code) {

                case 14:
                    return 11;

                case 10: case 11:
                    return 12;

                default:
                    return type;
            }
		}
		
		/// <summary>
		/// Widening is decided by type alone: false for 7 and true otherwise, whatever the caller
		/// passes.
		/// </summary>
		public override int GetScale(int type, bool widen) {
			
			return base.GetScale(type,
				(type != 7)
			);
		}
		
		/// <summary>
		/// Same rule as GetScale: widen is false only for type 7.
		/// </summary>
		public override int GetBufferSize(int type, int size, bool widen) {
			
			return base.GetBufferSize(type, size,
				(type != 7)
			);
		}
		
		public override bool IsStreaming() {
			
			return true;
		}
	}
	
	/// <summary>
	/// Adds a Finish step that runs the held value through NodeBase.t with the state's counter, and
	/// narrows the result code to 7 or 8.
	/// </summary>
	internal class CachedTypeFunction : WidenedValueFunction {
	/// <summary>
	/// -99 marks that no id has been computed yet; after the first call the cached code is returned
	/// without asking the base again.
	/// </summary>
	private int cachedId = -99;
		
	public CachedTypeFunction(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor)
            : base(expression, column, cursor) { }
	
	/// <summary>
	/// Overridable hooks that choose which counter and which held object Finish uses.
	/// </summary>
	protected virtual Int64 ReadLongValue(AggregateState state) { return state.GetCounter(); }

        protected virtual Object ReadObjectValue(IObjectHolder2 holder) { return holder.GetHeldObject(); }
		
		/// <summary>
		/// Null or empty states are returned as they are; otherwise the held object becomes the one
		/// from NodeBase.t(state, counter).
		/// </summary>
		protected override IObjectHolder2 Finish(AggregateState state) {

            if (state == null || state.IsHeldObjectEmpty())
				return state;

            IObjectHolder2 result = NodeBase.t(state, ReadLongValue(state));

            state.SetHeldObject(ReadObjectValue(result));

            return state;
		}

        public override int GetFunctionId() {

            if (cachedId != -99)
                return cachedId;

            int type = base.GetFunctionId();

            // Any base code other than 7 collapses to 8; for example, base type 14, which
            // WidenedValueFunction reports as 11, ends up as 8.
            cachedId = (type == 7) ? 7 : 8;

            return cachedId;
        }
	}
	
	/// <summary>
	/// Numbers rows through the state's counter: each computed row calls Increment and stores the
	/// counter cast to int; the id is 11.
	/// </summary>
	internal class RowNumberFunction : WindowFunction {
		/// <summary>
		/// Set by SelectRow and read by the next Compute, so the two must be called in that order
		/// for the same row.
		/// </summary>
		private Boolean skipCompute;
		
		public RowNumberFunction(AggregateExpression expression, IWriterCursor cursor) : base(expression, null, cursor) { }
		
		protected virtual Object ReadIntValue(AggregateState state) { return (int)state.GetCounter(); }

        protected override AggregateState SelectRow(IItemList rows,
								int index, Boolean skip) {
			
			skipCompute = skip;
			
			// An index past the stored rows starts a new state holding 0.
			return ((rows.Count <= index) ? new ObjectValueNode((object)0)
					: (AggregateState)rows.GetItemAt(index));
		}
		
		protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 input) {

            // A row selected with skip leaves the state, and so the counter, unchanged.
            if (skipCompute)
				return state;

            state.Increment();

			state.SetHeldObject(ReadIntValue(state));

            return state;
		}
		
		public override bool IsStreaming() {
			
			return true;
		}
		
		public override int GetFunctionId() {
			
			return 11;
		}
	}
	
	/// <summary>
	/// Same numbering, but the counter is stored without the int cast and the id is 12.
	/// </summary>
	internal class BigRowNumberFunction : RowNumberFunction {
		
		public BigRowNumberFunction(AggregateExpression expression, IWriterCursor cursor) : base(expression, cursor) { }
		
		protected override Object ReadIntValue(AggregateState state) { return state.GetCounter(); }

        public override int GetFunctionId() {
            return 12;
        }
	}
	
	/// <summary>
	/// Compute leaves the state untouched, so whatever SelectRow supplied is the result.
	/// </summary>
	internal class PassThroughFunction : WindowFunction {
		
		public PassThroughFunction(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor) : base(expression, column, cursor) { }
		
		protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 input) { return state; }
	}
	
	/// <summary>
	/// Feeds each input, together with offset and defaultValue, into a LagLeadBuffer whose shift
	/// methods do the offsetting.
	/// </summary>
	internal class LagFunction : WindowFunction {
		private int offset;
		private Object defaultValue;
		
		private Boolean initialized;
		private Boolean ignoreNulls;
		
		/// <summary>
		/// Last non-null input seen since the owner's first row; it fills nulls when ignoreNulls is
		/// on.
		/// </summary>
		private Object lastValue = null;
		
		public LagFunction(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor)
            : base(expression, column, cursor) { ignoreNulls = (((WindowOperator)expression).GetOptions() != null) &&
				(Boolean)((WindowOperator)expression).GetOptions().Y("ignore_nulls"); }
		
		/// <summary>
		/// Evaluates the offset, which is 1 without a first argument, and the default value, which
		/// is null without a second; the default is converted to this function's result type and
		/// scale. A negative offset throws. initialized stays false while the owner reports a null
		/// operand, so in that case the arguments are evaluated again on every row.
		/// </summary>
		private void InitializeArguments(ResultList<IObjectHolder2> arguments) {
			if (initialized) return;
			
			offset = (arguments == null || arguments.ra() < 1) ? 1 : GetContext().Pop(
					true).ug(arguments.LB(0).GetHeldObject(), 1);
			
			if (offset < 0)
				throw ExceptionConverter.WrapRecord(new ErrorRecord(393217, "Offset parameter for LAG function cannot be a negative value."));

            defaultValue = (arguments == null || arguments.ra() < 2) ? null : GetContext().Push(
					true).nv(GetContext().Push(true).Tu(
						arguments.LB(1).GetHeldObject()), GetFunctionId(),
					GetScale(GetFunctionId(), true));
			
			initialized = !GetOwner().HasNullOperand();
		}
		
		/// <summary>
		/// With ignoreNulls on, a null is replaced by the last non-null value, so inputs 5, null, 7
		/// become 5, 5, 7; a null before any non-null value stays null.
		/// </summary>
		private Object ApplyIgnoreNulls(Object value) {
			if (!ignoreNulls) return value;
			
			if (value != null) {
				lastValue = value;
				
			} else {
				value = lastValue;
			}
			
			return value;
		}

        /// <summary>
        /// An index past the stored rows gets a new LagLeadBuffer built with null.
        /// </summary>
        protected override AggregateState SelectRow(IItemList rows, int index, Boolean skip) {

            return ((rows.Count <= index) ? new LagLeadBuffer(null)
                    : (AggregateState)rows.GetItemAt(index));
        }
		
		/// <summary>
		/// Rejects a missing ORDER BY, a frame clause and an owner with HasSpecialInner set, each
		/// through its own Throw helper.
		/// </summary>
		public override void Handle(String name,
								ITreeNode scope, ITreeNode argument, ITreeNode order, Boolean hasFrame) {
			
			if (order == null)
				ThrowOrderByRequired(name);
			
			if (hasFrame)
				ThrowFrameNotAllowed(name);
			
			if (GetOwner().HasSpecialInner())
				ThrowDistinctNotSupported(name);
		}
		
		protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 input) {

            WindowOperator window = (WindowOperator)GetOwner();

            InitializeArguments(window.GetArgValues());

            // Clearing lastValue at the first row keeps a fill from carrying over from rows before
            // it.
            if (window.IsFirstRow())
				lastValue = null;

            // With a null operand the buffer uses ShiftWithOffset, otherwise ShiftWithLag; both
            // receive the value after any null fill.
            if (GetOwner().HasNullOperand()) {
				((LagLeadBuffer)state).ShiftWithOffset(ApplyIgnoreNulls(input.GetHeldObject()), offset, defaultValue);
            } else {
				((LagLeadBuffer)state).ShiftWithLag(ApplyIgnoreNulls(input.GetHeldObject()), offset, defaultValue);
			}
			
			return state;
		}
		
		public override Boolean RequiresValue() {
			return false;
		}
		
		public override Boolean IsStreaming() {
			return false;
		}
	}
	
	internal class MinFunction : WindowFunction {
		
		public MinFunction(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor) : base(expression, column, cursor) { }
		
		protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 input) {

            IObjectHolder2 chosen = state;

            // An empty state takes the input; otherwise the input replaces the held value only
            // when CompareHeldObject returns a negative number. Only the held object is copied
            // into the state.
            if (state.IsHeldObjectEmpty() || (state.CompareHeldObject(input, GetContext()) < 0))
				chosen = input;
			
			state.SetHeldObject(chosen.GetHeldObject());
			
			return state;
		}
		
		public override bool IsStreaming() {
			
			return true;
		}
	}
	
	/// <summary>
	/// Passes inputs of numeric type into a BufferState and lets BufferState.Accumulate produce the
	/// result in Finish.
	/// </summary>
	internal class NumericValueFunction : CachedTypeFunction {
	private bool isNumeric = false;
	/// <summary>
	/// The type test runs once, on the first non-empty input, and every later row reuses its
	/// verdict.
	/// </summary>
	private bool checkType = true;
	
	public NumericValueFunction(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor)
            : base(expression, column, cursor) { }

        protected override AggregateState SelectRow(IItemList rows,
								int index, Boolean skip) {
			
			return ((rows.Count <= index) ? new BufferState()
					: (AggregateState)rows.GetItemAt(index));
		}
		
		protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 input) {
			
			if (checkType && !input.IsHeldObjectEmpty()) {

                int type = input.GetHeldIndex();

                isNumeric = type == NodeBase.OA.U.l() ||
					type == NodeBase.OA.p.l()	||
					type == NodeBase.OA.L.l()	||
					NodeBase.OA.k(type);
				
				checkType = false;
			}
			
			// The input holder itself is stored as the held object, not the value it holds.
			if (isNumeric)
				state.SetHeldObject(input);
			
			return state;
		}
		
		/// <summary>
		/// Accumulate receives the result code from CachedTypeFunction.GetFunctionId, which is 7 or
		/// 8.
		/// </summary>
		protected override IObjectHolder2 Finish(AggregateState state) {

            if (state == null || state.IsHeldObjectEmpty())
				return state;

            BufferState buffer = (BufferState)state;

            buffer.Accumulate(GetFunctionId(), GetContext());
			
			return state;
		}
	}
	
	internal class MaxFunction : WindowFunction {
		
		public MaxFunction(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor) : base(expression, column, cursor) { }
		
		protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 input) {

            IObjectHolder2 chosen = state;

            // Mirror of MinFunction: the input wins when CompareHeldObject returns a positive
            // number.
            if (state.IsHeldObjectEmpty() || (state.CompareHeldObject(input, GetContext()) > 0))
				chosen = input;
			
			state.SetHeldObject(chosen.GetHeldObject());
			
			return state;
		}
		
		public override bool IsStreaming() {
			
			return true;
		}
	}
	
	internal class NtileFunction : WindowFunction {
		
		public NtileFunction(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor) : base(expression, column, cursor) { }
		
		protected override AggregateState SelectRow(IItemList rows,
								int index, Boolean skip) {
			
			return ((rows.Count <= index) ? new RankState((Int64)1)
					: (AggregateState)rows.GetItemAt(index));
		}
		
		public override void Handle(String name,
								ITreeNode scope, ITreeNode argument, ITreeNode order, Boolean hasFrame) {
			
			if (order == null)
				ThrowOrderByRequired(name);
			
			if (hasFrame)
				ThrowFrameNotAllowed(name);
			
			if (GetOwner().HasSpecialInner())
				ThrowDistinctNotSupported(name);
			
			// NTILE is also limited to a scope that is a root GeneratedColumn.
			if (!(scope is GeneratedColumn && scope.IsRoot()))
				throw ExceptionConverter.WrapRecord(new ErrorRecord(393217, "Only an outer scope or standalone expressions and sub-queries are allowed in the function 'NTILE'"));
		}
		
		protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 input) {
			
			// Code 11 is unboxed as int and 12 as Int64, the same pairing RowNumberFunction and
			// BigRowNumberFunction report; any other code throws.
			int type = input.GetHeldCount();

            if (type != 11 &&
					type != 12)
				throw ExceptionConverter.WrapRecord(new ErrorRecord(393217, "Only constant integer value is allowed in the 'NTILE' argument."));

            Int64 buckets = (type == 11) ?
					(int)input.GetHeldObject() : (Int64)input.GetHeldObject();

            // Zero or negative bucket counts throw, as with NTILE(0).
            if (buckets <= 0)
				throw ExceptionConverter.WrapRecord(new ErrorRecord(393217, "Function 'NTILE' takes only positive integer values"));
			
			WindowOperator window = (WindowOperator)GetOwner();
			
			((RankState)state).Advance(buckets, window.GetFrameEnd(), window.IsFirstRow());
			
			return state;
		}
	}
	
	internal class PercentRankFunction : WindowFunction {
		
		public PercentRankFunction(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor) : base(expression, column, cursor) { }
		
		protected override AggregateState SelectRow(IItemList rows,
								int index, Boolean skip) {
			
			// New rows start from AverageState(0.0).
			return ((rows.Count <= index) ? new AverageState(0.0)
					: (AggregateState)rows.GetItemAt(index));
		}
		
		public override void Handle(String name,
								ITreeNode scope, ITreeNode argument, ITreeNode order, Boolean hasFrame) {
			
			if (order == null)
				ThrowOrderByRequired(name);
			
			if (hasFrame)
				ThrowFrameNotAllowed(name);
			
			if (GetOwner().HasSpecialInner())
				ThrowDistinctNotSupported(name);
		}
		
		/// <summary>
		/// Accumulate gets the frame end, the first-row flag and whether HasNullOperand is
		/// non-zero; the input value is not used.
		/// </summary>
		protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 input) {
			
			WindowOperator window = (WindowOperator)GetOwner();

            ((AverageState)state).Accumulate(window.GetFrameEnd(),
				window.IsFirstRow(),
				(window.HasNullOperand() != 0));

            return state;
		}
		
		public override bool IsStreaming() {
			
			return true;
		}
		
		public override int GetFunctionId() {
			
			return 8;
		}
	}
	
	/// <summary>
	/// persistent chooses PersistentCountAggregate over CountAggregate for new states, and Compute
	/// treats every state as a CountAggregate.
	/// </summary>
	internal class OffsetRowFunction : WindowFunction {
		private Boolean persistent;
		
		public OffsetRowFunction(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor, bool persistent)
            : base(expression, column, cursor) { this.persistent =
				persistent; }
		
		public override void Handle(String name,
				ITreeNode scope, ITreeNode argument, ITreeNode order, Boolean hasFrame) {
			
			if (order == null)
				ThrowOrderByRequired(name);
			
			if (hasFrame)
				ThrowFrameNotAllowed(name);
			
			if (GetOwner().HasSpecialInner())
				ThrowDistinctNotSupported(name);
		}
		
		protected override AggregateState SelectRow(IItemList rows,
								int index, Boolean skip) {

            return ((rows.Count > index) ? (AggregateState)rows.GetItemAt(index)
                    : ((!persistent) ? new CountAggregate() : new PersistentCountAggregate()));
        }
		
		/// <summary>
		/// Only the null-operand flag, the first-row flag and the context feed the count; the input
		/// is ignored.
		/// </summary>
		protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 input) {
            
            WindowOperator window = (WindowOperator)GetOwner();

            ((CountAggregate)state).Accumulate(
				window.HasNullOperand(),
				window.IsFirstRow(),
				GetContext()
			);

            return state;
		}
		
		public override int GetFunctionId() {
			
			return 12;
		}
	}
	
	/// <summary>
	/// Overrides SelectRow to start new rows from SimpleCountAggregate, while Handle, Compute and
	/// id 12 come from OffsetRowFunction.
	/// </summary>
	internal class LeadRowFunction : OffsetRowFunction {
		
		public LeadRowFunction(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor) : base(expression, column, cursor, true) { }
		
		protected override AggregateState SelectRow(IItemList rows,
								int index, Boolean skip) {
			
			return ((rows.Count <= index) ? new SimpleCountAggregate()
					: (AggregateState)rows.GetItemAt(index));
		}
	}
}

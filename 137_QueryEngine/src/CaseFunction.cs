/*
 * Implements CASE as a scalar function. Evaluate reads args as an input value, then WHEN/THEN
 * pairs, then an optional trailing ELSE, and returns the THEN of the first WHEN that matches. A
 * null input makes each WHEN act as a condition tested with StringUtil.Ax; a non-null input is
 * compared for equality with each WHEN through the shared comparer. BindArguments folds the types
 * of the THEN and ELSE values through PromoteType to give the result column type.
 */
using System;
namespace QueryEngine {
	internal sealed class CaseFunction : ScalarFunctionBase {
		
		/// <summary>
		/// One comparer instance serves every CaseFunction.
		/// </summary>
		private static ValueComparer comparer = new ValueComparer();
		
		private bool deterministic;
		
		public CaseFunction() : 
				this(false) {
		}
		
		public CaseFunction(bool deterministic) : 
				base("CASE", -99, 1, 255) {
			this.deterministic = deterministic;
		}
		
		public override object Evaluate(EvaluationContext context, object[] args) {
			bool hasElse;
			int lastWhen;
			int index;
			bool matched;
			object input;
			bool equal;
			if ((args.Length > 0)) {
				// An even count leaves one ELSE at the end: six args give hasElse true and
				// lastWhen 4, so the WHENs sit at 1 and 3; five args also give lastWhen 4 but have
				// no ELSE.
				hasElse = ((args.Length % 2) 
							== 0);
				lastWhen = (hasElse ? 
							(args.Length - 2) : 
							(args.Length - 1));
				if ((args[0] == null)) {
					for (index = 1; (index <= lastWhen); index = (index + 2)) {
						matched = false;
						try {
							// A null WHEN throws on ToString, and that exception is caught like
							// any failure in StringUtil.Ax, so the WHEN counts as not matched.
							matched = StringUtil.Ax(args[index].ToString(), false);
						}
						catch (System.Exception ) {
						}
						if (matched) {
							return args[(index + 1)];
						}
					}
				}
				else {
					input = args[0];
					for (index = 1; (index <= lastWhen); index = (index + 2)) {
						equal = comparer.Y(input, args[index], CompareOp.Equal);
						if (equal) {
							return args[(index + 1)];
						}
					}
				}
				return (hasElse ? 
							args[(args.Length - 1)] : 
							null);
			}
			return null;
		}
		
		public override IParameterBinding BindArguments(IParameterBinding[] args) {
			bool hasElse = ((args.Length % 2) 
						== 0);
			int last = (hasElse ? 
						(args.Length - 2) : 
						(args.Length - 1));
			int type = -99;
			// With an ELSE, the last step moves by one so that args[index + 1] reaches it: for six
			// args, index runs 1, 3, 4, and the types are read at 2, 4 and 5.
			for (int index = 1; (index <= last); 
			index = ((hasElse && ((index + 2) > last)) ? 
						(index + 1) : 
						(index + 2))) {
				if ((args[(index + 1)].GetTarget() != null)) {
					if (args[(index + 1)].GetTarget().U() != DataKind.Null) {
						type = PromoteType(type, args[(index + 1)].GetTarget().M());
					}
				}
				else {
					if ((args[(index + 1)].GetSource() != null)) {
						// A column source is promoted into the accumulated type like any other
						// THEN value.
						type = PromoteType(type, args[(index + 1)].GetSource().mm());
					}
				}
			}
			return new SchemaBinding(new ColumnDefinition3(-1, "", "", "", "", this.GetName(), 
							this.GetName(), type, 0, 0, 0, 0, false, false, false, true, 
							true, false, false, null, null, null), null);
		}
		
		public override bool IsDeterministic() {
			return this.deterministic;
		}
		
		/// <summary>
		/// Merges two type codes, where -99 means none yet: equal codes stay as they are,
		/// PromoteType(10, 2) gives 11, (11, 12) gives 12, (12, 7) gives 8, and any pair not listed
		/// gives 16.
		/// </summary>
		private static int PromoteType(int current, int next) {
			if ((current == -99)) {
				return next;
			}
			if ((current == next)) {
				return next;
			}
			if ((current == 12)) {
				if (((next == 2) 
							|| ((next == 10) 
							|| ((next == 11) 
							|| (next == 12))))) {
					return 12;
				}
				if (((next == 7) 
							|| ((next == 8) 
							|| (next == 15)))) {
					return 8;
				}
				return 16;
			}
			if (((current == 11) 
						|| ((current == 10) 
						|| (current == 2)))) {
				if ((next == 12)) {
					return 12;
				}
				if (((next == 2) 
							|| ((next == 10) 
							|| (next == 11)))) {
					return 11;
				}
				if (((next == 7) 
							|| ((next == 8) 
							|| (next == 15)))) {
					return 8;
				}
				return 16;
			}
			if (((current == 8) 
						|| ((current == 15) 
						|| (current == 7)))) {
				if (((next == 2) 
							|| ((next == 7) 
							|| ((next == 8) 
							|| ((next == 10) 
							|| ((next == 11) 
							|| ((next == 12) 
							|| (next == 15)))))))) {
					return 8;
				}
			}
			return 16;
		}
	}
}

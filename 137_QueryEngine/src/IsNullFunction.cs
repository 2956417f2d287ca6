/*
 * Holds ISNULL and the aggregate functions. ISNULL evaluates to its first argument unless that is
 * null or its Helper.hr text is empty, and then to its second. It binds its type from the first
 * argument, using the second when the first is a NULL literal. AggregateFunction gives every
 * aggregate one BindArguments that takes the result type from its single argument and adjusts it
 * by function name. The subclasses only supply a name, a fixed type or -99, and a per-call
 * Evaluate.
 */
namespace QueryEngine {
	internal sealed class IsNullFunction : ScalarFunctionBase {
		
		private bool deterministic;
		
		public IsNullFunction() : 
				this(false) {
		}
		
		public IsNullFunction(bool deterministic) : 
				base("ISNULL", -99, 2, 2) {
			this.deterministic = deterministic;
		}
		
		public override object Evaluate(EvaluationContext context, object[] args) {
			this.ValidateArguments(args);
			if (((args[0] != null) 
						&& (ScalarFunctionBase.Helper.hr(args[0], null).Length > 0))) {
				return args[0];
			}
			return args[1];
		}
		
		public override IParameterBinding BindArguments(IParameterBinding[] args) {
			// 16 is the type used when there are no arguments, or when the first argument has
			// neither a source nor a target.
			int type = 16;
			if ((args.Length > 0)) {
				// A column source takes precedence over a literal target.
				if ((args[0].GetSource() != null)) {
					type = args[0].GetSource().mm();
				}
				else {
					if ((args[0].GetTarget() != null)) {
						if (((args[0].GetTarget().U() == DataKind.Null) 
									&& (args.Length > 1))) {
							type = ((args[1].GetSource() != null) ? args[1].GetSource().mm() : args[1].GetTarget().M());
						}
						else {
							type = args[0].GetTarget().M();
						}
					}
				}
			}
			return new SchemaBinding(new ColumnDefinition3(-1, "", "", "", "", this.GetName(), this.GetName(), type, 0, 0, 
							0, 0, false, false, false, true, true, false, false, null, null, null), 
						null);
		}
		
		public override bool IsDeterministic() {
			return this.deterministic;
		}
		
		public override bool IsVariadic() {
			return true;
		}
	}
	
	
	
	
	
	internal abstract class AggregateFunction : ScalarFunctionBase {
		
		private bool deterministic;
		
		public abstract override object Evaluate(EvaluationContext context, object[] args);
		
		public AggregateFunction(string name, int type, bool deterministic) : 
				base(name, type, 1, 1) {
			this.deterministic = deterministic;
		}
		
		public override bool IsVariadic() {
			return true;
		}
		
		public override IParameterBinding BindArguments(IParameterBinding[] args) {
			// The value from GetArgumentCount is used as the result type. Only when it is -99 on
			// an aggregate is the type taken from the argument; otherwise it is bound as it is.
			int type = this.GetArgumentCount();
			if (((type == -99) 
						&& this.IsAggregate())) {
				// Aggregates bind exactly one argument; any other count throws.
				if ((args.Length != 1)) {
					throw ExceptionFactory.S("Function", ExceptionFactory.p("Wrong list of parameters in the aggregate function {0}", 
									new object[] {
										this.GetName()}));
				}
				if ((args[0].GetTarget() != null)) {
					MarkerStyle value = args[0].GetTarget();
					type = value.M();
				}
				else {
					if ((args[0].GetSource() != null)) {
						IColumnInfo column = args[0].GetSource();
						type = column.mm();
					}
				}
				if (StringUtil.Ay("SUM", this.GetName())) {
					// SUM widens its input: type 2 becomes 11, types 10 and 11 become 12, and
					// other types pass through.
					if ((type == 2)) {
						type = 11;
					}
					else {
						if (((type == 10) 
									|| (type == 11))) {
							type = 12;
						}
					}
				}
				else {
					if ((StringUtil.Ay("AVG", this.GetName()) 
								|| StringUtil.Ay("MEDIAN", this.GetName()))) {
						// AVG and MEDIAN keep types 5, 6, 7 and 17 and bind every other type as 8,
						// so an input of type 2 binds as 8.
						if ((((type != 5) 
									&& ((type != 6) 
									&& ((type != 7) 
									&& (type != 17)))) 
									|| (type == 2))) {
							type = 8;
						}
					}
					else {
						if (StringUtil.Ay("COUNT", this.GetName())) {
							// COUNT binds as 11 whatever its argument.
							type = 11;
						}
					}
				}
				return new SchemaBinding(new ColumnDefinition3(-1, "", "", "", "", this.GetName(), this.GetName(), type, 0, 0, 
								0, 0, false, false, false, true, true, false, false, null, null, null), 
							null);
			}
			return new SchemaBinding(new ColumnDefinition3(-1, "", "", "", "", this.GetName(), this.GetName(), type, 0, 0, 
							0, 0, false, false, false, true, true, false, false, null, null, null), 
						null);
		}
		
		public override bool IsAggregate() {
			return true;
		}
		
		public override bool IsDeterministic() {
			return this.deterministic;
		}
	}
	
	
	
	
	
	internal sealed class CountFunction : AggregateFunction {
		
		public CountFunction(bool deterministic) : 
				base("COUNT", 11, deterministic) {
		}
		
		public override object Evaluate(EvaluationContext context, object[] args) {
			// Yields 1 for each call, whatever the arguments.
			return 1;
		}
	}
	
	
	internal sealed class CountBigFunction : AggregateFunction {
		
		public CountBigFunction(bool deterministic) : 
				base("COUNT_BIG", 12, deterministic) {
		}
		
		public override object Evaluate(EvaluationContext context, object[] args) {
			return 1;
		}
	}
	
	
	internal sealed class SumFunction : AggregateFunction {
		
		public SumFunction(bool deterministic) : 
				base("SUM", -99, deterministic) {
		}
		
		public override object Evaluate(EvaluationContext context, object[] args) {
			if (((args != null) 
						&& (args.Length > 0))) {
				return args[0];
			}
			return null;
		}
	}
	
	
	
	
	
	internal sealed class AvgFunction : AggregateFunction {
		
		public AvgFunction(bool deterministic) : 
				base("AVG", -99, deterministic) {
		}
		
		public override object Evaluate(EvaluationContext context, object[] args) {
			if (((args != null) 
						&& (args.Length > 0))) {
				// Converts the argument through Helper.ta with 0d as the second value; with no
				// arguments, the boxed int 0 comes back.
				return ScalarFunctionBase.Helper.ta(args[0], 0d);
			}
			return 0;
		}
	}
	
	
	
	
	
	internal sealed class MinFunction : AggregateFunction {
		
		public MinFunction(bool deterministic) : 
				base("MIN", -99, deterministic) {
		}
		
		public override object Evaluate(EvaluationContext context, object[] args) {
			if (((args != null) 
						&& (args.Length > 0))) {
				return args[0];
			}
			return null;
		}
	}
	
	
	
	
	
	internal sealed class MaxFunction : AggregateFunction {
		
		public MaxFunction(bool deterministic) : 
				base("MAX", -99, deterministic) {
		}
		
		public override object Evaluate(EvaluationContext context, object[] args) {
			if (((args != null) 
						&& (args.Length > 0))) {
				return args[0];
			}
			return null;
		}
	}
	
	
	
	
	
	internal sealed class StringAggFunction : AggregateFunction {
		
		public StringAggFunction(bool deterministic) : 
				base("STRING_AGG", 16, deterministic) {
		}
		
		public override object Evaluate(EvaluationContext context, object[] args) {
			// Evaluate yields null; the fixed type 16 comes from the constructor.
			return null;
		}
	}
}

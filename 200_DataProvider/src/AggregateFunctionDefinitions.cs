/*
 * Defines SQL aggregate and window functions as subclasses of one base. The base's BuildAggregate
 * checks the argument count and then asks CreateResult for a typed result node. A subclass either
 * fixes the result type through its constructor, takes the first argument's type code, or
 * overrides CreateResult to remap that code, as SUM and the AVG family do. When the first argument
 * has no expression, BuildAggregate instead wraps the argument's value source, using the SQL null
 * value when that is missing too.
 */
using System;

namespace DataProvider {
	
	/// <summary>
	/// The base answers RequiresRow, IsAggregate and HasFilter with true and Evaluate with null,
	/// and no class here overrides them, so a function's value comes from the node BuildAggregate
	/// returns.
	/// </summary>
	internal abstract class AggregateFunction3 : ScalarFunction {
		
		/// <summary>
		/// Names handed to the base constructors by the subclasses below and written into result
		/// nodes through GetName.
		/// </summary>
		public static string AvgName = "AVG";
		public static string StDevName = "STDEV";
		public static string StDevPName = "STDEVP";
		public static string VarName = "VAR";
		public static string VarPName = "VARP";
		public static string MedianName = "MEDIAN";
		public static string SumName = "SUM";
		public static string MaxName = "MAX";
		public static string MinName = "MIN";
		public static string CountName = "COUNT";
		public static string CountBigName = "COUNT_BIG";
		public static string StringAggName = "STRING_AGG";
		public static string RankName = "RANK";
		public static string DenseRankName = "DENSE_RANK";
		public static string RowNumberName = "ROW_NUMBER";
		public static string NTileName = "NTILE";
		public static string PercentRankName = "PERCENT_RANK";
		public static string LagName = "LAG";
		
		
		/// <summary>
		/// Field initializers run before this body, so the -99 default of fixedResultType is
		/// replaced by resultType here.
		/// </summary>
		protected AggregateFunction3(string name, int resultType)
			: base(name, resultType, 1, 1) {
			fixedResultType = resultType;
		}
		
		/// <summary>
		/// The value -99 means no fixed type, and CreateResult then copies the first argument's
		/// type code from GetPort.
		/// </summary>
		private readonly int fixedResultType = -99;
		
		/// <summary>
		/// Only the maximum is stored, and BuildAggregate uses a fixed minimum of one.
		/// </summary>
		private readonly int maxArgCount = 1;
		
		protected AggregateFunction3(string name)
			: base(name, -99, 1, 1) {
		}
		
		/// <summary>
		/// Used only by LAG here, which passes 1 and 3, so BuildAggregate accepts one to three
		/// arguments.
		/// </summary>
		protected AggregateFunction3(string name, int minArgs, int maxArgs)
			: base(name, -99, minArgs, maxArgs) {
			maxArgCount = maxArgs;
		}
		
		/// <summary>
		/// Returns null when the argument has no expression, so BuildAggregate falls back to the
		/// argument's value source. The result takes the fixed result type if one was given, else the
		/// argument's type code, and keeps the argument's retry count.
		/// </summary>
		protected virtual IBinding CreateResult(IBinding[] args) {
			// When called from BuildAggregate, an empty list has already been rejected, so args[0]
			// exists.
			ConnectionSettings5 settings = args[0].GetExpression();
			IBinding result;
			if (settings == null) {
				result = null;
			}
			else {
				// Example: COUNT fixes 11, so a first argument with type code 16 still gives 11,
				// while MIN fixes nothing and gives 16.
				result = new FunctionNode(new ExtendedSettings(-1, "", "", "", "", GetName(), GetName(), (fixedResultType != -99) ? fixedResultType : settings.GetPort(), 0, settings.GetRetryCount(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
			}
			return result;
		}
		
		public override bool RequiresRow() {
			return true;
		}
		
		public override object Evaluate(FormulaContext context, object[] values) {
			return null;
		}
		
		public override bool IsAggregate() {
			return true;
		}
		
		public override bool HasFilter() {
			return true;
		}
		
		public override IBinding BuildAggregate(IBinding[] args) {
			// From one argument up to the maximum the constructor was given are accepted.
			if ((args.Length < 1 || args.Length > maxArgCount)) {
				throw new Exception("Wrong list of parameters in the aggregate function " + GetName());
			}
			// A non-null node from CreateResult is returned as is, so only an argument without an
			// expression reaches the value-source fallback below.
			IBinding result = this.CreateResult(args);
			if ((result != null)) {
				return result;
			}
			SqlValue value = args[0].GetValueSource();
			if ((value == null)) {
				value = SqlValue.GetNullValue();
			}
			return new FunctionNode(null, value);
		}
	}
	
	internal sealed class CountFunction2 : AggregateFunction3 {
		
		public CountFunction2()
			: base(CountName, 11) {
		}
	}
	
	internal sealed class CountBigFunction2 : AggregateFunction3 {
		
		public CountBigFunction2()
			: base(CountBigName, 12) {
		}
	}
	
	internal sealed class SumFunction2 : AggregateFunction3 {
		
		public SumFunction2()
			: base(SumName) {
		}
		
		/// <summary>
		/// Remaps the argument's type code instead of fixing one: 14 becomes 11, 10 and 11 become
		/// 12, and any other code passes through, so a SUM over type 10 gets type 12.
		/// </summary>
		protected override IBinding CreateResult(IBinding[] args) {
			ConnectionSettings5 settings = args[0].GetExpression();
			IBinding result;
			if (settings == null) {
				result = null;
			}
			else {
				int type = settings.GetPort();
				switch (type) {
					case 14:type = 11; break;
					case 10:
					case 11:type = 12; break;
				}
				result = new FunctionNode(new ExtendedSettings(-1, "", "", "", "", GetName(), GetName(), type, 0, settings.GetRetryCount(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
			}
			return result;
		}
	}
	
	/// <summary>
	/// Left unsealed so MEDIAN, STDEV, STDEVP, VAR and VARP reuse this CreateResult through the
	/// protected name constructor.
	/// </summary>
	internal class AverageFunction2 : AggregateFunction3 {
		
		public AverageFunction2()
			: base(AvgName) {
		}
		
		protected AverageFunction2(string name)
			: base(name) {
		}
		
		protected override IBinding CreateResult(IBinding[] args) {
			ConnectionSettings5 settings = args[0].GetExpression();
			IBinding result;
			if (settings == null) {
				result = null;
			}
			else {
				int type = settings.GetPort();
				// Only code 7 is changed, to 8, and every other code is kept, so AVG over type 7
				// gives 8 and over type 12 gives 12.
				if ((type == 7)) {
					type = 8;
				}
				result = new FunctionNode(new ExtendedSettings(-1, "", "", "", "", GetName(), GetName(), type, 0, settings.GetRetryCount(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
			}
			return result;
		}
	}
	
	internal sealed class MedianFunction : AverageFunction2 {
		
		public MedianFunction()
			: base(MedianName) {
		}
	}
	
	internal sealed class StDevFunction : AverageFunction2 {
		
		public StDevFunction()
			: base(StDevName) {
		}
	}
	
	internal sealed class StDevPFunction : AverageFunction2 {
		
		public StDevPFunction()
			: base(StDevPName) {
		}
	}
	
	internal sealed class VarFunction : AverageFunction2 {
		
		public VarFunction()
			: base(VarName) {
		}
	}
	
	internal sealed class VarPFunction : AverageFunction2 {
		
		public VarPFunction()
			: base(VarPName) {
		}
	}
	
	internal sealed class MinFunction2 : AggregateFunction3 {
		
		public MinFunction2()
			: base(MinName) {
		}
	}
	
	internal sealed class MaxFunction2 : AggregateFunction3 {
		
		public MaxFunction2()
			: base(MaxName) {
		}
	}
	
	internal sealed class StringAggFunction2 : AggregateFunction3 {
		
		public StringAggFunction2()
			: base(StringAggName, 16) {
		}
	}
	
	internal sealed class RankFunction : AggregateFunction3 {
		
		public RankFunction()
			: base(RankName, 12) {
		}
	}
	
	internal sealed class DenseRankFunction : AggregateFunction3 {
		
		public DenseRankFunction()
			: base(DenseRankName, 12) {
		}
	}
	
	internal sealed class RowNumberFunction2 : AggregateFunction3 {
		
		public RowNumberFunction2()
			: base(RowNumberName, 12) {
		}
	}
	
	internal sealed class NTileFunction : AggregateFunction3 {
		
		public NTileFunction()
			: base(NTileName, 12) {
		}
	}
	
	internal sealed class PercentRankFunction : AggregateFunction3 {
		
		public PercentRankFunction()
			: base(PercentRankName, 8) {
		}
	}
	
	/// <summary>
	/// Accepts up to three arguments, but CreateResult and the value-source fallback read only the
	/// first.
	/// </summary>
	internal sealed class LagFunction : AggregateFunction3 {
		
		public LagFunction()
			: base(LagName, 1, 3) {
		}
	}
}

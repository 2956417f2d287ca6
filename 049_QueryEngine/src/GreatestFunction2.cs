/*
 * Returns the greatest of its arguments, but stops with null at the first null among the later
 * arguments. It also resolves the result column type from the argument types by a fixed order of
 * preference.
 */
using System;
using QueryEngine;

namespace QueryEngine
{
	/// <summary>
	/// GREATEST compares one or more values.
	/// It returns the largest value encountered.
	/// </summary>
	internal class GreatestFunction2: FunctionBase {
		public GreatestFunction2() : base("GREATEST", -99, 1, -1) {
		}

		/// <summary>
		/// One or more parameters are accepted.
		/// </summary>
		public override object Go(EvaluationContextBase context, object[] args) {

			ValidateArguments(args);

			// A single argument is returned as it is, even when null, without consulting the
			// comparer.
			if(args.Length == 1) {
				return args[0];
			}

			Object tempValue = args[0];
			IValueComparer comparator = context.GetComparer();
			for(int i = 1;i < args.Length;++i) {
				Object arg = args[i];
				if(IsNull(arg)) {
					return null;
				}
				// The comparison is strict, so ties keep the earlier value: for 3, 5, 5 the first
				// 5 is kept and the second is not greater.
				if (comparator.Compare(arg, tempValue, AtomKind.GreaterThan)) {
					tempValue = arg;
				}
			}
			return tempValue;
		}

		//evaluates input stream's  dataTypes to return  output stream's dataTypes

		public override IProvider ResolveResultType(IProvider[] providers) {
			int[] dataType = new int[providers.Length];

			for (int i = 0; i < providers.Length ; i++ ) {
				// The item's type is used before the handle's, and a provider with neither leaves
				// its slot at 0.
				if (providers[i].GetItem() != null )
					dataType[i] =   providers[i].GetItem().GetDataType();
				else if (providers[i].GetHandle() != null )
					dataType[i] = providers[i].GetHandle().GetDataType();
			}

			int outputDataType = ResolveDataType(dataType);

			ExtendedDescriptor descriptor = new ExtendedDescriptor(-1, "", "", "", "",
				GetReturnType(), GetReturnType(), outputDataType,
				0, 0, 0, 0,
				false, false, false, true, true, false, false,
				null, null, null);

			IProvider provider = new ConnectionContext(descriptor , null);
			return provider ;
		}

		/// <summary>
		/// If every input is in the numeric family, the result is the first code present in the
		/// order 7, 8, 15, 12, 11, so {11, 7} yields 7; an all-10 list or an empty list falls
		/// through to 16. Otherwise 6, 5 or 17 is kept only when every input has it, and any other
		/// mix yields 16.
		/// </summary>
		private static int ResolveDataType(int[] dataTypes) {
			int dat = 16;
			if(IsNumericFamily(dataTypes)) {
				if(Array.IndexOf(dataTypes, 7) >= 0) {
					dat = 7;
				} else if(Array.IndexOf(dataTypes, 8) >= 0) {
					dat = 8;
				} else if(Array.IndexOf(dataTypes, 15) >= 0) {
					dat = 15;
				} else if(Array.IndexOf(dataTypes, 12) >= 0) {
					dat = 12;
				} else if(Array.IndexOf(dataTypes, 11) >= 0) {
					dat = 11;
				}
			} else if(AllEqual(dataTypes, 6)) {
				dat = 6;
			} else if(AllEqual(dataTypes, 5)) {
				dat = 5;
			} else if(AllEqual(dataTypes, 17)) {
				dat = 17;
			} else if(Array.IndexOf(dataTypes, 16) >= 0) {
				dat = 16;
			}

			return dat;
		}

		private static bool IsNumericFamily(int[] dataTypes) {
			foreach(int item in dataTypes) {
				if(!(item == 12
					|| item == 7
					|| item == 15
					|| item == 8
					|| item == 11
					|| item == 10)) {
					return false;
				}
			}

			return true;
		}

		private static bool AllEqual(int[] dataTypes, int dataType) {
			foreach(int item in dataTypes) {
				if(!(item == dataType)) {
					return false;
				}
			}

			return true;
		}
	}
}

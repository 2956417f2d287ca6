using System;
using QueryRewriting;

namespace QueryRewriting
{
	/// <summary>
	/// Common ancestor for all three types of windowing functions
	/// </summary>
	internal abstract class WindowFunction : hTK
	{
		/// <summary>
		/// Creates instance of windowing function
		/// </summary>
		/// <param name="source">FunctionCall of the window function with its parameters</param>
		/// <param name="name">function name</param>
		/// <param name="window">window definition details</param>
		protected WindowFunction(FunctionCall source, string name, hVS window) : base(source, name, window)
		{
			this.source = source;
		} //--- WindowFunction()

		/// <summary>
		/// Factory method, creates windowing function
		/// </summary>
		/// <param name="call">referenced FunctionCall object</param>
		/// <param name="window">windowing spec; for window functions only</param>
		public static hVW CreateWindow(FunctionCall call, hVS window)
		{
			//--- first of all, normalize window; i.e. take the root level window
			if(window != null && window.xf())
			{
				while(window.xu() != null)
				{
					window = window.xu();
				}
				if(!window.xM())
				{
					throw new System.Exception("Window function is not allowed in " + (window.xd() ? "HAVING clause" : "WHERE clause"));
				}
			}

			// Dispatches on the function name; any other name throws.
			if(hZh.h(call.S(), "TumblingWindow"))
			{
				return new TumblingWindow(call, window);
			}
			if(hZh.h(call.S(), "HoppingWindow"))
			{
				return new HoppingWindow(call, window);
			}
			if(hZh.h(call.S(), "_ROW_NUMBER_"))
			{
				return new RowNumberWindow(call, window);
			}
			throw new System.Exception("Unsupported windowing function " + call.S());
		} //--- CreateWindow()

		/// <summary>
		/// Returns FunctionCall object for wrapped windowing function
		/// </summary>
		public FunctionCall GetSource()
		{
			return source;
		}

		/// <summary>
		/// Passes the input row to all arguments
		/// </summary>
		/// <param name="row">input row</param>
		protected override ProcedureInfo InitializeWindows(hcq row)
		{
			// The base returns no column description; subclasses that need one override this.
			foreach(hVW argument in xE())
			{
				argument.Nz(row);
			}
			return null;
		} //--- InitializeWindows()

		protected override hVN ComputeValue(hVy row)
		{
			ItemList<hVN> values = new ItemList<hVN>();
			foreach(hVW argument in xE())
			{
				hVN value = argument.Vu(row);
				values.Add(value);
			}
			// No iteration state is available here, so combining gets null.
			return CombineResults(values, null);
		} //--- ComputeValue()

		protected override hVN ComputeAggregate(hVy row)
		{
			ItemList<hVN> values = new ItemList<hVN>();
			foreach(hVW argument in xE())
			{
				hVN value = argument.VE(row);
				values.Add(value);
			}
			// Grouped evaluation uses the VE values of the arguments instead of Vu.
			return ReduceResults(values);
		} //--- ComputeAggregate()

		/// <summary>
		/// Computes resulting value from the argument values
		/// </summary>
		/// <param name="values">argument values</param>
		/// <param name="state">instance of iterated object</param>
		protected abstract hVN CombineResults(ItemList<hVN> values, object state);

		/// <summary>
		/// Computes resulting value when grouping is used
		/// </summary>
		/// <param name="values">argument values</param>
		protected abstract hVN ReduceResults(ItemList<hVN> values);

		private FunctionCall source;
	} //--- WindowFunction
}

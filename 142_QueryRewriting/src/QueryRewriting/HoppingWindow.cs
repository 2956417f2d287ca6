using System;
using QueryRewriting;

namespace QueryRewriting
{
	/// <summary>
	/// Hopping window function: windows of a given size which advance by a given slide
	/// </summary>
	internal class HoppingWindow : WindowFunction
	{
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="call">call syntax node</param>
		/// <param name="window">window definition</param>
		public HoppingWindow(FunctionCall call, hVS window) : this(call, window, 4, "HoppingWindow")
		{
		} //--- HoppingWindow()

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="call">call syntax node</param>
		/// <param name="window">window definition</param>
		/// <param name="maxArguments">maximal number of function arguments</param>
		/// <param name="name">function name</param>
		protected HoppingWindow(FunctionCall call, hVS window, int maxArguments, string name) : base(NormalizeArguments(call, maxArguments), name, window)
		{
			this.maxArguments = maxArguments;
		} //--- HoppingWindow()

		/// <summary>
		/// Checks the function arguments; unless the first one is a Duration call, its name is passed as a literal
		/// </summary>
		/// <param name="call">call syntax node</param>
		/// <param name="maxArguments">maximal number of function arguments</param>
		private static FunctionCall NormalizeArguments(FunctionCall call, int maxArguments)
		{
			global::ItemList<Condition> arguments = call.y();
			if(arguments == null || arguments.U() > maxArguments || arguments.U() < 1)
			{
				throw new System.Exception("Wrong parameters in function " + call.S());
			}
			Condition first = arguments.m(0);
			if(!(first is IItem))
			{
				throw new System.Exception("Wrong parameters in function " + call.S());
			}
			string name = ((IItem)first).S();
			if(first is FunctionCall)
			{
				if(!hZh.h(name, "Duration"))
				{
					throw new System.Exception("Wrong parameters in function " + call.S());
				}
				return call;
			}
			// A column name alone is not enough; at least a size must follow.
			if(arguments.U() < 2)
			{
				throw new System.Exception("Wrong parameters in function " + call.S());
			}
			global::ItemList<Condition> normalized = new global::ItemList<Condition>();
			normalized.Add(new Literal(ParameterKind.String, name));
			for(int i = 1; i < maxArguments && i < arguments.U(); i++)
			{
				normalized.Add(arguments.m(i));
			}
			return new FunctionCall(call.S(), normalized);
		} //--- NormalizeArguments()


		#region initialization
		/// <summary>
		/// Reads and checks the window size and slide
		/// </summary>
		/// <param name="row">row of the underlying result set</param>
		protected override ProcedureInfo InitializeWindows(hcq row)
		{
			ProcedureInfo result = base.InitializeWindows(row);

			//--- prepare parameter(s)
			hVW argument = xE().tk(1);
			if(!argument.xq() || argument.aI())
			{
				throw new System.Exception("Wrong " + xN() + " parameter value");
			}
			size = (int)argument.aB();
			if(xE().sC() == 2)
			{
				slide = size;
			}
			else
			{
				argument = xE().tk(2);
				if(!argument.xq() || argument.aI())
				{
					throw new System.Exception("Wrong " + xN() + " parameter value");
				}
				slide = (int)argument.aB();
			}
			//--- check parameters
			if(size <= 0 || slide > size || slide < 1)
			{
				throw new System.Exception("Wrong " + xN() + " parameter value");
			}

			return result;
		} //--- InitializeWindows()

		/// <summary>
		/// Returns the current window frame, opening a new one when the slide is reached
		/// </summary>
		/// <param name="state">instance of iterated object</param>
		protected override hVN CombineResults(ItemList<hVN> values, object state)
		{
			// A new frame starts before the first row and whenever the current one reaches its
			// slide. The old frame is chained as its previous frame while it is still open.
			if(currentFrame == null || currentFrame.Accept(state))
			{
				currentFrame = new HoppingWindowFrame(null, size, slide, currentFrame);
			}
			return currentFrame;
		} //--- CombineResults()

		/// <summary>
		/// Computes resulting value when grouping is used
		/// </summary>
		/// <param name="values">argument values</param>
		protected override hVN ReduceResults(ItemList<hVN> values)
		{
			hVN result = null;
			return result;
		} //--- ReduceResults()
		#endregion //--- initialization region

		#region HoppingWindowFrame
		/// <summary>
		/// One window frame
		/// </summary>
		public sealed class HoppingWindowFrame  : WindowRowCounter
		{
			/// <summary>
			/// Ctor
			/// </summary>
			/// <param name="key">key value</param>
			/// <param name="size">window size</param>
			/// <param name="slide">window slide</param>
			/// <param name="previous">previous window frame</param>
			public HoppingWindowFrame(object key, int size, int slide, HoppingWindowFrame previous)
			{
				this.key = key;
				this.size = size;
				this.slide = slide;
				// A finished frame is never chained, so a chain holds only frames still collecting
				// rows.
				this.previous = previous == null || previous.IsFinished() ? null : previous;
			} //--- HoppingWindowFrame()

			/// <summary>
			/// </summary>
			/// <param name="value">key value</param>
			/// <returns>True if window is full</returns>
			private bool IsFull(object value)
			{
				return count >= size;
			} //--- IsFull()

			/// <summary>
			/// </summary>
			/// <param name="value">key value</param>
			/// <returns>True the first time the window reaches its slide</returns>
			private bool ReachedSlide(object value)
			{
				bool reached = !detached && !(count < slide);
				if(reached)
				{
					detached = true;
				}
				return reached;
			} //--- ReachedSlide()

			/// <summary>
			/// </summary>
			/// <param name="value">key value</param>
			/// <returns>True if the previous window is to be detached</returns>
			private bool IsDetachTime(object value)
			{
				return count >= size - slide;
			} //--- IsDetachTime()


			public override int GetDepth()
			{
				return previous == null ? 1 : previous.GetDepth() + 1;
			} //--- GetDepth()

			public override hcV GetFrame(int depth)
			{
				// Depth 0 is this frame, depth 1 the previous one, and so on; beyond the chain it
				// returns null.
				return depth == 0 ? this : previous == null ? null : previous.GetFrame(depth - 1);
			} //--- GetFrame()

			/// <summary>
			/// Counts the row in this frame and in every chained older frame. Example with size 4
			/// and slide 2: frame A reaches count 2 and starts B. At B's second row A reaches 4 and
			/// finishes, B drops A (2 &gt;= 4 - 2) and starts C. Each row thus lands in size/slide
			/// frames.
			/// </summary>
			public bool Accept(object value)
			{
				++count;
				if(previous != null)
				{
					previous.Accept(value);
				}
				if(IsFull(value))
				{
					MarkFinished();
				}
				if(IsDetachTime(value))
				{
					previous = null;
				}
				return ReachedSlide(value);
			}

			public override void MarkFinished()
			{
				base.MarkFinished();
				if(previous != null)
				{
					previous.MarkFinished();
				}
				previous = null;
			}

			/// <summary>
			/// Previous window
			/// </summary>
			private HoppingWindowFrame previous = null;
			/// <summary>
			/// Increases while the window is constructing
			/// </summary>
			private int count = 0;
			/// <summary>
			/// Current key value
			/// </summary>
			private object key;
			/// <summary>
			/// Window size
			/// </summary>
			private int size;
			/// <summary>
			/// Window slide
			/// </summary>
			private int slide;
			/// <summary>
			/// True if window has already reached its slide
			/// </summary>
			private bool detached = false;
		} //--- HoppingWindowFrame
		#endregion //--- HoppingWindowFrame region

		/// <summary>
		/// Current window frame
		/// </summary>
		private HoppingWindowFrame currentFrame = null;
		private int size = 1; //--- window size
		private int slide = 1; //--- window slide
		private int maxArguments = 4; //--- maximal number of function arguments
	} //--- HoppingWindow


	/// <summary>
	/// Tumbling window function: hopping window with at most three arguments
	/// </summary>
	internal sealed class TumblingWindow : HoppingWindow
	{
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="call">call syntax node</param>
		/// <param name="window">window definition</param>
		public TumblingWindow(FunctionCall call, hVS window) : base(call, window, 3, "TumblingWindow")
		{
		} //--- TumblingWindow()

		protected override ProcedureInfo InitializeWindows(hcq row)
		{
			ProcedureInfo result = base.InitializeWindows(row);
			return result;
		} //--- InitializeWindows()
	} //--- TumblingWindow
}

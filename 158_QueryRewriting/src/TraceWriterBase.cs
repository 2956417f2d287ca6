/*
 * Base for trace and explain output, in which public start methods pair with a later Close and
 * abstract hooks produce the text. Each start call pushes a skip flag and a start time onto two
 * parallel stacks, and Close pops one of each, so the stacks stay in step only if every start gets
 * exactly one Close. While the top flag is set, the note, plan and summary writers stay silent.
 * Close turns the start time into an elapsed value that the error hook can read once through
 * TakeElapsedText.
 */
using System;
using QueryRewriting;

namespace QueryRewriting
{
	abstract class TraceWriterBase : ErrorSink
	{
		/// <summary>Message lock.</summary>
		protected readonly object SyncRoot = new object();

		protected int Depth = 0;
		/// <summary>
		/// IsSuspended only affects IsCapturing and IsNotCapturing, which are exact opposites; the
		/// start methods and Close ignore it.
		/// </summary>
		protected bool IsSuspended = false;

		protected readonly string ModeName;
		protected readonly int Level;
		protected readonly string SessionName;
		/// <summary>Indicates whether statement timing is enabled.</summary>
		protected bool TimingEnabled;

		public void SetSuspended(bool v)
		{
			this.IsSuspended = v;
		}
		
		protected bool IsCapturing()
		{
			return IsExplain && !IsSuspended;
		}
		protected bool IsNotCapturing()
		{
			return !IsExplain || IsSuspended;
		}

		/// <summary>
		/// In explain mode an enabled category is not written, but true and -1 are still pushed so
		/// that the matching Close pops them and writes nothing.
		/// </summary>
		private bool SkipInExplain(bool v)
		{
			if (v && IsExplain)
			{
				flags.Push(true);
				timers.Push(-1);
				return true;
			}
			return false;
		}

		public void WriteEntry(ISqlContext ctx, string text, bool prepared, int inst)
		{
			// WriteEntry never skips, so even in explain mode its Close reaches WriteError.
			flags.Push(false);
			timers.Push(TimingEnabled ? Now() : -1);
			string[] names, values;
			if (IsExplain)
			{
				names = new string[] { "new_query" };
				values = new string[] { StringUtil.GR(prepared) };
				text = "Prepare to execute";
			}
			else
			{
				names = new string[] { "instance", "new_query" };
				values = new string[] { StringUtil.Gs(inst), StringUtil.GR(prepared) };
			}
			// When timing is on, the severity is raised to Verbose only while the header is
			// written, and the finally block restores the default even if the hook throws.
			CurrentState = TimingEnabled ? global::TraceSeverity.Verbose : DefaultState;
			try
			{
				WriteQueryHeader(ctx, text, names, values);
			}
			finally
			{
				CurrentState = DefaultState;
			}
		}

		public void WriteCategory(ISqlContext ctx, TraceCategory info)
		{
			if (SkipInExplain(info.GetEnabled()))
			{
				return;
			}
			flags.Push(false);
			// Timing here depends on the category's GetFiltered value, not on TimingEnabled.
			timers.Push(info.GetFiltered() ? Now() : -1);
			CurrentState = info.GetSeverity();
			try
			{
				WriteText(ctx, info.GetDescription());
			}
			finally
			{
				CurrentState = DefaultState;
			}
		}

		public void WriteCategoryAt(ISqlContext ctx, TraceCategory info, int count)
		{
			if (SkipInExplain(info.GetEnabled()))
			{
				return;
			}
			flags.Push(false);
			timers.Push(info.GetFiltered() ? Now() : -1);
			CurrentState = info.GetSeverity();
			try
			{
				WriteIndexed(ctx, info.GetDescription(), count);
			}
			finally
			{
				CurrentState = DefaultState;
			}
		}

		public void WriteCategoryQuery(DbObject task, TraceCategory info)
		{
			if (SkipInExplain(info.GetEnabled()))
			{
				return;
			}
			flags.Push(false);
			timers.Push(info.GetFiltered() ? Now() : -1);
			CurrentState = info.GetSeverity();
			try
			{
				WriteText(task, info.GetDescription());
			}
			finally
			{
				CurrentState = DefaultState;
			}
		}

		public void Notify(TraceCategory info)
		{
			if (SkipInExplain(info.GetEnabled()))
			{
				return;
			}
			flags.Push(false);
			timers.Push(info.GetFiltered() ? Now() : -1);
			CurrentState = info.GetSeverity();
			try
			{
				WriteMessage(info.GetDescription());
			}
			finally
			{
				CurrentState = DefaultState;
			}
		}
		
		public void Close(System.Exception e, DataReaderWrapper ctx)
		{
			// Both stacks are popped before the check so that a skipped entry still keeps them
			// aligned; empty stacks give false and -1, so an unmatched Close writes the error with
			// no elapsed time.
			bool skipped = flags.Pop();
			long start = timers.Pop();
			if (skipped)
			{
				elapsed = -1;
				return;
			}
			// elapsed holds a value only during WriteError and is reset in finally, so
			// TakeElapsedText returns null outside that call.
			if (start >= 0)
			{
				elapsed = Now() - start;
			}
			else
			{
				elapsed = -1;
			}
			try
			{
				WriteError(e, ctx);
			}
			finally
			{
				elapsed = -1;
			}
		}

		public void WriteTraceMessage(TraceMessage fault, TraceSeverity info)
		{
			// The top flag is true inside a start call skipped by SkipInExplain, so output nested
			// in it is dropped; with nothing pushed, Peek gives false.
			if (flags.Peek())
			{
				return;
			}
			if (IsExplain && fault.IsBold())
			{
				return;
			}
			WriteNote(fault.GetText(), info);
		}

		public void WriteOrdinal(int code, string text, bool secondary)
		{
			if (flags.Peek())
			{
				return;
			}
			if (IsExplain && secondary)
			{
				return;
			}
			WriteNote(code, text);
		}

		public void WriteEvaluation(EvaluationContext key, QueryItem rec)
		{
			if (flags.Peek())
			{
				return;
			}
			WritePlan(key, rec);
		}

		public void WriteParameters(ISqlContext ctx)
		{
			if (flags.Peek())
			{
				return;
			}
			WriteSummary(ctx);
		}

		public abstract void Reset();

		public abstract string GetTraceText();

		public abstract void Clear();
		
		protected static DbObject ResolvePlan(ISqlContext ctx)
		{
			if (ctx == null)
			{
				return null;
			}
			// Returns null instead of throwing when the context, its pw() result or the
			// QueryDefinition is null.
			QueryDefinition y = ctx.pw() == null ? null : ctx.pw().k();
			return y == null ? null : y.j();
		}

		protected string DescribeObject(object item, CodeContext a)
		{
			if (item is SchemaNode)
			{
				return a.bJ((SchemaNode) item);
			}
			if (item is MappingSpec)
			{
				return a.bf((MappingSpec) item);
			}
			// The two markers are compared by reference and get fixed labels, and any unrecognised
			// item returns null.
			if (item == NullMarker.T)
			{
				return "WHERE (partial)";
			}
			if (item == NullMarker.V)
			{
				return "GROUP BY (partial)";
			}
			if (item is Binding)
			{
				return a.bJ(((Binding) item).Y());
			}
			
			return null;
		}

		/// <summary>Composes execution time text.</summary>
		protected string TakeElapsedText()
		{
			// The text is handed out once: the field is reset to -1 after reading, so a second
			// call within the same WriteError returns null.
			if (elapsed < 0)
			{
				return null;
			}
			string s = StringUtil.GZ(elapsed);
			elapsed = -1;
			return s;
		}

		/// <summary>
		/// Static and writable, so every writer instance shares it, and each start call restores
		/// CurrentState to it afterwards.
		/// </summary>
		protected static global::TraceSeverity DefaultState = global::TraceSeverity.Normal;

		private readonly TraceWriterBase.FlagStack flags = new TraceWriterBase.FlagStack();
		/// <summary>Statement timing indicator.</summary>
		private readonly TraceWriterBase.TimerStack timers = new TraceWriterBase.TimerStack();

		private long Now()
		{
			return ArrayUtil.h();
		}

		private long elapsed = -1;

		protected global::TraceSeverity CurrentState = DefaultState;
		
		private sealed class FlagStack
		{
			public void Push(bool v)
			{
				stack.r(v);
			}
			public bool Pop()
			{
				return IsEmpty() ? false : stack.E();
			}
			public bool Peek()
			{
				return IsEmpty() ? false : stack.F();
			}
			public bool IsEmpty()
			{
				return stack.B() == 0;
			}
			private readonly NodeStack<bool> stack = new NodeStack<bool>();
		}
		private sealed class TimerStack
		{
			public void Push(long v)
			{
				stack.r(v);
			}
			public long Pop()
			{
				return IsEmpty() ? -1 : stack.E();
			}
			public bool IsEmpty()
			{
				return stack.B() == 0;
			}
			private readonly NodeStack<long> stack = new NodeStack<long>();
		}
		/// <summary>Base constructor.</summary>
		protected TraceWriterBase(int submode, string destination, bool mode)
		{
			// TimingEnabled is not set here and starts false, so WriteEntry records no start time
			// until it is set.
			this.Level = submode;
			SessionName = destination;
			IsExplain = mode;
			ModeName = mode ? "explain" : "tracing";
		}
		protected abstract void WriteQueryHeader(ISqlContext ctx, string sqlText, string[] names, string[] values);
		protected abstract void WriteText(ISqlContext ctx, string sqlText);
		protected abstract void WriteIndexed(ISqlContext ctx, string sqlText, int rows);
		protected abstract void WriteText(DbObject task, string command);
		protected abstract void WriteMessage(string command);
		protected abstract void WriteError(System.Exception error, DataReaderWrapper result);
		protected abstract void WriteNote(string code, TraceSeverity ex);
		protected abstract void WriteNote(int code, string text);
		protected abstract void WritePlan(EvaluationContext col, QueryItem val);
		protected abstract void WriteSummary(ISqlContext ctx);
		protected readonly bool IsExplain;
	}
}

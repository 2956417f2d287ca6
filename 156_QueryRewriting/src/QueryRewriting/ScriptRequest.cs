namespace QueryRewriting
{
	using System;

	/// <summary>
	/// Describes a request to run a script.
	/// </summary>
	internal class ScriptRequest
	{
		private readonly CacheRequest source;
		private readonly ConnectionSource fileRef;
		
		private readonly BindParameterList parameters;
		private readonly int behavior;
		private readonly object text;
		private readonly int httpMethod;
		private readonly ActionKind actionKind;
		
		private readonly FPS options;
		
		public ScriptRequest(CacheRequest source, ConnectionSource fileRef, BindParameterList parameters, int behavior, object text, int httpMethod, ActionKind actionKind, FPS options)
		{
			this.source = source;
			this.fileRef = fileRef;
			
			this.parameters = parameters;
			this.behavior = behavior;
			this.text = text;
			this.httpMethod = httpMethod;
			this.actionKind = actionKind;
			
			this.options = options;
		}
		
		/// <summary>
		/// Creates a request.
		/// </summary>
		/// <param name="text">The text of the request.</param>
		/// <param name="options">The options.</param>
		/// <returns>A request.</returns>
		public static ScriptRequest Create(String text, FPS options)
		{
			// Sets httpMethod to -1 so that Execute binds no HTTP method, and behavior to 0.
			ScriptRequest request = new ScriptRequest(null, null, null, 0, text, -1, 0, options);
			
			return request;
		}
		
		/// <summary>
		/// Retrieves the query source.
		/// </summary>
		/// <returns>The query source.</returns>
		public ConnectionSource GetFileRef()
		{
			return this.fileRef;
		}
		
		/// <summary>
		/// Retrieves the statement.
		/// </summary>
		/// <returns>The statement.</returns>
		public CacheRequest GetSource()
		{
			return this.source;
		}
		
		/// <summary>
		/// Retrieves the parameters.
		/// </summary>
		/// <returns>The parameters.</returns>
		public BindParameterList GetParameters()
		{
			return this.parameters;
		}
		
		/// <summary>
		/// Retrieves the behavior.
		/// </summary>
		/// <returns>The behavior.</returns>
		public int GetBehavior()
		{
			return this.behavior;
		}
		
		/// <summary>
		/// Retrieves the text of the request.
		/// </summary>
		/// <returns>The text of the request.</returns>
		public object GetText()
		{
			return this.text;
		}
		
		/// <summary>
		/// Retrieves the HTTP method.
		/// </summary>
		/// <returns>The HTTP method.</returns>
		public int GetHttpMethod()
		{
			return this.httpMethod;
		}
		
		/// <summary>
		/// Retrieves the options associated with this request.
		/// </summary>
		/// <returns>The options.</returns>
		public FPS GetOptions()
		{
			return this.options;
		}
	}
	
	/// <summary>
	/// Base class for an operation that runs a script request.
	/// </summary>
	internal abstract class ScriptOperationBase : OperationBase, IFlushable
	{
		protected internal Connection Database;
		
		protected internal ScriptRepository Owner;
		protected internal RequestContext Connection;
		protected internal object Argument;
		protected internal FPS Options;
		
		public abstract void Prepare();
		public abstract ResultList<ResultRow> ReadAll();
		public abstract void Flush();
		
		protected internal ScriptOperationBase(ScriptRepository owner, RequestContext context, object argument, FPS options)
		{
			this.Connection = context;
			this.Argument = argument;
			this.Options = options;
			this.Owner = owner;
			
			// Owner must not be null; the database is taken from it once, during construction.
			this.Database = this.Owner.GetConnection();
		}
		
		public Connection GetDatabase()
		{
			return Database;
		}
	}
	
	/// <summary>
	/// Runs a script and reads its result rows.
	/// </summary>
	internal sealed class ResultStreamOperation : ScriptOperationBase
	{
		private IEventSink2 listener;
		private DataCommand command;
		
		public ResultStreamOperation(ScriptRepository owner, RequestContext context, object argument, FPS options, IEventSink2 listener) : 
				base(owner, context, argument, options)
		{
			this.listener = listener;
		}
		
		public override void Prepare()
		{
			// Argument must be a string path; any other type throws InvalidCastException.
			ObjectInfo info = Owner.ResolveFile((string) Argument);
			
			if ((info) != null)
			{
				FPS options = this.Options;
				
				if ((options) == null)
				{
					options = new FPS();
				}
				
				command = Owner.CreateReader(Connection, info, options, listener);
			}
			
			// When the path did not resolve, command stays null and ReadAll returns an empty list.
			if ((command) != null)
			{
				command.b(1);
				command.U(-1);
				
				if ((listener) is IDepthSetter)
				{
					command.Y((IDepthSetter) listener);
				}
			}
		}
		
		public override ResultList<ResultRow> ReadAll()
		{
			ResultList<ResultRow> rows = new ResultList<ResultRow>();
			
			if ((command) == null)
			{
				return rows;
			}
			
			// Reads until the command reports it is done or N(-1) has no further row.
			while ((command.U() == false) && command.N(-1))
			{
				rows.Add(command.N());
			}
			
			return rows;
		}
		
		public override void Flush()
		{
			// Only a command that is still running is cancelled; Flush after completion does
			// nothing.
			if ((command != null) && (command.U() == false))
			{
				command.l(new CancelledException(null));
			}
		}
	}
	
	/// <summary>
	/// Tracks the state of reusable slots.
	/// </summary>
	internal sealed class SlotTable
	{
		/// <summary>
		/// Slot states go Acquired, Released, Listed; RetireIdle moves Listed back to Released.
		/// </summary>
		private static int StateAcquired = 1;
		private static int StateListed = 2;
		private static int StateReleased = 3;
		
		private ResultList<int> states;
		
		private object syncRoot = new object();
		
		public SlotTable()
		{
			states = new ResultList<int>(); 
		}
		
		public ResultList<string> ListActive()
		{
			ResultList<string> result = new ResultList<string>();
			
			lock (syncRoot)
			{
				for (int i = 0; i < states.ra(); i += 1)
				{
					// Listing marks each released slot as Listed, so the same slot is not listed
					// twice until it is released again.
					if (states.LB(i) == StateReleased)
					{
						result.Add(StringUtil2.CS(i));
						
						states.F(i, SlotTable.StateListed);
					}
				}
			}
			
			return result;
		}
		
		public int Acquire()
		{
			lock (syncRoot) 
			{
				int slot = -1;
				
				// The lowest released slot is reused first; a new index is appended only if none
				// is free. Listed slots are not reused.
				for (int i = 0; i < states.ra(); i += 1)
				{
					if (states.LB(i) == SlotTable.StateReleased)
					{
						slot = i;
						
						break;
					}
				}
				
				if (slot < 0)
				{
					states.Add(SlotTable.StateAcquired);
					
					slot = states.ra() - 1;
				}
				else
				{
					states.F(slot, SlotTable.StateAcquired);
				}
				
				return slot;
			}
		}
		
		public void Retire(int slot)
		{
			lock (syncRoot) 
			{
				// Only an index that has been handed out is accepted.
				if (((slot < 0) || (slot >= states.ra())))
				{
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "Should not happen.", new object[0]);
				}
				
				states.F(slot, SlotTable.StateReleased);
			}
		}
		
		/// <summary>
		/// Returns all listed slots to the released state.
		/// </summary>
		public void RetireIdle()
		{
			lock (syncRoot) 
			{
				for (int i = 0; i < states.ra(); i += 1)
				{
					if (states.LB(i) != StateListed)
					{
						continue;
					}
					
					states.F(i, StateReleased);
				}
			}
		}
		
		/// <summary>
		/// Clears all slots.
		/// </summary>
		public void Reset()
		{
			lock (syncRoot) 
			{
				// Indexes already handed out are forgotten, and Retire on them throws.
				states = new ResultList<int>();
			}
		}
	}
}

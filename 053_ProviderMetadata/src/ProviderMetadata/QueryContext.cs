/*
 * Holds per-query state tied to one ConnectionSettings owner: a generated name, an
 * ExecutionRequest mapping, the CommandInfo, an index, enabled and ready flags, and an
 * ExecutionState. GetResult pulls a ResultData from that state when it can supply one.
 */
namespace ProviderMetadata
{
    internal class QueryContext : ContextBase 
	{
		/// <summary>
		/// Shared by all instances and starts at -1, so the first generated id is 0.
		/// </summary>
		private static long counter;
		
		private string name;
		private int index;
		private ConnectionSettings owner;
		private ExecutionRequest mapping;
		private CommandInfo command;
		private ExecutionState state;
		private bool enabled;
		private bool ready;
		
		static QueryContext()
		{
			counter = -1L;
		}

		public QueryContext(ConnectionSettings settings, ExecutionRequest request)
		{
			owner = settings;
	        mapping = request;
	        name = string.Concat(NextId());
	        try 
	        {
		        // A setting read through owner.Fb is parsed by StringHelper.hV with false as
		        // default. Any exception also leaves the context disabled.
		        enabled = StringHelper.hV(owner.Fb(""), false);
	        }
	        catch(System.Exception)
	        {
		        enabled = false;
	        }
		}

		/// <summary>
		/// The Interlocked increment gives each concurrent caller a distinct value. Any id at or
		/// above 2147483647 is returned as 0, so the result always fits in an int.
		/// </summary>
		private static long NextId()
		{
			long id = System.Threading.Interlocked.Increment(ref counter);
			long result;
			bool inRange = id < 2147483647L;
			if(!inRange)
			{
				id = 0L;
			}
			result = id;
			return result;
		}

		public ConnectionSettings GetOwner()
		{
			ConnectionSettings result = owner;
			return result;
		}

		public string GetName()
		{
			string result = name;
			return result;
		}

		public virtual void Reset()
		{
		}

		public void SetReady(bool value)
		{
			this.ready = value;
		}

		public bool IsReady()
		{
			bool result = this.ready;
			return result;
		}

		public ExecutionRequest GetMapping()
		{
			ExecutionRequest result = mapping;
			return result;
		}

		public void SetMapping(ExecutionRequest value)
		{
			mapping = value;
		}
		
		public CommandInfo GetCommand()
		{
			CommandInfo result = command;
			return result;
		}
		
		public void SetCommand(CommandInfo value)
		{
			command = value;
		}
		
		public int GetIndex()
		{
			int result = index;
			return result;
		}
		
		public void SetIndex(int value)
		{
			index = value;
		}

		public bool GetEnabled()
		{
			bool result = enabled;
			return result;
		}
		
		public void SetEnabled(bool value)
		{
			enabled = value;
		}

		/// <summary>
		/// Returns null unless the current state implements IResultProvider.
		/// </summary>
		internal ResultData GetResult()
		{
			ResultData result; 
			bool skip = !(state is IResultProvider);
			if(!skip) 
			{
				result = ((IResultProvider)state).n();
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		internal void SetState(ExecutionState value)
		{
			state = value;
		}
	}
}

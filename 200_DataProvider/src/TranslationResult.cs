/*
 * Holds the outcome of one translation, a PlanKind state plus the blockers, failure map and column
 * map the translator hands over, and exposes them through the ICursorState getters; GetRoot always
 * returns null.
 */
namespace DataProvider
{
	internal class TranslationResult : ICursorState
	{
		private PlanKind state;
		
		private RecordList2<object> blockers;
		
		private ConnectionProperties<ArgumentKind, RecordList2<object>> failures;
		
		private ConnectionProperties<object, object> columnMap;
		
		public TranslationResult(PlanKind initialState)
		{
			this.state = initialState;
		}
		
		/// <summary>
		/// The state only gets worse: Partial is ignored once the state is None, Full is ignored
		/// once it is Partial or None, and None is always taken. For example, Full then Partial
		/// gives Partial, a later Full leaves Partial, and a later None gives None.
		/// </summary>
		public void SetStatus(PlanKind status)
		{
			if (status == PlanKind.Partial)
			{
				if (this.state == PlanKind.None)
				{
					return;
				}
			}
			else if (status == PlanKind.Full)
			{
				if (this.state == PlanKind.None || this.state == PlanKind.Partial)
				{
					return;
				}
			}
			this.state = status;
		}
		
		public void SetBlockers(RecordList2<object> items)
		{
			this.blockers = items;
		}
		
		public void SetFailures(ConnectionProperties<ArgumentKind, RecordList2<object>> items)
		{
			this.failures = items;
		}
		
		public void SetColumnMap(ConnectionProperties<object, object> map)
		{
			this.columnMap = map;
		}
		
		public PlanKind GetState()
		{
			return this.state;
		}
		
		public NamedItem GetRoot()
		{
			return null;
		}
		
		public RecordList2<object> GetObjects()
		{
			return this.blockers;
		}
		
		public ConnectionProperties<ArgumentKind, RecordList2<object>> GetReferences()
		{
			return this.failures;
		}
		
		public ConnectionProperties<object, object> GetLookup()
		{
			return this.columnMap;
		}
	}
}

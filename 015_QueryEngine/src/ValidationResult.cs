/*
 * Carries a validation outcome: a mode, the flat issue list, the issues grouped by Level and an
 * annotation map. Each is stored by reference through its setter and read back through the
 * IRecordInfo getters. TransitionTo lets the mode move only by a fixed precedence, so callers may
 * request changes in any order.
 */
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal class ValidationResult : IRecordInfo
	{
		private Mode state;

		private ValueList<object> parseProblems;

		private AliasMap<Level, ValueList<object>> textProblems;

		private AliasMap<object, object> componentTreeMap;

		public ValidationResult(Mode state)
		{
			this.state = state;
		}

		/// <summary>
		/// INCLUDED always wins. EXCLUDED is ignored once the mode is INCLUDED, and UNAFFECTED is
		/// ignored once the mode is INCLUDED or EXCLUDED. For example, requests for EXCLUDED, then
		/// INCLUDED, then EXCLUDED end in INCLUDED.
		/// </summary>
		public void TransitionTo(Mode state)
		{
			bool noException = !(state == Mode.EXCLUDED);
			if (!noException)
			{
				noException = !(this.state == Mode.INCLUDED);
				if (!noException)
				{
					return;
				}
			}
			else
			{
				noException = !(state == Mode.UNAFFECTED);
				if (!noException)
				{
					noException = (this.state != Mode.INCLUDED && this.state != Mode.EXCLUDED);
					if (!noException)
					{
						return;
					}
				}
			}
			this.state = state;
		}

		public void SetIssues(ValueList<object> parseProblems)
		{
			this.parseProblems = parseProblems;
		}

		public void SetIssuesByKind(AliasMap<Level, ValueList<object>> textProblems)
		{
			this.textProblems = textProblems;
		}

		public void SetAnnotations(AliasMap<object, object> componentTreeMap)
		{
			this.componentTreeMap = componentTreeMap;
		}

		public Mode GetRecordKind()
		{
			Mode result = this.state;
			return result;
		}

		/// <summary>
		/// Always returns null, because no command is kept.
		/// </summary>
		public DbCommandRequest GetRecordCommand()
		{
			DbCommandRequest result = null;
			return result;
		}

		public ValueList<object> GetRecordValues()
		{
			ValueList<object> result = this.parseProblems;
			return result;
		}

		public AliasMap<Level, ValueList<object>> GetRecordPairs()
		{
			AliasMap<Level, ValueList<object>> result = this.textProblems;
			return result;
		}

		public AliasMap<object, object> GetRecordMap()
		{
			AliasMap<object, object> result = this.componentTreeMap;
			return result;
		}
	}
}

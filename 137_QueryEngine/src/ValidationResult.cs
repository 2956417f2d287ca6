/*
 * Holds the outcome of one validation pass: a state, plus the flagged items, error lists by code
 * and annotations that the validator attaches by reference.
 */
using System.Data.Common;

namespace QueryEngine
{
	internal class ValidationResult : ITransactionState
	{
		private EvaluationMode state;

		private SyncHashtable<IExecutionLevel, ItemList<object>> errorsByCode;

		private ItemList<object> flaggedItems;

		private SyncHashtable<object, object> annotations;

		public ValidationResult(EvaluationMode mode)
		{
			this.state = mode;
		}

		/// <summary>
		/// The state only moves upward in the order 0, 2, 1. Mode 1 always wins, mode 2 is ignored
		/// once the state is 1, and mode 0 is ignored once it is 1 or 2; for example, SetState(1)
		/// followed by SetState(2) leaves 1.
		/// </summary>
		public void SetState(EvaluationMode mode)
		{
			if (mode == (EvaluationMode)2)
			{
				if (state == (EvaluationMode)1)
				{
					return;
				}
			}
			else
			{
				if (mode == (EvaluationMode)0)
				{
					if (state == (EvaluationMode)1 || state == (EvaluationMode)2)
					{
						return;
					}
				}
			}
			state = mode;
		}

		public void SetFlaggedItems(ItemList<object> items)
		{
			flaggedItems = items;
		}

		public void SetErrorsByCode(SyncHashtable<IExecutionLevel, ItemList<object>> errors)
		{
			errorsByCode = errors;
		}

		public void SetAnnotations(SyncHashtable<object, object> map)
		{
			annotations = map;
		}

		public EvaluationMode GetState()
		{
			EvaluationMode current = state;
			return current;
		}

		public DbRequest GetRequest()
		{
			// Always null; the request is not kept.
			DbRequest request = null;
			return request;
		}

		public ItemList<object> GetFlaggedItems()
		{
			ItemList<object> items = flaggedItems;
			return items;
		}

		public SyncHashtable<IExecutionLevel, ItemList<object>> GetErrorsByCode()
		{
			SyncHashtable<IExecutionLevel, ItemList<object>> errors = errorsByCode;
			return errors;
		}

		public SyncHashtable<object, object> GetAnnotationMap()
		{
			SyncHashtable<object, object> map = annotations;
			return map;
		}
	}
}

/*
 * Wraps a QueryTranslator so that exceptions in its validation callbacks do not escape mid-walk.
 * Each hook catches errors into PendingError and answers "unsupported", and Translate rethrows the
 * stored error once the base translation finishes. ValidateStatement rebuilds Context from the
 * schema cache, calls the abstract OnPrepared, then hands the Select request to Processor. Filter,
 * order-by and aggregate checks are delegated to that ResultSource and all answer false when
 * Processor is null.
 */
using System;
using System.Data;

namespace DataProvider {
	internal abstract class SafeVisitor : QueryTranslator {

		#region Members

		protected internal ResultSource			Processor;
		protected internal Exception			PendingError;
		protected internal ColumnInfoCollection	Context = new ColumnInfoCollection();

		#endregion

		protected SafeVisitor() {
		}

		#region Methods

		public abstract void OnPrepared();
		
		public override ICursorState Translate(EvdeFenStatement statement) {
			ICursorState retVal;
			// Locking the instance keeps concurrent translations from clearing or overwriting each
			// other's PendingError.
			lock(this) {
				PendingError	= null;
				
				retVal			= base.Translate(statement);
				if(PendingError != null)
					throw PendingError;
			}
			return retVal;
		}

		protected internal override ICursorState ValidateStatement(SelectStatement statement) {
			try {
				QualifiedName source = statement.GX();
				// Context is rebuilt only for a named, non-hash-prefixed source without options;
				// otherwise the previous Context and Processor state stay as they were.
				if(source != null && !SqlTypeMapper.IsHashPrefixed(source.GetName()) && !source.HasOptions()) {

					Context = new ColumnInfoCollection();
					ConnectionProperties<string, ColumnInfoCollection> cache = ((ConnectionContext)schemaProvider).LoadCache((ColumnSchemaRow)statement, PseudoColumnFilter.Parse("*=*"));
					ConnectionStringEnumerator keys = cache.Y();
					while(keys.ie()) {
						string key = (string)keys.ib();
						Context.C(cache.j(key));
					}
					
					OnPrepared();
					Processor.SetContext(Context);
					Processor.SetState(CommandKind.Select);
					
					Processor.SetSourceName(((ColumnSchemaRow)statement).F());
					Processor.SetRequest(statement);
				}
			}
			catch(Exception ex) {
				PendingError = ex;
			}
			return base.ValidateStatement(statement);
		}
		
		protected internal override bool IsConditionSupported(Expression condition) {
			bool supported;
			if(Processor == null) {
				supported = false;
			} else {
				try {
					supported = Processor.ProcessFilter(condition, null, false);
				} catch(Exception ex) {
					PendingError = ex;
					supported = false;
				}
				// On rejection, the errors collected by the processor are forwarded so the
				// validator learns which nodes failed.
				if(!supported) {
					ApplyErrorCode(ArgumentKind.Unsupported);
				}
			}
			return supported;
		}

		protected internal override bool IsOrderBySupported(AliasedExpression order) {
			bool retVal;
			if(Processor == null)
				retVal = false;
			else {
				try {
					if(base.IsOrderBySupported(order))
						retVal = Processor.VisitSort(order);
					else
						retVal = false;
				}
				catch(Exception ex) {
					PendingError = ex;
					retVal = false;
				}
			}
			return retVal;
		}

		protected internal override bool IsAggregateSupported(SqlNode node) {
			bool retVal;
			if(Processor == null)
				retVal = false;
			else {
				try {
					if(base.IsAggregateSupported(node))
						retVal = Processor.IncludeRow(node);
					else
						retVal = false;
				}
				catch(Exception ex) {
					PendingError = ex;
					retVal = false;
				}
			}
			return retVal;
		}

		///<summary>let validator know about the status</summary> 
		protected internal void ApplyErrorCode(ArgumentKind kind) {
			foreach(UnsupportedFilterNode error in Processor.GetErrors()) {
				if(error.Kind == kind) {
					if(error.Node is ComparePredicate) {
						ComparePredicate predicate = (ComparePredicate)error.Node;
						// For join nodes, IN against a value group, or equality against a source
						// expression, the right operand is reported instead of the whole
						// predicate.
						if(predicate is IJoinNode	||
						    (predicate.d() == ComparisonKind.In && predicate.C() is ExpressionGroup)	||
						    (predicate.d() == ComparisonKind.Equal && predicate.C() is SourceExpression) 	 ) {
							error.Node	= predicate.C();	//for this case we don't need to break it down
						}
					}

					RecordFailure(error.Node, kind);
				}
			}
		}
		
		#endregion

	}
}

/*
 * Sets up a TableQueryBuilder for the statement's target when Flush runs and answers the base
 * reader's pushdown questions through it. Until Flush has run, builder is null: CanUseGroupBy and
 * TryBuildCondition then return false and IsExcludedCondition defers to the base class. Flush
 * copies the connection's options into the builder and builds its field maps before use.
 * FinalizeResult marks the WHERE condition as NotPushedDown whenever the base outcome's state is
 * non-zero.
 */
namespace QueryRewriting
{
	internal class QueryProcessor : ErrorCapturingReader
	{
		// Fields
		private TableQueryBuilder builder = null;

		// Methods
		protected internal override QueryOutcome FinalizeResult(LiveTableTarget target)
		{
			QueryOutcome outcome;
			outcome = base.FinalizeResult(target);
			if ( !( outcome.GetState() == 0 || target.GetWhereCondition() == null ) )
			{
				MarkCondition(target.GetWhereCondition(), FailureReason.NotPushedDown);
			}
			return outcome;
		}

		public override void Flush()
		{
			LiveTableTarget target = Command.GetStatement().GetTarget();
			// The same builder serves as the reader and is kept for the override checks below.
			Reader = builder = new TableQueryBuilder(target, Results);
			builder.SetTableName( target.GetTableName() );
			ConnectionSettings settings;
			settings = ( (ConnectionSettings)(Settings));
			builder.SetFullOrderByPushDown(settings.GetBool("FullOrderByPushDown", false));
			builder.SetPushEmptyValuesAsNull(settings.GetBool("PushEmptyValuesAsNull", false));
			builder.SetReplaceInvalidTypes(settings.GetBool("ReplaceInvalidTypesWithNull", false));
			builder.SetReplaceInvalidDates(settings.GetBool("replaceinvaliddateswithnull", false));
			// Display values are on unless the property equals "false" ignoring case, so any other
			// value turns them on.
			builder.SetDisplayValue(!ConnectionStringParser.EqualsIgnoreCase(Settings.GetProperty("DisplayValue"), "false"));
			builder.BuildFieldMaps();
		}

		protected internal override bool IsExcludedCondition(Condition condition)
		{
			// For the Items table, no condition is excluded, whatever the base class would decide.
			if ( builder != null && ConnectionStringParser.EqualsIgnoreCase(builder.GetTableName(), "Items") )
			{
				return false;
			}
			return base.IsExcludedCondition(condition);
		}

		protected internal override bool CanUseGroupBy(Condition condition)
		{
			// Group-by pushdown is considered only once aggregates have filled statsValues.
			if ( !( builder == null || builder.statsValues.Count() == 0 ) )
			{
				return builder.CollectGroupByFields(Command.GetStatement().GetTarget());
			}
			return false;
		}

		protected internal override bool TryBuildCondition(ConditionExpression condition)
		{
			if ( !( builder == null ) )
			{
				return builder.AppendSimpleCondition(condition, new CharBuffer());
			}
			return false;
		}
	}
}

/*
 * Simplifies parsed query trees in three passes. ExpressionVisitor walks statements and, for each
 * QueryEntry, gets field descriptors from its SchemaProvider and keeps those whose bR() is true.
 * It then calls entry.r(false) or clears the entry's MP() list when the selected or MP() columns
 * name all of those fields, and visits nested commands with fresh visitors that share the same
 * provider. ColumnNormalizer turns a CASE compared NotEqual against the constant in its argument 2
 * into a NotIn plus IsNot pair. CaseFolder folds Or'd Equal and In comparisons on one
 * AllDayEventField into a single In with a ListLiteral, also reaching into nested Or chains.
 */
namespace SalesforceConnector
{
	using System;

	/// <summary>
	/// Implements the KYm callbacks and keeps no state except the provider, so each nested command
	/// gets a new instance built from the same provider.
	/// </summary>
	sealed class ExpressionVisitor : KYm
	{
		/// <summary>
		/// May be null; VisitFunction then works with no descriptors, so neither keyFields test in
		/// it can succeed.
		/// </summary>
		private SchemaProvider schemaProvider;
		public ExpressionVisitor( SchemaProvider schemaProvider ) 
		{
			this.schemaProvider = schemaProvider;
		}
		
		/// <summary>
		/// Follows up to three branches in order: the command from m(), visited by a new visitor;
		/// the statement from U(); and the statement under the join from W(). Each branch has its
		/// own guard.
		/// </summary>
		public void VisitStatement( EventEntity statement ) 
		{
			if ( statement.KU() ) 
			{
				ICommand subquery = statement.m();
				try 
				{
					// Any exception from the nested visit is swallowed, so a failing subcommand
					// does not stop the outer walk.
					subquery.IK( new ExpressionVisitor(schemaProvider) );
				} 
				catch ( Exception ) {}
			}
			if ( statement.Km() ) 
			{
				EventEntity inner = statement.U();
				this.VisitStatement( inner );
			}
			if ( statement.QK() ) 
			{
				JoinEntry join = statement.W();
				this.VisitStatement( join.L() );
			}
		}
		
		/// <summary>
		/// Only QueryEntry references are handled. They stop early when m() is false with an empty
		/// MP() list, when KNE.t of the hM() columns holds, or when the table's KC() is false. Past
		/// those checks three tests run: hM() columns against keyFields, the MP() list against
		/// hM(), and MP() columns against keyFields.
		/// </summary>
		public void VisitFunction( ObjectReference reference ) 
		{
			if ( ! (reference is QueryEntry) ) 
			{
				return;
			}
			QueryEntry entry = (QueryEntry) reference;
			if ( ! ((ICommand) entry).m() && 0 == entry.MP().L() ) 
			{
				return;
			}
			if ( KNE.t( entry.hM() ) ) 
			{
				return;
			}
			EventEntity table = reference.hh();
			if ( ! table.KC() ) 
			{
				return;
			}
			// Starts empty, so a null provider and a failing ju call both end with no descriptors
			// and no keyFields.
			FieldDescriptor2[] described = new FieldDescriptor2[0];
			if ( this.schemaProvider != null ) 
			{
				try 
				{
					described = this.schemaProvider.ju( table.t(), table.p(), table.L() );
				} 
				catch ( Exception ) {}
			}
			// Keeps only descriptors whose bR() is true; ColumnMatcher repeats this test when
			// matching.
			ObjectList<FieldDescriptor2> keyFields = new ObjectList<FieldDescriptor2>();
			foreach ( FieldDescriptor2 field in described ) 
			{
				if ( field.bR() ) 
				{
					keyFields.Add( field );
				}
			}
			INodeMatcher<ColumnEntry> matcher = new ColumnMatcher<ColumnEntry>( keyFields );
			BatchList<ColumnEntry> matches = new BatchList<ColumnEntry>();
			NodeWalker.L<ColumnEntry>( reference.hM(), matches, matcher );
			// The NF() > 0 test keeps an empty keyFields from matching a zero count. Example:
			// keyFields named X and Y with matches named X, Y, X gives two distinct names, equal
			// to NF() of 2, so r(false) is called.
			if ( CountDistinctNames( matches ) == keyFields.NF() && keyFields.NF() > 0 ) 
			{
				entry.r( false );
			}
			if ( ((ICommand) entry).m() && entry.MP().L() > 0 ) 
			{
				// k counts grouping items that are covered. A non-column item, or a column that is not
				// among the selected columns, stops the loop, so k can reach the list length only if
				// every item was a column that was found.
				int k = 0;
				using (BatchEnumerator<Expression> iter=entry.MP().k())
				{
					while ( iter.MoveNext() ) 
					{
						Expression item;item=iter.Current;
						if ( item is ColumnEntry ) 
						{
							var found=false;
							ColumnEntry column; column=item as ColumnEntry;
							using (BatchEnumerator<ColumnEntry> selected=entry.hM().k())
							{
								while ( selected.MoveNext() ) 
								{
									ColumnEntry candidate;candidate=selected.Current;
									if ( DataUtils.AM(column.X(), candidate.X()) ) 
									{
										found = true;
										break;
									}
								}
							}
							if ( found ) 
							{
								k++;
							}
							else 
							{
								break;
							}
						}
						else 
						{
							break;
						}
					}
				}
				// k equals the list length only when the loop ran to its end without a break;
				// since L() is above zero in this block, every item was then found.
				if ( k == entry.MP().L() ) 
				{
					entry.r( false );
				}
			}
			// Collects only the AllDayEventField items of MP(). Each is swapped for the first
			// AllDayEventField in hM() whose X() matches by DataUtils.AM, with ColumnRefExpression
			// candidates skipped; with no match the MP() item itself is kept. Other item kinds are
			// left out.
			BatchList<ColumnEntry> ordered = new BatchList<ColumnEntry>();
			for ( int i = 0; i < entry.MP().L(); i++ ) 
			{
				Expression r = entry.MP().O( i );
				if ( r is AllDayEventField ) 
				{
					AllDayEventField column = (AllDayEventField) r;
					using (BatchEnumerator<ColumnEntry> iter=reference.hM().k())
					{
						while ( iter.MoveNext() ) 
						{
							ColumnEntry candidate;candidate=iter.Current;
							if ( candidate is ColumnRefExpression ) 
							{
								continue;
							}
							if ( ! (candidate is AllDayEventField) ) 
							{
								continue;
							}
							if ( DataUtils.AM(candidate.X(), column.X()) ) 
							{
								column = (AllDayEventField) candidate;
								break;
							}
						}
					}
					ordered.Add( column );
				}
			}
			// Cleared so the second count reflects only the ordered list and not the earlier hM()
			// walk.
			matches.Clear();
			NodeWalker.L<ColumnEntry>( ordered, matches, matcher );
			// Clears MP() only when the columns taken from MP() name all keyFields and entry.r()
			// returns null.
			if ( CountDistinctNames( matches ) == keyFields.NF() && keyFields.NF() > 0 && entry.r() == null ) 
			{
				entry.MP().Clear();
			}
		}
		
		
		public void VisitNode( ColumnEntry node ) {}
		
		/// <summary>
		/// Takes the command from a KES or a NestedQueryCriteria node; for any other node command
		/// stays null and nothing is visited.
		/// </summary>
		public void VisitExpression( CriteriaNode node ) 
		{
			ICommand command = null;
			if ( node is KES ) 
			{
				KES statement = (KES) node;
				command = statement.n();
			}
			if ( node is NestedQueryCriteria ) 
			{
				NestedQueryCriteria nested = (NestedQueryCriteria) node;
				command = nested.ME();
			}
			if ( command == null ) 
			{
				return;
			}
			try 
			{
				command.IK( new ExpressionVisitor(schemaProvider) );
			} 
			catch ( Exception ) {}
		}			
	
		
		/// <summary>
		/// Builds an EventEntity from the reference's t() and p() through the B, O and y calls and
		/// walks it like any statement.
		/// </summary>
		public void VisitReference( KEo reference ) 
		{
			this.VisitStatement( EventEntity.B(reference.t()).O(reference.p()).y() );
		}
		
		/// <summary>
		/// Counts unique n() values with DataUtils.AM as the equality test, by linear search over
		/// the names kept so far. Example: nodes named X, Y, X give 2; an empty list gives 0.
		/// </summary>
		private static int CountDistinctNames( BatchList<ColumnEntry> nodes )
		{
			System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
			using (BatchEnumerator<ColumnEntry> iter=nodes.k())
			{
				while ( iter.MoveNext() ) 
				{
					ColumnEntry node;node=iter.Current;
					if ( ! names.Exists( name => DataUtils.AM(name, node.n()) ) ) 
					{
						names.Add( node.n() );
					}
				}
			}
			return names.Count;
		}
		
		/// <summary>
		/// Reports 0 for an AllDayEventField whose n() matches, by DataUtils.AM, the A() of a
		/// listed field with bR() true, and -1 for every other node.
		/// </summary>
		internal sealed class ColumnMatcher<TNode> : INodeMatcher<TNode> where TNode : ColumnEntry
		{
			private readonly ObjectList<FieldDescriptor2> fields;
			public ColumnMatcher( ObjectList<FieldDescriptor2> fields )
			{
				this.fields = fields;
			}
			
			public int Match( TNode node )
			{
				if ( ! (node is AllDayEventField) ) 
				{
					return -1;
				}
				FieldDescriptor2 field = FindField( node.n() );
				if ( null == field ) 
				{
					return -1;
				}
				if ( field.bR() ) 
				{
					return 0;
				}
				return -1;
			}
			
			/// <summary>
			/// Returns the first field in list order whose A() matches the name, or null if none
			/// does.
			/// </summary>
			private FieldDescriptor2 FindField( string name )
			{
				using (IFieldEnumerator<FieldDescriptor2> iter=this.fields.A())
				{
					while ( iter.MoveNext() ) 
					{
						FieldDescriptor2 field;field=iter.Current;
						if ( DataUtils.AM(name, field.A()) ) 
						{
							return field;
						}
					}
				}
				return null;
			}
		}
	}
	
	/// <summary>
	/// Its KN does not call base.KN; it only applies RewriteCaseComparison to the node it is given.
	/// </summary>
	sealed class ColumnNormalizer : ExpressionRewriter
	{
		protected override CriteriaNode KN( CriteriaNode a ) 
		{
			CriteriaNode result = RewriteCaseComparison( a );
			return result;
		}
		
		/// <summary>
		/// A KEY is always rebuilt with both operands rewritten recursively, so a match deep inside
		/// an And or Or tree is replaced. A RequestContext is rewritten only when every check below
		/// passes; any other node is returned unchanged.
		/// </summary>
		private static CriteriaNode RewriteCaseComparison( CriteriaNode node )
		{
			if ( node is KEY ) 
			{
				KEY logical = (KEY)node;
				Expression left = logical.p();
				Expression right = logical.d();
				if ( left is CriteriaNode ) 
				{
					left = RewriteCaseComparison( (CriteriaNode) left );
				}
				if ( right is CriteriaNode ) 
				{
					right = RewriteCaseComparison( (CriteriaNode) right );
				}
				return new KEY( left, logical.r(), right );
			}
			if ( node is RequestContext ) 
			{
				RequestContext comparison = (RequestContext)node;
				// The q() side must be a FunctionExpression named exactly CASE and the n() side a
				// ConstantExpression; string Equals here is case-sensitive.
				if ( comparison.q() is FunctionExpression && comparison.n() is ConstantExpression ) 
				{
					FunctionExpression function = (FunctionExpression)comparison.q();
					string comparedValue = comparison.n().hR().H("");
					if ( function.n().Equals( "CASE" ) ) 
					{
						BatchList<Expression> arguments = function.C();
						if ( arguments.O(1) is KEY && arguments.O(2) is ConstantExpression ) 
						{
							KEY whenCondition = (KEY)arguments.O(1);
							if ( whenCondition.p() is RequestContext && whenCondition.d() is RequestContext ) 
							{
								RequestContext inCondition = (RequestContext)whenCondition.p();
								RequestContext nullCondition = (RequestContext)whenCondition.d();
								// Argument 1 must be an Or of an In comparison and an Is
								// comparison whose value has hR().O() true.
								if ( whenCondition.r() == LogicalOperator.Or && inCondition.U() == ComparisonOperator.In && nullCondition.U() == ComparisonOperator.Is && nullCondition.n().hR().O() ) 
								{
									string thenValue = arguments.O(2).hR().H("");
									// Example: CASE with argument 1 (f In L Or g Is v) and
									// argument 2 'A', compared NotEqual with 'A', becomes (f NotIn
									// L) And (g IsNot v). Both values are compared as strings
									// taken from hR().H("").
									if ( comparison.U() == ComparisonOperator.NotEqual && thenValue.Equals( comparedValue ) ) 
									{
										RequestContext r = new RequestContext( inCondition.q(), ComparisonOperator.NotIn, inCondition.n() );
										RequestContext notNull = new RequestContext( nullCondition.q(), ComparisonOperator.IsNot, nullCondition.n() );
										return new KEY( r, LogicalOperator.And, notNull );
									}
								}
							}
						}
					}
				}
			}
			return node;
		}
	}
	
	/// <summary>
	/// Merges are tried only when the KEY's operator is Or; otherwise the node from base.KN is
	/// returned as is.
	/// </summary>
	sealed class CaseFolder : ExpressionRewriter
	{
		protected override CriteriaNode KN( CriteriaNode a ) 
		{
			CriteriaNode x = base.KN( a );
			if ( x is KEY ) 
			{
				KEY logical = (KEY) x;
				Expression left = logical.p();
				Expression right = logical.d();
				// TryMerge is tried with the operands in both orders, because each of its branches
				// checks fixed positions; for example, the Equal side must come first for
				// AppendToList.
				if ( logical.r() == LogicalOperator.Or ) 
				{
					CriteriaNode merged = TryMerge( logical, left, right );
					if ( merged != null )
					{
						return merged;
					}
					merged = TryMerge( logical, right, left );
					if ( merged != null )
					{
						return merged;
					}
				}
			}
			return x;
		}
		
		/// <summary>
		/// Returns null when no pattern fits. Examples: a = 1 Or a = 2 gives a In (1, 2); a = 3 Or
		/// a In (1, 2) gives a In (1, 2, 3); a In (1) Or a In (2, 3) gives a In (1, 2, 3).
		/// </summary>
		private CriteriaNode TryMerge( KEY logical, Expression first, Expression second )
		{
			if ( IsFieldComparison( first, ComparisonOperator.Equal ) && IsFieldComparison( second, ComparisonOperator.Equal ) && IsSameField( (RequestContext)first, (RequestContext)second ) ) 
			{
				return MergeValues( (RequestContext)first, (RequestContext)second );
			}
			if ( IsFieldComparison( first, ComparisonOperator.Equal ) && IsFieldComparison( second, ComparisonOperator.In ) && IsSameField( (RequestContext)first, (RequestContext)second ) ) 
			{
				return AppendToList( (RequestContext)first, (RequestContext)second );
			}
			if ( IsFieldComparison( first, ComparisonOperator.In ) && IsFieldComparison( second, ComparisonOperator.In ) && IsSameField( (RequestContext)first, (RequestContext)second ) ) 
			{
				return MergeLists( (RequestContext)first, (RequestContext)second );
			}
			if ( ( IsFieldComparison( first, ComparisonOperator.Equal ) || IsFieldComparison( first, ComparisonOperator.In ) ) && second is KEY && ((KEY)second).r() == LogicalOperator.Or ) 
			{
				return MergeIntoNested( logical, (KEY)second, (RequestContext)first );
			}
			return null;
		}
		
		/// <summary>
		/// Example: a = 1 Or (b = 2 Or a = 3) finds a = 3, merges it into a In (1, 3), removes it
		/// from the nested Or leaving b = 2, and returns b = 2 Or a In (1, 3) with the outer KEY's
		/// operator. Returns null when no same-field comparison is found.
		/// </summary>
		private CriteriaNode MergeIntoNested( KEY logical, KEY nested, RequestContext comparison )
		{
			RequestContext match = FindMatchingComparison( comparison, nested );
			if ( match != null ) 
			{
				CriteriaNode merged = null;
				if ( match.U() == ComparisonOperator.Equal )
				{
					merged = MergeValues( comparison, match );
				}
				else if ( match.U() == ComparisonOperator.In )
				{
					if ( comparison.U() == ComparisonOperator.Equal )
					{
						merged = AppendToList( comparison, match );
					}
					else if ( comparison.U() == ComparisonOperator.In )
					{
						merged = MergeLists( comparison, match );
					}
				}
				if ( merged != null )
				{
					Expression remaining = RemoveComparison( nested, match );
					return new KEY( remaining, logical.r(), merged );
				}
			}
			return null;
		}
		
		private Expression RemoveComparison( KEY nested, RequestContext comparison )
		{
			// The nested Or is placed in a placeholder query's d() part so SubqueryRewriter can
			// run over it through KI, and the result is read back from that part through hc(). Any
			// failure is rethrown wrapped in ServiceException.
			OrderSource query = OrderSource.V( "SELECT * FROM T" );
			query.d().Ia( nested );
			try 
			{
				new CaseFolder.SubqueryRewriter(comparison).KI( query );
			} 
			catch ( Exception ex ) 
			{
				throw new ServiceException(ex);
			}
			return query.d().hc();
		}
		
		/// <summary>
		/// Checks the direct operands first, left before right, then descends into operands that
		/// are Or KEYs, left before right, returning the first match. And KEYs are not searched.
		/// </summary>
		private RequestContext FindMatchingComparison( RequestContext comparison, KEY nested )
		{
			if ( ( IsFieldComparison( nested.p(), ComparisonOperator.Equal ) || IsFieldComparison( nested.p(), ComparisonOperator.In ) ) && IsSameField( comparison, (RequestContext)nested.p() ) ) 
			{
				return (RequestContext)nested.p();
			}
			if ( ( IsFieldComparison( nested.d(), ComparisonOperator.Equal ) || IsFieldComparison( nested.d(), ComparisonOperator.In ) ) && IsSameField( comparison, (RequestContext)nested.d() ) ) 
			{
				return (RequestContext)nested.d();
			}
			RequestContext found = null;
			if ( nested.p() is KEY && ((KEY)nested.p()).r() == LogicalOperator.Or ) 
			{
				found = FindMatchingComparison( comparison, (KEY)nested.p() );
			}
			if ( found == null && nested.d() is KEY && ((KEY)nested.d()).r() == LogicalOperator.Or ) 
			{
				found = FindMatchingComparison( comparison, (KEY)nested.d() );
			}
			return found;
		}
		
		/// <summary>
		/// Compares the n() names of both AllDayEventField sides with DataUtils.AM; callers check
		/// the field type first through IsFieldComparison.
		/// </summary>
		private static bool IsSameField( RequestContext first, RequestContext second )
		{
			return DataUtils.AM(((AllDayEventField)first.q()).n(), ((AllDayEventField)second.q()).n());
		}
		
		/// <summary>
		/// Guards the casts used later: the node must be a RequestContext with the given operator,
		/// an AllDayEventField on its q() side, and a ConstantExpression or ListLiteral on its n()
		/// side.
		/// </summary>
		private static bool IsFieldComparison( Expression node, ComparisonOperator op )
		{
			return node is RequestContext && ((RequestContext)node).U() == op && ((RequestContext)node).q() is AllDayEventField && ( ((RequestContext)node).n() is ConstantExpression || ((RequestContext)node).n() is ListLiteral );
		}
		
		private static CriteriaNode MergeValues( RequestContext first, RequestContext second )
		{
			ConstantExpression firstValue = (ConstantExpression) first.n();
			ConstantExpression secondValue = (ConstantExpression) second.n();
			return new RequestContext( first.q(), ComparisonOperator.In, new ListLiteral( new Expression[] { firstValue, secondValue } ) );
		}
		
		/// <summary>
		/// Puts the single value last: list values (1, 2) and single 3 give (1, 2, 3). The field
		/// comes from list.q().
		/// </summary>
		private static CriteriaNode AppendToList( RequestContext single, RequestContext list )
		{
			Expression[] values = ((ListLiteral)list.n()).q();
			Expression[] combined = new Expression[values.Length + 1];
			for ( int i = 0; i < values.Length; i++ ) 
			{
				combined[i] = values[i];
			}
			combined[combined.Length - 1] = single.n();
			return new RequestContext( list.q(), ComparisonOperator.In, new ListLiteral( combined ) );
		}
		
		/// <summary>
		/// Keeps order, first list then second: (1, 2) and (3) give (1, 2, 3). Duplicate values are
		/// kept.
		/// </summary>
		private static CriteriaNode MergeLists( RequestContext first, RequestContext second )
		{
			Expression[] firstValues = ((ListLiteral)first.n()).q();
			Expression[] secondValues = ((ListLiteral)second.n()).q();
			Expression[] combined = new Expression[firstValues.Length + secondValues.Length];
			for ( int i = 0; i < firstValues.Length + secondValues.Length; i++ ) 
			{
					if ( i < firstValues.Length ) 
					{
						combined[i] = firstValues[i];
					} 
					else 
					{
						combined[i] = secondValues[i - firstValues.Length];
					}
			}
			return new RequestContext( first.q(), ComparisonOperator.In, new ListLiteral( combined ) );
		}
		
		/// <summary>
		/// Replaces a KEY that has the given condition as a direct operand with its other operand,
		/// so X Or c becomes X.
		/// </summary>
		internal sealed class SubqueryRewriter : ExpressionRewriter
		{
			private readonly RequestContext condition;
			public SubqueryRewriter( RequestContext condition )
			{
				this.condition = condition;
			}
			
			protected override CriteriaNode KN( CriteriaNode a )
			{
				if ( a is KEY ) 
				{
					KEY logical = (KEY)a;
					Expression left = logical.p();
					Expression right = logical.d();
					// ReferenceEquals means only the exact instance found by
					// FindMatchingComparison is removed, not another comparison with the same
					// content. All other nodes go to base.KN.
					if ( left is RequestContext && ReferenceEquals( left, condition ) ) 
					{
						return (CriteriaNode)right;
					}
					if ( right is RequestContext && ReferenceEquals( right, condition ) ) 
					{
						return (CriteriaNode)left;
					}
				}
				return base.KN( a );
			}
		}
	}

	
}

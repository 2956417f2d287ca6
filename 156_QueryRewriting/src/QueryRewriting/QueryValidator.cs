/*
 * Inspects a parsed query once, during construction, and records each construct it rejects as an
 * issue keyed by ContextKey. The verdict and the issues are then exposed through the
 * IKeyStoreSource members. Inspect walks the root ColumnSetNode, checking join roots, non-plain
 * sources, table sources, ON-clause predicates, expression lists, order items and several optional
 * clauses. Each rejected construct triggers a call to SetResultKind with vnF followed by AddIssue.
 * Because SetResultKind keeps vnF once it is set, any single issue makes the final kind vnF.
 * GetChains returns the same Issues dictionary that the inspection filled.
 */
using System;

using EvdeFen.ODBCm;

using QueryRewriting;

namespace QueryRewriting {
  internal sealed class QueryValidator : IKeyStoreSource {
    /// <summary>
    /// The kind starts at vnN and stays there only if Inspect records no issue.
    /// </summary>
    private ResultKind resultKind = ResultKind.vnN;

    /// <summary>
    /// Maps each issue kind to the objects that triggered it. A key can be present with an empty
    /// list when the issue was recorded without an object.
    /// </summary>
    internal PropertyDictionary<ContextKey, ResultList<object>> Issues = new PropertyDictionary<ContextKey, ResultList<object>>();

#region Ctor

    public QueryValidator( ConnectionSource request ) {
      this.Inspect( request );
    }
#endregion
#region Public Methods

    public ResultKind GetKeyInfo() {
      return this.resultKind;
    }

    /// <summary>
    /// Policy, certificates and tokens are not produced by this class; these three members return
    /// null.
    /// </summary>
    public ConnectionSource GetPolicy() {
      return null;
    }

    public ResultList<object> GetCertificates() {
      return null;
    }

    public PropertyDictionary<object, object> GetTokens() {
      return null;
    }

    public PropertyDictionary<ContextKey, ResultList<object>> GetChains() {
      return this.Issues;
    }
#endregion
#region Internal Methods
    /// <summary>
    /// The checks are independent, so one query can record several issue kinds. A root that is a
    /// JoinNode records vtY with no object.
    /// </summary>
    private void Inspect( ConnectionSource request ) {
      ICommandText selectInspector = request.q();

      if( request != null && selectInspector.l() != null ) {
        ColumnSetNode _sqlTree = selectInspector.l();

        if( _sqlTree is JoinNode ) {
          this.SetResultKind( ResultKind.vnF );

          this.AddIssue( null, ContextKey.vtY );
        } else if( _sqlTree is SelectNode ) {
          SelectNode orderedSelect = ( SelectNode )_sqlTree;

          // Each select query under the SelectNode is checked, and every one that is not plain is
          // recorded under vtH.
          foreach( SelectQuery qOrderByInspector in orderedSelect.k().c() ) {
            if( !this.IsPlainSource( qOrderByInspector ) ) {
              this.SetResultKind( ResultKind.vnF );
              this.AddIssue( qOrderByInspector, ContextKey.vtH );
            }
          }
        } else if( !this.IsPlainSource( _sqlTree.Tv() ) ) {
          this.SetResultKind( ResultKind.vnF );
          this.AddIssue( _sqlTree.Tv(), ContextKey.vtH );
        }

        // Every entry in this list is an issue on its own and is recorded under vvG.
        foreach( TableSource item in _sqlTree.Lr().c() ) {
          this.SetResultKind( ResultKind.vnF );
          this.AddIssue( item, ContextKey.vvG );
        }

        // When the ON-clause check fails, vui is added with no object. IsOnClauseValid may already
        // have added the offending expression under the same key.
        if( _sqlTree.Tf() != null ) {
          if( !this.IsOnClauseValid( _sqlTree.Tf() ) ) {
            this.SetResultKind( ResultKind.vnF );
            this.AddIssue( null, ContextKey.vui );
          }
        }

        if( _sqlTree.Ls() != null ) {
          foreach( Expression item in _sqlTree.Ls().c() ) {
            this.SetResultKind( ResultKind.vnF );
            this.AddIssue( item, ContextKey.vua );
          }
        }

        if( ( ( _sqlTree is SelectNode ) && ( ( ( SelectNode )_sqlTree ).N() != null ) ) ) {
          this.SetResultKind( ResultKind.vnF );
          this.AddIssue( null, ContextKey.vvk );
        }

        if( _sqlTree.Lg() != null ) {
          foreach( OrderItem item in _sqlTree.Lg().c() ) {
            this.SetResultKind( ResultKind.vnF );
            this.AddIssue( item, ContextKey.vtw );
          }
        }

        if( _sqlTree.V() != null ) {
          this.SetResultKind( ResultKind.vnF );
          this.AddIssue( _sqlTree.V(), ContextKey.vuN );
        }

        if( _sqlTree.U() != null ) {
          this.SetResultKind( ResultKind.vnF );
          this.AddIssue( _sqlTree.U(), ContextKey.vwV );
        }
      }
    }

    /// <summary>
    /// A query counts as plain only when it has neither a nested source nor a source.
    /// </summary>
    private bool IsPlainSource( SelectQuery qOrderByInspector ) {
      if( qOrderByInspector.HasNestedSource() ) {
        return false;
      }

      if( qOrderByInspector.HasSource() ) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Recurses into LogicalCondition operands that are themselves predicates and fails on the
    /// first invalid side. Predicate types other than LogicalCondition and BinaryExpression are
    /// accepted.
    /// </summary>
    private bool IsOnClauseValid( PredicateNode qOnClauseInspector ) {
      if( ( qOnClauseInspector is LogicalCondition ) ) {
        LogicalCondition binaryPredicateInspector = ( LogicalCondition )qOnClauseInspector;
        Expression expr1 = binaryPredicateInspector.GetLeft();

        if( expr1 is PredicateNode ) {
          if( !this.IsOnClauseValid( ( PredicateNode )expr1 ) ) {
            return false;
          }
        }

        Expression expr2 = binaryPredicateInspector.GetRight();

        if( expr2 is PredicateNode ) {
          if( !this.IsOnClauseValid( ( PredicateNode )expr2 ) ) {
            return false;
          }
        }
      } else if( qOnClauseInspector is BinaryExpression ) {
        BinaryExpression constantPredicateInspector = ( BinaryExpression )qOnClauseInspector;

        // With operator uJD, the expression from N() must be a VariableExpression or an
        // ArgumentHolder; anything else is recorded under vui and fails the check.
        if( ConditionOperator.uJD == constantPredicateInspector.G() ) {
          Expression expr = constantPredicateInspector.N();
          if( expr is VariableExpression || expr is ArgumentHolder ) {
            return true;
          }

          this.AddIssue( constantPredicateInspector, ContextKey.vui );

          return false;
        }

        // Any other binary expression passes only with operator uIB or uKC, or when H() equals
        // "PREDICT TRUE".
        if( !( ConditionOperator.uIB == constantPredicateInspector.G() ||
               ConditionOperator.uKC == constantPredicateInspector.G() ||
               "PREDICT TRUE".Equals( constantPredicateInspector.H() ) ) ) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Once vnF is set, vnN cannot replace it, and the default kind cannot replace vnF or vnN; any
    /// other kind overwrites. For example, vnF followed by vnN leaves vnF.
    /// </summary>
    private void SetResultKind( ResultKind kind ) {
      if( kind == ResultKind.vnN ) {
        if( this.resultKind == ResultKind.vnF ) {
          return;
        }
      } else if( kind == default( ResultKind ) ) {
        if( this.resultKind == ResultKind.vnF || this.resultKind == ResultKind.vnN ) {
          return;
        }
      }

      this.resultKind = kind;
    }

    /// <summary>
    /// The list for an issue is created on first use, so the key is recorded even when
    /// inspectorObject is null. A null object itself is never added to the list.
    /// </summary>
    private void AddIssue( object inspectorObject, ContextKey issue ) {
      ResultList<object> _inspectorObjCol = null;

      if( !this.Issues.ContainsKey( issue ) ) {
        _inspectorObjCol = new ResultList<object>();
        this.Issues.W( issue, _inspectorObjCol );
      } else {
        _inspectorObjCol = this.Issues.Y( issue );
      }

      if( inspectorObject != null ) {
        _inspectorObjCol.Add( inspectorObject );
      }
    }
#endregion
  }
}

/*
 * Builds a replacement select item from an expression, an optional alias with its flag, and an
 * optional source. The With methods only store values and return the same builder, so calls can be
 * chained in any order before Build. Build picks the first branch whose type test matches the
 * stored expression and creates a new item of that type. If no branch matches, it returns the
 * stored expression itself, which is null when WithExpression was never called. Stored values stay
 * in place across Build calls, so a reused builder keeps its earlier alias and source.
 */
namespace QueryRewriting
{
    /// <summary>
    /// Builds a select item with a new alias or source.
    /// </summary>
    internal class AliasBuilder
    {
        /// <summary>
        /// The alias.
        /// </summary>
        private string alias = null;

        /// <summary>
        /// Whethe it is checked.
        /// </summary>
        private bool aliasFlag = false;

        /// <summary>
        /// The expression of column.
        /// </summary>
        private Expression2 expression = null;

        /// <summary>
        /// The table value.
        /// </summary>
        private SelectQuery source = null;

        /// <summary>
        /// Set the alias.
        /// </summary>
        /// <param name="eBA2">The new alias.</param>
        /// <returns>Return this.</returns>
        public AliasBuilder WithAlias(string eBA2)
        {
            alias = eBA2;
            // Calling WithAlias always sets the flag to true, even if an earlier WithAliasFlag
            // call set it to false, so the last call wins.
            this.aliasFlag = true;
            AliasBuilder _fBA2 = this;
            return _fBA2;
        }

        /// <summary>
        /// Set the alias.
        /// </summary>
        /// <param name="eBA3">The new alias.</param>
        /// <param name="fBA3">Whether to use.</param>
        /// <returns>Return this.</returns>
        public AliasBuilder WithAliasFlag(string eBA3, bool fBA3)
        {
            // Unlike WithAlias, this lets the caller store an alias while keeping the flag false;
            // a null alias here still sends Build down its no-alias branches.
            alias = eBA3;
            this.aliasFlag = fBA3;
            AliasBuilder _gBA3 = this;
            return _gBA3;
        }

        /// <summary>
        /// Set the target.
        /// </summary>
        /// <param name="eBA4">The new target.</param>
        /// <returns>Return this.</returns>
        public AliasBuilder WithExpression(Expression2 eBA4)
        {
            this.expression = eBA4;
            AliasBuilder _fBA4 = this;
            return _fBA4;
        }

        /// <summary>
        /// Set the value of table.
        /// </summary>
        /// <param name="eBA5">The new table value.</param>
        /// <returns>Return this.</returns>
        public AliasBuilder WithSource(SelectQuery eBA5)
        {
            // Only the WildcardExpression and ColumnReference branches read the source; every
            // other branch ignores it.
            source = eBA5;
            AliasBuilder _fBA5 = this;
            return _fBA5;
        }

        /// <summary>
        /// Get the expression.
        /// </summary>
        /// <returns>Return a new expression or the old expression.</returns>
        public Expression2 Build()
        {
            if (this.expression is AggregateWithContext)
            {
                // A non-null alias always produces a new item carrying that alias and the stored
                // flag, whatever the expression had before.
                if (alias != null)
                {
                    return new AggregateWithContext(this.expression.F(), alias, ((AggregateWithContext)this.expression).U(), this.aliasFlag, ((AggregateWithContext)this.expression).F(), ((AggregateWithContext)this.expression).A());
                }
                else
                {
                    // With no alias stored, the expression is returned unchanged when A() is
                    // false; otherwise a copy is built through the constructor overload that takes
                    // no alias.
                    if (!this.expression.A())
                    {
                        return this.expression;
                    }
                    else
                    {
                        return new AggregateWithContext(this.expression.F(), ((AliasedColumn)this.expression).U(), ((AliasedColumn)this.expression).F(), ((AggregateWithContext)this.expression).A());
                    }
                }
            }
            else if (this.expression is AliasedColumn)
            {
                if (alias != null)
                {
                    return new AliasedColumn(this.expression.F(),
                         alias, ((AliasedColumn)this.expression).U(), this.aliasFlag, ((AliasedColumn)this.expression).F());
                }
                else
                {
                    if (!this.expression.A())
                    {
                        return this.expression;
                    }
                    else
                    {
                        return new AliasedColumn(this.expression.F(),
                            ((AliasedColumn)this.expression).U(), ((AliasedColumn)this.expression).F());
                    }
                }
            }
            else if (this.expression is ColumnAliasNode)
            {
                ColumnAliasNode _eBA6 = (ColumnAliasNode)this.expression;

                // The operand from Ld() is cast to BinaryOperator, so an expression whose Ld() is
                // of another type throws here.
                if (alias != null)
                {
                    return new ColumnAliasNode(alias, (BinaryOperator)_eBA6.Ld(),
                         this.aliasFlag);
                }
                else
                {
                    if (!this.expression.A())
                    {
                        return this.expression;
                    }
                    else
                    {
                        // Without an alias, the copy reuses F() as its first argument and always
                        // passes false for the flag, ignoring aliasFlag.
                        return new ColumnAliasNode(_eBA6.F(),
                            (BinaryOperator)_eBA6.Ld(), false);
                    }
                }
            }
            else if (this.expression is WildcardExpression)
            {
                // The alias is not used here; the stored source wins, and otherwise the
                // expression's own TB() value is kept.
                return new WildcardExpression((source != null) ? source : this.expression.TB());
            }
            else if (this.expression is ColumnReference)
            {
                if (alias != null)
                {
                    // The null argument is cast to Expression, and aliasFlag is passed through
                    // from the builder.
                    return new ColumnReference((source != null ? source : this.expression.TB()),
                        this.expression.F(), alias, (Expression)null, this.aliasFlag);
                }
                else
                {
                    // Without an alias, the two-argument constructor is used, so any alias on the
                    // old item is not carried over.
                    return new ColumnReference((source != null) ? source : this.expression.TB(),
                        this.expression.F());
                }
            }
            else if (this.expression is ColumnAlias)
            {
                // The stored alias is used as it stands, so a builder with no alias produces a
                // ColumnAlias whose alias is null.
                return new ColumnAlias(alias, (VariableExpression)this.expression.Ld());
            }
            else if (this.expression is ColumnDefinition)
            {
                ColumnDefinition _eBA7 = (ColumnDefinition)this.expression;
                // As with ColumnAlias, the alias is used even when it is null, and W(), R() and
                // t() are copied unchanged.
                return new ColumnDefinition(_eBA7.F(), alias, _eBA7.W(),
                    _eBA7.R(), _eBA7.t());
            }

            // Any other expression type, or a null expression, comes back as it was stored.
            return this.expression;
        }
    }
}

/*
 * Decides which filter conditions on bucket and object columns this source takes over, and reads
 * back the accepted bucket and object values. ApplyFilter records non-equality comparisons as
 * unsupported. A LIKE on the Object column of Objects is accepted only as a plain prefix, stored
 * without its wildcard. GetBucketName and Dispatch then look up the stored conditions in Fields.
 * GenerateUrl always returns an empty string.
 */
namespace DataProvider
{
    internal class S3ObjectPath : ResultSource
    {
        public override string GenerateUrl()
        {
            string url = "";
            return url;
        }

        /// <summary>
        /// Returning false means the condition is not taken here, and rejected conditions are also
        /// recorded in Errors. Expressions that are not ComparePredicate go straight to the base
        /// class.
        /// </summary>
        public override bool ApplyFilter(ComparisonKind comparison, ExecutionState column, ExecutionState value, bool negate, Expression expression)
        {
            if (expression is ComparePredicate)
            {
                if (comparison == ComparisonKind.Like)
                {
                    FilterCondition existing = Fields.j(column.Binding.o().ToLower());
                    // An equality already held for the same column wins, and the LIKE is not
                    // applied.
                    if (existing != null && existing.GetOperator() == ComparisonKind.Equal)
                    {
                        return false;
                    }
                    if (StringUtil.tA(SourceName, "Objects") && StringUtil.tA(column.Binding.o(), "Object"))
                    {
                        // Any pattern kind other than Prefix, as WildcardPattern.Classify reports
                        // it, is recorded as unsupported.
                        WildcardPattern.PatternKind kind = WildcardPattern.Classify(value.GetTitle());
                        if (kind != WildcardPattern.PatternKind.Prefix)
                        {
                            Errors.Add(new UnsupportedFilterNode(expression, ArgumentKind.NotSupported));
                            return false;
                        }
                        string prefix = WildcardPattern.Unescape(value.GetTitle());
                        if (existing != null)
                        {
                            string current = existing.GetDisplayValue();
                            // The new prefix is rejected when an earlier value is longer and
                            // passes StringUtil.tU against it. For example, an existing "logs/app"
                            // is kept over a new "logs/" (8 characters versus 5) when that test
                            // holds.
                            if (!(current == null || current.Length <= prefix.Length || !StringUtil.tU(current, prefix, false)))
                            {
                                return false;
                            }
                        }
                        // The title is replaced by the unescaped prefix, so the base class stores
                        // the literal prefix and not the pattern.
                        value.SetTitle(prefix);
                        return base.ApplyFilter(comparison, column, value, negate, expression);
                    }
                }
                else if (comparison != ComparisonKind.Equal)
                {
                    Errors.Add(new UnsupportedFilterNode(expression, ArgumentKind.NotSupported));
                    return false;
                }
            }
            return base.ApplyFilter(comparison, column, value, negate, expression);
        }

        /// <summary>
        /// Returns a bucket only for an equality condition, and null for no condition or any other
        /// operator.
        /// </summary>
        internal string GetBucketName()
        {
            FilterCondition condition = Fields.j("bucket");
            string bucket;
            if (condition == null || condition.GetOperator() != ComparisonKind.Equal)
            {
                bucket = null;
            }
            else
            {
                bucket = condition.GetDisplayValue();
            }
            return bucket;
        }

        /// <summary>
        /// Accepts both Equal and Like. For Like the value is the unescaped prefix stored by
        /// ApplyFilter.
        /// </summary>
        public string Dispatch()
        {
            FilterCondition condition = Fields.j("object");
            string objectName;
            if (condition == null || (condition.GetOperator() != ComparisonKind.Equal && condition.GetOperator() != ComparisonKind.Like))
            {
                objectName = null;
            }
            else
            {
                objectName = condition.GetDisplayValue();
            }
            return objectName;
        }
    }
}

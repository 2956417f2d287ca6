/*
 * Renames each column of a visited array and hands back the renamed copies as updated rows.
 * Depending on its settings a name first goes through QualifiedNameBuilder.P, which sees every
 * name already produced in the same call, and then through a NamePatternFilter built from the
 * pattern. With neither setting, the input array itself is returned.
 */
namespace DataProvider
{
    internal sealed class NameMappingVisitor : IErrorReporter
    {
        private int lengthLimit;
        private bool includeAll;
        private string pattern;

        public NameMappingVisitor()
        {
            lengthLimit = 0;
            includeAll = false;
            pattern = null;
        }

        public void SetLengthLimit(int limit)
        {
            lengthLimit = limit;
        }

        public void SetIncludeAll(bool value)
        {
            includeAll = value;
        }

        public void SetPattern(string value)
        {
            pattern = value;
        }

        public void Process(ResultEventArgs2 args)
        {
            // A length limit of 0 or less disables name mapping unless includeAll is set.
            bool mapNames = lengthLimit > 0 || includeAll;
            bool applyPattern = !StringUtil.vO(pattern);
            if (mapNames || applyPattern)
            {
                int count = args.rows.Length;
                args.updatedRows = new ConnectionSettings5[count];
                NamePatternFilter filter = null;
                ConnectionProperties<string, string> usedNames = null;
                QualifiedName scope = null;

                for (int n = 0; n < count; n++)
                {
                    ConnectionSettings5 column = args.rows[n];
                    // The unit name is preferred and the GetPassword name is the fallback.
                    string name = column.GetUnitName() == null ? column.GetPassword() : column.GetUnitName();

                    if (mapNames)
                    {
                        if (usedNames == null) { usedNames = new ConnectionProperties<string, string>(); }
                        if (scope == null) { scope = QualifiedName.Begin("").U(); }

                        name = QualifiedNameBuilder.P(usedNames, scope, name, lengthLimit, includeAll);

                        // Each produced name is recorded under the scope's qualified name plus the
                        // bracketed name, so the builder sees it when naming later columns of the
                        // same call.
                        usedNames.I(scope.GetQualifiedName() + "[" + StringUtil.SZ(name) + "]", name);
                    }

                    if (applyPattern)
                    {
                        if (filter == null) { filter = new NamePatternFilter(pattern); }

                        name = filter.Filter(name);
                    }

                    // Each output entry is a new descriptor built from the original column with
                    // the processed name.
                    args.updatedRows[n] = ExtendedSettings.FromSettings(column.GetId(), column.GetUsername(), column.GetDisplayName(), column.GetPassword(), name, column);
                }
            }
            else
            {
                args.updatedRows = args.rows;
            }
        }
    }
}

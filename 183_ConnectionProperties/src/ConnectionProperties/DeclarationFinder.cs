using System;

namespace ConnectionProperties
{
    /// <summary>
    /// Collects flags while visiting; each flag only goes from false to true, so one instance
    /// reports on everything it has seen.
    /// </summary>
    internal sealed class DeclarationFinder : VisitorBase
    {
        private bool hasClass = false;

        private bool hasStruct = false;

        private bool hasMarker = false;

        public void Visit(TableName aWN)
        {
            // A null table name is ignored, which also ends the chained walk below.
            if (aWN == null)
            {
                return;
            }

            if (aWN.Z())
            {
                try
                {
                    aWN.H().AV(this);
                }
                catch (Exception ex)
                {
                    // Any failure in the nested visit is rethrown wrapped, so callers see one
                    // exception type.
                    throw new QueueException((string)null, (string)null, ex);
                }
            }

            if (aWN.cu())
            {
                Visit(aWN.D());
            }

            // Follows the chain of linked tables, visiting each in turn until one reports no link.
            while (aWN != null && aWN.cs())
            {
                BlockInfo block = aWN.M();
                Visit(block.g());
                aWN = block.g();
            }
        }

        public void Visit(ParameterSetSource act)
        {
            // Sets the marker flag only for element nodes whose check is true; other nodes are
            // ignored.
            if (act is ElementNode node && node.P())
            {
                hasMarker = true;
            }
        }

        public void Visit(ColumnDefinition2 visitedSortOrSortKey)
        {
        }

        public void Visit(DeclInfo criteriaNode)
        {
            // A node can set both flags if it is both a class and a struct declaration.
            if (criteriaNode is ClassDecl)
            {
                hasClass = true;
            }
            if (criteriaNode is StructDecl)
            {
                hasStruct = true;
            }
        }

        public void Visit(ArgumentDecl likeCriteriaNode)
        {
            // Builds a table name from the declaration's two parts and visits it like any other
            // table.
            Visit(TableName.w(likeCriteriaNode.U()).K(likeCriteriaNode.R())
                .H());
        }

        /// <summary>
        ///     Gets the boolean value which indicates whether the visited node
        ///     contains a class declaration.
        /// </summary>
        public bool HasClass()
        {
            return hasClass;
        }

        /// <summary>
        ///     Gets the boolean value which indicates whether the visited node
        ///     contains a struct declaration.
        /// </summary>
        public bool HasStruct()
        {
            return hasStruct;
        }

        /// <summary>
        ///     Gets the boolean value which indicates whether the visited node
        ///     contains a marked element node.
        /// </summary>
        public bool HasMarker()
        {
            return hasMarker;
        }
    }
}

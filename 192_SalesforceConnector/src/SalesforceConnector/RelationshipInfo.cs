using System;

namespace SalesforceConnector
{
    /// <summary>
    /// Support class containing information about polymorphic reference fields
    /// </summary>
    /// 
    internal class RelationshipInfo
    {
        /// <summary>
        /// The column name of the polymorphic reference field
        /// </summary>
        /// 
        internal string referenceFieldName;

        /// <summary>
        /// The alias given to the reference field in the query
        /// </summary>
        /// 
        internal string filterXml;

        /// <summary>
        /// The alias given to the matching Type field in the query
        /// </summary>
        /// 
        internal string typeFilterXml;

        /// <summary>
        /// The alias given to the matching ExternalFieldName field in the query
        /// </summary>
        /// 
        internal string externalFieldFilterXml;

        /// <summary>
        /// The name of the relationship this has to the other object
        /// </summary>
        /// 
        internal string relationshipName;
    }
}

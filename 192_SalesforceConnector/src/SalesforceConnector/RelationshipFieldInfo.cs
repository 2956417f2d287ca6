/*
 * A mutable record the field builders fill in. SelectClauseBuilder reads only its Select text.
 */
namespace SalesforceConnector
{
    /// <summary>
    /// used to wrap ColumnInfo.Subselect 
    /// </summary>
    internal class RelationshipFieldInfo
    {
        public string Select;
        public string RelationshipName;
        public string FieldPath;
        public string ObjectName;
        public string Label;
    }
}

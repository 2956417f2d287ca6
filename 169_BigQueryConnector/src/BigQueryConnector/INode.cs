/*
 * Basic node with a value, a tag, start and end positions, and comparison.
 */
namespace BigQueryConnector
{
    internal interface INode
    {
        object GetValue();
        void SetValue(object value);
        void SetTag(object tag);
        bool IsEmpty();
        int CompareTo(INode other, rsz comparer);
        int GetStart();
        int GetEnd();
    }
}

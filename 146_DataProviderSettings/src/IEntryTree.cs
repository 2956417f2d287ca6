/*
 * Path-addressed tree of value trees with a root, a current node and a parent. Values are read,
 * set, added and removed by path string, with index overloads for repeated values, and GetCount
 * gives a count for a path. Traversal comes in two families, Visit and VisitChildren, whose
 * overloads add in turn a start entry, an IHandler that receives items through AddItem, a parent
 * and a sibling. Visit, Select and Query also accept an IPathProvider in place of the path string.
 * Select returns value trees as an array and Query as an IValueList, and named objects sit beside
 * the tree through GetProperty and SetProperty.
 */
namespace DataProviderSettings {
    internal interface IEntryTree {
        IValueTree GetRoot();
        IValueTree GetCurrent();
        IValueTree GetParent();
        int GetCount(string path);
        string GetValue(string path);
        string GetValue(string path, int index);
        void SetValue(string path, string value);
        void SetValue(string path, string value, int index);
        void Remove(string path);
        IValueTree CreateNode();
        void Reset();
        void AddValue(string path, string value);
        string Resolve(string path);
        void Visit(string path);
        void Visit(string path, IValueTree entry);
        void Visit(string path, IValueTree entry, IHandler handler);
        void Visit(string path, IValueTree entry, IHandler handler, IValueTree parent);
        void Visit(string path, IValueTree entry, IHandler handler, IValueTree parent, IValueTree sibling);
        void VisitChildren(string path);
        void VisitChildren(string path, IValueTree entry);
        void VisitChildren(string path, IValueTree entry, IHandler handler);
        void VisitChildren(string path, IValueTree entry, IHandler handler, IValueTree parent);
        void VisitChildren(string path, IValueTree entry, IHandler handler, IValueTree parent, IValueTree sibling);
        IValueTree[] Select(string path, IValueTree entry);
        IValueTree[] Select(string path, IValueTree entry, IValueTree parent);
        object GetObject(string path);
        /// <summary>
        /// The provider form of Visit stops at four parameters and has no sibling overload, and
        /// VisitChildren has no provider form.
        /// </summary>
        void Visit(IPathProvider provider);
        void Visit(IPathProvider provider, IValueTree entry);
        void Visit(IPathProvider provider, IValueTree entry, IHandler handler);
        void Visit(IPathProvider provider, IValueTree entry, IHandler handler, IValueTree parent);
        IValueTree[] Select(IPathProvider provider, IValueTree entry);
        IValueTree[] Select(IPathProvider provider, IValueTree entry, IValueTree parent);
        object GetProperty(string name);
        void SetProperty(string name, object value);
        IValueList Query(IPathProvider provider, IValueTree entry);
        IValueList Query(string path, IValueTree entry);
    }
}

/*
 * Implements StorageBase, passing 0 to the base, with three lists returned as the pending, item
 * and error lists, and forwards ApplyFlags and Dispatch to the owner when it implements
 * IStorageClient. It has no ResolveConfig override, so every option goes straight to the base,
 * with none of the rejections the other providers apply.
 */
namespace QueryRewriting
{
internal sealed partial class StorageProxy: StorageBase<ObjectRequest, ObjectItem, ObjectEvent>
{
    public StorageProxy(object owner, object settings): base(owner, settings, 0)
    {
        j = new ObjectList();
        T = new ObjectList();
        O = new ObjectList();
        s = null;
        // Otherwise s stays null, and both forwarding methods then do nothing.
        if (owner is IStorageClient)
            s = (IStorageClient)owner;
    }

    protected internal override ObjectRequest CreateRequestInfo()
    {
        ObjectRequest request = new ObjectRequest();
        return request;
    }

    protected internal override ObjectItem CreateItemInfo()
    {
        ObjectItem item = new ObjectItem();
        return item;
    }

    protected internal override ObjectEvent CreateEventInfo()
    {
        ObjectEvent info = new ObjectEvent();
        return info;
    }

    protected internal override ObjectList GetPendingQueue()
    {
        ObjectList list = j;
        return list;
    }

    protected internal override ObjectList GetItemList()
    {
        ObjectList list = T;
        return list;
    }

    protected internal override ObjectList GetErrorList()
    {
        ObjectList list = O;
        return list;
    }

    public override void ApplyFlags(int index, int count, bool[] flags)
    {
        if (s != null)
            s.Mr(index, count, flags);
    }

    public override void Dispatch(int code, string name, string path, long size, string source, string target, string message)
    {
        if (s != null)
            s.d(code, name, path, size, source, target, message);
    }
}
}

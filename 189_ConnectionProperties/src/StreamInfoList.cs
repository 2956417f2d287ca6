/*
 * Casts H[b] to IOutStreamInfo; an element of another type throws InvalidCastException.
 */
namespace ConnectionProperties {
internal sealed class StreamInfoList : ObjectList{
    public IOutStreamInfo GetStreamInfo(int b){
        IOutStreamInfo c=(IOutStreamInfo)H[b];return c;
    }
}
}

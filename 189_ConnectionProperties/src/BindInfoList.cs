/*
 * Casts H[b] to BufferStream; an element of another type throws InvalidCastException.
 */
namespace ConnectionProperties {
internal sealed class BindInfoList : ObjectList{
    public BufferStream GetBindInfo(int b){
        BufferStream c=(BufferStream)H[b];return c;
    }
}
}

/*
 * Casts H[b] to Coder; an element of another type throws InvalidCastException.
 */
namespace ConnectionProperties {
internal sealed class FolderInfoList : ObjectList{
    public Coder GetFolderInfo(int b){
        Coder c=(Coder)H[b];return c;
    }
}
}

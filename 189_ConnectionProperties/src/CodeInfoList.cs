/*
 * Casts H[b] to the global CoderInfo; an element of another type throws InvalidCastException.
 */
namespace ConnectionProperties {
internal sealed class CodeInfoList : ObjectList{
    internal static char[] PathSeparators;
    public global::CoderInfo GetCodeInfo(int b){
        global::CoderInfo c=(global::CoderInfo)H[b];return c;
    }
}
}

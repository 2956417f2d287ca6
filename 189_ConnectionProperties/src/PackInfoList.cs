/*
 * Casts H[b] to MatchConfig; an element of another type throws InvalidCastException.
 */
namespace ConnectionProperties {
internal sealed class PackInfoList : ObjectList{
    public MatchConfig GetPackInfo(int b){
        MatchConfig c=(MatchConfig)H[b];return c;
    }
}
}

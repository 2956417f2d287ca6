using EvdeFen.Extensions;

namespace belmelia {
internal class AHd : AUQ, Yl {
public void Wf(QQU context) {
k(context, new AUc("AdminAuthURL"));
}
}
}

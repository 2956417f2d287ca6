/*
 * Wf only runs AHv.i, which builds and sends the single-user request.
 */
using EvdeFen.Extensions;
using System.Security.Cryptography;

namespace belmelia{
internal class AHQ : AHv, Yl, zY {
public override void Wf(QQU context) {
i(context);
}
}
}

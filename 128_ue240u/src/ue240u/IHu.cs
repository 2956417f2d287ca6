/*
 * Declares IHu, an internal class with no members or behaviour of its own.
 */
namespace ue240u {
using EvdeFen.Core;
using EvdeFen.Core.Exceptions;
using EvdeFen.Data;

    internal class IHu {
    }
}

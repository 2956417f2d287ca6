/*
 * RLh.h writes any value of this empty type as JSON null.
 */
namespace owo240q {

    internal sealed class RLc {
    }

}

/*
 * A gwI subclass that refuses CAST calls. aa, aq and ar return false for a gbh node whose c()
 * matches CAST through OK.Ao and otherwise defer to the base class. ap stores the node in
 * statement before delegating.
 */
namespace owo230N {
using hjA.fhv;

internal class hmY : gwI {
    private gYb statement;
    protected internal override gwT ap(gAV node)
    {
        this.statement = node;
        gwT result = base.ap(node);
        return result;
    }

    protected internal override bool aa(gfJ node)
    {
        bool result;
        bool isFunction = (object)node is gbh;
        if (!isFunction) {
            result = base.aa(node);
        } else {
            bool allowed = IsNotCast((gbh)(object)node);
            if (!allowed) {
                result = false;
            } else {
                result = base.aa(node);
            }
        }
        return result;
    }

    protected internal override bool aq(gfN node)
    {
        bool isFunction = (object)node is gbh;
        if (isFunction) {
            gbh function = (gbh)(object)node;
            if (!IsNotCast(function)) {
                return false;
            }
        }
        return base.aq(node);
    }

    protected internal override bool ar(gfN node)
    {
        bool isFunction = (object)node is gbh;
        if (isFunction) {
            gbh function = (gbh)(object)node;
            if (OK.Ao("CAST", function.c())) {
                return false;
            }
        }
        return base.ar(node);
    }

    /// <summary>
    /// Shared test for aa and aq; ar repeats the comparison inline with its arguments swapped.
    /// </summary>
    private bool IsNotCast(gbh function)
    {
        return !OK.Ao(function.c(), "CAST");
    }

}
}

/*
 * Holds a schema kind and a list of entries as a bdl result. A null list is stored as an empty
 * one, so lp never returns null. lO and lq return null, and lh returns a new empty map on each
 * call.
 */
using CTable = System.Collections.Hashtable;
using System.Dynamic;


using galdavo;

namespace galdavo {
sealed class dOx : bdl {
    private bzz schemaKind;
    private bOy<object> entries;

    internal dOx(bzz kind, bOy<object> items) {
        schemaKind = kind;
        if (items == null)
            entries = new bOy<object>();
        else
            entries = items;
    }

    /**
     * This method should return the type of the schema.
     */
    public bzz lt() {
        return schemaKind;
    }

    public IJm lO() {
        return null;
    }

    public bOy<object> lp() {
        return entries;
    }

    public IOF<bzr, bOy<object>> lh() {
        return new IOF<bzr, bOy<object>>();
    }

    public IOF<object, object> lq() {
        return null;
    }
}
}

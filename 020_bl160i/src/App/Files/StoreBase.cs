/*
 * Abstract named node that implements INodeScope and ISerializableNode, and passes its name and
 * parent straight to the base constructor.
 */
using System;

namespace App.Files {

    internal abstract class StoreBase : NamedNode, INodeScope, ISerializableNode {
        #region Constructor
        public StoreBase(String name, INodeScope parent): base(name,parent) {}
        #endregion
        #region ISerializableNode
        /// <summary>
        /// Returns null in every case, so this class itself builds no payload.
        /// </summary>
        protected override Payload CreatePayload() {
            Payload ret = null;
            return ret;
        }
        #endregion

    }
}

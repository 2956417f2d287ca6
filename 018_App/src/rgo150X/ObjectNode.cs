/*
 * Node subclass whose constructors only forward their arguments to oDG, adding no state or
 * behaviour.
 */
using System;

namespace rgo150X
{
    // Object or sub-object node type
    internal class ObjectNode : oDG
    {
        /// <summary>
        /// Supplies 0 as the sole base argument.
        /// </summary>
        public ObjectNode() : base(0)
        {
        }
        public ObjectNode(int kind, string name) : base(kind, name)
        {
        }
        public ObjectNode(string name) : base(name)
        {
        }
    }
}

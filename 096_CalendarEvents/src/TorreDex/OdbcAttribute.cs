/*
 * Read-only record that pairs an attribute id with its value type and its value. All three are set
 * once in the constructor.
 */
using System;
using System.Data.SqlTypes;

namespace TorreDex
{
    #region OdbcAttribute

    internal sealed class OdbcAttribute
    {
        private int id;
        private AttrValType type;
        /// <summary>
        /// Stored as object; the type field tells readers how to interpret it.
        /// </summary>
        private object value;

        public OdbcAttribute(int id, AttrValType type, object value)
        {
            this.id = id;
            this.type = type;
            this.value = value;
        }

        public int Id
        {
            get { return id; }
        }

        public AttrValType Type
        {
            get { return type; }
        }

        public object Value
        {
            get { return value; }
        }

    }

    #endregion
}

/*
 * A ValueBase that also carries an integer format code, which defaults to -99 when the
 * single-argument constructor is used.
 */
namespace QueryEngine
{
    using System;

    internal class ValueNode : ValueBase, IValue
    {
        private int formatCode;
        public ValueNode(Object value) : this(value, -99, false)
        {
        }
        
        /// <summary>
        /// The value and flag go to ValueBase; only the format code is kept here.
        /// </summary>
        public ValueNode(Object value, int formatCode, bool flag) : base(value, flag)
        {
            this.formatCode = formatCode;
        }
        
        public override int GetFormatCode()
        {
            int result = this.formatCode;
            return result;
        }
    }
}

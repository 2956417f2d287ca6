/*
 * Holds one attribute: a name and a value, each in its own TextBuffer, plus a replace flag.
 * Callers fill it through one of three constructors or the setters, and read it back through
 * getters that return the buffers' L() result. The two shorter constructors leave replace false,
 * so only the three-argument constructor or SetReplace can turn it on.
 */
using System;
using System.Runtime.Versioning;

namespace Records
{
    // Member class
    //
    internal sealed class SimpleDbAttribute: ICloneable
    {
        // Member variables 
        //
        private bool replace;
        /// <summary>
        /// Both buffers are created with the object, so the getters work on a freshly built
        /// attribute even though the parameterless constructor passes nothing to them.
        /// </summary>
        private TextBuffer name = new TextBuffer();
        private TextBuffer value = new TextBuffer();

        // Instance methods
    
        public SimpleDbAttribute()
        {
            this.replace = false;
        }
    
        public SimpleDbAttribute(string attributeName)
        {
            this.replace = false;
            this.name.k(attributeName);
        }
    
        public SimpleDbAttribute(string attributeName, string attributeValue, bool replaceValue)
        {
            this.replace = replaceValue;
            this.name.k(attributeName);
            this.value.k(attributeValue);
        }
        
        public string GetName()
        {
            string result = this.name.L();
            return result;
        }
        
        public bool IsReplace()
        {
            bool result = this.replace;
            return result;
        }
        
        public string GetValue()
        {
            string result = this.value.L();
            return result;
        }
        
        public void SetName(string attributeName)
        {
            this.name.k(attributeName);
        }
        
        public void SetReplace(bool replaceValue)
        {
            this.replace = replaceValue;
        }
        
        public void SetValue(string attributeValue)
        {
            this.value.k(attributeValue);
        }
        
        /// <summary>
        /// The clone gets its own name and value buffers holding copies of the original's text.
        /// </summary>
        public object Clone()
        {
            // Passing this.replace keeps the flag, so a cloned attribute still sends its Replace
            // key when PutAttributes reads it.
            object result = new SimpleDbAttribute(this.GetName(), this.GetValue(), this.replace);
            return result;
        }
    }
}

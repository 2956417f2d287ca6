/*
 * Holds an operand that pairs an optional name with an optional ValueNode, for use in expression
 * operations. Value accessors check whether a node is set and fall back to ValueNode.Null(), null
 * or -1 when it is not. FormatParameter fills a placeholder from the name, and Clone copies the
 * name and deep-copies the node through CopyStateFrom.
 */
namespace CodeMessages
    {
    sealed class NamedArgument : Operand
        {
        #region Class parameters

        private ValueNode mData;
        private readonly string mName;  // May be null.

        #endregion Class parameters

        #region Constructors

        //================================================================================
        // Public common constructors.
        //================================================================================
        public NamedArgument(ArgumentSource pSource, string text)
            : this((string)null, new ValueNode(pSource, text))
            {
            }

        /// <summary>
        /// A name-only argument starts with no node, so HasValue is false until SetValue supplies
        /// one.
        /// </summary>
        public NamedArgument(string name)
            : this(name, (ValueNode)null)
            {
            }

        public NamedArgument(ValueNode pData)
            : this((string)null, pData)
            {
            }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Constructor taking a name, (string), and/or a value, (ValueNode), to be
        /// used in expression operations.  Either may be null.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="pData"></param>
        //--------------------------------------------------------------------------------
        public NamedArgument(string name, ValueNode pData)
            {
            mData = pData;
            mName = name; 
            }
        #endregion Constructors

        #region Helper methods

        public override ValueNode ResolveValue()
            {
            ValueNode retVal;

            // Returning ValueNode.Null() instead of null lets callers resolve an argument whether
            // or not a value was ever set.
            if (mData != null)
                retVal = this.mData;
            else
                retVal = ValueNode.Null();

            return retVal;
            }

        public override bool HasValue()
            { 
            bool has = (mData != null);
            return has;
            }

        public bool HasName()
            {
            // An empty string counts as no name here, even though GetName still returns it as "".
            bool contains = ((mName != null) && !mName.Equals(""));
            return contains;
            }

        public string GetName()
            {
            string str = mName;
            return str;
            }

        public object GetValue()
            {
            object retVal;

            if (mData != null)
                retVal = this.mData.GetValue();
            else
                retVal = null;
            
            return retVal;
            }
        
        public int GetOrder()
            { 
            int order;

            // -1 marks an argument with no value node, as opposed to an order reported by the node
            // itself.
            if (mData != null)
                order = this.mData.GetOrder();
            else
                order = -1;

            return order;
            }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Return a parameter reference built from the given identifier and the name
        /// of this argument without its leading character.
        /// </summary>
        /// <param name="pIdentifier"></param>
        /// <returns></returns>
        //--------------------------------------------------------------------------------
        public string FormatParameter(Identifier pIdentifier)
            {
            // The identifier text is combined with an "@{0}" placeholder, which is then filled
            // with the name minus its first character; for a name ":id", the placeholder receives
            // "id".
            string query = StringUtil.Combine(pIdentifier.GetText(), "@{0}");
            string tName = "";
            // A null or empty name leaves tName empty, so the placeholder is filled with "".
            if ((mName != null) && (mName.Length > 0))
                tName = JsonUtil.Substring(mName, 1);

            query = StringUtil.Format(query, new string[] { tName });
            return query;
            }

        public void SetValue(ValueNode pData)
            {
            // Passing null clears the value; the name is readonly and cannot change after
            // construction.
            mData = pData;
            }

        public override object Clone()
            {
            // The clone starts with no node so that CopyStateFrom alone decides how the data is
            // copied.
            NamedArgument pClone = new NamedArgument(mName, (ValueNode)null);
            pClone.CopyStateFrom((Operand)this);
            return pClone;
            }

        protected override void CopyStateFrom(Operand pOrig)
            {
            NamedArgument pFrom = (NamedArgument)pOrig;
            // The node is cloned rather than shared, so changing the copy's value leaves the
            // original untouched; the cast throws InvalidCastException if pOrig is another Operand
            // type.
            this.mData = (pFrom.mData == null) ? null : (ValueNode)pFrom.mData.Clone();
            }

        #endregion Helper methods
        }
    }

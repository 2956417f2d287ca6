/*
 * Base class for items that compute their values in code instead of storing attributes. It makes
 * AttributeItem's copy, append, clear and default read and write operations throw a QueueException
 * that names DisplayName. It routes the multi-value helpers through the single-value GetAttribute
 * and SetAttr that subclasses override. Each name therefore has at most one value: FindValues
 * wraps it in a one-element list, CountAttr gives 0 or 1, and GetIndexedValue accepts only index
 * 1. Settings are ignored and always read as empty.
 */
namespace ConnectionProperties {
	using System;

	/// <summary>
	/// A Dynamic temp item. This is just a temporary read-only item which is used internally
	/// to expose key compatibility APIs. This item does nothing -- its a no-op item.
	/// </summary>
	internal class ReadOnlyItem : AttributeItem {

        #region >>>> API >>>>

        public override void CopyFrom(AttributeItem anotherItem, bool hier) {
			throw new QueueException("rsb:item", "CopyFrom operation " +
						  "is not supported by " + DisplayName);
		}

		public override string GetIndexedValue(string aname, bool useParentRes,
							  int index) {
            string retVal;

            // Index 1 maps to the single value, so GetNthValue(name, 1) works. Index 0 or 2 throws
            // this message rather than the base class's index check.
            if (index == 1) {
                retVal = this.GetAttribute(aname, useParentRes); //Get the first value if array index is not mentioned
            } else {
                throw new QueueException("rsb:item", "Invalid index, there is only a single value for the attribute " + aname + " in item " + this.DisplayName);
            }

            return retVal;
		}

        /// <summary>
        /// Any non-null value counts as 1, the empty string included. Unlike FindValues, an
        /// exception from GetAttribute is not caught here.
        /// </summary>
        public override int CountAttr(string aname, bool useParentRes) {
            int count = 1;
            string val = GetAttribute(aname, useParentRes);
            if (val == null) {
                count = 0;
            }
            int retVal = count;
            return retVal;
        }

        /// <summary>
        /// Subclasses override this. Without an override every read path throws, except FindValues,
        /// which catches the error.
        /// </summary>
        public override string GetAttribute(string aname, bool useParentRes) {
			throw new QueueException("rsb:item", "getAttr operation " +
						  "is not supported by " + DisplayName);
		}

        public override ItemList FindValues(string attrName,
                                              bool useParentRes) {
            ItemList attrValAr = new ItemList();
            string val = null;
            try {
                // A failing lookup is swallowed, so it looks the same to callers as a missing
                // attribute, a null list.
                val = this.GetAttribute(attrName, useParentRes);
            } catch (Exception) { }
            
            if (val != null) {
                attrValAr.Add(val);
            } else {
                attrValAr = null;
            }
            
            return attrValAr;
        }

        public override void SetAttrValues(string attrName, ItemList attrValAr) {
			// Only the first value is used and any extra values are dropped. A null or empty list
			// is ignored, and errors from SetAttr are swallowed.
			if(attrValAr != null && attrValAr.y() > 0) {
                try {
                    this.SetAttr(attrName, (string)attrValAr.F(0));
                } catch (Exception) { }
            }
		}
        
        public override void SetAttribute(string attrName, string attrVal) {
            try {
                // Errors are swallowed, so an unsupported name fails silently here.
                this.SetAttr(attrName, attrVal);
            } catch (Exception) { }
		}

        /// <summary>
        /// The empty list means the inherited Query and CreateView find no names unless a subclass
        /// overrides this.
        /// </summary>
        public override ItemList QueryValues(string attrPattern, bool res) {
            ItemList namesVect = new ItemList();
            ItemList retAr = namesVect;

            return retAr;
		}

        public override void SetSetting(string sname, string sval) {
        }

        public override void RemoveSetting(string sname, string sval) {
        }

        /// <summary>
        /// Returns true whenever SetAttr returns normally, including in subclasses whose SetAttr
        /// ignores the name.
        /// </summary>
        public override bool TrySetAttr(string aname, string aval) {
            try {
                this.SetAttr(aname, aval);
                return true;
            } catch (Exception) { }
            return false;
		}

        public override void SetAttr(string aname, string aval) {
			throw new QueueException("rsb:item", "setAttr operation " +
						  "is not supported by " + DisplayName);
		}

        public override void AppendAttribute(string aname, string aval) {
			throw new QueueException("rsb:item", "AppendAttr operation " +
						  "is not supported by " + DisplayName);
		}

        /// <summary>
        /// Gets the value associated with the named value pair in this item.
        /// </summary>
        /// <param name="aname">The named value pair for which the associated
        /// value is to be returned.</param>
        /// <returns>Always null, since this item holds no such values.</returns>
        public override string GetSetting(string aname) {
            string retVal = null;
            return retVal;
        }

        public override void ClearAttribute(string aname) {
			throw new QueueException("rsb:item", "ClearAttr operation " +
						  "is not supported by " + DisplayName);
		}

        /// <summary>
        /// A new empty map is returned on each call, so changes made to it are not kept.
        /// </summary>
        public override PropertyMap GetSettings() {
            PropertyMap retAttrs = new PropertyMap();
            return retAttrs;
        }
        #endregion <<<< API <<<<
        #region -- Instance variables --
        /// <summary>
        /// Used in the error messages above; subclasses set it in their constructors.
        /// </summary>
        public string DisplayName = "_dyntemp";
        #endregion -- Instance variables --
    }
}

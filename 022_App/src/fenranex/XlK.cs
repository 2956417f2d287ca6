/*
 * Keeps a named node's attributes in one of two containers, an XGr or an XGu, chosen by m_hash;
 * almost every method branches on IsHash() and forwards to whichever container is in use, and
 * several throw Xls when called on the wrong kind. A node can also hold a list of child nodes and
 * a separate label-value table. GetValue and GetValueFromSpec fall back to the children for
 * lookups, and they share the m_inProc flag so that a node already in a search returns nothing
 * instead of recursing again. Clone, Copy and Filter build new nodes from an existing one.
 */
using System;
using System.Collections;

namespace fenranex
{
	/*
	 * A node can have a hash (name-value pairs) or vector (position-value pairs) as its
	 * container for attributes.
	 */
	internal class XlK
	{
		/// <summary>
		/// Uses the name "anonymous" and passes false as the container flag.
		/// </summary>
		public XlK() : this("anonymous", false)
		{
		}

		public XlK(string strName) : this(strName, false)
		{
		}

		private bool m_hash = true;					// by default it is hash
		private XGr m_vHash = null;				// container for hash
		private XGu m_other = null;				// container for vector
		/// <summary>
		/// Set by GetValue and GetValueFromSpec for the duration of a lookup. While it is set,
		/// re-entering either method on this node does nothing, so a cycle among children ends
		/// instead of recursing without limit.
		/// </summary>
		private bool m_inProc = false;
		/// <summary>
		/// Stays null until the first call that needs it creates it. Copy with shareChildren and
		/// SetChildren can make several nodes hold the same list object, so changing it through one
		/// node is seen by all of them.
		/// </summary>
		private Xuu m_Children = null;
		public string m_strName = null;

		/*
		 * The label values stored for this knoot.
		 */
		private XuI m_vHashValueUniverse = null;

		/// <summary>
		/// m_hash still has its initializer value true here, so this constructor always builds an
		/// XGr. The bool goes to the XGr constructor; Filter passes the case-sensitivity flag
		/// through it.
		/// </summary>
		public XlK(string strName, bool hash)
		{
			m_strName = strName;

			if (m_hash)
			    m_vHash = new XGr(hash);
			else
			    m_other = new XGu(hash);

		}

		/*
		 * Creates a node with the given hash
		 */
		public XlK(string strName, XGr vHash)
		{
			m_strName = strName;
			m_hash = true;
			m_vHash = vHash;
		}

		/*
		 * Creates a node with the given vector
		 */
		public XlK(string strName, XGu vHash)
		{
			m_strName = strName;
			m_hash = false;
			m_other = vHash;
		}

		public static XlK Clone(XlK hPopulate, bool cloneChildren)
		{

			// The clone gets the same kind of container as the source, built by the static t of
			// XGr or XGu.
			XlK hClone = null;

			if (hPopulate.IsHash())
			    hClone = new XlK(hPopulate.m_strName,
					     XGr.t(hPopulate.m_vHash));
			else
			    hClone = new XlK(hPopulate.m_strName,
					     XGu.t(hPopulate.m_other));

			// The clone gets a new list, but it is filled with the source's child objects
			// themselves, so the children are shared and not cloned.
			if (cloneChildren && hPopulate.m_Children != null)
			{
			    hClone.m_Children = new Xuu();
			    for (int cnt = 0; cnt < hPopulate.m_Children.t();
				 cnt++)
			    {
				XlK child = (XlK)hPopulate.m_Children.w(cnt);
				hClone.m_Children.Add(child);
			    }
			}

			// Each label is re-added through AddLabelValue, which runs its own checks and stores
			// the key returned by XXX.yy rather than the raw key.
			if (hPopulate.m_vHashValueUniverse != null)
			{
			    XuT it = XXX.yE(hPopulate.m_vHashValueUniverse);
			    while (it.Mv())
			    {
				string key = (string)it.MW();
				hClone.AddLabelValue(key,
					      (string)hPopulate.m_vHashValueUniverse.L(key));
			    }
			}

			hClone.SetValue(hPopulate.ValueList());
			return hClone;
		}

		/// <summary>
		/// Creates a new knoot with the attributes of the given one. The children
		/// are shared with the given knoot when shareChildren is true.
		/// </summary>
		public static XlK Copy(XlK hPopulate, bool shareChildren)
		{
			XlK hCopy = null;

			// Builds an empty container with the source's case flag and fills it from
			// GetEntityAttributesHash. Any Xls raised while filling it is ignored, so the copy
			// keeps whatever was added before the failure.
			if (hPopulate.IsHash())
			{
			    XGr vHash = new XGr(hPopulate.IsCaseSensitive());
			    try
			    {
				vHash.R(hPopulate.GetEntityAttributesHash());
			    }
			    catch (Xls)
			    {
			    }
			    hCopy = new XlK(hPopulate.m_strName, vHash);
			}
			else
			{
			    // Copies the pair that GetKeyIndexHash/SetKeyIndexHash and
			    // GetAttributeHash/SetAttributeHash use: the key index hash through g and the
			    // attribute values through R.
			    XGu vOther = new XGu(hPopulate.IsCaseSensitive());
			    vOther.g(hPopulate.m_other.R());
			    vOther.R(hPopulate.m_other.C());
			    hCopy = new XlK(hPopulate.m_strName, vOther);
			}

			// The copy gets the same list object, not a copy of it, so AddChild or
			// ClearChangedChildren on either node affects both. When shareChildren is false, the
			// copy has no children.
			if (shareChildren)
			    hCopy.m_Children = hPopulate.m_Children;

			hCopy.SetValue(hPopulate.ValueList());
			return hCopy;
		}

		/// <summary>
		/// Creates another XlK and populates it with the attributes and values
		/// of the current XlK that are in the name filter.
		/// </summary>
		public virtual XlK Filter(string strFilterName, bool cloneChildren)
		{
			bool hash = false;
			if (IsHash())
				hash = m_vHash.V();
			else
				hash = m_other.U();

			// This goes through the (string, bool) constructor, so the filtered node is always
			// hash-based, even when this node is a vector.
			XlK vFiltered = new XlK(m_strName, hash);

			// Items are matched with the same cloneChildren flag, so names found only in children
			// are included when it is true.
			Xuu vItems = FilterAttributeItems(strFilterName, cloneChildren);
			for (int index = 0; index < vItems.t(); index++)
			{
				string itemKey = (string)vItems.w(index);
				if (IsHash())
					vFiltered.SetValue(itemKey, new Xuu((ICollection)GetValue(itemKey, cloneChildren)));
				else
					vFiltered.SetAttrValue(itemKey, GetAttr(itemKey, cloneChildren));
			}

			return vFiltered;
		}

		public bool IsCaseSensitive()
		{
			bool result;
			if (IsHash())
				result = m_vHash.V();
			else
				result = m_other.U();

			return result;
		}

		public void SetCaseSensitive(bool sensitive)
		{
			if (IsHash())
				m_vHash.s(sensitive);
			else
				m_other.C(sensitive);
		}

		/// <summary>
		/// The scan compares references, so adding the same child object twice leaves a single
		/// entry. cnt reaches the end of the list only when no entry matched.
		/// </summary>
		public virtual void AddChild(XlK child)
		{
			if (m_Children == null)
			    m_Children = new Xuu();

			int cnt = 0;

			for (cnt = 0; cnt < m_Children.t(); cnt++)
			{
			    XlK node = (XlK)m_Children.f(cnt);

			    if (node == child)
				break;
			}

			if (cnt >= m_Children.t())
			    m_Children.Add(child);

		}

		/// <summary>
		/// Never returns null; the list is created on first use, so callers can add to it directly.
		/// </summary>
		public virtual Xuu GetChildren()
		{
			if (m_Children == null)
				m_Children = new Xuu();
			return m_Children;
		}

		public virtual void SetChildren(Xuu children)
		{
			m_Children = children;
		}

		/// <summary>
		/// Clears the list in place, which also empties it for every node that shares it.
		/// </summary>
		public virtual void ClearChangedChildren()
		{
			if (m_Children != null)
			    m_Children.Clear();
		}

		public virtual void AddAttrValueAssignment(string strAttr, string strValue)
		{
			if (IsHash())
			    m_vHash.d(strAttr, strValue);
			else
			    m_other.g(strAttr, strValue);
		}

		public virtual void RemoveAllValueAssignments(string strFilter)
		{
			Xuu vItems = null;
			// A null filter, "*" or "*:*" leaves vItems null, and that null is what the container
			// receives. Any other filter is first turned into the list of matching names.
			if (strFilter != null &&
			    !strFilter.Equals("*") && !strFilter.Equals("*:*"))
			    vItems = FilterAttributeItems(strFilter, false);

			if (IsHash())
			    m_vHash.w(vItems);
			else
			    m_other.ee(vItems);

		}

		public XuI GetEntityAttributesHash()
		{
			XuI result;
			if (IsHash())
				result = m_vHash.U();
			else
				throw new Xls("rsbVectorItem",
					      "The attribute hash is not available for the Vector items.");
			return result;
		}

		public Xuu ValueList()
		{
			Xuu result;
			if (IsHash())
				result = m_vHash.f();
			else
				result = m_other.h();
			return result;
		}

		public void AddValue(string strVal)
		{
			Xuu t = ValueList();
			t.Add(strVal);
		}

		public void SetValue(Xuu hItems)
		{
			if (IsHash())
			    m_vHash.L(hItems);
			else
			    m_other.Z(hItems);
		}

		/// <summary>
		/// Reads the container of hPopulate that matches this node's kind. If hPopulate uses the
		/// other kind, that field is null and null is what gets passed. Children, when requested,
		/// are added by reference to this node's list.
		/// </summary>
		public virtual void CopyUsing(XlK hPopulate, bool cloneChildren)
		{
			if (IsHash())
			    m_vHash.K(hPopulate.m_vHash);
			else
			    m_other.L(hPopulate.m_other);

			if (cloneChildren && hPopulate.m_Children != null)
			{
			    if (m_Children == null)
				m_Children = new Xuu();

			    for (int cnt = 0; cnt < hPopulate.m_Children.t();
				 cnt++)
			    {
				XlK child = (XlK)hPopulate.m_Children.w(cnt);
				m_Children.Add(child);
			    }

			}
		}

		public int GetAttrValueCountByKeyIndex(string strKeyName)
		{
			int i;
			if (IsHash())
			    throw new Xls("rsbHashItem",
					"Using a key index is not applicable for a hashtable based item.");

			i = m_other.J(strKeyName);

			return i;

		}

		public string GetAttr(string strAttr)
		{
			string result =	GetAttr(strAttr, true);
			return result;
		}

		public virtual string GetAttr(string strAttr, bool allowArray)
		{
			XXl spec = null;

			// For a hash node, the name is parsed with the container's case flag, and a name that
			// fails to parse gives null. For a vector node, a bare XXl is built with only K set to
			// the raw name.
			if (IsHash())
			    spec = XXX.f(strAttr, m_vHash.V());
			else
			{
			    spec = new XXl();
			    spec.K = strAttr;
			}

			return ((spec != null) ?  GetAttr(spec, allowArray) : null);
		}

		public virtual string GetAttr(XXl spec, bool allowArray)
		{
			/*
			 * If the spec has an arrayindex, then get from
			 * the particular index
			 */
			string strVal = null;
			// When spec.R is set, matches from this node and, if allowed, its children are
			// gathered into a fresh XuI. The result is the string form of vHash.K().
			if (spec.R)
			{
			    XuI vHash = new XuI();
			    GetValueFromSpec(spec, vHash, allowArray);
			    strVal = string.Concat((object)vHash.K());
			}
			else
			{
			    Xuu vVal = null;
			    // A spec with m set is looked up under the combined key "m:K".
			    if (spec.m == null)
				vVal = GetValue(spec.K, allowArray);
			    else
				vVal = GetValue(spec.m + ":" + spec.K, allowArray);

			    if (vVal != null)
			    {
				if (spec.l)
				{
				    // When spec.t is -1, the result is the number of values as a string. Otherwise
				    // spec.t counts from 1: with three values and spec.t = 2 the second value is
				    // returned, and with one value the result is null.
				    if (spec.t == -1)
				    {
					strVal = string.Concat((object)vVal.t());
				    }
				    else if (vVal.t() >= spec.t)
				    {
					strVal = (string)vVal.w(spec.t - 1);
				    }
				}
				else
				{
				    // Without spec.l, a single value is returned as is, no value gives null, and
				    // more than one value throws, with a message asking for an explicit form.
				    if (vVal.t() > 1)
					throw new Xls("rsb:item",
					    "More than one value is available for the attribute '" +
							  spec.K +
					    "'. Please be explicit by using a name of the form attrname#1.");
				    else if (vVal.t() == 1)
					strVal = (string)vVal.w(0);
				}
			    }
			}

			return strVal;
		}

		public string GetAttr(string strAttr, int iArrayIndex)
		{
			string result = GetAttrArrayAt(strAttr, true, iArrayIndex);
			return result;
		}

		/*
		 * Gets the value of the attribute from the given array index.
		 * Index start from 1.
		 * \param strAttr The attribute name
		 * \param iArrayIndex The index
		 * \exception Thrown when the array index is 0
		 * \exception Thrown when the attribute name is invalid
		 */
		public virtual string GetAttrArrayAt(string strAttr,
						     bool allowArray,
						     int iArrayIndex)
		{
			// Indexes count from 1, so 0 is rejected before any lookup. With two stored values,
			// index 3 passes the bounds check at the end as false and returns null.
			if (iArrayIndex == 0)
			    throw new Xls("rsb:item",
				    "Attribute value index cannot be 0. Attribute value index start from 1.");
			string strVal = null;
			Xuu vVal = null;
			bool isCaseSensitive = IsHash() ?
						m_vHash.V() :
							m_other.U();
			XXl spec = XXX.f(strAttr, isCaseSensitive);

			if (IsHash())
			{
			    // On hash nodes, names that parse to null or carry spec.l or spec.R are rejected,
			    // because this method does its own indexing.
			    if (spec == null || spec.l ||
				spec.R)
				throw new Xls("rsb:item",
					      "Invalid attribute name: '" +
					      strAttr + "'.");

			    if (spec.m == null)
				vVal = GetValue(spec.K,
						      allowArray);
			    else
				vVal = GetValue(spec.m + ":" + spec.K,
						      allowArray);
			}
			else
			{
			    vVal = GetValue(spec.v, allowArray);
			}

			if (vVal != null && vVal.t() >= iArrayIndex)
			    strVal = (string)vVal.w(iArrayIndex-1);
			return strVal;
		}

		/*
		 * Gets the value of the attribute at the given attribute index.
		 * \param iAttrIndex The index of the attribute
		 * \exception Thrown when the item is hash based
		 *  or when the attribute value is an array.
		 */
		public virtual string GetAttr(int iAttrIndex)
		{
			string strVal = null;
			if (IsHash())
			    throw new Xls("rsbHashItem",
					"Using an index is not applicable for a hashtable based item.");

			// An out-of-range index gives null instead of throwing. A list value throws, because
			// more than one value exists, and any type other than string, list or null throws as
			// well.
			if (iAttrIndex < 0 ||
			    iAttrIndex >= m_other.C().t())
			    strVal = null;
			else if (m_other.s(iAttrIndex) is Xuu)
			    throw new Xls("rsb:item",
					"More than one value is available for the attribute at index '" +
					  iAttrIndex +
					  "'. Please be explicit by using the getAttr(index, " +
					  "arrayIndex) method.");
			else if (m_other.s(iAttrIndex) is string)
			    strVal = (string)m_other.s(iAttrIndex);
			else if (m_other.s(iAttrIndex) == null)
			    strVal = null;
			else throw new Xls("rsbgetAttrCount",
					"Object type returned by getValue is not supported:" +
					   m_other.s(iAttrIndex).GetType().Name);

			return strVal;
		}

		/*
		 * \param iAttrIndex The index of the attribute
		 * \param iArrIndex The index of the attribute in the array
		 * \exception Thrown when the item is hash based.
		 */
		public virtual string GetAttrArrayAt(int iAttrIndex, int iArrayIndex)
		{
			if (IsHash())
			    throw new Xls("rsbHashItem",
					"Using an index is not applicable for a hashtable based item.");
			return m_other.m(iAttrIndex, iArrayIndex);
		}

		public int GetAttrCount(string strAttr)
		{
			int result = GetAttrCount(strAttr, true);
			return result;
		}

		/// <summary>
		/// Counts the values found for the name, children included when allowArray is set.
		/// </summary>
		public virtual int GetAttrCount(string strAttr, bool allowArray)
		{
			int iAttrCount = 0; // no value is the default
			Xuu vVal = null;
			bool isCaseSensitive =
				IsHash() ? m_vHash.V() :
				m_other.U();
			XXl spec = XXX.f(strAttr,
							    isCaseSensitive);

			if (spec == null || spec.R)
			    throw new Xls("rsb:item",
					    "Invalid attribute name: '" +
					    strAttr + "'.");

			if (spec.m == null)
			    vVal = GetValue(spec.K, allowArray);
			else
			    vVal = GetValue(spec.m + ":" + spec.K,
						 allowArray);

			if (vVal != null)
			{
			    // When spec.l is set and enough values exist, the count is 1, because the name
			    // picks a single value. For example, spec.t = 2 with three values gives 1, while
			    // the same three values without spec.l give 3.
			    if (spec.l && vVal.t() >= spec.t)
				iAttrCount = 1;
			    else
				iAttrCount = vVal.t();
			}

			return iAttrCount;
		}

		public virtual int GetAttrCount(int iAttrIndex)
		{
			int iAttrCount = 0; // no value is the default

			if (IsHash())
			    throw new Xls("rsbHashItem",
					"Using an index is not applicable for a hashtable based item.");

			if (iAttrIndex >= 0 &&
			    iAttrIndex < m_other.C().t())
			{
			    // A list value counts its elements, a string counts as 1, and null counts as 0.
			    // Any other stored type throws.
			    if (m_other.s(iAttrIndex) is Xuu)
				iAttrCount = ((Xuu)
					     m_other.s(iAttrIndex)).t();
			    else if (m_other.s(iAttrIndex) is string)
				iAttrCount = 1; // value is a string
			    else if (m_other.s(iAttrIndex) == null)
				iAttrCount = 0; // null value
			    else
				throw new Xls("rsbgetAttrCount",
					"Object type returned by getValue is not supported:" +
					      m_other.s(iAttrIndex).GetType().Name);
			}
			return iAttrCount;
		}

		/*
		 * Retrieves the values of the attribute in this node. When the node has
		 * none and arrays are allowed, the children are searched.
		 */
		public virtual Xuu GetValue(string strAttrName, bool bAllowArray)
		{
			// The node's own container is checked first. Children are searched, in list order,
			// only when that lookup returns null and bAllowArray is set, and the first child that
			// returns a non-null result ends the search.
			Xuu vAttributes = null;
			if (!m_inProc)
			{
			    m_inProc = true;
			    if (IsHash())
				vAttributes = m_vHash.B(strAttrName);
			    else
				vAttributes = m_other.U(strAttrName);

			    if (vAttributes == null && bAllowArray && m_Children != null)
			    {
				for (int cnt = 0; cnt < m_Children.t(); cnt++)
				{
				    XlK child = (XlK)m_Children.w(cnt);
				    vAttributes = child.GetValue(strAttrName, bAllowArray);
				    if (vAttributes != null)
					break;
				}
			    }
			    // Clearing the flag here lets later searches on this node run again.
			    m_inProc = false;
			}
			return vAttributes;
		}

		/*
		 * Retrieves the first value of the attribute, or null if there is none.
		 */
		public virtual string GetAttrValue(string strAttrName, bool bAllowArray)
		{
			// Returns the first value, or null when the list is missing or has fewer than one
			// element.
			Xuu value = GetValue(strAttrName, bAllowArray);
			string result = (value == null || value.t() < 1) ?
						null : (string)value.w(0);
			return result;
		}

		public virtual Xuu GetChildNodes()
		{
			if (m_Children == null)
				m_Children = new Xuu();
			return m_Children;
		}

		public Xuu FilterAttributeItems(string strFilterName)
		{
			Xuu result = FilterAttributeItems(strFilterName, true);
			return result;
		}

		/// <summary>
		/// Unlike GetValue, this does not stop at the first match. Every child is visited and all
		/// of them add into the same vHash, so later additions may overwrite earlier ones under the
		/// same key.
		/// </summary>
		private void GetValueFromSpec(XXl spec,
					      XuI vHash,
					      bool bAllowArray)
		{
			if (!m_inProc)
			{
			    m_inProc = true;
			    if (IsHash())
			    {
				m_vHash.t(spec, vHash, bAllowArray);
			    }
			    else
			    {
				m_other.a(spec, vHash, bAllowArray);
			    }

			    if (bAllowArray && m_Children != null)
			    {
				for (int cnt = 0; cnt < m_Children.t(); cnt++)
				{
				    XlK child = (XlK)m_Children.w(cnt);
				    child.GetValueFromSpec(spec, vHash, bAllowArray);
				}
			    }
			    m_inProc = false;
			}
		}

		public virtual Xuu FilterAttributeItems(string strFilterName, bool bAllowArray)
		{
			// A null filter is treated as "*:*". A filter that XXX.f cannot parse returns an empty
			// list rather than throwing.
			if (strFilterName == null)
			    strFilterName = "*:*";

			XuI h = new XuI();

			bool isCaseSensitive = IsHash() ?
						m_vHash.V() :
							m_other.U();
			XXl spec = XXX.f(strFilterName,
							isCaseSensitive);

			if (spec == null)
			    return new Xuu();

			GetValueFromSpec(spec, h, bAllowArray);

			Xuu vItems = new Xuu();
			// Each item produced by walking h is added to the result. Filter and
			// RemoveAllValueAssignments use these items as attribute names.
			XuT it = XXX.yE(h);
			while (it.Mv())
			    vItems.Add(it.MW());
			return vItems;
		}

		/// <summary>
		/// Runs the shared helper with fillOutValueUniverse true, and an Xls from it is turned into
		/// false.
		/// </summary>
		public virtual bool HasAttr(string strAttrName, string strOptionalValue)
		{
			bool result;
			try
			{
				result = HasAttrWithSet(strAttrName,
							strOptionalValue, true);
			} catch (Xls)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Same helper with fillOutValueUniverse false; its boolean result is dropped.
		/// </summary>
		public virtual void SetAttrValue(string strAttrName, string strOptionalValue)
		{
			HasAttrWithSet(strAttrName, strOptionalValue, false);
		}

		public void SetAttrValue(string strAttrName, Xuu vOptionalValue)
		{
			if (IsHash())
			{
			    // On hash nodes the name must parse, and it must not carry spec.l or spec.R. The
			    // list is then stored under spec.v, not under the raw name.
			    XXl spec = XXX.f(strAttrName,
						m_vHash.V());
			    if (spec == null  || spec.l
				|| spec.R)
				throw new Xls("rsb:item",
					"Invalid attribute name: '" +
					strAttrName + "'.");
			    SetValue(spec.v, vOptionalValue);
			}
			else
			    SetValue(strAttrName, vOptionalValue);

		}

		private bool HasAttrWithSet(string strAttrName,
					    string strOptionalValue,
					    bool fillOutValueUniverse)
		{
			bool result;
			if (IsHash())
			    result = m_vHash.L(strAttrName, strOptionalValue, fillOutValueUniverse);
			else
			    result = m_other.d(strAttrName, strOptionalValue, fillOutValueUniverse);
			return result;
		}

		public virtual void ReplaceChildren(Xuu children)
		{
			m_Children = children;
		}

		public virtual void SetValue(string strAttrName, string strValue)
		{
			if (IsHash())
				m_vHash.GY(strAttrName, strValue);
			else
				m_other.a(strAttrName, strValue);
		}

		/// <summary>
		/// Does nothing on vector nodes, unlike SetValue, which forwards to the XGu.
		/// </summary>
		public virtual void SetHashValue(string strAttrName, string strValue)
		{
			if (IsHash())
				m_vHash.GY(strAttrName, strValue);
		}

		public virtual void SetValue(string strAttrName, Xuu avalue)
		{
			if (IsHash())
				m_vHash.GY(strAttrName, avalue);
			else
				m_other.d(strAttrName, (object)avalue);
		}

		public void AddEntityAttributeHash(XuI vHash)
		{
			if (IsHash())
			    m_vHash.R(vHash);
			else
			    throw new Xls("rsbVectorItem",
					  "Hashes are not supported in vector based items.");
		}

		public override string ToString()
		{
			string result =	(IsHash()) ? m_vHash .ToString() : m_other.ToString();
			return result;
		}

		public void ConvertType(bool vector)
		{
			// Acts only when the node is not already of the requested kind. For example, a hash
			// node given true gets an empty XGu, while a hash node given false is left unchanged.
			// The old container and its attributes are dropped, and the new one is built with
			// false.
			if (IsHash() == vector)
			{
			    m_hash = !vector;
			    if (m_hash)
			    {
				m_vHash = new XGr(false);
				m_other = null;
			    }
			    else
			    {
				m_vHash = null;
				m_other = new XGu(false);
			    }

			}
		}

		public XuI GetKeyIndexHash()
		{
			if (IsHash())
				throw new Xls("rsbHashItem",
					"Getting key index is not applicable for a hashtable based item.");
			return m_other.R();
		}

		public void SetKeyIndexHash(XuI kih)
		{
			if (IsHash())
			    throw new Xls("rsbHashItem",
					"Setting key index is not applicable for a hashtable based item.");
			m_other.g(kih);
		}

		public bool IsVector()
		{
			bool result = !IsHash();
			return result;
		}

		public Xuu GetAttributeHash()
		{
			if (IsHash())
			    throw new Xls("rsbHashItem",
					"Getting values is not applicable for a hashtable based item.");
			return m_other.C();
		}

		public void SetAttributeHash(Xuu avector)
		{
			if (IsHash())
			    throw new Xls("rsbHashItem",
					"Setting values is not applicable for a hashtable based item.");
			m_other.R(avector);
		}

		public bool IsHash()
		{
			bool result = m_hash;
			return result;
		}

		public virtual string GetLabel(string strLabel)
		{
			string strLabelFields = null;
			string result;

			// The label is first passed through XXX.yy. A null result from it, or a node with no
			// label table yet, gives null.
			if ((strLabelFields = XXX.yy(strLabel)) == null)
				result = null;
			else if (m_vHashValueUniverse == null)
				result = null;
			else
				result = (string)m_vHashValueUniverse.L(strLabelFields);

			return result;
		}

		/// <summary>
		/// Creates the table on first use, so callers always receive a table they can add to.
		/// </summary>
		public virtual XuI GetLabelValueHash()
		{
			if (m_vHashValueUniverse == null)
				m_vHashValueUniverse = new XuI();
			return m_vHashValueUniverse;
		}

		public virtual void AddLabelValue(string strLabel,
						  string sVal)
		{
			// The value is stored only when XXX.y rejects neither argument and XXX.yy returns a
			// key. That returned key, not the raw label, is the one stored.
			if (!XXX.y(strLabel) && !XXX.y(sVal) &&
			    ((strLabel = XXX.yy(strLabel)) != null))
			{
				if (m_vHashValueUniverse == null)
				    m_vHashValueUniverse = new XuI();
				m_vHashValueUniverse.m(strLabel, sVal);
			}
		}

		public virtual void UpdateLabelValue(string strLabel,
						     string sVal)
		{
			string sCurrentVal = null;

			// Nothing happens when the table does not exist yet. Otherwise the key is normalized
			// as in AddLabelValue, and d is called on it only when the stored value equals sVal.
			if (m_vHashValueUniverse != null &&
			    !XXX.y(strLabel) && !XXX.y(sVal) &&
			    ((strLabel = XXX.yy(strLabel)) != null))
			{
				sCurrentVal = (string)m_vHashValueUniverse.L(strLabel);

				if (sCurrentVal != null && sCurrentVal.Equals(sVal))
				    m_vHashValueUniverse.d(strLabel);
			}
		}
	}
}

using System;
using System.Collections;

namespace welleFen
{
	/**
	 * This class wraps an item with a set of API methods usable by Transforms or Connectors
	 * developed by third-parties.  Changes are only allowed when the wrapper is writable.
	 */
	internal sealed class CpG : Cpt
	{
		private CyC item;				// the item we are wrapping all these APIs around...
		private String defNamespace = null;	// and prefix to use when setting attributes (in XML transforms mostly).
		private bool bWritable = false;			// determines if the item can be set or not...
		private bool bTrimFields = true;	// used to determine if the calls here should trim white space on gets or not.

		/**
		 * Constructs an item wrapper for an actual item (from MelmeTro list of items).
		 *
		 * @param item	the actual item we are wrapping...
		 */
		public CpG(CyC item)
		{
			this.item = item;
		}

		/**
		 * Constructs an object wrapping the actual item and setting the writable flag.
		 *
		 * @param item	the actual item we are wrapping...
		 * @param bWritable	set to true if this item is allowed to be changed; otherwise it is read-only.
		 */
		public CpG(CyC item, bool bWritable)
		{
			this.item = item;
			this.bWritable = bWritable;
		}

		public void TrimValues(bool mode)
		{
			bTrimFields = mode;
		}

		/**
		 * Sets an attribute/value pair into an item.  Note: If this object is not writable,
		 * this method throws an exception.
		 *
		 * @param attr	the name of the attribue to add to the item.
		 * @param value	the value to insert into the item.
		 */
		public void SetValue(String attr, String value)
		{
			if (!bWritable) throw new CRK();  // you cannot call this type of method with a read-only object.
			if ((attr.IndexOf(':') == -1)&&(defNamespace!=null))
				attr = defNamespace + ":" + attr; // if you set a value w/o a namespace, give it one if it was givne (cfg parsers)
			item.wm(attr, value);
		}

		/**
		 * Sets a list of values for an attribute into an item.  Note: If this object is not writable,
		 * this method throws an exception.
		 *
		 * @param attr	the name of the attribue to add to the item.
		 * @param valueList	the values to insert into the item.
		 */
		public void SetValues(String attr, Cid valueList)
		{
			if (!bWritable) throw new CRK();  // you cannot call this type of method with a read-only object.
			if ((attr.IndexOf(":") == -1)&&(defNamespace!=null))
				attr = defNamespace + ":" + attr; // if you set a value w/o a namespace, give it one if it was givne (cfg parsers)
			item.r(attr, valueList);
		}

		/**
		 * Sets a list of values for an attribute into an item.  A null list is ignored.
		 *
		 * @param attr	the name of the attribue to add to the item.
		 * @param valueList	the values to insert into the item.
		 */
		public void SetValues(String attr, ArrayList valueList)
		{
			if (valueList==null)
			{
				return;
			}
			Cid ncolList = null;

			if ((Object)valueList is Cid)
				ncolList = (Cid)(Object)valueList;
			else
				ncolList = new Cid((ICollection)valueList);

			SetValues(attr, ncolList);
		}


		/**
		 * Removes an attribute from this item.  Note: If this object is not writable,
		 * this method throws an exception.
		 *
		 * @param attr	the name of the attribute to remove.
		 */
		public void Remove(String attr)
		{
			if (!bWritable) throw new CRK();
			item.VX(attr);
		}

		/**
		 * Copies the values of another item into this item.  Note: If this object is not writable,
		 * this method throws an exception.
		 *
		 * @param srcItem	the item to copy the values from.
		 */
		public void CopyFrom(Cpt srcItem)
		{
			CpG src = null;
			if (!bWritable) throw new CRK();

			if ((Object)srcItem is CpG)
				src = (CpG)(Object)srcItem;
			else
				throw new CRt("rsb:item","The item specified to copy the values from is not an MelmeTro item.");

			CyC otherItem = src.GetItem();

			if ((item.y() ^ otherItem.y()))
				throw new CRt("rsb:item","You can only copy from similar items.");

			if (otherItem.y())
			{
				item.Z(otherItem.v());
				item.tN(otherItem.M());
				Cid src1 = item.pN();
				Cid src2 = otherItem.pN();
				if ((object)src1 != (object)src2)
				{
					int i;
					for (i = 0 ; i < src2.b() ; i++)
					{
						CyC o = (CyC)src2.D(i);
						src1.Add(o);
					}
				}
			} else
			{
				item.v(otherItem.P());
				Cid src1 = item.pN();
				Cid src2 = otherItem.pN();
				if ((object)src1 != (object)src2)
				{
					int i;
					for (i = 0 ; i < src2.b() ; i++)
					{
						CyC o = (CyC)src2.D(i);
						src1.Add(o);
					}
				}
			}
		}

		/**
		 * Determines the total number of values being tracked for a particular attribute.
		 *
		 * @param attr the attribute for which we are trying to find the number of values.
		 * @return the number of values stored for the attribute provided.
		 */
		public int GetValueCount(String attr)
		{
			int c = item.a(attr);
			return c;
		}

		/**
		 * Gets the value for a given attribute.
		 */
		public String GetValue(String attr)
		{
			String val = item.wE(attr,bTrimFields);
			return val;
		}

		/** Gets the value for a given attribute at the given position.
		 *
		 * @param attr attribute name whose value is to be returned.
		 * @param pos index to the positin of the value to retrieve.
		 * @return the value for the attributen provided and the index provided.
		 */
		public String GetValue(String attr, int pos)
        {
			String val = item.fh(attr,bTrimFields,pos+1);
			return val;
        }

		/** Gets the number of values available for a given attribute.
		 *
		 * @param attr the attribute name whose number of values are to be returned.
		 * @return the number of values available for an attribute.
		 */
		public int CountValues(String attr)
		{
			int r = item.wQ(attr, bTrimFields);
			return r;
		}

		/** Gets the number of values available for the attribute at a given index.
		 *
		 * @param attrIndex the index of the attribute.
		 * @return the number of values available for an attribute.
		 */
		public int CountValues(int attrIndex)
		{
			int r = item.x(attrIndex);
			return r;
		}

		/**
		 * Gets an attribute value for an attribute stored in a given index position in the list.
		 *
		 * @param attrIndex the index of the attribute in the attribute list for this item.
		 * @return the value of the attribute in the index provided.
		 */
		public String GetValue(int attrIndex)
		{
			String val = item.C(attrIndex);
			return val;
		}

		/**
		 * Gets a value for an attribute stored in the given attribute position and given value index position.
		 *
		 * @param attrIndex index of the attribute in the attribute list.
		 * @param valuePos the index of the value for the attribute whose attribute position is provided.
		 * @return the value of the attribue at the index provided with the value.
		 */
		public String GetValue(int attrIndex, int valuePos)
		{
			String val = item.wE(attrIndex, valuePos);
			return val;
		}

		/**
		 * Gets the actual item wrapped by this object.
		 *
		 * @return the item wrapped here...
		 */
		public CyC GetItem()  
		{
			return item;
		}

		/**
		 * Looks up a value for a given attribute.
		 *
		 * @param attr the attribute whose value is returned.
		 * @return the value.
		 */
		public String FindValue(String attr)
		{
			String x = item.VB(attr);
			return x;
		}

		/**
		 * Determines if this object can be changed.
		 *
		 * @return true if this object can be changed; otherwise false.
		 */
		public bool IsWritable()
		{
			return bWritable;
		}

		/**
		 * Gets the list of attributes found in an item.
		 *
		 * @return the list of attributes found in the item.
		 */
		public String[] GetAttributeList()
		{
			String[] vals = this.GetAttributeList(null);
			return vals;
		}

		/**
		 * Gets the list of attributes found in an item for a given path.
		 *
		 * @param path the path of the attributes, or null for all.
		 * @return the list of attributes found in the item.
		 */
		public String[] GetAttributeList(String path)
		{
			Cid cols = this.item.wA(path,bTrimFields);
			String[] vals = new String[cols.b()];
			int i = 0;
			while (i < cols.b())
			{
				vals[i] = (String)cols.D(i);
				i++;
			}
			return vals;
		}

		/**
		 * Sets an attribute/value pair into an item.  If the value already exists, then more values
		 * are appended for the given attribute name.
		 *
		 * @param attr the attribute whose value is to be set in the item.
		 * @param value the value to be set (appended) into the item.
		 */
		public void AppendValue(String attr, String value)
		{
			if (!bWritable) throw new CRK();

			if ((attr.IndexOf(':') == -1)&&(defNamespace!=null))
				attr = defNamespace + ":" + attr; // if you set a value w/o a namespace, give it one if it was given (cfg parsers)
			item.wO(attr, value);
		}

		/**
		 * Sets an attribute/value pair into an item at a given value index position.  For tables
		 * the value is set without the index position.
		 *
		 * @param attr the attribute whose value is to be set in the item.
		 * @param value the value to be set into the item.
		 * @param index the index position to use when setting the value.
		 */
		public void SetValue(String attr, String value, int index)
		{
			if (!bWritable) throw new CRK();

			if ((attr.IndexOf(':') == -1) && (defNamespace != null))
				attr = defNamespace + ":" + attr; // if you set a value w/o a namespace, give it one if it was givne (cfg parsers)

			if (item.y())
			{
				item.wm(attr, value);
			}
			else
			{
				item.wO(attr + "#" + (index + 1), value);
			}
		}

		/**
		 * Sets the default path to use with single-path tags where no path information is passed
		 * into the tag.  For example in an XML transform, you could map an XML tag named
		 * node-name to another tag named table:node-name.  If the table name ws not provided in the
		 * mapping, the default path would be applied to the tag.
		 *
		 * @param path the default path to use when creating column names.
		 */
		public void SetDefaultPath(String path)
		{
			if (path != null)
			{
				this.defNamespace = path;
			}
		}

		/**
		 * Sets an attribute/value pair into an item without applying the default path.
		 *
		 * @param attr the attribute whose value is to be set in the item.
		 * @param value the value to be set into the item.
		 */
		public void SetValueDirect(String attr, String value)
		{
			if (!bWritable) throw new CRK();
			item.Yk(attr, value);
		}

		/// <summary>
		/// Determines if this item can be changed by the user of the API.
		/// </summary>
		/// <param name="bWritable">true if the item can be changed; otherwise false.</param>
		public void SetWritableMode(bool bWritable)
		{
			this.bWritable = bWritable;
		}

		public override string ToString()
		{
			String ret = "<table>";

			String[] cols = GetAttributeList();
			for (int i = 0; i < cols.Length; i++)
			{
			  try {
				int count = CountValues(cols[i]);
				for(int j = 0; j < count; j++) {
				  String h = cols[i];
				  if (count > 1)
					h +="#"+(j+1);

				  String val = GetValue(cols[i], j);
				  ret+="<tr>";
				  ret+="<td>" + h + "</td>";
				  ret+="<td>" + val + "</td>";
				  ret+="</tr>";
				}
			  } catch(Exception) {
			  }
			}

			ret += "</table>";
			return ret;
		}

		public void SetTableMode(bool mode)
		{
			item.u(mode);
		}

		public bool IsTable()
		{
			return item.y();
		}

		/**
		 * Gets all the attributes and their values from this item.
		 *
		 * @return a map of all the attributes for this item.
		 */
		public Hashtable GetAttributes()
		{
			Hashtable map = item.v();
			return map;
		}

		/**
		 * Sets the map of attributes for this element, replacing any attributes already there.
		 *
		 * @param attrMap the new map of attributes to use.
		 */
		public void SetAttributes(Hashtable attrMap)
		{
			Cmw map = null;

			if ((Object)attrMap is Cmw)
				map = (Cmw)(Object)attrMap;
			else
				map = new Cmw(attrMap);

			item.Z(map);
		}

		/**
		 * Gets the list of attribute values of the item.
		 *
		 * @return a list of all the attribute values.
		 */
		public ArrayList GetValues()
		{
			ArrayList vals = item.M();
			return vals;
		}

		/**
		 * Sets the list of attribute values replacing the contents of an item.
		 *
		 * @param attrMap the new list of attribute values to use.
		 */
		public void SetValues(ArrayList attrMap)
		{
			Cid list = null;

			if ((Object)attrMap is Cid)
				list = (Cid)(Object)attrMap;
			else
				list = new Cid((ICollection)attrMap);

			item.tN(list);
		}
	}
}

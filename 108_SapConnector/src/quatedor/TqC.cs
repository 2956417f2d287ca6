using System;
using System.Collections;

using quatedor;
namespace quatedor
{
	/// <summary>
	///  an item holding named attributes and child items.
	/// </summary>
	internal class TqC 
	{
		/// <summary>
		/// true when the attributes are held in a hashtable based parameter set
		/// </summary>
		private bool useHashParams = true;
		/// <summary>
		/// the parameters used when the item is hashtable based
		/// </summary>
		private TrE hashParams = null;

		/// <summary>
		/// the parameters used when the item is index based
		/// </summary>
		private Trp vectorParams = null;

		/// <summary>
		/// guards against endless recursion while searching children
		/// </summary>
		private bool inLookup = false;

		/// <summary>
		/// the child items
		/// </summary>
		private ObjectList children = null;

		/// <summary>
		/// the name of this item
		/// </summary>
		public string K = null;

		/// <summary>
		/// the adornments per attribute name
		/// </summary>
		private TOT adornments = null;

		/// <summary>
		/// the default constructor.
		/// </summary>
		public TqC():this("anonymous", false)
		{
		}
		
		/// <summary>
		/// the custom constructor.
		/// </summary>
		/// <param name="name"> the name of this item.</param>
		public TqC(string name):this(name, false)
		{
		}

		/// <summary>
		/// the custom constructor.
		/// </summary>
		/// <param name="name"> the name of this item</param>
		/// <param name="asVector"> should the params be stored as a vector or as a hashtable. </param>
		public TqC(string name, bool asVector)
		{
			K = name;
			if(useHashParams)
			{
				hashParams = new TrE(asVector);
			} 
			else 
			{
				vectorParams = new Trp(asVector);
			}
		}

		/// <summary>
		/// the custom constructor
		/// </summary>
		/// <param name="name"> the name of this item. </param>
		/// <param name="parameters"> the parms for this item. </param>
		public TqC(string name, TrE parameters)
		{
			K = name;
			useHashParams = true;
			// The given parameter set is kept as is, so later changes through either reference are
			// seen by both.
			hashParams = parameters;
		}

		/// <summary>
		/// the custom constructor.
		/// </summary>
		/// <param name="name"> the name of this item. </param>
		/// <param name="parameters"> the parms for this item. </param>
		public TqC(string name, Trp parameters)
		{
			K = name;
			useHashParams = false;
			vectorParams = parameters;
		}

		/// <summary>
		/// copies an item, optionally with its children.
		/// </summary>
		public static TqC u(TqC source, bool withChildren)
		{
			TqC copy = null;
			if(source.O())
			{
				copy = new TqC(source.K, TrE.u(source.hashParams));
			} 
			else 
			{
				copy = new TqC(source.K, Trp.S(source.vectorParams));
			}

			if(withChildren && source.children != null)
			{
				copy.children = new ObjectList();
				for(int index = 0; index < source.children.x(); index++)
				{
					TqC child = (TqC)source.children.T(index);
					// Only the list is new. The child items themselves are shared with the source,
					// so changing a child shows through both items.
					copy.children.Add(child);
				}							
			}

			if(source.adornments != null)
			{
				// Adornments go through IX, so the copy applies the same name conversion and
				// filtering again.
				ListEnumerator keys = TCs.sH(source.adornments);
				while(keys.GU()) 
				{
					string key  = (string)keys.Gn();
					copy.IX(key, (string)source.adornments.j(key));
				}
			}

			copy.l(source.q());

			return copy;
		}

		/// <summary>
		/// copies an item, optionally sharing its children.
		/// </summary>
		public static TqC i(TqC source, bool shareChildren)
		{
			TqC copy = null;

			if(source.O())
			{
				TrE parameters = new TrE(source.x());
				// If filling the hash throws Tdm, the copy keeps an empty parameter set and the
				// copy still goes ahead.
				try
				{
					parameters.a(source.C());
				}
				catch(Tdm)
				{
				}
				
				copy = new TqC(source.K, parameters);
			} 
			else 
			{
				Trp parameters = new Trp(source.x());
				parameters.a(source.vectorParams.y());
				parameters.T(source.vectorParams.C());
				copy = new TqC(source.K, parameters);
			}

			if(shareChildren)
			{
				// The list object itself is shared, so adding or removing a child on either item
				// affects both. When shareChildren is false, the copy has no child list.
				copy.children = source.children;
			}

			copy.l(source.q());
			
			return copy;
		}

		/// <summary>
		/// copies the attributes matching the given pattern into a new item.
		/// </summary>
		public virtual TqC Kt(string pattern, bool includeChildren)
		{
			bool asVector = false;
			if(useHashParams)
			{
				asVector = hashParams.e();
			} 
			else
			{
				asVector = vectorParams.q();
			}

			TqC copy = new TqC(K, asVector);
			ObjectList names = Kb(pattern, includeChildren);
			
			for(int index = 0; index < names.x(); index++)
			{
				string name = (string)names.T(index);
				if(useHashParams)
				{
					copy.Is(name, new ObjectList(Kd(name, includeChildren)));
				} 
				else 
				{
					copy.Kz(name, KA(name, includeChildren));
				}					
			}

			return copy;
		}

		/// <summary>
		/// returns whether the parameters are stored as a vector.
		/// </summary>
		public bool x()
		{
			bool asVector;
			if(useHashParams)
			{
				asVector = hashParams.e();
			} 
			else
			{
				asVector = vectorParams.q();
			}

			return asVector;
		}

		/// <summary>
		/// sets whether the parameters are stored as a vector.
		/// </summary>
		public void C(bool asVector)
		{
			if(useHashParams)
			{
				hashParams.C(asVector);			
			} 
			else 
			{
				vectorParams.k(asVector);
			}
		}
	
		/// <summary>
		/// adds a child unless it is already present.
		/// </summary>
		public virtual void YY(TqC child)
		{
			if(children == null)
			{
				children = new ObjectList();
			}

			// Children are compared by reference, so an equal but distinct item is still added.
			for(int index = 0; index < children.x(); index++)
			{
				TqC existing = (TqC)children.S(index);
				if(existing == child)
				{
					return;
				}
			}

			children.Add(child);
		}
	
		/// <summary>
		/// returns the children, creating the list if needed.
		/// </summary>
		public virtual ObjectList T()
		{
			if(children == null)
			{
				children = new ObjectList();
			}

			return children;
		}
	
		/// <summary>
		/// sets the children.
		/// </summary>
		public virtual void x(ObjectList newChildren)
		{
			children = newChildren;
		}
	
		/// <summary>
		/// removes all children.
		/// </summary>
		public virtual void GQ()
		{
			if(children != null)
			{
				children.Clear();
			}
		}
	
		/// <summary>
		/// sets an attribute.
		/// </summary>
		public virtual void Kn(string name, string value)
		{
			if(useHashParams)
			{
				hashParams.w(name, value);
			} 
			else 
			{
				vectorParams.N(name, value);
			}
		}
	
		/// <summary>
		/// removes the attributes matching the given name; all of them for null, "*" or "*:*".
		/// </summary>
		public virtual void YQ(string name)
		{
			ObjectList names = null;
			// For null, "*" and "*:*", no name matching is done, and null is passed down in place
			// of a name list.
			if(name != null && !name.Equals("*") && !name.Equals("*:*"))
			{
				names = Kb(name, false);
			}

			if(useHashParams)
			{
				hashParams.H(names);
			} 
			else 
			{
				vectorParams.q(names);
			}
		}
	
		/// <summary>
		/// returns the attribute hash.
		/// </summary>
		public TOT C()
		{
			TOT attributes;	
			if(useHashParams)
			{
				attributes = hashParams.H();
			} 
			else 
			{
				// Only hash based items have an attribute hash. Callers can check O() before
				// calling.
				throw new Tdm("mirorelVectorItem", "The attribute hash is not available for the Vector items.");
			}

			return attributes;
		}

	
		/// <summary>
		/// returns the attribute names.
		/// </summary>
		public ObjectList q()
		{
			ObjectList names;
			if(useHashParams)
			{		
				names = hashParams.k();
			} 
			else 
			{
				names = vectorParams.M();
			}
			
			return names;
		}
	
		/// <summary>
		/// adds a name to the attribute names list.
		/// </summary>
		/// <param name="name"></param>
		public void S(string name)
		{
			ObjectList names = q();
			names.Add(name);
		}

		/// <summary>
		/// sets the attribute names.
		/// </summary>
		public void l(ObjectList names)
		{
			if(useHashParams)
			{
				hashParams.O(names);
			} 
			else 
			{
				vectorParams.u(names);
			}
		}

		/// <summary>
		/// copies the attributes of another item into this one.
		/// <param name="copyAllChildren">flag to denote if children should be broght along with every other 
		/// item object.
		/// </param>
		/// </summary>
		public virtual void KU(TqC source, bool copyAllChildren)
		{
			if(useHashParams)
			{
				hashParams.i(source.hashParams);
			} 
			else 
			{
				vectorParams.p(source.vectorParams);
			}

			// Unlike YY, this appends without a duplicate check, so calling it twice adds the same
			// children twice.
			if(copyAllChildren && source.children != null)
			{
				if(children == null)
				{
					children = new ObjectList();
				}
	
				for(int index = 0; index < source.children.x(); index++)
				{
					TqC child  = (TqC)source.children.T(index);
					children.Add(child);
				}
			}
		}

					
		/// <summary>
		/// returns the key index of the given name.
		/// </summary>
		public int u(string name)
		{
			int index;
			if(useHashParams)
			{
				// Key indexes exist only for index based items.
				throw new Tdm("mirorelHashItem", "Using a key index is not applicable for a hashtable based item.");
			}

			index = vectorParams.y(name);
			return index;
		}

		/// <summary>
		/// returns the attribute value, also looking in the children.
		/// </summary>
		public string a(string name)
		{
			string value = KA(name, true);
			return value;
		}

					
		/// <summary>
		/// returns the attribute value.
		/// </summary>
		public virtual string KA(string name, bool includeChildren)
		{
			TCL attrName = null;
			if(useHashParams)
			{
				attrName = TCs.T(name, hashParams.e());
			} 
			else 
			{
				// In vector mode, the name is used without parsing, so index and pattern forms do
				// not apply on this path.
				attrName = new TCL();
				attrName.h = name;
			}
			
			// An unparsable name yields null here, while Xo and KE throw Tdm for the same input.
			if(attrName == null)
			{
				return null;
			} 
			else 
			{			
				return KA(attrName, includeChildren);			
			}
		}

		/// <summary>
		/// returns the attribute value for a parsed attribute name.
		/// </summary>
		public virtual string KA(TCL attrName, bool includeChildren)
		{
			string value = null;
			ObjectList values = null;
			// A name with V set is a pattern. Every match in this item, and in the children if
			// asked, is gathered before joining.
			if(attrName.V) 
			{
				//
				// supporting attr provided in the form name#...
				//
				TOT found = new TOT();
				CollectValues(attrName, found, includeChildren);
				value = string.Concat(found.x());

			} else {
				if(attrName.U == null)
				{
					values = Kd(attrName.h, includeChildren);
				} 
				else 
				{
					values = Kd(attrName.U + ":" + attrName.h, includeChildren);
				}
	
				if(values != null) 
				{
				   	if(attrName.A) 
				   	{					
						if(attrName.b == -1) 
						{
							value = string.Concat(values.x());
						} 
						else 
						{								
							// b is 1-based. For example, b of 2 reads element 1. With fewer than b
							// values, the result stays null.
							if(values.x() >= attrName.b) 
							{
								value = (string)values.T(attrName.b-1);
							}
						}
					} else {
						// Without an explicit index, several values are an error rather than a
						// silent pick of the first. No values give null.
						if(values.x() > 1)
						{
							throw new Tdm("mirorel:item", "More than one value is available for the attribute '" + attrName.h + "'. Please be explicit by using a name of the form attrname#1.");
						}

						if(values.x() == 1)
						{
							value = (string)values.T(0);
						}
					}
				}
			}

			return value;
		}
	
		/// returns the attribute value at the given 1-based index.
		public string C(string name, int valueIndex)
		{
			string value = Xo(name, true, valueIndex);
			return value;
		}
	
		/// returns the attribute value at the given 1-based index.
		public virtual string Xo(string name, bool includeChildren, int valueIndex)
		{
			// Value indexes start at 1. An index past the last value returns null.
			if(valueIndex == 0) 
			{
				throw new Tdm("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
			}
			
			string value = null;
			ObjectList values = null;
			bool asVector = useHashParams ? hashParams.e() : vectorParams.q();
			TCL attrName = TCs.T(name, asVector);
			if(useHashParams)
			{
				// The value index is passed separately, so names carrying their own index or a
				// pattern are rejected in hash mode.
				if(attrName == null || attrName.A || attrName.V) 
				{
					throw new Tdm("mirorel:item", "Invalid attribute name: '" + name + "'.");
				}

				if(attrName.U == null)
				{
					values = Kd(attrName.h, includeChildren);
				} 
				else 
				{
					values = Kd(attrName.U + ":" + attrName.h, includeChildren);
				}
			} 
			else 
			{
				values = Kd(attrName.P, includeChildren);
			}
			
			if(values != null && values.x() >= valueIndex)
			{
				value = (string)values.T(valueIndex-1);
			}
			
			return value;
		}

		/// returns the single attribute value at the given position.
		public virtual string g(int index)
		{
			if(useHashParams)
			{
				throw new Tdm("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}

			// A position out of range gives null rather than an exception.
			if(index < 0 || index >= vectorParams.C().x())
			{
				return null;
			}

			// A multi-valued position must be read with KA(index, valueIndex).
			if(vectorParams.C(index) is ObjectList)
			{
				throw new Tdm("mirorel:item", "More than one value is available for the attribute at index '" + index + "'. Please be explicit by using the " +  "getAttr(index, arrayIndex) method.");
			}

			if(vectorParams.C(index) is String)
			{
				return (string)vectorParams.C(index);
			}

			if(vectorParams.C(index) == null)
			{
				return null;
			}
			
			// Only a list, a string or null are expected at a position. Any other type is
			// rejected.
			throw new Tdm("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorParams.C(index).GetType().Name);
		}
		
		/// returns the attribute value at the given position and value index.
		public virtual string KA(int index, int valueIndex)
		{
			if(useHashParams)
			{
				throw new Tdm("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}

			return vectorParams.V(index, valueIndex);
		}

		/// returns the number of values of an attribute, also looking in the children.
		public int tK(string name)
		{
			int count = KE(name, true);
			return count;
		}
	
		/// returns the number of values of an attribute.
		public virtual int KE(string name, bool includeChildren)
		{
			int count = 0;
			ObjectList values = null;
			bool asVector = useHashParams ? hashParams.e() : vectorParams.q();
			TCL attrName = TCs.T(name, asVector);

			if(attrName == null || attrName.V)
			{
				throw new Tdm("mirorel:item", "Invalid attribute name: '" + name + "'.");
			}

			if(attrName.U == null)
			{
				values = Kd(attrName.h, includeChildren);
			} 
			else 
			{
				values = Kd(attrName.U + ":" + attrName.h, includeChildren);
			}
			
			if(values != null)
			{
				// An indexed name whose value exists counts as one. For example, three values with
				// index 2 give 1. Otherwise every value is counted.
				if(attrName.A && values.x() >= attrName.b)
				{
					count = 1;
				} 
				else 
				{
					count = values.x();
				}
			}

			return count;
		}
	
		/// returns the number of values at the given position.
		public virtual int tt(int index)
		{
			int count;
			if(useHashParams)
			{
				throw new Tdm("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			
			// A position out of range counts as zero values.
			if(index < 0 || index >= vectorParams.C().x())
			{
				return 0;
			}
			
			if(vectorParams.C(index) is ObjectList)
			{				
				count = ((ObjectList)vectorParams.C(index)).x();
			} 
			else if(vectorParams.C(index) is string)
			{
				count = 1;
			} 
			else if(vectorParams.C(index) == null)
			{
				count = 0;
			}
			else 
			{
				throw new Tdm("rsbgetAttrCount", "Object type returned by getValue is not supported:" +  vectorParams.C(index).GetType().Name);
			}
			
			return count;
		}
		
		/// returns the list of values of an attribute.
		public virtual ObjectList Kd(string name, bool includeChildren)
		{
			ObjectList values = null;
			// The flag stops endless recursion when an item is reached again while its own lookup
			// is still running, for example through a cycle among children. That re-entry returns
			// null instead of recursing.
			if(!inLookup)
			{
				inLookup = true;
				if(useHashParams)
				{
					values = hashParams.V(name);
				} 
				else 
				{
					values = vectorParams.e(name);
				}
					
				// Own values take precedence. Children are searched in list order, depth first,
				// and the first non-null list wins, even an empty one.
				if(values == null && includeChildren && children != null)
				{
					// look in children
					for(int index = 0; index < children.x(); index++)
					{
						TqC child = (TqC)children.T(index);
						values = child.Kd(name, includeChildren);
						if(values != null)
						{
							break;
						}
					}				
				}

				inLookup = false;
			}

			return values;
		}
	
		/// returns the first value of an attribute.
		public virtual string Kv(string name, bool includeChildren)
		{
			ObjectList values = Kd(name, includeChildren);
			
			// A missing attribute and an empty value list both give null.
			if(values == null || values.x() < 1)
			{
				return null;
			} 
			else 
			{
				return (string)values.T(0);
			}
		}

		/// <summary>
		/// returns the children, creating the list if needed.
		/// </summary>
		public virtual ObjectList Gc()
		{
			if(children == null)
			{
				children = new ObjectList();
			}
			
			return children;
		}
	
		/// returns the names of the attributes matching the given pattern, also looking in the children.
		public ObjectList tR(string pattern)
		{
			ObjectList names = Kb(pattern, true);
			return names;
		}

		/// <summary>
		/// Copies valus into the values hash.
		/// </summary>
		/// <param name="attrName"> the name to look for and copy </param>
		/// <param name="found"> the hash to accumulate the values </param>
		/// <param name="includeChildren"> whether to look in the children too </param>
		private void CollectValues(TCL attrName, TOT found, bool includeChildren)
		{
			// This uses the same recursion guard as Kd. An item reached again during one
			// collection adds nothing the second time.
			if(!inLookup)
			{
				inLookup = true;

				if(useHashParams)
				{
					hashParams.S(attrName, found, includeChildren);
				} 
				else 
				{
					vectorParams.w(attrName, found, includeChildren);
				}		

				// Children add their matches into the same found hash after this item's own
				// matches.
				if(includeChildren && children != null)
				{
					// look in children
					for(int index = 0; index < children.x(); index++)
					{
						TqC child = (TqC)children.T(index);
						child.CollectValues(attrName, found, includeChildren);
					}				
				}
				
				inLookup = false;
			}
		}

		/// <summary>
		/// returns the names of the attributes matching the given pattern.
		/// </summary>
		public virtual ObjectList Kb(string pattern, bool includeChildren)
		{
			// A null pattern means every name.
			if(pattern == null)
			{
				pattern = "*:*";
			}


			TOT found = new TOT();
			bool asVector = useHashParams ? hashParams.e() : vectorParams.q();
			TCL attrName = TCs.T(pattern, asVector);
			// An unparsable pattern yields an empty list, never null.
			if(attrName == null)
			{
				// no attributes
				return new ObjectList();
			} 
			
			CollectValues(attrName, found, includeChildren);
			ObjectList names = new ObjectList();
			ListEnumerator keys = TCs.sH(found);
			while(keys.GU()) 
			{
				names.Add(keys.Gn());
			}
			
			return names;
		}
	
		/// returns whether the attribute has the given value.
		public virtual bool KW(string name, string value)
		{
			// Tdm is swallowed, so a lookup error and a non-matching value both return false.
			try
			{
				return MatchOrSet(name, value, true);
			}
			catch(Tdm)
			{
			}

			return false;
		}

		/// sets the attribute if it is not set.
		public virtual void Kz(string name, string value)
		{
			// Set-if-unset mode. The match result is not needed here.
			MatchOrSet(name, value, false);
		}

		/// sets the values of an attribute.
		public void a(string name, ObjectList values)
		{
			if(useHashParams)
			{
				// In hash mode, only a plain or prefixed name is accepted, and the values are
				// stored under its parsed form P. In vector mode, the raw name is used.
				TCL attrName = TCs.T(name, hashParams.e());
				if(attrName == null || attrName.A || attrName.V)
				{
					throw new Tdm("mirorel:item", "Invalid attribute name: '" + name + "'.");
				}

				Is(attrName.P, values);
			} 
			else 
			{
				Is(name, values);
			}
		}
	
		// return true if found
		private bool MatchOrSet(string name, string value, bool matchOnly)
		{
			bool found;
			if(useHashParams)
			{
				found = hashParams.V(name, value, matchOnly);
				
			} 
			else 
			{
				found = vectorParams.D(name, value, matchOnly);
			}
			
			return found;
		}

		/// sets the children.
		public virtual void Yc(ObjectList newChildren)
		{
			children = newChildren;
		}
	
		/// sets an attribute value.
		public virtual void Is(string name, string value)
		{
			if(useHashParams)
			{
				hashParams.IK(name, value);
			} 
			else 
			{
				vectorParams.D(name, value);
			}
		}

		public virtual void O(string name, string value)
		{
			// This method only acts on hash based items. In vector mode, it does nothing.
			if(useHashParams)
			{
				hashParams.IK(name, value);
			} 
		}

		/// sets the values of an attribute.
		public virtual void Is(string name, ObjectList values)
		{
			if(useHashParams)
			{
				hashParams.IK(name, values);
			} 
			else 
			{
				vectorParams.M(name, values);
			}
		}

		/// sets the attribute hash.
		public void tC(TOT attributes)
		{
			if(useHashParams)
			{
				hashParams.a(attributes);
			} 
			else 
			{
				// Vector based items keep no attribute hash to replace.
				throw new Tdm("mirorelVectorItem", "Hashes are not supported in vector based items.");
			}			
		}

		public override string ToString()
		{
			string text;
			if(useHashParams)
			{
				text = hashParams.ToString();
			} 
			else 
			{
				text = vectorParams.ToString();
			}
		
			return text;
		}

		/**
		 * Convert this params to a Vector or Hashtable depending on asVector
		 */
		public void tY(bool asVector)
		{
			// When the item is already in the requested mode, it returns early and keeps its
			// values. A real switch starts from a new empty parameter set, so every existing
			// attribute is dropped.
			if(useHashParams == !asVector)
			{
				return;
			}

			useHashParams = !asVector;

			if(useHashParams)
			{
				hashParams = new TrE(false);
				vectorParams = null;
			} else {
				hashParams = null;
				vectorParams = new Trp(false);	
			}			
		}

		/// returns the key index.
		public TOT r()
		{
			TOT keyIndex;
			if(useHashParams)
			{
				throw new Tdm("mirorelHashItem", "Getting key index is not applicable for a hashtable based item.");
			}
			keyIndex = vectorParams.y();
			return keyIndex;
		}
	
		/// sets the key index.
		public void tW(TOT keyIndex)
		{
			if(useHashParams)
			{
				throw new Tdm("mirorelHashItem", "Setting key index is not applicable for a hashtable based item.");
			}
			vectorParams.a(keyIndex);
		}
	
		/// returns whether the item is index based.
		public bool k()
		{
			bool indexBased = !useHashParams;
			return indexBased;
		}
	
		/// returns the values.
		public ObjectList i()
		{
			ObjectList values;
			if(useHashParams)
			{
				throw new Tdm("mirorelHashItem", "Getting values is not applicable for a hashtable based item.");
			}	
			
			values = vectorParams.C();
			return values;
		}
	
		/// sets the values.
		public void tn(ObjectList values)
		{
			if(useHashParams)
			{
				throw new Tdm("mirorelHashItem", "Setting values is not applicable for a hashtable based item.");
			}
			vectorParams.T(values);
		}

		/// <summary>
		/// returns whether the item is hashtable based.
		/// </summary>
		public bool O()
		{
			bool hashBased = useHashParams;
			return hashBased;
		}

		/// <summary>
		/// @param attrname
		/// </summary>
		public virtual string Yo(string attrName)
		{
			string key = null;
			// Names go through TCs.e first. A name it cannot convert has no adornment.
			if((key = TCs.e(attrName)) == null) {
				return null;
			}
			
			if(adornments == null) 
			{
				return null;
			}

			return (string)adornments.j(key);
		}

		/**
		 * Creates the map if it does not exist.
		 * @return the adornments
		 */
		public virtual TOT Go()
		{
			if(adornments == null) 			
			{
				adornments = new TOT();
			}

			return adornments;
		}

		/// <summary>
		/// @param attrname
		/// @param attrvalue
		/// </summary>
		public virtual void IX(string attrName, string attrValue)
		{
			// Names or values rejected by TCs.x, and names TCs.e cannot convert, are ignored
			// without error. The converted name becomes the key.
			if(TCs.x(attrName) || TCs.x(attrValue) || (attrName = TCs.e(attrName)) == null) 
			{
				return;
			}

			if(adornments == null) 
			{
				adornments = new TOT();
			}

			adornments.M(attrName, attrValue);
		}

		/// <summary>
		/// @param attrname
		/// @param attrvalue
		/// </summary>
		public virtual void IF(string attrName, string attrValue)
		{
			// Removal happens only when the stored adornment equals attrValue exactly. Otherwise
			// nothing changes.
			if(adornments == null || TCs.x(attrName) || TCs.x(attrValue) || (attrName = TCs.e(attrName)) == null) 
			{
				return;
			}

			string current = (string)adornments.j(attrName);
			
			if(current == null || !current.Equals(attrValue)) 
			{
				return;
			}

			adornments.r(attrName);
		}
	}
}

/*
 * Extends the relational writer so that, when the include list is empty, the root "/json" and
 * every array-element object path are added to dmt as repeat elements during parsing. Values seen
 * before the first such element are buffered in ColumnAliases and written to dmz by pending once
 * the first array object starts. LookupValue reads back the value stored for a path at its
 * recorded repeat index.
 */
using System;

namespace ProviderMetadata
{
	internal class RelationalJsonHandler : RelationalWriterBase
		{
		/// <summary>
		/// Set by HZ for an empty include list; it enables the discovery in Hm and the buffering in
		/// Oc.
		/// </summary>
		internal bool ParentTablesCleared = false;
		/// <summary>
		/// Stays true until the root json element or the first array-element object has been seen.
		/// </summary>
		internal bool JsonRootPending = true;
		/// <summary>
		/// Path-to-value buffer that Oc fills while JsonRootPending holds and pending empties.
		/// </summary>
		internal KeyedMap<string, string> ColumnAliases = new KeyedMap<string, string>();
		
		public RelationalJsonHandler(ActionContext c) : base(c)
			{
			}
		
		public override void HZ(ParamList<String> _includeNames)
			{
			base.HZ(_includeNames);
			
			if (_includeNames.Ym() == 0)
				{
				// '*', push all elements found
				dmt.Clear();
				ParentTablesCleared = true;
				}
			}
		
		public override void Hm(System.String _text)
			{
			int index;
			System.String name;
			
			if (this.v != null)
				{
				// previous event generated an unexpected exception
				}
			else
				{
				try
					{
					if (ParentTablesCleared)
						{
						// At root level, "json" adds "/json" to dmt once and ends the pending
						// phase.
						if ((dmu == ElementPaths.O) && _text.Equals("json"))
							{
							dmz.a("/json");
							
							if (!dmt.Contains("/json"))
								{
								dmt.Add("/json");
								}
							
							JsonRootPending = false;
							}
						else
							{
							if (JsonRootPending && _text.Equals("json"))
								{
								dmz.a("/json");
								}
							else
								{
								if (_text.Equals("{"))
									{
									index = (H.f() - 2);
									
									if (H.z(index).Equals("["))
										{
										// On the first array-element object, dmz.i() runs and the
										// buffered values are flushed before the object's path is
										// added to dmt.
										if (JsonRootPending)
											{
											dmz.i();
											pending();
											}
										
										if (!((doa == 0) && dmz.U()))
											{
											name = dnc.ToString();
											
											if (!dmt.Contains(name))
												{
												dmt.Add(name);
												}
											}
										JsonRootPending = false;
										}
									}
								}
							}
						}
					
					base.Hm(_text);
					}
				catch (System.Exception t)
					{
					this.v = t;
					}
				}
			}

		protected internal override void Oc(System.String _text)
			{
			System.String switchmap;
			
			if (ParentTablesCleared && JsonRootPending && (dna != null))
				{
				switchmap = dnc.ToString();
				
				// Only non-null dna values are buffered: a path found in L while dnd holds, or any
				// path while dms and dmz.U() hold.
				if (dnd && ((JsonWriterBase) this).L.ContainsKey(switchmap))
					{
					// column map
					this.ColumnAliases.rZ(switchmap, dna);
					}
				else if (dms && dmz.U())
					{
					// rows
					this.ColumnAliases.rZ(switchmap, dna);
					}
				}
			
			base.Oc(_text);
			}
		
		private void pending()
			{
			PathEnumerator derived = this.ColumnAliases.J();
			while (derived.Zk())
				{
				System.String key = (System.String) derived.Zc();
				
				// Paths found in L are written with dmz.P under the name from L.a, and all other
				// paths with dmz.T.
				if (dnd && ((JsonWriterBase) this).L.ContainsKey(key))
					{
					dmz.P(key, (System.String) ((JsonWriterBase) this).L.a(key), this.ColumnAliases.Q(key));
					}
				else
					{
					dmz.T(key, this.ColumnAliases.Q(key));
					}
				}
			
			this.ColumnAliases.Clear();
			}

		public System.String LookupValue(System.String _cpath)
			{
			System.String result = null;
			// Returns null unless the path has an index in dmz.a() that lies below dmz.l().U(); a
			// RowList entry yields its first element.
			if (dmz.a().ContainsKey(_cpath))
				{
				RowList valueSet = dmz.l();
				
				if (valueSet.U() > 0)
					{
					int repIdx = (int) dmz.a().a(_cpath);
					
					if (repIdx < valueSet.U())
						{
						Object lastRepeatValue = valueSet.a(repIdx);
						
						if (lastRepeatValue is RowList)
							{
							// result is a list of more than one value for the last repeat element pushed,
							// the first one is used
							result = (System.String) ((RowList) lastRepeatValue).a(0);
							}
						else
							{
							// result is a singleton for the last repeat element pushed
							result = (System.String) lastRepeatValue;
							}
						}
					}
				}
			
			return result;
			}
		}
}

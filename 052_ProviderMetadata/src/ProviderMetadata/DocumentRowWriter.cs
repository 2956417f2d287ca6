/*
 * Extends a document writer so that, as parse events arrive, it records row paths and emits key
 * columns for each row. The layout follows a document mode chosen by string: default, flattened
 * documents or relational. Setters configure the key column, its delimiter, parent-table handling
 * and which collections start rows, and HZ then resets the per-run index names, so the setters
 * belong before HZ and before any events. Hm handles start events: it rewrites slashes in names,
 * registers rows for array elements and optionally for other objects, and after the base call
 * pushes key columns. vg handles end events, while MakeUniqueKey and the PathBuilder/PathStack
 * pair keep key names distinct and the parent path in step with nesting.
 */
using System;

namespace ProviderMetadata
{
	internal class DocumentRowWriter : DocumentWriterBase
		{
		/// <summary>
		/// When false, neither Hm nor vg pushes key columns, and PushKeyColumns returns at once.
		/// </summary>
		private bool EmitKeys = true;
		/// <summary>
		/// Name of the emitted key column; SetKeyColumn keeps this value whenever StringUtil.Jf is
		/// true for the new name.
		/// </summary>
		private String KeyColumn = "_id";
		/// <summary>
		/// 1 after SetParentTableMode("PARENTTABLES"), otherwise 0; HZ forces it back to 0 unless
		/// DocumentMode is 1.
		/// </summary>
		private int ParentTableMode = 0;
		/// <summary>
		/// Joins path parts in flattened key names, so with the defaults a key name ends in ":_id".
		/// </summary>
		private String KeyDelimiter = ":";
		/// <summary>
		/// In relational mode, a non-empty value makes PushKeyColumns add an extra column named
		/// ParentTablePath + KeyColumn.
		/// </summary>
		private String ParentTablePath = null;
		/// <summary>
		/// 0 is the default mode, 1 is FLATTENEDDOCUMENTS and 2 is RELATIONAL, as set by
		/// SetDocumentMode.
		/// </summary>
		private int DocumentMode = 0;
		/// <summary>
		/// These three flags are set by SetCollectionModes; Hm reads only the two object flags, and
		/// only for objects not directly inside an array.
		/// </summary>
		private bool PushObjects = false;
		private bool PushObjectsWithValues = false;
		private bool PushArrays = false;
		/// <summary>
		/// Used as the parent name for top-level objects when parent tables are on; SetOutputMode
		/// falls back to "json".
		/// </summary>
		private String OutputMode = "json";
		/// <summary>
		/// Set by HZ when the include list is empty; only then does Hm register rows itself.
		/// </summary>
		private bool IncludeAll = false;
		/// <summary>
		/// Maps each emitted key column name to the row path where it was first seen; MakeUniqueKey
		/// may move entries to longer names.
		/// </summary>
		private KeyedMap<string, string> IndexNames = new KeyedMap<string, string>();
		/// <summary>
		/// Old key name to its new, path-prefixed name, recorded whenever a colliding key column
		/// name is renamed.
		/// </summary>
		private KeyedMap<string, string> RenamedColumns = new KeyedMap<string, string>();
		/// <summary>
		/// Filled from IndexNames by a GetIndexNames call that finds it empty.
		/// </summary>
		private ParamList<String> IndexNameList = new ParamList<String>();
		/// <summary>
		/// Distinct parent key column names emitted in relational mode, each added once.
		/// </summary>
		private ParamList<String> ParentTables = new ParamList<String>();
		/// <summary>
		/// Current parent-table key path; PushPathElement appends to it and RestoreLastPath rolls
		/// it back.
		/// </summary>
		protected internal QueryStringBuilder PathBuilder = new QueryStringBuilder(1024);
		/// <summary>
		/// Holds the PathBuilder.C() value saved before each append, popped by RestoreLastPath.
		/// </summary>
		private StringStack PathStack = new StringStack(64);
		/// <summary>
		/// Maps each parent key path built in PathBuilder to the dmz.f() value current when it was
		/// pushed.
		/// </summary>
		private KeyedMap<string, string> ParentKeys = new KeyedMap<string, string>();
		/// <summary>
		/// Receives the renames made while making parent key names unique.
		/// </summary>
		private KeyedMap<string, string> AliasMap = new KeyedMap<string, string>();
		/// <summary>
		/// Set when Hm rewrote a backslash or slash in a name; no member here sets it back to
		/// false.
		/// </summary>
		private bool Escaped = false;
		
		public DocumentRowWriter(ActionContext g) : base(g)
			{
			}
		
		public override void HZ(ParamList<String> _includeNames)
			{
			// An empty include list clears dmt and switches on IncludeAll, and index names from an
			// earlier run are dropped.
			base.HZ(_includeNames);
			
			if (_includeNames.Ym() == 0)
				{
				dmt.Clear();
				IncludeAll = true;
				}
			
			IndexNames.Clear();
			
			// Parent-table tracking applies only to flattened documents, so SetDocumentMode must
			// run before HZ for an earlier PARENTTABLES setting to survive.
			if (DocumentMode != 1)
				{
				ParentTableMode = 0;
				}
			}
		
		public ParamList<String> GetIndexNames()
			{
			if (IndexNameList == null)
				{
				IndexNameList = new ParamList<String>();
				}
			
			// The list is filled only while it is empty, so later calls return the same entries
			// even if IndexNames has grown meanwhile.
			if (IndexNameList.Ym() == 0)
				{
				PathEnumerator keys = IndexNames.J();
				while (keys.Zk())
					{
					IndexNameList.Add((String) keys.Zc());
					}
				}
			
			return IndexNameList;
			}
		
		public KeyedMap<string, string> GetRenamedColumns()
			{
			return RenamedColumns;
			}
		
		public ParamList<String> GetParentTables()
			{
			return ParentTables;
			}
		
		public KeyedMap<string, string> GetAliasMap()
			{
			return AliasMap;
			}
		
		public bool IsEscaped()
			{
			return Escaped;
			}
		
		public void SetEmitKeys(bool _emit)
			{
			EmitKeys = _emit;
			}
		
		public void SetKeyColumn(String _name)
			{
			if (!StringUtil.Jf(_name))
				{
				KeyColumn = _name;
				}
			}
		
		public void SetParentTableMode(String _mode)
			{
			// Matching ignores case, and any value other than PARENTTABLES turns parent tables
			// off; a null argument throws at ToUpper.
			_mode = _mode.ToUpper();
			
			if (_mode.Equals("PARENTTABLES"))
				{
				ParentTableMode = 1;
				}
			else
				{
				ParentTableMode = 0;
				}
			}
		
		public void SetKeyDelimiter(String _value_Renamed)
			{
			KeyDelimiter = _value_Renamed;
			}
		
		public void SetParentTablePath(String _value_Renamed)
			{
			ParentTablePath = _value_Renamed;
			}
		
		public void SetParentTablePathFromUri(String _path)
			{
			String trimmedPath;
			
			// Only fills ParentTablePath while it is still unset and a path is given, so an
			// explicit SetParentTablePath takes precedence.
			if (!StringUtil.Jf(_path) && StringUtil.Jf(ParentTablePath))
				{
				// parent wasn't set, compute it from the rows path
				trimmedPath = ElementPaths.J(_path);
				// Passes the index just past the last '/' of the trimmed path; with no '/' in it,
				// LastIndexOf gives -1 and the index is 0.
				ParentTablePath = PathUtil.B(trimmedPath, trimmedPath.LastIndexOf('/') + 1);
				}
			}
		
		public void SetDocumentMode(String _name)
			{
			_name = _name.ToUpper();
			
			// Matching ignores case, and any unknown name selects mode 0.
			if (_name.Equals("RELATIONAL"))
				{
				DocumentMode = 2;
				}
			else if (_name.Equals("FLATTENEDDOCUMENTS"))
				{
				DocumentMode = 1;
				}
			else
				{
				DocumentMode = 0;
				}
			}
		
		public void SetCollectionModes(String value_Renamed)
			{
			// All three flags are cleared before parsing, so a null argument leaves every flag
			// off.
			PushObjects = false;
			PushObjectsWithValues = false;
			PushArrays = false;
			
			if (value_Renamed == null)
				{
				// no change
				}
			else
				{
				// Flags are comma-separated and matched case-insensitively, and unknown flags are
				// ignored. OBJECTS and OBJECTSWITHVALUES exclude each other, and the later one
				// wins; for example, "arrays,objectswithvalues,objects" ends with PushArrays and
				// PushObjects set.
				String[] flagparts = StringUtil.ka(value_Renamed.ToUpper(), ",");
				
				for (var index = 0; index < flagparts.Length; ++index)
					{
					String eachFlag = flagparts[index];
					
					if (eachFlag.Equals("OBJECTS"))
						{
						PushObjects = true;
						PushObjectsWithValues = false;
						}
					else if (eachFlag.Equals("OBJECTSWITHVALUES"))
						{
						PushObjectsWithValues = true;
						PushObjects = false;
						}
					else if (eachFlag.Equals("ARRAYS"))
						{
						PushArrays = true;
						}
					}
				}
			}
		
		public void SetOutputMode(String _method)
			{
			if (StringUtil.Jf(_method))
				{
				OutputMode = "json";
				}
			else
				{
				OutputMode = _method;
				}
			}
		
		public override void vu(String _text)
			{
			// Once an exception is held in v, later events are skipped, and any new exception is
			// stored there instead of being thrown.
			if (this.v != null)
				{
				// previous event generated an unexpected exception
				}
			else
				{
				try
					{
					// The text is kept in dna for Oc unless H.P() is 5, and it is forwarded to
					// base.p.gE only while N.V() is false.
					if (H.P() == 5)
						{
						dna = null;
						}
					else
						{
						dna = _text;
						}
					
					if (!this.N.V())
						{
						base.p.gE(_text);
						}
					}
				catch (System.Exception ex)
					{
					this.v = ex;
					}
				}
			}
		
		public override void Hm(String _text)
			{
			int uppop;
			String name;
			String parentName;
			String cpath;
			
			if (this.v != null)
				{
				// previous event generated an unexpected exception
				}
			else
				{
				try
					{
					// Single-character names such as "{" are left alone. Longer names get their
					// backslashes and slashes replaced by ~bs~ and ~fs~, since '/' joins path
					// parts here, as in _path + "/" + KeyColumn.
					if (_text.Length > 1)
						{
						if (_text.IndexOf('\\') >= 0)
							{
							_text = StringUtil.aD(_text, "\\", "~bs~");
							Escaped = true;
							}
						if (_text.IndexOf('/') >= 0)
							{
							_text = StringUtil.aD(_text, "/", "~fs~");
							Escaped = true;
							}
						}
					
					// When everything is included, the root json element registers "/json" through
					// dmz.a before the base handler runs.
					if (IncludeAll && (dmu == ElementPaths.O) && _text.Equals("json"))
						{
						dmz.a("/json");
						}
					else if (IncludeAll && _text.Equals("{"))
						{
						uppop = (H.f() - 2);
						
						// An object whose entry at H.z(H.f() - 2) is "[" is handled as an array
						// element and registered as a row under the string form of dnc.
						if (H.z(uppop).Equals("["))
							{
							// In the default mode, no row is registered once dmz.U() is true; in
							// the other modes, vp runs first whenever dmz.U() is false.
							if (!(DocumentMode == 0 && dmz.U()))
								{
								if (!dmz.U())
									{
									this.vp();
									}
								name = dnc.ToString();
								dmz.a(name);
								
								// Only while N.V() is false is the name also passed to base.h.l,
								// followed by N.J().
								if (!this.N.V())
									{
									base.h.l(name);
									this.N.J();
									}
								}
							}
						else
							{
							// Objects outside arrays are registered only if SetCollectionModes
							// enabled OBJECTS or OBJECTSWITHVALUES.
							if (PushObjects || PushObjectsWithValues)
								{
								if (!(DocumentMode == 0 && dmz.U()))
									{
									if (!dmz.U())
										{
										this.vp();
										}
									dmz.a(dnc.ToString());
									}
								}
							}
						}
					
					// The base handler runs after row registration and before key pushing, and the
					// code below it runs only while dmz.U() is true.
					base.Hm(_text);
					
					if (!dmz.U())
						{
						return;
						}
					
					if (ParentTableMode == 1)
						{
						// A parent key is pushed only when p and N.V() hold and dnc.C() equals the
						// length of dmz.f(), the same length test that guards PushCurrentRow
						// below.
						if (((JsonWriterBase) this).p && this.N.V() && (dnc.C() == dmz.f().Length))
							{
							// When H.f() is 2, the parent name is OutputMode; deeper objects take
							// PathHelper2.K of the current path with KeyDelimiter.
							if (H.f() == 2)
								{
								// parent-level start element
								parentName = OutputMode;
								}
							else
								{
								parentName = PathHelper2.K(dnc.ToString(), KeyDelimiter, Y);
								}
							// The parent name plus delimiter is made unique against ParentKeys,
							// appended to PathBuilder, and then recorded in ParentKeys against
							// dmz.f(). With the defaults, a top-level object gives "json:".
							cpath = MakeUniqueKey(ParentKeys, AliasMap, parentName + KeyDelimiter, KeyDelimiter);
							this.PushPathElement(cpath);
							ParentKeys.rZ(PathBuilder.ToString(), dmz.f());
							}
						}
					
					if (EmitKeys && ((JsonWriterBase) this).p && (dnc.C() == dmz.f().Length))
						{
						PushCurrentRow();
						}
					}
				catch (System.Exception ex)
					{
					this.v = ex;
					}
				}
			}
		
		public override void vg(String _qname)
			{
			bool pushAfterClose;
			System.Exception t;
			
			if (this.v != null)
				{
				// previous event generated an unexpected exception
				}
			else
				{
				if (ParentTableMode == 1)
					{
					// The closing "}" of the object whose path equals dmz.f() undoes the
					// PushPathElement done in Hm, returning PathBuilder to the parent's level.
					if (dmz.U() && this.N.V() && _qname.Equals("}") && dnc.ToString().Equals(dmz.f()))
						{
						RestoreLastPath();
						}
					}
				
				// Keys are pushed on end events only when StringUtil.Jf(_qname) is true. If
				// dmz.U() is false at that point, the push waits until after base.vg and happens
				// then only if dmz.U() has become true.
				pushAfterClose = false;
				if (EmitKeys && StringUtil.Jf(_qname))
					{
					try
						{
						if (dmz.U())
							{
							if (dnc.C() == dmz.f().Length)
								{
								PushCurrentRow();
								}
							}
						else
							{
							pushAfterClose = true;
							}
						}
					catch (System.Exception tmp_catch)
						{
						// The exception is stored in v, but base.vg still runs for this event.
						t = tmp_catch;
						this.v = t;
						}
					}
				
				base.vg(_qname);
				
				if (EmitKeys && pushAfterClose && dmz.U() && StringUtil.Jf(_qname))
					{
					if (dnc.C() == dmz.f().Length)
						{
						try
							{
							PushCurrentRow();
							}
						catch (System.Exception tmp_catch)
							{
							t = tmp_catch;
							this.v = t;
							}
						}
					}
				}
			}
		
		protected internal override void Oc(String _value)
			{
			if (ParentTableMode == 1)
				{
				// In parent-table mode, the value goes to dmz.w with the current PathBuilder path
				// and the text saved in dna by vu, and _value itself is not used.
				if (dmz.U() && this.N.V())
					{
					dmz.w(dnc.ToString(), PathBuilder.ToString(), null, dna);
					}
				}
			else
				{
				base.Oc(_value);
				}
			}
		
		protected internal override void kE(String _qname, String _text)
			{
			// Same routing as Oc, but with the name and text supplied by the caller.
			if (ParentTableMode == 1)
				{
				dmz.w(_qname, PathBuilder.ToString(), null, _text);
				}
			else
				{
				base.kE(_qname, _text);
				}
			}
		
		private void PushCurrentRow()
			{
			if (EmitKeys)
				{
				// The string form of dnc serves as the row path for the key columns.
				PushKeyColumns(dnc.ToString());
				}
			}
		
		private void PushKeyColumns(String _path)
			{
			String index;
			String tempKey;
			
			if (!EmitKeys)
				{
				return;
				}
			
			if (DocumentMode == 2)
				{
				// Relational mode first adds an optional parent key column and then the row's own
				// key column at _path + "/" + KeyColumn. For example, with ParentTablePath
				// "orders" and the default key, the extra column is "orders_id" at _path +
				// "/orders_id".
				if (!StringUtil.Jf(ParentTablePath))
					{
					index = ParentTablePath + KeyColumn;
					if (!ParentTables.Contains(index))
						{
						ParentTables.Add(index);
						}
					dmz.P(_path + "/" + index, index, null);
					}
				
				dmz.P(_path + "/" + KeyColumn, KeyColumn, null);
				
				// Only the first row path seen for KeyColumn is kept in IndexNames.
				if (!IndexNames.ContainsKey(KeyColumn))
					{
					IndexNames.rZ(KeyColumn, _path);
					}
				}
			else if (DocumentMode == 1)
				{
				// Flattened mode names the key after the parent path in PathBuilder, or after
				// PathHelper2.K of the row path, followed by KeyColumn.
				if (ParentTableMode == 1)
					{
					tempKey = PathBuilder.ToString() + KeyColumn;
					}
				else
					{
					tempKey = PathHelper2.K(_path, KeyDelimiter, Y) + KeyDelimiter + KeyColumn;
					}
				
				if (!IndexNames.ContainsKey(tempKey))
					{
					IndexNames.rZ(tempKey, _path);
					}
				else
					{
					// A repeated name is either rebuilt with PathHelper2.f, when Y holds and the
					// path ends with ElementPaths.dmo, or made unique with "_" and the rename
					// noted in RenamedColumns.
					if (Y && _path.EndsWith(ElementPaths.dmo))
						{
						if (ParentTableMode == 1)
							{
							tempKey = PathBuilder.ToString() + KeyColumn;
							}
						else
							{
							tempKey = PathHelper2.f(_path, KeyDelimiter, Y, true) + KeyDelimiter + KeyColumn;
							}
						IndexNames.rZ(tempKey, _path);
						}
					else
						{
						tempKey = MakeUniqueKey(IndexNames, RenamedColumns, tempKey, "_");
						IndexNames.rZ(tempKey, _path);
						}
					}
				
				// The key column is written at _path + "/" + KeyColumn under the final, possibly
				// renamed, tempKey.
				dmz.P(_path + "/" + KeyColumn, tempKey, null);
				}
			}
		
		// makes a unique key by prefixing it with path parts until it no longer collides
		protected internal String MakeUniqueKey(KeyedMap<string, string> keys, KeyedMap<string, string> renames, String key, String delimiter)
			{
			String keymap = key;
			// A key collides only when it is present with a value other than dmz.f(), so pushing
			// again under the same dmz.f() keeps the name.
			while (keys.ContainsKey(keymap) && !keys.Q(keymap).Equals(dmz.f()))
				{
				// Counts delimiters after position 0, so "a:b:" gives 2 while a delimiter at index
				// 0 stops the count; the count grows as prefixes are added and is passed to
				// PathHelper2.n.
				int ccsc = 0;
				int ccidx = keymap.IndexOf(delimiter);
				while (ccidx > 0)
					{
					ccsc++;
					ccidx = keymap.IndexOf(delimiter, ccidx + 1);
					}
				
				// The existing entry moves to a name prefixed from its own path and the move is
				// recorded in renames; the candidate is then prefixed from dnc and checked again.
				String old_key = keys.Q(keymap);
				String new_key = PathHelper2.K(PathHelper2.n(old_key, ccsc), delimiter, Y) + delimiter + keymap;
				keys.l(keymap);
				
				keys.rZ(new_key, old_key);
				renames.rZ(keymap, new_key);
				
				keymap = PathHelper2.K(PathHelper2.n(dnc.ToString(), ccsc), delimiter, Y) + delimiter + keymap;
				}
			
			return keymap;
			}
		
		protected internal void PushPathElement(String _value)
			{
			// Saving PathBuilder.C() before the append lets RestoreLastPath hand that value back
			// to PathBuilder.h.
			PathStack.R(PathBuilder.C());
			this.PathBuilder.gE(_value);
			}
		
		protected internal void RestoreLastPath()
			{
			// With an empty stack PathBuilder is left unchanged, so an extra close has no effect.
			if (PathStack.l() == 0)
				{
				// nothing to restore
				}
			else
				{
				PathBuilder.h(PathStack.h());
				}
			}
		}
}

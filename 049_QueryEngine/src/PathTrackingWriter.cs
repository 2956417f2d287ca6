/*
 * Keeps a bracket-aware copy of the current JSON key path in CurrentPath2, and while UseShadowPath
 * is set a second copy in ShadowPath. It matches these paths against the path aliases as values
 * are stored, and writes generated id counter columns. Starts append an index, a level or a
 * segment; key ends append the key and, after base handling, restore one level, so each key's
 * start and end stay balanced. StoreValue tries the indexed alias matches first and then falls
 * back to base.StoreNamedValue. OnPathEnd drives RecordIndexedPath, whose counters depend on
 * ContainerState, and FlushResults drains the finished rows and may add an outer-value row.
 */
using System;

namespace QueryEngine
{
	internal class PathTrackingWriter : JsonStream
	{
		/// <summary>
		/// The current key path. </summary>
		protected internal PathBuilder CurrentPath2;

		/// <summary>
		/// The buffer behind the current key path. </summary>
		protected internal TextBuilder CurrentPathSnapshot;

		/// <summary>
		/// A second key path that is kept alongside the current one while UseShadowPath is set. </summary>
		protected internal PathBuilder ShadowPath;

		/// <summary>
		/// The buffer behind the shadow path. </summary>
		protected internal TextBuilder ShadowPathSnapshot;

		/// <summary>
		/// A flag that is set when one of the path aliases contains a bracketed segment. </summary>
		protected internal bool HasIndexedSegment = false;

		/// <summary>
		/// A flag that is set when one of the path aliases ends with an array index. </summary>
		protected internal bool EndsWithIndex = false;

		/// <summary>
		/// A flag that makes the indexed path be recorded each time an object starts. </summary>
		protected internal bool AutoFlush = false;

		/// <summary>
		/// The suffix used for generated id columns. </summary>
		protected internal string IdSuffix = "_id";

		/// <summary>
		/// A flag that is used to indicate when the shadow path is kept up to date. </summary>
		protected internal bool UseShadowPath = false;

		/// <summary>
		/// The path length at which the outer counter is incremented. </summary>
		private int outerPathLength = -1;

		/// <summary>
		/// The key name whose counter is written beside the id column. </summary>
		private string currentKeyName = null;

		/// <summary>
		/// The kind of counters written: 0 for none, 1 for one counter per scope path, 2 for an outer and an inner counter. </summary>
		protected internal int ContainerState = 0;

		/// <summary>
		/// The delimiter used to build generated column names. </summary>
		private string fragmentDelimiter = ":";

		/// <summary>
		/// The number of values counted so far for each scope path. </summary>
		private int[] valueCounts = new int[12];

		/// <summary>
		/// The generated column name for each scope path. </summary>
		private string[] fragmentNames = new string[12];

		/// <summary>
		/// Maps each scope path to its slot in valueCounts and fragmentNames. </summary>
		private SynchronizedTable<string, int> scopeIndexes = new SynchronizedTable<string, int>();

		/// <summary>
		/// The index of the field that holds the outer id, once it is known. </summary>
		private int outerFieldIndex = -1;

		public PathTrackingWriter(RequestContext2 context) : base(context)
		{
			// Each path's buffer is captured once here, so the snapshot fields refer to the same
			// buffers the builders keep using.
			CurrentPath2 = new PathBuilder(ParseOptions);
			CurrentPathSnapshot = CurrentPath2.GetBuffer();
			ShadowPath = new PathBuilder(ParseOptions);
			ShadowPathSnapshot = ShadowPath.GetBuffer();
		}

		public override void SetPathAliases(HeaderCollection aliases)
		{
			base.SetPathAliases(aliases);
			AttributeEnumerator keys;
			string key;
			if (HasPathAliases)
			{
				keys = PathAliases.t();
				while (keys.UK())
				{
					key = (string) keys.UH();
					// The flags only ever turn on. For example, "/a[1]" sets both flags, while
					// "/a[1]/b" sets only HasIndexedSegment; a '[' at position 0 does not count.
					if (!EndsWithIndex && key.EndsWith("]"))
					{
						EndsWithIndex = true;
					}
					if (!HasIndexedSegment && key.IndexOf('[') > 0)
					{
						HasIndexedSegment = true;
					}
				}
			}
		}

		public override void SetIgnoreCase(bool ignoreCase)
		{
			base.SetIgnoreCase(ignoreCase);
			// Both paths get the same setting, so their strings stay comparable with the alias
			// keys.
			CurrentPath2.SetEscapeEnabled(ignoreCase);
			ShadowPath.SetEscapeEnabled(ignoreCase);
		}

		public override void HandleStart(string name)
		{
			System.Exception error;
			if (LastError != null)
			{
				return;
			}
			base.HandleStart(name);
			name = ResolveName(name);
			// The shadow path is extended before the dxo.a() check, so it follows every start,
			// even when CurrentPath2 is not extended.
			if (UseShadowPath)
			{
				try
				{
					this.AppendShadowSegment(name, this.IsArrayStart, IsObjectStart);
				}
				catch (System.Exception ex)
				{
					error = ex;
					LastError = error;
					return;
				}
			}
			if (!(dxo.a()))
			{
				return;
			}
			try
			{
				AppendPathSegment(name, this.IsArrayStart, IsObjectStart);
				// With AutoFlush set, the counter columns are written at every object start rather
				// than only when OnPathEnd is called from elsewhere.
				if (this.AutoFlush && IsObjectStart)
				{
					OnPathEnd();
				}
			}
			catch (System.Exception ex)
			{
				error = ex;
				LastError = error;
			}
		}

		public override void HandleEnd(string name)
		{
			string resolved;
			if (LastError != null)
			{
				return;
			}
			resolved = ResolveName(name);
			try
			{
				// A key end appends its name only while the path is no longer than dxo.h(); the
				// RestoreLevel below removes one level whether or not a name was appended.
				if (!(StringUtil.yv(resolved)) && CurrentPath2.GetLength() <= dxo.h().Length)
				{
					AppendPathSegment(resolved, false, false);
				}
				base.HandleEnd(name);
				// Only key ends (non-empty resolved name) pop a level; container ends leave the
				// path as it is.
				if (!(StringUtil.yv(resolved)))
				{
					CurrentPath2.RestoreLevel();
					if (UseShadowPath)
					{
						ShadowPath.RestoreLevel();
					}
				}
			}
			catch (System.Exception ex)
			{
				LastError = ex;
			}
		}

		protected internal override void StoreValue(string value)
		{
			int index;
			string indexedPath, shadowIndexedPath, currentPath, shadowPath, keyPath;
			// When the aliases end with an index and StringUtil.yv(value) holds, the index from
			// the parser is appended only long enough to look up the alias, then RestoreLevel
			// undoes it.
			if (EndsWithIndex && StringUtil.yv(value))
			{
				index = Parser.g() - 1;
				CurrentPath2.AppendIndex(Parser.C(index));
				indexedPath = CurrentPath2.ToString();
				CurrentPath2.RestoreLevel();
				if (PathAliases.ContainsKey(indexedPath))
				{
					dxo.L(indexedPath, (string) PathAliases.M(indexedPath), CurrentValue);
				}
				if (UseShadowPath)
				{
					ShadowPath.AppendIndex(Parser.C(index));
					shadowIndexedPath = ShadowPath.ToString();
					ShadowPath.RestoreLevel();
					if (PathAliases.ContainsKey(shadowIndexedPath))
					{
						dxo.L(shadowIndexedPath, (string) PathAliases.M(shadowIndexedPath), CurrentValue);
					}
				}
			}
			// An exact alias match ends the method early; the value also goes to StoreNamedValue
			// only when the path has an indexer and its length differs from the tracker path
			// length.
			if (HasIndexedSegment)
			{
				currentPath = CurrentPath2.ToString();
				if (PathAliases.ContainsKey(currentPath))
				{
					dxo.L(currentPath, (string) PathAliases.M(currentPath), CurrentValue);
					if (CurrentPath2.HasIndexer() && currentPath.Length != PathTracker.GetLength())
					{
						base.StoreNamedValue(value, true);
					}
					return;
				}
				if (UseShadowPath)
				{
					shadowPath = ShadowPath.ToString();
					if (PathAliases.ContainsKey(shadowPath))
					{
						dxo.L(shadowPath, (string) PathAliases.M(shadowPath), CurrentValue);
						if (ShadowPath.HasIndexer() && shadowPath.Length != PathTracker.GetLength())
						{
							base.StoreNamedValue(value, true);
						}
						return;
					}
				}
			}
			// Values inside nested element scopes go to base.StoreValue; other values reach dxo.d
			// only when their path is not an alias, and then always reach StoreNamedValue.
			if (TrackStackUpdates && dxo.a())
			{
				if (HasNestedElements && NestedElements.Contains(dxo.h()))
				{
					base.StoreValue(value);
					return;
				}
				keyPath = CurrentPath2.ToString();
				if (!(HasPathAliases && PathAliases.ContainsKey(keyPath)))
				{
					dxo.d(keyPath, CurrentValue);
				}
			}
			base.StoreNamedValue(value, true);
		}

		protected internal override void FlushResults()
		{
			bool handled = false;
			CellBatch batch = null;
			ColumnSpec2 row;
			HeaderCollection headers;
			int index;
			// A row is kept back as a batch only when ContainerState is 2, a key name is set, and
			// the outer id field is unknown or empty; any other row is handed to Context.Nb() or
			// ResultSink.rl and marks the flush as handled.
			while (dxo.J())
			{
				RequestPage();
				row = Context.Ns();
				row.eb(true);
				row.eD(dxo.C());
				row.ew(dxo.f());
				if (!(ContainerState != 2 || StringUtil.yv(currentKeyName) || (outerFieldIndex >= 0 && !StringUtil.yv(row.eo(outerFieldIndex)))))
				{
					batch = row.Nz() as CellBatch;
				}
				else
				{
					handled = true;
					if (ResultSink == null)
					{
						Context.Nb();
					}
					else
					{
						ResultSink.rl(Context);
					}
				}
			}
			// An extra outer-value row is written only when no row was handed on and the root has
			// ended with WriteOuterValue set.
			if (!(handled) && RootEnded && WriteOuterValue)
			{
				row = Context.Ns();
				row.eb(true);
				if (batch != null)
				{
					headers = dxo.f();
					if (headers.ContainsKey("@isoutervalue"))
					{
						index = (int) headers.M("@isoutervalue");
					}
					else
					{
						index = headers.M();
						headers.C("@isoutervalue", headers.M());
					}
					// The batch is padded with nulls until the flag column index fits; for
					// example, with batch.u() at 2 and index 3, two nulls are added before "true"
					// is set at index 3.
					while (batch.u() <= index)
					{
						batch.Add(null);
					}
					batch.p(index, "true");
					row.eD(batch);
				}
				else
				{
					// With no batch kept back, the flag goes through dxo.L under the fixed
					// "/json/@isoutervalue" path.
					dxo.L("/json/@isoutervalue", "@isoutervalue", "true");
					dxo.B();
					row.eD(dxo.C());
				}
				row.ew(dxo.f());
				if (ResultSink == null)
				{
					Context.Nb();
				}
				else
				{
					ResultSink.rl(Context);
				}
			}
		}

		/// <summary>
		/// Below the depth of dxo.h(), container starts add the index found two tokens back when
		/// that token is "[", or otherwise push a level, while keys add a segment. At or above that
		/// depth, only array starts directly after a bracket extend the path; anything else
		/// rebuilds the path from PathTracker.
		/// </summary>
		private void AppendPathSegment(string name, bool isArray, bool isObject)
		{
			int position;
			if (CurrentPath2.GetLength() > dxo.h().Length)
			{
				if (isArray || isObject)
				{
					position = Parser.g() - 2;
					if (Parser.k(position).Equals("["))
					{
						CurrentPath2.AppendIndex(Parser.C(position));
					}
					else
					{
						CurrentPath2.PushLevel();
					}
				}
				else
				{
					CurrentPath2.AppendSegment(name);
				}
			}
			else
			{
				if (isArray && JsonParser.IsOpenBracketBefore(Parser, Parser.g() - 1))
				{
					position = Parser.g() - 2;
					if (Parser.k(position).Equals("["))
					{
						CurrentPath2.AppendIndex(Parser.C(position));
					}
					else
					{
						CurrentPath2.PushLevel();
					}
				}
				else
				{
					CurrentPath2.ResetPath();
					CurrentPath2.AppendRaw(PathTracker.ToString());
				}
			}
		}

		/// <summary>
		/// Makes the same index-or-level choice as AppendPathSegment, but with no depth check, so
		/// the shadow path is never rebuilt from PathTracker.
		/// </summary>
		private void AppendShadowSegment(string name, bool isArray, bool isObject)
		{
			int position;
			if (isArray && JsonParser.IsOpenBracketBefore(Parser, Parser.g() - 1))
			{
				position = Parser.g() - 2;
				if (Parser.k(position).Equals("["))
				{
					ShadowPath.AppendIndex(Parser.C(position));
				}
				else
				{
					ShadowPath.PushLevel();
				}
			}
			else
			{
				if (isArray || isObject)
				{
					position = Parser.g() - 2;
					if (Parser.k(position).Equals("["))
					{
						ShadowPath.AppendIndex(Parser.C(position));
					}
					else
					{
						ShadowPath.PushLevel();
					}
				}
				else
				{
					ShadowPath.AppendSegment(name);
				}
			}
		}

		protected internal override void OnPathEnd()
		{
			RecordIndexedPath(false);
		}

		protected internal void RecordIndexedPath(bool closing)
		{
			PathBuilder path;
			string pathText;
			int length;
			string keyColumnPath, idPath, alias, parentPath;
			int slot, previous;
			if (ContainerState == 0)
			{
				return;
			}
			// Counters are written only at the depth of dxo.h(), or anywhere when dxo.h() is a
			// nested element scope.
			if (CurrentPath2.GetLength() != dxo.h().Length && (!HasNestedElements || !NestedElements.Contains(dxo.h())))
			{
				return;
			}
			if (ContainerState == 2)
			{
				// PathTracker is used when the current path is still empty inside nested elements.
				path = CurrentPath2.GetLength() == 0 && HasNestedElements ? PathTracker : CurrentPath2;
				pathText = path.ToString();
				length = pathText.Length;
				if (length >= outerPathLength)
				{
					if (length == outerPathLength)
					{
						valueCounts[0]++;
					}
					else if (pathText.Length + (closing ? 2 : 0) == dxo.h().Length)
					{
						if (!(StringUtil.yv(currentKeyName)))
						{
							path.AppendSegment(currentKeyName + IdSuffix);
							keyColumnPath = path.ToString();
							path.RestoreLevel();
							if (PathAliases.ContainsKey(keyColumnPath))
							{
								dxo.L(keyColumnPath, (string) PathAliases.M(keyColumnPath), StringUtil.cd(valueCounts[0]));
							}
							else
							{
								dxo.L(keyColumnPath, currentKeyName + IdSuffix, StringUtil.cd(valueCounts[0]));
							}
						}
						valueCounts[1]++;
						path.AppendSegment(IdSuffix);
						idPath = path.ToString();
						path.RestoreLevel();
						if (PathAliases.ContainsKey(idPath))
						{
							alias = (string) PathAliases.M(idPath);
							dxo.L(idPath, alias, StringUtil.cd(valueCounts[1]));
							// outerFieldIndex is set the first time the id alias appears in
							// dxo.f(), and FlushResults then uses it to test rows.
							if (outerFieldIndex < 0 && dxo.f().ContainsKey(alias))
							{
								outerFieldIndex = (int) dxo.f().M(alias);
							}
						}
						else
						{
							dxo.L(idPath, IdSuffix, StringUtil.cd(valueCounts[1]));
							if (outerFieldIndex < 0 && dxo.f().ContainsKey(IdSuffix))
							{
								outerFieldIndex = (int) dxo.f().M(IdSuffix);
							}
						}
					}
					else
					{
						// A path one level deeper than dxo.h() writes the same two columns, built
						// from the parent path with escaped segments.
						parentPath = PathBuilder.ParentPath(pathText, IgnoreCase);
						if (PathBuilder.EqualChars(dxo.h(), parentPath))
						{
							if (!(StringUtil.yv(currentKeyName)))
							{
								keyColumnPath = dxo.h() + "/" + PathBuilder.EscapeSegment(currentKeyName + IdSuffix, IgnoreCase);
								if (PathAliases.ContainsKey(keyColumnPath))
								{
									dxo.L(keyColumnPath, (string) PathAliases.M(keyColumnPath), StringUtil.cd(valueCounts[0]));
								}
								else
								{
									dxo.L(keyColumnPath, currentKeyName + IdSuffix, StringUtil.cd(valueCounts[0]));
								}
							}
							valueCounts[1]++;
							idPath = parentPath + "/" + PathBuilder.EscapeSegment(IdSuffix, IgnoreCase);
							if (PathAliases.ContainsKey(idPath))
							{
								alias = (string) PathAliases.M(idPath);
								dxo.L(idPath, alias, StringUtil.cd(valueCounts[1]));
								if (outerFieldIndex < 0 && dxo.f().ContainsKey(alias))
								{
									outerFieldIndex = (int) dxo.f().M(alias);
								}
							}
							else
							{
								dxo.L(idPath, IdSuffix, StringUtil.cd(valueCounts[1]));
								if (outerFieldIndex < 0 && dxo.f().ContainsKey(IdSuffix))
								{
									outerFieldIndex = (int) dxo.f().M(IdSuffix);
								}
							}
						}
					}
				}
			}
			else if (ContainerState == 1)
			{
				// Each distinct dxo.h() gets the next free slot and a generated column name; under
				// nested elements, a name that clashes with an earlier slot is rebuilt with
				// KeyNameFormatter.d.
				if (!(scopeIndexes.ContainsKey(dxo.h())))
				{
					slot = scopeIndexes.GetCount();
					if (slot >= valueCounts.Length)
					{
						GrowCounters();
					}
					scopeIndexes.Swap(dxo.h(), slot);
					valueCounts[slot] = 0;
					this.fragmentNames[slot] = KeyNameFormatter.O(dxo.h(), fragmentDelimiter, HasNestedElements) + fragmentDelimiter + IdSuffix;
					if (HasNestedElements)
					{
						for (previous = slot - 1; previous >= 0; previous--)
						{
							if (this.fragmentNames[slot].Equals(this.fragmentNames[previous]))
							{
								this.fragmentNames[slot] = KeyNameFormatter.d(dxo.h(), fragmentDelimiter, HasNestedElements, true) + fragmentDelimiter + IdSuffix;
								break;
							}
						}
					}
				}
				else
				{
					slot = scopeIndexes.GetItem(dxo.h());
				}
				// The counter is incremented before it is written, so the first record of a scope
				// gets the counter value 1.
				valueCounts[slot]++;
				if (HasNestedElements && NestedElements.Contains(dxo.h()))
				{
					idPath = dxo.h() + "/" + IdSuffix;
				}
				else
				{
					CurrentPath2.AppendSegment(IdSuffix);
					idPath = CurrentPath2.ToString();
					CurrentPath2.RestoreLevel();
				}
				if (PathAliases.ContainsKey(idPath))
				{
					dxo.L(idPath, (string) PathAliases.M(idPath), StringUtil.cd(valueCounts[slot]));
				}
				else
				{
					dxo.L(idPath, this.fragmentNames[slot], StringUtil.cd(valueCounts[slot]));
				}
			}
		}

		/// <summary>
		/// Doubles both arrays, for example from 12 to 24 slots, and copies each used slot. It is
		/// called only when the new slot equals the array length, so every old entry is kept.
		/// </summary>
		private void GrowCounters()
		{
			int size = valueCounts.Length * 2;
			int[] counts = new int[size];
			string[] names = new string[size];
			for (int index = 0; index < scopeIndexes.GetCount(); index++)
			{
				counts[index] = valueCounts[index];
				names[index] = this.fragmentNames[index];
			}
			valueCounts = counts;
			this.fragmentNames = names;
		}
	}
}

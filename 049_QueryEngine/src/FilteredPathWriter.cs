/*
 * Tracks alias paths that open a JSON array or object by pushing a frame for each onto a nesting
 * stack, and collects key/value pairs into the open frames until the container closes.
 * SetPathAliases copies every alias key into pendingPaths and turns tracking on. StoreValue
 * removes each path from that set as a value is stored under it, and stops tracking once the set
 * is empty. HandleStart pushes frames, HandleValue remembers the last value while a frame is open,
 * and HandleEnd adds pairs on key ends and hands off or pops the top frame on "]" or "}".
 * HandleValue, HandleStart and HandleEnd return at once when LastError is set, and store any
 * caught exception there.
 */
using System;

namespace QueryEngine
{
	internal class FilteredPathWriter : PathTrackingWriter
	{
		/// <summary>
		/// A flag that lets an open frame be pushed even when no scope is active. </summary>
		private bool indexWritten = false;

		/// <summary>
		/// A flag that keeps matched paths in the pending set. </summary>
		private bool keepPending = false;

		/// <summary>
		/// A flag that indicates that nesting frames are being tracked. </summary>
		private bool isTracking = false;

		/// <summary>
		/// A flag that indicates that the frame on top of the stack belongs to the page key. </summary>
		private bool positionFramePending = false;

		/// <summary>
		/// The alias paths that have not been seen yet. </summary>
		private HeaderCollection pendingPaths = null;

		/// <summary>
		/// The nesting frames that are open. </summary>
		private ScopeStack nestingStack = new ScopeStack();

		/// <summary>
		/// The last value seen while a frame is open. </summary>
		private string currentKeyName = null;

		/// <summary>
		/// A flag that is used to indicate when an empty key has been added to the open frames since the last end. </summary>
		internal bool IsKeyPending = false;

		public FilteredPathWriter(RequestContext2 context) : base(context)
		{
		}

		public override void SetPathAliases(HeaderCollection aliases)
		{
			base.SetPathAliases(aliases);
			AttributeEnumerator keys;
			if (HasPathAliases)
			{
				// Only the alias keys matter here: StoreValue checks and removes them, and the
				// stored values are never read.
				pendingPaths = new HeaderCollection(PathAliases.M());
				keys = PathAliases.t();
				while (keys.UK())
				{
					pendingPaths.C((string) keys.UH(), "");
				}
				this.isTracking = true;
			}
			else
			{
				this.isTracking = false;
			}
		}

		public override void HandleValue(string value)
		{
			if (LastError != null)
			{
				return;
			}
			// The value is remembered only while a frame is open; HandleEnd clears it in its
			// finally block, so it lives only until the next end.
			base.HandleValue(value);
			try
			{
				if (!(nestingStack.IsEmpty()))
				{
					currentKeyName = value;
				}
			}
			catch (System.Exception ex)
			{
				LastError = ex;
			}
		}

		public override void HandleStart(string name)
		{
			string trackerPath, key, currentPath, shadowPath;
			if (LastError != null)
			{
				return;
			}
			base.HandleStart(name);
			name = ResolveName(name);
			trackerPath = PathTracker.ToString();
			// Before a page is requested, a container start whose tracker path equals LastKey
			// opens a page-key frame; positionFramePending makes the matching close store the
			// frame text as PageKey instead of handing it to dxo.L.
			if (!(PageRequested) && !StringUtil.yv(LastKey) && (base.IsArrayStart || IsObjectStart) && PathBuilder.EqualChars(LastKey, trackerPath))
			{
				nestingStack.Push(trackerPath);
				this.isTracking = true;
				this.positionFramePending = true;
			}
			else
			{
				// Otherwise, frames are considered only when dxo.a() holds or indexWritten is set.
				if (!(dxo.a()) && !indexWritten)
				{
					return;
				}
				// An array start at exactly the depth of dxo.h() is skipped unless
				// JsonParser.IsOpenBracketAt finds a bracket just before the parser position.
				if (base.IsArrayStart && PathTracker.GetLength() == dxo.h().Length && !JsonParser.IsOpenBracketAt(Parser, Parser.g() - 1))
				{
					return;
				}
			}
			try
			{
				if (this.isTracking)
				{
					if (base.IsArrayStart || IsObjectStart)
					{
						key = PathTracker.ToString();
						if (PathAliases.ContainsKey(key))
						{
							// The StartsWith check keeps re-entry into the same container from
							// stacking a duplicate frame; clearing pendingPaths stops StoreValue's
							// pending bookkeeping once any frame has opened.
							if (nestingStack.IsEmpty() || !nestingStack.TopName().StartsWith(key))
							{
								nestingStack.Push(key);
								pendingPaths = null;
							}
						}
						else
						{
							// With no exact alias, a wildcard alias (key + "/" + WildcardEscape)
							// is tried, but only when the stack is empty, on an object start or on
							// an array that opens right before.
							if (nestingStack.IsEmpty() && (IsObjectStart || JsonParser.IsOpenBracketAt(Parser, Parser.g() - 1)) && PathAliases.ContainsKey(key + "/" + JsonParser.WildcardEscape))
							{
								key = key + "/" + JsonParser.WildcardEscape;
								nestingStack.Push(key);
								pendingPaths = null;
							}
						}
						if (HasIndexedSegment)
						{
							currentPath = CurrentPath2.ToString();
							if (PathAliases.ContainsKey(currentPath))
							{
								if (nestingStack.IsEmpty() || !PathBuilder.EqualChars(nestingStack.TopName(), currentPath))
								{
									nestingStack.Push(currentPath);
									pendingPaths = null;
								}
							}
							shadowPath = ShadowPath.ToString();
							if (PathAliases.ContainsKey(shadowPath))
							{
								if (nestingStack.IsEmpty() || !PathBuilder.EqualChars(nestingStack.TopName(), shadowPath))
								{
									nestingStack.Push(shadowPath);
									pendingPaths = null;
								}
							}
						}
					}
					// Each open frame takes the segment found two tokens back: arrays replace the
					// frame names with it, and objects append it.
					if (!(nestingStack.IsEmpty()))
					{
						if (base.IsArrayStart)
						{
							nestingStack.SetAllNames(GetPathSegment(Parser.g() - 2, null));
						}
						else if (IsObjectStart)
						{
							nestingStack.AppendAll(GetPathSegment(Parser.g() - 2, null));
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				LastError = ex;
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
				if (!(nestingStack.IsEmpty()))
				{
					if (resolved.Equals("]"))
					{
						// "]" closes every frame; the top frame is handed on and popped only if it
						// holds a value, which also clears PendingContainer. "}" resets the frames
						// instead and leaves PendingContainer alone.
						nestingStack.CloseAll();
						if (nestingStack.TopHasValue())
						{
							if (this.positionFramePending && PathBuilder.EqualChars(LastKey, nestingStack.TopName()))
							{
								PageKey = nestingStack.TopText();
								this.positionFramePending = false;
							}
							else
							{
								dxo.L(nestingStack.TopName(), (string) PathAliases.M(nestingStack.TopName()), nestingStack.TopText());
							}
							nestingStack.Pop();
							this.PendingContainer = false;
						}
					}
					else if (resolved.Equals("}"))
					{
						nestingStack.ResetAll();
						if (nestingStack.TopHasValue())
						{
							if (this.positionFramePending && PathBuilder.EqualChars(LastKey, nestingStack.TopName()))
							{
								PageKey = nestingStack.TopText();
								this.positionFramePending = false;
							}
							else
							{
								dxo.L(nestingStack.TopName(), (string) PathAliases.M(nestingStack.TopName()), nestingStack.TopText());
							}
							nestingStack.Pop();
						}
					}
					else
					{
						// Any other end is a key end: the pair of key name and last value goes
						// into every frame, but only while the top frame has no value yet.
						if (StringUtil.yv(resolved) || (Parser.S() != 0 && Parser.S() != 1))
						{
							if (!(nestingStack.TopHasValue()))
							{
								nestingStack.AddPairAll(resolved, currentKeyName);
								// IsKeyPending stays set only for the base.HandleEnd call below,
								// so StoreValue sees it only during that call.
								this.IsKeyPending = true;
							}
						}
					}
				}
				base.HandleEnd(name);
			}
			catch (System.Exception ex)
			{
				LastError = ex;
			}
			finally
			{
				// Runs after every end, even a failed one, so no value or pending flag leaks into
				// the next key.
				currentKeyName = null;
				this.IsKeyPending = false;
			}
		}

		protected internal override void StoreValue(string value)
		{
			int index;
			string indexedPath, shadowIndexedPath, trackerPath, currentPath, shadowPath;
			// While a key is pending and StringUtil.yv(value) holds, only the indexed paths are
			// matched and base.StoreValue is skipped; each index is appended and then removed
			// again with RestoreLevel, so both paths end unchanged.
			if (this.IsKeyPending && StringUtil.yv(value))
			{
				if (EndsWithIndex)
				{
					index = Parser.g() - 1;
					CurrentPath2.AppendIndex(Parser.C(index));
					indexedPath = CurrentPath2.ToString();
					CurrentPath2.RestoreLevel();
					if (PathAliases.ContainsKey(indexedPath))
					{
						dxo.L(indexedPath, (string) PathAliases.M(indexedPath), CurrentValue);
					}
					index = Parser.g() - 1;
					ShadowPath.AppendIndex(Parser.C(index));
					shadowIndexedPath = ShadowPath.ToString();
					ShadowPath.RestoreLevel();
					if (PathAliases.ContainsKey(shadowIndexedPath))
					{
						dxo.L(shadowIndexedPath, (string) PathAliases.M(shadowIndexedPath), CurrentValue);
					}
				}
			}
			else
			{
				// Unless keepPending is set, every path a value is stored under is removed from
				// the pending set before storing.
				if (!(keepPending) && this.isTracking && pendingPaths != null && pendingPaths.M() > 0)
				{
					trackerPath = PathTracker.ToString();
					if (pendingPaths.ContainsKey(trackerPath))
					{
						pendingPaths.Remove(trackerPath);
					}
					if (HasIndexedSegment)
					{
						currentPath = CurrentPath2.ToString();
						if (pendingPaths.ContainsKey(currentPath))
						{
							pendingPaths.Remove(currentPath);
						}
						shadowPath = ShadowPath.ToString();
						if (pendingPaths.ContainsKey(shadowPath))
						{
							pendingPaths.Remove(shadowPath);
						}
					}
					// For example, with aliases "/a" and "/b", storing under "/a" leaves one
					// pending path, and storing under "/b" empties the set and switches tracking
					// off for later starts.
					if (pendingPaths.M() == 0)
					{
						pendingPaths = null;
						this.isTracking = false;
					}
				}
				base.StoreValue(value);
			}
		}
	}
}

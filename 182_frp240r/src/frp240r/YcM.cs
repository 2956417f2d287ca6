namespace frp240r
{
	internal sealed class YcM : YKz
	{
		public bool eqq;
		/// <summary>
		/// Paths and ids are kept as two parallel lists: every add and remove touches both at the
		/// same index, so the id for cachedPaths entry i is cachedIds entry i.
		/// </summary>
		private VXP cachedIds = new VXP();
		private VXP cachedPaths = new VXP();
		public YcM(object connection, object options) : base(connection, options)
		{
			eqq = false;
		}
		private void ResetCache()
		{
			// Clears both lists and reseeds the root, so "/" always has an entry after a reset.
			cachedPaths.d();
			cachedIds.d();
			cachedPaths.Y("/");
			cachedIds.Y("d:0");
		}
		private void AddToCache(string path, string id)
		{
			// A path already present keeps its first id; a later id for the same path is dropped.
			bool known = cachedPaths.V(path) >= 0;
			if (!known)
			{
				cachedPaths.Y(path);
				cachedIds.Y(id);
			}
		}
		private void RemoveFromCache(string path, bool withChildren)
		{
			uMP entry;
			int index, found;
			bool check = !withChildren;
			if (!check)
			{
				entry = new uMP();
				// With withChildren, every cached path for which rlN matches path is dropped, not
				// only the exact entry.
				for (index = 0; index < cachedPaths.O(); index++)
				{
					entry.rlX(cachedPaths.R(index));
					check = !entry.rlN(path);
					if (!check)
					{
						cachedPaths.d(index);
						cachedIds.d(index);
						// Stepping back makes the next pass re-read this index, which after the
						// removal holds the following entry; without it, that entry would be
						// skipped.
						index--;
					}
				}
			}
			else
			{
				found = cachedPaths.V(path);
				check = found <= -1;
				if (!check)
				{
					cachedPaths.d(found);
					cachedIds.d(found);
				}
			}
		}
		private void LookupCache(string path, uMP id)
		{
			int index;
			// When R reports zero for path, the lookup falls back to the root entry.
			bool check = !(((YHP)this).R(path) == 0);
			if (!check)
			{
				path = "/";
			}
			index = cachedPaths.V(path);
			check = index <= -1;
			if (!check)
			{
				// On a miss, id is left as the caller passed it, so callers test id.g()
				// afterwards.
				id.rlX(cachedIds.R(index));
			}
		}
		private void ResolveId(string path, uMP id, bool reset)
		{
			uMP parent, name, childPath;
			bool found;
			int index;
			YMJ item;
			uMP message;
			// The cache is reseeded when reset is requested or when it is empty, so a lookup
			// always has at least the root to start from.
			bool check = !reset && cachedPaths.O() != 0;
			if (!check)
			{
				ResetCache();
			}
			LookupCache(path, id);
			check = !(id.g() == 0);
			if (!check)
			{
				parent = new uMP();
				name = new uMP();
				childPath = new uMP();
				YHF.lU(path, parent, name, false);
				// Resolves the parent first through the same method, so each ancestor is listed
				// and cached before its child is searched for.
				this.ResolveId(parent.t(), id, false);
				check = id.g() <= 0;
				if (!check)
				{
					found = false;
					// Pages through the parent's listing: each pass loads items with k, caches
					// every child path it sees, and stops on a match or when R(u()) is no longer
					// positive.
					do
					{
						k(id.t());
						for (index = 0; index < t().Count; index++)
						{
							item = (YMJ)t()[index];
							childPath.rlX(parent.t());
							childPath.rlC('/');
							childPath.rlG(item.z());
							this.AddToCache(childPath.t(), item.g());
							check = !childPath.rlo(path);
							if (!check)
							{
								id.rlX(item.g());
								found = true;
								break;
							}
						}
						check = !found && ((YHP)this).R(u()) > 0;
					}
					while (check);
					check = found;
					if (!check)
					{
						// No listing page held the name, so id is reset before the 604 error is
						// thrown.
						id.x();
						message = new uMP();
						message.rlX("File not found: ");
						message.rlG(path);
						throw new uXP(604, message.t());
					}
				}
			}
		}
		public void f(string path)
		{
			uMP id = new uMP();
			this.ResolveId(path, id, false);
			bool missing = id.g() <= 0;
			if (!missing)
			{
				g(id.t());
				// Only the exact path is dropped from the cache here; compare a, which also drops
				// descendants.
				RemoveFromCache(path, false);
			}
		}
		public void R(string path)
		{
			uMP id = new uMP();
			this.ResolveId(path, id, false);
			bool missing = id.g() <= 0;
			if (!missing)
			{
				I(id.t());
			}
		}
		public bool W(string path)
		{
			uMP id = new uMP();
			bool exists;
			try
			{
				this.ResolveId(path, id, false);
			}
			catch (uXP error)
			{
				// The resolution error is swallowed only when jw() reports a "404" or "200" value;
				// W then returns false because id was left unset.
				bool ignorable = ((YHP)this).R(jw()) != 0 && (I(yP(jw()), "404") == 0 || I(yP(jw()), "200") == 0);
				if (!ignorable)
				{
					throw error;
				}
			}
			exists = id.g() > 0;
			return exists;
		}
		public void t(string path)
		{
			uMP id = new uMP();
			try
			{
				eqq = true;
				this.ResolveId(path, id, false);
			}
			finally
			{
				// Cleared in finally so eqq does not stay true when ResolveId throws.
				eqq = false;
			}
			bool check = id.g() <= 0;
			if (!check)
			{
				do
				{
					k(id.t());
					check = ((YHP)this).R(u()) > 0;
				}
				while (check);
			}
		}
		public void f(string path, string name)
		{
			uMP parentId = new uMP();
			this.ResolveId(path, parentId, false);
			string response;
			YMJ item;
			uMP childPath;
			bool missing = parentId.g() <= 0;
			if (!missing)
			{
				item = new YMJ();
				childPath = new uMP();
				response = base.R(name, parentId.t());
				u(response, item);
				childPath.rlX(path);
				childPath.rlC('/');
				// The cached child path uses the name from the response item, not the name
				// argument.
				childPath.rlG(item.z());
				this.AddToCache(childPath.t(), item.g());
			}
		}
		public void a(string path)
		{
			uMP id = new uMP();
			this.ResolveId(path, id, false);
			bool missing = id.g() <= 0;
			if (!missing)
			{
				g(id.t());
				RemoveFromCache(path, true);
			}
		}
		public void B(string path, string newName)
		{
			uMP id = new uMP();
			this.ResolveId(path, id, false);
			YMJ item;
			uMP parent, name;
			bool missing = id.g() <= 0;
			if (!missing)
			{
				item = new YMJ();
				parent = new uMP();
				name = new uMP();
				u(id.t(), item);
				item.iR(newName);
				t().Clear();
				t().Add(item);
				Y(item.g());
				// The old path is dropped and the path built from the item's new name is cached
				// with the same id.
				RemoveFromCache(path, false);
				YHF.lU(path, parent, name, false);
				parent.rlC('/');
				parent.rlG(item.z());
				this.AddToCache(parent.t(), item.g());
			}
		}
		public void R(string path, string name)
		{
			uMP parentId = new uMP();
			this.ResolveId(path, parentId, false);
			string newId;
			uMP childPath;
			bool missing = parentId.g() <= 0;
			if (!missing)
			{
				childPath = new uMP();
				newId = t(name, parentId.t());
				childPath.rlX(path);
				// Unlike f, this caches the path built from the name argument together with the id
				// returned by t.
				childPath.rlG("/");
				childPath.rlG(name);
				this.AddToCache(childPath.t(), newId);
			}
		}
		public void P(string path)
		{
			uMP id = new uMP();
			this.ResolveId(path, id, false);
			YMJ item;
			bool missing = id.g() <= 0;
			if (!missing)
			{
				item = new YMJ();
				u(id.t(), item);
				t().Clear();
				t().Add(item);
				Y(id.t());
			}
		}
		public void s(string source, string target)
		{
			uMP sourceId = new uMP();
			uMP targetParentId = new uMP();
			this.ResolveId(source, sourceId, false);
			uMP targetParent, targetName;
			bool missing = sourceId.g() <= 0;
			if (!missing)
			{
				targetParent = new uMP();
				targetName = new uMP();
				YHF.lU(target, targetParent, targetName, false);
				// formatted is the same object as targetParent, so whatever O writes there is the
				// value resolved on the next line.
				uMP formatted = targetParent;
				string format = "/%s";
				object[] args = new object[1];
				args[0] = targetParent.t();
				formatted.O(format, args);
				this.ResolveId(targetParent.t(), targetParentId, false);
				R(sourceId.t(), targetParentId.t(), targetName.t());
				// The source path and everything cached under it are dropped; the target path is
				// not added and is resolved later on demand.
				RemoveFromCache(source, true);
			}
		}
	}
}

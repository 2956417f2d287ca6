/*
 * Wraps another SMQ and forwards every call to it, except that Fu on a folder item (item.l()) also
 * deals with the folder's contents. With includeFolders true, the default of the two-argument
 * constructor, DeleteTree removes the whole tree depth-first. With includeFolders false,
 * DeleteFiles removes only files at any depth below the folder and keeps the folder unless it was
 * already empty. Both list children through inner.Fv after temporarily overriding the shared
 * listing settings in config, and they restore those settings in a finally block.
 */
using System;
namespace rxo220u
{

	internal sealed class StV : SMQ, IX
	{

		public StV(SMQ inner, Seh config) : this(inner, config, true)
		{
		}

		public StV(SMQ inner, Seh config, bool includeFolders)
		{
			this.inner = inner;
			this.config = config;
			this.includeFolders = includeFolders;
		}

		private readonly SMQ inner;

		private readonly Seh config;

		private readonly bool includeFolders;

		public void Fr(SeS item)
		{
			this.inner.Fr(item);
		}

		public SIl Fv(SeS item)
		{
			return this.inner.Fv(item);
		}

		public void Bk()
		{
			this.inner.Bk();
		}

		public bool Fu(SeS item)
		{
			bool result;
			if (item.l())
			{
				if (this.includeFolders)
				{
					result = this.DeleteTree(item);
				}
				else
				{
					result = this.DeleteFiles(item);
				}
			}
			else
			{
				result = this.inner.Fu(item);
			}
			return result;
		}

		private bool DeleteTree(SeS folder)
		{
			bool result;
			try
			{
				bool flag;

				bool flag2;

				int num;

				string text;

				string text2;
				
				// flag records whether every subfolder was removed; it starts true so a folder
				// without subfolders is deleted directly.
				flag = true;
				flag2 = pO.QH(this.config.K("IncludeSubdirectories"), false);
				num = pO.Qw(this.config.K("DirectoryRetrievalDepth"), -1);
				text = this.config.K("IncludeFiles");
				text2 = this.config.K("ExcludeFiles");
				SIl children;
				try
				{
					// Forces a listing of immediate children with every name included, so the
					// recursion below controls the walk. The restored values are the parsed
					// settings turned back into text, so the boolean returns as "True" or "False".
					this.config.b("DirectoryRetrievalDepth", "0");
					this.config.b("IncludeSubdirectories", "false");
					this.config.b("IncludeFiles", "*");
					this.config.b("ExcludeFiles", "");
					children = this.inner.Fv(folder);
				}
				finally
				{
					this.config.b("IncludeSubdirectories", string.Concat(flag2));
					this.config.b("DirectoryRetrievalDepth", string.Concat(num));
					this.config.b("IncludeFiles", text);
					this.config.b("ExcludeFiles", text2);
				}
				if (children != null)
				{
					cue<SeS> enumerator = children.U();
					try
					{
						while (enumerator.MoveNext())
						{
							SeS child = enumerator.Current;
							if (child.j())
							{
								// File deletions are not checked; only subfolder results feed
								// flag.
								this.inner.Fu(child);
							}
							else
							{
								// Because && short-circuits, once a subfolder fails the later
								// subfolders are not visited, though the files in this folder are
								// still deleted.
								flag = (flag && this.DeleteTree(child));
							}
						}
					}
					finally
					{
						IDisposable disposable = enumerator as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
				// The folder itself is deleted only if all of its subfolders were removed.
				result = (flag && this.inner.Fu(folder));
			}
			catch (Exception e)
			{
				// Any exception is logged and reported as false instead of being thrown.
				Sen.E(this.config.R(), e);
				result = false;
			}
			return result;
		}

		private bool DeleteFiles(SeS folder)
		{
			bool result;
			try
			{
				bool flag;
				int num;
				string text;
				string text2;
				
				flag = pO.QH(this.config.K("IncludeSubdirectories"), false);
				num = pO.Qw(this.config.K("DirectoryRetrievalDepth"), -1);
				text = this.config.K("IncludeFiles");
				text2 = this.config.K("ExcludeFiles");
				SIl children;
				try
				{
					// Requests an unlimited-depth recursive listing; these two settings go through
					// config.j().NI rather than config.b.
					this.config.j().NI("DirectoryRetrievalDepth", "-1");
					this.config.j().NI("IncludeSubdirectories", "true");
					this.config.b("IncludeFiles", "*");
					this.config.b("ExcludeFiles", "");
					children = this.inner.Fv(folder);
				}
				finally
				{
					this.config.j().NI("IncludeSubdirectories", string.Concat(flag));
					this.config.j().NI("DirectoryRetrievalDepth", string.Concat(num));
					this.config.b("IncludeFiles", text);
					this.config.b("ExcludeFiles", text2);
				}
				if (children != null)
				{
					// An empty folder has no files to remove, so the folder itself is deleted
					// instead.
					if (children.oc() == 0)
					{
						result = this.inner.Fu(folder);
						return result;
					}
					cue<SeS> enumerator = children.U();
					try
					{
						while (enumerator.MoveNext())
						{
							SeS child = enumerator.Current;
							// Folders in the listing are skipped; the first file that fails to
							// delete stops the loop and returns false.
							if (child.j() && !this.inner.Fu(child))
							{
								result = false;
								return result;
							}
						}
					}
					finally
					{
						IDisposable disposable = enumerator as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
				// This point is also reached when the listing is null, and the folder is kept in
				// that case.
				result = true;
			}
			catch (Exception e)
			{
				Sen.E(this.config.R(), e);
				result = false;
			}
			return result;
		}

		public void NP(SeS source, SeS target)
		{
			this.inner.NP(source, target);
		}

		public void NQ(SeS source, SeS target)
		{
			this.inner.NQ(source, target);
		}

		public void Ng(SeS target, cIZ content)
		{
			this.inner.Ng(target, content);
		}

		public void yI()
		{
			this.inner.yI();
		}
	}
}

/*
 * Implements a cache element inside a script that keeps the script's output in a file or under a
 * key. The constructor validates the attributes. Hl runs first and compares file times to decide
 * whether the cached copy is fresh. On a hit it replays that copy and sets servedFromCache; on a
 * miss it may tee the response into an LVr buffer. Afterwards F writes the produced items to the
 * cache file, and c commits the teed bytes if no error occurred.
 */
using System;
namespace dxo150O
{
	internal sealed class LVD : Lxs
	{
		private Lkm element;

		private LVL cacheStream = null;

		private string priority = "default";

		/// <summary>
		/// Lifetime in minutes; -1 means no duration was given, which a file cache accepts only
		/// when a dependency is set.
		/// </summary>
		internal long o = -1L;

		private LfN fileExpr = null;

		private LfN dependencyExpr = null;

		private LfN keyExpr = null;

		private LfN updateExpr = null;

		private string cacheFile = null;

		private string tableName = null;

		private string cacheKey = null;

		/// <summary>
		/// True replays cached content as parsed data. Hl clears it for .rst or .aspx scripts that
		/// have a response stream, which switches to raw byte copying and tee writing.
		/// </summary>
		public bool M = true;

		private bool servedFromCache = false;

		/// <summary>
		/// 0 stores items as a feed through LfJ; 1 stores them in a SQLite table through LGG, using
		/// tableName.
		/// </summary>
		private int format = 0;

		public LVD(Lkm node)
		{
			element = node;
			LOq.R(element.w());
			if (!element.w().J().Equals("script"))
			{
				throw new LVE("rsb:cache", "Only results of a script can be cached, rsb:cache cannot be a child of " + element.w().b() + ".", element);
			}
			LGU attributes = element.cbb.b();
			while (attributes.He())
			{
				Lkk attribute = (Lkk)attributes.HX();
				string text = attribute.O();
				string text2 = attribute.g();
				if (text.Equals("duration"))
				{
					try
					{
						o = int.Parse(text2);
					}
					catch (Exception)
					{
						throw new LVE("rsb:cache", "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + text2 + "' does not represent minutes.", element);
					}
				}
				else if (text.Equals("file"))
				{
					fileExpr = new LfN(text2, element);
				}
				else if (text.Equals("key"))
				{
					keyExpr = new LfN(text2, element);
				}
				else if (text.Equals("update"))
				{
					updateExpr = new LfN(text2, element);
				}
				else if (text.Equals("priority"))
				{
					text2 = text2.ToLower();
					if (!text2.Equals("low") && !text2.Equals("belownormal") && !text2.Equals("normal") && !text2.Equals("abovenormal") && !text2.Equals("high") && !text2.Equals("notremoveable") && !text2.Equals("notremovable"))
					{
						throw new LVE("rsb:cache", "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", element);
					}
					priority = text2;
				}
				else if (text.Equals("dependency"))
				{
					dependencyExpr = new LfN(text2, element);
				}
				else if (text.Equals("format"))
				{
					text2 = text2.ToLower();
					if (text2.Equals("rss"))
					{
						format = 0;
					}
					else
					{
						if (!text2.Equals("sqlite"))
						{
							throw new LVE("rsb:cache", "Format must be one of the following: Rss, Sqlite.", element);
						}
						format = 1;
					}
				}
				else
				{
					if (!text.Equals("table"))
					{
						throw new LVE("rsb:cache", "Unknown attribute " + text + ".", element);
					}
					tableName = text2;
				}
			}
			if (o == -1 && dependencyExpr == null && fileExpr != null)
			{
				throw new LVE("rsb:cache", "The 'duration' (in minutes) or dependency must be specified to use the file cache.", element);
			}
			if (fileExpr == null && keyExpr == null)
			{
				throw new LVE("rsb:cache", "Either a file or a key must be specified to cache contents.", element);
			}
		}

		/// <summary>
		/// Runs after the script and writes its items to the cache file, unless the content came
		/// from the cache or no target was resolved. A key-only cache leaves cacheFile null, so
		/// nothing is written here, and write failures are swallowed.
		/// </summary>
		public void F(LOW context, LGY items)
		{
			if (servedFromCache || (cacheFile == null && cacheKey == null))
			{
				return;
			}
			try
			{
				if (cacheFile != null)
				{
					if (format == 1)
					{
						LGG.F(context, items, cacheFile, tableName);
					}
					else
					{
						LfJ.R(context, items, cacheFile);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public void Hl(LOW context)
		{
			string fileName = null;
			if (element.m.ccg != null && (element.m.ccg.EndsWith(".rst") || element.m.ccg.EndsWith(".aspx")) && context.lW() != null)
			{
				M = false;
			}
			// A key cache only records the key, prefixed with LDC.V(), and skips every file check.
			if (keyExpr != null)
			{
				cacheKey = LDC.V() + "_" + keyExpr.d(context);
				return;
			}
			bool forceUpdate = false;
			if (updateExpr != null)
			{
				string text = updateExpr.d(context);
				if (LNG.b(text, "true"))
				{
					forceUpdate = true;
				}
			}
			fileName = fileExpr.d(context);
			cacheFile = LDC.U(context, fileName);
			LDA fileService = (LDA)context.E("file.service");
			long current = 0L;
			long expiry = 0L;
			bool cacheExists = false;
			long lastModified = 0L;
			long dependencyModified = 0L;
			// When update evaluates to true, cacheExists stays false, so the copy is rebuilt; a
			// failed time lookup also counts as no cache.
			if (!forceUpdate)
			{
				try
				{
					lastModified = fileService.HK(cacheFile);
					cacheExists = true;
				}
				catch (Exception)
				{
				}
			}
			// With dependencies, the cache is fresh while the newest dependency is older than the
			// cache file.
			if (cacheExists && dependencyExpr != null)
			{
				string dependencies = dependencyExpr.d(context);
				if (dependencies.Equals(""))
				{
					throw new CodedException("rsb:cache", "The dependency list should not be empty.");
				}
				dependencyModified = GetDependenciesModified(dependencies, fileService);
				current = dependencyModified;
				expiry = lastModified;
			}
			else
			{
				// Example: duration 10 and a file modified at T give an expiry of T + 600000 ms,
				// and the cache stays fresh while LGW.O() is below that.
				current = LGW.O();
				expiry = lastModified + o * 60 * 1000;
			}
			LGm script = new LGm(element.m.ccg);
			// The cache must also be newer than what LGm reports for the script path.
			if (cacheExists && current < expiry && script.x() < lastModified)
			{
				if (IsCacheUsable(context, fileName, lastModified))
				{
					if (M)
					{
						if (format == 1)
						{
							LoadSqliteCache(context);
						}
						else
						{
							ReplayFeed(context, fileService);
						}
					}
					else
					{
						CopyToResponse(context, fileService);
					}
				}
				else
				{
					servedFromCache = true;
				}
				return;
			}
			// In parsed mode a miss leaves the writing to F, so no tee is created.
			if (M)
			{
				return;
			}
			try
			{
				// Script output now reaches both the response and the LVr buffer, and c later
				// closes the buffer side, which writes the file. If opening fails, the error is
				// logged and the output goes only to the response.
				LVr cacheWriter = new LVr(cacheFile, context);
				LVL tee = (cacheStream = new LVL(context.lW(), cacheWriter, context));
				context.VN(tee);
			}
			catch (Exception ex)
			{
				context.bkh.M("Could not open the cache file " + cacheFile + ".", ex);
			}
		}

		/// <summary>
		/// Returns the larger of latest and the modification time of path. A directory adds only
		/// its direct entries, since they are checked with recurse false, so nested directories
		/// contribute nothing.
		/// </summary>
		private long GetLatestModified(string path, LDs fileSystem, long latest, bool recurse)
		{
			long result = latest;
			string text = fileSystem.KS(path, "");
			if (text.Equals("file"))
			{
				long modified = fileSystem.HK(path);
				if (modified > result)
				{
					result = modified;
				}
			}
			else if (text.Equals("dir") && recurse)
			{
				LDk[] entries = fileSystem.pG(path, "*", "");
				if (entries != null)
				{
					for (int i = 0; i < entries.Length; i++)
					{
						long modified = GetLatestModified(entries[i].w, fileSystem, result, false);
						if (modified > result)
						{
							result = modified;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Splits the comma list and keeps the newest time, so 100 and 250 give 250. Any failed
		/// lookup aborts with an error naming the path.
		/// </summary>
		private long GetDependenciesModified(string dependencies, LDA fileService)
		{
			long latest = 0L;
			LGY paths = LDC.Z(dependencies, ",");
			for (int i = 0; i < paths.R(); i++)
			{
				string path = (string)paths.c(i);
				try
				{
					long modified = 0L;
					if (fileService is LDs)
					{
						modified = GetLatestModified(path, (LDs)fileService, latest, true);
					}
					else
					{
						modified = fileService.HK(path);
					}
					if (modified > latest)
					{
						latest = modified;
					}
				}
				catch (Exception ex)
				{
					throw new CodedException("rsb:cache", "Could not check the last modified time for the dependency: " + path + ". The error was " + LkV.U(ex));
				}
			}
			return latest;
		}

		/// <summary>
		/// servedFromCache is set only on success, so a failed load lets the script run normally.
		/// </summary>
		private void LoadSqliteCache(LOW context)
		{
			try
			{
				LGG.F(context, cacheFile, tableName);
				servedFromCache = true;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Copies the file in 2048-byte chunks; the loop ends when Hy returns -1 at end of stream.
		/// </summary>
		private void CopyToResponse(LOW context, LDA fileService)
		{
			LxZ stream = null;
			try
			{
				byte[] buffer = new byte[2048];
				stream = (LxZ)fileService.pH(cacheFile, "r", false);
				int count;
				while ((count = stream.Hy(buffer)) != -1)
				{
					context.lW().pC(buffer, 0, count);
				}
				servedFromCache = true;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.Hp();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private void ReplayFeed(LOW context, LDA fileService)
		{
			LxZ stream = null;
			LDi parser = new LDi(context);
			try
			{
				byte[] buffer = new byte[2048];
				stream = (LxZ)fileService.pH(cacheFile, "r", false);
				int count;
				System.IO.MemoryStream all = new System.IO.MemoryStream();
				while ((count = stream.Hy(buffer)) != -1)
				{
					all.Write(buffer, 0, count);
				}
				// Decoded once, so no multibyte character is split at a chunk boundary.
				parser.R(LkD.c(all.ToArray(), 0, (int)all.Length));
				servedFromCache = true;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.Hp();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private bool IsCacheUsable(LOW context, string fileName, long lastModified)
		{
			bool result = true;
			return result;
		}

		public bool O()
		{
			bool result = servedFromCache;
			return result;
		}

		/// <summary>
		/// Closing only the cache side of the tee makes LVr write its buffer to the cache file.
		/// Skipping this when error is set keeps a failed run out of the cache.
		/// </summary>
		public void c(LOW context, Exception error)
		{
			try
			{
				if (cacheStream != null && error == null)
				{
					cacheStream.M();
				}
			}
			catch (Exception ex)
			{
				context.bkh.M("Could not write to the cache.", ex);
			}
		}
	}
}

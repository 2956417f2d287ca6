/*
 * Handles a cache element placed under a script. The constructor validates its attributes, and
 * Execute decides whether a cached copy of the script's results is still fresh, then either
 * replays it or starts capturing new output. Persist or CommitCache later write the fresh results.
 * Freshness comes from a duration in minutes or from the newest modification time of a
 * comma-separated dependency list, each compared with the cache file's own time and the script
 * template's time. Execute sets cachePath, cacheKey, writer and contentCached, which the later
 * calls read, so it must run first; before it, Persist and CommitCache do nothing.
 */
namespace GmailConnector
{
	using System;
	
	internal sealed class CacheDirective : Tag
	{
		private TagNode node;
		
		private CacheWriter writer = null;
		
		private string priority = "default";
		
		/// <summary>
		/// Minutes the cache file stays fresh. -1 means not set, so an explicit duration of -1 is
		/// treated the same as leaving the attribute out.
		/// </summary>
		internal long duration = -1;
		
		private Expression fileExpression = null;
		
		private Expression dependencyExpression = null;
		
		private Expression keyExpression = null;
		
		private Expression updateExpression = null;
		
		private string cachePath = null;
		
		private string tableName = null;
		
		private string cacheKey = null;
		
		/// <summary>
		/// Execute sets this to false for .rst or .aspx scripts that have an output. False selects
		/// the raw copy and CacheWriter paths in Execute; true selects loading through the RSS or
		/// SQLite store.
		/// </summary>
		public bool cacheable = true;
		
		/// <summary>
		/// Set once cached content has been delivered, after which Persist skips writing.
		/// </summary>
		private bool contentCached = false;
		
		/// <summary>
		/// 0 stores results as RSS, which is the default; 1 stores them in a SQLite table named by
		/// the table attribute.
		/// </summary>
		private int format = 0;
		
		public CacheDirective(TagNode node)
		{
			this.node = node;
			Validator.CheckNotNull(this.node.Parent());
			// Only a parent whose local name is script is accepted, so the directive always caches
			// a script's results.
			bool check = this.node.Parent().GetLocalName().Equals("script");
			if (! check) {
				throw new CacheTagException("rsb:cache", "Only results of a " +
				"script can be cached, rsb:cache cannot be a child of " +
				this.node.Parent().GetName() + ".", this.node);
			}
			JsonKeyEnumerator attributes = this.node.Attributes.GetEnumerator();
			try {
				while (attributes.MoveNext()) {
					TagAttribute attribute = ((TagAttribute) attributes.Current());
					string name = attribute.GetName();
					string value = attribute.GetValue();
					check = name.Equals("duration");
					if (check) {
						try {
							// Parsed as an int, so a non-number or a value outside int range
							// becomes the error below.
							this.duration = int.Parse(value);
						} catch (System.Exception) {
							throw new CacheTagException("rsb:cache", "Duration " +
							"is specifed as number of minutes a feed may be cached before it is refreshed, " +
							"'" + value + "' does not represent minutes.", this.node);
						}
					} else {
						check = name.Equals("file");
						if (check) {
							this.fileExpression = new Expression(value, this.node);
						} else {
							check = name.Equals("key");
							if (check) {
								this.keyExpression = new Expression(value, this.node);
							} else {
								check = name.Equals("update");
								if (check) {
									this.updateExpression = new Expression(value, this.node);
								} else {
									check = name.Equals("priority");
									if (check) {
										value = value.ToLower();
										// The value is lowercased first, so case does not matter,
										// and both spellings of notremovable are accepted.
										check = value.Equals("low") || value.Equals("belownormal") || value.Equals("normal") || value.Equals("abovenormal") || value.Equals("high") || value.Equals("notremoveable") || value.Equals("notremovable");
										if (! check) {
											throw new CacheTagException("rsb:cache", "Cache priority must be one " +
											"of the following: Low, BelowNormal, Normal, AboveNormal, " +
											"High, NotRemovable.", this.node);
										}
										this.priority = value;
									} else {
										check = name.Equals("dependency");
										if (check) {
											this.dependencyExpression = new Expression(value, this.node);
										} else {
											check = name.Equals("format");
											if (check) {
												value = value.ToLower();
												check = ! value.Equals("rss");
												if (! check) {
													this.format = 0;
												} else {
													check = ! value.Equals("sqlite");
													if (! check) {
														this.format = 1;
													} else {
														throw new CacheTagException("rsb:cache", "Format must " +
														"be one of the following: Rss, Sqlite.", this.node);
													}
												}
											} else {
												check = name.Equals("table");
												if (check) {
													this.tableName = value;
												} else {
													throw new CacheTagException("rsb:cache", "Unknown attribute " + name + ".", this.node);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			finally {
			}
			// A file cache needs a way to expire. When a file is set, duration or dependency must
			// also be set; a key alone needs neither.
			check = this.duration != -1 || this.dependencyExpression != null || this.fileExpression == null;
			if (! check) {
				throw new CacheTagException("rsb:cache", "The " +
				"'duration' (in minutes) or dependency must be specified to use the file cache.", this.node);
			}
			// Execute relies on this rule: when no key is given, it evaluates the file expression
			// without a null check.
			check = this.fileExpression != null || this.keyExpression != null;
			if (! check) {
				throw new CacheTagException("rsb:cache", "Either a file " +
				"or a key must be specified to cache contents.", this.node);
			}
		} // end of constructor
		
		
		public void Persist(Context context, JsonArray items)
		{
			// Nothing is saved when content was already served from the cache, or when Execute has
			// produced neither a path nor a key. With only a key, cachePath stays null and nothing
			// is written. Save errors are caught here, so a failed save does not reach the caller.
			bool skip = contentCached || cachePath == null && cacheKey == null;
			if (! skip) {
				try {
					skip = cachePath == null;
					if (! skip) {
						skip = ! (format == 1);
						if (! skip) {
							SqliteStore.Save(context, items, cachePath, tableName);
						} else {
							RssStore.Save(context, items, cachePath);
						}
					}
				} catch (System.Exception) {
				}
			}
		} // end of method Persist
		
		
		private void RemoveKeyedEntry(Context context)
		{
		} // end of method RemoveKeyedEntry
		
		
		public void Execute(Context context)
		{
			string file = null;
			bool forceUpdate;
			string update;
			FileService fileService;
			long latest, expires;
			bool exists;
			long modified, dependencyTime;
			System.Exception error;
			string dependencies;
			TemplateFile template;
			bool valid;
			CacheFile cacheFile;
			CacheWriter cacheWriter;
			// This is true unless the script file name ends in .rst or .aspx and an output exists;
			// only that case clears cacheable.
			bool check = this.node.Script.FileName == null || (!this.node.Script.FileName.EndsWith(".rst")
			&& !this.node.Script.FileName.EndsWith(".aspx")) || context.Output() == null;
			if (! check) {
				this.cacheable = false;
			}
			// A key takes precedence, so the file logic below is skipped even if a file is also
			// given. For example, a key evaluating to inbox gives the prefix followed by _inbox.
			check = this.keyExpression == null;
			if (! check) {
				this.cacheKey = CacheUtil.GetPrefix() + "_" + this.keyExpression.Evaluate(context);
				this.RemoveKeyedEntry(context);
			} else {
				forceUpdate = false;
				check = this.updateExpression == null;
				if (! check) {
					update = this.updateExpression.Evaluate(context);
					check = ! StringHelper.EqualsIgnoreCase(update, "true");
					if (! check) {
						forceUpdate = true;
					}
				}
				file = this.fileExpression.Evaluate(context);
				this.cachePath = CacheUtil.ResolvePath(context, file);
				fileService = ((FileService) context.GetService("file.service"));
				latest = 0;
				expires = 0;
				exists = false;
				modified = 0;
				dependencyTime = 0;
				// A forced update skips reading the cache file's time, so exists stays false and
				// the cache is rebuilt.
				check = forceUpdate;
				if (! check) {
					try {
						modified = fileService.GetLastModified(this.cachePath);
						exists = true;
					} catch (System.Exception) {
					}
				}
				// With a dependency list, the cache is stale once any dependency is at least as
				// new as the cache file. Otherwise it expires duration minutes after it was
				// written.
				check = ! exists || this.dependencyExpression == null;
				if (! check) {
					dependencies = this.dependencyExpression.Evaluate(context);
					check = dependencies.Equals("");
					if (! check) {
						dependencyTime = this.GetDependencyTime(dependencies, fileService);
					} else {
						throw new GoogleApiException("rsb:cache", "The " +
						"dependency list should not be empty.");
					}
					latest = dependencyTime;
					expires = modified;
				} else {
					latest = Clock.Now();
					// Example: a duration of 5 and modified of 1,000,000 give expires of
					// 1,300,000, so the cache is stale once Clock.Now() reaches that value. The
					// 60*1000 factor treats the times as milliseconds.
					expires = modified + (this.duration * 60L * 1000L);
				}
				template = new TemplateFile(this.node.Script.FileName);
				// The cache is also stale when the script template was modified at or after the
				// cache file, so editing the script invalidates its cached output.
				check = ! exists || latest >= expires || ! (template.LastModified() < modified);
				if (! check) {
					valid = this.IsCacheValid(context, file, modified);
					check = ! valid;
					if (! check) {
						check = ! this.cacheable;
						if (! check) {
							check = ! (this.format == 1);
							if (! check) {
								this.LoadFromSqlite(context);
							} else {
								this.LoadFromRss(context, fileService);
							}
						} else {
							this.CopyToOutput(context, fileService);
						}
					} else {
						this.contentCached = true;
					}
				} else {
					// On a stale cache, only the non-cacheable path wraps the current output and
					// the cache file in a CacheWriter, which CommitCache later commits. If the
					// file cannot be opened, the error is logged and the script runs without
					// capture.
					check = this.cacheable;
					if (! check) {
						try {
							cacheFile = new CacheFile(this.cachePath, context);
							cacheWriter = new CacheWriter(context.Output(), cacheFile, context);
							this.writer = cacheWriter;
							context.SetOutput(cacheWriter);
						} catch (System.Exception ex) {
							error = ex;
							context.Log.Error("Could not open the cache file " + this.cachePath +
							".", error);
						}
					}
				}
			}
		} // end of method Execute
		
		
		/// <summary>
		/// Returns the larger of latest and the path's modification time. A directory is scanned
		/// only when recurse is true, and its entries are checked with recurse false, so only one
		/// level is read. Subdirectories found there leave the result unchanged, as does any other
		/// entry type.
		/// </summary>
		private long GetLatestModified(string path, DirectoryFileService fileService, long latest, bool recurse)
		{
			long result = latest;
			string type = fileService.GetEntryType(path, "");
			long modified;
			bool check = ! type.Equals("file");
			if (! check) {
				modified = fileService.GetLastModified(path);
				check = modified <= result;
				if (! check) {
					result = modified;
				}
			} else {
				check = ! type.Equals("dir") || ! recurse;
				if (! check) {
					DirectoryEntry[] entries = fileService.ListEntries(path, "*", "");
					check = entries == null;
					if (! check) {
						for (int i = 0; i < entries.Length; i++) {
							modified = this.GetLatestModified(entries[i].Path, fileService, result, false);
							check = modified <= result;
							if (! check) {
								result = modified;
							}
						}
					}
				}
			}
			long value = result;
			return value;
		} // end of method GetLatestModified
		
		
		/// <summary>
		/// Splits the list on commas and returns the newest modification time among the entries, or
		/// 0 if none is later. Example: a.xml at 100 and b.xml at 250 give 250. Any lookup failure
		/// becomes a GoogleApiException that names the dependency.
		/// </summary>
		private long GetDependencyTime(string dependencies, FileService fileService)
		{
			long latest = 0;
			JsonArray list = CacheUtil.Split(dependencies, ",");
			for (int i = 0; i < list.Count(); i++) {
				string dependency = ((string) list.Get(i));
				try {
					long modified = 0;
					bool check = ! (fileService is DirectoryFileService);
					if (! check) {
						modified = this.GetLatestModified(dependency, ((DirectoryFileService) fileService), latest, true);
					} else {
						modified = fileService.GetLastModified(dependency);
					}
					check = modified <= latest;
					if (! check) {
						latest = modified;
					}
				} catch (System.Exception ex) {
					throw new GoogleApiException("rsb:cache", "Could not check the last modified time for the dependency: " +
					dependency + ". The error was " + ErrorFormatter.Format(ex));
				}
			}
			long result = latest;
			return result;
		} // end of method GetDependencyTime
		
		
		/// <summary>
		/// A successful load marks the content as cached; any failure leaves contentCached false.
		/// </summary>
		private void LoadFromSqlite(Context context)
		{
			try {
				SqliteStore.Load(context, this.cachePath, this.tableName);
				this.contentCached = true;
			} catch (System.Exception) {
				// Don't actually care.
			}
		} // end of method LoadFromSqlite
		
		
		private void CopyToOutput(Context context, FileService fileService)
		{
			AttachmentStreamBase stream = null;
			try {
				byte[] buffer = new byte[2048];
				stream = ((AttachmentStreamBase) fileService.OpenStream(this.cachePath, "r", false));
				int read = 0;
				// The loop ends only when Read returns -1. A failure partway through leaves
				// contentCached false, though bytes already written stay in the output.
				while ((read = stream.Read(buffer)) != - 1) {
					context.Output().Write(buffer, 0, read);
				}
				this.contentCached = true;
			} catch (System.Exception) {
				// Don't actually care.
			} finally {
				if (stream != null) {
					try {
						stream.Close();
					} catch (System.Exception ) {
					}
				}
			}
		} // end of method CopyToOutput
		
		
		private void LoadFromRss(Context context, FileService fileService)
		{
			AttachmentStreamBase stream = null;
			HashBuilder builder = new HashBuilder(context);
			try {
				byte[] buffer = new byte[2048];
				stream = ((AttachmentStreamBase) fileService.OpenStream(this.cachePath, "r", false));
				int read = 0;
				System.IO.MemoryStream all = new System.IO.MemoryStream();
				while ((read = stream.Read(buffer)) != - 1) {
					all.Write(buffer, 0, read);
				}
				// The file is read in 2048-byte chunks and decoded once, so no multibyte character is split.
				builder.Append(ByteArrayUtil.ToText(all.ToArray(), 0, (int)all.Length));
				this.contentCached = true;
			} catch (System.Exception) {
				// Don't actually care.
			} finally {
				if (stream != null) {
					try {
						stream.Close();
					} catch (System.Exception ) {
					}
				}
			}
		} // end of method LoadFromRss
		
		
		private bool IsCacheValid(Context context, string file, long modified)
		{
			bool valid = true;
			bool result = valid;
			return result;
		} // end of method IsCacheValid
		
		
		public bool IsContentCached()
		{
			bool result = this.contentCached;
			return result;
		} // end of method IsContentCached
		
		
		/// <summary>
		/// Commits captured output only when Execute opened a writer and the script ran without
		/// error. Commit failures are logged, not thrown.
		/// </summary>
		public void CommitCache(Context context, System.Exception error)
		{
			try {
				bool skip = this.writer == null || error != null;
				if (! skip) {
					this.writer.Commit();
				}
			} catch (System.Exception ex) {
				context.Log.Error("Could not write to the cache.", ex);
			}
		} // end of method CommitCache
	}
}

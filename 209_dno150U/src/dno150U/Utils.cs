/*
 * Caches a script element's output in a file and replays it on later runs. PnA reads the cache
 * settings from its tag when it is built. Ga then decides whether the cache file is fresh: either
 * now is before the cache time plus the duration in minutes, or every dependency is older than the
 * cache, and in both cases the script file must also be older than the cache. A fresh cache is
 * sent to the output or loaded as items, and servedFromCache records this for W and n. When the
 * cache is stale, Ga may register a writer that captures the output, and P flushes it. Pne wraps
 * each item and passes it to a handler.
 */
using System;
using System.Security.Cryptography;
using System.Web;
using System.Management;


namespace dno150U{
  	sealed class PnA : POZ{
		
		private PLs node;

		private Pnb  cacheWriter = null;

		private string priority = "default";

		internal long c = -1;

		private PIw fileExpr = null;

		private PIw dependencyExpr = null;

		private PIw keyExpr = null;
		
		private PIw updateExpr = null;
		
		private string cacheFile = null;
		
		private string tableName = null;
		
		private string cacheKey = null;

	    public Boolean bdl = true;

		private Boolean servedFromCache = false;
		
		private int format = 0;
		
		public PnA (PLs tag) {
			this.node = tag;
			
			Pbm.P(this.node.f());

			// The parent element's j() must be "script", or construction fails.
			if (!this.node.f().j().Equals("script")) {
				throw new Png("rsb:cache", "Only results of a script can be cached, rsb:cache cannot be a child of " + this.node.f().Y() + ".", this.node);
			}

			int count = 0;

			Per attributes = this.node.x.j(); 
			// Every attribute is checked, and an unrecognised name throws, so a misspelled
			// attribute stops the tag from being built.
			while(attributes.Gl()) {
				PLU attribute = (PLU)attributes.GF();
				string name = attribute.n();
				string value = attribute.M();

				if (name.Equals("duration")) {
					try {
						// Minutes are stored in c, and -1 means no duration was given; "abc" or
						// "1.5" throws Png.
						this.c = int.Parse(value);
					} 
					catch (System.Exception ) {
						throw new Png("rsb:cache", "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + value + "' does not represent minutes.", this.node);
					}
				} 
				else if (name.Equals("file")) {
					this.fileExpr = new PIw(value, this.node);
				} 
				else if (name.Equals("key")) {
					this.keyExpr = new PIw(value, this.node);
				}
				else if (name.Equals("update")) {
					this.updateExpr = new PIw(value, this.node);
				}
				else if (name.Equals("priority")) {
					value = value.ToLower();
					// Both spellings of the last option are accepted, and the value is stored
					// lower-cased.
					if (!(value.Equals("low") || value.Equals("belownormal") || value.Equals("normal") || value.Equals("abovenormal") || value.Equals("high") || value.Equals("notremoveable") || value.Equals("notremovable"))) {
						throw new Png("rsb:cache", "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", this.node);
					}
					
					else {
						this.priority = value;
					}
				}
				else if (name.Equals("dependency")) {
					this.dependencyExpr = new PIw(value, this.node);
				} 
				else if (name.Equals("format")) {
					value = value.ToLower();
					// format 0 means rss and 1 means sqlite, and n, Ga and ServeSqlite branch on
					// these values.
					if (value.Equals("rss")) {
						this.format = 0;
					}
                    else if(value.Equals("sqlite")) {
						this.format = 1;
					}
					else {
						throw new Png("rsb:cache", "Format must be one of the following: Rss, Sqlite.", this.node);
					}
				}
                else if (name.Equals("table")) {
						this.tableName = value;
					
				} 
				else {
					throw new Png("rsb:cache", "Unknown attribute " + name + ".", this.node);
				}

				count++;
			}
			
			// A file cache needs a duration or a dependency to judge freshness; a key alone does
			// not.
			if (this.c == -1 && this.dependencyExpr == null && fileExpr != null) {
				throw new Png("rsb:cache", "The 'duration' (in minutes) or dependency must be specified to use the file cache.", this.node);
			}
			
			if (this.fileExpr == null && this.keyExpr == null) {
				throw new Png("rsb:cache", "Either a file or a key must be specified to cache contents.", this.node);
			}
		}
		
		public void n(PbY context, Pes items) {
			if (!this.servedFromCache && (this.cacheFile != null || this.cacheKey != null)) {
				try {
					if (this.cacheFile != null) {
						if (this.format == 1) {
							PeX.H(context, items, this.cacheFile, this.tableName);
						}
						else {
							PIT.r(context, items, this.cacheFile);
						}
					}
				} 
				catch (System.Exception ) { }
			} 
		}
		
		private void CheckKeyCache(PbY context) {
		}
		
		public void Ga(PbY context) {
			// bdl becomes false only when bxm ends in ".rst" or ".aspx" and HM() is not null. Then
			// a fresh cache is copied as raw bytes, and a stale cache opens a writer.
			if (!(this.node.u.bxm == null || (!this.node.u.bxm.EndsWith(".rst") && !this.node.u.bxm.EndsWith(".aspx")) || context.HM() == null)) {
				this.bdl = false;
			}
			
			if (this.keyExpr != null) {
				// On the key path cacheFile stays null, so neither the freshness check below nor
				// the reading in n applies.
				this.cacheKey = PPc.e() + "_" + this.keyExpr.M(context);
				this.CheckKeyCache(context);
			} 
			else {
				Boolean forceUpdate = false;
				if (this.updateExpr != null) {
					string update = this.updateExpr.M(context);
					// When update matches "true" the cache file's time is never read, so exists
					// stays false and the cache counts as stale.
					if (PHX.d(update, "true")) {
						forceUpdate = true;
					}
				} 
				
				string fileName = this.fileExpr.M(context);
				this.cacheFile = PPc.nO(context, fileName);
				
				PPj fileService = (PPj)context.B("file.service");
				Int64 reference = 0;
				Int64 expiry = 0;
				Boolean exists = false;
				Int64 cacheTime = 0;
				Int64 dependencyTime = 0;
				
				if (!forceUpdate) {
					try {
						// Any exception from ts, such as a missing file, leaves exists false.
						cacheTime = fileService.ts(this.cacheFile);
						exists = true;
					} 
					catch (System.Exception ) { }
				}
				
				// Dependency mode: the cache is fresh while the newest dependency time is below
				// the cache time. An empty list throws instead of passing.
				if (exists && this.dependencyExpr != null) {
					string dependencies = this.dependencyExpr.M(context);
					
					if (!dependencies.Equals("")) {
						dependencyTime = this.GetDependencyTime(dependencies, fileService);
					} 
					else {
						throw new PnT("rsb:cache", "The dependency list should not be empty.");
					}
					
					reference = dependencyTime;
					expiry = cacheTime;
				} 
				else {
					// Duration mode: with c = 5 and cacheTime T, expiry is T + 300000 ms, so the
					// cache is fresh while the current time is below that.
					reference = PeY.Y();
					expiry = cacheTime + this.c *60L *1000L;
				}

				PeU script = new PeU(this.node.u.bxm);
				
				// script.I() must be earlier than cacheTime, so a script changed after the cache
				// was written makes it stale.
				if (exists && reference < expiry && script.I() < cacheTime) { 
					Boolean valid = this.IsCacheValid(context, fileName, cacheTime);
					if (valid) {
					    if (this.bdl) {
						    if (this.format == 1) {
						       	this.ServeSqlite(context);
					        }
					        else {
							    this.ServeFeed(context, fileService);
					        }
					    }
					    else {
						    this.CopyToOutput(context, fileService);
					    }
					}
					else {
					   	this.servedFromCache = true;
					}
				} 
				else if(!this.bdl) {
					// The writer is kept in cacheWriter so that P can call L on it after the
					// script ends. If opening fails, the error is logged and the script runs
					// without caching.
					try {
					 	PnI cacheStream = new PnI(this.cacheFile, context);
					 	Pnb writer = new Pnb(context.HM(), cacheStream, context);
					 	this.cacheWriter = writer;
					 	context.NE(writer);
					} 
					catch (System.Exception ex) {
						context.bgx.S("Could not open the cache file " + this.cacheFile + ".", ex);
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the larger of latest and the newest time found. A directory's entries are
		/// checked with recurse false, so only one level is scanned, and subdirectories found there
		/// add nothing.
		/// </summary>
		private long GetLatestModified(string path, PPZ fileService, long latest, Boolean recurse) {
			long result = latest;
			string kind = fileService.DR(path, "");
			
			if (kind.Equals("file")) {
				long modified = fileService.ts(path);
			
				if (modified > result) {
					result = modified;
				}
			} 
			else if (kind.Equals("dir") && recurse) {
				PPK[] entries = fileService.z(path, "*", "");
			
				if (entries != null) {
					for (int index = 0; index < entries.Length; index++) {
						long modified = this.GetLatestModified(entries[index].a, fileService, result, false);
				
						if (modified > result) {
							result = modified;
						}
					}
				}
			}
			
			long value = result;
			return value;
		}
		
		/// <summary>
		/// Paths are split on commas and the latest time is kept, so times of 100 and 250 give 250,
		/// and an empty split gives 0. Any failure throws PnT naming the path.
		/// </summary>
		private long GetDependencyTime(string dependencies, PPj fileService) {
			long latest = 0;
			
			Pes list = PPc.ny(dependencies, ",");
			for (int index = 0; index < list.e(); index++) {
				string path = (string)list.W(index);
				try {
					long modified = 0;
					
					// Only a PPZ service can walk directories; other services read each path's
					// time directly.
					if (fileService is PPZ) {
						modified = this.GetLatestModified(path, (PPZ)fileService, latest, true);
					}
					else {
						modified = fileService.ts(path);
					}
					
					if (modified > latest) {
						latest = modified;
					}
				}
				catch (System.Exception ex) {
					throw new PnT("rsb:cache", "Could not check the last modified time for the dependency: " + path + ". The error was " + PLF.I(ex));
				}
			}
			
			long value = latest;
			return value;
		}
		
		private void ServeSqlite(PbY context) {
			try {
				PeX.W(context, this.cacheFile, this.tableName);
				// servedFromCache is set only when PeX.W completes without throwing.
				this.servedFromCache = true;
			} 
			catch (System.Exception ) {}
		}
		
		private void CopyToOutput(PbY context, PPj fileService) {
			Pnn stream = null;
			try {
				byte[] buffer = new byte[2048];
				stream = (Pnn)fileService.J(this.cacheFile, "r", false);
				int read;
				// Chunks of up to 2048 bytes are copied until Gu returns -1. An exception partway
				// leaves servedFromCache false, even though some bytes may already have been
				// written.
				while ((read = stream.Gu(buffer)) != -1)
				{
					context.HM().bp(buffer, 0, read);
				}
				this.servedFromCache = true;
			} 
			catch (System.Exception ) {}
			finally {
				if (stream != null) {
	                // The stream is closed in every case, and errors while closing are ignored.
	                try { stream.ts(); } catch (System.Exception ) { }
	            }
			}
		}
		
		private void ServeFeed(PbY context, PPj fileService) {
			Pnn stream = null;
			PPv reader = new PPv(context);
			
			try {
				byte[] buffer = new byte[2048];
				stream = (Pnn)fileService.J(this.cacheFile, "r", false);
				int read;
				// The whole file is held in memory before decoding.
				System.IO.MemoryStream all = new System.IO.MemoryStream();
				while ((read = stream.Gu(buffer)) != -1) {
					all.Write(buffer, 0, read);
				}
                // The bytes are decoded once and fed to the reader, which rebuilds the cached feed
                // items; no multibyte character is split at a chunk boundary.
                reader.X(PLe.U(all.ToArray(), 0, (int)all.Length));
				this.servedFromCache = true;
			} 
			catch (System.Exception ) {}
			finally {
				if (stream != null) {
	                try { stream.ts(); } catch (System.Exception ) { }
	            }
			}
		}
		
		/// <summary>
		/// Returns true for every argument, so once the time checks pass, Ga always takes the
		/// serving branch.
		/// </summary>
		private Boolean IsCacheValid(PbY context, string fileName, long cacheTime) {
			Boolean valid = true;
			
			Boolean result = valid;
			return result;
		}
		
		public bool W() {
			bool result = this.servedFromCache;
			return result;
		}
		
		/// <summary>
		/// The captured output is flushed through L only when the script finished with error null.
		/// A failed flush is logged, not thrown.
		/// </summary>
		public void P(PbY context, System.Exception error) {
			try {
				if (this.cacheWriter != null && error == null) {
			 		this.cacheWriter.L();
				}
			} 
			catch (System.Exception ex) {
				context.bgx.S("Could not write to the cache.", ex);
			}
		}
	}
	
	sealed class Pne : POw {
		private TX handler = null;
		
		public Pne (TX handler) {
			this.handler = handler;
		}
		
		/// <summary>
		/// A null handler drops the item; otherwise each item is wrapped in Pbg, marked with
		/// o(true), and passed to pz.
		/// </summary>
		public void Dy(PbY context, PnZ item) {
			if (this.handler != null) {
				Pbg wrapper = new Pbg(item);
				wrapper.o(true);
				this.handler.pz(wrapper);
			}
		}
	}
}

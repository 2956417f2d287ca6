/*
 * Sets up and applies output caching for a script, configured by the attributes of its rsb:cache
 * instruction node. The constructor checks that the node's parent is a script, parses each
 * attribute and rejects unknown or malformed ones, and requires a file or a key. oG must run
 * before M does anything, because it sets the cache file path or key that M needs. oG decides
 * whether the cache is fresh and either serves cached content or, in raw mode, registers a writer
 * that records the script's output. f reports whether cached content was served, and B commits the
 * recorded output.
 */
using System;
namespace cia160o
{
    internal sealed class Frp : FrG
    {
        /// <summary>
        /// The instruction node; its parent must be a script and its attributes configure the
        /// cache.
        /// </summary>
        private FXq node;
        /// <summary>
        /// Set by oG only on a cache miss in raw mode; B commits it.
        /// </summary>
        private Fra cacheWriter = null;
        /// <summary>
        /// Holds the lowercased, validated priority attribute; "default" when the attribute is
        /// absent.
        /// </summary>
        private String priority = "default";
        /// <summary>
        /// Cache lifetime in minutes from the duration attribute, with -1 meaning unset; oG turns
        /// it into milliseconds, so 5 becomes 5 * 60 * 1000 = 300000.
        /// </summary>
        internal long k = -1L;
        private Ftt fileExpr = null;
        private Ftt dependencyExpr = null;
        private Ftt keyExpr = null;
        private Ftt updateExpr = null;
        private String cacheFile = null;
        private String tableName = null;
        private String cacheKey = null;
        /// <summary>
        /// True unless oG finds a .rst or .aspx script with a non-null context.Z(); when false,
        /// cached bytes are copied out unchanged and fresh output is recorded.
        /// </summary>
        public bool bgf = true;
        private bool served = false;
        /// <summary>
        /// 0 selects the Rss path and 1 the Sqlite path when serving.
        /// </summary>
        private int format = 0;

        public Frp(FXq instruction)
            : base()
        {
            this.node = instruction;
            Fes.u(this.node.x());
            // Caching is only allowed when the parent node's name is "script".
            if (!this.node.x().q().Equals("script"))
            {
                throw new FcX("rsb:cache", "Only results of a script can be cached, rsb:cache cannot be a child of " + this.node.x().P() + ".", this.node);
            }
            Fhq attributes = this.node.u.g();
            while (attributes.ot())
            {
                var attribute = (FXW)attributes.oI();
                var name = attribute.D();
                var value = attribute.K();
                if (name.Equals("duration"))
                {
                    try
                    {
                        // Int32.Parse throws on non-numeric text or values outside int range, and
                        // both are reported as invalid minutes; the result is widened to long.
                        this.k = Int32.Parse(value);
                    }
                    catch (Exception)
                    {
                        throw new FcX("rsb:cache", "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + value + "' does not represent minutes.", this.node);
                    }
                }
                else if (name.Equals("file"))
                {
                    this.fileExpr = new Ftt(value, this.node);
                }
                else if (name.Equals("key"))
                {
                    this.keyExpr = new Ftt(value, this.node);
                }
                else if (name.Equals("update"))
                {
                    this.updateExpr = new Ftt(value, this.node);
                }
                else if (name.Equals("priority"))
                {
                    value = value.ToLower();
                    // The value is lowercased first, so matching ignores case, and both spellings
                    // of notremovable are accepted.
                    if (!(value.Equals("low") || value.Equals("belownormal") || value.Equals("normal") || value.Equals("abovenormal") || value.Equals("high") || value.Equals("notremovable") || value.Equals("notremoveable")))
                    {
                        throw new FcX("rsb:cache", "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", this.node);
                    }
                    this.priority = value;
                }
                else if (name.Equals("dependency"))
                {
                    this.dependencyExpr = new Ftt(value, this.node);
                }
                else if (name.Equals("format"))
                {
                    value = value.ToLower();
                    if (value.Equals("rss"))
                    {
                        this.format = 0;
                    }
                    else if (value.Equals("sqlite"))
                    {
                        this.format = 1;
                    }
                    else
                    {
                        throw new FcX("rsb:cache", "Format must be one of the following: Rss, Sqlite.", this.node);
                    }
                }
                else if (name.Equals("table"))
                {
                    this.tableName = value;
                }
                else
                {
                    throw new FcX("rsb:cache", "Unknown attribute " + name + ".", this.node);
                }
            }
            // Duration or dependency is required only when a file is given; caching by key alone
            // needs neither.
            if (this.k == -1L && this.dependencyExpr == null && this.fileExpr != null)
            {
                throw new FcX("rsb:cache", "The 'duration' (in minutes) or dependency must be specified to use the file cache.", this.node);
            }
            if (this.fileExpr == null && this.keyExpr == null)
            {
                throw new FcX("rsb:cache", "Either a file or a key must be specified to cache contents.", this.node);
            }
        }

        public void M(Fee context, FhO output)
        {
            // Returns without doing anything when content was already served or when oG has not
            // yet set a file or key; with a key only, cacheFile stays null, so nothing is read.
            if (this.served || this.cacheFile == null && this.cacheKey == null)
            {
                return;
            }
            // Any exception while reading is swallowed, so M returns normally even when the cache
            // file is missing or unreadable.
            try
            {
                if (this.cacheFile != null)
                {
                    if (this.format == 1)
                    {
                        Fhc.X(context, output, this.cacheFile, this.tableName);
                    }
                    else
                    {
                        Ftv.e(context, output, this.cacheFile);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void UseKeyCache(Fee context)
        {
        }

        public void oG(Fee context)
        {
            String path = null;
            // Switches to raw mode for .rst or .aspx scripts, but only when context.Z() is
            // available to receive the raw bytes.
            if (this.node.cah.cbh != null && (this.node.cah.cbh.EndsWith(".rst") || this.node.cah.cbh.EndsWith(".aspx")) && context.Z() != null)
            {
                this.bgf = false;
            }
            if (this.keyExpr != null)
            {
                // The key joins FFr.e() and the evaluated key expression with an underscore;
                // returning here means the file, update and dependency settings are ignored
                // whenever a key is set.
                this.cacheKey = FFr.e() + "_" + this.keyExpr.A(context);
                this.UseKeyCache(context);
                return;
            }
            var forceUpdate = false;
            if (this.updateExpr != null)
            {
                var update = this.updateExpr.A(context);
                // A forced update skips reading the cache file's time, so exists stays false and
                // the cache is treated as a miss.
                if (FOv.V(update, "true"))
                {
                    forceUpdate = true;
                }
            }
            // fileExpr cannot be null here, because the constructor requires a file or a key and
            // the key case has already returned.
            path = this.fileExpr.A(context);
            this.cacheFile = FFr.h(context, path);
            var fileService = (FFM)context.Z("file.service");
            long current;
            long expires;
            var exists = false;
            long modified = 0L;
            // If reading the modification time throws, for example because the file does not
            // exist, exists stays false and modified stays 0.
            if (!forceUpdate)
            {
                try
                {
                    modified = fileService.cy(this.cacheFile);
                    exists = true;
                }
                catch (Exception)
                {
                }
            }
            // With a dependency, the cache is fresh while the newest dependency time is earlier
            // than the cache file's time; otherwise it is fresh while now is before modified plus
            // k minutes. For example, modified 1000000 with k of 5 gives expires 1300000.
            if (exists && this.dependencyExpr != null)
            {
                var dependencies = this.dependencyExpr.A(context);
                // An empty dependency list is rejected rather than treated as never changing.
                if (dependencies.Equals(""))
                {
                    throw new Fcv("rsb:cache", "The dependency list should not be empty.");
                }
                current = this.GetDependencyTime(dependencies, fileService);
                expires = modified;
            }
            else
            {
                current = Fhe.f();
                expires = modified + this.k * 60L * 1000L;
            }
            var script = new Fhh(this.node.cah.cbh);
            // A hit also needs script.j() for the script's path to be earlier than the cache
            // file's time.
            if (exists && current < expires && script.j() < modified)
            {
                if (this.IsCacheValid(context, path, modified))
                {
                    // Raw mode streams the file bytes, Sqlite format loads from the table, and
                    // otherwise the feed is parsed.
                    if (!this.bgf)
                    {
                        this.ServeRawFile(context, fileService);
                    }
                    else if (this.format == 1)
                    {
                        this.ServeFromDatabase(context);
                    }
                    else
                    {
                        this.ServeParsedFeed(context, fileService);
                    }
                }
                else
                {
                    this.served = true;
                }
            }
            else if (!this.bgf)
            {
                try
                {
                    var target = new Frn(this.cacheFile, context);
                    var writer = new Fra(context.Z(), target, context);
                    this.cacheWriter = writer;
                    context.Di(writer);
                }
                catch (Exception ex)
                {
                    context.bji.w("Could not open the cache file " + this.cacheFile + ".", ex);
                }
            }
        }

        /// <summary>
        /// Returns the largest of latest and the times found. A file contributes its own time, and
        /// a directory is scanned only when recurse is true. Entries are passed with recurse false,
        /// so files in nested directories are not checked. Any other kind returns latest unchanged.
        /// </summary>
        private long GetLatestModified(String path, FFG files, long latest, bool recurse)
        {
            var result = latest;
            var kind = files.lS(path, "");
            if (kind.Equals("file"))
            {
                var modified = files.cy(path);
                if (modified > result)
                {
                    result = modified;
                }
            }
            else if (kind.Equals("dir") && recurse)
            {
                FFU[] entries = files.X(path, "*", "");
                if (entries != null)
                {
                    for (var i = 0; i < entries.Length; i++)
                    {
                        var modified = this.GetLatestModified(entries[i].j, files, result, false);
                        if (modified > result)
                        {
                            result = modified;
                        }
                    }
                }
            }
            return result;
        }

        private long GetDependencyTime(String dependencies, FFM files)
        {
            long latest = 0L;
            // Splits the list on commas and keeps the newest time. Directories are handled only
            // when the file service is also an FFG; otherwise cy is called on each path directly.
            // Any failure is rethrown naming the dependency.
            FhO list = FFr.WM(dependencies, ",");
            for (var i = 0; i < list.K(); i++)
            {
                var dependency = (String)list.A(i);
                try
                {
                    long modified;
                    var tree = (Object)files as FFG;
                    if (tree != null)
                    {
                        modified = this.GetLatestModified(dependency, tree, latest, true);
                    }
                    else
                    {
                        modified = files.cy(dependency);
                    }
                    if (modified > latest)
                    {
                        latest = modified;
                    }
                }
                catch (Exception ex)
                {
                    throw new Fcv("rsb:cache", "Could not check the last modified time for the dependency: " + dependency + ". The error was " + FXt.L(ex));
                }
            }
            return latest;
        }

        private void ServeFromDatabase(Fee context)
        {
            try
            {
                // served is set only if the load succeeds; an exception leaves it false, so the
                // script runs normally.
                Fhc.A(context, this.cacheFile, this.tableName);
                this.served = true;
            }
            catch (Exception)
            {
            }
        }

        private void ServeRawFile(Fee context, FFM files)
        {
            Fri input = null;
            try
            {
                // Copies in 2048-byte chunks until od returns -1; if reading fails partway, the
                // bytes already written stay written and served stays false.
                var buffer = new byte[2048];
                input = (Fri)files.U(this.cacheFile, "r", false);
                int read;
                while ((read = input.od(buffer)) != -1)
                {
                    context.Z().Eb(buffer, 0, read);
                }
                this.served = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (input != null)
                {
                    try
                    {
                        // Close errors are ignored, so they cannot change whether served was set.
                        input.cy();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void ServeParsedFeed(Fee context, FFM files)
        {
            Fri input = null;
            var parser = new FFW(context);
            try
            {
                var buffer = new byte[2048];
                input = (Fri)files.U(this.cacheFile, "r", false);
                int read;
                // The whole file is collected in memory before it is decoded.
                var all = new System.IO.MemoryStream();
                while ((read = input.od(buffer)) != -1)
                {
                    all.Write(buffer, 0, read);
                }
                // Decoded once, so no multibyte character is split at a chunk boundary.
                parser.s(FXr.g(all.ToArray(), 0, (int)all.Length));
                this.served = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (input != null)
                {
                    try
                    {
                        input.cy();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private bool IsCacheValid(Fee context, String path, long modified)
        {
            return true;
        }

        public bool f()
        {
            // True only after one of the serve paths finished, or after the invalid-cache branch
            // in oG.
            var result = this.served;
            return result;
        }

        public void B(Fee context, Exception error)
        {
            try
            {
                // Commits only when a writer was opened and the script finished without error; a
                // commit failure is logged, not rethrown.
                if (this.cacheWriter != null && error == null)
                {
                    this.cacheWriter.T();
                }
            }
            catch (Exception ex)
            {
                context.bji.w("Could not write to the cache.", ex);
            }
        }
    }
}

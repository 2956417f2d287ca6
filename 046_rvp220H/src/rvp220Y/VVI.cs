/*
 * Opens a path for writing, either truncating or appending, and stores what VSF.L returns in the
 * inherited G; every constructor chains to the four-argument one.
 */
using System;
using System.IO;

namespace rvp220Y {
	internal sealed class VVI : SnG {		
		internal VVI(VSF file)
			: this(file.C(), false) {
		}
        internal VVI(string path)
            : this(path, false) {
        }
        internal VVI(string path, bool append)
            : this(path, append, FileShare.None) {
        }
		internal VVI(string path, bool append, FileShare share)
		{
			try {
				// FileMode.Create truncates an existing file, while Append writes after its
				// current end.
				G = VSF.L(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			} catch (Exception ex) {
				// Any failure becomes an IOException that keeps the original as its inner
				// exception.
				throw new IOException(ex.Message, ex);
            }
        }
	}
}

/*
 * Constructors chain to the three-argument one, defaulting to no append and no sharing, which
 * requests write access in Append or Create mode.
 */
using System;
using System.IO;
namespace djo160a {
	internal sealed class OFX : Oqv {
		internal OFX(string path) : this(path, false) {
		}
		internal OFX(string path, bool append) : this(path, append, FileShare.None) {
		}
		internal OFX(string path, bool append, FileShare share) {
			try {
				x = OIP.o(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception e) {
				// Any failure resurfaces as an IOException that keeps the original message and
				// inner exception.
				throw new IOException(e.Message, e);
			}
		}
	}
}

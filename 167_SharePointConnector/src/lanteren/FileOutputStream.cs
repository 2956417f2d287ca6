/*
 * Opens a file for writing, appending or creating it, with sharing defaulting to none; the shorter
 * constructors chain down to the full one.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Serialization;
using lanteren;

namespace lanteren {
	internal sealed class FileOutputStream : ngv {
		internal FileOutputStream(string path) : this(path, false) {
		}

		internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) {
		}

		internal FileOutputStream(string path, bool append, FileShare share) {
			try {
				// Append mode keeps existing content, while Create truncates the file.
				J = nRW.c(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			} catch (Exception e) {
				// Any failure becomes an IOException that keeps the original as its inner
				// exception.
				throw new IOException(e.Message, e);
			}
		}
	}
}

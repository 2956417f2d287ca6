/*
 * Builds the coder chain for one file being added: a main compressor chosen from the callback's
 * method code, an optional executable filter and, when a password exists, an AES coder whose key
 * bytes are cached per password in the callback.
 */
using System;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;

namespace ConnectionProperties
{
internal sealed class FolderEncoder {
	public static void BuildCoders(FileEntry entry, IArchiveCallback callback, FolderRecord folder) {
		int method = callback.GetAttributes(entry.Flags);
		Coder coder = null;
		// Codes 1 to 5 pick BZip2, Delta, Copy, Deflate and LZMA2; any unlisted code falls back to
		// LZMA, and both LZMA variants take the callback's compression level.
		switch (method) {
			case 6:
				break;
			case 1:
				coder = new BZip2Coder(true);
				break;
			case 5: {
				Lzma2Encoder lzma2 = new Lzma2Encoder();
				lzma2.a(callback.GetCompressionLevel(entry.Flags));
				coder = lzma2;
				break;
			}
	
			case 3:
				coder = new CopyCoder();
				break;
			case 4:
				coder = new DeflateCoder(true);
				break;
			case 2: {
				FilterCoder delta = new FilterCoder(true, 3L);
				coder = delta;
				break;
			}
	
			default: {
				LzmaEncoder lzma = new LzmaEncoder();
				lzma.SetLevel(callback.GetCompressionLevel(entry.Flags));
				coder = lzma;
				break;
			}
	
		}
		folder.Folders.o(coder);

		if (callback.UsesExecutableFilter() && IsExecutable(entry)) {
			long filterId = 50528515L;
			FilterCoder filter = new FilterCoder(true, filterId);
			folder.Folders.N(filter, 0);
		}

		if (callback.HasName(entry.Flags)) {
			string password = callback.GetName(entry.Flags);
			if (password != null && password.Length > 0) {
				AesCoder aes = new AesCoder(true);
				aes.SetPassword(password);
				folder.Folders.o(aes);
				entry.IsZip64 = true;

				// The first entry with a given password calls aes.p() and stores aes.r() under
				// that password; later entries with the same password get those bytes back from
				// LoadKey and pass them to aes.k().
				byte[] key = callback.LoadKey(password);
				if (key != null && key.Length > 0) {
					aes.k(key);
				}
				else {
					try {
						aes.p();
					}
					catch (CryptographicException e) {
						throw new EdiException(e);
					}
					callback.StoreKey(password, aes.r());
				}
			}
		}
	}

	private static bool IsExecutable(FileEntry entry) {
		// Lowercasing with the invariant culture means that, for example, SETUP.EXE matches the
		// .exe suffix.
		string str = entry.EntryName.ToLower(CultureInfo.InvariantCulture);
		bool result = str.EndsWith(".exe", StringComparison.Ordinal) || str.EndsWith(".dll", StringComparison.Ordinal) || str.EndsWith(".ocx", StringComparison.Ordinal) || str.EndsWith(".sfx", StringComparison.Ordinal) || str.EndsWith(".sys", StringComparison.Ordinal);

		return result;
	}
}
}

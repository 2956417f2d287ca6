/*
 * Chooses and configures the coders for a new item's folder from the callback's answers. The
 * number from GetCoderIndex picks the main compressor. An extra filter goes in front of it for
 * executable-looking names when IsEncrypted is true. A non-empty name from GetItemName adds an AES
 * coder whose key is derived once per name and then reused from the callback's store.
 */
using System;

namespace Archiving {
	internal sealed class FileEntryBuilder {
		public static void BuildEntry(ItemInfo item, IUpdateItemCallback callback, FolderInfo folder) {
			int num = callback.GetCoderIndex(item.Index);
			Coder coder = null;
			switch (num) {
			case 1:
				coder = new BZip2Coder(true);
				break;
			case 2:
				coder = new FilterCoder(true, 3L);
				break;
			case 3:
				coder = new CopyCoder();
				break;
			case 4:
				coder = new DeflateCoder(true);
				break;
			case 5:
				Lzma2EncodingCoder lzma2Coder = new Lzma2EncodingCoder();
				lzma2Coder.SetLevel(callback.GetAttributes(item.Index));
				coder = lzma2Coder;
				break;
			case 6:
				break;
			default:
				LzmaEncodingCoder lzmaCoder = new LzmaEncodingCoder();
				lzmaCoder.SetLevel(callback.GetAttributes(item.Index));
				coder = lzmaCoder;
				break;
			}
			folder.Coders.Add(coder);
			if (callback.IsEncrypted() && IsExecutable(item)) {
				long num2 = 50528515L;
				FilterCoder filterCoder = new FilterCoder(true, num2);
				// Inserted at position 0 so it precedes the compressor in the coder list.
				folder.Coders.Insert(filterCoder, 0);
			}
			if (callback.HasName(item.Index)) {
				string text = callback.GetItemName(item.Index);
				if ((text != null) && (text.Length > 0)) {
					AesCoder aesCoder = new AesCoder(true);
					aesCoder.SetCodecName(text);
					folder.Coders.Add(aesCoder);
					item.IsEncrypted = true;
					// A stored key for the same name is reused, so only the first item with a
					// given name calls DeriveKey; later items return here.
					byte[] array = callback.LoadProperty(text);
					if ((array != null) && (array.Length > 0)) {
						aesCoder.SetKey(array);
						return;
					}
					try {
						aesCoder.DeriveKey();
					}
					catch (System.Security.Cryptography.CryptographicException ex) {
						throw new ProtocolException(ex);
					}
					callback.SaveProperty(text, aesCoder.GetKey());
				}
			}
		}

		/// <summary>
		/// Matching ignores case: "Setup.EXE" is lowercased to "setup.exe" and matches.
		/// </summary>
		private static bool IsExecutable(ItemInfo item) {
			string text;
			text = item.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			return ((text.EndsWith(".exe", StringComparison.Ordinal) || text.EndsWith(".dll", StringComparison.Ordinal) || text.EndsWith(".ocx", StringComparison.Ordinal) || text.EndsWith(".sfx", StringComparison.Ordinal))
			        || text.EndsWith(".sys", StringComparison.Ordinal));
		}
	}
}

/*
 * Builds the coder chain for one new item from the callback's settings. A main coder is chosen by
 * GetItemAttributes, a filter is added for executable names, and a cipher is added when the item
 * has a path. Cipher bytes are shared through the callback's property cache, so every item with
 * the same path uses the same bytes.
 */
namespace QueryRewriting {
    /// <summary>
    /// Sets up the coders of a folder for a new archive item.
    /// </summary>
    internal sealed class ItemPrepareHelper {
        /// <summary>
        /// Adds the coders for the specified item to the folder.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="callback">The callback supplying the item settings.</param>
        /// <param name="folder">The folder receiving the coders.</param>
        public static void PrepareItem(cTR item, cfM callback, caw folder) {
            int method = callback.GetItemAttributes(item.B);
            Coder coder = null;
            cTs deflater;
            cfe copier;
            LzmaEncodingCoder lzma;
            // Value 6 leaves coder null, values 1 to 5 pick fixed classes, and any other value
            // gets LZMA at the item's compression level. Example: an attribute of 9 gives LZMA.
            switch (method) {
                case 6:
                    break;
                case 1:
                    coder = new cfl(true);
                    break;
                case 5:
                    deflater = new cTs();
                    deflater.L(callback.GetItemCompression(item.B));
                    coder = deflater;
                    break;
                case 3:
                    coder = new cfv();
                    break;
                case 4:
                    coder = new cfw(true);
                    break;
                case 2:
                    copier = new cfe(true, 3L);
                    coder = copier;
                    break;
                default:
                    lzma = new LzmaEncodingCoder();
                    // Despite the name, this call only sets the LZMA level.
                    lzma.GetOutputStream(callback.GetItemCompression(item.B));
                    coder = lzma;
                    break;
            }
            folder.lnj.P((object)coder);
            // The filter is added only when SupportsStreaming() is true and the name ends with a
            // listed extension, and it is passed with position 0.
            if (callback.SupportsStreaming() && IsExecutable(item)) {
                long filterId = 50528515L;
                cfe filter = new cfe(true, filterId);
                folder.lnj.N(filter, 0);
            }
            // The cipher follows the main coder and any filter, and it sets item.I. A missing or
            // empty stored key makes s() run, and the resulting B() is stored under the path for
            // later items.
            if (callback.HasItemPath(item.B)) {
                string path = callback.GetItemPath(item.B);
                if (path != null && path.Length > 0) {
                    cTj cipher = new cTj(true);
                    cipher.SetFileName(path);
                    folder.lnj.P((object)cipher);
                    item.I = true;
                    byte[] key = callback.LoadProperty(path);
                    if (key != null && key.Length > 0) {
                        cipher.i(key);
                    }
                    else {
                        try {
                            cipher.s();
                        }
                        catch(System.Security.Cryptography.CryptographicException ex) {
                            throw new PgpException((System.Exception)ex);
                        }
                        callback.StoreProperty(path, cipher.B());
                    }
                }
            }
        }

        /// <summary>
        /// Query whether or not the item is an executable.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>if <c>true</c> then the entry has an executable extension.</returns>
        private static bool IsExecutable(cTR item) {
            // Invariant lowercasing plus ordinal comparison makes the test independent of culture.
            // Example: "Setup.EXE" becomes "setup.exe" and matches.
            string name = item.v.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            bool result = name.EndsWith(".exe",System.StringComparison.Ordinal)|| name.EndsWith(".dll",System.StringComparison.Ordinal)|| name.EndsWith(".ocx",System.StringComparison.Ordinal) || name.EndsWith(".sfx",System.StringComparison.Ordinal) || name.EndsWith(".sys",System.StringComparison.Ordinal);
            return result;
        }
    }
}

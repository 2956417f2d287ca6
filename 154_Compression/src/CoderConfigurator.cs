/*
 * Builds the coder chain for one item being compressed into folder mod.a. It picks the main coder
 * from the item's attribute code and, when IsSolid() is true and the name looks executable, puts a
 * BCJ filter first. It then appends an AES coder when the item has a non-empty name value, which
 * serves as the password. Bytes stored per password through the IEntryInfo metadata are reused, so
 * items sharing a password get the same value.
 */
using System;

namespace Compression
{
    internal sealed class CoderConfigurator
    {
        public static void ConfigureCoders(CodingRequest xmod, IEntryInfo operation, FolderInfo mod)
        {
            // Codes map to coders as follows: 6 gives none, 1 Deflate, 5 LZMA2 with a level, 3
            // Copy, 4 BZip2, and 2 the method 0x03 filter. Anything else, including values a
            // fallback returns, gives LZMA with a level.
            int codeID = operation.GetItemAttributes(xmod.loh);
            CoderBase coder = null;
            switch (codeID) 
			{
			case 6:
				break;
			case 1:
				coder = new DeflateCoder(true);
				break;
			case 5:
				Lzma2Encoder bf = new Lzma2Encoder();
				bf.SetLevel(operation.GetItemHostSystem(xmod.loh));
				coder = bf;
				break;
			case 3:
				coder = new CopyCoder();
				break;
			case 4:	
				coder = new Bzip2Coder(true);
				break;
			case 2:
				FilterCoder lzma = new FilterCoder(true, 0x03L);
				coder = lzma;
				break;
			default:
				LzmaEncoder lzma2 = new LzmaEncoder();
				lzma2.SetLevel(operation.GetItemHostSystem(xmod.loh));
				coder = lzma2;
				break;
			}

			mod.a.e(coder);
            bool bcj = operation.IsSolid() && checkEncrMethod(xmod);
            if (bcj)
            {
                long bcjID = 0x03030103L;
                FilterCoder bcjFilter = new FilterCoder(true, bcjID);
                // Inserted at index 0 so the filter comes ahead of the main coder already in the
                // chain.
                mod.a.w(bcjFilter, 0);
            }
            if (operation.HasItemName(xmod.loh))
            {
                string passwd = operation.GetItemName(xmod.loh);
                if (passwd != null && passwd.Length > 0)
                {
                    AesCoder aesCoder = new AesCoder(true);
                    aesCoder.SetFilePath(passwd);
                    mod.a.e(aesCoder);
                    // Marks the request as encrypted once an AES coder is part of its chain.
                    xmod.J = true;
                    // If bytes are already stored under this password they are handed to the
                    // coder. Otherwise the coder's result is stored under the password for later
                    // items.
                    byte[] salt = operation.LoadMetadata(passwd);
                    if (salt != null && salt.Length > 0)
                    {
                        aesCoder.SetKey(salt);
                    }
                    else
                    {
						try
						{
							aesCoder.GetStreamCount();
						}
						catch(System.Security.Cryptography.CryptographicException encret)
						{
							throw new PgpException(encret);
						}
						
						operation.StoreMetadata(passwd, aesCoder.ValidateOutputSizes());
                    }
                }
            }
        }

        /// <summary>
        /// Compares lower-cased names in the invariant culture, so "SETUP.EXE" becomes "setup.exe"
        /// and matches. Only the five listed extensions qualify.
        /// </summary>
        private static bool checkEncrMethod(CodingRequest xmod)
        {
            string fname = xmod.lnz.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            bool filter = fname.EndsWith(".exe", StringComparison.Ordinal) || fname.EndsWith(".dll", StringComparison.Ordinal)
            || fname.EndsWith(".ocx", StringComparison.Ordinal) || fname.EndsWith(".sfx", StringComparison.Ordinal) 
            || fname.EndsWith(".sys", StringComparison.Ordinal);
            return filter;
        }
    }
}

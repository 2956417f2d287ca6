namespace dwo240f
{
    /// <summary>
    /// Methods for collation.
    /// </summary>
    class DrJ
    {
        /// <summary>
        /// Creates a decompression map.
        /// </summary>
        /// <param name="compressMap">Compression map used to build map.</param>
        /// <param name="extraChars">Pairs of a character and its position, or null.</param>
        /// <param name="decompressMap">Decompression map that is filled.</param>
        /// <param name="pageMap">Page table of the decompression map.</param>
        internal static void b(char[] compressMap, char[] extraChars, char[] decompressMap, char[] pageMap)
        {
            // Both tables start at h, which marks pages and slots with no entry.
            U(pageMap, h);
            U(decompressMap, h);

            int iPage = 0;

            //add the decompression map 
            for (int i = 0; i < compressMap.Length; i++)
            {
                char c = compressMap[i];

                // skip the seperator used between pages
                if (c == B)
                {
                    continue;
                }

                //find out which page in the string
                int pageIndex = c / 256;

                // Pages are handed out on first use in 256-slot steps, so decompressMap must be as
                // long as 256 times the number of distinct high bytes.
                if (pageMap[pageIndex] == h)
                {
                    // allocates a new page for this character
                    pageMap[pageIndex] = (char)iPage;
                    iPage += 256;
                }

                // "pageIndex" was used to get the page, so don't forget the offset in case the page hasn't been allocated
                pageIndex = pageMap[pageIndex] + c % 256;

                // The position counts separators too, since i is not adjusted when B is skipped.
                decompressMap[pageIndex] = (char)((i >= 128) ? i - 128 : i + 128);
            }

            //add the decompression map with the extra characters
            if (extraChars != null)
            {
                // Reads pairs; an odd length raises an index error on the last read.
                for (int i = 0; i < extraChars.Length; )
                {
                    char ch = extraChars[i++];
                    char ch2 = extraChars[i++];

                    // Find out which page in the string.
                    int pageIndex = ch2 / 256;
                    if (pageMap[pageIndex] == h)
                    {
                        // allocates a new page for this character
                        pageMap[pageIndex] = (char)iPage;
                        iPage += 256;
                    }

                    // "pageIndex" was used to get the page, so don't forget the offset in case the page hasn't been allocated
                    pageIndex = pageMap[pageIndex] + ch2 % 256;

                    // Extra pairs are written after the main map, so they overwrite any entry for
                    // the same character.
                    decompressMap[pageIndex] = ch;
                }
            }
        }

        /// <summary>
        /// Builds a table that assigns a weight to each character.
        /// </summary>
        /// <param name="pages">Weighted characters by page.</param>
        /// <param name="baseChars">Weighted characters below 0x100, or null.</param>
        /// <param name="removedChars">Pairs of weight and character to remove, or null.</param>
        /// <param name="extendedChars">Pairs of weight and character to add, or null.</param>
        /// <param name="firstOffset">First offset within a page.</param>
        /// <param name="lastOffset">Last offset within a page.</param>
        /// <param name="weightMap">Weight table that is filled.</param>
        /// <param name="pageMap">Page table of the weight table.</param>
        internal static void u(string[] pages, string baseChars, string removedChars, string extendedChars, int firstOffset, int lastOffset, char[] weightMap, char[] pageMap)
        {
            U(weightMap, h);

            // next available page
            int iPageCompress = 256;

            //
            // Build a 2D array of chars.
            //
            char[][] charArray = new char[pages.Length][];
            char[] baseArray = null;
            if (baseChars != null)
            {
                baseArray = baseChars.ToCharArray();
            }

            for (int p = 0; p < pages.Length; p++)
            {
                if (pages[p] == null)
                {
                    continue;
                }

                charArray[p] = pages[p].ToCharArray();
            }

            //2nd compression matrix
            if (removedChars != null)
            {
                // Removals blank a character out only when it sits at the given weight, so
                // removing a character from a weight it does not hold does nothing.
                for (int i = 0; i < removedChars.Length; )
                {
                    char ch = removedChars[i++];
                    char c = removedChars[i++];
                    if ((ch < 0x100) && baseArray != null)
                    {
                        if (baseArray[ch] == c)
                        {
                            baseArray[ch] = B;
                        }
                    }
                    else
                    {
                        // Weights 0x100 and up are looked up in the page array; the page for that
                        // high byte must not be null.
                        if (charArray[ch / 0x100][(ch % 0x100) - firstOffset] == c)
                        {
                            charArray[ch / 0x100][(ch % 0x100) - firstOffset] = B;
                        }
                    }
                }
            }

            // Set 1st compression
            if (baseArray != null)
            {
                for (int i = 0; i < baseArray.Length; i++)
                {
                    // Get the unicode char from weighted char.
                    char c = baseArray[i];

                    if (c == B)
                    {
                        // No unicode character mapped to this weight 
                        continue;
                    }

                    //find out which page in the string
                    int pageNum = pageMap[c / 256];

                    // A zero page entry means unallocated, so the value 0 cannot be a real page
                    // start here.
                    if (pageNum == 0)
                    {
                        //allocates a new page for this character
                        pageNum = iPageCompress;
                        iPageCompress += 256;
                        pageMap[c / 256] = (char)pageNum;
                    }

                    weightMap[pageNum + (c % 256)] = (char)i;
                }
            }

            //
            // Set the weighted values for the rest of the unicode character
            // set.
            //
            for (int pageOffset = 0; pageOffset < pages.Length; pageOffset++)
            {
                char[] page = charArray[pageOffset];

                if (page == null)
                {
                    // Just skip this page.  It's empty and doesn't need to
                    // be filled by pagetable pages.
                    continue;
                }

                // Each page string must hold lastOffset - firstOffset + 1 characters.
                for (int charOffset = firstOffset; charOffset <= lastOffset; charOffset++)
                {
                    char c = page[charOffset - firstOffset];

                    if (c == B)
                    {
                        continue;
                    }

                    int pageNum = pageMap[c / 256];

                    if (pageNum == 0)
                    {
                        //allocates a new page for this character
                        pageNum = iPageCompress;
                        iPageCompress += 256;
                        pageMap[c / 256] = (char)pageNum;
                    }

                    // The weight packs the page number in the high byte and the offset in the low
                    // byte. Example: page 2, offset 0x41 gives 0x0241.
                    weightMap[pageNum + (c % 256)] = (char)((pageOffset << 8) | charOffset);
                }
            }

            //
            // Do the extended compression
            //
            if (extendedChars != null)
            {
                for (int i = 0; i < extendedChars.Length; i += 2)
                {
                    char toW, from;
                    toW = extendedChars[i];
                    from = extendedChars[i + 1];

                    int pageIndex = from / 256;
                    if (pageMap[pageIndex] == '\0')
                    {
                        //allocates a new page for this character
                        pageMap[pageIndex] = (char)iPageCompress;
                        iPageCompress += 256;
                    }

                    weightMap[pageMap[pageIndex] + (from % 256)] = toW;
                }
            }
        }

        public static void U(char[] chArray, char chInitValue)
        {
            int i = 0;

            for (; i < chArray.Length; i++)
            {
                chArray[i] = chInitValue;
            }

            return;
        }

        /// <summary>
        /// True for a high surrogate, D800 to DBFF.
        /// </summary>
        public static bool F(char c)
        {
            return (c >= '\uD800' && c < 0xDC00);
        }

        /// <summary>
        /// True for a low surrogate, DC00 to DFFF.
        /// </summary>
        public static bool Q(char c)
        {
            return (c >= '\uDC00' && c < 0xE000);
        }

        public static char[] chz = new char[0x100];
        /// <summary>
        /// h marks an empty slot and B a removed or separator entry; neither may serve as a real
        /// weight.
        /// </summary>
        public static char h = '\uffff';
        public static char B = '\ufffe';
        public static int i = 0xFF;

        static DrJ()
        {
            // chz starts with every one of its 256 slots set to h.
            U(chz, h);
        }
    }
}

/*
 * Fills four character and decode tables in one pass. The first is a 64-character alphabet of A–Z,
 * a–z, 0–9, '+' and '/'. The second is a 123-entry reverse table that maps character codes back to
 * 0–63. The third is a 64-character table holding A–Z with 2–7, followed by 0–9 with A–V. The
 * fourth is a 256-entry reverse table for those two 32-character sets. One state machine drives
 * the work, and one shared write position runs through each table and is reset to zero before the
 * next, so each value's position depends on the order in which cases run. Many next states are
 * read from static arrays of other classes, and every literal transition points to the case that
 * appears next, which is the order the positions in these comments assume.
 */
namespace Codec
{
    internal sealed partial class Base64EncodeStream : ConfigSettings
    {
        /// <summary>
        /// Overwrites alphabet, decodeTable, alphabetTable and decodeTable2 starting from position
        /// 0, so a repeated call rebuilds the same contents instead of appending to them. Control
        /// leaves only through the return in the last case. With the cases running in the order
        /// they appear, the four targets need room for 64, 123, 64 and 256 entries, in that order.
        /// A computed transition that names an unexpected case changes which table positions
        /// receive which values.
        /// </summary>
        internal void BuildTables()
        {
            // index is the one write position shared by all four fills. It starts at default(int)
            // and is set to zero again in the first case and at each switch between tables, so
            // every table starts at its own position 0. state holds the label of the case to run
            // next.
            int index = default(int), state;
            // The arrays cached from here down are only read to compute next states and are never
            // written through these local names. Each computed transition applies a constant (add,
            // subtract, multiply or divide) to one stored entry, so that entry's content must
            // produce the intended case label.
            char[] chunkChars = ChunkWriter.CharTable;
            byte[] sequenceBytes = Asn1Sequence.DecodeTable;
            byte[] cachedBytes = CachedKeyHolder.CachedData;
            byte[] sharedBytes = StoreBase.SharedBuffer;
            byte[] scratchBytes = TeaDecryptor.ScratchBytes;
            char[] resourceChars = ResourceTable.CharTable;
            char[] bufferChars = global::MelmeTro.core.j2cs.ByteBuffer.ByteBufferTable;
            byte[] keyBytes = StreamReader2.KeyBytes;
            char[] fileChars = global::MelmeTro.core.j2cs.JavaFile.PathChars;
            byte[] cipherBytes = SymmetricCipher.DefaultTable;
            char[] alphabetChars = Alphabets.Symbols;
            int[] offsets = ByteSource.Offsets;
            int[] lookupInts = LookupTables.Table;
            char[] chunkAlphabet = ChunkTables.Alphabet;
            byte[] payloadBytes = PayloadTables.PayloadBytes;
            // The loop has no exit test. Every case ends by choosing a new state and continuing,
            // and only the final case returns. A state value that matches no label falls into
            // default, which shares case 9 and restarts the alphabet at position 0.
            for (state = 9; ;)
                switch (state)
                {
                    case 9:
                    default:
                        // Resetting index here matters because default also enters this case, so
                        // however the machine arrives, the alphabet is rewritten from position 0
                        // and no later fill starts at a stale position.
                        index = 0;
                        // Position 0 receives 'A'. Each case writes one or two characters and
                        // advances index, so after case 47 positions 0–2 hold A, B and C.
                        alphabet[index++] = 'A';
                        state = 134;
                        continue;
                    case 134:
                        alphabet[index++] = 'B';
                        state = 47;
                        continue;
                    case 47:
                        alphabet[index++] = 'C';
                        // The next case comes from entry 354 of ChunkWriter.CharTable less a
                        // constant, not from a literal. If that table's content changes, control
                        // can jump to another case or fall into default and restart. Every
                        // transition that reads a cached array works the same way.
                        state = chunkChars[354] - 61202;
                        continue;
                    case 123:
                        // From here each case writes two characters, so after case 123 position 4
                        // holds 'E'. The upper-case letters fill positions 0–25.
                        alphabet[index++] = 'D';
                        alphabet[index++] = 'E';
                        state = 39;
                        continue;
                    case 39:
                        alphabet[index++] = 'F';
                        alphabet[index++] = 'G';
                        state = 163;
                        continue;
                    case 163:
                        alphabet[index++] = 'H';
                        alphabet[index++] = 'I';
                        state = 154;
                        continue;
                    case 154:
                        alphabet[index++] = 'J';
                        alphabet[index++] = 'K';
                        state = 179;
                        continue;
                    case 179:
                        alphabet[index++] = 'L';
                        alphabet[index++] = 'M';
                        state = 245;
                        continue;
                    case 245:
                        alphabet[index++] = 'N';
                        alphabet[index++] = 'O';
                        // Entry 437 of Asn1Sequence.DecodeTable is a byte, so this result can only
                        // range from -169 to 86, and the byte range limits which labels are
                        // reachable from here.
                        state = sequenceBytes[437] - 169;
                        continue;
                    case 41:
                        alphabet[index++] = 'P';
                        alphabet[index++] = 'Q';
                        // A byte times 4 is a multiple of 4 between 0 and 1020, so only labels
                        // divisible by 4 can follow this case; 248, the case that appears next, is
                        // one of them.
                        state = cachedBytes[438] * 4;
                        continue;
                    case 248:
                        alphabet[index++] = 'R';
                        alphabet[index++] = 'S';
                        state = 137;
                        continue;
                    case 137:
                        alphabet[index++] = 'T';
                        alphabet[index++] = 'U';
                        // A byte plus 19 gives 19–274, a range that contains 82, the label that
                        // appears next.
                        state = sharedBytes[257] + 19;
                        continue;
                    case 82:
                        alphabet[index++] = 'V';
                        alphabet[index++] = 'W';
                        state = sharedBytes[316] - 81;
                        continue;
                    case 142:
                        alphabet[index++] = 'X';
                        alphabet[index++] = 'Y';
                        state = 10;
                        continue;
                    case 10:
                        // Position 25 takes 'Z' and position 26 takes 'a' in the same step, so the
                        // upper- and lower-case runs meet inside one case. Moving either write
                        // would shift every later character by one.
                        alphabet[index++] = 'Z';
                        alphabet[index++] = 'a';
                        // Integer division of a byte by 3 gives 0 to 85, so no label above 85 can
                        // follow this case.
                        state = scratchBytes[105] / 3;
                        continue;
                    case 65:
                        alphabet[index++] = 'b';
                        alphabet[index++] = 'c';
                        state = resourceChars[207] - 47588;
                        continue;
                    case 157:
                        alphabet[index++] = 'd';
                        alphabet[index++] = 'e';
                        state = 174;
                        continue;
                    case 174:
                        alphabet[index++] = 'f';
                        alphabet[index++] = 'g';
                        state = cachedBytes[494] - 96;
                        continue;
                    case 106:
                        alphabet[index++] = 'h';
                        alphabet[index++] = 'i';
                        state = resourceChars[475] - 48598;
                        continue;
                    case 189:
                        alphabet[index++] = 'j';
                        alphabet[index++] = 'k';
                        state = 196;
                        continue;
                    case 196:
                        alphabet[index++] = 'l';
                        alphabet[index++] = 'm';
                        state = bufferChars[70] - 42173;
                        continue;
                    case 135:
                        alphabet[index++] = 'n';
                        alphabet[index++] = 'o';
                        state = 244;
                        continue;
                    case 244:
                        alphabet[index++] = 'p';
                        alphabet[index++] = 'q';
                        // Adding 70 to a byte gives 70–325, which includes 112, the label that
                        // appears next.
                        state = sequenceBytes[339] + 70;
                        continue;
                    case 112:
                        alphabet[index++] = 'r';
                        alphabet[index++] = 's';
                        state = bufferChars[377] - 19028;
                        continue;
                    case 58:
                        alphabet[index++] = 't';
                        alphabet[index++] = 'u';
                        state = keyBytes[420] + 74;
                        continue;
                    case 177:
                        alphabet[index++] = 'v';
                        alphabet[index++] = 'w';
                        state = resourceChars[221] - 42079;
                        continue;
                    case 43:
                        alphabet[index++] = 'x';
                        alphabet[index++] = 'y';
                        state = 176;
                        continue;
                    case 176:
                        // Position 51 takes 'z' and position 52 takes '0', joining the lower-case
                        // letters to the digits, which fill positions 52–61.
                        alphabet[index++] = 'z';
                        alphabet[index++] = '0';
                        state = 253;
                        continue;
                    case 253:
                        alphabet[index++] = '1';
                        alphabet[index++] = '2';
                        state = fileChars[93] - 35464;
                        continue;
                    case 35:
                        alphabet[index++] = '3';
                        alphabet[index++] = '4';
                        state = bufferChars[244] - 44546;
                        continue;
                    case 225:
                        alphabet[index++] = '5';
                        alphabet[index++] = '6';
                        state = 38;
                        continue;
                    case 38:
                        alphabet[index++] = '7';
                        alphabet[index++] = '8';
                        state = chunkChars[7] - 33545;
                        continue;
                    case 226:
                        alphabet[index++] = '9';
                        // '9' lands at position 61 and '+' at 62, leaving one slot for the case
                        // that follows.
                        alphabet[index++] = '+';
                        state = bufferChars[221] - 50799;
                        continue;
                    case 2:
                        // '/' fills position 63 and completes the 64-character alphabet. index
                        // then returns to 0 so that decodeTable is written from its own start.
                        // Literal state 40 carries control straight into the next table.
                        alphabet[index++] = '/';
                        index = 0;
                        state = 40;
                        continue;
                    case 40:
                        // decodeTable is indexed by character code. -1 marks a code that has no
                        // alphabet position, and positions 0–42 all receive it.
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 34;
                        continue;
                    case 34:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        // This transition subtracts one entry of SymmetricCipher.DefaultTable from
                        // another, so the result ranges from -255 to 255 and depends on both
                        // bytes.
                        state = cipherBytes[89] - cipherBytes[87];
                        continue;
                    case 44:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = alphabetChars[118] - 50718;
                        continue;
                    case 20:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        // ByteSource.Offsets holds ints, so unlike the byte-based transitions
                        // nothing limits this result to a small range; only the stored value
                        // decides which case runs.
                        state = offsets[207] - 21406;
                        continue;
                    case 201:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 190;
                        continue;
                    case 190:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 215;
                        continue;
                    case 215:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 181;
                        continue;
                    case 181:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = fileChars[106] - 38548;
                        continue;
                    case 56:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        // The same entry, LookupTables.Table[3], steers this transition and the
                        // one in case 212, minus 18086 here and minus 17894 there. The two results
                        // always differ by 192, just as 32 and 224, the labels that follow those
                        // cases, do. Changing that entry moves both jumps together.
                        state = lookupInts[3] - 18086;
                        continue;
                    case 32:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = offsets[170] - 8084;
                        continue;
                    case 67:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 99;
                        continue;
                    case 99:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 228;
                        continue;
                    case 228:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 173;
                        continue;
                    case 173:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 187;
                        continue;
                    case 187:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 240;
                        continue;
                    case 240:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 68;
                        continue;
                    case 68:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 171;
                        continue;
                    case 171:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        // A byte plus 167 gives 167–422, a range that includes 207, the case that
                        // appears next.
                        state = sharedBytes[459] + 167;
                        continue;
                    case 207:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = chunkAlphabet[58] - 28461;
                        continue;
                    case 186:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = fileChars[326] - 51385;
                        continue;
                    case 5:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 229;
                        continue;
                    case 229:
                        decodeTable[index++] = -1;
                        // Position 43 is the ASCII code of '+' and receives 62, the slot '+' holds
                        // in alphabet, so decodeTable[alphabet[i]] == i holds for this character.
                        decodeTable[index++] = 62;
                        state = 158;
                        continue;
                    case 158:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 8;
                        continue;
                    case 8:
                        decodeTable[index++] = -1;
                        // Position 47, the code of '/', receives 63 to pair with alphabet[63].
                        // Positions 44–46 stay -1.
                        decodeTable[index++] = 63;
                        state = offsets[470] - 56738;
                        continue;
                    case 209:
                        // Positions 48–57 are the codes of '0'–'9' and receive 52–61. For example,
                        // '5' is code 53 and maps to 57, and alphabet[57] is '5', because the
                        // digits start at alphabet position 52.
                        decodeTable[index++] = 52;
                        decodeTable[index++] = 53;
                        state = 221;
                        continue;
                    case 221:
                        decodeTable[index++] = 54;
                        decodeTable[index++] = 55;
                        state = 85;
                        continue;
                    case 85:
                        decodeTable[index++] = 56;
                        decodeTable[index++] = 57;
                        state = 235;
                        continue;
                    case 235:
                        decodeTable[index++] = 58;
                        decodeTable[index++] = 59;
                        state = fileChars[226] - 55332;
                        continue;
                    case 49:
                        decodeTable[index++] = 60;
                        decodeTable[index++] = 61;
                        state = 194;
                        continue;
                    case 194:
                        // The digit run ends at position 57, and positions 58 and 59 get -1.
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        // Offsets[497] also drives the transition in case 33, minus 26686 here and
                        // minus 26616 there. The results always differ by 70, the same gap as
                        // between 167 and 237, the labels that follow those cases.
                        state = offsets[497] - 26686;
                        continue;
                    case 167:
                        decodeTable[index++] = -1;
                        // Position 61, the code of '=', receives 99 instead of -1. That value lies
                        // outside both -1 and 0–63, so code reading the table can tell this
                        // character apart from an unknown code and from any real alphabet value.
                        decodeTable[index++] = 99;
                        state = 168;
                        continue;
                    case 168:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = 92;
                        continue;
                    case 92:
                        decodeTable[index++] = -1;
                        // Position 65 is 'A' in ASCII and receives 0. This starts the upper-case
                        // run, which gives 'A'–'Z' the values 0–25 at positions 65–90.
                        decodeTable[index++] = 0;
                        state = bufferChars[21] - 16336;
                        continue;
                    case 37:
                        decodeTable[index++] = 1;
                        decodeTable[index++] = 2;
                        state = 74;
                        continue;
                    case 74:
                        decodeTable[index++] = 3;
                        decodeTable[index++] = 4;
                        state = 234;
                        continue;
                    case 234:
                        decodeTable[index++] = 5;
                        decodeTable[index++] = 6;
                        state = 124;
                        continue;
                    case 124:
                        decodeTable[index++] = 7;
                        decodeTable[index++] = 8;
                        state = 144;
                        continue;
                    case 144:
                        decodeTable[index++] = 9;
                        decodeTable[index++] = 10;
                        state = 257;
                        continue;
                    case 257:
                        decodeTable[index++] = 11;
                        decodeTable[index++] = 12;
                        // LookupTables.Table[45] also steers case 150, minus 3992 here and minus
                        // 4080 there. The two results always differ by 88, matching the gap
                        // between 184 and 96, the labels that follow those two cases.
                        state = lookupInts[45] - 3992;
                        continue;
                    case 184:
                        decodeTable[index++] = 13;
                        decodeTable[index++] = 14;
                        state = 51;
                        continue;
                    case 51:
                        decodeTable[index++] = 15;
                        decodeTable[index++] = 16;
                        state = chunkChars[212] - 48905;
                        continue;
                    case 16:
                        decodeTable[index++] = 17;
                        decodeTable[index++] = 18;
                        state = resourceChars[322] - 14397;
                        continue;
                    case 110:
                        decodeTable[index++] = 19;
                        decodeTable[index++] = 20;
                        state = 61;
                        continue;
                    case 61:
                        decodeTable[index++] = 21;
                        decodeTable[index++] = 22;
                        state = 116;
                        continue;
                    case 116:
                        decodeTable[index++] = 23;
                        decodeTable[index++] = 24;
                        state = 46;
                        continue;
                    case 46:
                        decodeTable[index++] = 25;
                        // Position 90 ('Z') receives 25 and closes the upper-case run. Position 91
                        // starts a -1 gap covering the codes between 'Z' and 'a'.
                        decodeTable[index++] = -1;
                        state = 141;
                        continue;
                    case 141:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        // The next state is the raw byte at entry 13 of Asn1Sequence.DecodeTable,
                        // so only labels 0–255 can follow.
                        state = sequenceBytes[13];
                        continue;
                    case 212:
                        decodeTable[index++] = -1;
                        decodeTable[index++] = -1;
                        state = lookupInts[3] - 17894;
                        continue;
                    case 224:
                        decodeTable[index++] = -1;
                        // Position 97 is 'a' in ASCII and receives 26, matching alphabet[26] = 'a'
                        // from case 10. The lower-case letters then take 26–51.
                        decodeTable[index++] = 26;
                        state = sequenceBytes[393] - 89;
                        continue;
                    case 101:
                        decodeTable[index++] = 27;
                        decodeTable[index++] = 28;
                        state = 138;
                        continue;
                    case 138:
                        decodeTable[index++] = 29;
                        decodeTable[index++] = 30;
                        state = 191;
                        continue;
                    case 191:
                        decodeTable[index++] = 31;
                        decodeTable[index++] = 32;
                        // The sum of two bytes gives 0–510, and changing either entry changes the
                        // next case.
                        state = sequenceBytes[414] + sequenceBytes[131];
                        continue;
                    case 218:
                        decodeTable[index++] = 33;
                        decodeTable[index++] = 34;
                        state = keyBytes[526] + 128;
                        continue;
                    case 152:
                        decodeTable[index++] = 35;
                        decodeTable[index++] = 36;
                        state = 57;
                        continue;
                    case 57:
                        decodeTable[index++] = 37;
                        decodeTable[index++] = 38;
                        state = 86;
                        continue;
                    case 86:
                        decodeTable[index++] = 39;
                        decodeTable[index++] = 40;
                        state = 17;
                        continue;
                    case 17:
                        decodeTable[index++] = 41;
                        decodeTable[index++] = 42;
                        state = 75;
                        continue;
                    case 75:
                        decodeTable[index++] = 43;
                        decodeTable[index++] = 44;
                        state = 88;
                        continue;
                    case 88:
                        decodeTable[index++] = 45;
                        decodeTable[index++] = 46;
                        state = 105;
                        continue;
                    case 105:
                        decodeTable[index++] = 47;
                        decodeTable[index++] = 48;
                        state = 91;
                        continue;
                    case 91:
                        decodeTable[index++] = 49;
                        decodeTable[index++] = 50;
                        state = 117;
                        continue;
                    case 117:
                        // Position 122 ('z') receives 51, and this is the last decodeTable write,
                        // so the table holds 123 entries and has none for codes above 122.
                        decodeTable[index++] = 51;
                        // index returns to 0 so that alphabetTable fills from its own start.
                        index = 0;
                        state = 243;
                        continue;
                    case 243:
                        // alphabetTable holds two 32-character sets back to back. Positions 0–31
                        // take A–Z followed by 2–7, and positions 32–63 take 0–9 followed by A–V.
                        alphabetTable[index++] = 'A';
                        alphabetTable[index++] = 'B';
                        state = cipherBytes[130] - 32;
                        continue;
                    case 50:
                        alphabetTable[index++] = 'C';
                        alphabetTable[index++] = 'D';
                        state = 53;
                        continue;
                    case 53:
                        alphabetTable[index++] = 'E';
                        alphabetTable[index++] = 'F';
                        state = 27;
                        continue;
                    case 27:
                        alphabetTable[index++] = 'G';
                        alphabetTable[index++] = 'H';
                        state = resourceChars[96] - 4715;
                        continue;
                    case 222:
                        alphabetTable[index++] = 'I';
                        alphabetTable[index++] = 'J';
                        state = sequenceBytes[50] + 6;
                        continue;
                    case 93:
                        alphabetTable[index++] = 'K';
                        alphabetTable[index++] = 'L';
                        state = 95;
                        continue;
                    case 95:
                        alphabetTable[index++] = 'M';
                        alphabetTable[index++] = 'N';
                        state = 149;
                        continue;
                    case 149:
                        alphabetTable[index++] = 'O';
                        alphabetTable[index++] = 'P';
                        state = 192;
                        continue;
                    case 192:
                        alphabetTable[index++] = 'Q';
                        alphabetTable[index++] = 'R';
                        state = chunkAlphabet[149] - 33904;
                        continue;
                    case 54:
                        alphabetTable[index++] = 'S';
                        alphabetTable[index++] = 'T';
                        state = sequenceBytes[277] - 120;
                        continue;
                    case 11:
                        alphabetTable[index++] = 'U';
                        alphabetTable[index++] = 'V';
                        state = keyBytes[495];
                        continue;
                    case 211:
                        alphabetTable[index++] = 'W';
                        alphabetTable[index++] = 'X';
                        state = 193;
                        continue;
                    case 193:
                        alphabetTable[index++] = 'Y';
                        alphabetTable[index++] = 'Z';
                        state = 81;
                        continue;
                    case 81:
                        // Positions 26 and 27 take '2' and '3', and after case 166 the digits 2–7
                        // fill 26–31. The first set therefore has 32 characters and no '0', '1',
                        // '8' or '9'.
                        alphabetTable[index++] = '2';
                        alphabetTable[index++] = '3';
                        state = offsets[452] - 21116;
                        continue;
                    case 102:
                        alphabetTable[index++] = '4';
                        alphabetTable[index++] = '5';
                        state = 166;
                        continue;
                    case 166:
                        alphabetTable[index++] = '6';
                        alphabetTable[index++] = '7';
                        state = 109;
                        continue;
                    case 109:
                        // Position 32 starts the second set with '0'. This set places 0–9 at
                        // 32–41, then letters from 'A' at 42 up to 'V' at 63.
                        alphabetTable[index++] = '0';
                        alphabetTable[index++] = '1';
                        state = 66;
                        continue;
                    case 66:
                        alphabetTable[index++] = '2';
                        alphabetTable[index++] = '3';
                        state = 121;
                        continue;
                    case 121:
                        alphabetTable[index++] = '4';
                        alphabetTable[index++] = '5';
                        state = scratchBytes[243] - 1;
                        continue;
                    case 143:
                        alphabetTable[index++] = '6';
                        alphabetTable[index++] = '7';
                        state = bufferChars[3] - 64398;
                        continue;
                    case 258:
                        alphabetTable[index++] = '8';
                        alphabetTable[index++] = '9';
                        state = 71;
                        continue;
                    case 71:
                        // 'A' appears a second time, at position 42. A value means a different
                        // character in each set, so the second set is reached by adding 32. For
                        // example, value 10 is 'K' at position 10 and 'A' at position 42.
                        alphabetTable[index++] = 'A';
                        alphabetTable[index++] = 'B';
                        state = 213;
                        continue;
                    case 213:
                        alphabetTable[index++] = 'C';
                        alphabetTable[index++] = 'D';
                        state = 130;
                        continue;
                    case 130:
                        alphabetTable[index++] = 'E';
                        alphabetTable[index++] = 'F';
                        state = 29;
                        continue;
                    case 29:
                        alphabetTable[index++] = 'G';
                        alphabetTable[index++] = 'H';
                        state = resourceChars[413] - 39348;
                        continue;
                    case 62:
                        alphabetTable[index++] = 'I';
                        alphabetTable[index++] = 'J';
                        state = sharedBytes[520] + 102;
                        continue;
                    case 182:
                        alphabetTable[index++] = 'K';
                        alphabetTable[index++] = 'L';
                        state = 22;
                        continue;
                    case 22:
                        alphabetTable[index++] = 'M';
                        alphabetTable[index++] = 'N';
                        state = lookupInts[44] - 54507;
                        continue;
                    case 0:
                        alphabetTable[index++] = 'O';
                        alphabetTable[index++] = 'P';
                        state = 120;
                        continue;
                    case 120:
                        alphabetTable[index++] = 'Q';
                        alphabetTable[index++] = 'R';
                        state = sequenceBytes[177];
                        continue;
                    case 150:
                        alphabetTable[index++] = 'S';
                        alphabetTable[index++] = 'T';
                        state = lookupInts[45] - 4080;
                        continue;
                    case 96:
                        alphabetTable[index++] = 'U';
                        alphabetTable[index++] = 'V';
                        // 'V' is written at position 63, which fills alphabetTable. This
                        // transition leads on to case 140, where decodeTable2 begins.
                        state = chunkAlphabet[324] - 58237;
                        continue;
                    case 140:
                        // index returns to 0 and decodeTable2 gets its first -1 in the same case,
                        // so the table starts at position 0.
                        index = 0;
                        decodeTable2[index++] = -1;
                        state = 90;
                        continue;
                    case 90:
                        // decodeTable2 covers codes 0–255. The low half maps characters of
                        // alphabetTable's first set at their own code, and the high half maps the
                        // second set at code plus 128. Every other position gets -1.
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 205;
                        continue;
                    case 205:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 33;
                        continue;
                    case 33:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = offsets[497] - 26616;
                        continue;
                    case 237:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 151;
                        continue;
                    case 151:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 148;
                        continue;
                    case 148:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 113;
                        continue;
                    case 113:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 7;
                        continue;
                    case 7:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 76;
                        continue;
                    case 76:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 238;
                        continue;
                    case 238:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 203;
                        continue;
                    case 203:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 126;
                        continue;
                    case 126:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 232;
                        continue;
                    case 232:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 153;
                        continue;
                    case 153:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        // An int entry minus a constant, with no range limit beyond the stored
                        // value.
                        state = offsets[208] - 17948;
                        continue;
                    case 247:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 21;
                        continue;
                    case 21:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = alphabetChars[219] - 18455;
                        continue;
                    case 28:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 114;
                        continue;
                    case 114:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = keyBytes[459] + 1;
                        continue;
                    case 128:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        // PayloadTables.PayloadBytes[228] is used as the next label directly, so
                        // it must itself be one of the case labels.
                        state = payloadBytes[228];
                        continue;
                    case 131:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        // A byte minus 200 gives -200 to 55, so no label above 55 can follow this
                        // case.
                        state = sharedBytes[69] - 200;
                        continue;
                    // Cases 24 and 127 write a single -1 each, which keeps the run aligned so that
                    // case 87 places its 26 at position 50.
                    case 24:
                        decodeTable2[index++] = -1;
                        state = 127;
                        continue;
                    case 127:
                        decodeTable2[index++] = -1;
                        state = chunkChars[277] - 45023;
                        continue;
                    case 108:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = fileChars[142] - 1769;
                        continue;
                    case 115:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 161;
                        continue;
                    case 161:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 87;
                        continue;
                    case 87:
                        decodeTable2[index++] = -1;
                        // Position 50 is the code of '2' and receives 26, matching
                        // alphabetTable[26] = '2'. The digits 2–7 then map to 26–31 at positions
                        // 50–55.
                        decodeTable2[index++] = 26;
                        state = 206;
                        continue;
                    case 206:
                        decodeTable2[index++] = 27;
                        decodeTable2[index++] = 28;
                        state = 80;
                        continue;
                    case 80:
                        decodeTable2[index++] = 29;
                        decodeTable2[index++] = 30;
                        state = sharedBytes[578] + 24;
                        continue;
                    case 172:
                        decodeTable2[index++] = 31;
                        // '7' at position 55 takes 31, and position 56 ('8') takes -1 because the
                        // first set has no 8 or 9. The codes of '0' and '1', 48 and 49, already
                        // hold -1.
                        decodeTable2[index++] = -1;
                        state = scratchBytes[135] - 80;
                        continue;
                    case 155:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 55;
                        continue;
                    case 55:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 94;
                        continue;
                    case 94:
                        // Position 61 ('=') receives 99, the same value decodeTable stores for
                        // that code.
                        decodeTable2[index++] = 99;
                        decodeTable2[index++] = -1;
                        state = 255;
                        continue;
                    case 255:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 1;
                        continue;
                    case 1:
                        // Position 65 ('A') gets 0, and the pairs that follow give 'A'–'Z' the
                        // values 0–25 at positions 65–90, matching alphabetTable positions 0–25.
                        decodeTable2[index++] = 0;
                        decodeTable2[index++] = 1;
                        state = 118;
                        continue;
                    case 118:
                        decodeTable2[index++] = 2;
                        decodeTable2[index++] = 3;
                        state = 31;
                        continue;
                    case 31:
                        decodeTable2[index++] = 4;
                        decodeTable2[index++] = 5;
                        state = scratchBytes[195] - 2;
                        continue;
                    case 145:
                        decodeTable2[index++] = 6;
                        decodeTable2[index++] = 7;
                        state = alphabetChars[189] - 46070;
                        continue;
                    case 13:
                        decodeTable2[index++] = 8;
                        decodeTable2[index++] = 9;
                        state = 70;
                        continue;
                    case 70:
                        decodeTable2[index++] = 10;
                        decodeTable2[index++] = 11;
                        state = bufferChars[411] - 51496;
                        continue;
                    case 204:
                        decodeTable2[index++] = 12;
                        decodeTable2[index++] = 13;
                        state = 78;
                        continue;
                    case 78:
                        decodeTable2[index++] = 14;
                        decodeTable2[index++] = 15;
                        state = cipherBytes[47];
                        continue;
                    case 195:
                        decodeTable2[index++] = 16;
                        decodeTable2[index++] = 17;
                        state = cachedBytes[209] - 123;
                        continue;
                    case 59:
                        decodeTable2[index++] = 18;
                        decodeTable2[index++] = 19;
                        state = bufferChars[24] - 32410;
                        continue;
                    case 162:
                        decodeTable2[index++] = 20;
                        decodeTable2[index++] = 21;
                        state = sharedBytes[416];
                        continue;
                    case 178:
                        decodeTable2[index++] = 22;
                        decodeTable2[index++] = 23;
                        state = 119;
                        continue;
                    case 119:
                        decodeTable2[index++] = 24;
                        decodeTable2[index++] = 25;
                        state = resourceChars[402] - 53504;
                        continue;
                    // From position 91 through 175 every entry is -1. This covers the lower-case
                    // codes 97–122 in the low half and high-half positions 128–175, the offset
                    // codes below '0'.
                    case 147:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = sharedBytes[99];
                        continue;
                    case 72:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 6;
                        continue;
                    case 6:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = offsets[453] - 64792;
                        continue;
                    case 45:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 239;
                        continue;
                    case 239:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = sharedBytes[377] + 82;
                        continue;
                    case 198:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = sharedBytes[11];
                        continue;
                    case 100:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = scratchBytes[241] + 210;
                        continue;
                    case 214:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 139;
                        continue;
                    case 139:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = bufferChars[232] - 50303;
                        continue;
                    case 252:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 165;
                        continue;
                    case 165:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 249;
                        continue;
                    case 249:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 63;
                        continue;
                    case 63:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 83;
                        continue;
                    case 83:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 188;
                        continue;
                    case 188:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 122;
                        continue;
                    case 122:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = lookupInts[91] - 1905;
                        continue;
                    case 230:
                        decodeTable2[index++] = -1;
                        // Between this case's two writes, byte 173 of TeaDecryptor.ScratchBytes is
                        // replaced by its XOR with byte 155, masked with 65, which keeps only bits
                        // 0 and 6. For example, 0x47 ^ 0x06 = 0x41, and 0x41 & 65 = 65. No
                        // transition in this method reads entry 173 or 155, so the state path here
                        // does not depend on the change, but the byte stays modified after the
                        // call.
                        TeaDecryptor.ScratchBytes[173] = (byte)((TeaDecryptor.ScratchBytes[173] ^ TeaDecryptor.ScratchBytes[155]) & 65);
                        decodeTable2[index++] = -1;
                        state = sharedBytes[16] + 142;
                        continue;
                    case 197:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = chunkAlphabet[49] - 30024;
                        continue;
                    case 97:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 175;
                        continue;
                    case 175:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = fileChars[17] - 9333;
                        continue;
                    case 160:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 250;
                        continue;
                    case 250:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 200;
                        continue;
                    case 200:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 42;
                        continue;
                    case 42:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 77;
                        continue;
                    case 77:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 231;
                        continue;
                    case 231:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = scratchBytes[208] - 77;
                        continue;
                    case 111:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        // The difference of two cached bytes ranges from -255 to 255, and changing
                        // either entry alters which case follows.
                        state = cachedBytes[109] - cachedBytes[306];
                        continue;
                    case 69:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 217;
                        continue;
                    case 217:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = bufferChars[91] - 29953;
                        continue;
                    case 132:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 18;
                        continue;
                    case 18:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = alphabetChars[123] - 10678;
                        continue;
                    case 256:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 236;
                        continue;
                    case 236:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = scratchBytes[154] - 140;
                        continue;
                    case 25:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = resourceChars[23] - 63193;
                        continue;
                    case 210:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 170;
                        continue;
                    case 170:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 36;
                        continue;
                    case 36:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 4;
                        continue;
                    case 4:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 84;
                        continue;
                    case 84:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 242;
                        continue;
                    case 242:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 251;
                        continue;
                    case 251:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 241;
                        continue;
                    case 241:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = cachedBytes[93];
                        continue;
                    case 164:
                        decodeTable2[index++] = -1;
                        // Position 176 is 128 plus the code of '0' and receives 0. This opens the
                        // high half, which maps 0–9 to 0–9 and A–V to 10–31.
                        decodeTable2[index++] = 0;
                        state = 246;
                        continue;
                    case 246:
                        decodeTable2[index++] = 1;
                        decodeTable2[index++] = 2;
                        // Like the case 34 transition, this one subtracts two bytes of the same
                        // array, giving -255 to 255.
                        state = payloadBytes[147] - payloadBytes[93];
                        continue;
                    case 219:
                        decodeTable2[index++] = 3;
                        decodeTable2[index++] = 4;
                        state = 60;
                        continue;
                    case 60:
                        decodeTable2[index++] = 5;
                        decodeTable2[index++] = 6;
                        state = offsets[180] - 21352;
                        continue;
                    case 89:
                        decodeTable2[index++] = 7;
                        decodeTable2[index++] = 8;
                        state = resourceChars[432] - 6449;
                        continue;
                    case 216:
                        decodeTable2[index++] = 9;
                        // Position 185 (128 + '9') takes 9, and -1 follows for the offset codes
                        // between '9' and 'A'.
                        decodeTable2[index++] = -1;
                        state = 23;
                        continue;
                    case 23:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = sharedBytes[204] + 181;
                        continue;
                    case 202:
                        // Position 189, which is 128 plus 61, receives 99, repeating the low
                        // half's '=' entry 128 places higher.
                        decodeTable2[index++] = 99;
                        decodeTable2[index++] = -1;
                        state = resourceChars[277] - 15021;
                        continue;
                    case 15:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 98;
                        continue;
                    case 98:
                        // Position 193 is 128 plus 65 ('A') and receives 10, matching
                        // alphabetTable[42] = 'A'. For example, 'K' (75) looks up position 203,
                        // which holds 20, and alphabetTable[32 + 20] is 'K'.
                        decodeTable2[index++] = 10;
                        decodeTable2[index++] = 11;
                        state = bufferChars[335] - 31480;
                        continue;
                    case 129:
                        decodeTable2[index++] = 12;
                        decodeTable2[index++] = 13;
                        state = 223;
                        continue;
                    case 223:
                        decodeTable2[index++] = 14;
                        decodeTable2[index++] = 15;
                        state = 185;
                        continue;
                    case 185:
                        decodeTable2[index++] = 16;
                        decodeTable2[index++] = 17;
                        state = 254;
                        continue;
                    case 254:
                        decodeTable2[index++] = 18;
                        decodeTable2[index++] = 19;
                        state = 233;
                        continue;
                    case 233:
                        decodeTable2[index++] = 20;
                        decodeTable2[index++] = 21;
                        state = scratchBytes[204] + 16;
                        continue;
                    case 48:
                        decodeTable2[index++] = 22;
                        decodeTable2[index++] = 23;
                        state = keyBytes[46];
                        continue;
                    case 64:
                        decodeTable2[index++] = 24;
                        decodeTable2[index++] = 25;
                        state = sequenceBytes[175] + 75;
                        continue;
                    case 133:
                        // Cases 133 and 26 each write one value, 26 at position 209 and 27 at
                        // position 210, which keeps the pairs after them on the right positions.
                        decodeTable2[index++] = 26;
                        state = 26;
                        continue;
                    case 26:
                        decodeTable2[index++] = 27;
                        state = cipherBytes[6] + 46;
                        continue;
                    case 52:
                        decodeTable2[index++] = 28;
                        decodeTable2[index++] = 29;
                        // Dividing a byte by 6 gives 0 to 42, so only low labels can follow this
                        // case.
                        state = sequenceBytes[39] / 6;
                        continue;
                    case 14:
                        decodeTable2[index++] = 30;
                        // 'V' (86) plus 128 is position 214, which receives 31, the last value of
                        // the second set. Every position from 215 to 255 gets -1.
                        decodeTable2[index++] = 31;
                        state = 12;
                        continue;
                    case 12:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = payloadBytes[193];
                        continue;
                    case 125:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 3;
                        continue;
                    case 3:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = scratchBytes[34];
                        continue;
                    case 73:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 30;
                        continue;
                    case 30:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = fileChars[181] - 60445;
                        continue;
                    case 180:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 103;
                        continue;
                    case 103:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 183;
                        continue;
                    case 183:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 136;
                        continue;
                    case 136:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 79;
                        continue;
                    case 79:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = scratchBytes[114] + 6;
                        continue;
                    case 208:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = fileChars[42] - 24655;
                        continue;
                    case 19:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        // A byte plus 196 gives 196 to 451, a range that includes 220, the case
                        // that appears next.
                        state = scratchBytes[191] + 196;
                        continue;
                    case 220:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 159;
                        continue;
                    case 159:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 156;
                        continue;
                    case 156:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 146;
                        continue;
                    case 146:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 107;
                        continue;
                    case 107:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 169;
                        continue;
                    case 169:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = 227;
                        continue;
                    case 227:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = fileChars[228] - 51393;
                        continue;
                    case 199:
                        decodeTable2[index++] = -1;
                        decodeTable2[index++] = -1;
                        state = scratchBytes[157] + 33;
                        continue;
                    case 104:
                        // Position 255 takes the final -1, bringing the count to 256, so every
                        // value 0–255 has an entry. index is left at 256 when the method returns.
                        decodeTable2[index++] = -1;
                        return;
                }
        }
    }
}

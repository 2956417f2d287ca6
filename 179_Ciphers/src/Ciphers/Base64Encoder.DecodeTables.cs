/*
 * Builds lookup tables for three symbol sets: a character alphabet and reverse map for the
 * 64-symbol set, then a 64-entry alphabet joining two 32-symbol sets. A 256-entry byte map holds
 * both 32-symbol sets' reverse values, the second set shifted up by 128. In both reverse maps,
 * unlisted symbols read -1 and '=' reads a padding marker.
 */
namespace Ciphers
{
	internal sealed partial class Base64Encoder : QueryConfigurator
	{
		internal void BuildDecodeTables()
		{
			const string base64Symbols = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
			const string base32Symbols = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
			const string base32HexSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUV";
			const sbyte PaddingMarker = 99;
			const int AsciiTableLength = 123;
			const int HexTableOffset = 128;
			const int ByteTableLength = 256;

			for (int i = 0; i < base64Symbols.Length; i++)
			{
				Base64Alphabet[i] = base64Symbols[i];
			}

			for (int i = 0; i < AsciiTableLength; i++)
			{
				AsciiDecodeTable[i] = -1;
			}
			for (int i = 0; i < base64Symbols.Length; i++)
			{
				// Length 123 covers 'z' (122); 'a' (97), for example, maps to 26.
				AsciiDecodeTable[base64Symbols[i]] = (sbyte)i;
			}
			AsciiDecodeTable['='] = PaddingMarker;

			int index = 0;
			for (int i = 0; i < base32Symbols.Length; i++)
			{
				Base64UrlAlphabet[index++] = base32Symbols[i];
			}
			for (int i = 0; i < base32HexSymbols.Length; i++)
			{
				Base64UrlAlphabet[index++] = base32HexSymbols[i];
			}

			for (int i = 0; i < ByteTableLength; i++)
			{
				ByteDecodeTable[i] = -1;
			}
			for (int i = 0; i < base32Symbols.Length; i++)
			{
				ByteDecodeTable[base32Symbols[i]] = (sbyte)i;
			}
			ByteDecodeTable['='] = PaddingMarker;
			for (int i = 0; i < base32HexSymbols.Length; i++)
			{
				// Symbols are all below 128, so the offset keeps the sets apart: '0' (48) lands at
				// 176 with value 0.
				ByteDecodeTable[HexTableOffset + base32HexSymbols[i]] = (sbyte)i;
			}
			ByteDecodeTable[HexTableOffset + '='] = PaddingMarker;
		}
	}
}

/*
 * Turns a comma-separated list of key=value pairs into a canonical form, tests whether a field
 * list occurs inside other text, derives a key to hash bytes, and assembles a nested record.
 * SplitCsvLine calls ParseCsvFields over and over on a one-element string array that carries the
 * unread remainder between calls. It sorts the collected pairs and joins them again. Any parse
 * mismatch or exception returns the input unchanged.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using MelmeTro.core.j2cs;
namespace Ciphers{
internal sealed partial class AsymmetricKeyExporter {
	public static int[] Offsets;
	public static Pattern ActiveStore;

	/// <summary>
	/// Puts the processor, which carries e, inside a new SequenceReader and appends that reader to
	/// b; c is attached as a child only when it is non-null.
	/// </summary>
	private static void BuildRecord(BitStringWriter b,ExtendedProcessor c,StringChecker e) {
		ResponseProcessor processor = new ResponseProcessor();
		((Buffer)processor.Helper).Value = ContextHolder.DecodeString(110437789,6,typeof(BufferedCodec));
		processor.Buffer.Checker = e;
		SequenceReader sequence = new SequenceReader();
		sequence.reader.Value = StringDecoder.DecodeString(657491263,typeof(ResourceProvider),7);
		sequence.nodes.Processor = processor;
		if (c != null) {
			sequence.bits.AddChild(c);
		}
		b.AddChild(sequence);
	}

	/// <summary>
	/// Derives a 20-byte key block from salt c, a fixed password and salt text e, then hashes b
	/// with that key; any failure is rethrown as TextCodecException code 222.
	/// </summary>
	private static byte[] ComputeHash(byte[] b,byte[] c,string e) {
		KeyDeriver deriver = new KeyDeriver();
		deriver.SetSalt(c);
		deriver.SetPassword(StringTable2.DecodeString(1617502829,typeof(IBlockWriter),7));
		deriver.SetSaltText(e);
		try {
			byte[] key = (byte[])deriver.DeriveKeyBlockChained(1,20);
			return BlowfishEncryptor.ComputeHashBytes<HashAlgorithm>(new StringTable(key),b,791,836) as byte[];
		}catch (System.Exception) {
			throw new TextCodecException(222,SecureBlobLoader.DecodeString(2,1889559610,'\u0013'));
		}
	}

	/// <summary>
	/// Pulls one token off the front of b[0] and writes the unread rest back into b[0]; returns
	/// null for a null, empty or blank input, or for a quoted token with no closing quote.
	/// </summary>
	private static string ParseCsvFields(string[] b) {
		ByteBuffer token;
		if (b == null || b.Length <= 0 || b[0] == null) {
			return null;
		}
		b[0] = CipherHelpers.NormalizeName<string>(b[0],516,564);
		if (LengthHelper.GetLength<string>(b[0],743,718) == 0) {
			return null;
		}
		// A lone '=' or ',' is returned as a one-character token, so the caller sees separators as
		// tokens of their own.
		if (PrivateKeyDecoder.ReadCharAt<string>(b[0],0,937,'ϥ') == '=' ||
		    PrivateKeyDecoder.ReadCharAt<string>(b[0],0,685,'ˡ') == ',') {
			token = new ByteBuffer(KeyContainerBase.ExtractSubstring<string>(b[0],0,1,74,114));
			b[0] = SymmetricCipher2.DecodeString<string>(b[0],1,'˘',655);
			return ResourceBlob.ConvertToString<object>(token,'Ȩ',599);
		}
		if (PrivateKeyDecoder.ReadCharAt<string>(b[0],0,84,'\u0018') == '"') {
			int e = 1;
			// Quoted token: a backslash skips the next character, so an escaped quote does not end
			// the token; the returned token keeps both quotes.
			while(e < LengthHelper.GetLength<string>(b[0],517,556)) {
				if (PrivateKeyDecoder.ReadCharAt<string>(b[0],e,815,'ͣ') == '\\') {
					e += 2;
					continue ;
				}
				if (PrivateKeyDecoder.ReadCharAt<string>(b[0],e,469,'ƙ') == '"') {
					token = new ByteBuffer(KeyContainerBase.ExtractSubstring<string>(b[0],0,e+1,176,136));
					b[0] = SymmetricCipher2.DecodeString<string>(b[0],e+1,'Ţ',309);
					return ResourceBlob.ConvertToString<object>(token,'˄',699);
				}
				e++;
			}
			return null;
		}
		// Bare token: reads up to the first unescaped ',' or '=' and leaves that separator at the
		// start of b[0] for the next call.
		int i = 0;
		do {
			if (PrivateKeyDecoder.ReadCharAt<string>(b[0],i,852,'̘') == '\\') {
				i += 2;
				continue ;
			}
			if (PrivateKeyDecoder.ReadCharAt<string>(b[0],i,2,'N') == ',' ||
			    PrivateKeyDecoder.ReadCharAt<string>(b[0],i,249,'µ') == '=') {
				token = new ByteBuffer(b[0].Substring(0,i));
				b[0] = b[0].Substring(i);
				return token.ToString();
			}
			i++;
		} while(i < b[0].Length);
		// No separator found, so the whole remainder becomes the token.
		token = new ByteBuffer(b[0]);
		b[0] = StringTable.DecodeString(1115147796,6,null);
		return token.ToString();
	}

	public static string SplitCsvLine(string b) {
		string result = StringTable.DecodeString(1115147795,1,b);
		try {
			JavaVector keys = new JavaVector();
			JavaVector values = new JavaVector();
			string[] rest = new string[1];
			rest[0] = b;
			// Each pass reads key, separator, value and then the trailing separator; for example
			// "b=2,a=1" yields the pairs (b,2) and (a,1).
			while(LengthHelper.GetLength<string>(rest[0],143,166) > 0) {
				string key = ParseCsvFields(rest);
				if (TextMatcher.TextMatch<string,string>(ParseCsvFields(rest),StringResolver.DecodeString(null,1,null,985241096),491,445)) {
					return b;
				}
				string value = ParseCsvFields(rest);
				Compressor.AppendToList<ArrayList,object>(keys,key,'ƾ',457);
				Compressor.AppendToList<ArrayList,object>(values,value,'ώ',953);
				string separator = ParseCsvFields(rest);
				// End of input with no trailing separator is the normal exit.
				if (separator == null && LengthHelper.GetLength<string>(rest[0],964,1005) == 0) {
					break ;
				}
				if (TextMatcher.TextMatch<string,string>(separator,StringTable.DecodeString(1115145577,2,null),763,685)) {
					return b;
				}
			}
			for(int i = 0; i < keys.Size(); i++) {
				if (TextMatcher.TextMatch<string,string>((string)keys.Get(i),EncodedRecord.DecodeString(null,2130591137,8,5),171,255)) {
					keys.SetElementAt(EncodedRecord.DecodeString(null,2130590740,3,5),i);
				}
			}
			// Bubble sort by key and then by value, so equal keys keep a fixed order; "b=2,a=1"
			// becomes a=1 then b=2.
			for(int i = 0; i < keys.Size(); i++) {
				for(int j = keys.Size()-1; j > i; j--) {
					string keyA = (string)keys.Get(j-1);
					string keyB = (string)keys.Get(j);
					string valueA = (string)values.Get(j-1);
					string valueB = (string)values.Get(j);
					if (ResourceDecryptor.CompareValues<string,string>(keyA,keyB,996,'ϔ') > 0 ||
					    (ResourceDecryptor.CompareValues<string,string>(keyA,keyB,836,'ʹ') == 0 &&
					     ResourceDecryptor.CompareValues<string,string>(valueA,valueB,835,'ͳ') > 0)) {
						keys.SetElementAt(keyB,j-1);
						values.SetElementAt(valueB,j-1);
						keys.SetElementAt(keyA,j);
						values.SetElementAt(valueA,j);
					}
				}
			}
			// The joiner goes before every pair except the first, because result is only extended
			// once it is non-empty.
			for(int i = 0; i < keys.Size(); i++) {
				if (LengthHelper.GetLength<string>(result,507,466) > 0) {
					result = DirectoryScanner.ConcatPaths<string,string>(result,StringTable.DecodeString(1115145583,4,b),'̂',855);
				}
				result = string.Concat(new object[] {
					result,
					keys.Get(i),
					StringResolver.DecodeString(null,0,null,985241097),
					values.Get(i)
				});
			}
		}catch (System.Exception) {
			// Any exception gives back the original text.
			result = b;
		}
		return result;
	}

	public static bool ContainsField(string b,string c) {
		// A direct match needs no normalization.
		if (XteaCryptoTransform.IndexOfText<string,string>(c,b,761,'ˣ') >= 0) {
			return true;
		}
		// Spaces at the start of each field are skipped. Each unquoted comma inserts a separator
		// at the front and resets position, so each new field is written at the front of the
		// buffer; for "a,b" the buffer becomes b, separator, a.
		ByteBuffer buffer = new ByteBuffer();
		int position = 0;
		bool quoted = false;
		for(int i = 0; i < LengthHelper.GetLength<string>(b,276,317); i++) {
			char ch = PrivateKeyDecoder.ReadCharAt<string>(b,i,866,'̮');
			if (position == 0 && ch == ' ') {
				continue ;
			}
			if (!quoted && ch == ',') {
				position = 0;
				buffer.Insert(0,EncodedRecord.DecodeString(null,2130590281,1,13));
				continue ;
			}
			if (ch == '"') {
				quoted = !quoted;
			}
			buffer.Insert(position++,KeyStore.DecodeText<object>((object)ch,663,'˘'));
		}
		return c.IndexOf(buffer.ToString()) >= 0;
	}
}
}

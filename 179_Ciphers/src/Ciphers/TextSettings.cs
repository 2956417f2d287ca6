/*
 * Holds a decoding charset name (state.Label), an encoding charset name (encodeCharset) and a list
 * of candidate charsets, all chosen by a mode of 0 or 1. The default constructor picks mode 1 when
 * GetCodePage returns 932 for the encoding from GetUtf8Encoding, and mode 0 otherwise. GetValue
 * joins the two names into one string, and SplitAtSeparator parses such a string back into the two
 * names. DecodeAscii and ToBytes use these names and fall back to UTF-8 decoding or to the default
 * encoding when a name is null or empty.
 */
using System;
using System.Resources;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Web;
using MelmeTro;
using MelmeTro.core;
using MelmeTro.core.j2cs;
using EvdeFen.AppServer;
using System.Security.Cryptography;
namespace Ciphers
{
internal sealed class  TextSettings : ByteConverter{
	/// <summary>
	/// Filled once, with two decoded entries, by the static constructor.
	/// </summary>
	private static JavaVector defaultCharsets;
	private string encodeCharset;
	/// <summary>
	/// Index holds the mode, and Label holds the charset name used for decoding.
	/// </summary>
	private NamedValue.LabelEntry state;
	
	private JavaVector charsets=new JavaVector();
	
	[System.Security.SecuritySafeCritical]
	static TextSettings(){
		ResourceProvider.RegisterResourceResolver();
		defaultCharsets=new JavaVector();
		defaultCharsets.AddElement(StringTable.DecodeString(1115147793,3,null));
		defaultCharsets.AddElement(CertificateSlot.ResolveString(5L,4,417223846));
	}
	
	/// <summary>
	/// With init false, Configure is not called, so the mode, both names and the charset list keep
	/// their initial values.
	/// </summary>
	public   TextSettings(bool init):base(){
		if (init){
			if (JavaArrayList.GetCodePage<System.Text.Encoding>(ByteConverter.GetUtf8Encoding(), 737, 714) == 932){
				Configure(1);
			}else {
				Configure(0);
			}
		}
	}
	
	public   TextSettings():this(true){
	}
	
	internal void  Configure(int mode){
		// Any mode outside 0..1, such as -1 or 2, falls back to 0.
		if (!(mode < 0 || mode >= 2))
			state.Index=mode;
		else
			state.Index=0;

		// The list is rebuilt on each call so that entries never pile up: each mode adds two
		// entries, and then a shared third entry follows.
		charsets=new JavaVector();
		if (state.Index == 1){
			encodeCharset=ConfigWriter.DecodeString(1221375229,3L,2);
			state.Label=StringTable.DecodeString(1115147798,4,null);
			charsets.AddElement(StringTable.DecodeString(1115147796,6,null));
			charsets.AddElement(CertificateSlot.ResolveString(5L,2,417223840));
		}else {
			// Clearing both names makes DecodeAscii and ToBytes use their default codecs.
			state.Label=null;
			encodeCharset=null;
			charsets.AddElement(StringTable.DecodeString(1115147798,4,null));
			charsets.AddElement(CertificateSlot.ResolveString(3L,2,417223840));
		}
		charsets.AddElement(ConfigWriter.DecodeString(1221375225,4L,6));
	}
	
	internal int GetMode(){
		int typ=state.Index;
		return typ;
	}
	
	internal string GetValue(){
		string value;
		if (state.Label != null)
			value=state.Label;
		else
			value=StringTable.DecodeString(1115147794,0,null);

		// Example: with label "A" and charset "B", the result is "A", then the separator, then
		// "B". If the two names are equal, the result is just "A", and an empty value gets "B"
		// with no separator.
		if (encodeCharset != null && LengthHelper.GetLength<string>(encodeCharset,665,688) > 0){
			if (!PrimeSieve.StringEquals<string, string>(value, encodeCharset,343,'ŝ')){
				if (LengthHelper.GetLength<string>(value,32,9) > 0)
					value=DirectoryScanner.ConcatPaths<string, string>(value,EncodedRecord.DecodeString(null,2130587910,4,4),'/',122);
				value=value + encodeCharset;
			}
		}
		return value;
	}
	
	/// <summary>
	/// Example: "A" + separator + "B" sets Label to "A" and encodeCharset to the text starting one
	/// character after the separator's position. Without a separator, both names are set to the
	/// whole string.
	/// </summary>
	internal void  SplitAtSeparator(string target){
		int pos;
		if (target == null)
			target=StringTable.DecodeString(1115147794,0,target);
		pos=XteaCryptoTransform.IndexOfText<string, string>(target,EncodedRecord.DecodeString(null,2130587910,4,0),668,'ʆ');
		state.Label=(pos == -1 ? target : MelmeTro.core.j2cs.Converter.GetSubstring(target,0,pos));
		encodeCharset=(pos == -1 ? target : MelmeTro.core.j2cs.Converter.GetSubstring(target,pos + 1));
	}
	
	internal string DecodeAscii(byte[] body){
		string retVal;
		// A null or empty label means UTF-8 decoding.
		if (state.Label == null||LengthHelper.GetLength<string>(state.Label,77,100) <=0 ){
			retVal=ByteConverter.DecodeUtf8(body);
		}else {
			retVal=ByteConverter.DecodeWithName(body, state.Label);
		}
		return retVal;
	}
	
	internal byte[] ToBytes(string token){
		byte[] stuff;
		// A null or empty encoding name means EncodeDefault is used.
		if (encodeCharset == null||LengthHelper.GetLength<string>(encodeCharset,178,155) <= 0)
			stuff=ByteConverter.EncodeDefault(token);
		else
			stuff=ByteConverter.EncodeWithName(token, encodeCharset);

		return stuff;
	}
}
}

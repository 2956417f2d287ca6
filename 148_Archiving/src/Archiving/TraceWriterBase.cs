/*
 * Translates between W3C XML Signature and XML Encryption algorithm URIs and short upper-case
 * names, in both directions. Results go into a caller-supplied TextBuffer through dRo, or come
 * back as a string or small integer index. Every comparison goes through the static IsMatch, so
 * all the if-chains share one matching rule. A second group of string helpers reuses the single
 * workBuffer field, so each call overwrites what the previous call left there. The remaining
 * members forward to the XmlDocumentNode held in Context and check it for null first, so until
 * SetContext is called they do nothing or return 0.
 */
namespace Archiving 
{
/// <summary>
/// The CopyNode helpers further down take a separate FeedParser argument and work on it, not on
/// this instance.
/// </summary>
internal class TraceWriterBase : FeedParser
{
	/// <summary>
	/// Null after either constructor, and changed only through SetContext or by subclasses and
	/// same-assembly code, since it is protected internal.
	/// </summary>
	protected internal XmlDocumentNode Context;
	/// <summary>
	/// Shared by BufferContains, the FormatWith methods, AppendTrimmed, TruncateToLength,
	/// ExtractSubstring and IndexOfInBuffer; calls from several threads on one instance would
	/// interleave on it.
	/// </summary>
	private TextBuffer workBuffer = new TextBuffer();
	protected internal TextBuffer Scratch = new TextBuffer();
	protected internal TextBuffer Staging = new TextBuffer();

	/// <summary>
	/// The parameterless form hands a null owner and a fresh object as state to FeedParser.
	/// </summary>
	public TraceWriterBase() : base(null, new object())
	{
		Context = null;
	}

	public TraceWriterBase(object owner, object state) : base(owner, state)
	{
		Context = null;
	}

	/// <summary>
	/// Tests the URI against eight transform identifiers in order and passes the first match's
	/// short name to output.dRo. An unmatched URI, such as a custom transform URI, is passed
	/// through unchanged, so output gets exactly one dRo call per invocation.
	/// </summary>
	public void AppendTransformName(string uri, TextBuffer output)
	{
		if (IsMatch(uri, "http://www.w3.org/2000/09/xmldsig#enveloped-signature"))
		{
			output.dRo("ENVELOPED");
		}
		else if (IsMatch(uri, "http://www.w3.org/2000/09/xmldsig#base64"))
		{
			output.dRo("BASE64");
		}
		else if (IsMatch(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315"))
		{
			output.dRo("C14N");
		}
		else if (IsMatch(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments"))
		{
			output.dRo("C14N_COMMENTS");
		}
		else if (IsMatch(uri, "http://www.w3.org/2006/12/xml-c14n11"))
		{
			output.dRo("C14N11");
		}
		else if (IsMatch(uri, "http://www.w3.org/2006/12/xml-c14n11#WithComments"))
		{
			output.dRo("C14N11_COMMENTS");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/10/xml-exc-c14n#"))
		{
			output.dRo("EXC_C14N");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments"))
		{
			output.dRo("EXC_C14N_COMMENTS");
		}
		else
		{
			output.dRo(uri);
		}
	}

	/// <summary>
	/// Unlike AppendTransformName there is no else branch, so an unrecognised digest URI leaves
	/// output untouched.
	/// </summary>
	public void AppendDigestName(string uri, TextBuffer output)
	{
		if (IsMatch(uri, "http://www.w3.org/2000/09/xmldsig#sha1"))
		{
			output.dRo("SHA1");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#sha224"))
		{
			output.dRo("SHA224");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmlenc#sha256"))
		{
			output.dRo("SHA256");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#sha384"))
		{
			output.dRo("SHA384");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmlenc#sha512"))
		{
			output.dRo("SHA512");
		}
	}

	/// <summary>
	/// Reduces an MGF1 URI to the bare digest name, so "...#mgf1sha256" yields "SHA256", the same
	/// text AppendDigestName gives for its own SHA-256 URI. Unknown URIs write nothing.
	/// </summary>
	public void AppendMgfName(string uri, TextBuffer output)
	{
		if (IsMatch(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha1"))
		{
			output.dRo("SHA1");
		}
		else if (IsMatch(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha224"))
		{
			output.dRo("SHA224");
		}
		else if (IsMatch(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha256"))
		{
			output.dRo("SHA256");
		}
		else if (IsMatch(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha384"))
		{
			output.dRo("SHA384");
		}
		else if (IsMatch(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha512"))
		{
			output.dRo("SHA512");
		}
	}

	/// <summary>
	/// Has the same six canonicalization entries as AppendTransformName, but without the enveloped
	/// and base64 entries and without the fallback, so other transform URIs write nothing.
	/// </summary>
	public void AppendCanonicalName(string uri, TextBuffer output)
	{
		if (IsMatch(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315"))
		{
			output.dRo("C14N");
		}
		else if (IsMatch(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments"))
		{
			output.dRo("C14N_COMMENTS");
		}
		else if (IsMatch(uri, "http://www.w3.org/2006/12/xml-c14n11"))
		{
			output.dRo("C14N11");
		}
		else if (IsMatch(uri, "http://www.w3.org/2006/12/xml-c14n11#WithComments"))
		{
			output.dRo("C14N11_COMMENTS");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/10/xml-exc-c14n#"))
		{
			output.dRo("EXC_C14N");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments"))
		{
			output.dRo("EXC_C14N_COMMENTS");
		}
	}

	/// <summary>
	/// Covers RSA with five SHA variants plus MD5, DSA-SHA1, HMAC-SHA1 and ECDSA with five SHA
	/// variants, thirteen entries in all. Any other URI writes nothing.
	/// </summary>
	public void AppendSignatureName(string uri, TextBuffer output)
	{
		if (IsMatch(uri, "http://www.w3.org/2000/09/xmldsig#rsa-sha1"))
		{
			output.dRo("RSA-SHA1");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224"))
		{
			output.dRo("RSA-SHA224");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"))
		{
			output.dRo("RSA-SHA256");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384"))
		{
			output.dRo("RSA-SHA384");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512"))
		{
			output.dRo("RSA-SHA512");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-md5"))
		{
			output.dRo("RSA-MD5");
		}
		else if (IsMatch(uri, "http://www.w3.org/2000/09/xmldsig#dsa-sha1"))
		{
			output.dRo("DSA-SHA1");
		}
		else if (IsMatch(uri, "http://www.w3.org/2000/09/xmldsig#hmac-sha1"))
		{
			output.dRo("HMAC-SHA1");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1"))
		{
			output.dRo("ECDSA-SHA1");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224"))
		{
			output.dRo("ECDSA-SHA224");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256"))
		{
			output.dRo("ECDSA-SHA256");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384"))
		{
			output.dRo("ECDSA-SHA384");
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512"))
		{
			output.dRo("ECDSA-SHA512");
		}
	}

	/// <summary>
	/// Reverses AppendTransformName. A recognised short name becomes its URI, and anything else,
	/// for example a full URI, is passed to dRo unchanged, so callers may feed in either form.
	/// </summary>
	public void AppendTransformUri(string name, TextBuffer output)
	{
		if (IsMatch(name, "ENVELOPED"))
		{
			output.dRo("http://www.w3.org/2000/09/xmldsig#enveloped-signature");
		}
		else if (IsMatch(name, "BASE64"))
		{
			output.dRo("http://www.w3.org/2000/09/xmldsig#base64");
		}
		else if (IsMatch(name, "C14N"))
		{
			output.dRo("http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
		}
		else if (IsMatch(name, "C14N_COMMENTS"))
		{
			output.dRo("http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments");
		}
		else if (IsMatch(name, "C14N11"))
		{
			output.dRo("http://www.w3.org/2006/12/xml-c14n11");
		}
		else if (IsMatch(name, "C14N11_COMMENTS"))
		{
			output.dRo("http://www.w3.org/2006/12/xml-c14n11#WithComments");
		}
		else if (IsMatch(name, "EXC_C14N"))
		{
			output.dRo("http://www.w3.org/2001/10/xml-exc-c14n#");
		}
		else if (IsMatch(name, "EXC_C14N_COMMENTS"))
		{
			output.dRo("http://www.w3.org/2001/10/xml-exc-c14n#WithComments");
		}
		else
		{
			output.dRo(name);
		}
	}

	/// <summary>
	/// Besides the five names AppendDigestName produces, this also accepts "MD5". The SHA-256 and
	/// SHA-512 URIs sit in the xmlenc namespace, while SHA-224 and SHA-384 use xmldsig-more,
	/// matching AppendDigestName. Unknown names write nothing.
	/// </summary>
	public void AppendDigestUri(string name, TextBuffer output)
	{
		if (IsMatch(name, "SHA1"))
		{
			output.dRo("http://www.w3.org/2000/09/xmldsig#sha1");
		}
		else if (IsMatch(name, "SHA224"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#sha224");
		}
		else if (IsMatch(name, "SHA256"))
		{
			output.dRo("http://www.w3.org/2001/04/xmlenc#sha256");
		}
		else if (IsMatch(name, "SHA384"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#sha384");
		}
		else if (IsMatch(name, "SHA512"))
		{
			output.dRo("http://www.w3.org/2001/04/xmlenc#sha512");
		}
		else if (IsMatch(name, "MD5"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#md5");
		}
	}

	/// <summary>
	/// Canonicalization-only counterpart of AppendTransformUri. Unknown names produce no dRo call
	/// at all.
	/// </summary>
	public void AppendCanonicalUri(string name, TextBuffer output)
	{
		if (IsMatch(name, "C14N"))
		{
			output.dRo("http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
		}
		else if (IsMatch(name, "C14N_COMMENTS"))
		{
			output.dRo("http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments");
		}
		else if (IsMatch(name, "C14N11"))
		{
			output.dRo("http://www.w3.org/2006/12/xml-c14n11");
		}
		else if (IsMatch(name, "C14N11_COMMENTS"))
		{
			output.dRo("http://www.w3.org/2006/12/xml-c14n11#WithComments");
		}
		else if (IsMatch(name, "EXC_C14N"))
		{
			output.dRo("http://www.w3.org/2001/10/xml-exc-c14n#");
		}
		else if (IsMatch(name, "EXC_C14N_COMMENTS"))
		{
			output.dRo("http://www.w3.org/2001/10/xml-exc-c14n#WithComments");
		}
	}

	/// <summary>
	/// Uses the same thirteen name and URI pairs as AppendSignatureName, in the same order. Unknown
	/// names write nothing.
	/// </summary>
	public void AppendSignatureUri(string name, TextBuffer output)
	{
		if (IsMatch(name, "RSA-SHA1"))
		{
			output.dRo("http://www.w3.org/2000/09/xmldsig#rsa-sha1");
		}
		else if (IsMatch(name, "RSA-SHA224"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#rsa-sha224");
		}
		else if (IsMatch(name, "RSA-SHA256"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
		}
		else if (IsMatch(name, "RSA-SHA384"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#rsa-sha384");
		}
		else if (IsMatch(name, "RSA-SHA512"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#rsa-sha512");
		}
		else if (IsMatch(name, "RSA-MD5"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#rsa-md5");
		}
		else if (IsMatch(name, "DSA-SHA1"))
		{
			output.dRo("http://www.w3.org/2000/09/xmldsig#dsa-sha1");
		}
		else if (IsMatch(name, "HMAC-SHA1"))
		{
			output.dRo("http://www.w3.org/2000/09/xmldsig#hmac-sha1");
		}
		else if (IsMatch(name, "ECDSA-SHA1"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1");
		}
		else if (IsMatch(name, "ECDSA-SHA224"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224");
		}
		else if (IsMatch(name, "ECDSA-SHA256"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256");
		}
		else if (IsMatch(name, "ECDSA-SHA384"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384");
		}
		else if (IsMatch(name, "ECDSA-SHA512"))
		{
			output.dRo("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512");
		}
	}

	/// <summary>
	/// Numbers the six canonicalization names 0 to 5 in the order AppendCanonicalNameByIndex
	/// decodes them. An unknown name also yields 0 and cannot be told apart from "C14N". Example:
	/// "C14N11_COMMENTS" gives 3, and 3 fed back produces "C14N11_COMMENTS".
	/// </summary>
	public int GetCanonicalIndex(string name)
	{
		int index;
		if (IsMatch(name, "C14N"))
		{
			index = 0;
		}
		else if (IsMatch(name, "C14N_COMMENTS"))
		{
			index = 1;
		}
		else if (IsMatch(name, "C14N11"))
		{
			index = 2;
		}
		else if (IsMatch(name, "C14N11_COMMENTS"))
		{
			index = 3;
		}
		else if (IsMatch(name, "EXC_C14N"))
		{
			index = 4;
		}
		else if (IsMatch(name, "EXC_C14N_COMMENTS"))
		{
			index = 5;
		}
		else
		{
			index = 0;
		}
		return (index);
	}

	/// <summary>
	/// Any index outside 0 to 5, such as -1 or 6, falls back to "C14N", matching the default of
	/// GetCanonicalIndex.
	/// </summary>
	public void AppendCanonicalNameByIndex(int index, TextBuffer output)
	{
		if (index == 0)
		{
			output.dRo("C14N");
		}
		else if (index == 1)
		{
			output.dRo("C14N_COMMENTS");
		}
		else if (index == 2)
		{
			output.dRo("C14N11");
		}
		else if (index == 3)
		{
			output.dRo("C14N11_COMMENTS");
		}
		else if (index == 4)
		{
			output.dRo("EXC_C14N");
		}
		else if (index == 5)
		{
			output.dRo("EXC_C14N_COMMENTS");
		}
		else
		{
			output.dRo("C14N");
		}
	}

	/// <summary>
	/// Unlike the other name-to-URI methods, this one writes something on every call. "SHA1" and
	/// every unrecognised name both produce the mgf1sha1 URI.
	/// </summary>
	public static void AppendMgfUri(string name, TextBuffer output)
	{
		if (IsMatch(name, "SHA224"))
		{
			output.dRo("http://www.w3.org/2009/xmlenc11#mgf1sha224");
		}
		else if (IsMatch(name, "SHA256"))
		{
			output.dRo("http://www.w3.org/2009/xmlenc11#mgf1sha256");
		}
		else if (IsMatch(name, "SHA384"))
		{
			output.dRo("http://www.w3.org/2009/xmlenc11#mgf1sha384");
		}
		else if (IsMatch(name, "SHA512"))
		{
			output.dRo("http://www.w3.org/2009/xmlenc11#mgf1sha512");
		}
		else
		{
			output.dRo("http://www.w3.org/2009/xmlenc11#mgf1sha1");
		}
	}

	/// <summary>
	/// Maps five CBC and three GCM cipher URIs to short names. Any other URI defaults to "3DES",
	/// the same result as the tripledes-cbc URI, so the return value cannot show that a cipher was
	/// unknown.
	/// </summary>
	public string GetCipherName(string uri)
	{
		string name;
		if (IsMatch(uri, "http://www.w3.org/2001/04/xmlenc#tripledes-cbc"))
		{
			name = "3DES";
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmlenc#aes128-cbc"))
		{
			name = "AES128";
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmlenc#aes192-cbc"))
		{
			name = "AES192";
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmlenc#aes256-cbc"))
		{
			name = "AES256";
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmlenc#des-cbc"))
		{
			name = "DES";
		}
		else if (IsMatch(uri, "http://www.w3.org/2009/xmlenc11#aes128-gcm"))
		{
			name = "AES128GCM";
		}
		else if (IsMatch(uri, "http://www.w3.org/2009/xmlenc11#aes192-gcm"))
		{
			name = "AES192GCM";
		}
		else if (IsMatch(uri, "http://www.w3.org/2009/xmlenc11#aes256-gcm"))
		{
			name = "AES256GCM";
		}
		else
		{
			name = "3DES";
		}
		return (name);
	}

	/// <summary>
	/// The Element type URI gives 0 and Content gives 1. Any other value defaults to 0, the same as
	/// Element.
	/// </summary>
	public int GetEncryptionTypeIndex(string uri)
	{
		int index;
		if (IsMatch(uri, "http://www.w3.org/2001/04/xmlenc#Element"))
		{
			index = 0;
		}
		else if (IsMatch(uri, "http://www.w3.org/2001/04/xmlenc#Content"))
		{
			index = 1;
		}
		else
		{
			index = 0;
		}
		return (index);
	}

	/// <summary>
	/// The indices are not consecutive: SHA1 0, SHA224 1, SHA256 2, SHA384 3, SHA512 4, MD5 7, and
	/// anything unrecognised 0. Values 5 and 6 are never returned, and SHA384 is tested before
	/// SHA256.
	/// </summary>
	public int GetDigestIndex(string name)
	{
		int index;
		if (IsMatch(name, "SHA1"))
		{
			index = 0;
		}
		else if (IsMatch(name, "SHA224"))
		{
			index = 1;
		}
		else if (IsMatch(name, "SHA384"))
		{
			index = 3;
		}
		else if (IsMatch(name, "SHA256"))
		{
			index = 2;
		}
		else if (IsMatch(name, "SHA512"))
		{
			index = 4;
		}
		else if (IsMatch(name, "MD5"))
		{
			index = 7;
		}
		else
		{
			index = 0;
		}
		return (index);
	}

	/// <summary>
	/// Both buffers are first loaded with the whole qualified name and then trimmed according to
	/// what dTR returns for ":". When dTR returns 2, localName gets dTd(3) and prefix gets e(0, 2).
	/// A result of 0 leads to localName.dTd(1) and prefix.D(). A negative result leaves localName
	/// as loaded and calls only prefix.D().
	/// </summary>
	public void SplitAndAppend(string qualifiedName, TextBuffer prefix, TextBuffer localName)
	{
		localName.dRo(qualifiedName);
		prefix.dRo(qualifiedName);
		int colon = localName.dTR(":");
		if (colon > 0)
		{
			localName.dTd(colon + 1);
			prefix.e(0, colon);
		}
		else if (colon == 0)
		{
			localName.dTd(1);
			prefix.D();
		}
		else
		{
			prefix.D();
		}
	}

	/// <summary>
	/// tokens.y() runs before parsing starts. Each item from parser.A() is then loaded into token
	/// and passed through token.e(). It is added to tokens only when token.j() is positive, so
	/// items for which j() returns 0 are dropped.
	/// </summary>
	public void WriteTokens(string text, string separators, StringList tokens)
	{
		TextBuffer token = new TextBuffer();
		EdiPathParser parser = new EdiPathParser();
		tokens.y();
		parser.e(text, separators);
		while (parser.M())
		{
			token.dRo(parser.A());
			token.e();
			if (token.j() > 0)
			{
				tokens.dCR(token.y());
			}
		}
	}

	/// <summary>
	/// Runs the same loop as WriteTokens, but calls parser.H(false) after setup and adds every item
	/// with no j() check, so items for which j() returns 0 keep their place in the list.
	/// </summary>
	public void WriteTokensUnfiltered(string text, string separators, StringList tokens)
	{
		TextBuffer token = new TextBuffer();
		EdiPathParser parser = new EdiPathParser();
		tokens.y();
		parser.e(text, separators);
		parser.H(false);
		while (parser.M())
		{
			token.dRo(parser.A());
			token.e();
			tokens.dCR(token.y());
		}
	}

	/// <summary>
	/// Builds its own local buffer because a static method cannot reach workBuffer. This also keeps
	/// the many IsMatch calls from disturbing workBuffer contents.
	/// </summary>
	public static bool IsMatch(string text, string value)
	{
		TextBuffer buffer = new TextBuffer();
		buffer.dRo(text);
		bool result = buffer.dTi(value);
		return (result);
	}

	/// <summary>
	/// Uses a fresh buffer like IsMatch, but tests with dTW instead of dTi.
	/// </summary>
	public bool ContainsText(string text, string value)
	{
		TextBuffer buffer = new TextBuffer();
		buffer.dRo(text);
		bool result = buffer.dTW(value);
		return (result);
	}

	/// <summary>
	/// Unlike ContainsText, this loads workBuffer and tests with dTh, overwriting whatever an
	/// earlier helper left there.
	/// </summary>
	public bool BufferContains(string text, string value)
	{
		workBuffer.dRo(text);
		bool result = workBuffer.dTh(value);
		return (result);
	}

	/// <summary>
	/// Loads format into workBuffer and hands "{0}" and first to JA. The result is read back with
	/// y() before another helper can overwrite the buffer.
	/// </summary>
	public string FormatWithArg(string format, string first)
	{
		workBuffer.dRo(format);
		workBuffer.JA("{0}", first);
		string result = workBuffer.y();
		return (result);
	}

	/// <summary>
	/// "{0}" is handled before "{1}", each through JA on the same buffer.
	/// </summary>
	public string FormatWithTwoArgs(string format, string first, string second)
	{
		workBuffer.dRo(format);
		workBuffer.JA("{0}", first);
		workBuffer.JA("{1}", second);
		string result = workBuffer.y();
		return (result);
	}

	/// <summary>
	/// Converts index through a separate TextBuffer with dRJ, so the conversion does not touch
	/// workBuffer. Its text then fills the "{2}" slot after first and second.
	/// </summary>
	public string FormatWithIndex(string format, string first, string second, int index)
	{
		TextBuffer number = new TextBuffer();
		number.dRJ(index);
		workBuffer.dRo(format);
		workBuffer.JA("{0}", first);
		workBuffer.JA("{1}", second);
		workBuffer.JA("{2}", number.y());
		string result = workBuffer.y();
		return (result);
	}

	/// <summary>
	/// workBuffer receives text through dRo and suffix through dRu, and y() returns the buffer
	/// afterwards.
	/// </summary>
	public string AppendTrimmed(string text, string suffix)
	{
		workBuffer.dRo(text);
		workBuffer.dRu(suffix);
		string result = workBuffer.y();
		return (result);
	}

	/// <summary>
	/// When length is below workBuffer.j(), the buffer goes through dTd(length); otherwise it goes
	/// through D(). With j() at 10, length 4 takes the dTd branch, while 10 or 12 takes D(). y() is
	/// returned in both branches.
	/// </summary>
	public string TruncateToLength(string text, int length)
	{
		workBuffer.dRo(text);
		string result;
		if (length < workBuffer.j())
		{
			workBuffer.dTd(length);
			result = workBuffer.y();
		}
		else
		{
			workBuffer.D();
			result = workBuffer.y();
		}
		return (result);
	}

	/// <summary>
	/// start and count go to workBuffer.e unchanged, with no bounds check here.
	/// </summary>
	public string ExtractSubstring(string text, int start, int count)
	{
		workBuffer.dRo(text);
		workBuffer.e(start, count);
		string result = workBuffer.y();
		return (result);
	}

	/// <summary>
	/// Goes through FormatWithArg, so the number fills "{0}" and workBuffer is overwritten as with
	/// the other formatters.
	/// </summary>
	public string FormatWithNumber(string format, int value)
	{
		TextBuffer number = new TextBuffer();
		number.dRJ(value);
		string result = FormatWithArg(format, number.y());
		return (result);
	}

	/// <summary>
	/// Searches with workBuffer.r from start and returns r's result unchanged.
	/// </summary>
	public int IndexOfInBuffer(string text, string value, int start)
	{
		workBuffer.dRo(text);
		int index = workBuffer.r(value, start);
		return (index);
	}

	/// <summary>
	/// True for either the xmlenc rsa-oaep-mgf1p URI or the xmlenc11 rsa-oaep URI.
	/// </summary>
	public static bool IsRsaOaep(string uri)
	{
		bool result = IsMatch(uri, "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") || IsMatch(uri, "http://www.w3.org/2009/xmlenc11#rsa-oaep");
		return (result);
	}

	public XmlDocumentNode GetContext()
	{
		XmlDocumentNode context = Context;
		return (context);
	}

	public void SetContext(XmlDocumentNode context)
	{
		Context = context;
	}

	/// <summary>
	/// Messages are dropped silently when Context is null. The three ReportLevel methods below only
	/// fix level to 1, 2 or 3.
	/// </summary>
	public void ReportAtLevel(string message, int level)
	{
		if (Context != null)
		{
			Context.EY(message, level);
		}
	}

	public void ReportLevel1(string message)
	{
		ReportAtLevel(message, 1);
	}

	public void ReportLevel2(string message)
	{
		ReportAtLevel(message, 2);
	}

	public void ReportLevel3(string message)
	{
		ReportAtLevel(message, 3);
	}

	/// <summary>
	/// Does nothing without Context.
	/// </summary>
	public void SetPrimaryValue(int value)
	{
		if (Context != null)
		{
			Context.dlo(value);
		}
	}

	public void SetSecondaryValue(int value)
	{
		if (Context != null)
		{
			Context.dlp(value);
		}
	}

	/// <summary>
	/// Returns 0 when Context is null, which cannot be told apart from a real 0.
	/// </summary>
	public int GetPrimaryValue()
	{
		int value;
		if (Context != null)
		{
			value = Context.dgv();
		}
		else
		{
			value = 0;
		}
		return (value);
	}

	public int GetSecondaryValue()
	{
		int value;
		if (Context != null)
		{
			value = Context.dgz();
		}
		else
		{
			value = 0;
		}
		return (value);
	}

	/// <summary>
	/// Passes dgv() and dgz() (the same values GetPrimaryValue and GetSecondaryValue read) to
	/// Context.di, together with dgp() and a new two-element flags array. flags[0] is set to false
	/// explicitly, although new bool arrays already start false.
	/// </summary>
	public void RunCipherPass(int first, int second)
	{
		bool[] flags;
		if (Context != null)
		{
			flags = new bool[2];
			flags[0] = false;
			Context.di(Context.dgp(), Context.dgv(), Context.dgz(), first, second, flags);
		}
	}

	/// <summary>
	/// Makes the same call as RunCipherPass, but uses caller-supplied values in place of dgv() and
	/// dgz().
	/// </summary>
	public void RunCipherPassWith(int primary, int secondary, int first, int second)
	{
		bool[] flags;
		if (Context != null)
		{
			flags = new bool[2];
			flags[0] = false;
			Context.di(Context.dgp(), primary, secondary, first, second, flags);
		}
	}

	/// <summary>
	/// offset is added to dgp() as a long before dlF runs, and dgp() is read again afterwards. Tx
	/// therefore receives whatever dgp() returns after dlF, not the value used in the sum.
	/// </summary>
	public void SeekAndRun(long offset, int count)
	{
		bool[] flags;
		if (Context != null)
		{
			flags = new bool[2];
			flags[0] = false;
			Context.dlF(Context.dgp() + offset);
			Context.Tx(Context.dgp(), count, flags);
		}
	}

	/// <summary>
	/// Nothing is written when parser.YO(path) is false. Otherwise YX(path) runs first, then the
	/// value from b(name, true) is loaded into output.
	/// </summary>
	public void CopyNodeText(FeedParser parser, string path, string name, TextBuffer output)
	{
		if (parser.YO(path))
		{
			parser.YX(path);
			output.dRo(parser.b(name, true));
		}
	}

	/// <summary>
	/// Follows the same guard and YX order as CopyNodeText, reading bU() instead.
	/// </summary>
	public void CopyNodeValue(FeedParser parser, string path, TextBuffer output)
	{
		if (parser.YO(path))
		{
			parser.YX(path);
			output.dRo(parser.bU());
		}
	}

	/// <summary>
	/// Follows the same guard and YX order, reading bC().
	/// </summary>
	public void CopyNodeName(FeedParser parser, string path, TextBuffer output)
	{
		if (parser.YO(path))
		{
			parser.YX(path);
			output.dRo(parser.bC());
		}
	}

	/// <summary>
	/// When dSd() already equals value, dSm() is called; otherwise value is passed to dCN.
	/// </summary>
	public void AdvanceCounter(ByteBuffer buffer, int value)
	{
		if (buffer.dSd() == value)
		{
			buffer.dSm();
		}
		else
		{
			buffer.dCN(value);
		}
	}

	/// <summary>
	/// Evaluated left to right with short-circuiting, so later members are not called once one has
	/// a positive Length. A member that is reached and returns null throws NullReferenceException.
	/// </summary>
	public bool HasKeyInfo(KeyMaterial key)
	{
		bool result = key.dWh().Length > 0 || key.ddu().Length > 0 || key.dWC().Length > 0;
		return (result);
	}

	/// <summary>
	/// The path is read with NM() before e() is called on the helper, and only the path string
	/// reaches output.
	/// </summary>
	public void AppendTempFileName(TextBuffer output)
	{
		FileHelper file = FileHelper.H("ipw", "tmp");
		string path = file.NM();
		file.e();
		output.dRo(path);
	}

	/// <summary>
	/// Null or empty paths are skipped. Any exception from the FileHelper constructor or from e()
	/// is caught and discarded, so the caller never learns whether anything happened.
	/// </summary>
	public void DeleteFileIfExists(string path)
	{
		if (path != null && path.Length != 0)
		{
			try
			{
				new FileHelper(path).e();
			}
			catch (System.Exception)
			{
			}
		}
	}
}
}

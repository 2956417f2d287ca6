/*
 * Wraps an OutputCore behind IOutputDocument and IOutputSettings in the same pattern. Setters and
 * operations forward to the core and turn EdiException into ClientException, while plain getters
 * return core values directly. Each enum-like setting has an integer form and a name form that
 * maps onto it. Encoding members reach the core through an EdiEngineBase cast. Every stream method
 * casts its argument to NativeStream. The Raise methods relay to an optional ElementEventSink and
 * are silent without one.
 */
using System;
using System.Data.Common;
using System.IO;

namespace Archiving {
internal class OutputDocument : IOutputDocument, IOutputSettings, IDisposable {

	/// <summary>
	/// Created in the constructor and cleared by Dispose; every other member dereferences it, so
	/// none may be called after Dispose.
	/// </summary>
	private OutputCore core = null;
	/// <summary>
	/// Optional receiver for the Raise methods; null means every event is dropped.
	/// </summary>
	private ElementEventSink sink = null;

	public OutputDocument() : this(null) {}

	public OutputDocument(ElementEventSink mapping) : this(mapping, null) {}

	/// <summary>
	/// These calls set starting values through the same calls the setters use: core.iV(false) as in
	/// SetIndented, the cast P(0) as in SetEncodingKind (code 0, AUTOMATIC), and core.iU(false) as
	/// in SetBomEnabled.
	/// </summary>
	public OutputDocument(ElementEventSink mapping, object userdata) {
		sink = mapping;
		try {
			core = new OutputCore(this, userdata==null?this:userdata);
			core.iV(false);
			((EdiEngineBase)core).P(0);
			core.iU(false);
		} catch (EdiException) {
		}
	}

	/// <summary>
	/// Clearing the field makes a repeated Dispose call do nothing.
	/// </summary>
	public void Dispose() {
		if (core != null) {
			core.Dispose();
			core = null;
		}
	}

	public virtual string GetIdentifier() {
		return core.c();
	}

	public virtual void SetIdentifier(string delimiterSet) {
		try {
			core.V(delimiterSet);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetNamespace() {
		return core.b();
	}

	public virtual void SetNamespace(string outputDataset) {
		try {
			core.U(outputDataset);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual int GetFormatCode() {
		return core.A();
	}

	/// <summary>
	/// Only codes 0, 1 and 5 have names. Codes 2, 3 and 4 are rejected like any other unknown code,
	/// with the EdiException rethrown as ClientException.
	/// </summary>
	public virtual string GetFormatName() {
		try {
			int n=this.GetFormatCode();
			switch (n) {
				case 0:
					return "XML";
				case 1:
					return "JSON";
				case 5:
					return "VDA";
				default:
					 throw new EdiException("The Enum value '" + n + "' is invalid.");
			}
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// Forwards any code unchecked, although GetFormatName names only 0, 1 and 5.
	/// </summary>
	public virtual void SetFormatCode(int schemaType) {
		try {
			core.P(schemaType);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// For example, "vda" is upper-cased to "VDA" and sets code 5; no name here produces codes 2 to
	/// 4.
	/// </summary>
	public virtual void SetFormatName(string schemaType) {
		try {
			if (schemaType == null) throw new EdiException("The Enum string value can't be null.");
			switch (schemaType.ToUpper()) {
				case "XML":
					this.SetFormatCode(0);
					break;
				case "JSON":
					this.SetFormatCode(1);
					break;
				case "VDA":
					this.SetFormatCode(5);
					break;
				default:
					throw new EdiException("The Enum string value '" + schemaType + "' is invalid.");
			}
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetPrefix() {
		return core.s();
	}

	public virtual void SetPrefix(string intermediateXML) {
		try {
			core.r(intermediateXML);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetSuffix() {
		return core.L();
	}

	public virtual void SetSuffix(string document) {
		try {
			core.G(document);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// This value is separate from GetFormatCode: it is read through core.t and set through core.M,
	/// but it uses the same 0, 1, 5 name table.
	/// </summary>
	public virtual int GetDocumentFormatCode() {
		return core.t();
	}

	public virtual string GetDocumentFormat() {
		try {
			int n=this.GetDocumentFormatCode();
			switch (n) {
				case 0:
					return "XML";
				case 1:
					return "JSON";
				case 5:
					return "VDA";
				default:
					 throw new EdiException("The Enum value '" + n + "' is invalid.");
			}
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void SetDocumentFormat(int schemaType) {
		try {
			core.M(schemaType);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void SetDocumentFormat(string schemaType) {
		try {
			if (schemaType == null) throw new EdiException("The Enum string value can't be null.");
			switch (schemaType.ToUpper()) {
				case "XML":
					this.SetDocumentFormat(0);
					break;
				case "JSON":
					this.SetDocumentFormat(1);
					break;
				case "VDA":
					this.SetDocumentFormat(5);
					break;
				default:
					throw new EdiException("The Enum string value '" + schemaType + "' is invalid.");
			}
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// Read through core.G, while SetIndented writes through core.iV; the constructor starts the
	/// value at false.
	/// </summary>
	public virtual bool IsIndented() {
		return core.G();
	}

	public virtual void SetIndented(bool translateBack) {
		try {
			core.iV(translateBack);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetHeaderText() {
		return core.M();
	}

	public virtual void SetHeaderText(string intermediateXMLToSchema) {
		try {
			core.q(intermediateXMLToSchema);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// No setter for this value appears in this class, so it is read-only here.
	/// </summary>
	public virtual int GetLineWidth() {
		return core.U();
	}

	public virtual int GetNestingLevel() {
		return core.D();
	}

	public virtual void SetNestingLevel(int syntax) {
		try {
			core.s(syntax);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// The cast selects the int-returning G on EdiEngineBase; core.G() without the cast returns the
	/// bool that IsIndented uses.
	/// </summary>
	public virtual int GetEncodingKind() {
		return ((EdiEngineBase)core).G();
	}

	/// <summary>
	/// Uses the same seven-code table, 0 (AUTOMATIC) to 6 (JSON), as the encoding names of
	/// EdiDocument.
	/// </summary>
	public virtual string GetEncodingLabel() {
		try {
			int n=this.GetEncodingKind();
			switch (n) {
				case 0:
					return "AUTOMATIC";
				case 1:
					return "BINARY";
				case 2:
					return "BIZ_TALK";
				case 3:
					return "SEF";
				case 4:
					return "BOTS";
				case 5:
					return "ALTOVA";
				case 6:
					return "JSON";
				default:
					 throw new EdiException("The Enum value '" + n + "' is invalid.");
			}
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// Goes through EdiEngineBase's P, matching the constructor's P(0). SetFormatCode calls core.P
	/// without the cast.
	/// </summary>
	public virtual void SetEncodingKind(int encoding) {
		try {
			((EdiEngineBase)core).P(encoding);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void SetEncodingKind(string encoding) {
		try {
			if (encoding == null) throw new EdiException("The Enum string value can't be null.");
			switch (encoding.ToUpper()) {
				case "AUTOMATIC":
					this.SetEncodingKind(0);
					break;
				case "BINARY":
					this.SetEncodingKind(1);
					break;
				case "BIZ_TALK":
					this.SetEncodingKind(2);
					break;
				case "SEF":
					this.SetEncodingKind(3);
					break;
				case "BOTS":
					this.SetEncodingKind(4);
					break;
				case "ALTOVA":
					this.SetEncodingKind(5);
					break;
				case "JSON":
					this.SetEncodingKind(6);
					break;
				default:
					throw new EdiException("The Enum string value '" + encoding + "' is invalid.");
			}
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual int GetNewlineCode() {
		return core.Yc();
	}

	/// <summary>
	/// Codes 0 to 3 map to NONE, CR, LF and CRLF; SetNewline maps the names back to the same codes.
	/// </summary>
	public virtual string GetNewline() {
		try {
			int n=this.GetNewlineCode();
			switch (n) {
				case 0:
					return "NONE";
				case 1:
					return "CR";
				case 2:
					return "LF";
				case 3:
					return "CRLF";
				default:
					 throw new EdiException("The Enum value '" + n + "' is invalid.");
			}
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void SetNewlineCode(int target) {
		try {
			core.ir(target);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// For example, "crlf" becomes "CRLF" and reaches core.ir(3) through SetNewlineCode.
	/// </summary>
	public virtual void SetNewline(string target) {
		try {
			if (target == null) throw new EdiException("The Enum string value can't be null.");
			switch (target.ToUpper()) {
				case "NONE":
					this.SetNewlineCode(0);
					break;
				case "CR":
					this.SetNewlineCode(1);
					break;
				case "LF":
					this.SetNewlineCode(2);
					break;
				case "CRLF":
					this.SetNewlineCode(3);
					break;
				default:
					throw new EdiException("The Enum string value '" + target + "' is invalid.");
			}
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// Read through core.Yn and written through core.iU, which the constructor calls with false.
	/// </summary>
	public virtual bool IsBomEnabled() {
		return core.Yn();
	}

	public virtual void SetBomEnabled(bool valueSuppressEmpty) {
		try {
			core.iU(valueSuppressEmpty);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void SetTitle(string version) {
		try {
			core.iy(version);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string LookupValue(string uri) {
		try {
			return core.ddB(uri);
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetEncodedText() {
		try {
			return core.Mj();
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void SetDeclaration(string locale) {
		try {
			core.ib(locale);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetSourceText() {
		try {
			return core.YL();
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void SetRootName(string transactionSchemaRoot) {
		try {
			core.iO(transactionSchemaRoot);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// Loads input through core.dSB, the same call that EdiDocument.LoadFromString makes on its own
	/// core.
	/// </summary>
	public virtual void LoadFromString(string path) {
		try {
			core.dSB(path);
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// A Stream that is not a NativeStream fails the cast with InvalidCastException, which is not
	/// wrapped.
	/// </summary>
	public virtual void LoadFromStream(Stream stream) {
		try {
			core.dSN((NativeStream)stream);
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void ClearBuffer() {
		try {
			core.dhx();
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void AddComment(string path) {
		try {
			core.iP(path);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// Calls core.iM and, like the other stream methods, needs a NativeStream argument.
	/// </summary>
	public virtual void SaveToStream(Stream stream) {
		try {
			core.iM((NativeStream)stream);
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void WriteToStream(Stream stream) {
		try {
			// The @ prefix lets the keyword "is" serve as the member name; the stream must be a
			// NativeStream.
			core.@is((NativeStream)stream);
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void Flush() {
		try {
			core.Ys();
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// Each Raise method forwards its arguments unchanged to one sink method when a sink exists;
	/// otherwise the event is dropped.
	/// </summary>
	public virtual void RaiseTagStart(string purpose, string phase, int offset, string description) {
		if (sink != null) sink.e(purpose, phase, offset, description);
	}

	public virtual void RaiseTagData(string status, string phase, string description) {
		if (sink != null) sink.j(status, phase, description);
	}

	/// <summary>
	/// Calls the parameterless e, which is distinct from the four-argument e used by RaiseTagStart.
	/// </summary>
	public virtual void RaiseTagEndAll() {
		if (sink != null) sink.e();
	}

	public virtual void RaiseTagEnd(string purpose, string phase, int offset, string description) {
		if (sink != null) sink.a(purpose, phase, offset, description);
	}

	public virtual void RaiseValue(int depth, string description) {
		if (sink != null) sink.H(depth, description);
	}

	public virtual void RaiseAttribute(string location, string message) {
		if (sink != null) sink.f(location, message);
	}

	public virtual void RaiseBlockStart(string purpose, string phase, string responses, string description) {
		if (sink != null) sink.p(purpose, phase, responses, description);
	}

	public virtual void RaiseBlockEnd(string status, string phase, string responses) {
		if (sink != null) sink.u(status, phase, responses);
	}

	public virtual void RaiseBlockData(string code, string phase, string data) {
		if (sink != null) sink.x(code, phase, data);
	}

	public virtual void RaiseComment(string message) {
		if (sink != null) sink.g(message);
	}

	public virtual void RaiseSectionStart(string category, string code, string severity, string message) {
		if (sink != null) sink.n(category, code, severity, message);
	}

	/// <summary>
	/// All eight arguments reach the sink's O in the order received.
	/// </summary>
	public virtual void RaiseSection(int severity, string component, int ecode, string origin, string file, string purpose, string message, int line) {
		if (sink != null) sink.O(severity, component, ecode, origin, file, purpose, message, line);
	}
}

}

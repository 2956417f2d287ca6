/*
 * Wraps a DocumentCore behind the IEdiDocument and IDocumentSettings members. Setters and
 * operations forward to the core and rethrow any EdiException as ClientException, while most plain
 * getters return the core's value directly. Each enum-like setting is exposed twice: as an integer
 * code passed straight to the core, and as an upper-case name that a switch maps to that code, so
 * both forms end in the same core call. Node accessors reach a FieldCursor by index through
 * core.nd(). The Raise methods pass their arguments to the optional EdiEventSink given at
 * construction and do nothing when it is null.
 */
using System;
using System.Data.Common;
using System.IO;

namespace Archiving {
internal class EdiDocument : IEdiDocument, IDocumentSettings, IDisposable {

	/// <summary>
	/// Created in the constructor and set to null by Dispose; every member except Dispose
	/// dereferences it, so the object must not be used after Dispose.
	/// </summary>
	private DocumentCore core = null;
	/// <summary>
	/// Optional receiver for the Raise methods; when it is null, every Raise call returns without
	/// doing anything.
	/// </summary>
	private EdiEventSink sink = null;

	public EdiDocument() : this(null) {}

	public EdiDocument(EdiEventSink mapping) : this(mapping, null) {}

	/// <summary>
	/// Both shorter constructors end here with null for the missing arguments. When userdata is
	/// null, the core receives this instance as its second argument as well as its first.
	/// </summary>
	public EdiDocument(EdiEventSink mapping, object userdata) {
		sink = mapping;
		try {
			core = new DocumentCore(this, userdata==null?this:userdata);
			// These four calls set the core's starting values through the same calls the setters
			// below use: validation code 0 (ENTIRE_DOCUMENT), an empty sender id, encoding code 0
			// (AUTOMATIC) and an empty receiver id.
			core.U(0);
			core.w("");
			core.P(0);
			core.H("");
		} catch (EdiException) {
		}
	}

	/// <summary>
	/// Clearing the field after disposing makes a second call a no-op.
	/// </summary>
	public void Dispose() {
		if (core != null) {
			core.Dispose();
			core = null;
		}
	}

	/// <summary>
	/// Raw code as the core returns it; unlike the setters, the call is not wrapped, so an
	/// EdiException from the core reaches the caller unchanged.
	/// </summary>
	public virtual int GetValidationLevelCode() {
		return core.X();
	}

	public virtual string GetValidationLevel() {
		try {
			int n=this.GetValidationLevelCode();
			// Codes 0 to 3 map to names. Any other code raises EdiException, which the catch below
			// turns into ClientException.
			switch (n) {
				case 0:
					return "ENTIRE_DOCUMENT";
				case 1:
					return "INTERCHANGE";
				case 2:
					return "TRANSACTION";
				case 3:
					return "NONE";
				default:
					 throw new EdiException("The Enum value '" + n + "' is invalid.");
			}
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// Passes the code to the core unchecked; any range check is left to the core.
	/// </summary>
	public virtual void SetValidationLevel(int schemaOpts) {
		try {
			core.U(schemaOpts);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// The match is case-insensitive because the name is upper-cased first: "transaction" becomes
	/// "TRANSACTION", maps to code 2 and reaches core.U(2) through the int overload. A null or
	/// unknown name raises EdiException, which is rethrown as ClientException.
	/// </summary>
	public virtual void SetValidationLevel(string schemaOpts) {
		try {
			if (schemaOpts == null) throw new EdiException("The Enum string value can't be null.");
			switch (schemaOpts.ToUpper()) {
				case "ENTIRE_DOCUMENT":
					this.SetValidationLevel(0);
					break;
				case "INTERCHANGE":
					this.SetValidationLevel(1);
					break;
				case "TRANSACTION":
					this.SetValidationLevel(2);
					break;
				case "NONE":
					this.SetValidationLevel(3);
					break;
				default:
					throw new EdiException("The Enum string value '" + schemaOpts + "' is invalid.");
			}
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// The cast makes the call to j bind to the EdiEngineBase member, whereas GetDelimiterSet calls
	/// j on core without the cast.
	/// </summary>
	public virtual string GetRootName() {
		return ((EdiEngineBase)core).j();
	}

	public virtual string GetSenderId() {
		return core.w();
	}

	public virtual string GetReceiverId() {
		return core.K();
	}

	/// <summary>
	/// The sender id goes through core.w, the same call the constructor makes with an empty string.
	/// </summary>
	public virtual void SetSenderId(string line) {
		try {
			core.w(line);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetSenderQualifier() {
		return core.t();
	}

	/// <summary>
	/// Stored through core.K with one argument, while GetReceiverId reads core.K() with none, which
	/// is a different overload.
	/// </summary>
	public virtual void SetSenderQualifier(string sequenceRoot) {
		try {
			core.K(sequenceRoot);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual long GetTotalLength() {
		return core.U();
	}

	public virtual int GetEncodingKind() {
		return core.G();
	}

	/// <summary>
	/// Maps the raw code from GetEncodingKind to a name.
	/// </summary>
	public virtual string GetEncodingFormat() {
		try {
			int n=this.GetEncodingKind();
			// Seven codes run from 0 (AUTOMATIC) to 6 (JSON). SetEncodingFormat(string) uses the
			// same table in reverse, so a name read here can be passed back unchanged.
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

	public virtual void SetEncodingFormat(int encoding) {
		try {
			core.P(encoding);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// For example, "sef" is upper-cased to "SEF", selects code 3 and reaches core.P(3) through the
	/// int overload.
	/// </summary>
	public virtual void SetEncodingFormat(string encoding) {
		try {
			if (encoding == null) throw new EdiException("The Enum string value can't be null.");
			switch (encoding.ToUpper()) {
				case "AUTOMATIC":
					this.SetEncodingFormat(0);
					break;
				case "BINARY":
					this.SetEncodingFormat(1);
					break;
				case "BIZ_TALK":
					this.SetEncodingFormat(2);
					break;
				case "SEF":
					this.SetEncodingFormat(3);
					break;
				case "BOTS":
					this.SetEncodingFormat(4);
					break;
				case "ALTOVA":
					this.SetEncodingFormat(5);
					break;
				case "JSON":
					this.SetEncodingFormat(6);
					break;
				default:
					throw new EdiException("The Enum string value '" + encoding + "' is invalid.");
			}
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual int GetSegmentCount() {
		return core.b();
	}

	/// <summary>
	/// Each node accessor fetches the collection from core.nd() on every call, takes the entry at
	/// index and casts it to FieldCursor; an entry of another type makes the cast throw
	/// InvalidCastException. This one returns the cursor's item count.
	/// </summary>
	public virtual int GetNodeLevel(int index) {
		return ((FieldCursor)core.nd()[index]).GetItemCount();
	}

	public virtual int GetNodeFlags(int index) {
		return ((FieldCursor)core.nd()[index]).GetActiveIndex();
	}

	/// <summary>
	/// Writes the cursor's active index, the value GetNodeFlags reads. Only EdiException is
	/// rewrapped, so a failed cast passes through as InvalidCastException.
	/// </summary>
	public virtual void SetNodeFlags(int index, int schemaType) {
		try {
			((FieldCursor)core.nd()[index]).SetActiveIndex(schemaType);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetNodeName(int index) {
		return ((FieldCursor)core.nd()[index]).GetActiveValue();
	}

	public virtual string GetNodeValue(int index) {
		return ((FieldCursor)core.nd()[index]).GetActiveSchemaKind();
	}

	public virtual string GetNodeTag(int index) {
		return ((FieldCursor)core.nd()[index]).GetActiveSchemaName();
	}

	public virtual string GetNodeType(int index) {
		return ((FieldCursor)core.nd()[index]).GetActiveNumberText();
	}

	public virtual string GetNodeRole(int index) {
		return ((FieldCursor)core.nd()[index]).GetActiveText();
	}

	public virtual string GetNodeOrder(int index) {
		return ((FieldCursor)core.nd()[index]).GetKindName();
	}

	public virtual String GetNodeLabel(int index) {
		return ((FieldCursor)core.nd()[index]).GetEffectiveText();
	}

	public virtual int GetNodeDepth(int index) {
		return ((FieldCursor)core.nd()[index]).GetExtraRepeats();
	}

	public virtual int GetNodePosition(int index) {
		return ((FieldCursor)core.nd()[index]).GetRepeatIndex();
	}

	/// <summary>
	/// Writes the repeat index that GetNodePosition reads, not the extra-repeat count that
	/// GetNodeDepth returns.
	/// </summary>
	public virtual void SetNodeDepth(int index, int elemType) {
		try {
			((FieldCursor)core.nd()[index]).SetRepeatIndex(elemType);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetNodeAlias(int index) {
		return ((FieldCursor)core.nd()[index]).GetSchemaKind();
	}

	public virtual string GetNodeCode(int index) {
		return ((FieldCursor)core.nd()[index]).GetSchemaName();
	}

	public virtual String GetNodeTitle(int index) {
		return ((FieldCursor)core.nd()[index]).GetCurrentText();
	}

	public virtual string GetControlNumber() {
		return core.nn();
	}

	/// <summary>
	/// The receiver id is stored through core.H and read back by GetReceiverId through core.K().
	/// </summary>
	public virtual void SetReceiverId(string schemaTitle) {
		try {
			core.H(schemaTitle);
		} catch(EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetVersionText() {
		return core.y();
	}

	public virtual int GetSequenceNumber() {
		return core.f();
	}

	public virtual int GetHeaderKind() {
		return core.nV();
	}

	/// <summary>
	/// Unlike the other named settings, this value has no setter here, so it is read-only.
	/// </summary>
	public virtual string GetHeaderKindName() {
		try {
			int n=this.GetHeaderKind();
			// Twelve codes, 0 to 11, have names; any other code ends as ClientException.
			switch (n) {
				case 0:
					return "NONE";
				case 1:
					return "INTERCHANGE";
				case 2:
					return "FUNCTIONAL_GROUP";
				case 3:
					return "TRANSACTION";
				case 4:
					return "INTERCHANGE_HEADER";
				case 5:
					return "FUNCTIONAL_GROUP_HEADER";
				case 6:
					return "TRANSACTION_HEADER";
				case 7:
					return "TRANSACTION_SEGMENT";
				case 8:
					return "TRANSACTION_LOOP";
				case 9:
					return "TRANSACTION_FOOTER";
				case 10:
					return "FUNCTIONAL_GROUP_FOOTER";
				case 11:
					return "INTERCHANGE_FOOTER";
				default:
					 throw new EdiException("The Enum value '" + n + "' is invalid.");
			}
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetDelimiterSet() {
		return core.j();
	}

	public virtual string GetTerminator() {
		return core.P();
	}

	/// <summary>
	/// The name and value are passed to the core as given, and core errors come back as
	/// ClientException.
	/// </summary>
	public virtual void SetAttribute(string name, string value) {
		try {
			core.ui(name, value);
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

	public virtual string GetLastError() {
		try {
			return core.nX();
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void Reset() {
		try {
			core.ni();
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual string GetSourceText() {
		try {
			return core.nU();
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual bool HasElement(string alias) {
		try {
			return core.V(alias);
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void LoadFromString(string path) {
		try {
			core.dSB(path);
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// The explicit cast requires a NativeStream. Any other Stream raises InvalidCastException,
	/// which the catch does not wrap because it only handles EdiException.
	/// </summary>
	public virtual void LoadFromStream(Stream stream) {
		try {
			core.dSN((NativeStream)stream);
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void ClearContent() {
		try {
			core.nl();
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual void Finish() {
		try {
			core.nH();
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// The same NativeStream requirement applies here as in LoadFromStream.
	/// </summary>
	public virtual void SaveToStream(Stream stream) {
		try {
			core.M((NativeStream)stream);
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	public virtual bool ContainsItem(string alias) {
		try {
			return core.b(alias);
		} catch (EdiException e) {
			throw new ClientException(e);
		}
	}

	/// <summary>
	/// Each Raise method forwards its arguments unchanged to one sink method when a sink was
	/// supplied; with no sink, the event is dropped.
	/// </summary>
	public virtual void RaiseRecordStart(string purpose, string phase, int offset, string description) {
		if (sink != null) sink.k(purpose, phase, offset, description);
	}

	/// <summary>
	/// Calls the same sink name k as RaiseRecordStart; the three-string argument list selects a
	/// different overload.
	/// </summary>
	public virtual void RaiseRecordEnd(string status, string phase, string description) {
		if (sink != null) sink.k(status, phase, description);
	}

	public virtual void RaiseDocumentEnd() {
		if (sink != null) sink.p();
	}

	public virtual void RaiseRecordData(string purpose, string phase, int offset, string description) {
		if (sink != null) sink.i(purpose, phase, offset, description);
	}

	public virtual void RaiseItemValue(int depth, string description) {
		if (sink != null) sink.e(depth, description);
	}

	public virtual void RaiseItemName(string location, string message) {
		if (sink != null) sink.b(location, message);
	}

	public virtual void RaiseGroupStart(string purpose, string phase, string responses, string description) {
		if (sink != null) sink.F(purpose, phase, responses, description);
	}

	/// <summary>
	/// Calls the same sink name i as RaiseRecordData, with the three-string overload selected by
	/// the argument list.
	/// </summary>
	public virtual void RaiseGroupEnd(string status, string phase, string responses) {
		if (sink != null) sink.i(status, phase, responses);
	}

	/// <summary>
	/// Uses the three-string F, which is distinct from the four-string F called by RaiseGroupStart.
	/// </summary>
	public virtual void RaiseGroupData(string code, string phase, string data) {
		if (sink != null) sink.F(code, phase, data);
	}

	/// <summary>
	/// Uses p with a message, which is distinct from the parameterless p called by
	/// RaiseDocumentEnd.
	/// </summary>
	public virtual void RaiseWarning(string message) {
		if (sink != null) sink.p(message);
	}

	public virtual void RaiseLoopStart(string category, string code, string severity, string message) {
		if (sink != null) sink.W(category, code, severity, message);
	}

	/// <summary>
	/// All eight arguments are passed to the sink in the order received.
	/// </summary>
	public virtual void RaiseSegment(int severity, string component, int ecode, string origin, string file, string purpose, string message, int line) {
		if (sink != null) sink.E(severity, component, ecode, origin, file, purpose, message, line);
	}
}

}

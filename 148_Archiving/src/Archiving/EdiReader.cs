/*
 * Wraps a ReaderCore engine behind a surface of settings and operations. Getters and setters pass
 * values straight to and from core. Enum-like settings are exposed both as integer codes and as
 * upper-case names. Any EdiException from a wrapped core call is rethrown as ClientException. The
 * constructor creates core with this reader and an owner, then applies starting values through the
 * same core calls the setters use. Element accessors index into the collection that core.nd()
 * returns and read or write the FieldCursor found there, while Raise methods forward notifications
 * to an optional ReaderEventSink.
 */
using System;
using System.Windows.Forms;

namespace Archiving
{
	/// <summary>
	/// All state lives in core; this class keeps only the core and sink references.
	/// </summary>
	internal class EdiReader : EdiReaderBase, IDocumentSettings, System.IDisposable
	{
		/// <summary>
		/// With no sink, every Raise method returns without doing anything.
		/// </summary>
		public EdiReader() : this((ReaderEventSink)null) {}
		public EdiReader(ReaderEventSink eventSink) : this(eventSink, (object)null) {}

		/// <summary>
		/// Created by the constructor and released by Dispose; every accessor dereferences it.
		/// </summary>
		private ReaderCore core = null;
		/// <summary>
		/// May be null, so each Raise method checks it before forwarding.
		/// </summary>
		private ReaderEventSink sink = null;

		#region Constructors

		public EdiReader(ReaderEventSink eventSink, object owner)
		{
			sink = eventSink;
			// An EdiException from any step below is caught and dropped, so the constructor never
			// throws it. Starting values applied before the failing step remain, and if the
			// ReaderCore constructor itself threw, core stays null.
			try
			{
				// When owner is null the reader passes itself as the second argument, so the
				// parameterless paths end up calling new ReaderCore(this, this).
				core = new ReaderCore(this, owner == null ? (object)this : owner);
				// This is the same call SetScopeCode makes, so the starting scope code is 0, which
				// GetScope reports as ENTIRE_DOCUMENT.
				core.U(0);
				// This is the same call SetHeaderText makes, here with an empty string.
				core.w("");
				// This is the same call SetFormatCode makes; code 0 is AUTOMATIC in GetFormat.
				core.P(0);
				// This is the same call SetDocumentName makes, here with an empty string.
				core.H("");
			}
			catch (EdiException)
			{}
		}


		public void Dispose()
		{
			// Clearing core after disposing it makes a second Dispose call do nothing.
			if (core != null)
			{
				core.Dispose();
				core = null;
			}
		}
		#endregion Constructors

		/// <summary>
		/// There is no try block here, so whatever core.X throws reaches the caller as thrown
		/// rather than as ClientException.
		/// </summary>
		public virtual int GetScopeCode()
		{
			int result = core.X();
			return result;
		}
		
		/// <summary>
		/// Maps the scope code to a name: 0 ENTIRE_DOCUMENT, 1 INTERCHANGE, 2 TRANSACTION, 3 NONE.
		/// Any other code, such as 7, raises EdiException("The Enum value '7' is invalid."), which
		/// the catch below wraps in a ClientException.
		/// </summary>
		public virtual string GetScope()
		{
			string result;
			try
			{
				int v = GetScopeCode();
				switch (v)
				{
					case 0:
                        result = "ENTIRE_DOCUMENT";
                        break;
					case 1:
                        result = "INTERCHANGE";
                        break;
					case 2:
                        result = "TRANSACTION";
                        break;
					case 3:
                        result = "NONE";
                        break;
					default:
						throw (new EdiException("The Enum value '" + v + "' is invalid."));
				}
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		
			return result;
		}

		public virtual void SetScopeCode(int v)
		{
			try
			{
				core.U(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		/// <summary>
		/// Matching goes through ToUpper, so "transaction" and "Transaction" both reach
		/// SetScopeCode(2). A null or unlisted name raises EdiException, which is rethrown as
		/// ClientException.
		/// </summary>
		public virtual void SetScope(string v)
		{
			try
			{
				if (v == null)
					throw (new EdiException("The Enum string value can't be null."));
				switch (v.ToUpper())
				{
					case "ENTIRE_DOCUMENT":
						SetScopeCode(0);
						break;
					case "INTERCHANGE":
						SetScopeCode(1);
						break;
					case "TRANSACTION":
						SetScopeCode(2);
						break;
					case "NONE":
						SetScopeCode(3);
						break;
					default:
						throw (new EdiException("The Enum string value '" + v + "' is invalid."));
				}
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		
		}
public virtual string GetIdentifier()
		{
				// The cast makes this call j through EdiEngineBase, whereas GetDelimiter calls
				// core.j() on ReaderCore directly.
				string result = ((EdiEngineBase) core).j();
				return result;
		}
		
		public virtual string GetHeaderText()
		{
				string result = core.w();
				return result;
		}
		
		public virtual string GetSenderId()
		{
				string result = core.K();
				return result;
		}
		
		public virtual void SetHeaderText(string v)
		{
			try
			{
				core.w(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual string GetReceiverId()
		{
				string result = core.t();
				return result;
		}
		
		public virtual void SetSenderId(string v)
		{
			try
			{
				core.K(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual long GetMaxLength()
		{
				long result = core.U();
				return result;
		}
		
		public virtual int GetFormatCode()
		{
				int result = core.G();
				return result;
		}
		
		/// <summary>
		/// Codes 0 to 6 map in order to AUTOMATIC, BINARY, BIZ_TALK, SEF, BOTS, ALTOVA and JSON.
		/// For example, 3 gives SEF, and any other value becomes a ClientException.
		/// </summary>
		public virtual string GetFormat()
		{
			string result;
			try
			{
				int v = GetFormatCode();
				switch (v)
				{
					case 0:
                        result = "AUTOMATIC";
                        break;
					case 1:
                        result = "BINARY";
                        break;
					case 2:
                        result = "BIZ_TALK";
                        break;
					case 3:
                        result = "SEF";
                        break;
					case 4:
                        result = "BOTS";
                        break;
					case 5:
                        result = "ALTOVA";
                        break;
					case 6:
                        result = "JSON";
                        break;
					default:
						throw (new EdiException("The Enum value '" + v + "' is invalid."));
				}
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		
			return result;
		}

		public virtual void SetFormatCode(int v)
		{
			try
			{
				core.P(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		/// <summary>
		/// This is the reverse of GetFormat's table, so SetFormat("sef") calls SetFormatCode(3).
		/// </summary>
		public virtual void SetFormat(string v)
		{
			try
			{
				if (v == null)
					throw (new EdiException("The Enum string value can't be null."));
				switch (v.ToUpper())
				{
					case "AUTOMATIC":
						SetFormatCode(0);
						break;
					case "BINARY":
						SetFormatCode(1);
						break;
					case "BIZ_TALK":
						SetFormatCode(2);
						break;
					case "SEF":
						SetFormatCode(3);
						break;
					case "BOTS":
						SetFormatCode(4);
						break;
					case "ALTOVA":
						SetFormatCode(5);
						break;
					case "JSON":
						SetFormatCode(6);
						break;
					default:
						throw (new EdiException("The Enum string value '" + v + "' is invalid."));
				}
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		
		}
public virtual int GetRevision()
		{
				int result = core.b();
				return result;
		}
public virtual int GetElementPosition(int index)
		{
				// The index selects an entry in the collection core.nd() returns, and the entry is
				// cast to FieldCursor. This getter returns that cursor's GetItemCount value, and
				// no range check happens here.
				int result = ((FieldCursor) core.nd()[index]).GetItemCount();
				return result;
		}
		
		public virtual int GetElementLength(int index)
		{
				// Reads the cursor's active index, which is the value SetElementPosition writes.
				int result = ((FieldCursor) core.nd()[index]).GetActiveIndex();
				return result;
		}
		
		/// <summary>
		/// Writes the active index that GetElementLength reads back. Only EdiException is turned
		/// into ClientException; failures from the index lookup or the cast pass through as thrown.
		/// </summary>
		public virtual void SetElementPosition(int index, int v)
		{
			try
			{
				((FieldCursor) core.nd()[index]).SetActiveIndex(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual string GetElementName(int index)
		{
				string result = ((FieldCursor) core.nd()[index]).GetActiveValue();
				return result;
		}
		
		public virtual string GetElementDescription(int index)
		{
				string result = ((FieldCursor) core.nd()[index]).GetActiveSchemaKind();
				return result;
		}
		
		public virtual string GetElementUsage(int index)
		{
				string result = ((FieldCursor) core.nd()[index]).GetActiveSchemaName();
				return result;
		}
		
		public virtual string GetElementDefault(int index)
		{
				string result = ((FieldCursor) core.nd()[index]).GetActiveNumberText();
				return result;
		}
		
		public virtual string GetElementFormat(int index)
		{
				string result = ((FieldCursor) core.nd()[index]).GetActiveText();
				return result;
		}
		
		public virtual string GetElementCode(int index)
		{
				string result = ((FieldCursor) core.nd()[index]).GetKindName();
				return result;
		}
		
		public virtual string GetElementLabel(int index)
		{
				string result = ((FieldCursor) core.nd()[index]).GetEffectiveText();
				return result;
		}
		
		public virtual int GetElementRepeat(int index)
		{
				// Reads GetExtraRepeats. This is a different value from the repeat index that
				// SetElementRepeat writes and GetElementMaxRepeat reads.
				int result = ((FieldCursor) core.nd()[index]).GetExtraRepeats();
				return result;
		}
		
		public virtual int GetElementMaxRepeat(int index)
		{
				int result = ((FieldCursor) core.nd()[index]).GetRepeatIndex();
				return result;
		}
		
		/// <summary>
		/// Writes the cursor's repeat index, which GetElementMaxRepeat returns.
		/// </summary>
		public virtual void SetElementRepeat(int index, int v)
		{
			try
			{
				((FieldCursor) core.nd()[index]).SetRepeatIndex(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual string GetElementNote(int index)
		{
				string result = ((FieldCursor) core.nd()[index]).GetSchemaKind();
				return result;
		}
		
		public virtual string GetElementSource(int index)
		{
				string result = ((FieldCursor) core.nd()[index]).GetSchemaName();
				return result;
		}
		
		public virtual string GetElementTarget(int index)
		{
				string result = ((FieldCursor) core.nd()[index]).GetCurrentText();
				return result;
		}
public virtual string GetDocumentName()
		{
				string result = core.nn();
				return result;
		}
		
		public virtual void SetDocumentName(string v)
		{
			try
			{
				core.H(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual string GetReferenceNumber()
		{
				string result = core.y();
				return result;
		}
public virtual int GetSegmentCount()
		{
				int result = core.f();
				return result;
		}
public virtual int GetSegmentKindCode()
		{
				int result = core.nV();
				return result;
		}
		
		/// <summary>
		/// Codes 0 to 11 map in order. For example, 5 gives FUNCTIONAL_GROUP_HEADER and 9 gives
		/// TRANSACTION_FOOTER, while 12 or any negative code becomes a ClientException.
		/// </summary>
		public virtual string GetSegmentKind()
		{
			string result;
			try
			{
				int v = GetSegmentKindCode();
				switch (v)
				{
					case 0:
                        result = "NONE";
                        break;
					case 1:
                        result = "INTERCHANGE";
                        break;
					case 2:
                        result = "FUNCTIONAL_GROUP";
                        break;
					case 3:
                        result = "TRANSACTION";
                        break;
					case 4:
                        result = "INTERCHANGE_HEADER";
                        break;
					case 5:
                        result = "FUNCTIONAL_GROUP_HEADER";
                        break;
					case 6:
                        result = "TRANSACTION_HEADER";
                        break;
					case 7:
                        result = "TRANSACTION_SEGMENT";
                        break;
					case 8:
                        result = "TRANSACTION_LOOP";
                        break;
					case 9:
                        result = "TRANSACTION_FOOTER";
                        break;
					case 10:
                        result = "FUNCTIONAL_GROUP_FOOTER";
                        break;
					case 11:
                        result = "INTERCHANGE_FOOTER";
                        break;
					default:
						throw (new EdiException("The Enum value '" + v + "' is invalid."));
				}
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		
			return result;
		}

/// <summary>
/// This call is not cast, unlike the j call in GetIdentifier.
/// </summary>
public virtual string GetDelimiter()
		{
				string result = core.j();
				return result;
		}
		
		public virtual string GetTerminator()
		{
				string result = core.P();
				return result;
		}
		
		public virtual void SetKeyValue(string key, string v)
		{
			try
			{
				core.ui(key, v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
/// <summary>
/// The key goes to core.ddB, and only EdiException raised there is converted to ClientException.
/// </summary>
public virtual string LookupValue(string key)
		{
			try
			{
				return core.ddB(key);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		
		public virtual string GetCurrentSegment()
		{
			try
			{
				return core.Mj();
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		
		public virtual string GetPendingData()
		{
			try
			{
				return core.nX();
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}

		public virtual void ResetState()
		{
			try
			{
				core.ni();
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}

		public virtual string GetRawContent()
		{
			try
			{
				return core.nU();
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		
		public virtual bool HasSegment(string name)
		{
			try
			{
				return core.V(name);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		
		public virtual void LoadFromFile(string path)
		{
			try
			{
				core.dSB(path);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		
		public virtual void LoadFromStream(System.IO.Stream stream)
		{
			try
			{
				// The stream is cast to NativeStream before it reaches core, so callers must pass
				// that type. A failed cast is not an EdiException and is not converted by the
				// catch.
				core.dSN((NativeStream) stream);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		
		public virtual void BeginReading()
		{
			try
			{
				core.nl();
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}

		public virtual void EndReading()
		{
			try
			{
				core.nH();
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}

		public virtual void SaveToStream(System.IO.Stream v)
		{
			try
			{
				// This uses the same NativeStream cast as LoadFromStream, with the same effect on
				// a stream of another type.
				core.M((NativeStream) v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		
		public virtual bool CanParse(string text)
		{
			try
			{
				return core.b(text);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}

		public virtual void RaiseElementBegin(string name, string v, int index, string text)
		{
			// This check is what lets readers built without a sink run every Raise method
			// silently.
			if (sink != null)
			{
				sink.w(name, v, index, text);
			}
		}

		public virtual void RaiseElementData(string name, string v, string text)
		{
			if (sink != null)
			{
				sink.O(name, v, text);
			}
		}

		public virtual void RaiseFlush()
		{
			if (sink != null)
			{
				sink.d();
			}
		}

		public virtual void RaiseElementEnd(string name, string v, int index, string text)
		{
			if (sink != null)
			{
				sink.v(name, v, index, text);
			}
		}

		public virtual void RaiseErrorReported(int code, string message)
		{
			if (sink != null)
			{
				sink.B(code, message);
			}
		}

		public virtual void RaiseWarning(string name, string v)
		{
			if (sink != null)
			{
				sink.H(name, v);
			}
		}

		public virtual void RaiseGroupBegin(string name, string v, string text, string extra)
		{
			if (sink != null)
			{
				sink.I(name, v, text, extra);
			}
		}

		public virtual void RaiseGroupEnd(string name, string v, string text)
		{
			if (sink != null)
			{
				sink.r(name, v, text);
			}
		}

		public virtual void RaiseTransactionBegin(string name, string v, string text)
		{
			if (sink != null)
			{
				sink.q(name, v, text);
			}
		}

		public virtual void RaiseTransactionEnd(string name)
		{
			if (sink != null)
			{
				sink.e(name);
			}
		}

		public virtual void RaiseDataItem(string name, string v, string text, string extra)
		{
			if (sink != null)
			{
				sink.s(name, v, text, extra);
			}
		}

		public virtual void RaiseInterchangeHeader(int code, string name, int index, string first, string second, string third, string fourth, int count)
		{
			// All eight arguments are passed through in the same order.
			if (sink != null)
			{
				sink.R(code, name, index, first, second, third, fourth, count);
			}
		}
}
}

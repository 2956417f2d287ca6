/*
 * Wraps a WriterCore engine behind output settings and operations. Getters and setters pass values
 * straight to and from core. Enum-like settings are exposed as integer codes plus upper-case
 * names, and any EdiException from a wrapped core call is rethrown as ClientException. The
 * constructor builds core with this writer and an owner, then applies starting values with the
 * same calls that SetIndented, SetStandardCode and SetTrimWhitespace make. Stream methods cast
 * their System.IO.Stream argument to NativeStream before passing it on, and Raise methods forward
 * to an optional WriterEventSink.
 */
using System;
using System.Windows.Forms;

namespace Archiving
{
	internal class EdiWriter2 : EdiWriterBase, IOutputSettings, System.IDisposable
	{
		/// <summary>
		/// With no sink, every Raise method returns without doing anything.
		/// </summary>
		public EdiWriter2() : this((WriterEventSink)null) {}
		public EdiWriter2(WriterEventSink eventSink) : this(eventSink, (object)null) {}

		/// <summary>
		/// Created by the constructor and released by Dispose; every accessor dereferences it.
		/// </summary>
		private WriterCore core = null;
		/// <summary>
		/// May be null, so each Raise method checks it before forwarding.
		/// </summary>
		private WriterEventSink sink = null;

		#region Constructors

		public EdiWriter2(WriterEventSink eventSink, object owner)
		{
			this.sink = eventSink;

			// An EdiException from any step below is caught and dropped, so the constructor never
			// throws it. If the WriterCore constructor itself threw, core stays null.
			try
			{
				// When owner is null the writer passes itself, so the parameterless paths call new
				// WriterCore(this, this).
				core = new WriterCore(this, owner == null ? this : owner);
				// This is the same call as SetIndented(false). The following cast call matches
				// SetStandardCode(0), which is AUTOMATIC in GetStandard.
				core.iV(false);
				((EdiEngineBase)core).P(0);
				// This is the same call as SetTrimWhitespace(false).
				core.iU(false);
			}
			catch (EdiException)
			{
			}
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

		public virtual string GetEncodingName()
		{
			// There is no try block here, so exceptions from core.c reach the caller as thrown.
			string result = core.c();
			return result;
		}

		public virtual void SetEncodingName(string v)
		{
			try
			{
				core.V(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		public virtual string GetCharset()
		{
				string result = core.b();
				return result;
		}
		
		public virtual void SetCharset(string v)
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
public virtual int GetFormatCode()
		{
				int result = core.A();
				return result;
		}
		
		/// <summary>
		/// Only codes 0, 1 and 3 have names: XML, JSON and X12. Code 2 or any other unlisted value,
		/// such as 2, ends up as a ClientException wrapping "The Enum value '2' is invalid.".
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
                        result = "XML";
                        break;
					case 1:
                        result = "JSON";
                        break;
					case 3:
                        result = "X12";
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
		/// This reverse table never stores 2. "x12" becomes X12 through ToUpper and stores 3, while
		/// null or an unknown name such as "CSV" becomes a ClientException.
		/// </summary>
		public virtual void SetFormat(string v)
		{
			try
			{
				if (v == null)
					throw (new EdiException("The Enum string value can't be null."));
				switch (v.ToUpper())
				{
					case "XML":
						SetFormatCode(0);
						break;
					case "JSON":
						SetFormatCode(1);
						break;
					case "X12":
						SetFormatCode(3);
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
public virtual string GetDocumentType()
		{
				string result = core.s();
				return result;
		}
public virtual void SetDocumentType(string v)
		{
			try
			{
				core.r(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual string GetTitle()
		{
				string result = core.L();
				return result;
		}
public virtual void SetTitle(string v)
		{
			try
			{
				core.G(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual int GetSerializationCode()
		{
				int result = core.t();
				return result;
		}

		/// <summary>
		/// This uses the same three-name table as GetFormat. However, it reads its code from
		/// core.t, and SetSerializationCode writes through core.M rather than core.P.
		/// </summary>
		public virtual string GetSerialization()
		{
			string result;
			try
			{
				int v = GetSerializationCode();
				switch (v)
				{
					case 0:
                        result = "XML";
                        break;
					case 1:
                        result = "JSON";
                        break;
					case 3:
                        result = "X12";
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

		public virtual void SetSerializationCode(int v)
		{
			try
			{
				core.M(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		/// <summary>
		/// As in SetFormat, "json" stores 1 and "X12" stores 3, and other names are rejected with a
		/// ClientException.
		/// </summary>
		public virtual void SetSerialization(string v)
		{
			try
			{
				if (v == null)
					throw (new EdiException("The Enum string value can't be null."));
				switch (v.ToUpper())
				{
					case "XML":
						SetSerializationCode(0);
						break;
					case "JSON":
						SetSerializationCode(1);
						break;
					case "X12":
						SetSerializationCode(3);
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
public virtual bool GetIndented()
		{
				// This reads core.G, while SetIndented writes through core.iV.
				bool result = core.G();
				return result;
		}
public virtual void SetIndented(bool v)
		{
			try
			{
				core.iV(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual string GetRootName()
		{
				string result = core.M();
				return result;
		}
public virtual void SetRootName(string v)
		{
			try
			{
				core.q(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual int GetLineWidth()
		{
				int result = core.U();
				return result;
		}
public virtual int GetMargin()
		{
				int result = core.D();
				return result;
		}
public virtual void SetMargin(int v)
		{
			try
			{
				core.s(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual int GetStandardCode()
		{
				// The cast reaches G through EdiEngineBase, the same route that SetStandardCode
				// and the constructor use for P.
				int result = ((EdiEngineBase) core).G();
				return result;
		}

		/// <summary>
		/// Codes 0 to 6 map in order to AUTOMATIC, BINARY, BIZ_TALK, SEF, BOTS, ALTOVA and JSON.
		/// For example, 6 gives JSON, and anything else becomes a ClientException.
		/// </summary>
		public virtual string GetStandard()
		{
			string result;
			try
			{
				int v = GetStandardCode();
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

		/// <summary>
		/// Unlike SetFormatCode, which calls core.P directly, this writes through the EdiEngineBase
		/// cast.
		/// </summary>
		public virtual void SetStandardCode(int v)
		{
			try
			{
				((EdiEngineBase) core).P(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		public virtual void SetStandard(string v)
		{
			try
			{
				if (v == null)
					throw (new EdiException("The Enum string value can't be null."));
				switch (v.ToUpper())
				{
					case "AUTOMATIC":
						SetStandardCode(0);
						break;
					case "BINARY":
						SetStandardCode(1);
						break;
					case "BIZ_TALK":
						SetStandardCode(2);
						break;
					case "SEF":
						SetStandardCode(3);
						break;
					case "BOTS":
						SetStandardCode(4);
						break;
					case "ALTOVA":
						SetStandardCode(5);
						break;
					case "JSON":
						SetStandardCode(6);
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
public virtual int GetLineEndingCode()
		{
				int result = core.Yc();
				return result;
		}
		
		/// <summary>
		/// 0 NONE, 1 CR, 2 LF, 3 CRLF. For example, SetLineEnding("crlf") stores 3, and this then
		/// reports CRLF when core.Yc returns 3.
		/// </summary>
		public virtual string GetLineEnding()
		{
			string result;
			try
			{
				int v = GetLineEndingCode();
				switch (v)
				{
					case 0:
                        result = "NONE";
                        break;
					case 1:
                        result = "CR";
                        break;
					case 2:
                        result = "LF";
                        break;
					case 3:
                        result = "CRLF";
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

		public virtual void SetLineEndingCode(int v)
		{
			try
			{
				core.ir(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
		public virtual void SetLineEnding(string v)
		{
			try
			{
				if (v == null)
					throw (new EdiException("The Enum string value can't be null."));
				switch (v.ToUpper())
				{
					case "NONE":
						SetLineEndingCode(0);
						break;
					case "CR":
						SetLineEndingCode(1);
						break;
					case "LF":
						SetLineEndingCode(2);
						break;
					case "CRLF":
						SetLineEndingCode(3);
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
public virtual bool GetTrimWhitespace()
		{
				// This reads core.Yn, while SetTrimWhitespace writes through core.iU.
				bool result = core.Yn();
				return result;
		}
public virtual void SetTrimWhitespace(bool v)
		{
			try
			{
				core.iU(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual void SetSchemaPath(string v)
		{
			try
			{
				core.iy(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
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
public virtual void SetOutputPath(string v)
		{
			try
			{
				core.ib(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual string GetPendingOutput()
		{
			try
			{
				return core.YL();
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual void AddComment(string v)
		{
			try
			{
				core.iO(v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual void LoadFromFile(string v)
		{
			try
			{
				core.dSB(v);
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
				// The stream is cast to NativeStream first. A failed cast is not an EdiException,
				// so the catch does not convert it.
				core.dSN((NativeStream) stream);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual void FlushOutput()
		{
			try
			{
				core.dhx();
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual void SaveToFile(string v)
		{
			try
			{
				core.iP(v);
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
				// This uses the same NativeStream cast as LoadFromStream, so it has the same
				// requirement on the argument type.
				core.iM((NativeStream) v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual void ExportToStream(System.IO.Stream v)
		{
			try
			{
				// The @ prefix is needed because "is" is a C# keyword used here as a member name.
				core.@is((NativeStream) v);
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}
public virtual void CloseOutput()
		{
			try
			{
				core.Ys();
			}
			catch (EdiException e)
			{
				throw (new ClientException(e));
			}
		}

		public virtual void RaiseSegmentBegin(string name, string v, int index, string text)
		{
			// This check is what lets writers built without a sink run every Raise method
			// silently.
			if (this.sink != null)
			{
				this.sink.g(name, v, index, text);
			}
		}

		public virtual void RaiseSegmentData(string name, string v, string text)
		{
			if (this.sink != null)
			{
				this.sink.e(name, v, text);
			}
		}

		public virtual void RaiseFlush()
		{
			if (this.sink != null)
			{
				this.sink.a();
			}
		}

		public virtual void RaiseElementBegin(string name, string v, int index, string text)
		{
			if (this.sink != null)
			{
				this.sink.H(name, v, index, text);
			}
		}

		public virtual void RaiseErrorReported(int code, string message)
		{
			if (this.sink != null)
			{
				this.sink.C(code, message);
			}
		}

		public virtual void RaiseWarning(string name, string v)
		{
			if (this.sink != null)
			{
				this.sink.P(name, v);
			}
		}

		public virtual void RaiseGroupBegin(string name, string v, string text, string extra)
		{
			if (this.sink != null)
			{
				this.sink.N(name, v, text, extra);
			}
		}

		public virtual void RaiseGroupEnd(string name, string v, string text)
		{
			if (this.sink != null)
			{
				this.sink.p(name, v, text);
			}
		}

		public virtual void RaiseTransactionBegin(string name, string v, string text)
		{
			if (this.sink != null)
			{
				this.sink.R(name, v, text);
			}
		}

		public virtual void RaiseTransactionEnd(string name)
		{
			if (this.sink != null)
			{
				this.sink.q(name);
			}
		}

		public virtual void RaiseDataItem(string name, string v, string text, string extra)
		{
			if (this.sink != null)
			{
				this.sink.F(name, v, text, extra);
			}
		}

		public virtual void RaiseInterchangeHeader(int code, string name, int index, string first, string second, string third, string fourth, int count)
		{
			if (this.sink != null)
			{
				// All eight arguments are passed through in the same order.
				this.sink.j(code, name, index, first, second, third, fourth, count);
			}
		}
}
}

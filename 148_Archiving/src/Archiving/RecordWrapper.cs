/*
 * Wraps one MimeMessage2, created in the constructor, and forwards every getter, setter and
 * operation to it. Setters and operations catch EdiException and rethrow it as ClientException
 * around the original, while getters let every exception pass unchanged. Indexed accessors look up
 * an entry in message.gt(), cast to AttachmentItem, or in message.KK(), cast to MimePart, so a bad
 * index or entry type raises the collection's or cast's own exception. Notification methods
 * forward to an optional RecordListener. After Dispose the message field is null, so any later
 * forwarding call throws NullReferenceException.
 */
using System;
using System.IO;

namespace Archiving {
	internal class RecordWrapper: RecordBase2, IDisposable {
		/// <summary>
		/// Casting null to RecordListener picks the one-argument constructor below rather than
		/// leaving the overload ambiguous.
		/// </summary>
		public RecordWrapper(): this((RecordListener)null) {
		}
		/// <summary>
		/// A null owner makes the three-argument constructor use this wrapper as the message's
		/// owner.
		/// </summary>
		public RecordWrapper(RecordListener listener): this(listener, (object)null) {
		}
		/// <summary>
		/// Set once in the constructor and cleared by Dispose; stays null if the MimeMessage2
		/// constructor itself throws EdiException.
		/// </summary>
		private MimeMessage2 message = null;
		/// <summary>
		/// May be null; each Notify method checks it before calling.
		/// </summary>
		private RecordListener listener = null;
		/// <summary>
		/// Any EdiException here is swallowed, so construction always succeeds even if the message
		/// or some of its initial fields were not set.
		/// </summary>
		public RecordWrapper(RecordListener listener,object owner) {
			this.listener = listener;
			try {
				message = new MimeMessage2(this,owner == null ? (object)this : owner);
				// These are the same calls SetTitle, SetSubject, SetNotes and SetVersion make,
				// each given an empty string as its starting value; if one throws, the later ones
				// are skipped.
				message.f("");
				message.w("");
				message.Z("");
				message.gb("");
			} catch(EdiException) {
			}
		}
		/// <summary>
		/// Calling Dispose again is a no-op because the field is already null.
		/// </summary>
		public void Dispose() {
			bool isDisposed = message == null;
			if(!isDisposed) {
				message.Dispose();
				message = null;
			}

		}
		/// <summary>
		/// Getters have no try block, so an EdiException from the message reaches the caller
		/// unwrapped.
		/// </summary>
		public virtual string GetTitle() {
			string result = message.gw();
			return result;

		}
		public virtual void SetTitle(string value) {
			try {
				message.f(value);
			} catch(EdiException ex) {
				// The original EdiException is passed to ClientException, so callers of every
				// setter see only ClientException for message failures.
				throw new ClientException(ex);
			}

		}
		public virtual string GetSubject() {
			string result = message.gn();
			return result;

		}
		public virtual void SetSubject(string value) {
			try {
				message.w(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetNotes() {
			string result = message.gM();
			return result;

		}
		public virtual void SetNotes(string value) {
			try {
				message.Z(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual byte[] GetData() {
			byte[] result = message.gH();
			return result;

		}
		/// <summary>
		/// The caller's array goes straight to gq, with no Clone as SetValueBytes does.
		/// </summary>
		public virtual void SetData(byte[] data) {
			try {
				message.gq(data);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		/// <summary>
		/// ByteConverter.BQ builds the argument from data, offset and length before gq stores it,
		/// so SetData and SetDataRange share one store path.
		/// </summary>
		public virtual void SetDataRange(byte[] data,int offset,int length) {
			try {
				message.gq(ByteConverter.BQ(data,offset,length));
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual void SetEncodedData(string value) {
			try {
				// The text is turned into bytes by TextCodec2.V with message.ov() as its second
				// argument; GetValueEncoded passes the same message.ov() to TextCodec2.n.
				message.gq(TextCodec2.V(value,message.ov()));
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetTextValue(int index) {
			// Entries come from message.gt() and are cast to AttachmentItem; an out-of-range index
			// or other entry type is not an EdiException and is not wrapped.
			string result = ((AttachmentItem)message.gt()[index]).G();
			return result;

		}
		public virtual void SetTextValue(int index,string value) {
			try {
				((AttachmentItem)message.gt()[index]).A(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetTextTag(int index) {
			string result = ((AttachmentItem)message.gt()[index]).r();
			return result;

		}
		public virtual void SetTextTag(int index,string value) {
			try {
				((AttachmentItem)message.gt()[index]).b(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetVersion() {
			string result = message.gO();
			return result;

		}
		public virtual void SetVersion(string value) {
			try {
				message.gb(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetValueText(int index) {
			// Value accessors index message.KK() and cast each entry to MimePart; the index is not
			// range-checked here.
			string result = ((MimePart)message.KK()[index]).M();
			return result;

		}
		public virtual void SetValueText(int index,string value) {
			try {
				((MimePart)message.KK()[index]).dhW(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetValueLabel(int index) {
			string result = ((MimePart)message.KK()[index]).H();
			return result;

		}
		public virtual void SetValueLabel(int index,string value) {
			try {
				((MimePart)message.KK()[index]).dhi(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetValueCode(int index) {
			string result = ((MimePart)message.KK()[index]).D();
			return result;

		}
		public virtual void SetValueCode(int index,string value) {
			try {
				((MimePart)message.KK()[index]).dhk(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetValueHint(int index) {
			string result = ((MimePart)message.KK()[index]).n();
			return result;

		}
		public virtual void SetValueHint(int index,string value) {
			try {
				((MimePart)message.KK()[index]).dhR(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetValueUnit(int index) {
			string result = ((MimePart)message.KK()[index]).c();
			return result;

		}
		public virtual void SetValueUnit(int index,string value) {
			try {
				((MimePart)message.KK()[index]).dhT(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetValueSource(int index) {
			string result = ((MimePart)message.KK()[index]).q();
			return result;

		}
		public virtual void SetValueSource(int index,string value) {
			try {
				((MimePart)message.KK()[index]).dhE(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual byte[] GetValueBytes(int index) {
			// Returns whatever X() returns, with no copy made here.
			byte[] result = ((MimePart)message.KK()[index]).X();
			return result;

		}
		public virtual string GetValueEncoded(int index) {
			try {
				// Unlike the other getters, this one wraps EdiException, since TextCodec2.n is
				// called on the part's bytes.
				return TextCodec2.n(((MimePart)message.KK()[index]).X(),message.ov());
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		/// <summary>
		/// Non-null arrays are cloned so later changes to the caller's array do not reach the part;
		/// null is passed through as null.
		/// </summary>
		public virtual void SetValueBytes(int index,byte[] value) {
			try {
				((MimePart)message.KK()[index]).dhu(value != null ? (byte[])value.Clone() : null);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		/// <summary>
		/// Shares the dhu setter with SetValueBytes, but builds the bytes with ByteConverter.BQ
		/// instead of cloning.
		/// </summary>
		public virtual void SetValueRange(int index,byte[] value,int offset,int length) {
			try {
				((MimePart)message.KK()[index]).dhu(ByteConverter.BQ(value,offset,length));
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		/// <summary>
		/// ByteConverter.sQ turns the string into bytes, which then go through the same dhu setter.
		/// </summary>
		public virtual void SetValueFromText(int index,string value) {
			try {
				((MimePart)message.KK()[index]).dhu(ByteConverter.sQ(value));
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual int GetValueNumber(int index) {
			int result = ((MimePart)message.KK()[index]).G();
			return result;

		}
		public virtual void SetValueNumber(int index,int value) {
			try {
				((MimePart)message.KK()[index]).dhl(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetValueDate(int index) {
			string result = ((MimePart)message.KK()[index]).ddJ();
			return result;

		}
		public virtual void SetValueDate(int index,string value) {
			try {
				((MimePart)message.KK()[index]).dgv(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetValueAlias(int index) {
			string result = ((MimePart)message.KK()[index]).P();
			return result;

		}
		public virtual void SetValueAlias(int index,string value) {
			try {
				((MimePart)message.KK()[index]).dhQ(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetValueTag(int index) {
			string result = ((MimePart)message.KK()[index]).s();
			return result;

		}
		public virtual void SetValueTag(int index,string value) {
			try {
				((MimePart)message.KK()[index]).dgz(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual Stream GetValueStream(int index) {
			// TH() is cast to Stream; a result of another type throws InvalidCastException.
			Stream result = (Stream)((MimePart)message.KK()[index]).TH();
			return result;

		}
		/// <summary>
		/// The Stream is cast directly to NativeStream, so any other stream type throws
		/// InvalidCastException, which is not turned into ClientException.
		/// </summary>
		public virtual void SetValueStream(int index,Stream stream) {
			try {
				((MimePart)message.KK()[index]).dhx((NativeStream)stream);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		/// <summary>
		/// Same pattern as GetValueStream but reads TD(), with the setter below using dhY in place
		/// of dhx.
		/// </summary>
		public virtual Stream GetValueBlobStream(int index) {
			Stream result = (Stream)((MimePart)message.KK()[index]).TD();
			return result;

		}
		public virtual void SetValueBlobStream(int index,Stream stream) {
			try {
				((MimePart)message.KK()[index]).dhY((NativeStream)stream);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		/// <summary>
		/// No try block, so errors come back unwrapped, as with the other getters.
		/// </summary>
		public virtual int GetValueLength(int index) {
			int result = ((MimePart)message.KK()[index]).TA();
			return result;

		}
		public virtual string ResolveKey(string value) {
			try {
				return message.ddB(value);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual void Flush() {
			try {
				message.t();
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		/// <summary>
		/// Like SaveToStream and StoreStream, this needs a NativeStream; the cast fails for other
		/// streams before the message is called.
		/// </summary>
		public virtual void LoadFromStream(Stream stream) {
			try {
				message.P((NativeStream)stream);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual void Refresh() {
			try {
				message.O();
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		/// <summary>
		/// The index goes to the message itself, not into the gt() or KK() lists used by the
		/// accessors above.
		/// </summary>
		public virtual byte[] GetRawBytes(int index) {
			try {
				return message.n(index);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual string GetRawText(int index) {
			try {
				return message.M(index);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		/// <summary>
		/// Combines an index with a NativeStream-cast stream in one call to message.q.
		/// </summary>
		public virtual void StoreStream(int index,Stream stream) {
			try {
				message.q(index,(NativeStream)stream);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual void Reset() {
			try {
				message.gK();
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual void SaveToStream(Stream stream) {
			try {
				message.D((NativeStream)stream);
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual void Pack() {
			try {
				message.gD();
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual void Unpack() {
			try {
				message.D();
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		public virtual void Reopen() {
			try {
				message.gr();
			} catch(EdiException ex) {
				throw new ClientException(ex);
			}

		}
		/// <summary>
		/// With no listener the change is dropped silently; the three Notify methods pick
		/// listener.m overloads by argument count.
		/// </summary>
		public virtual void NotifyFieldChanged(int index,string value) {
			bool noListener = listener == null;
			if(!noListener) {
				listener.m(index,value);
			}

		}
		public virtual void NotifyFieldChangedWithData(int index,string value,byte[] data) {
			bool noListener = listener == null;
			if(!noListener) {
				listener.m(index,value,data);
			}

		}
		public virtual void NotifyFieldRemoved(int index) {
			bool noListener = listener == null;
			if(!noListener) {
				listener.m(index);
			}

		}
	}
}

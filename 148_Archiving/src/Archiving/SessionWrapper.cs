/*
 * Wraps one NativeSession, created in the constructor and held in the session field, as a flat set
 * of virtual Get, Set, Is and Add methods. The methods come in groups, and each group reaches one
 * part of the native session. There are indexed items from ws(), ww() and sQ(); single objects
 * from e(), D(), sO(), we() and H(), which all share one set of member names; the objects from
 * I(), wc() and sB(); and calls on the session itself. Setters, adders, existence checks and the
 * code/name conversions turn an EdiException into a ClientException, while plain getters call
 * straight through. An optional SettingsStore receives the SetSetting and ClearSetting calls,
 * which do nothing when it is null, and Dispose releases the native session, after which the
 * session accessors can no longer be called.
 */
using System;
using System.IO;
using System.Data.Common;
using System.Data.SqlTypes;

namespace Archiving
{
	/// <summary>
	/// Every public member is virtual, so a subclass can replace a single accessor. All members
	/// except Dispose and the settings methods read the session field without a null check, so they
	/// need it to be non-null.
	/// </summary>
	internal class SessionWrapper : SessionBase3, ISecureClient, System.IDisposable
	{
		/// <summary>
		/// Passes no settings store, so the SetSetting and ClearSetting methods return without
		/// doing anything. Through the next constructor, the native session also gets this wrapper
		/// as its owner.
		/// </summary>
		public SessionWrapper() : this( (SettingsStore)null )
		{
		}
		/// <summary>
		/// Chains with a null owner. The three-argument constructor then gives NativeSession this
		/// wrapper in place of the missing owner.
		/// </summary>
		public SessionWrapper(SettingsStore oEvt) : this( oEvt, (Object)null )
		{
		}
		/// <summary>
		/// The wrapped native session. It is assigned once in the constructor and set back to null
		/// by Dispose, and nearly every accessor dereferences it directly.
		/// </summary>
		private NativeSession session = null;
		/// <summary>
		/// Optional store for the settings methods at the end of the class. It is null when a
		/// constructor without a store was used, and every settings method then returns silently.
		/// </summary>
		private SettingsStore settings = null;
		/// <summary>
		/// Example: new SessionWrapper(store, null) keeps store in settings, constructs
		/// NativeSession(this, this), and then makes the five priming calls below in order.
		/// </summary>
		public SessionWrapper( SettingsStore oEvt, Object oOwnerForDialog ) : base()
		{
			// Assigned before the try block, so the store is kept even when building or priming
			// the native session fails below.
			settings = oEvt;
			// An EdiException raised anywhere in this block is caught and dropped, so the
			// constructor does not fail on it. If NativeSession's constructor threw, session stays
			// null. If a later priming call threw, the calls after it are skipped.
			try
			{
				// The wrapper is always the first argument. The second is the caller's owner
				// object, or the wrapper again when no owner was given.
				session = new NativeSession( this, oOwnerForDialog == null ? this : oOwnerForDialog );
				// The priming calls match this class's own setters. A is what SetSessionLabel
				// calls, X is SetSessionOwner, oA is SetSessionId and Kn is SetSessionHost, so the
				// session gets the same calls those setters would make with an empty string.
				session.A("");
				session.X("");
				session.oA("");
				session.Kn("");
				// Same call as SetSessionActive(false), issued last, after the four string calls.
				session.KK(false);
			}
			catch(EdiException)
			{
			}
		}
		/// <summary>
		/// Disposes the native session and clears the field. A second call finds null and does
		/// nothing, so calling Dispose more than once does no harm.
		/// </summary>
		public void Dispose()
		{
			if (session != null)
			{
				session.Dispose();
				// Clearing the field is what makes repeat calls harmless. After this, any session
				// accessor dereferences null and throws NullReferenceException.
				session = null;
			}
		}

		/// <summary>
		/// Returns session.w() unchanged. Like every plain getter here it has no try block, so an
		/// EdiException from the native call reaches the caller as it is, not as ClientException.
		/// </summary>
		public virtual string GetDisplayName()
		{
			string szName = session.w();
			return szName;
		}
		/// <summary>
		/// Reads session.c() directly and has the same unwrapped exception behavior as
		/// GetDisplayName.
		/// </summary>
		public virtual string GetSessionHeader()
		{
			string szName = session.c();
			return szName;
		}
		/// <summary>
		/// Fetches the collection from session.ws() again on each call and casts the element at
		/// index to RoutedPayload. The index is not checked here, so the collection's indexer
		/// decides what happens when it is out of range.
		/// </summary>
		public virtual string GetTextItem(int index)
		{
			string szName = ((RoutedPayload)session.ws()[index]).n();
			return szName;
		}
		/// <summary>
		/// Writes through dhR on the RoutedPayload at index. The catch handles EdiException only,
		/// so an InvalidCastException from the cast reaches the caller unconverted.
		/// </summary>
		public virtual void SetTextItem(int index, string szVal)
		{
			try
			{
				((RoutedPayload)session.ws()[index]).dhR(szVal);
			}
			catch(EdiException e)
			{
				// Turns the native error into ClientException for the caller. Every catch block in
				// the class does this, except the constructor's, which discards the error.
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns the array exactly as GetPayloadBytes hands it back; no Clone is made on this
		/// read path.
		/// </summary>
		public virtual byte[] GetBinaryItem(int index)
		{
			byte[] szName = ((RoutedPayload)session.ws()[index]).GetPayloadBytes();
			return szName;
		}
		/// <summary>
		/// Decodes the bytes that GetBinaryItem would return into a string by calling TextCodec2.n
		/// with session.ov() as the second argument. GetItemDataText does the same for the ww()
		/// items.
		/// </summary>
		public virtual string GetBinaryItemText(int index)
		{
			try
			{
				// Both the payload read and the decode sit inside the try, so an EdiException from
				// either becomes ClientException.
				return TextCodec2.n(((RoutedPayload)session.ws()[index]).GetPayloadBytes(), session.ov());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Stores a clone of a non-null array, so later changes the caller makes to szVal do not
		/// reach the stored payload. A null argument is passed on as null, with no Clone attempted.
		/// </summary>
		public virtual void SetItemBinary(int index, byte[] szVal)
		{
			try
			{
				((RoutedPayload)session.ws()[index]).SetPayloadBytes(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Stores whatever ByteConverter.BQ returns for the array, offset and length, not the array
		/// itself. Any limits on offset and length are whatever BQ enforces.
		/// </summary>
		public virtual void SetBinaryItemRange(int index, byte[] szVal, int offset, int length)
		{
			try
			{
				((RoutedPayload)session.ws()[index]).SetPayloadBytes(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Turns the string into bytes with ByteConverter.sQ before storing them. Most string
		/// overloads of the byte setters in this class use sQ the same way; SetSessionNonce(string)
		/// uses TextCodec2.V instead.
		/// </summary>
		public virtual void SetBinaryItemText(int index, string szVal)
		{
			try
			{
				((RoutedPayload)session.ws()[index]).SetPayloadBytes(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads ddJ from the same ws() element that the other RoutedPayload accessors use.
		/// </summary>
		public virtual string GetItemLabel(int index)
		{
			string szName = ((RoutedPayload)session.ws()[index]).ddJ();
			return szName;
		}
		/// <summary>
		/// Writes through dgv. The matching getter reads ddJ, so the setter and getter for this
		/// field are different members.
		/// </summary>
		public virtual void SetItemLabel(int index, string szVal)
		{
			try
			{
				((RoutedPayload)session.ws()[index]).dgv(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads P on the RoutedPayload at index.
		/// </summary>
		public virtual string GetItemTitle(int index)
		{
			string szName = ((RoutedPayload)session.ws()[index]).P();
			return szName;
		}
		/// <summary>
		/// Writes through dhQ on the RoutedPayload at index; only an EdiException is rewrapped.
		/// </summary>
		public virtual void SetItemTitle(int index, string szVal)
		{
			try
			{
				((RoutedPayload)session.ws()[index]).dhQ(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Casts the value from GetPrimaryAddress to System.IO.Stream, so callers see it as a plain
		/// Stream.
		/// </summary>
		public virtual System.IO.Stream GetItemStream(int index)
		{
			System.IO.Stream szName = (System.IO.Stream)((RoutedPayload)session.ws()[index]).GetPrimaryAddress();
			return szName;
		}
		/// <summary>
		/// The caller's Stream goes through an explicit NativeStream cast before SetPrimaryAddress.
		/// The same cast appears in SetItemAltStream, SetBlobStream, SetBlobBuffer and both
		/// SetSessionStream methods.
		/// </summary>
		public virtual void SetItemStream(int index, System.IO.Stream szVal)
		{
			try
			{
				((RoutedPayload)session.ws()[index]).SetPrimaryAddress((NativeStream)szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads s on the RoutedPayload at index.
		/// </summary>
		public virtual string GetItemComment(int index)
		{
			string szName = ((RoutedPayload)session.ws()[index]).s();
			return szName;
		}
		/// <summary>
		/// Writes through dgz; GetItemComment reads s.
		/// </summary>
		public virtual void SetItemComment(int index, string szVal)
		{
			try
			{
				((RoutedPayload)session.ws()[index]).dgz(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Same pattern as GetItemStream, but reads GetSecondaryAddress.
		/// </summary>
		public virtual System.IO.Stream GetItemAltStream(int index)
		{
			System.IO.Stream szName = (System.IO.Stream)((RoutedPayload)session.ws()[index]).GetSecondaryAddress();
			return szName;
		}
		/// <summary>
		/// Same pattern as SetItemStream, but writes SetSecondaryAddress.
		/// </summary>
		public virtual void SetItemAltStream(int index, System.IO.Stream szVal)
		{
			try
			{
				((RoutedPayload)session.ws()[index]).SetSecondaryAddress((NativeStream)szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// From here on, the index counts into session.ww() and elements are cast to MessageHeader.
		/// It refers to a different collection than the ws()-based accessors above.
		/// </summary>
		public virtual bool GetItemFlag(int index)
		{
			bool szName = ((MessageHeader)session.ww()[index]).dha();
			return szName;
		}
		/// <summary>
		/// Writes the flag through H on the MessageHeader at index; GetItemFlag reads dha.
		/// </summary>
		public virtual void SetItemFlag(int index, bool szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).H(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhE on the MessageHeader at index.
		/// </summary>
		public virtual string GetItemKeyword(int index)
		{
			string szName = ((MessageHeader)session.ww()[index]).dhE();
			return szName;
		}
		/// <summary>
		/// Writes through M; the getter reads dhE.
		/// </summary>
		public virtual void SetItemKeyword(int index, string szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).M(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhB on the MessageHeader at index.
		/// </summary>
		public virtual string GetItemNote(int index)
		{
			string szName = ((MessageHeader)session.ww()[index]).dhB();
			return szName;
		}
		/// <summary>
		/// Writes through G on the MessageHeader at index.
		/// </summary>
		public virtual void SetItemNote(int index, string szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).G(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhN on the MessageHeader at index.
		/// </summary>
		public virtual string GetItemHint(int index)
		{
			string szName = ((MessageHeader)session.ww()[index]).dhN();
			return szName;
		}
		/// <summary>
		/// Writes through r; the getter reads dhN.
		/// </summary>
		public virtual void SetItemHint(int index, string szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).r(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns the array from dho without a copy.
		/// </summary>
		public virtual byte[] GetItemData(int index)
		{
			byte[] szName = ((MessageHeader)session.ww()[index]).dho();
			return szName;
		}
		/// <summary>
		/// Decodes dho's bytes with TextCodec2.n and session.ov(), as GetBinaryItemText does for
		/// the ws() items.
		/// </summary>
		public virtual string GetItemDataText(int index)
		{
			try
			{
				return TextCodec2.n(((MessageHeader)session.ww()[index]).dho(), session.ov());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones a non-null array before passing it to Z; null goes through unchanged.
		/// </summary>
		public virtual void SetItemData(int index, byte[] szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).Z(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Stores the result of ByteConverter.BQ for the given slice description through the same Z
		/// member as SetItemData.
		/// </summary>
		public virtual void SetItemDataRange(int index, byte[] szVal, int offset, int length)
		{
			try
			{
				((MessageHeader)session.ww()[index]).Z(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Converts with ByteConverter.sQ, then stores through Z. All three SetItemData variants
		/// therefore write the same field in different input forms.
		/// </summary>
		public virtual void SetItemDataText(int index, string szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).Z(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhp on the MessageHeader at index.
		/// </summary>
		public virtual string GetItemTag(int index)
		{
			string szName = ((MessageHeader)session.ww()[index]).dhp();
			return szName;
		}
		/// <summary>
		/// Writes through xG on the MessageHeader at index.
		/// </summary>
		public virtual void SetItemTag(int index, string szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).xG(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns the int from dhF as it is; no range is checked here.
		/// </summary>
		public virtual int GetItemPriority(int index)
		{
			int szName = ((MessageHeader)session.ww()[index]).dhF();
			return szName;
		}
		/// <summary>
		/// Passes the int to K without validation, so any range rule belongs to MessageHeader.
		/// </summary>
		public virtual void SetItemPriority(int index, int szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).K(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhv on the MessageHeader at index.
		/// </summary>
		public virtual string GetItemCategory(int index)
		{
			string szName = ((MessageHeader)session.ww()[index]).dhv();
			return szName;
		}
		/// <summary>
		/// Writes through xr; the getter reads dhv.
		/// </summary>
		public virtual void SetItemCategory(int index, string szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).xr(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns the int from dhJ directly.
		/// </summary>
		public virtual int GetItemRank(int index)
		{
			int szName = ((MessageHeader)session.ww()[index]).dhJ();
			return szName;
		}
		/// <summary>
		/// Passes the int to O without any check here.
		/// </summary>
		public virtual void SetItemRank(int index, int szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).O(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhY on the MessageHeader at index.
		/// </summary>
		public virtual string GetItemOwner(int index)
		{
			string szName = ((MessageHeader)session.ww()[index]).dhY();
			return szName;
		}
		/// <summary>
		/// Writes through t on the MessageHeader at index.
		/// </summary>
		public virtual void SetItemOwner(int index, string szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).t(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhu on the MessageHeader at index.
		/// </summary>
		public virtual string GetItemSource(int index)
		{
			string szName = ((MessageHeader)session.ww()[index]).dhu();
			return szName;
		}
		/// <summary>
		/// Writes through D on the MessageHeader at index.
		/// </summary>
		public virtual void SetItemSource(int index, string szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).D(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhC on the MessageHeader at index.
		/// </summary>
		public virtual string GetItemLocation(int index)
		{
			string szName = ((MessageHeader)session.ww()[index]).dhC();
			return szName;
		}
		/// <summary>
		/// Writes through V; this is the last of the ww() accessors.
		/// </summary>
		public virtual void SetItemLocation(int index, string szVal)
		{
			try
			{
				((MessageHeader)session.ww()[index]).V(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Hands session.n a KeyMaterial built with no arguments. The nine AddEntry overloads
		/// differ only in which KeyMaterial constructor they call, and every one of them passes the
		/// result to session.n.
		/// </summary>
		public virtual void AddEntry()
		{
			try
			{
				session.n(new KeyMaterial());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// The string goes to KeyMaterial unchanged. Strings in .NET are immutable, so no copy is
		/// needed, unlike the byte-array overload.
		/// </summary>
		public virtual void AddEntry(string data)
		{
			try
			{
				session.n(new KeyMaterial(data));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones data first so the KeyMaterial does not share the caller's array; null stays null.
		/// </summary>
		public virtual void AddEntry(byte[] data)
		{
			try
			{
				session.n(new KeyMaterial(data == null ? (byte[])null : (byte[])data.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes kind, data, secret and subject straight to the four-argument KeyMaterial
		/// constructor; none of the values is checked here.
		/// </summary>
		public virtual void AddEntry(int kind, string data, string secret, string subject)
		{
			try
			{
				session.n(new KeyMaterial(kind, data, secret, subject));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Like the four-argument form, with extra passed as a fifth constructor argument.
		/// </summary>
		public virtual void AddEntry(int kind, string data, string secret, string subject, string extra)
		{
			try
			{
				session.n(new KeyMaterial(kind, data, secret, subject, extra));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Only the byte-array subject is cloned; kind, data and secret pass through as they are.
		/// </summary>
		public virtual void AddEntry(int kind, string data, string secret, byte[] subject)
		{
			try
			{
				session.n(new KeyMaterial(kind, data, secret, subject == null ? (byte[])null : (byte[])subject.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Only data is cloned here, because it is the single array argument.
		/// </summary>
		public virtual void AddEntry(int kind, byte[] data, string secret, string subject)
		{
			try
			{
				session.n(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones data and passes the other four arguments, including extra, unchanged.
		/// </summary>
		public virtual void AddEntry(int kind, byte[] data, string secret, string subject, string extra)
		{
			try
			{
				session.n(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject, extra));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones both arrays independently, each only when it is non-null, so either may be null
		/// on its own.
		/// </summary>
		public virtual void AddEntry(int kind, byte[] data, string secret, byte[] subject)
		{
			try
			{
				session.n(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject == null ? (byte[])null : (byte[])subject.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// True when session.e() returns null. Every Source accessor below calls e() without a null
		/// check, so with no source object those calls throw NullReferenceException.
		/// </summary>
		public virtual bool IsSourceMissing()
		{
			try
			{
				// Calls e() inside the try, so an EdiException raised while fetching the object is
				// wrapped too.
				return session.e() == null;
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Each Source accessor calls session.e() again and then one member of the returned object.
		/// The Target, Mirror, Archive and Backup groups call the same member names on D(), sO(),
		/// we() and H().
		/// </summary>
		public virtual string GetSourceName()
		{
			string szName = session.e().dWW();
			return szName;
		}
		/// <summary>
		/// Returns ddu's array without copying it.
		/// </summary>
		public virtual byte[] GetSourceData()
		{
			byte[] szName = session.e().ddu();
			return szName;
		}
		/// <summary>
		/// Clones a non-null array before passing it to K, the same member the other two
		/// SetSourceData forms use.
		/// </summary>
		public virtual void SetSourceData(byte[] szVal)
		{
			try
			{
				session.e().K(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Stores the value returned by ByteConverter.BQ for the array, offset and length through
		/// K.
		/// </summary>
		public virtual void SetSourceDataRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.e().K(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Overloads SetSourceData with a string, turned into bytes by ByteConverter.sQ and then
		/// stored through K.
		/// </summary>
		public virtual void SetSourceData(string szVal)
		{
			try
			{
				session.e().K(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dWi. This class has no matching setter for it.
		/// </summary>
		public virtual string GetSourceAlias()
		{
			string szName = session.e().dWi();
			return szName;
		}
		/// <summary>
		/// Reads dWm; SetSourceFile writes through y.
		/// </summary>
		public virtual string GetSourceFile()
		{
			string szName = session.e().dWm();
			return szName;
		}
		/// <summary>
		/// Writes the string through y on the source object.
		/// </summary>
		public virtual void SetSourceFile(string szVal)
		{
			try
			{
				session.e().y(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dih. Like issuer, thumbprint, friendly name and container, it is read-only in this
		/// class.
		/// </summary>
		public virtual string GetSourceSubject()
		{
			string szName = session.e().dih();
			return szName;
		}
		/// <summary>
		/// Reads dik on the source object.
		/// </summary>
		public virtual string GetSourceIssuer()
		{
			string szName = session.e().dik();
			return szName;
		}
		/// <summary>
		/// Reads diR on the source object.
		/// </summary>
		public virtual string GetSourceThumbprint()
		{
			string szName = session.e().diR();
			return szName;
		}
		/// <summary>
		/// Reads dWR on the source object.
		/// </summary>
		public virtual string GetSourceFriendlyName()
		{
			string szName = session.e().dWR();
			return szName;
		}
		/// <summary>
		/// Reads dWB on the source object.
		/// </summary>
		public virtual string GetSourceContainer()
		{
			string szName = session.e().dWB();
			return szName;
		}
		/// <summary>
		/// Returns the bool from dWS directly.
		/// </summary>
		public virtual bool IsSourceExportable()
		{
			bool szName = session.e().dWS();
			return szName;
		}
		/// <summary>
		/// Reads dWl on the source object.
		/// </summary>
		public virtual string GetSourceUsage()
		{
			string szName = session.e().dWl();
			return szName;
		}
		/// <summary>
		/// Reads dWN on the source object.
		/// </summary>
		public virtual string GetSourceAlgorithm()
		{
			string szName = session.e().dWN();
			return szName;
		}
		/// <summary>
		/// Reads dWx; SetSourceCurve writes through j.
		/// </summary>
		public virtual string GetSourceCurve()
		{
			string szName = session.e().dWx();
			return szName;
		}
		/// <summary>
		/// Writes through j on the source object.
		/// </summary>
		public virtual void SetSourceCurve(string szVal)
		{
			try
			{
				session.e().j(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns the int from dWY unchanged.
		/// </summary>
		public virtual int GetSourceSize()
		{
			int szName = session.e().dWY();
			return szName;
		}
		/// <summary>
		/// Reads dWa on the source object.
		/// </summary>
		public virtual string GetSourceHash()
		{
			string szName = session.e().dWa();
			return szName;
		}
		/// <summary>
		/// Reads dWF on the source object.
		/// </summary>
		public virtual string GetSourceEncoding()
		{
			string szName = session.e().dWF();
			return szName;
		}
		/// <summary>
		/// Reads ddS, a different member from ddu, which GetSourceData reads.
		/// </summary>
		public virtual byte[] GetSourceRaw()
		{
			byte[] szName = session.e().ddS();
			return szName;
		}
		/// <summary>
		/// Writes through H, not K. The Raw setters and the Data setters therefore store through
		/// separate members of the source object.
		/// </summary>
		public virtual void SetSourceRaw(byte[] szVal)
		{
			try
			{
				session.e().H(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.BQ result through H.
		/// </summary>
		public virtual void SetSourceRawRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.e().H(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Converts the string with ByteConverter.sQ and stores it through H.
		/// </summary>
		public virtual void SetSourceRaw(string szVal)
		{
			try
			{
				session.e().H(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads ddB with no arguments on the source object.
		/// </summary>
		public virtual string GetSourceIdentifier()
		{
			string szName = session.e().ddB();
			return szName;
		}
		/// <summary>
		/// Writes through X on the source object.
		/// </summary>
		public virtual void SetSourceIdentifier(string szVal)
		{
			try
			{
				session.e().X(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns the numeric format code from ddN; GetSourceFormatName turns this same value into
		/// a name.
		/// </summary>
		public virtual int GetSourceFormat()
		{
			int szName = session.e().ddN();
			return szName;
		}
		/// <summary>
		/// Maps the code from GetSourceFormat to a name. Codes 0 through 23 each have a name and 99
		/// is AUTO. Any other value, such as 24 or -1, throws EdiException, which the catch turns
		/// into ClientException. Example: a stored 3 returns "PFXBLOB".
		/// </summary>
		public virtual string GetSourceFormatName()
		{
			int iVal;
			string szName;
			try
			{
				// GetSourceFormat is called inside this try, so an EdiException it raises is
				// wrapped here, unlike a direct call to GetSourceFormat.
				iVal = GetSourceFormat();
				switch(iVal)
				{
					case 0: szName = "USER"; break;
					case 1: szName = "MACHINE"; break;
					case 2: szName = "PFXFILE"; break;
					case 3: szName = "PFXBLOB"; break;
					case 4: szName = "JKSFILE"; break;
					case 5: szName = "JKSBLOB"; break;
					case 6: szName = "PEMKEY_FILE"; break;
					case 7: szName = "PEMKEY_BLOB"; break;
					case 8: szName = "PUBLIC_KEY_FILE"; break;
					case 9: szName = "PUBLIC_KEY_BLOB"; break;
					case 10: szName = "SSHPUBLIC_KEY_BLOB"; break;
					case 11: szName = "P7BFILE"; break;
					case 12: szName = "P7BBLOB"; break;
					case 13: szName = "SSHPUBLIC_KEY_FILE"; break;
					case 14: szName = "PPKFILE"; break;
					case 15: szName = "PPKBLOB"; break;
					case 16: szName = "XMLFILE"; break;
					case 17: szName = "XMLBLOB"; break;
					case 18: szName = "JWKFILE"; break;
					case 19: szName = "JWKBLOB"; break;
					case 20: szName = "SECURITY_KEY"; break;
					case 21: szName = "BCFKSFILE"; break;
					case 22: szName = "BCFKSBLOB"; break;
					case 23: szName = "PKCS11"; break;
					case 99: szName = "AUTO"; break;
					default:
						// Codes 24 through 98, negative codes and anything above 99 all end here,
						// because 99 is the only mapped code above 23.
						throw new EdiException("The Enum value '" + iVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
			// Reached only after a case has set szName; every other path has already thrown.
			return szName;
		}
		/// <summary>
		/// Passes the int to n without checking it against the known codes, so this overload
		/// accepts codes that GetSourceFormatName would reject.
		/// </summary>
		public virtual void SetSourceFormat(int szVal)
		{
			try
			{
				session.e().n(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Accepts the names that GetSourceFormatName produces, in any letter case, and forwards
		/// the matching code to SetSourceFormat(int). Example: "jwkblob" becomes "JWKBLOB" and
		/// calls SetSourceFormat(19).
		/// </summary>
		public virtual void SetSourceFormat(string szVal)
		{
			try
			{
				// Rejects null explicitly; without this check, szVal.ToUpper() would throw
				// NullReferenceException, which the catch does not convert.
				if (szVal == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// ToUpper follows the current culture's casing rules before the names are
				// compared.
				switch(szVal.ToUpper())
				{
					// Each case calls the int overload. That overload has its own catch, so a
					// native error raised while storing is first handled there.
					case "USER": SetSourceFormat(0); break;
					case "MACHINE": SetSourceFormat(1); break;
					case "PFXFILE": SetSourceFormat(2); break;
					case "PFXBLOB": SetSourceFormat(3); break;
					case "JKSFILE": SetSourceFormat(4); break;
					case "JKSBLOB": SetSourceFormat(5); break;
					case "PEMKEY_FILE": SetSourceFormat(6); break;
					case "PEMKEY_BLOB": SetSourceFormat(7); break;
					case "PUBLIC_KEY_FILE": SetSourceFormat(8); break;
					case "PUBLIC_KEY_BLOB": SetSourceFormat(9); break;
					case "SSHPUBLIC_KEY_BLOB": SetSourceFormat(10); break;
					case "P7BFILE": SetSourceFormat(11); break;
					case "P7BBLOB": SetSourceFormat(12); break;
					case "SSHPUBLIC_KEY_FILE": SetSourceFormat(13); break;
					case "PPKFILE": SetSourceFormat(14); break;
					case "PPKBLOB": SetSourceFormat(15); break;
					case "XMLFILE": SetSourceFormat(16); break;
					case "XMLBLOB": SetSourceFormat(17); break;
					case "JWKFILE": SetSourceFormat(18); break;
					case "JWKBLOB": SetSourceFormat(19); break;
					case "SECURITY_KEY": SetSourceFormat(20); break;
					case "BCFKSFILE": SetSourceFormat(21); break;
					case "BCFKSBLOB": SetSourceFormat(22); break;
					case "PKCS11": SetSourceFormat(23); break;
					case "AUTO": SetSourceFormat(99); break;
					default:
						// A name with no matching case ends here and is reported to the caller as
						// ClientException.
						throw new EdiException("The Enum string value '" + szVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dWh on the source object.
		/// </summary>
		public virtual string GetSourcePassword()
		{
			string szName = session.e().dWh();
			return szName;
		}
		/// <summary>
		/// Writes through U on the source object.
		/// </summary>
		public virtual void SetSourcePassword(string szVal)
		{
			try
			{
				session.e().U(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dda; the next four getters are also read-only here.
		/// </summary>
		public virtual string GetSourceComment()
		{
			string szName = session.e().dda();
			return szName;
		}
		/// <summary>
		/// Reads dWo on the source object.
		/// </summary>
		public virtual string GetSourceDescription()
		{
			string szName = session.e().dWo();
			return szName;
		}
		/// <summary>
		/// Reads dWp on the source object.
		/// </summary>
		public virtual string GetSourceLabel()
		{
			string szName = session.e().dWp();
			return szName;
		}
		/// <summary>
		/// Reads dWv on the source object.
		/// </summary>
		public virtual string GetSourceVersion()
		{
			string szName = session.e().dWv();
			return szName;
		}
		/// <summary>
		/// Reads dWz; SetSourceSerial writes through b.
		/// </summary>
		public virtual string GetSourceSerial()
		{
			string szName = session.e().dWz();
			return szName;
		}
		/// <summary>
		/// Writes through b on the source object.
		/// </summary>
		public virtual void SetSourceSerial(string szVal)
		{
			try
			{
				session.e().b(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns the int from dim as it is.
		/// </summary>
		public virtual int GetSourceRevision()
		{
			int szName = session.e().dim();
			return szName;
		}
		/// <summary>
		/// Writes through nV without checking the value.
		/// </summary>
		public virtual void SetSourceRevision(int szVal)
		{
			try
			{
				session.e().nV(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads did, the last Source accessor.
		/// </summary>
		public virtual string GetSourceTag()
		{
			string szName = session.e().did();
			return szName;
		}

		/// <summary>
		/// Returns session.O() directly. GetCompressionName is the only method here that interprets
		/// it, and there is no compression setter in this class.
		/// </summary>
		public virtual int GetCompression()
		{
			int szName = session.O();
			return szName;
		}
		/// <summary>
		/// Knows only two codes: 0 gives "NONE" and 1 gives "ZLIB". Any other value, such as 2,
		/// throws EdiException, which the caller receives as ClientException.
		/// </summary>
		public virtual string GetCompressionName()
		{
			int iVal;
			string szName;
			try
			{
				iVal = GetCompression();
				switch(iVal)
				{
					case 0:
						szName = "NONE";
						break;
					case 1:
						szName = "ZLIB";
						break;
					default:
						throw new EdiException("The Enum value '" + iVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
			return szName;
		}

		/// <summary>
		/// True when session.I() returns null. All Blob accessors below dereference I() directly,
		/// so they need this to be false.
		/// </summary>
		public virtual bool IsBlobMissing()
		{
			try
			{
				return session.I() == null;
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhJ on the I() object. These member names belong to I(), not to the five
		/// source-style objects.
		/// </summary>
		public virtual byte[] GetBlobData()
		{
			byte[] szName = session.I().dhJ();
			return szName;
		}
		/// <summary>
		/// Clones a non-null array before passing it to dSQ, the store used by all three
		/// SetBlobData forms.
		/// </summary>
		public virtual void SetBlobData(byte[] szVal)
		{
			try
			{
				session.I().dSQ(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the ByteConverter.BQ result to dSQ.
		/// </summary>
		public virtual void SetBlobDataRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.I().dSQ(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Turns the string into bytes with ByteConverter.sQ and stores them through dSQ;
		/// SetBlobText, by contrast, keeps a string through dSa.
		/// </summary>
		public virtual void SetBlobData(string szVal)
		{
			try
			{
				session.I().dSQ(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhx on the I() object.
		/// </summary>
		public virtual string GetBlobLabel()
		{
			string szName = session.I().dhx();
			return szName;
		}
		/// <summary>
		/// Writes through dSE; the getter reads dhx.
		/// </summary>
		public virtual void SetBlobLabel(string szVal)
		{
			try
			{
				session.I().dSE(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhY on the I() object.
		/// </summary>
		public virtual string GetBlobSource()
		{
			string szName = session.I().dhY();
			return szName;
		}
		/// <summary>
		/// Writes through dSu on the I() object.
		/// </summary>
		public virtual void SetBlobSource(string szVal)
		{
			try
			{
				session.I().dSu(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Casts the dha value to Stream for the caller.
		/// </summary>
		public virtual System.IO.Stream GetBlobStream()
		{
			System.IO.Stream szName = (System.IO.Stream)session.I().dha();
			return szName;
		}
		/// <summary>
		/// Casts the caller's Stream to NativeStream and hands it to dSx.
		/// </summary>
		public virtual void SetBlobStream(System.IO.Stream szVal)
		{
			try
			{
				session.I().dSx((NativeStream)szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns the string from dho, separate from the byte data that GetBlobData reads.
		/// </summary>
		public virtual string GetBlobText()
		{
			string szName = session.I().dho();
			return szName;
		}
		/// <summary>
		/// Writes the string directly through dSa, with no byte conversion.
		/// </summary>
		public virtual void SetBlobText(string szVal)
		{
			try
			{
				session.I().dSa(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Casts the dhF value to Stream. It is a different member from the one GetBlobStream
		/// reads.
		/// </summary>
		public virtual System.IO.Stream GetBlobBuffer()
		{
			System.IO.Stream szName = (System.IO.Stream)session.I().dhF();
			return szName;
		}
		/// <summary>
		/// Casts to NativeStream and passes the result to dSY.
		/// </summary>
		public virtual void SetBlobBuffer(System.IO.Stream szVal)
		{
			try
			{
				session.I().dSY((NativeStream)szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Passes a new ResetRequest to session.Km. The Proxy accessors below read session.wc(),
		/// and IsProxyMissing reports whether that is null.
		/// </summary>
		public virtual void AddProxy()
		{
			try
			{
				session.Km(new ResetRequest());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// True when session.wc() is null. The Proxy getters and setters dereference wc() without
		/// this check.
		/// </summary>
		public virtual bool IsProxyMissing()
		{
			try
			{
				return session.wc() == null;
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns the bool from M on the wc() object.
		/// </summary>
		public virtual bool IsProxyEnabled()
		{
			bool szName = session.wc().M();
			return szName;
		}
		/// <summary>
		/// Writes the flag through D on the wc() object.
		/// </summary>
		public virtual void SetProxyEnabled(bool szVal)
		{
			try
			{
				session.wc().D(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns the numeric proxy type from K(). SetProxyType(int) writes through the overload
		/// K(int).
		/// </summary>
		public virtual int GetProxyType()
		{
			int szName = session.wc().K();
			return szName;
		}
		/// <summary>
		/// Only 0, 1, 2, 3 and 10 have names. Codes 4 through 9, and any other value, throw
		/// EdiException, which becomes ClientException. Example: 10 returns "SOCKS4A".
		/// </summary>
		public virtual string GetProxyTypeName()
		{
			int iVal;
			string szName;
			try
			{
				iVal = GetProxyType();
				switch(iVal)
				{
					case 0:
						szName = "NONE";
						break;
					case 1:
						szName = "TUNNEL";
						break;
					case 2:
						szName = "SOCKS4";
						break;
					case 3:
						szName = "SOCKS5";
						break;
					case 10:
						szName = "SOCKS4A";
						break;
					default:
						throw new EdiException("The Enum value '" + iVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
			return szName;
		}
		/// <summary>
		/// Passes any int to K without validation, including codes that GetProxyTypeName rejects.
		/// </summary>
		public virtual void SetProxyType(int szVal)
		{
			try
			{
				session.wc().K(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Matches the upper-cased name against the five known types and forwards the code.
		/// Example: "socks4a" calls SetProxyType(10). Null and unknown names throw EdiException,
		/// which becomes ClientException.
		/// </summary>
		public virtual void SetProxyType(string szVal)
		{
			try
			{
				if (szVal == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch(szVal.ToUpper())
				{
					case "NONE": SetProxyType(0); break;
					case "TUNNEL": SetProxyType(1); break;
					case "SOCKS4": SetProxyType(2); break;
					case "SOCKS5": SetProxyType(3); break;
					case "SOCKS4A": SetProxyType(10); break;
					default:
						throw new EdiException("The Enum string value '" + szVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads f on the wc() object.
		/// </summary>
		public virtual string GetProxyHost()
		{
			string szName = session.wc().f();
			return szName;
		}
		/// <summary>
		/// Writes through n on the wc() object.
		/// </summary>
		public virtual void SetProxyHost(string szVal)
		{
			try
			{
				session.wc().n(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads L on the wc() object.
		/// </summary>
		public virtual string GetProxyUser()
		{
			string szName = session.wc().L();
			return szName;
		}
		/// <summary>
		/// Writes through G on the wc() object.
		/// </summary>
		public virtual void SetProxyUser(string szVal)
		{
			try
			{
				session.wc().G(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns the int from t unchanged; no port range is checked here.
		/// </summary>
		public virtual int GetProxyPort()
		{
			int szName = session.wc().t();
			return szName;
		}
		/// <summary>
		/// Passes the port to c without validation.
		/// </summary>
		public virtual void SetProxyPort(int szVal)
		{
			try
			{
				session.wc().c(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads b on the wc() object.
		/// </summary>
		public virtual string GetProxyPassword()
		{
			string szName = session.wc().b();
			return szName;
		}
		public virtual void SetProxyPassword(string szVal)
		{
			try
			{
				session.wc().I(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Reads session.sL(). The setter writes through A, the call the constructor made with an
		/// empty string.
		/// </summary>
		public virtual string GetSessionLabel()
		{
			string szName = session.sL();
			return szName;
		}
		/// <summary>
		/// Calls A, the first of the constructor's priming calls.
		/// </summary>
		public virtual void SetSessionLabel(string szVal)
		{
			try
			{
				session.A(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads dhh on the session.
		/// </summary>
		public virtual string GetSessionPath()
		{
			string szName = session.dhh();
			return szName;
		}
		/// <summary>
		/// Writes through dSR on the session.
		/// </summary>
		public virtual void SetSessionPath(string szVal)
		{
			try
			{
				session.dSR(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads sw on the session.
		/// </summary>
		public virtual string GetSessionOwner()
		{
			string szName = session.sw();
			return szName;
		}
		/// <summary>
		/// Calls X, which the constructor also called with an empty string.
		/// </summary>
		public virtual void SetSessionOwner(string szVal)
		{
			try
			{
				session.X(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads ss. Tokens are added with the AddSessionToken overloads below, which call oD.
		/// </summary>
		public virtual string GetSessionToken()
		{
			string szName = session.ss();
			return szName;
		}
		/// <summary>
		/// Passes a MimeMessage built with no arguments to session.oD.
		/// </summary>
		public virtual void AddSessionToken()
		{
			try
			{
				session.oD(new MimeMessage());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones data, when it is non-null, before building the MimeMessage, so the caller's array
		/// is not shared.
		/// </summary>
		public virtual void AddSessionToken(string name, byte[] data)
		{
			try
			{
				session.oD(new MimeMessage(name, data == null ? (byte[])null : (byte[])data.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// True when session.sB() is null. Every Signature accessor below dereferences sB() without
		/// a check.
		/// </summary>
		public virtual bool IsSignatureMissing()
		{
			try
			{
				return session.sB() == null;
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns b's array without copying.
		/// </summary>
		public virtual byte[] GetSignatureData()
		{
			byte[] szName = session.sB().b();
			return szName;
		}
		/// <summary>
		/// Clones a non-null array and stores it through O, the member all three SetSignatureData
		/// forms use.
		/// </summary>
		public virtual void SetSignatureData(byte[] szVal)
		{
			try
			{
				session.sB().O(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.BQ result through O.
		/// </summary>
		public virtual void SetSignatureDataRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.sB().O(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Converts with ByteConverter.sQ, then stores through O.
		/// </summary>
		public virtual void SetSignatureData(string szVal)
		{
			try
			{
				session.sB().O(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Returns G's int unchanged. This class has no setter for it.
		/// </summary>
		public virtual int GetSignatureSize()
		{
			int szName = session.sB().G();
			return szName;
		}
		/// <summary>
		/// Reads L on the signature object.
		/// </summary>
		public virtual string GetSignatureAlgorithm()
		{
			string szName = session.sB().L();
			return szName;
		}
		/// <summary>
		/// Returns the int from q; the setter writes through c.
		/// </summary>
		public virtual int GetSignatureCounter()
		{
			int szName = session.sB().q();
			return szName;
		}
		/// <summary>
		/// Passes the int to c without a check.
		/// </summary>
		public virtual void SetSignatureCounter(int szVal)
		{
			try
			{
				session.sB().c(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads f on the signature object.
		/// </summary>
		public virtual string GetSignatureHash()
		{
			string szName = session.sB().f();
			return szName;
		}
		/// <summary>
		/// Writes through j on the signature object.
		/// </summary>
		public virtual void SetSignatureHash(string szVal)
		{
			try
			{
				session.sB().j(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads U on the signature object.
		/// </summary>
		public virtual string GetSignatureEncoding()
		{
			string szName = session.sB().U();
			return szName;
		}
		/// <summary>
		/// Reads K on the signature object.
		/// </summary>
		public virtual string GetSignatureVersion()
		{
			string szName = session.sB().K();
			return szName;
		}
		/// <summary>
		/// Reads V on the signature object.
		/// </summary>
		public virtual string GetSignatureDescription()
		{
			string szName = session.sB().V();
			return szName;
		}
		/// <summary>
		/// Reads A on the signature object.
		/// </summary>
		public virtual string GetSignatureName()
		{
			string szName = session.sB().A();
			return szName;
		}
		/// <summary>
		/// Reads s, the last Signature accessor.
		/// </summary>
		public virtual string GetSignatureTag()
		{
			string szName = session.sB().s();
			return szName;
		}

		/// <summary>
		/// Returns session.se() directly. Neither the user, the password nor the realm has a setter
		/// here.
		/// </summary>
		public virtual string GetSessionUser()
		{
			string szName = session.se();
			return szName;
		}
		/// <summary>
		/// Reads sD on the session.
		/// </summary>
		public virtual string GetSessionPassword()
		{
			string szName = session.sD();
			return szName;
		}
		/// <summary>
		/// Reads sa on the session.
		/// </summary>
		public virtual string GetSessionRealm()
		{
			string szName = session.sa();
			return szName;
		}
		/// <summary>
		/// Returns the array from su without a copy.
		/// </summary>
		public virtual byte[] GetSessionNonce()
		{
			byte[] szName = session.su();
			return szName;
		}
		/// <summary>
		/// Passes szVal to session.of as given; all three nonce setters store through of.
		/// </summary>
		public virtual void SetSessionNonce(byte[] szVal)
		{
			try
			{
				session.of(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the ByteConverter.BQ result to of.
		/// </summary>
		public virtual void SetSessionNonceRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.of(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Encodes the string with TextCodec2.V and session.ov(), the same ov() value that the text
		/// getters pass to TextCodec2.n, rather than with ByteConverter.sQ.
		/// </summary>
		public virtual void SetSessionNonce(string szVal)
		{
			try
			{
				session.of(TextCodec2.V(szVal, session.ov()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// A third indexed collection: session.sQ() elements are cast to AttachmentItem. The index
		/// counts into sQ(), not ws() or ww().
		/// </summary>
		public virtual string GetAttributeName(int index)
		{
			string szName = ((AttachmentItem)session.sQ()[index]).G();
			return szName;
		}
		/// <summary>
		/// Writes through A on the AttachmentItem at index; an InvalidCastException is not
		/// converted.
		/// </summary>
		public virtual void SetAttributeName(int index, string szVal)
		{
			try
			{
				((AttachmentItem)session.sQ()[index]).A(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads r on the AttachmentItem at index.
		/// </summary>
		public virtual string GetAttributeValue(int index)
		{
			string szName = ((AttachmentItem)session.sQ()[index]).r();
			return szName;
		}
		/// <summary>
		/// Writes through b on the AttachmentItem at index.
		/// </summary>
		public virtual void SetAttributeValue(int index, string szVal)
		{
			try
			{
				((AttachmentItem)session.sQ()[index]).b(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Reads sP; the setter calls oA, which the constructor also primed with an empty string.
		/// </summary>
		public virtual string GetSessionId()
		{
			string szName = session.sP();
			return szName;
		}
		/// <summary>
		/// Calls oA, the third of the constructor's priming calls.
		/// </summary>
		public virtual void SetSessionId(string szVal)
		{
			try
			{
				session.oA(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Reads wJ; the setter calls Kn, the fourth priming call.
		/// </summary>
		public virtual string GetSessionHost()
		{
			string szName = session.wJ();
			return szName;
		}
		/// <summary>
		/// Calls Kn, matching the constructor's empty-string call.
		/// </summary>
		public virtual void SetSessionHost(string szVal)
		{
			try
			{
				session.Kn(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Same nine overloads as AddEntry, with the same cloning rules, but each passes its
		/// KeyMaterial to session.r instead of session.n.
		/// </summary>
		public virtual void AddRecord()
		{
			try
			{
				session.r(new KeyMaterial());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddRecord(string data)
		{
			try
			{
				session.r(new KeyMaterial(data));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones a non-null array before KeyMaterial takes it.
		/// </summary>
		public virtual void AddRecord(byte[] data)
		{
			try
			{
				session.r(new KeyMaterial(data == null ? (byte[])null : (byte[])data.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Arguments go straight to the four-argument KeyMaterial constructor.
		/// </summary>
		public virtual void AddRecord(int kind, string data, string secret, string subject)
		{
			try
			{
				session.r(new KeyMaterial(kind, data, secret, subject));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddRecord(int kind, string data, string secret, string subject, string extra)
		{
			try
			{
				session.r(new KeyMaterial(kind, data, secret, subject, extra));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Only the byte-array subject is cloned.
		/// </summary>
		public virtual void AddRecord(int kind, string data, string secret, byte[] subject)
		{
			try
			{
				session.r(new KeyMaterial(kind, data, secret, subject == null ? (byte[])null : (byte[])subject.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Only the byte-array data is cloned.
		/// </summary>
		public virtual void AddRecord(int kind, byte[] data, string secret, string subject)
		{
			try
			{
				session.r(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddRecord(int kind, byte[] data, string secret, string subject, string extra)
		{
			try
			{
				session.r(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject, extra));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones each array on its own when it is non-null.
		/// </summary>
		public virtual void AddRecord(int kind, byte[] data, string secret, byte[] subject)
		{
			try
			{
				session.r(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject == null ? (byte[])null : (byte[])subject.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// True when session.D() is null; the Target accessors that follow dereference D() without
		/// a check.
		/// </summary>
		public virtual bool IsTargetMissing()
		{
			try
			{
				return session.D() == null;
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// The Target group repeats the Source group member for member, calling the same names on
		/// D() in place of e().
		/// </summary>
		public virtual string GetTargetName()
		{
			string szName = session.D().dWW();
			return szName;
		}
		public virtual byte[] GetTargetData()
		{
			byte[] szName = session.D().ddu();
			return szName;
		}
		/// <summary>
		/// Clones a non-null array and stores it through K.
		/// </summary>
		public virtual void SetTargetData(byte[] szVal)
		{
			try
			{
				session.D().K(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.BQ result through K.
		/// </summary>
		public virtual void SetTargetDataRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.D().K(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Converts with ByteConverter.sQ and stores the bytes through K.
		/// </summary>
		public virtual void SetTargetData(string szVal)
		{
			try
			{
				session.D().K(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetTargetAlias()
		{
			string szName = session.D().dWi();
			return szName;
		}
		public virtual string GetTargetFile()
		{
			string szName = session.D().dWm();
			return szName;
		}
		/// <summary>
		/// Writes through y on the target object.
		/// </summary>
		public virtual void SetTargetFile(string szVal)
		{
			try
			{
				session.D().y(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetTargetSubject()
		{
			string szName = session.D().dih();
			return szName;
		}
		public virtual string GetTargetIssuer()
		{
			string szName = session.D().dik();
			return szName;
		}
		public virtual string GetTargetThumbprint()
		{
			string szName = session.D().diR();
			return szName;
		}
		public virtual string GetTargetFriendlyName()
		{
			string szName = session.D().dWR();
			return szName;
		}
		public virtual string GetTargetContainer()
		{
			string szName = session.D().dWB();
			return szName;
		}
		public virtual bool IsTargetExportable()
		{
			bool szName = session.D().dWS();
			return szName;
		}
		public virtual string GetTargetUsage()
		{
			string szName = session.D().dWl();
			return szName;
		}
		public virtual string GetTargetAlgorithm()
		{
			string szName = session.D().dWN();
			return szName;
		}
		public virtual string GetTargetCurve()
		{
			string szName = session.D().dWx();
			return szName;
		}
		/// <summary>
		/// Writes through j on the target object.
		/// </summary>
		public virtual void SetTargetCurve(string szVal)
		{
			try
			{
				session.D().j(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual int GetTargetSize()
		{
			int szName = session.D().dWY();
			return szName;
		}
		public virtual string GetTargetHash()
		{
			string szName = session.D().dWa();
			return szName;
		}
		public virtual string GetTargetEncoding()
		{
			string szName = session.D().dWF();
			return szName;
		}
		/// <summary>
		/// Reads ddS, separate from the ddu value returned by GetTargetData.
		/// </summary>
		public virtual byte[] GetTargetRaw()
		{
			byte[] szName = session.D().ddS();
			return szName;
		}
		/// <summary>
		/// Writes through H. The Raw setters and the Data setters use different members here, as in
		/// the Source group.
		/// </summary>
		public virtual void SetTargetRaw(byte[] szVal)
		{
			try
			{
				session.D().H(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the ByteConverter.BQ result to H.
		/// </summary>
		public virtual void SetTargetRawRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.D().H(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the ByteConverter.sQ bytes to H.
		/// </summary>
		public virtual void SetTargetRaw(string szVal)
		{
			try
			{
				session.D().H(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetTargetIdentifier()
		{
			string szName = session.D().ddB();
			return szName;
		}
		/// <summary>
		/// Writes through X on the target object.
		/// </summary>
		public virtual void SetTargetIdentifier(string szVal)
		{
			try
			{
				session.D().X(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Numeric format code from ddN, decoded by GetTargetFormatName.
		/// </summary>
		public virtual int GetTargetFormat()
		{
			int szName = session.D().ddN();
			return szName;
		}
		/// <summary>
		/// Same table as GetSourceFormatName: 0 through 23 and 99 are named, and any other code
		/// throws. Example: 16 returns "XMLFILE" and 50 becomes ClientException.
		/// </summary>
		public virtual string GetTargetFormatName()
		{
			int iVal;
			string szName;
			try
			{
				iVal = GetTargetFormat();
				switch(iVal)
				{
					case 0: szName = "USER"; break;
					case 1: szName = "MACHINE"; break;
					case 2: szName = "PFXFILE"; break;
					case 3: szName = "PFXBLOB"; break;
					case 4: szName = "JKSFILE"; break;
					case 5: szName = "JKSBLOB"; break;
					case 6: szName = "PEMKEY_FILE"; break;
					case 7: szName = "PEMKEY_BLOB"; break;
					case 8: szName = "PUBLIC_KEY_FILE"; break;
					case 9: szName = "PUBLIC_KEY_BLOB"; break;
					case 10: szName = "SSHPUBLIC_KEY_BLOB"; break;
					case 11: szName = "P7BFILE"; break;
					case 12: szName = "P7BBLOB"; break;
					case 13: szName = "SSHPUBLIC_KEY_FILE"; break;
					case 14: szName = "PPKFILE"; break;
					case 15: szName = "PPKBLOB"; break;
					case 16: szName = "XMLFILE"; break;
					case 17: szName = "XMLBLOB"; break;
					case 18: szName = "JWKFILE"; break;
					case 19: szName = "JWKBLOB"; break;
					case 20: szName = "SECURITY_KEY"; break;
					case 21: szName = "BCFKSFILE"; break;
					case 22: szName = "BCFKSBLOB"; break;
					case 23: szName = "PKCS11"; break;
					case 99: szName = "AUTO"; break;
					default:
						throw new EdiException("The Enum value '" + iVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
			return szName;
		}
		/// <summary>
		/// Passes the code to n without checking it against the table.
		/// </summary>
		public virtual void SetTargetFormat(int szVal)
		{
			try
			{
				session.D().n(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Upper-cases the name and forwards its code. Example: "auto" calls SetTargetFormat(99).
		/// Null or unknown names become ClientException.
		/// </summary>
		public virtual void SetTargetFormat(string szVal)
		{
			try
			{
				if (szVal == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch(szVal.ToUpper())
				{
					case "USER": SetTargetFormat(0); break;
					case "MACHINE": SetTargetFormat(1); break;
					case "PFXFILE": SetTargetFormat(2); break;
					case "PFXBLOB": SetTargetFormat(3); break;
					case "JKSFILE": SetTargetFormat(4); break;
					case "JKSBLOB": SetTargetFormat(5); break;
					case "PEMKEY_FILE": SetTargetFormat(6); break;
					case "PEMKEY_BLOB": SetTargetFormat(7); break;
					case "PUBLIC_KEY_FILE": SetTargetFormat(8); break;
					case "PUBLIC_KEY_BLOB": SetTargetFormat(9); break;
					case "SSHPUBLIC_KEY_BLOB": SetTargetFormat(10); break;
					case "P7BFILE": SetTargetFormat(11); break;
					case "P7BBLOB": SetTargetFormat(12); break;
					case "SSHPUBLIC_KEY_FILE": SetTargetFormat(13); break;
					case "PPKFILE": SetTargetFormat(14); break;
					case "PPKBLOB": SetTargetFormat(15); break;
					case "XMLFILE": SetTargetFormat(16); break;
					case "XMLBLOB": SetTargetFormat(17); break;
					case "JWKFILE": SetTargetFormat(18); break;
					case "JWKBLOB": SetTargetFormat(19); break;
					case "SECURITY_KEY": SetTargetFormat(20); break;
					case "BCFKSFILE": SetTargetFormat(21); break;
					case "BCFKSBLOB": SetTargetFormat(22); break;
					case "PKCS11": SetTargetFormat(23); break;
					case "AUTO": SetTargetFormat(99); break;
					default:
						throw new EdiException("The Enum string value '" + szVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetTargetPassword()
		{
			string szName = session.D().dWh();
			return szName;
		}
		/// <summary>
		/// Writes through U on the target object.
		/// </summary>
		public virtual void SetTargetPassword(string szVal)
		{
			try
			{
				session.D().U(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetTargetComment()
		{
			string szName = session.D().dda();
			return szName;
		}
		public virtual string GetTargetDescription()
		{
			string szName = session.D().dWo();
			return szName;
		}
		public virtual string GetTargetLabel()
		{
			string szName = session.D().dWp();
			return szName;
		}
		public virtual string GetTargetVersion()
		{
			string szName = session.D().dWv();
			return szName;
		}
		public virtual string GetTargetSerial()
		{
			string szName = session.D().dWz();
			return szName;
		}
		/// <summary>
		/// Writes through b on the target object.
		/// </summary>
		public virtual void SetTargetSerial(string szVal)
		{
			try
			{
				session.D().b(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual int GetTargetRevision()
		{
			int szName = session.D().dim();
			return szName;
		}
		/// <summary>
		/// Passes the int to nV without a check.
		/// </summary>
		public virtual void SetTargetRevision(int szVal)
		{
			try
			{
				session.D().nV(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetTargetTag()
		{
			string szName = session.D().did();
			return szName;
		}

		/// <summary>
		/// Returns session.sZ() as it is; this class has no setter for it.
		/// </summary>
		public virtual int GetSessionTimeout()
		{
			int szName = session.sZ();
			return szName;
		}

		/// <summary>
		/// Same nine overloads as AddEntry, but each passes its KeyMaterial to session.ow. These do
		/// not touch the sQ() collection that GetAttributeName and GetAttributeValue read.
		/// </summary>
		public virtual void AddAttribute()
		{
			try
			{
				session.ow(new KeyMaterial());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAttribute(string data)
		{
			try
			{
				session.ow(new KeyMaterial(data));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones a non-null array before building the KeyMaterial.
		/// </summary>
		public virtual void AddAttribute(byte[] data)
		{
			try
			{
				session.ow(new KeyMaterial(data == null ? (byte[])null : (byte[])data.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAttribute(int kind, string data, string secret, string subject)
		{
			try
			{
				session.ow(new KeyMaterial(kind, data, secret, subject));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAttribute(int kind, string data, string secret, string subject, string extra)
		{
			try
			{
				session.ow(new KeyMaterial(kind, data, secret, subject, extra));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Only the byte-array subject is cloned.
		/// </summary>
		public virtual void AddAttribute(int kind, string data, string secret, byte[] subject)
		{
			try
			{
				session.ow(new KeyMaterial(kind, data, secret, subject == null ? (byte[])null : (byte[])subject.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAttribute(int kind, byte[] data, string secret, string subject)
		{
			try
			{
				session.ow(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAttribute(int kind, byte[] data, string secret, string subject, string extra)
		{
			try
			{
				session.ow(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject, extra));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones both arrays independently.
		/// </summary>
		public virtual void AddAttribute(int kind, byte[] data, string secret, byte[] subject)
		{
			try
			{
				session.ow(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject == null ? (byte[])null : (byte[])subject.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// True when session.sO() is null. Check this first, because every Mirror accessor below
		/// dereferences sO() directly.
		/// </summary>
		public virtual bool IsMirrorMissing()
		{
			try
			{
				return session.sO() == null;
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Mirror accessors mirror the Source group exactly, calling each member name on sO().
		/// </summary>
		public virtual string GetMirrorName()
		{
			string szName = session.sO().dWW();
			return szName;
		}
		public virtual byte[] GetMirrorData()
		{
			byte[] szName = session.sO().ddu();
			return szName;
		}
		/// <summary>
		/// Clones a non-null array and stores it through K.
		/// </summary>
		public virtual void SetMirrorData(byte[] szVal)
		{
			try
			{
				session.sO().K(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.BQ result through K.
		/// </summary>
		public virtual void SetMirrorDataRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.sO().K(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Converts with ByteConverter.sQ and stores through K.
		/// </summary>
		public virtual void SetMirrorData(string szVal)
		{
			try
			{
				session.sO().K(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetMirrorAlias()
		{
			string szName = session.sO().dWi();
			return szName;
		}
		public virtual string GetMirrorFile()
		{
			string szName = session.sO().dWm();
			return szName;
		}
		public virtual void SetMirrorFile(string szVal)
		{
			try
			{
				session.sO().y(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetMirrorSubject()
		{
			string szName = session.sO().dih();
			return szName;
		}
		public virtual string GetMirrorIssuer()
		{
			string szName = session.sO().dik();
			return szName;
		}
		public virtual string GetMirrorThumbprint()
		{
			string szName = session.sO().diR();
			return szName;
		}
		public virtual string GetMirrorFriendlyName()
		{
			string szName = session.sO().dWR();
			return szName;
		}
		public virtual string GetMirrorContainer()
		{
			string szName = session.sO().dWB();
			return szName;
		}
		public virtual bool IsMirrorExportable()
		{
			bool szName = session.sO().dWS();
			return szName;
		}
		public virtual string GetMirrorUsage()
		{
			string szName = session.sO().dWl();
			return szName;
		}
		public virtual string GetMirrorAlgorithm()
		{
			string szName = session.sO().dWN();
			return szName;
		}
		public virtual string GetMirrorCurve()
		{
			string szName = session.sO().dWx();
			return szName;
		}
		public virtual void SetMirrorCurve(string szVal)
		{
			try
			{
				session.sO().j(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual int GetMirrorSize()
		{
			int szName = session.sO().dWY();
			return szName;
		}
		public virtual string GetMirrorHash()
		{
			string szName = session.sO().dWa();
			return szName;
		}
		public virtual string GetMirrorEncoding()
		{
			string szName = session.sO().dWF();
			return szName;
		}
		public virtual byte[] GetMirrorRaw()
		{
			byte[] szName = session.sO().ddS();
			return szName;
		}
		/// <summary>
		/// Writes through H, separate from the Data setters' K.
		/// </summary>
		public virtual void SetMirrorRaw(byte[] szVal)
		{
			try
			{
				session.sO().H(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the ByteConverter.BQ result to H.
		/// </summary>
		public virtual void SetMirrorRawRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.sO().H(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the ByteConverter.sQ bytes to H.
		/// </summary>
		public virtual void SetMirrorRaw(string szVal)
		{
			try
			{
				session.sO().H(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetMirrorIdentifier()
		{
			string szName = session.sO().ddB();
			return szName;
		}
		public virtual void SetMirrorIdentifier(string szVal)
		{
			try
			{
				session.sO().X(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual int GetMirrorFormat()
		{
			int szName = session.sO().ddN();
			return szName;
		}
		/// <summary>
		/// Same code table as the other FormatName getters. Example: 23 returns "PKCS11" and 24
		/// throws.
		/// </summary>
		public virtual string GetMirrorFormatName()
		{
			int iVal;
			string szName;
			try
			{
				iVal = GetMirrorFormat();
				switch(iVal)
				{
					case 0: szName = "USER"; break;
					case 1: szName = "MACHINE"; break;
					case 2: szName = "PFXFILE"; break;
					case 3: szName = "PFXBLOB"; break;
					case 4: szName = "JKSFILE"; break;
					case 5: szName = "JKSBLOB"; break;
					case 6: szName = "PEMKEY_FILE"; break;
					case 7: szName = "PEMKEY_BLOB"; break;
					case 8: szName = "PUBLIC_KEY_FILE"; break;
					case 9: szName = "PUBLIC_KEY_BLOB"; break;
					case 10: szName = "SSHPUBLIC_KEY_BLOB"; break;
					case 11: szName = "P7BFILE"; break;
					case 12: szName = "P7BBLOB"; break;
					case 13: szName = "SSHPUBLIC_KEY_FILE"; break;
					case 14: szName = "PPKFILE"; break;
					case 15: szName = "PPKBLOB"; break;
					case 16: szName = "XMLFILE"; break;
					case 17: szName = "XMLBLOB"; break;
					case 18: szName = "JWKFILE"; break;
					case 19: szName = "JWKBLOB"; break;
					case 20: szName = "SECURITY_KEY"; break;
					case 21: szName = "BCFKSFILE"; break;
					case 22: szName = "BCFKSBLOB"; break;
					case 23: szName = "PKCS11"; break;
					case 99: szName = "AUTO"; break;
					default:
						throw new EdiException("The Enum value '" + iVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
			return szName;
		}
		/// <summary>
		/// Stores any int through n with no table check.
		/// </summary>
		public virtual void SetMirrorFormat(int szVal)
		{
			try
			{
				session.sO().n(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Example: "Pkcs11" upper-cases to "PKCS11" and calls SetMirrorFormat(23); a null argument
		/// is rejected before ToUpper.
		/// </summary>
		public virtual void SetMirrorFormat(string szVal)
		{
			try
			{
				if (szVal == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch(szVal.ToUpper())
				{
					case "USER": SetMirrorFormat(0); break;
					case "MACHINE": SetMirrorFormat(1); break;
					case "PFXFILE": SetMirrorFormat(2); break;
					case "PFXBLOB": SetMirrorFormat(3); break;
					case "JKSFILE": SetMirrorFormat(4); break;
					case "JKSBLOB": SetMirrorFormat(5); break;
					case "PEMKEY_FILE": SetMirrorFormat(6); break;
					case "PEMKEY_BLOB": SetMirrorFormat(7); break;
					case "PUBLIC_KEY_FILE": SetMirrorFormat(8); break;
					case "PUBLIC_KEY_BLOB": SetMirrorFormat(9); break;
					case "SSHPUBLIC_KEY_BLOB": SetMirrorFormat(10); break;
					case "P7BFILE": SetMirrorFormat(11); break;
					case "P7BBLOB": SetMirrorFormat(12); break;
					case "SSHPUBLIC_KEY_FILE": SetMirrorFormat(13); break;
					case "PPKFILE": SetMirrorFormat(14); break;
					case "PPKBLOB": SetMirrorFormat(15); break;
					case "XMLFILE": SetMirrorFormat(16); break;
					case "XMLBLOB": SetMirrorFormat(17); break;
					case "JWKFILE": SetMirrorFormat(18); break;
					case "JWKBLOB": SetMirrorFormat(19); break;
					case "SECURITY_KEY": SetMirrorFormat(20); break;
					case "BCFKSFILE": SetMirrorFormat(21); break;
					case "BCFKSBLOB": SetMirrorFormat(22); break;
					case "PKCS11": SetMirrorFormat(23); break;
					case "AUTO": SetMirrorFormat(99); break;
					default:
						throw new EdiException("The Enum string value '" + szVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetMirrorPassword()
		{
			string szName = session.sO().dWh();
			return szName;
		}
		public virtual void SetMirrorPassword(string szVal)
		{
			try
			{
				session.sO().U(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetMirrorComment()
		{
			string szName = session.sO().dda();
			return szName;
		}
		public virtual string GetMirrorDescription()
		{
			string szName = session.sO().dWo();
			return szName;
		}
		public virtual string GetMirrorLabel()
		{
			string szName = session.sO().dWp();
			return szName;
		}
		public virtual string GetMirrorVersion()
		{
			string szName = session.sO().dWv();
			return szName;
		}
		public virtual string GetMirrorSerial()
		{
			string szName = session.sO().dWz();
			return szName;
		}
		public virtual void SetMirrorSerial(string szVal)
		{
			try
			{
				session.sO().b(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual int GetMirrorRevision()
		{
			int szName = session.sO().dim();
			return szName;
		}
		public virtual void SetMirrorRevision(int szVal)
		{
			try
			{
				session.sO().nV(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetMirrorTag()
		{
			string szName = session.sO().did();
			return szName;
		}

		/// <summary>
		/// Same nine overloads as AddEntry, but each passes its KeyMaterial to session.Kj.
		/// </summary>
		public virtual void AddHeader()
		{
			try
			{
				session.Kj(new KeyMaterial());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddHeader(string data)
		{
			try
			{
				session.Kj(new KeyMaterial(data));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones a non-null array before building the KeyMaterial.
		/// </summary>
		public virtual void AddHeader(byte[] data)
		{
			try
			{
				session.Kj(new KeyMaterial(data == null ? (byte[])null : (byte[])data.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddHeader(int kind, string data, string secret, string subject)
		{
			try
			{
				session.Kj(new KeyMaterial(kind, data, secret, subject));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddHeader(int kind, string data, string secret, string subject, string extra)
		{
			try
			{
				session.Kj(new KeyMaterial(kind, data, secret, subject, extra));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Only the byte-array subject is cloned.
		/// </summary>
		public virtual void AddHeader(int kind, string data, string secret, byte[] subject)
		{
			try
			{
				session.Kj(new KeyMaterial(kind, data, secret, subject == null ? (byte[])null : (byte[])subject.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddHeader(int kind, byte[] data, string secret, string subject)
		{
			try
			{
				session.Kj(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddHeader(int kind, byte[] data, string secret, string subject, string extra)
		{
			try
			{
				session.Kj(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject, extra));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones both arrays independently.
		/// </summary>
		public virtual void AddHeader(int kind, byte[] data, string secret, byte[] subject)
		{
			try
			{
				session.Kj(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject == null ? (byte[])null : (byte[])subject.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// True when session.we() is null; the Archive accessors that follow need it to be
		/// non-null.
		/// </summary>
		public virtual bool IsArchiveMissing()
		{
			try
			{
				return session.we() == null;
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// The Archive group calls the same member names on we() as the Source group calls on e().
		/// </summary>
		public virtual string GetArchiveName()
		{
			string szName = session.we().dWW();
			return szName;
		}
		public virtual byte[] GetArchiveData()
		{
			byte[] szName = session.we().ddu();
			return szName;
		}
		/// <summary>
		/// Clones a non-null array and stores it through K.
		/// </summary>
		public virtual void SetArchiveData(byte[] szVal)
		{
			try
			{
				session.we().K(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.BQ result through K.
		/// </summary>
		public virtual void SetArchiveDataRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.we().K(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Converts with ByteConverter.sQ and stores through K.
		/// </summary>
		public virtual void SetArchiveData(string szVal)
		{
			try
			{
				session.we().K(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetArchiveAlias()
		{
			string szName = session.we().dWi();
			return szName;
		}
		public virtual string GetArchiveFile()
		{
			string szName = session.we().dWm();
			return szName;
		}
		public virtual void SetArchiveFile(string szVal)
		{
			try
			{
				session.we().y(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetArchiveSubject()
		{
			string szName = session.we().dih();
			return szName;
		}
		public virtual string GetArchiveIssuer()
		{
			string szName = session.we().dik();
			return szName;
		}
		public virtual string GetArchiveThumbprint()
		{
			string szName = session.we().diR();
			return szName;
		}
		public virtual string GetArchiveFriendlyName()
		{
			string szName = session.we().dWR();
			return szName;
		}
		public virtual string GetArchiveContainer()
		{
			string szName = session.we().dWB();
			return szName;
		}
		public virtual bool IsArchiveExportable()
		{
			bool szName = session.we().dWS();
			return szName;
		}
		public virtual string GetArchiveUsage()
		{
			string szName = session.we().dWl();
			return szName;
		}
		public virtual string GetArchiveAlgorithm()
		{
			string szName = session.we().dWN();
			return szName;
		}
		public virtual string GetArchiveCurve()
		{
			string szName = session.we().dWx();
			return szName;
		}
		public virtual void SetArchiveCurve(string szVal)
		{
			try
			{
				session.we().j(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual int GetArchiveSize()
		{
			int szName = session.we().dWY();
			return szName;
		}
		public virtual string GetArchiveHash()
		{
			string szName = session.we().dWa();
			return szName;
		}
		public virtual string GetArchiveEncoding()
		{
			string szName = session.we().dWF();
			return szName;
		}
		public virtual byte[] GetArchiveRaw()
		{
			byte[] szName = session.we().ddS();
			return szName;
		}
		/// <summary>
		/// Writes through H, the Raw store, which is separate from K.
		/// </summary>
		public virtual void SetArchiveRaw(byte[] szVal)
		{
			try
			{
				session.we().H(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the ByteConverter.BQ result to H.
		/// </summary>
		public virtual void SetArchiveRawRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.we().H(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the ByteConverter.sQ bytes to H.
		/// </summary>
		public virtual void SetArchiveRaw(string szVal)
		{
			try
			{
				session.we().H(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetArchiveIdentifier()
		{
			string szName = session.we().ddB();
			return szName;
		}
		public virtual void SetArchiveIdentifier(string szVal)
		{
			try
			{
				session.we().X(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual int GetArchiveFormat()
		{
			int szName = session.we().ddN();
			return szName;
		}
		/// <summary>
		/// Same code table as the other FormatName getters. Example: 0 returns "USER" and 99
		/// returns "AUTO".
		/// </summary>
		public virtual string GetArchiveFormatName()
		{
			int iVal;
			string szName;
			try
			{
				iVal = GetArchiveFormat();
				switch(iVal)
				{
					case 0: szName = "USER"; break;
					case 1: szName = "MACHINE"; break;
					case 2: szName = "PFXFILE"; break;
					case 3: szName = "PFXBLOB"; break;
					case 4: szName = "JKSFILE"; break;
					case 5: szName = "JKSBLOB"; break;
					case 6: szName = "PEMKEY_FILE"; break;
					case 7: szName = "PEMKEY_BLOB"; break;
					case 8: szName = "PUBLIC_KEY_FILE"; break;
					case 9: szName = "PUBLIC_KEY_BLOB"; break;
					case 10: szName = "SSHPUBLIC_KEY_BLOB"; break;
					case 11: szName = "P7BFILE"; break;
					case 12: szName = "P7BBLOB"; break;
					case 13: szName = "SSHPUBLIC_KEY_FILE"; break;
					case 14: szName = "PPKFILE"; break;
					case 15: szName = "PPKBLOB"; break;
					case 16: szName = "XMLFILE"; break;
					case 17: szName = "XMLBLOB"; break;
					case 18: szName = "JWKFILE"; break;
					case 19: szName = "JWKBLOB"; break;
					case 20: szName = "SECURITY_KEY"; break;
					case 21: szName = "BCFKSFILE"; break;
					case 22: szName = "BCFKSBLOB"; break;
					case 23: szName = "PKCS11"; break;
					case 99: szName = "AUTO"; break;
					default:
						throw new EdiException("The Enum value '" + iVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
			return szName;
		}
		/// <summary>
		/// Passes the code to n unchecked.
		/// </summary>
		public virtual void SetArchiveFormat(int szVal)
		{
			try
			{
				session.we().n(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Example: "machine" calls SetArchiveFormat(1); an unknown name becomes ClientException.
		/// </summary>
		public virtual void SetArchiveFormat(string szVal)
		{
			try
			{
				if (szVal == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch(szVal.ToUpper())
				{
					case "USER": SetArchiveFormat(0); break;
					case "MACHINE": SetArchiveFormat(1); break;
					case "PFXFILE": SetArchiveFormat(2); break;
					case "PFXBLOB": SetArchiveFormat(3); break;
					case "JKSFILE": SetArchiveFormat(4); break;
					case "JKSBLOB": SetArchiveFormat(5); break;
					case "PEMKEY_FILE": SetArchiveFormat(6); break;
					case "PEMKEY_BLOB": SetArchiveFormat(7); break;
					case "PUBLIC_KEY_FILE": SetArchiveFormat(8); break;
					case "PUBLIC_KEY_BLOB": SetArchiveFormat(9); break;
					case "SSHPUBLIC_KEY_BLOB": SetArchiveFormat(10); break;
					case "P7BFILE": SetArchiveFormat(11); break;
					case "P7BBLOB": SetArchiveFormat(12); break;
					case "SSHPUBLIC_KEY_FILE": SetArchiveFormat(13); break;
					case "PPKFILE": SetArchiveFormat(14); break;
					case "PPKBLOB": SetArchiveFormat(15); break;
					case "XMLFILE": SetArchiveFormat(16); break;
					case "XMLBLOB": SetArchiveFormat(17); break;
					case "JWKFILE": SetArchiveFormat(18); break;
					case "JWKBLOB": SetArchiveFormat(19); break;
					case "SECURITY_KEY": SetArchiveFormat(20); break;
					case "BCFKSFILE": SetArchiveFormat(21); break;
					case "BCFKSBLOB": SetArchiveFormat(22); break;
					case "PKCS11": SetArchiveFormat(23); break;
					case "AUTO": SetArchiveFormat(99); break;
					default:
						throw new EdiException("The Enum string value '" + szVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetArchivePassword()
		{
			string szName = session.we().dWh();
			return szName;
		}
		public virtual void SetArchivePassword(string szVal)
		{
			try
			{
				session.we().U(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetArchiveComment()
		{
			string szName = session.we().dda();
			return szName;
		}
		public virtual string GetArchiveDescription()
		{
			string szName = session.we().dWo();
			return szName;
		}
		public virtual string GetArchiveLabel()
		{
			string szName = session.we().dWp();
			return szName;
		}
		public virtual string GetArchiveVersion()
		{
			string szName = session.we().dWv();
			return szName;
		}
		public virtual string GetArchiveSerial()
		{
			string szName = session.we().dWz();
			return szName;
		}
		public virtual void SetArchiveSerial(string szVal)
		{
			try
			{
				session.we().b(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual int GetArchiveRevision()
		{
			int szName = session.we().dim();
			return szName;
		}
		public virtual void SetArchiveRevision(int szVal)
		{
			try
			{
				session.we().nV(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetArchiveTag()
		{
			string szName = session.we().did();
			return szName;
		}

		/// <summary>
		/// Same nine overloads as AddEntry, but each passes its KeyMaterial to session.L.
		/// </summary>
		public virtual void AddAlias()
		{
			try
			{
				session.L(new KeyMaterial());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAlias(string data)
		{
			try
			{
				session.L(new KeyMaterial(data));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones a non-null array first.
		/// </summary>
		public virtual void AddAlias(byte[] data)
		{
			try
			{
				session.L(new KeyMaterial(data == null ? (byte[])null : (byte[])data.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAlias(int kind, string data, string secret, string subject)
		{
			try
			{
				session.L(new KeyMaterial(kind, data, secret, subject));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAlias(int kind, string data, string secret, string subject, string extra)
		{
			try
			{
				session.L(new KeyMaterial(kind, data, secret, subject, extra));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Only the byte-array subject is cloned.
		/// </summary>
		public virtual void AddAlias(int kind, string data, string secret, byte[] subject)
		{
			try
			{
				session.L(new KeyMaterial(kind, data, secret, subject == null ? (byte[])null : (byte[])subject.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAlias(int kind, byte[] data, string secret, string subject)
		{
			try
			{
				session.L(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAlias(int kind, byte[] data, string secret, string subject, string extra)
		{
			try
			{
				session.L(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject, extra));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Clones each non-null array on its own.
		/// </summary>
		public virtual void AddAlias(int kind, byte[] data, string secret, byte[] subject)
		{
			try
			{
				session.L(new KeyMaterial(kind, data == null ? (byte[])null : (byte[])data.Clone(), secret, subject == null ? (byte[])null : (byte[])subject.Clone()));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// True when session.H() is null; the Backup accessors below need it to be non-null.
		/// </summary>
		public virtual bool IsBackupMissing()
		{
			try
			{
				return session.H() == null;
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// The Backup group repeats the Source member set on session.H().
		/// </summary>
		public virtual string GetBackupName()
		{
			string szName = session.H().dWW();
			return szName;
		}
		public virtual byte[] GetBackupData()
		{
			byte[] szName = session.H().ddu();
			return szName;
		}
		/// <summary>
		/// Clones a non-null array and stores it through K.
		/// </summary>
		public virtual void SetBackupData(byte[] szVal)
		{
			try
			{
				session.H().K(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.BQ result through K.
		/// </summary>
		public virtual void SetBackupDataRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.H().K(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Converts with ByteConverter.sQ and stores through K.
		/// </summary>
		public virtual void SetBackupData(string szVal)
		{
			try
			{
				session.H().K(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetBackupAlias()
		{
			string szName = session.H().dWi();
			return szName;
		}
		public virtual string GetBackupFile()
		{
			string szName = session.H().dWm();
			return szName;
		}
		public virtual void SetBackupFile(string szVal)
		{
			try
			{
				session.H().y(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetBackupSubject()
		{
			string szName = session.H().dih();
			return szName;
		}
		public virtual string GetBackupIssuer()
		{
			string szName = session.H().dik();
			return szName;
		}
		public virtual string GetBackupThumbprint()
		{
			string szName = session.H().diR();
			return szName;
		}
		public virtual string GetBackupFriendlyName()
		{
			string szName = session.H().dWR();
			return szName;
		}
		public virtual string GetBackupContainer()
		{
			string szName = session.H().dWB();
			return szName;
		}
		public virtual bool IsBackupExportable()
		{
			bool szName = session.H().dWS();
			return szName;
		}
		public virtual string GetBackupUsage()
		{
			string szName = session.H().dWl();
			return szName;
		}
		public virtual string GetBackupAlgorithm()
		{
			string szName = session.H().dWN();
			return szName;
		}
		public virtual string GetBackupCurve()
		{
			string szName = session.H().dWx();
			return szName;
		}
		public virtual void SetBackupCurve(string szVal)
		{
			try
			{
				session.H().j(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual int GetBackupSize()
		{
			int szName = session.H().dWY();
			return szName;
		}
		public virtual string GetBackupHash()
		{
			string szName = session.H().dWa();
			return szName;
		}
		public virtual string GetBackupEncoding()
		{
			string szName = session.H().dWF();
			return szName;
		}
		public virtual byte[] GetBackupRaw()
		{
			byte[] szName = session.H().ddS();
			return szName;
		}
		/// <summary>
		/// The first H is the session call that fetches the backup object; the second is the Raw
		/// setter that all five source-style groups share.
		/// </summary>
		public virtual void SetBackupRaw(byte[] szVal)
		{
			try
			{
				session.H().H(szVal == null ? (byte[])null : (byte[])szVal.Clone());
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the ByteConverter.BQ result to the object's H.
		/// </summary>
		public virtual void SetBackupRawRange(byte[] szVal, int offset, int length)
		{
			try
			{
				session.H().H(ByteConverter.BQ(szVal, offset, length));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the ByteConverter.sQ bytes to the object's H.
		/// </summary>
		public virtual void SetBackupRaw(string szVal)
		{
			try
			{
				session.H().H(ByteConverter.sQ(szVal));
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetBackupIdentifier()
		{
			string szName = session.H().ddB();
			return szName;
		}
		public virtual void SetBackupIdentifier(string szVal)
		{
			try
			{
				session.H().X(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual int GetBackupFormat()
		{
			int szName = session.H().ddN();
			return szName;
		}
		/// <summary>
		/// Same code table as the other FormatName getters. Example: 21 returns "BCFKSFILE" and 100
		/// throws.
		/// </summary>
		public virtual string GetBackupFormatName()
		{
			int iVal;
			string szName;
			try
			{
				iVal = GetBackupFormat();
				switch(iVal)
				{
					case 0: szName = "USER"; break;
					case 1: szName = "MACHINE"; break;
					case 2: szName = "PFXFILE"; break;
					case 3: szName = "PFXBLOB"; break;
					case 4: szName = "JKSFILE"; break;
					case 5: szName = "JKSBLOB"; break;
					case 6: szName = "PEMKEY_FILE"; break;
					case 7: szName = "PEMKEY_BLOB"; break;
					case 8: szName = "PUBLIC_KEY_FILE"; break;
					case 9: szName = "PUBLIC_KEY_BLOB"; break;
					case 10: szName = "SSHPUBLIC_KEY_BLOB"; break;
					case 11: szName = "P7BFILE"; break;
					case 12: szName = "P7BBLOB"; break;
					case 13: szName = "SSHPUBLIC_KEY_FILE"; break;
					case 14: szName = "PPKFILE"; break;
					case 15: szName = "PPKBLOB"; break;
					case 16: szName = "XMLFILE"; break;
					case 17: szName = "XMLBLOB"; break;
					case 18: szName = "JWKFILE"; break;
					case 19: szName = "JWKBLOB"; break;
					case 20: szName = "SECURITY_KEY"; break;
					case 21: szName = "BCFKSFILE"; break;
					case 22: szName = "BCFKSBLOB"; break;
					case 23: szName = "PKCS11"; break;
					case 99: szName = "AUTO"; break;
					default:
						throw new EdiException("The Enum value '" + iVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
			return szName;
		}
		/// <summary>
		/// Passes the code to n without validation.
		/// </summary>
		public virtual void SetBackupFormat(int szVal)
		{
			try
			{
				session.H().n(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Example: "ppkfile" calls SetBackupFormat(14); null is rejected before ToUpper runs.
		/// </summary>
		public virtual void SetBackupFormat(string szVal)
		{
			try
			{
				if (szVal == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch(szVal.ToUpper())
				{
					case "USER": SetBackupFormat(0); break;
					case "MACHINE": SetBackupFormat(1); break;
					case "PFXFILE": SetBackupFormat(2); break;
					case "PFXBLOB": SetBackupFormat(3); break;
					case "JKSFILE": SetBackupFormat(4); break;
					case "JKSBLOB": SetBackupFormat(5); break;
					case "PEMKEY_FILE": SetBackupFormat(6); break;
					case "PEMKEY_BLOB": SetBackupFormat(7); break;
					case "PUBLIC_KEY_FILE": SetBackupFormat(8); break;
					case "PUBLIC_KEY_BLOB": SetBackupFormat(9); break;
					case "SSHPUBLIC_KEY_BLOB": SetBackupFormat(10); break;
					case "P7BFILE": SetBackupFormat(11); break;
					case "P7BBLOB": SetBackupFormat(12); break;
					case "SSHPUBLIC_KEY_FILE": SetBackupFormat(13); break;
					case "PPKFILE": SetBackupFormat(14); break;
					case "PPKBLOB": SetBackupFormat(15); break;
					case "XMLFILE": SetBackupFormat(16); break;
					case "XMLBLOB": SetBackupFormat(17); break;
					case "JWKFILE": SetBackupFormat(18); break;
					case "JWKBLOB": SetBackupFormat(19); break;
					case "SECURITY_KEY": SetBackupFormat(20); break;
					case "BCFKSFILE": SetBackupFormat(21); break;
					case "BCFKSBLOB": SetBackupFormat(22); break;
					case "PKCS11": SetBackupFormat(23); break;
					case "AUTO": SetBackupFormat(99); break;
					default:
						throw new EdiException("The Enum string value '" + szVal + "' is invalid.");
				}
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetBackupPassword()
		{
			string szName = session.H().dWh();
			return szName;
		}
		public virtual void SetBackupPassword(string szVal)
		{
			try
			{
				session.H().U(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetBackupComment()
		{
			string szName = session.H().dda();
			return szName;
		}
		public virtual string GetBackupDescription()
		{
			string szName = session.H().dWo();
			return szName;
		}
		public virtual string GetBackupLabel()
		{
			string szName = session.H().dWp();
			return szName;
		}
		public virtual string GetBackupVersion()
		{
			string szName = session.H().dWv();
			return szName;
		}
		public virtual string GetBackupSerial()
		{
			string szName = session.H().dWz();
			return szName;
		}
		public virtual void SetBackupSerial(string szVal)
		{
			try
			{
				session.H().b(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual int GetBackupRevision()
		{
			int szName = session.H().dim();
			return szName;
		}
		public virtual void SetBackupRevision(int szVal)
		{
			try
			{
				session.H().nV(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual string GetBackupTag()
		{
			string szName = session.H().did();
			return szName;
		}

		/// <summary>
		/// Returns session.wM() directly. The setter calls KK, which the constructor called with
		/// false.
		/// </summary>
		public virtual bool IsSessionActive()
		{
			bool szName = session.wM();
			return szName;
		}
		/// <summary>
		/// Calls KK, the last of the constructor's priming calls.
		/// </summary>
		public virtual void SetSessionActive(bool szVal)
		{
			try
			{
				session.KK(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Calls session.wa. The session-level calls from here to SetSessionEndpoint each make one
		/// native call and rewrap any EdiException.
		/// </summary>
		public virtual void ConnectSession()
		{
			try
			{
				session.wa();
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Calls the one-argument ddB on the session, unlike the parameterless ddB that the
		/// source-style objects expose.
		/// </summary>
		public virtual string GetSessionValue(string propName)
		{
			try
			{
				return session.ddB(propName);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the name, value and type strings to session.U as they are.
		/// </summary>
		public virtual void SetSessionValue(string propName, string propValue, string valueType)
		{
			try
			{
				session.U(propName, propValue, valueType);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Calls session.wu.
		/// </summary>
		public virtual void DisconnectSession()
		{
			try
			{
				session.wu();
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Calls session.dhT.
		/// </summary>
		public virtual void FlushSession()
		{
			try
			{
				session.dhT();
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Calls session.wI.
		/// </summary>
		public virtual void RefreshSession()
		{
			try
			{
				session.wI();
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Calls session.wf.
		/// </summary>
		public virtual void OpenSession()
		{
			try
			{
				session.wf();
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Calls session.dhR. The receiver is the session itself, not the RoutedPayload that
		/// SetTextItem writes through dhR.
		/// </summary>
		public virtual void CloseSession()
		{
			try
			{
				session.dhR();
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the name, data and type to session.n in its three-argument form; the array is
		/// passed as given.
		/// </summary>
		public virtual void AddSessionEntry(string name, byte[] data, string valueType)
		{
			try
			{
				session.n(name, data, valueType);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Calls session.wD.
		/// </summary>
		public virtual void ResetSession()
		{
			try
			{
				session.wD();
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Casts the stream to NativeStream and passes it with the index to the two-argument K.
		/// </summary>
		public virtual void SetSessionStreamAt(int index, System.IO.Stream stream)
		{
			try
			{
				session.K(index, (NativeStream)stream);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Casts to NativeStream and hands the result to Kp.
		/// </summary>
		public virtual void SetSessionStream(System.IO.Stream stream)
		{
			try
			{
				session.Kp((NativeStream)stream);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Passes the string to KB on the session.
		/// </summary>
		public virtual void SetSessionEndpoint(string szVal)
		{
			try
			{
				session.KB(szVal);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Forwards to the settings store only when one was given. With no store, the call does
		/// nothing. There is no try block, so any exception from the store reaches the caller
		/// unwrapped.
		/// </summary>
		public virtual void SetSettingText(string parm1, string parm2)
		{
			if (settings != null)
			{
				settings.u(parm1, parm2);
			}
		}
		/// <summary>
		/// Forwards to t on the store; it is a no-op when settings is null.
		/// </summary>
		public virtual void SetSettingValue(string parm1, string parm2)
		{
			if (settings != null)
			{
				settings.t(parm1, parm2);
			}
		}
		/// <summary>
		/// Forwards the bool array to the three-argument u as given; it is a no-op without a store.
		/// </summary>
		public virtual void SetSettingValues(string parm1, string parm2, bool[] parm3)
		{
			if (settings != null)
			{
				settings.u(parm1, parm2, parm3);
			}
		}
		/// <summary>
		/// Forwards the index and string to X; it is a no-op without a store.
		/// </summary>
		public virtual void SetSettingIndex(int parm1, string parm2)
		{
			if (settings != null)
			{
				settings.X(parm1, parm2);
			}
		}
		/// <summary>
		/// Forwards the bytes to the two-argument Y without cloning; it is a no-op without a store.
		/// </summary>
		public virtual void SetSettingBytes(string parm1, byte[] parm2)
		{
			if (settings != null)
			{
				settings.Y(parm1, parm2);
			}
		}
		/// <summary>
		/// Forwards the four strings to q; it is a no-op without a store.
		/// </summary>
		public virtual void SetSettingEntry(string parm1, string parm2, string parm3, string parm4)
		{
			if (settings != null)
			{
				settings.q(parm1, parm2, parm3, parm4);
			}
		}
		/// <summary>
		/// The overload with a byte-array last argument goes to w instead of q.
		/// </summary>
		public virtual void SetSettingEntry(string parm1, string parm2, string parm3, byte[] parm4)
		{
			if (settings != null)
			{
				settings.w(parm1, parm2, parm3, parm4);
			}
		}
		/// <summary>
		/// Forwards all five arguments to the five-argument Y; it is a no-op without a store.
		/// </summary>
		public virtual void SetSettingRecord(byte[] parm1, string parm2, string parm3, string parm4, bool[] parm5)
		{
			if (settings != null)
			{
				settings.Y(parm1, parm2, parm3, parm4, parm5);
			}
		}
		/// <summary>
		/// Forwards the single name to m when a store exists; otherwise it returns without doing
		/// anything.
		/// </summary>
		public virtual void ClearSetting(string parm1)
		{
			if (settings != null)
			{
				settings.m(parm1);
			}
		}
	}
}

/*
 * Wraps one MessageReceiver and exposes its values, its EdiMessage's values and its processing
 * steps through renamed members. The constructor builds the receiver with this object as its event
 * target and seeds it with defaults. Getters read the receiver or its EdiMessage directly, while
 * setters and action methods turn an EdiException into a ClientException. Receiver events arrive
 * through IReceiverEvents and go on to the optional sink. Dispose must come last, because it
 * clears the receiver field that every other member dereferences.
 */
using System;
using System.Data.SqlTypes;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
namespace Archiving
{
    /// <summary>
    /// Implements IReceiverEvents so the receiver it creates can call NotifySlotChanged and
    /// NotifyBlobChanged back on this object.
    /// </summary>
    internal class ChannelProxy : IReceiverEvents, System.IDisposable
    {
        /// <summary>
        /// Chains with a null sink, so receiver events reaching this instance are dropped.
        /// </summary>
        public ChannelProxy() : this((ChannelSink)null)
        {
        }

        /// <summary>
        /// Chains with a null context, which the main constructor replaces with this object.
        /// </summary>
        public ChannelProxy(ChannelSink sink) : this(sink, (object)null)
        {
        }
        /// <summary>
        /// Owned by this object, released and set to null by Dispose.
        /// </summary>
        private MessageReceiver receiver = null;

        /// <summary>
        /// May be null; the two Notify methods check for that before forwarding.
        /// </summary>
        private ChannelSink sink = null;

        public ChannelProxy(ChannelSink sink, object context)
        {
            // The sink is stored before the receiver exists, so it is already in place when the
            // receiver gets this object as its event target.
            this.sink = sink;
            // If any step throws EdiException, construction still finishes silently; the seeding
            // steps after the failing one are skipped, and the field keeps null if the receiver's
            // own constructor threw.
            try
            {
                // The first argument is the event target and the second the context; new
                // ChannelProxy(sink) passes this object as both.
                this.receiver = new MessageReceiver(this, ((context == null) ? this : context));
                // Seeds the receiver with empty strings and empty byte arrays, except the request
                // status, which starts as "ok"; later getters such as GetTag therefore return ""
                // rather than whatever the receiver held before.
                this.receiver.SetResult("");
                this.receiver.SetPgpOutput(new byte[0]);
                this.receiver.SetSignatureMethod("");
                this.receiver.SetRequestMessage("");
                this.receiver.SetRequestStatus("ok");
                this.receiver.SetPgpInput(new byte[0]);
                this.receiver.SetServerId("");
                this.receiver.SetTransactionId("");
            }
            catch (EdiException)
            {
            }
        }

        public void Dispose()
        {
            // A second Dispose finds the field null and does nothing.
            bool isNull = this.receiver == null;
            if (!isNull)
            {
                this.receiver.Dispose();
                // Clearing the field keeps the receiver from being disposed twice.
                this.receiver = null;
            }
        }

        /// <summary>
        /// The header element is cast to EntryItem, so an element of another type throws
        /// InvalidCastException; getters here do not wrap exceptions.
        /// </summary>
        public virtual string GetSlotText(int index)
        {
            return ((EntryItem)this.receiver.GetHeaders()[index]).GetText();
        }

        /// <summary>
        /// Only EdiException from SetText becomes a ClientException; a bad cast or index error
        /// passes through unchanged.
        /// </summary>
        public virtual void SetSlotText(int index, string value)
        {
            try
            {
                ((EntryItem)this.receiver.GetHeaders()[index]).SetText(value);
            }
            catch (EdiException ex)
            {
                // The caught EdiException is handed to the ClientException constructor; every
                // setter and action below repeats this pattern.
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the value, where GetSlotText reads the text of the same header entry.
        /// </summary>
        public virtual string GetSlotValue(int index)
        {
            return ((EntryItem)this.receiver.GetHeaders()[index]).GetValue();
        }

        public virtual void SetSlotValue(int index, string value)
        {
            try
            {
                ((EntryItem)this.receiver.GetHeaders()[index]).SetValue(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the receiver's from code; GetLabel returns its to code.
        /// </summary>
        public virtual string GetName()
        {
            return this.receiver.GetFromCode();
        }

        public virtual string GetLabel()
        {
            return this.receiver.GetToCode();
        }

        /// <summary>
        /// Returns the receiver's result, the value SetTag writes and the constructor seeded to "".
        /// </summary>
        public virtual string GetTag()
        {
            return this.receiver.GetResult();
        }

        /// <summary>
        /// True when the receiver has no EdiMessage; the payload, title, summary, stream, source
        /// and archive members all dereference that message and need this to be false.
        /// </summary>
        public virtual bool IsDetached()
        {
            try
            {
                return this.receiver.GetEdiMessage() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the message's array as handed back, while SetPayload stores a copy.
        /// </summary>
        public virtual byte[] GetPayload()
        {
            return this.receiver.GetEdiMessage().GetPayload();
        }

        public virtual void SetPayload(byte[] value)
        {
            try
            {
                // Cloning keeps later changes to the caller's array out of the message; a null
                // argument is passed on as null.
                this.receiver.GetEdiMessage().SetPayload(((value != null) ? ((byte[])value.Clone()) : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPayloadSegment(byte[] buffer, int offset, int count)
        {
            try
            {
                // Stores whatever ByteConverter.Slice builds from buffer, offset and count.
                this.receiver.GetEdiMessage().SetPayload(ByteConverter.Slice(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPayload(string value)
        {
            try
            {
                // Converts through ByteConverter.FromString, which is given no charset, unlike
                // SetSecretText, SetHashText and SetDigestText.
                this.receiver.GetEdiMessage().SetPayload(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTitle()
        {
            return this.receiver.GetEdiMessage().GetTitle();
        }

        public virtual void SetTitle(string value)
        {
            try
            {
                this.receiver.GetEdiMessage().SetTitle(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSummary()
        {
            return this.receiver.GetEdiMessage().GetSummary();
        }

        public virtual void SetSummary(string value)
        {
            try
            {
                this.receiver.GetEdiMessage().SetSummary(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual System.IO.Stream GetStream()
        {
            // Casts the message's stream to Stream.
            return (System.IO.Stream)this.receiver.GetEdiMessage().GetStream();
        }

        public virtual void SetStream(System.IO.Stream value)
        {
            try
            {
                // Casts the argument to NativeStream before the call, so a Stream of another type
                // throws InvalidCastException; that is not an EdiException and is not wrapped.
                this.receiver.GetEdiMessage().SetStream((NativeStream)value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSource()
        {
            return this.receiver.GetEdiMessage().GetSource();
        }

        public virtual void SetSource(string value)
        {
            try
            {
                this.receiver.GetEdiMessage().SetSource(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual System.IO.Stream GetArchive()
        {
            return (System.IO.Stream)this.receiver.GetEdiMessage().GetArchive();
        }

        public virtual void SetArchive(System.IO.Stream value)
        {
            try
            {
                // Same cast rule as SetStream applies to the archive.
                this.receiver.GetEdiMessage().SetArchive((NativeStream)value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the receiver's version string.
        /// </summary>
        public virtual string GetKey()
        {
            return this.receiver.GetVersion();
        }

        /// <summary>
        /// Reads the log path, while SetOwner writes the transaction id, so this pair does not
        /// round-trip.
        /// </summary>
        public virtual string GetOwner()
        {
            return this.receiver.GetLogPath();
        }

        public virtual void SetTag(string value)
        {
            try
            {
                this.receiver.SetResult(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the log text, while SetSecret writes the PGP output and GetSalt reads the PGP
        /// result.
        /// </summary>
        public virtual string GetSecret()
        {
            return this.receiver.GetLogText();
        }

        public virtual byte[] GetSalt()
        {
            return this.receiver.GetPgpResult();
        }

        public virtual void SetSecret(byte[] value)
        {
            try
            {
                this.receiver.SetPgpOutput(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetSecretSegment(byte[] buffer, int offset, int count)
        {
            try
            {
                this.receiver.SetPgpOutput(ByteConverter.Slice(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetSecretText(string value)
        {
            try
            {
                // Encodes the text with the charset the receiver reports at the moment of the
                // call.
                this.receiver.SetPgpOutput(TextCodec2.Encode(value, this.receiver.GetCharset()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the signature method, which SetAlias writes; GetAlias reads the server id instead.
        /// </summary>
        public virtual string GetToken()
        {
            return this.receiver.GetSignatureMethod();
        }

        public virtual void SetAlias(string value)
        {
            try
            {
                this.receiver.SetSignatureMethod(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetNonce()
        {
            return this.receiver.GetReceiptReportType();
        }

        /// <summary>
        /// Reads the request bytes, while SetHash and its variants write the response, which
        /// GetBlob reads.
        /// </summary>
        public virtual byte[] GetHash()
        {
            return this.receiver.GetRequestBytes();
        }

        public virtual void SetHash(byte[] value)
        {
            try
            {
                this.receiver.SetResponse(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetHashSegment(byte[] buffer, int offset, int count)
        {
            try
            {
                this.receiver.SetResponse(ByteConverter.Slice(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetHashText(string value)
        {
            try
            {
                // Encodes with the receiver's current charset before storing as the response.
                this.receiver.SetResponse(TextCodec2.Encode(value, this.receiver.GetCharset()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the request message, which SetNote writes; GetNote reads the response headers.
        /// </summary>
        public virtual string GetCookie()
        {
            return this.receiver.GetRequestMessage();
        }

        public virtual void SetNote(string value)
        {
            try
            {
                this.receiver.SetRequestMessage(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the request status, which SetCookie writes and the constructor seeded to "ok".
        /// </summary>
        public virtual string GetRealm()
        {
            return this.receiver.GetRequestStatus();
        }

        public virtual void SetCookie(string value)
        {
            try
            {
                this.receiver.SetRequestStatus(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual byte[] GetBlob()
        {
            return this.receiver.GetResponse();
        }

        public virtual string GetNote()
        {
            return this.receiver.GetResponseHeaders();
        }

        /// <summary>
        /// Reads the PGP signed data, while SetDigest and its variants write the PGP input.
        /// </summary>
        public virtual byte[] GetDigest()
        {
            return this.receiver.GetPgpSignedData();
        }

        public virtual void SetDigest(byte[] value)
        {
            try
            {
                this.receiver.SetPgpInput(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetDigestSegment(byte[] buffer, int offset, int count)
        {
            try
            {
                this.receiver.SetPgpInput(ByteConverter.Slice(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetDigestText(string value)
        {
            try
            {
                // Encodes with the receiver's current charset before storing as the PGP input.
                this.receiver.SetPgpInput(TextCodec2.Encode(value, this.receiver.GetCharset()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the server id, which SetUri writes; GetUri reads the transaction id, which
        /// SetOwner writes.
        /// </summary>
        public virtual string GetAlias()
        {
            return this.receiver.GetServerId();
        }

        public virtual void SetUri(string value)
        {
            try
            {
                this.receiver.SetServerId(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetUri()
        {
            return this.receiver.GetTransactionId();
        }

        public virtual void SetOwner(string value)
        {
            try
            {
                this.receiver.SetTransactionId(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the receiver's answer for the name, wrapping only EdiException.
        /// </summary>
        public virtual string Resolve(string name)
        {
            try
            {
                return this.receiver.Resolve(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Each action from here on calls one receiver step: Flush finalizes the response, Commit
        /// processes a MIME request and Rollback processes a plain request.
        /// </summary>
        public virtual void Flush()
        {
            try
            {
                this.receiver.FinalizeResponse();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Commit()
        {
            try
            {
                this.receiver.ProcessMimeRequest();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Rollback()
        {
            try
            {
                this.receiver.ProcessRequest();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Compact runs the receiver and Prepare handles a missing request.
        /// </summary>
        public virtual void Compact()
        {
            try
            {
                this.receiver.Run();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Prepare()
        {
            try
            {
                this.receiver.HandleMissingRequest();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reopen resets the receiver, and Release calls the receiver's ThrowNoHttpEnvironment.
        /// </summary>
        public virtual void Reopen()
        {
            try
            {
                this.receiver.Reset();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Release()
        {
            try
            {
                this.receiver.ThrowNoHttpEnvironment();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes both strings to the receiver's PGP credentials setter in the same order.
        /// </summary>
        public virtual void AssignPair(string first, string second)
        {
            try
            {
                this.receiver.SetPgpCredentials(first, second);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Called by the receiver through IReceiverEvents; the index and value go to the sink
        /// unchanged, or nowhere when there is no sink.
        /// </summary>
        public virtual void NotifySlotChanged(int index, string value)
        {
            bool isNull = sink == null;
            if (!isNull)
            {
                sink.NotifySlotChanged(index, value);
            }
        }

        /// <summary>
        /// Forwards the data array itself without copying it, unlike SetPayload.
        /// </summary>
        public virtual void NotifyBlobChanged(string name, byte[] data)
        {
            bool isNull = sink == null;
            if (!isNull)
            {
                sink.NotifyBlobChanged(name, data);
            }
        }
    }
}

/*
 * Wraps an MllpServer and exposes its state as IKeyStore members in three groups: per-key
 * accessors that look up an MllpConnection in server.GetEntries(), members that act on
 * server.GetCurrentEntry(), and store-wide settings and actions. Every setter and action catches
 * EdiException from the server and rethrows it wrapped in ClientException, while most plain
 * getters let exceptions pass through unchanged. Byte arrays handed in by callers are cloned
 * before being stored, so callers can reuse their buffers. Entry type and protocol version codes
 * also have string forms, mapped by paired switch tables. Callbacks the server makes into this
 * listener are relayed to an optional StoreEventSink.
 */
namespace Archiving {
using System;

/// <summary>
/// The server field is the single state shared by the store members; it is null after Dispose, and
/// every member except Dispose and the Forward methods dereferences it.
/// </summary>
internal class StoreProxy:MllpEventListener, IKeyStore, IDisposable {
    /// <summary>
    /// Both shorter constructors chain to the three-argument one; with no sink given, the Forward
    /// methods drop every callback.
    /// </summary>
    public StoreProxy() : this((StoreEventSink) null) {}
    public StoreProxy(
            StoreEventSink sink) : this(sink, null) {}

    /// <summary>
    /// Set once in the constructor and cleared by Dispose; all store members reach the underlying
    /// data only through it.
    /// </summary>
    private MllpServer server = null;
    /// <summary>
    /// Target for relayed callbacks; it may be null, and each Forward method checks it on every
    /// call.
    /// </summary>
    private StoreEventSink eventSink = null;

    public StoreProxy(
            StoreEventSink sink,
            Object owner) {
        eventSink = sink;
        // Any EdiException from construction or setup is caught and dropped, so the object is
        // still built; if MllpServer's constructor itself threw, server stays null.
        try {
            // The proxy registers itself as the server's listener, and when owner is null it also
            // stands in as the second argument.
            server = new MllpServer(this, ((owner==null)?this:owner));
            // Sets level 0, writable, timeout 0 and unmodified, in that order; a throw in one
            // setter leaves the later ones unapplied because the catch ends the block.
            server.SetLevel(0);
            server.SetReadOnly(false);
            server.SetTimeout(0);
            server.SetModified(false);
        }
        catch (EdiException) {} }

    public void Dispose() {
        // The null check plus the reset to null make a second Dispose call do nothing.
        if (server!=null) {
            server.Dispose();
            server = null; } }

    public virtual bool HasEntry(
            Object key) {
        // Each per-key member indexes server.GetEntries() with key and casts the result to
        // MllpConnection; a result of another type throws InvalidCastException, and a null result
        // throws NullReferenceException at the method call. Plain getters like this one do not
        // wrap exceptions.
        return ((MllpConnection) server.GetEntries()[key]).Exists(); }

    public virtual void SetEntryFlag(
            Object key,
            bool   value) {
        // Setters wrap only EdiException in ClientException; cast or null failures from the lookup
        // pass through as they are.
        try {
            ((MllpConnection) server.GetEntries()[key]).SetFlag(value); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetEntryText(
            Object key) {
        return ((MllpConnection) server.GetEntries()[key]).GetText(); }

    public virtual byte[] GetEntryBytes(
            Object key) {
        // Returns the connection's input data, the same value that SetEntryBytes,
        // SetEntryBytesRange and SetEntryText write.
        return ((MllpConnection) server.GetEntries()[key]).GetInputData(); }

    public virtual void SetEntryBytes(
            Object key,
            byte[] data) {
        // Cloning keeps the stored input independent of later writes to the caller's array; null
        // is passed on as null without cloning.
        try {
            ((MllpConnection) server.GetEntries()[key]).SetInputData((data==null)?null:(byte[]) data.Clone()); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void SetEntryBytesRange(
            Object key,
            byte[] data,
            int    offset,
            int    length) {
        // The stored value comes from ByteConverter.CopyRange over data, offset and length rather
        // than from data itself.
        try {
            ((MllpConnection) server.GetEntries()[key]).SetInputData(ByteConverter.CopyRange(data, offset, length)); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void SetEntryText(
            Object key,
            string text) {
        // Text goes through ByteConverter.ToBytes into the same input data slot as SetEntryBytes,
        // so whichever of the two runs last decides the stored bytes.
        try {
            ((MllpConnection) server.GetEntries()[key]).SetInputData(ByteConverter.ToBytes(text)); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetEntryAlias(
            Object key) {
        // The alias is the connection's input file path; SetEntryAlias writes the same value.
        return ((MllpConnection) server.GetEntries()[key]).GetInputFilePath(); }

    public virtual void SetEntryAlias(
            Object key,
            string value) {
        try {
            ((MllpConnection) server.GetEntries()[key]).SetInputFilePath(value); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual System.IO.Stream GetEntryStream(
            Object key) {
        // The server's input stream is cast to System.IO.Stream; a value of another type throws
        // InvalidCastException.
        return (System.IO.Stream) ((MllpConnection) server.GetEntries()[key]).GetInputStream(); }

    public virtual void SetEntryStream(
            Object key,
            System.IO.Stream stream) {
        // The incoming stream must be a NativeStream; any other Stream type throws
        // InvalidCastException, which is not wrapped, while null passes the cast as null.
        try {
            ((MllpConnection) server.GetEntries()[key]).SetInputStream((NativeStream) stream); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetEntryLabel(
            Object key) {
        return ((MllpConnection) server.GetEntries()[key]).GetLabel(); }

    public virtual byte[] GetEntryData(
            Object key) {
        // Reads the output data, which is a different call from the input data that the
        // SetEntryBytes family writes.
        return ((MllpConnection) server.GetEntries()[key]).GetOutputData(); }

    public virtual string GetEntryComment(
            Object key) {
        // The comment is kept as the connection's receive file path; SetEntryComment writes the
        // same value.
        return ((MllpConnection) server.GetEntries()[key]).GetReceiveFilePath(); }

    public virtual void SetEntryComment(
            Object key,
            string value) {
        try {
            ((MllpConnection) server.GetEntries()[key]).SetReceiveFilePath(value); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual System.IO.Stream GetEntryContentStream(
            Object key) {
        // Output-stream counterpart of GetEntryStream, cast the same way.
        return (System.IO.Stream) ((MllpConnection) server.GetEntries()[key]).GetOutputStream(); }

    public virtual void SetEntryContentStream(
            Object key,
            System.IO.Stream stream) {
        // Same NativeStream cast rule as SetEntryStream, applied to the output stream.
        try {
            ((MllpConnection) server.GetEntries()[key]).SetOutputStream((NativeStream) stream); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetEntryPath(
            Object key) {
        return ((MllpConnection) server.GetEntries()[key]).GetPath(); }

    public virtual int GetEntryIndex(
            Object key) {
        // GetEntryIndex and SetEntryIndex read and write the same connection index.
        return ((MllpConnection) server.GetEntries()[key]).GetIndex(); }

    public virtual int GetEntrySize(
            Object key) {
        return ((MllpConnection) server.GetEntries()[key]).GetSize(); }

    public virtual void SetEntryIndex(
            Object key,
            int    value) {
        try {
            ((MllpConnection) server.GetEntries()[key]).SetIndex(value); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual int GetFlags() {
        // Returns the server level, the value SetLevel writes and the constructor starts at 0.
        return server.GetLevel(); }

    public virtual void SetLevel(
            int value) {
        try {
            server.SetLevel(value); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual bool IsReadOnly() {
        return server.IsReadOnly(); }

    public virtual void SetReadOnly(
            bool value) {
        try {
            server.SetReadOnly(value); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual bool IsOpen() {
        return server.IsOpen(); }

    public virtual void SetOverwrite(
            bool value) {
        try {
            server.SetOverwrite(value); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetPassword() {
        return server.GetPassword(); }

    public virtual void SetPassword(
            string value) {
        try {
            server.SetPassword(value); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual int GetTimeout() {
        // Starts at 0, set by the constructor.
        return server.GetTimeout(); }

    public virtual void SetTimeout(
            int value) {
        try {
            server.SetTimeout(value); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual bool IsModified() {
        // Starts false, set by the constructor; SetModified can change it either way.
        return server.IsModified(); }

    public virtual void SetModified(
            bool value) {
        try {
            server.SetModified(value); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void AddEntry() {
        try {
            // Each AddEntry variant builds one KeyMaterial from its arguments and hands it to
            // server.AddEntry; the variants differ only in which KeyMaterial constructor they
            // reach.
            server.AddEntry(new KeyMaterial()); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void AddEntryFromText(
            string text) {
        try {
            server.AddEntry(new KeyMaterial(text)); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void AddEntryFromBytes(
            byte[] data) {
        try {
            // The conditional expression has static type byte[], so the byte[] overload of
            // KeyMaterial is chosen even when data is null, never the string overload used by
            // AddEntryFromText.
            server.AddEntry(new KeyMaterial((data==null)?null:(byte[])data.Clone())); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void AddEntryRecord(
            int    kind,
            string first,
            string second,
            string third) {
        try {
            // String-only form: kind plus three strings.
            server.AddEntry(new KeyMaterial(kind, first, second, third)); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void AddEntryRecordFull(
            int    kind,
            string first,
            string second,
            string third,
            string fourth) {
        try {
            server.AddEntry(new KeyMaterial(kind, first, second, third, fourth)); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void AddEntryRecordBytes(
            int    kind,
            string first,
            string second,
            byte[] data) {
        try {
            // Only the last argument is bytes here, cloned as in AddEntryFromBytes.
            server.AddEntry(new KeyMaterial(kind, first, second, (data==null)?null:(byte[])data.Clone())); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void AddEntryRecordWithBytes(
            int    kind,
            byte[] data,
            string second,
            string third) {
        try {
            // The byte array sits in second position, which selects a different KeyMaterial
            // overload from AddEntryRecord even though both take four arguments.
            server.AddEntry(new KeyMaterial(kind, (data==null)?null:(byte[])data.Clone(), second, third)); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void AddEntryRecordWithBytesFull(
            int    kind,
            byte[] data,
            string second,
            string third,
            string fourth) {
        try {
            server.AddEntry(new KeyMaterial(kind, (data==null)?null:(byte[])data.Clone(), second,
                    third, fourth)); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void AddEntryRecordAllBytes(
            int    kind,
            byte[] data,
            string second,
            byte[] extra) {
        try {
            // Both arrays are cloned independently, and each stays null when passed null.
            server.AddEntry(new KeyMaterial(kind, (data==null)?null:(byte[])data.Clone(), second,
                    (extra==null)?null:(byte[])extra.Clone())); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual bool IsCurrentEntryNull() {
        try {
            // Unlike the other current-entry getters, this one wraps EdiException from
            // GetCurrentEntry; callers can check it first, because the members below dereference
            // the current entry and throw NullReferenceException when it is null.
            return (server.GetCurrentEntry()==null);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetCurrentEntryName() {
        // Current-entry members call server.GetCurrentEntry() afresh on every call and keep no
        // reference of their own.
        return server.GetCurrentEntry().GetName(); }

    public virtual byte[] GetCurrentEntryBytes() {
        return server.GetCurrentEntry().GetBytes(); }

    public virtual void SetCurrentEntryBytes(
            byte[] data) {
        try {
            // Cloned as in the per-key setters; SetCurrentEntryBytesRange and SetCurrentEntryText
            // write through the same SetBytes call.
            server.GetCurrentEntry().SetBytes((data==null)?null:(byte[])data.Clone());
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void SetCurrentEntryBytesRange(
            byte[] data,
            int    offset,
            int    length) {
        try {
            server.GetCurrentEntry().SetBytes(ByteConverter.CopyRange(data, offset, length)); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void SetCurrentEntryText(
            string text) {
        try {
            server.GetCurrentEntry().SetBytes(ByteConverter.ToBytes(text)); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetCurrentEntryOwner() {
        // Reads GetOwner; SetCurrentEntryOwner further down writes SetOwner, and
        // GetCurrentEntryOwnerName reads the separate GetOwnerName.
        return server.GetCurrentEntry().GetOwner(); }

    public virtual string GetCurrentEntryDescription() {
        return server.GetCurrentEntry().GetDescription(); }

    public virtual void SetCurrentEntryDescription(
            string value) {
        try {
            server.GetCurrentEntry().SetDescription(value);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetCurrentEntryFingerprint() {
        return server.GetCurrentEntry().GetFingerprint(); }

    public virtual string GetCurrentEntryIssuer() {
        return server.GetCurrentEntry().GetIssuer(); }

    public virtual string GetCurrentEntrySubject() {
        return server.GetCurrentEntry().GetSubject(); }

    public virtual string GetCurrentEntryDomain() {
        return server.GetCurrentEntry().GetDomain(); }

    public virtual string GetCurrentEntryNotes() {
        return server.GetCurrentEntry().GetNotes(); }

    public virtual bool IsCurrentEntryLocked() {
        return server.GetCurrentEntry().IsLocked(); }

    public virtual string GetCurrentEntryCategory() {
        return server.GetCurrentEntry().GetCategory(); }

    public virtual string GetCurrentEntryUrl() {
        return server.GetCurrentEntry().GetUrl(); }

    public virtual string GetCurrentEntryKind() {
        return server.GetCurrentEntry().GetKind(); }

    public virtual void SetCurrentEntryCategory(
            string value) {
        try {
            server.GetCurrentEntry().SetCategory(value);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual int GetCurrentEntryRank() {
        return server.GetCurrentEntry().GetRank(); }

    public virtual string GetCurrentEntryTitle() {
        return server.GetCurrentEntry().GetTitle(); }

    public virtual string GetCurrentEntryHint() {
        return server.GetCurrentEntry().GetHint(); }

    public virtual byte[] GetCurrentEntryRaw() {
        // Raw bytes use GetRaw and SetRaw, distinct calls from GetBytes and SetBytes;
        // SetCurrentEntryRaw, SetCurrentEntryRawRange and SetCurrentEntryRawText all write through
        // SetRaw.
        return server.GetCurrentEntry().GetRaw(); }

    public virtual void SetCurrentEntryRaw(
            byte[] data) {
        try {
            // Cloned so that later writes to the caller's array do not reach the stored raw bytes.
            server.GetCurrentEntry().SetRaw((data==null)?null:(byte[])data.Clone());
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void SetCurrentEntryRawRange(
            byte[] data,
            int    offset,
            int    length) {
        try {
            server.GetCurrentEntry().SetRaw(ByteConverter.CopyRange(data, offset, length)); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void SetCurrentEntryRawText(
            string text) {
        try {
            server.GetCurrentEntry().SetRaw(ByteConverter.ToBytes(text)); }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetCurrentEntryNote() {
        // This pair uses GetNote and SetNote, distinct calls from the GetNotes read by
        // GetCurrentEntryNotes.
        return server.GetCurrentEntry().GetNote(); }

    public virtual void SetCurrentEntryNote(
            string value) {
        try {
            server.GetCurrentEntry().SetNote(value);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual int GetCurrentEntryType() {
        // Integer code that GetCurrentEntryTypeName maps to text; it is not wrapped, so
        // EdiException passes through here.
        return server.GetCurrentEntry().GetStoreType(); }

    public virtual string GetCurrentEntryTypeName() {
        // Maps the code to a name through a fixed table of 0 to 23 plus 99; for example, 7 gives
        // PEMKEY_BLOB and 99 gives AUTO.
        int value;
        string name;

        try {
            // An EdiException from reading the type, which GetCurrentEntryType itself lets pass
            // unwrapped, is wrapped as ClientException by this method's catch.
            value = GetCurrentEntryType();

            switch (value) {
            case 0: {
                name = "USER";
                break;
            }

            case 1: {
                name = "MACHINE";
                break;
            }

            case 2: {
                name = "PFXFILE";
                break;
            }

            case 3: {
                name = "PFXBLOB";
                break;
            }

            case 4: {
                name = "JKSFILE";
                break;
            }

            case 5: {
                name = "JKSBLOB";
                break;
            }

            case 6: {
                name = "PEMKEY_FILE";
                break;
            }

            case 7: {
                name = "PEMKEY_BLOB";
                break;
            }

            case 8: {
                name = "PUBLIC_KEY_FILE";
                break;
            }

            case 9: {
                name = "PUBLIC_KEY_BLOB";
                break;
            }

            case 10: {
                name = "SSHPUBLIC_KEY_BLOB";
                break;
            }

            case 11: {
                name = "P7BFILE";
                break;
            }

            case 12: {
                name = "P7BBLOB";
                break;
            }

            case 13: {
                name = "SSHPUBLIC_KEY_FILE";
                break;
            }

            case 14: {
                name = "PPKFILE";
                break;
            }

            case 15: {
                name = "PPKBLOB";
                break;
            }

            case 16: {
                name = "XMLFILE";
                break;
            }

            case 17: {
                name = "XMLBLOB";
                break;
            }

            case 18: {
                name = "JWKFILE";
                break;
            }

            case 19: {
                name = "JWKBLOB";
                break;
            }

            case 20: {
                name = "SECURITY_KEY";
                break;
            }

            case 21: {
                name = "BCFKSFILE";
                break;
            }

            case 22: {
                name = "BCFKSBLOB";
                break;
            }

            case 23: {
                name = "PKCS11";
                break;
            }

            case 99: {
                name = "AUTO";
                break;
            }

            default: {
                // Codes outside the table, such as 24 or -1, throw here and leave the try as
                // ClientException.
                throw new EdiException("The Enum value '" + value +
                    "' is invalid.");
            }
            }
        }
        catch (EdiException ex) {
            throw new ClientException(ex);}
        // name is definitely assigned here, because every switch path either sets it or throws.
        return name; }

    public virtual void SetCurrentEntryType(
            int value) {
        try {
            server.GetCurrentEntry().SetStoreType(value);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void SetCurrentEntryTypeName(
            string name) {
        try {
            // A null name is rejected before ToUpper, which would otherwise throw
            // NullReferenceException, and it is reported as ClientException.
            if (name==null) {
                throw new EdiException("The Enum string value can't be null.");
            }

            // ToUpper makes the match case-insensitive, so pfxblob and PfxBlob both map to 3; each
            // case is the inverse of the getter's table.
            switch (name.ToUpper()) {
            case "USER": {
                // Each case goes through SetCurrentEntryType, which does its own EdiException
                // wrapping.
                SetCurrentEntryType(0);
                break;
            }

            case "MACHINE": {
                SetCurrentEntryType(1);
                break;
            }

            case "PFXFILE": {
                SetCurrentEntryType(2);
                break;
            }

            case "PFXBLOB": {
                SetCurrentEntryType(3);
                break;
            }

            case "JKSFILE": {
                SetCurrentEntryType(4);
                break;
            }

            case "JKSBLOB": {
                SetCurrentEntryType(5);
                break;
            }

            case "PEMKEY_FILE": {
                SetCurrentEntryType(6);
                break;
            }

            case "PEMKEY_BLOB": {
                SetCurrentEntryType(7);
                break;
            }

            case "PUBLIC_KEY_FILE": {
                SetCurrentEntryType(8);
                break;
            }

            case "PUBLIC_KEY_BLOB": {
                SetCurrentEntryType(9);
                break;
            }

            case "SSHPUBLIC_KEY_BLOB": {
                SetCurrentEntryType(10);
                break;
            }

            case "P7BFILE": {
                SetCurrentEntryType(11);
                break;
            }

            case "P7BBLOB": {
                SetCurrentEntryType(12);
                break;
            }

            case "SSHPUBLIC_KEY_FILE": {
                SetCurrentEntryType(13);
                break;
            }

            case "PPKFILE": {
                SetCurrentEntryType(14);
                break;
            }

            case "PPKBLOB": {
                SetCurrentEntryType(15);
                break;
            }

            case "XMLFILE": {
                SetCurrentEntryType(16);
                break;
            }

            case "XMLBLOB": {
                SetCurrentEntryType(17);
                break;
            }

            case "JWKFILE": {
                SetCurrentEntryType(18);
                break;
            }

            case "JWKBLOB": {
                SetCurrentEntryType(19);
                break;
            }

            case "SECURITY_KEY": {
                SetCurrentEntryType(20);
                break;
            }

            case "BCFKSFILE": {
                SetCurrentEntryType(21);
                break;
            }

            case "BCFKSBLOB": {
                SetCurrentEntryType(22);
                break;
            }

            case "PKCS11": {
                SetCurrentEntryType(23);
                break;
            }

            case "AUTO": {
                SetCurrentEntryType(99);
                break;
            }

            default: {
                // Names missing from the table, such as PFX, end up here.
                throw new EdiException("The Enum string value '" + name +
                        "' is invalid.");
            }
            }
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetCurrentEntryOwnerName() {
        return server.GetCurrentEntry().GetOwnerName(); }

    public virtual void SetCurrentEntryOwner(
            string value) {
        try {
            server.GetCurrentEntry().SetOwner(value);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetCurrentEntryGroup() {
        return server.GetCurrentEntry().GetGroup(); }

    public virtual string GetCurrentEntryScope() {
        return server.GetCurrentEntry().GetScope(); }

    public virtual string GetCurrentEntryPolicy() {
        return server.GetCurrentEntry().GetPolicy(); }

    public virtual string GetCurrentEntryState() {
        return server.GetCurrentEntry().GetState(); }

    public virtual string GetCurrentEntryStatus() {
        return server.GetCurrentEntry().GetStatus(); }

    public virtual void SetCurrentEntryGroup(
            string value) {
        try {
            server.GetCurrentEntry().SetGroup(value);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual int GetCurrentEntryLevel() {
        // Per-entry level, a different value from the server level that SetLevel writes.
        return server.GetCurrentEntry().GetLevel(); }

    public virtual void SetCurrentEntryLevel(
            int value) {
        try {
            server.GetCurrentEntry().SetLevel(value);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string GetCurrentEntryLocation() {
        return server.GetCurrentEntry().GetLocation(); }

    public virtual bool IsStoreReady() {
        // Server-wide flag, not tied to the current entry.
        return server.IsStoreReady(); }

    public virtual void SetStoreReady(
            bool value) {
        try {
            server.SetStoreReady(value);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual int GetVersion() {
        // Reads the server's protocol version, which GetVersionName maps to text.
        return server.GetProtocolVersion(); }

    public virtual string GetVersionName() {
        int value;
        string name;

        try {
            // Only 1 and 2 have names; 0 or 3 throw and surface as ClientException.
            value = GetVersion();

            switch (value) {
            case 1: {
                name = "VERSION_1";
                break;
            }

            case 2: {
                name = "VERSION_2";
                break;
            }

            default: {
                throw new EdiException("The Enum value '" + value +
                    "' is invalid.");
            }
            }
        }
        catch (EdiException ex) {
            throw new ClientException(ex);}
        return name; }

    public virtual void SetVersion(
            int value) {
        try {
            server.SetProtocolVersion(value);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void SetVersionName(
            string name) {
        try {
            if (name==null) {
                throw new EdiException("The Enum string value can't be null.");
            }

            // Case-insensitive inverse of GetVersionName: version_2 sets 2, and any other string
            // throws.
            switch (name.ToUpper()) {
            case "VERSION_1": {
                SetVersion(1);
                break;
            }

            case "VERSION_2": {
                SetVersion(2);
                break;
            }

            default: {
                throw new EdiException("The Enum string value '" + name +
                    "' is invalid.");
            }
            }
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual string LookupEntryNote(
            string key) {
        try {
            // The key is a string here, unlike the Object keys of the per-entry members.
            return server.LookupEntryNote(key);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void RemoveEntry(
            string key) {
        try {
            server.RemoveEntry(key);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void Save() {
        try {
            server.Save();
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void SaveAs(
            string path) {
        try {
            server.SaveAs(path);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void Close() {
        try {
            // Close maps to the server's ResetSettings.
            server.ResetSettings();
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void Open(
            string path) {
        try {
            // Open passes path to the server's SendToConnection.
            server.SendToConnection(path);
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void Reset() {
        try {
            server.Reset();
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void Clear() {
        try {
            server.Clear();
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void Lock() {
        try {
            server.Lock();
        }
        catch (EdiException ex) {
            throw new ClientException(ex);} }

    public virtual void ForwardBoolSetting(
            string name,
            bool   value) {
        // Each Forward method relays one server callback to the sink with its arguments unchanged,
        // and does nothing when no sink was given.
        if (eventSink!=null) {
            eventSink.OnBoolSetting(name, value);
        } }

    public virtual void ForwardBoolArraySetting(
            string name,
            bool[] values) {
        if (eventSink!=null) {
            eventSink.OnBoolArraySetting(name, values);
        } }

    public virtual void ForwardIntTextSetting(
            string name,
            int    code,
            string text) {
        if (eventSink!=null) {
            eventSink.OnIntTextSetting(name, code, text);
        } }

    public virtual void ForwardIntBoolArraySetting(
            string name,
            int    code,
            bool[] values) {
        if (eventSink!=null) {
            eventSink.OnIntBoolArraySetting(name, code, values);
        } }

    public virtual void ForwardIntTextDetail(
            string name,
            int    code,
            string text) {
        if (eventSink!=null) {
            eventSink.OnIntTextDetail(name, code, text);
        } }

    public virtual void ForwardStringSetting(
            string name) {
        if (eventSink!=null) {
            eventSink.OnStringSetting(name);
        } }

    public virtual void ForwardIntTextFlag(
            string name,
            int    code,
            string text) {
        if (eventSink!=null) {
            eventSink.OnIntTextFlag(name, code, text);
        } }

    public virtual void ForwardIntTextPair(
            string name,
            int    code,
            string first,
            string second) {
        if (eventSink!=null) {
            eventSink.OnIntTextPair(name, code, first, second);
        } }

    public virtual void ForwardBytesRecord(
            string name,
            byte[] data,
            string first,
            string second,
            string third,
            bool[] flags) {
        if (eventSink!=null) {
            // Arrays are passed as references, not copies, so the sink sees the same buffers the
            // caller passed.
            eventSink.OnBytesRecord(name, data, first, second, third, flags);
        } }

    public virtual void ForwardRecordSet(
            string   name,
            string   first,
            string   second,
            int[]    codes,
            string[] keys,
            string[] values,
            string[] extras) {
        if (eventSink!=null) {
            eventSink.OnRecordSet(name, first, second, codes, keys, values, extras);
        } }

    public virtual void ForwardPairSetting(
            string name,
            string value) {
        if (eventSink!=null) {
            eventSink.OnPairSetting(name, value);
        } }

    public virtual void ForwardStringRemoval(
            string name) {
        if (eventSink!=null) {
            eventSink.OnStringRemoval(name);
        } }

    public virtual void ForwardLongBytes(
            string name,
            long   size,
            byte[] data) {
        if (eventSink!=null) {
            // size is passed along as a long next to data and is not checked against data's length
            // here.
            eventSink.OnLongBytes(name, size, data);
        } }
}
}

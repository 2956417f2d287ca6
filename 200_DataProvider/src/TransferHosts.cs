/*
 * Connects storage-service transfer objects to a TransferClient and holds some resettable value
 * types. Each host class derives from TransferEventRelay, receives callbacks from the object given
 * to it through Attach, and turns listing entries into client.QueueFile calls carrying a path, a
 * folder flag, a size and a timestamp text. The transfer classes AzureBlobTransfer,
 * AzureFileTransfer and BackblazeTransfer take one slash-separated path and split it with
 * TransferBase.SplitLastSegment into a container, share or bucket part and a remainder. They check
 * those parts, then call their base-class operations. Around internal listings and existence
 * checks they set a public Suppressed flag, which the matching host reads so that those results
 * are not queued to the client.
 */
using System;
namespace DataProvider {
/// <summary>
/// Holds three longs, two ints and nine TextBuilder fields; only longValue1 can be read from
/// outside, and Reset zeroes or clears all of them.
/// </summary>
internal sealed 
class AccountInfo : ICloneable {
    private long longValue1;
    private int intValue1;
    private int intValue2;
    
    private long longValue2;
    
    private long longValue3;
    
    private TextBuilder text1 = new TextBuilder();
    private TextBuilder text2 = new TextBuilder();
    
    private TextBuilder text3 = new TextBuilder();
    private TextBuilder text4 = new TextBuilder();
    
    private TextBuilder text5 = new TextBuilder();
    private TextBuilder text6 = new TextBuilder();
    
    private TextBuilder text7 = new TextBuilder();
    private TextBuilder text8 = new TextBuilder();
    
    private TextBuilder text9 = new TextBuilder();
    
    public AccountInfo()
        : base() {
        this.Reset();
    }
    
    /// <summary>
    /// Clears the existing builders in place rather than replacing them, so any object that shares
    /// these builder instances, such as a copy made by Clone, sees the cleared text as well.
    /// </summary>
    public void Reset() {
        this.longValue1 = 0;
        this.intValue1 = 0;
        this.intValue2 = 0;
        this.longValue2 = 0;
        this.longValue3 = 0;
        this.text1.Clear();
        this.text2.Clear();
        this.text3.Clear();
        this.text4.Clear();
        this.text5.Clear();
        this.text6.Clear();
        this.text7.Clear();
        this.text8.Clear();
        this.text9.Clear();
    }
    
    public long GetLongValue1() {
        long value = this.longValue1;
        return value;
    }
    
    /// <summary>
    /// MemberwiseClone copies reference fields as references, so the clone and the original share
    /// the same nine TextBuilder instances and a change to one's text shows in the other; only the
    /// numeric fields are independent.
    /// </summary>
    public Object Clone() {
        Object value = this.MemberwiseClone();
        return value;
    }
}

/// <summary>
/// Holds 21 TextBuilder text fields plus three ints, three bools and one long, each exposed as a
/// Get/Set pair; text goes in and out as strings through SetText and GetText, never as the builder
/// itself.
/// </summary>
internal sealed 
class BoxItem : ICloneable {
    private TextBuilder text1 = new TextBuilder();
    private TextBuilder text2 = new TextBuilder();
    private TextBuilder text3 = new TextBuilder();
    private TextBuilder text4 = new TextBuilder();
    private TextBuilder text5 = new TextBuilder();
    private TextBuilder text6 = new TextBuilder();
    
    private int number1;
    private bool flag1;
    private bool flag2;
    private TextBuilder text7 = new TextBuilder();
    private TextBuilder text8 = new TextBuilder();
    private TextBuilder text9 = new TextBuilder();
    private TextBuilder text10 = new TextBuilder();
    private TextBuilder text11 = new TextBuilder();
    private TextBuilder text12 = new TextBuilder();
    private TextBuilder text13 = new TextBuilder();
    private TextBuilder text14 = new TextBuilder();
    private TextBuilder text15 = new TextBuilder();
    private TextBuilder text16 = new TextBuilder();
    
    private long longValue1;
    private int number2;
    private bool flag3;
    private TextBuilder text17 = new TextBuilder();
    private TextBuilder text18 = new TextBuilder();
    private TextBuilder text19 = new TextBuilder();
    private TextBuilder text20 = new TextBuilder();
    private int number3;
    private TextBuilder text21 = new TextBuilder();
    
    /// <summary>
    /// Fields already start at their defaults, but running Reset here gives a new item the same
    /// state a reused item has after Reset.
    /// </summary>
    public BoxItem()
        : base() {
        Reset();
    }
    
    /// <summary>
    /// Sets every scalar to 0 or false and clears all 21 builders in place, so one instance can be
    /// reused for a new record without allocating builders.
    /// </summary>
    public void Reset() {
        this.number1 = 0;
        this.flag1 = false;
        this.flag2 = false;
        this.longValue1 = 0;
        this.number2 = 0;
        this.flag3 = false;
        this.number3 = 0;
        this.text1.Clear();
        this.text2.Clear();
        this.text3.Clear();
        this.text4.Clear();
        this.text5.Clear();
        this.text6.Clear();
        this.text7.Clear();
        this.text8.Clear();
        this.text9.Clear();
        this.text10.Clear();
        this.text11.Clear();
        this.text12.Clear();
        this.text13.Clear();
        this.text14.Clear();
        this.text15.Clear();
        this.text16.Clear();
        this.text17.Clear();
        this.text18.Clear();
        this.text19.Clear();
        this.text20.Clear();
        this.text21.Clear();
    }
    
    public string GetText1() {
        string value = this.text1.GetText();
        return value;
    }
    
    public void SetText1(string value) {
        this.text1.SetText(value);
    }
    
    public string GetText2() {
        string value = this.text2.GetText();
        return value;
    }
    
    public void SetText2(string value) {
        this.text2.SetText(value);
    }
    
    public string GetText3() {
        string value = this.text3.GetText();
        return value;
    }
    
    public void SetText3(string value) {
        this.text3.SetText(value);
    }
    
    public string GetText4() {
        string value = this.text4.GetText();
        return value;
    }
    
    public void SetText4(string value) {
        this.text4.SetText(value);
    }
    
    public string GetText5() {
        string value = this.text5.GetText();
        return value;
    }
    
    public void SetText5(string value) {
        this.text5.SetText(value);
    }
    
    public string GetText6() {
        string value = this.text6.GetText();
        return value;
    }
    
    public void SetText6(string value) {
        this.text6.SetText(value);
    }
    
    public string GetText7() {
        string value = this.text7.GetText();
        return value;
    }
    
    public void SetText7(string value) {
        this.text7.SetText(value);
    }
    
    public string GetText8() {
        string value = this.text8.GetText();
        return value;
    }
    
    public void SetText8(string value) {
        this.text8.SetText(value);
    }
    
    public string GetText9() {
        string value = this.text9.GetText();
        return value;
    }
    
    public void SetText9(string value) {
        this.text9.SetText(value);
    }
    
    public string GetText10() {
        string value = this.text10.GetText();
        return value;
    }
    
    public void SetText10(string value) {
        this.text10.SetText(value);
    }
    
    public string GetText11() {
        string value = this.text11.GetText();
        return value;
    }
    
    public void SetText11(string value) {
        this.text11.SetText(value);
    }
    
    public string GetText12() {
        string value = this.text12.GetText();
        return value;
    }
    
    public void SetText12(string value) {
        this.text12.SetText(value);
    }
    
    public string GetText13() {
        string value = this.text13.GetText();
        return value;
    }
    
    public void SetText13(string value) {
        this.text13.SetText(value);
    }
    
    public string GetText14() {
        string value = this.text14.GetText();
        return value;
    }
    
    public void SetText14(string value) {
        this.text14.SetText(value);
    }
    
    public string GetText15() {
        string value = this.text15.GetText();
        return value;
    }
    
    public void SetText15(string value) {
        this.text15.SetText(value);
    }
    
    public string GetText16() {
        string value = this.text16.GetText();
        return value;
    }
    
    public void SetText16(string value) {
        this.text16.SetText(value);
    }
    
    public int GetNumber1() {
        int value = this.number1;
        return value;
    }
    
    public void SetNumber1(int value) {
        this.number1 = value;
    }
    
    public bool GetFlag1() {
        bool value = this.flag1;
        return value;
    }
    
    public void SetFlag1(bool value) {
        this.flag1 = value;
    }
    
    public string GetText17() {
        string value = this.text17.GetText();
        return value;
    }
    
    public void SetText17(string value) {
        this.text17.SetText(value);
    }
    
    public string GetText18() {
        string value = this.text18.GetText();
        return value;
    }
    
    public void SetText18(string value) {
        this.text18.SetText(value);
    }
    
    public bool GetFlag2() {
        bool value = this.flag2;
        return value;
    }
    
    public void SetFlag2(bool value) {
        this.flag2 = value;
    }
    
    public long GetLongValue1() {
        long value = this.longValue1;
        return value;
    }
    
    public void SetLongValue1(long value) {
        this.longValue1 = value;
    }
    
    public int GetNumber2() {
        int value = this.number2;
        return value;
    }
    
    public void SetNumber2(int value) {
        this.number2 = value;
    }
    
    public string GetText19() {
        string value = this.text19.GetText();
        return value;
    }
    
    public void SetText19(string value) {
        this.text19.SetText(value);
    }
    
    public bool GetFlag3() {
        bool value = this.flag3;
        return value;
    }
    
    public void SetFlag3(bool value) {
        this.flag3 = value;
    }
    
    public string GetText20() {
        string value = this.text20.GetText();
        return value;
    }
    
    public void SetText20(string value) {
        this.text20.SetText(value);
    }
    
    public int GetNumber3() {
        int value = this.number3;
        return value;
    }
    
    public void SetNumber3(int value) {
        this.number3 = value;
    }
    
    public string GetText21() {
        string value = this.text21.GetText();
        return value;
    }
    
    public void SetText21(string value) {
        this.text21.SetText(value);
    }
    
    /// <summary>
    /// Returns a new item filled through CopyFrom, so the clone has its own TextBuilder fields.
    /// </summary>
    public Object Clone() {
        BoxItem value = new BoxItem();
        value.CopyFrom(this);
        return value;
    }
    
    /// <summary>
    /// Copies all 28 fields of obj one at a time through its getters into this item's setters, so
    /// text lands in this item's own builders and the two items share no builder afterwards; obj
    /// must not be null, because the first getter call would throw.
    /// </summary>
    public void CopyFrom(BoxItem obj) {
        this.SetText1(obj.GetText1());
        this.SetText2(obj.GetText2());
        this.SetText3(obj.GetText3());
        this.SetText4(obj.GetText4());
        this.SetText5(obj.GetText5());
        this.SetText6(obj.GetText6());
        this.SetText7(obj.GetText7());
        this.SetText8(obj.GetText8());
        this.SetText9(obj.GetText9());
        this.SetText10(obj.GetText10());
        this.SetText11(obj.GetText11());
        this.SetText12(obj.GetText12());
        this.SetText13(obj.GetText13());
        this.SetText14(obj.GetText14());
        this.SetText15(obj.GetText15());
        this.SetText16(obj.GetText16());
        this.SetNumber1(obj.GetNumber1());
        this.SetFlag1(obj.GetFlag1());
        this.SetText17(obj.GetText17());
        this.SetText18(obj.GetText18());
        this.SetFlag2(obj.GetFlag2());
        this.SetLongValue1(obj.GetLongValue1());
        this.SetNumber2(obj.GetNumber2());
        this.SetText19(obj.GetText19());
        this.SetFlag3(obj.GetFlag3());
        this.SetText20(obj.GetText20());
        this.SetNumber3(obj.GetNumber3());
        this.SetText21(obj.GetText21());
    }
}

/// <summary>
/// Describes one entry with a path, a detail text, a size, an alias and a folder flag; of these,
/// only the alias can be read back.
/// </summary>
internal sealed 
class QueuedFile : ICloneable {
    private TextBuilder path = new TextBuilder();
    private TextBuilder detail = new TextBuilder();
    private long size;
    private TextBuilder alias = new TextBuilder();
    private bool isFolder;
    
    /// <summary>
    /// The three text builders come from their field initializers and stay empty; only the folder
    /// flag and the size are set explicitly.
    /// </summary>
    public QueuedFile()
        : base() {
        this.isFolder = false;
        this.size = 0;
    }
    
    /// <summary>
    /// Stores the three strings in this item's own builders, so later changes to the caller's
    /// variables do not reach the item.
    /// </summary>
    public QueuedFile(String path, String detail, bool isFolder, long size, String alias)
        : base() {
        this.path.SetText(path);
        this.detail.SetText(detail);
        this.isFolder = isFolder;
        this.size = size;
        this.alias.SetText(alias);
    }
    
    public String GetAlias() {
        String value = this.alias.GetText();
        return value;
    }
    
    /// <summary>
    /// A shallow copy: the clone shares the path, detail and alias builders with the original,
    /// while size and isFolder are copied as values.
    /// </summary>
    public Object Clone() {
        Object value = this.MemberwiseClone();
        return value;
    }
}

/// <summary>
/// Base for the host classes. Each forwarding method hands a transfer callback to the client and
/// checks the client for null first, so a relay built with a null client drops every event.
/// </summary>
internal abstract 
class TransferEventRelay {
    protected internal TransferClient client;
    
    public TransferEventRelay(TransferClient client)
        : base() {
        this.client = client;
    }
    
    /// <summary>
    /// Default is never suppressed. Subclasses return true while their attached object exists but
    /// is not transferring. Only OnTransferStart, OnTransferEnd and OnData consult this; status,
    /// message, progress-state and envelope events pass whenever a client is set.
    /// </summary>
    protected internal virtual bool IsSuppressed() {
        bool value = false;
        return value;
    }
    
    public void OnTransferStart(int code) {
        if ((this.client != null) && !this.IsSuppressed()) 
            this.client.ForwardProgress(code);
    }

    public void OnStatus(int code, String message) {
        if (this.client != null) 
            this.client.LogMessage(code, message);
    }

    /// <summary>
    /// Ignores chunk progress and leaves the cancel array untouched, so this relay never asks for a
    /// transfer to be cancelled.
    /// </summary>
    public void OnChunkProgress(int current, int total, bool[] cancel) {
    }

    /// <summary>
    /// Header callbacks are accepted and discarded.
    /// </summary>
    public void OnHeader(String field, String value) {
    }

    public void OnMessage(int code, String message, String data) {
        if (this.client != null) 
            this.client.RaiseNotification(code, message, data);
    }

    public void ReportProgressState(int direction, long transferred, long total, int percent) {
        if (this.client != null) 
            this.client.ReportProgress(direction, transferred, total, percent);
    }

    /// <summary>
    /// The flags array is passed through by reference, so any value RaiseData writes into it is
    /// visible to whoever raised the envelope.
    /// </summary>
    public void OnEnvelope(byte[] data, String text1, String text2, String text3, bool[] flags) {
        if (this.client != null) 
            this.client.RaiseData(data, text1, text2, text3, flags);
    }

    /// <summary>
    /// This overload takes only a message and routes it to RaiseStatus. The three-argument
    /// OnMessage routes to RaiseNotification instead.
    /// </summary>
    public void OnMessage(String message) {
        if (this.client != null) 
            this.client.RaiseStatus(message);
    }

    public void OnTransferEnd(int code) {
        if ((this.client != null) && !this.IsSuppressed()) 
            this.client.RaiseState(code);
    }

    public void OnData(int direction, long position, int length, byte[] buffer) {
        if ((this.client != null) && !this.IsSuppressed()) 
            this.client.SendBytes(direction, position, length, buffer);
    }
}

/// <summary>
/// Turns AzureBlobTransfer listing callbacks into QueueFile entries whose paths are relative to the
/// transfer's current prefix. NotifyStarted and NotifyClosed read transfer.Suppressed without a
/// null check, so Attach must come before either one is raised.
/// </summary>
internal sealed 
class AzureBlobHost : TransferEventRelay, IRowLog, IBoxApiSession, IChunkSink {
    private AzureBlobTransfer transfer;
    
    public AzureBlobHost(TransferClient client)
        : base(client) {
    }
    
    public void Attach(AzureBlobTransfer transfer) {
        this.transfer = transfer;
    }
    
    /// <summary>
    /// Before Attach the transfer is null, so this returns false and start, end and data events
    /// pass through unfiltered.
    /// </summary>
    protected internal override bool IsSuppressed() {
        bool value = (this.transfer != null) && !this.transfer.IsTransferring();
        return value;
    }
    
    /// <summary>
    /// Drops the entry while the transfer is Suppressed, for example during BlobExists or the
    /// listing inside SetApiVersion. It also drops the entry that equals the prefix itself, which
    /// is the listed folder rather than one of its children.
    /// </summary>
    public void NotifyStarted(String path, String text1, int number1, String text2, long size, String text3, String text4, String modified, String text5, bool flag1, bool flag2, int number2) {
        if ((this.client != null) && !this.transfer.Suppressed) {
            TextBuilder prefix = new TextBuilder();
            prefix.SetText(this.transfer.GetPrefix());
            if (prefix.IsEqualTo(path))
                return;
            
            // Here a trailing slash alone marks a folder; the slash is removed before the prefix
            // is stripped so the queued name carries no separator.
            bool isFolder = path.EndsWith("/", StringComparison.Ordinal);
            if (isFolder)
                path = StringHelper.Substring(path, 0, path.Length - 1);
            
            // Example: with prefix "photos/" and path "photos/2020/", the folder test gives
            // "photos/2020", stripping six characters gives "2020", and that is queued as a folder
            // with the callback's size and modified text.
            if ((prefix.GetLength() > 0) && path.StartsWith(prefix.GetText(), StringComparison.Ordinal))
                path = StringHelper.SubstringFrom(path, prefix.GetLength());
            
            this.client.QueueFile(path, isFolder, size, modified, "");
        }
    }

    public void NotifyDataReceived(String name, int number1, int number2) {
    }

    /// <summary>
    /// Queues the path as a folder of size 0 with the given modified text, whether or not the
    /// transfer is Suppressed; the error text, flag and code are not forwarded.
    /// </summary>
    public void NotifyError(String path, String modified, String text, bool flag, int code) {
        if (this.client != null) 
            this.client.QueueFile(path, true, 0, modified, "");
    }

    public void NotifyDetails(String text1, String text2, String text3, String text4, String text5) {
    }

    /// <summary>
    /// Same filtering and path trimming as NotifyStarted, but the entry is queued with size 0 and
    /// an empty modified text.
    /// </summary>
    public void NotifyClosed(String path) {
        if ((this.client != null) && !this.transfer.Suppressed) {
            TextBuilder prefix = new TextBuilder();
            prefix.SetText(this.transfer.GetPrefix());
            if (prefix.IsEqualTo(path))
                return;
            
            bool isFolder = path.EndsWith("/", StringComparison.Ordinal);
            if (isFolder)
                path = StringHelper.Substring(path, 0, path.Length - 1);
            
            if ((prefix.GetLength() > 0) && path.StartsWith(prefix.GetText(), StringComparison.Ordinal))
                path = StringHelper.SubstringFrom(path, prefix.GetLength());
            
            this.client.QueueFile(path, isFolder, 0, "", "");
        }
    }
}

/// <summary>
/// Turns AzureFileTransfer listing callbacks into QueueFile entries. Both callbacks read
/// transfer.Suppressed, so Attach must come first.
/// </summary>
internal sealed 
class AzureFileHost : TransferEventRelay, IWriteBatch, IBoxApiSession, IChunkSink {
    private AzureFileTransfer transfer;
    
    public AzureFileHost(TransferClient client)
        : base(client) {
    }
    
    public void Attach(AzureFileTransfer transfer) {
        this.transfer = transfer;
    }
    
    protected internal override bool IsSuppressed() {
        bool value = (this.transfer != null) && !this.transfer.IsTransferring();
        return value;
    }
    
    /// <summary>
    /// A type of 1 is queued as a folder and any other type as a file; the path is passed through
    /// unchanged and the modified text is left empty.
    /// </summary>
    public void OnFileInfo(String path, String text1, String text2, int type, String text3, long size, String text4) {
        if ((this.client != null) && !this.transfer.Suppressed) {
            this.client.QueueFile(path, type == 1, size, "", "");
        }
    }

    /// <summary>
    /// Every command entry is queued as a folder of size 0, unless the transfer is Suppressed.
    /// </summary>
    public void OnCommand(String path, String text1, String text2, int number) {
        if ((this.client != null) && !this.transfer.Suppressed) {
            this.client.QueueFile(path, true, 0, "", "");
        }
    }
}

/// <summary>
/// Turns BackblazeTransfer bucket and file records into QueueFile entries. Paths are made relative
/// to the text that transfer.GetNodes returns.
/// </summary>
internal sealed 
class BackblazeHost : TransferEventRelay, ITaggedLog, IBoxApiSession, IChunkSink {
    private BackblazeTransfer transfer;
    
    public BackblazeHost(TransferClient client)
        : base(client) {
    }
    
    public void Attach(BackblazeTransfer transfer) {
        this.transfer = transfer;
    }
    
    protected internal override bool IsSuppressed() {
        bool value = (this.transfer != null) && !this.transfer.IsTransferring();
        return value;
    }
    
    public void ForwardUploadInfo(String text1, String text2, String text3, String text4, String text5, long number) {
    }

    /// <summary>
    /// Queues the bucket name as a folder of size 0. BackblazeTransfer.ListDirectory sets
    /// Suppressed around its bucket-id lookup, and while the flag is set nothing is queued from
    /// here.
    /// </summary>
    public void ForwardBucket(String id, String name, String text, long number) {
        if ((this.client != null) && !this.transfer.Suppressed) {
            this.client.QueueFile(name, true, 0, "", "");
        }
    }

    /// <summary>
    /// Skips a record equal to the prefix, trims the trailing slash only from records whose kind is
    /// exactly "folder", then strips the prefix. Example: with prefix "docs/", a folder "docs/sub/"
    /// becomes "sub" and a file "docs/a.txt" becomes "a.txt".
    /// </summary>
    public void ForwardFileRecord(String text1, String path, String text2, long size, String text3, long timestamp, long number, String kind, String text4) {
        if ((this.client != null) && !this.transfer.Suppressed) {
            TextBuilder prefix = new TextBuilder();
            prefix.SetText(this.transfer.GetNodes());
            if (prefix.IsEqualTo(path))
                return;
            
            bool isFolder = kind.Equals("folder");
            if (isFolder && path.EndsWith("/", StringComparison.Ordinal))
                path = StringHelper.Substring(path, 0, path.Length - 1);
            
            if ((prefix.GetLength() > 0) && path.StartsWith(prefix.GetText(), StringComparison.Ordinal))
                path = StringHelper.SubstringFrom(path, prefix.GetLength());
            
            // The timestamp goes through transfer.FormatTimestamp, so a timestamp of 0 is queued
            // as empty text.
            this.client.QueueFile(path, isFolder, size, this.transfer.FormatTimestamp(timestamp), "");
        }
    }

    public void ForwardHeader(String text1, String text2, String text3, String text4) {
    }

    public void ForwardPartRecord(int number, String text1, long value1, long value2, String text2) {
    }
}

/// <summary>
/// Turns VirtualFileSystem submissions into QueueFile entries. OnSubmitFull reads
/// fileSystem.Suppressed, so Attach must come first.
/// </summary>
internal sealed 
class GoogleDriveHost : TransferEventRelay, IFieldLog, IBoxApiSession, IChunkSink {
    private VirtualFileSystem fileSystem;
    
    public GoogleDriveHost(TransferClient client)
        : base(client) {
    }
    
    public void Attach(VirtualFileSystem fileSystem) {
        this.fileSystem = fileSystem;
    }
    
    protected internal override bool IsSuppressed() {
        bool value = (this.fileSystem != null) && !this.fileSystem.IsTransferring();
        return value;
    }
    
    public void OnSubmitDetail(String text1, String text2, int number, String text3, String text4, String text5) {
    }

    /// <summary>
    /// Only the name is queued, not the id; a type of 1 marks a folder.
    /// </summary>
    public void OnSubmitFull(String id, String name, String text1, int type, String text2, String modified, long size, String text3, String text4, String text5, bool flag, String text6) {
        if ((this.client != null) && !this.fileSystem.Suppressed) {
            this.client.QueueFile(name, type == 1, size, modified, "");
        }
    }
}

/// <summary>
/// Turns body callbacks into QueueFile entries. Unlike the other hosts, it does not check a
/// Suppressed flag.
/// </summary>
internal sealed 
class DropboxHost : TransferEventRelay, IValueLog, IBoxApiSession, IChunkSink {
    private TransferSession2 session;
    
    public DropboxHost(TransferClient client)
        : base(client) {
    }
    
    public void Attach(TransferSession2 session) {
        this.session = session;
    }
    
    protected internal override bool IsSuppressed() {
        bool value = (this.session != null) && !this.session.IsTransferring();
        return value;
    }
    
    /// <summary>
    /// Queues every entry whenever a client is set, even before Attach or while the session is not
    /// transferring.
    /// </summary>
    public void OnBodyFull(String id, String path, String text1, int type, String modified, long size, int number, String text2, String text3, bool flag) {
        if (this.client != null) {
            this.client.QueueFile(path, type == 1, size, modified, "");
        }
    }

    public void OnBodyDetail(String text1, String text2, String text3, String text4, int number1, int number2, String text5) {
    }
}

/// <summary>
/// Turns list entries into QueueFile entries and attaches each entry's normalized name as the
/// alias.
/// </summary>
internal sealed 
class FtpHost : TransferEventRelay, IFileRecordLog, IBoxApiSession, IChunkSink {
    private DfsPathCache cache;
    
    public FtpHost(TransferClient client)
        : base(client) {
    }
    
    public void Attach(DfsPathCache cache) {
        this.cache = cache;
    }
    
    protected internal override bool IsSuppressed() {
        bool value = (this.cache != null) && !this.cache.IsTransferring();
        return value;
    }
    
    public void OnReply(String text1, String text2, bool flag, String text3, int number) {
    }

    public void OnStatusDetail(String text1, int number1, int number2, String text2, String text3, bool flag) {
    }

    /// <summary>
    /// Entries are dropped when no cache is attached or while cache.inTransaction is set. The alias
    /// is read from the cache's config under the index of the last directory-list entry. Example:
    /// with 3 entries listed, the key is "NormalizedFileName[2]".
    /// </summary>
    public void OnListEntry(String text1, String name, String text2, String text3, int type, String text4, String text5, String modified, long size, bool flag) {
        if ((this.client != null) && (this.cache != null) && !this.cache.inTransaction) {
            String normalizedName = this.cache.GetConfig("NormalizedFileName[" + (this.cache.GetDirectoryList().Count - 1) + "]");
            this.client.QueueFile(name, type == 1, size, modified, normalizedName);
        }
    }

    public void OnItemDetail(String text1, String text2, String text3, bool flag, int number1, int number2) {
    }
}

/// <summary>
/// Turns status reports into QueueFile entries and formats their times through the attached
/// HadoopFileSystem.
/// </summary>
internal sealed 
class GoogleCloudHost : TransferEventRelay, IItemLog, IBoxApiSession, IChunkSink {
    private HadoopFileSystem fileSystem;
    
    public GoogleCloudHost(TransferClient client)
        : base(client) {
    }
    
    public void Attach(HadoopFileSystem fileSystem) {
        this.fileSystem = fileSystem;
    }
    
    protected internal override bool IsSuppressed() {
        bool value = (this.fileSystem != null) && !this.fileSystem.IsTransferring();
        return value;
    }
    
    /// <summary>
    /// Queued whenever a client is set. Without an attached file system the modified text is empty
    /// rather than a formatted time.
    /// </summary>
    public void ReportStatus(String path, String text1, int type, long modifiedTime, long number1, long size, String text2, String text3, String text4, int number2) {
        if (this.client != null) {
            this.client.QueueFile(path, type == 1, size,
                this.fileSystem != null ? this.fileSystem.FormatTimestamp(modifiedTime) : "", "");
        }
    }
}

/// <summary>
/// Turns item data from an attached OneDriveFolderCursor into QueueFile entries; only IsSuppressed
/// uses the cursor.
/// </summary>
internal sealed 
class SftpHost : TransferEventRelay, IRecordLog, IBoxApiSession, IChunkSink {
    private OneDriveFolderCursor cursor;
    
    public SftpHost(TransferClient client)
        : base(client) {
    }
    
    public void Attach(OneDriveFolderCursor cursor) {
        this.cursor = cursor;
    }
    
    protected internal override bool IsSuppressed() {
        bool value = (this.cursor != null) && !this.cursor.IsTransferring();
        return value;
    }
    
    public void ForwardRequest(String text1, String text2, String text3, int number, String text4, String text5) {
    }

    /// <summary>
    /// No suppression check: the entry's name, type-1 folder flag, size and modified text are
    /// queued whenever a client is set.
    /// </summary>
    public void ForwardItemData(String id, String name, String text1, String text2, int type, String text3, String modified, long size, String text4, bool flag) {
        if (this.client != null) {
            this.client.QueueFile(name, type == 1, size, modified, "");
        }
    }
}

/// <summary>
/// Each public operation splits its path into a container part and a remainder, requires a
/// container through SelectContainer, and then calls the BlobServiceRequest operation. The methods
/// declared with new hide base members of the same name, which is why ListDirectory and
/// SetApiVersion call base.SetDelimiter and base.SetPrefix to reach the base settings.
/// </summary>
internal sealed 
class AzureBlobTransfer : BlobServiceRequest {
    /// <summary>
    /// Read by AzureBlobHost; it is set to true only inside BlobExists and around the listing in
    /// SetApiVersion.
    /// </summary>
    public bool Suppressed;
    
    public AzureBlobTransfer(Object owner, Object context)
        : base(owner, context) {
        this.Suppressed = false;
    }
    
    /// <summary>
    /// Treats any ArchiveException from FetchBlobProperties as "blob absent". Suppressed is set
    /// during the call so the host does not queue what the lookup produces.
    /// </summary>
    private bool BlobExists(String name) {
        bool value = false;
        this.Suppressed = true;
        try {
            this.FetchBlobProperties(name);
            value = true;
        }
        catch(ArchiveException) {
        }
        
        this.Suppressed = false;
        return value;
    }
    
    /// <summary>
    /// An empty container part throws 604, so none of the operations that use this can act on the
    /// account root.
    /// </summary>
    private void SelectContainer(TextBuilder container) {
        if (container.GetLength() == 0)
            throw new ArchiveException(604, "RemotePath must be specified.");
        
        this.SetContainerName(container.GetText());
    }
    
    /// <summary>
    /// Despite its name, this deletes the blob named by the path's remainder. An empty container or
    /// an empty name throws 604 before any request is made.
    /// </summary>
    public new void SetDelimiter(String path) {
        TextBuilder container = new TextBuilder();
        TextBuilder name = new TextBuilder();
        TransferBase.SplitLastSegment(path, container, name, true);
        this.SelectContainer(container);
        if (name.GetLength() == 0)
            throw new ArchiveException(604, "Invalid file name.");
        
        this.DeleteBlob(name.GetText(), 0);
    }
    
    public void DownloadFile(String path) {
        TextBuilder container = new TextBuilder();
        TextBuilder name = new TextBuilder();
        TransferBase.SplitLastSegment(path, container, name, true);
        this.SelectContainer(container);
        if (name.GetLength() == 0)
            throw new ArchiveException(604, "Invalid file name.");
        
        this.DownloadRange(name.GetText());
    }
    
    /// <summary>
    /// With an empty container part it lists containers; otherwise it lists blobs in that
    /// container, filtered to the folder part when one is given.
    /// </summary>
    public void ListDirectory(String path, bool recursive) {
        TextBuilder container = new TextBuilder();
        TextBuilder folder = new TextBuilder();
        TransferBase.SplitLastSegment(path, container, folder, true);
        if (container.GetLength() == 0) {
            // Each call fetches one page; the loop repeats while the service leaves a non-empty
            // next marker.
            do {
                this.ListContainers();
            } while (this.StringLength(this.GetContainerNextMarker()) > 0);
        }
        else {
            this.SetContainerName(container.GetText());
            // A "/" delimiter keeps the listing to one level; in a recursive listing every blob
            // under the prefix is returned.
            if (!recursive)
                base.SetDelimiter("/");
            
            // The folder gets a trailing slash so that "logs" matches "logs/a" and not
            // "logsOld/a". That slash-terminated prefix is also what AzureBlobHost strips from
            // each listed name.
            if (folder.GetLength() > 0) {
                if (!folder.EndsWith("/"))
                    folder.Append("/");
                
                base.SetPrefix(folder.GetText());
                this.SetStorePrefixList(true);
            }
            
            try {
                do {
                    this.ListBlobs();
                } while (this.StringLength(this.GetBlobNextMarker()) > 0);
            }
            finally {
                // Clears the delimiter, prefix and prefix-list setting even when a page fails, so
                // a later listing or operation does not inherit them.
                base.SetDelimiter("");
                base.SetPrefix("");
                this.SetStorePrefixList(false);
            }
        }
    }
    
    /// <summary>
    /// Creates a container when the path has no folder part; otherwise it puts an empty-named
    /// marker blob ending in "/", for example "docs/" for the path "mycontainer/docs".
    /// </summary>
    public new void SetPrefix(String path) {
        TextBuilder container = new TextBuilder();
        TextBuilder folder = new TextBuilder();
        TransferBase.SplitLastSegment(path, container, folder, true);
        this.SelectContainer(container);
        if (folder.GetLength() == 0)
            this.CreateContainer();
        else {
            if (!folder.EndsWith("/"))
                folder.Append("/");
            
            this.PutBlob(folder.GetText(), 0, -1);
        }
    }
    
    /// <summary>
    /// Removes a whole container when there is no folder part. Otherwise it deletes every blob
    /// under the folder and then the folder's own marker blob.
    /// </summary>
    public new void SetApiVersion(String path) {
        TextBuilder container = new TextBuilder();
        TextBuilder folder = new TextBuilder();
        TransferBase.SplitLastSegment(path, container, folder, true);
        this.SelectContainer(container);
        if (folder.GetLength() == 0)
            this.DeleteContainer();
        else {
            if (!folder.EndsWith("/"))
                folder.Append("/");
            
            // The inner listing is suppressed so AzureBlobHost does not queue the blobs that are
            // about to be deleted.
            this.Suppressed = true;
            try {
                base.SetPrefix(folder.GetText());
                do {
                    this.ListBlobs();
                } while (this.StringLength(this.GetBlobNextMarker()) > 0);
            }
            finally {
                this.Suppressed = false;
                base.SetPrefix("");
            }
            String blobName = null;
            // Example: for folder "logs/" with blobs "logs/", "logs/a" and "logs/b/c", this
            // deletes "logs/a" and "logs/b/c" and skips "logs/", which is deleted last on the next
            // line.
            for (int i = 0; i < this.GetBlobList().Count; i++) {
                blobName = ((BlobProperties)this.GetBlobList()[i]).GetName();
                if (!folder.IsEqualTo(blobName))
                    this.DeleteBlob(blobName, 0);
            }
            
            this.DeleteBlob(folder.GetText(), 0);
        }
    }
    
    /// <summary>
    /// Uploads to the named blob. An empty name throws 604 before the existence check; when
    /// Overwrite is off, an existing blob throws 608 and nothing is uploaded.
    /// </summary>
    public new void SetAccountName(String path) {
        TextBuilder container = new TextBuilder();
        TextBuilder name = new TextBuilder();
        TransferBase.SplitLastSegment(path, container, name, true);
        this.SelectContainer(container);
        if (name.GetLength() == 0)
            throw new ArchiveException(604, "Cannot upload files to the root of an AzureBlob account.");
        
        if (!this.Overwrite && this.BlobExists(name.GetText()))
            throw new ArchiveException(608, "Item with the same name already exists.");
        
        this.PutBlob(name.GetText(), 0, -1);
    }
    
    /// <summary>
    /// Both containers must be non-empty. The source container is selected last, so it stays
    /// current, and the target container is passed to CopyBlob by name.
    /// </summary>
    public void CopyFile(String source, String target) {
        TextBuilder sourceContainer = new TextBuilder();
        TextBuilder sourceName = new TextBuilder();
        TextBuilder targetContainer = new TextBuilder();
        TextBuilder targetName = new TextBuilder();
        TransferBase.SplitLastSegment(source, sourceContainer, sourceName, true);
        TransferBase.SplitLastSegment(target, targetContainer, targetName, true);
        this.SelectContainer(targetContainer);
        this.SelectContainer(sourceContainer);
        if (sourceName.GetLength() == 0)
            throw new ArchiveException(604, "Invalid file name.");
        
        if (targetName.GetLength() == 0)
            throw new ArchiveException(604, "Invalid file name.");
        
        this.CopyBlob(sourceName.GetText(), targetName.GetText(), targetContainer.GetText());
    }
}

/// <summary>
/// Each operation splits its path into a share and a remainder, checks the share through
/// SelectShare, and then calls the ProtocolClient operation. Suppressed is read by AzureFileHost.
/// </summary>
internal sealed 
class AzureFileTransfer : ProtocolClient {
    public bool Suppressed;
    
    public AzureFileTransfer(Object owner, Object context)
        : base(owner, context) {
        this.Suppressed = false;
    }
    
    /// <summary>
    /// Any ArchiveException from GetFileProperties counts as "file absent". Suppressed hides the
    /// lookup from AzureFileHost while it runs.
    /// </summary>
    private bool FileExists(String name) {
        bool value = false;
        this.Suppressed = true;
        try {
            this.GetFileProperties(name);
            value = true;
        }
        catch(ArchiveException) {
        }
        
        this.Suppressed = false;
        return value;
    }
    
    private void SelectShare(TextBuilder share) {
        if (share.GetLength() == 0)
            throw new ArchiveException(604, "RemotePath must be specified.");
        
        this.SetShareName(share.GetText());
    }
    
    public void Delete(String path) {
        TextBuilder share = new TextBuilder();
        TextBuilder name = new TextBuilder();
        TransferBase.SplitLastSegment(path, share, name, true);
        this.SelectShare(share);
        if (name.GetLength() == 0)
            throw new ArchiveException(604, "Invalid file name.");
        
        this.DeleteFile(name.GetText());
    }
    
    public void Download(String path) {
        TextBuilder share = new TextBuilder();
        TextBuilder name = new TextBuilder();
        TransferBase.SplitLastSegment(path, share, name, true);
        this.SelectShare(share);
        if (name.GetLength() == 0)
            throw new ArchiveException(604, "Invalid file name.");
        
        this.DownloadFile(name.GetText());
    }
    
    /// <summary>
    /// An empty share lists all shares; otherwise it lists the remainder as a directory inside that
    /// share, which may be empty. Both cases page until their marker comes back empty.
    /// </summary>
    public void List(String path) {
        TextBuilder share = new TextBuilder();
        TextBuilder name = new TextBuilder();
        TransferBase.SplitLastSegment(path, share, name, true);
        if (share.GetLength() == 0) {
            do {
                this.ListShares();
            } while (this.StringLength(this.GetShareMarker()) > 0);
        }
        else {
            this.SetShareName(share.GetText());
            do {
                this.ListDirectory(name.GetText());
            } while (this.StringLength(this.GetDirectoryMarker()) > 0);
        }
    }
    
    /// <summary>
    /// With no name part it creates the share itself; otherwise it creates the named directory
    /// inside the share.
    /// </summary>
    public void MakeDirectory(String path) {
        TextBuilder share = new TextBuilder();
        TextBuilder name = new TextBuilder();
        TransferBase.SplitLastSegment(path, share, name, true);
        this.SelectShare(share);
        if (name.GetLength() == 0)
            this.CreateShare();
        else
            this.CreateDirectory(name.GetText());
    }
    
    /// <summary>
    /// With no name part it deletes the share itself; otherwise it deletes the named directory.
    /// </summary>
    public void RemoveDirectory(String path) {
        TextBuilder share = new TextBuilder();
        TextBuilder name = new TextBuilder();
        TransferBase.SplitLastSegment(path, share, name, true);
        this.SelectShare(share);
        if (name.GetLength() == 0)
            this.DeleteShare();
        else
            this.DeleteDirectory(name.GetText());
    }
    
    /// <summary>
    /// An existing file is deleted and then uploaded again when Overwrite is set, and otherwise
    /// throws 608. Between DeleteFile and UploadFile the file does not exist, so a failed upload
    /// leaves nothing in its place.
    /// </summary>
    public void Upload(String path) {
        TextBuilder share = new TextBuilder();
        TextBuilder name = new TextBuilder();
        TransferBase.SplitLastSegment(path, share, name, true);
        this.SelectShare(share);
        if (name.GetLength() == 0)
            throw new ArchiveException(604, "Cannot upload files to the root of an AzureFile account.");
        
        if (this.FileExists(name.GetText())) {
            if (this.Overwrite)
                this.DeleteFile(name.GetText());
            else
                throw new ArchiveException(608, "Item with the same name already exists.");
        }
        
        this.UploadFile(name.GetText());
    }
    
    /// <summary>
    /// Both shares must be non-empty. The source share is selected last, so it stays current, and
    /// the target share is passed to CopyFile by name.
    /// </summary>
    public void Copy(String source, String target) {
        TextBuilder sourceShare = new TextBuilder();
        TextBuilder sourceName = new TextBuilder();
        TextBuilder targetShare = new TextBuilder();
        TextBuilder targetName = new TextBuilder();
        TransferBase.SplitLastSegment(source, sourceShare, sourceName, true);
        TransferBase.SplitLastSegment(target, targetShare, targetName, true);
        this.SelectShare(targetShare);
        this.SelectShare(sourceShare);
        if (sourceName.GetLength() == 0)
            throw new ArchiveException(604, "Invalid file name.");
        
        if (targetName.GetLength() == 0)
            throw new ArchiveException(604, "Invalid file name.");
        
        this.CopyFile(sourceName.GetText(), targetName.GetText(), targetShare.GetText());
    }
}

/// <summary>
/// Operations normalize the path, split it into a bucket name and a remainder, and replace the
/// bucket name with its id through a name-to-id cache that is filled from ListBuckets. Suppressed
/// is read by BackblazeHost.
/// </summary>
internal sealed 
class BackblazeTransfer : StorageClient2 {
    /// <summary>
    /// Shared scratch buffer for NormalizePath: each call overwrites it, so callers take the
    /// returned string at once.
    /// </summary>
    private TextBuilder pathBuffer = new TextBuilder();
    public bool Suppressed;
    private DateTimeFormatter dateFormatter;
    private TextBuilder timestampBuffer = new TextBuilder();
    
    /// <summary>
    /// Parallel lists: the id at index i belongs to the name at index i. CacheBucket and
    /// UncacheBucket always add or remove the two together to keep them aligned.
    /// </summary>
    private StringList bucketIds;
    private StringList bucketNames;
    
    public BackblazeTransfer(Object owner, Object context)
        : base(owner, context) {
        this.dateFormatter = new DateTimeFormatter();
        this.Suppressed = false;
        this.bucketIds = new StringList();
        this.bucketNames = new StringList();
    }
    
    /// <summary>
    /// Zero means "no time" and returns empty text. If formatting throws, the raw millisecond count
    /// is appended instead, so a result is still returned.
    /// </summary>
    public String FormatTimestamp(long milliseconds) {
        this.timestampBuffer.Clear();
        String value;
        if (milliseconds == 0)
            value = this.timestampBuffer.GetText();
        else {
            try {
                this.dateFormatter.SetFromUnixMilliseconds(milliseconds);
                this.dateFormatter.FormatPattern(this.timestampBuffer, "yyyy-MM-ddTHH:mm:ss.xxx'Z'");
            }
            catch(System.Exception) {
                this.timestampBuffer.AppendNumber(milliseconds);
            }
            
            value = this.timestampBuffer.GetText();
        }
        
        return value;
    }
    
    /// <summary>
    /// Removes at most one leading and one trailing slash. Example: "/bucket/dir/" becomes
    /// "bucket/dir", and "//x" becomes "/x".
    /// </summary>
    private String NormalizePath(String path) {
        this.pathBuffer.SetText(path);
        if (this.pathBuffer.StartsWith("/"))
            this.pathBuffer.RemoveLeading(1);
        
        if (this.pathBuffer.EndsWith("/"))
            this.pathBuffer.KeepRange(0, this.pathBuffer.GetLength() - 1);
        
        String value = this.pathBuffer.GetText();
        return value;
    }
    
    /// <summary>
    /// Empty names and "/" are ignored. A name already in the cache keeps its first id; a later id
    /// for the same name is not stored.
    /// </summary>
    private void CacheBucket(String name, String id) {
        if ((this.StringLength(name) == 0) || (this.CompareStrings("/", name) == 0))
            return;
        
        name = this.NormalizePath(name);
        if (this.bucketNames.IndexOf(name) < 0) {
            this.bucketNames.Add(name);
            this.bucketIds.Add(id);
        }
    }
    
    /// <summary>
    /// Looks up by id, not by name, then removes the same index from both lists.
    /// </summary>
    private void UncacheBucket(String id) {
        int index = this.bucketIds.IndexOf(id);
        if (index > -1) {
            this.bucketNames.RemoveAt(index);
            this.bucketIds.RemoveAt(index);
        }
    }
    
    /// <summary>
    /// Returns false for empty or "/" names. On a hit it writes the cached id into id and leaves it
    /// unchanged on a miss.
    /// </summary>
    private bool TryGetCachedBucketId(String name, TextBuilder id) {
        if ((this.StringLength(name) == 0) || (this.CompareStrings("/", name) == 0))
            return false;
        
        name = this.NormalizePath(name);
        int index = this.bucketNames.IndexOf(name);
        if (index > -1) {
            id.SetText(this.bucketIds.GetItem(index));
            return true;
        }
        else 
            return false;
    }
    
    /// <summary>
    /// Callers often pass the same builder's text as name and the builder itself as id. The name is
    /// read before id is written, so the builder ends up holding the id in place of the bucket
    /// name.
    /// </summary>
    private void ResolveBucketId(String name, TextBuilder id) {
        TextBuilder normalized = new TextBuilder();
        normalized.SetText(this.NormalizePath(name));
        if (this.TryGetCachedBucketId(normalized.GetText(), id))
            return;
        
        TextBuilder bucket = new TextBuilder();
        TextBuilder rest = new TextBuilder();
        TransferBase.SplitLastSegment(normalized.GetText(), bucket, rest, true);
        this.ListBuckets();
        bool found = false;
        // Every bucket seen before the match is cached along the way, so later lookups for those
        // names skip ListBuckets.
        for (int i = 0; i < this.ThrowIfInterrupted().Count; i++) {
            HistoryState entry = (HistoryState)this.ThrowIfInterrupted()[i];
            this.CacheBucket(entry.GetExtra(), entry.GetKey());
            if (bucket.IsEqualTo(entry.GetExtra())) {
                id.SetText(entry.GetKey());
                found = true;
                break;
            }
        }
        
        // Clears id before throwing 604, so a caller that catches the error does not keep a stale
        // id.
        if (!found) {
            id.Clear();
            TextBuilder message = new TextBuilder();
            message.SetText("Bucket not found: ");
            message.Append(bucket.GetText());
            throw new ArchiveException(604, message.GetText());
        }
    }
    
    /// <summary>
    /// Calls base.DeleteFileVersions on purpose, because this class's own DeleteFileVersions hides
    /// it and copies a file instead.
    /// </summary>
    public void DeleteFile(String path) {
        TextBuilder bucket = new TextBuilder();
        TextBuilder name = new TextBuilder();
        path = this.NormalizePath(path);
        TransferBase.SplitLastSegment(path, bucket, name, true);
        this.ResolveBucketId(bucket.GetText(), bucket);
        base.DeleteFileVersions(bucket.GetText(), name.GetText());
    }
    
    /// <summary>
    /// Passes the bucket name to HasValueAt unchanged; unlike the other operations, it does not
    /// resolve the bucket id.
    /// </summary>
    public new void SetPassword(String path) {
        TextBuilder bucket = new TextBuilder();
        TextBuilder name = new TextBuilder();
        path = this.NormalizePath(path);
        TransferBase.SplitLastSegment(path, bucket, name, true);
        this.HasValueAt(bucket.GetText(), name.GetText());
    }
    
    /// <summary>
    /// An empty bucket part lists buckets; otherwise it resolves the bucket id and lists file names
    /// in that bucket, filtered to the folder when one is given.
    /// </summary>
    public void ListDirectory(String path, bool recursive) {
        TextBuilder bucket = new TextBuilder();
        TextBuilder folder = new TextBuilder();
        path = this.NormalizePath(path);
        TransferBase.SplitLastSegment(path, bucket, folder, true);
        if (bucket.GetLength() == 0) {
            this.ListBuckets();
        }
        else {
            try {
                // The id lookup runs with Suppressed set, so BackblazeHost queues no entries while
                // it is in progress.
                this.Suppressed = true;
                this.ResolveBucketId(bucket.GetText(), bucket);
            }
            finally {
                this.Suppressed = false;
            }
            
            if (!recursive)
                this.SetDelimiter("/");
            
            if (folder.GetLength() > 0) {
                if (!folder.EndsWith("/"))
                    folder.Append("/");
                
                this.SetNamePrefix(folder.GetText());
            }
            
            // Fetches pages while IsTrue returns non-empty text. The finally block clears the
            // delimiter and name prefix, then calls base.SetPassword with empty text even if a
            // page throws.
            try {
                do {
                    this.ListFileNames(bucket.GetText());
                } while (this.StringLength(this.IsTrue()) > 0);
            }
            finally {
                this.SetDelimiter("");
                this.SetNamePrefix("");
                base.SetPassword("");
            }
        }
    }
    
    /// <summary>
    /// A path with only a bucket creates the bucket and caches its new id. A folder path uploads an
    /// entry named after the slash-terminated folder into the resolved bucket.
    /// </summary>
    public void MakeDirectory(String path) {
        TextBuilder bucket = new TextBuilder();
        TextBuilder folder = new TextBuilder();
        path = this.NormalizePath(path);
        TransferBase.SplitLastSegment(path, bucket, folder, true);
        if (folder.GetLength() == 0) {
            String bucketId = this.CreateBucket(bucket.GetText(), "");
            this.CacheBucket(bucket.GetText(), bucketId);
        }
        else {
            if (!folder.EndsWith("/"))
                folder.Append("/");
            
            this.ResolveBucketId(bucket.GetText(), bucket);
            this.UploadFile(bucket.GetText(), folder.GetText());
        }
    }
    
    /// <summary>
    /// Resolves the id first, so an unknown bucket throws 604 before anything is deleted.
    /// </summary>
    public void RemoveDirectory(String path) {
        TextBuilder bucket = new TextBuilder();
        TextBuilder folder = new TextBuilder();
        path = this.NormalizePath(path);
        TransferBase.SplitLastSegment(path, bucket, folder, true);
        this.ResolveBucketId(bucket.GetText(), bucket);
        if (folder.GetLength() == 0) {
            do {
                this.ListFileVersions(bucket.GetText());
            } while (this.StringLength(this.HasEncryptionData()) > 0);
            
            ExtendedState version = null;
            // Versions are walked from last to first. Entries whose footer is "start" are
            // cancelled as large files, and all others are deleted by their body value.
            for (int i = this.GetCount().Count - 1; i >= 0; i--) {
                version = (ExtendedState)this.GetCount()[i];
                if (this.CompareStrings("start", version.GetFooter()) == 0)
                    this.CancelLargeFile(version.GetBody());
                else
                    this.DeleteFileVersion(version.GetBody());
            }
            
            this.DeleteBucket(bucket.GetText());
            // At this point bucket holds the id, which matches UncacheBucket's lookup by id.
            this.UncacheBucket(bucket.GetText());
        }
        else {
            // For a folder, every file version under the slash-terminated prefix is deleted
            // through the base DeleteFileVersions.
            if (!folder.EndsWith("/"))
                folder.Append("/");
            
            base.DeleteFileVersions(bucket.GetText(), folder.GetText());
        }
    }
    
    /// <summary>
    /// The existence check uses the bucket name before it is replaced by the id; with overwrite
    /// off, an existing file throws 608 before the upload.
    /// </summary>
    public void Upload(String path, bool overwrite) {
        TextBuilder bucket = new TextBuilder();
        TextBuilder name = new TextBuilder();
        path = this.NormalizePath(path);
        TransferBase.SplitLastSegment(path, bucket, name, true);
        if (!overwrite && this.FileExists(bucket.GetText(), name.GetText()))
            throw new ArchiveException(608, "Item with the same name already exists.");
        
        this.ResolveBucketId(bucket.GetText(), bucket);
        this.UploadFile(bucket.GetText(), name.GetText());
    }
    
    /// <summary>
    /// Copies a file despite its name. It resolves the target id and then the source id, lists the
    /// source bucket's file names, and looks up the source file's body value.
    /// </summary>
    public new void DeleteFileVersions(String source, String target) {
        TextBuilder sourceBucket = new TextBuilder();
        TextBuilder sourceName = new TextBuilder();
        TextBuilder targetBucket = new TextBuilder();
        TextBuilder targetName = new TextBuilder();
        source = this.NormalizePath(source);
        TransferBase.SplitLastSegment(source, sourceBucket, sourceName, true);
        target = this.NormalizePath(target);
        TransferBase.SplitLastSegment(target, targetBucket, targetName, true);
        this.ResolveBucketId(targetBucket.GetText(), targetBucket);
        this.ResolveBucketId(sourceBucket.GetText(), sourceBucket);
        do {
            this.ListFileNames(sourceBucket.GetText());
        } while (this.StringLength(this.IsTrue()) > 0);
        
        ExtendedState version = null;
        // Searches from the last entry down for a remark equal to the source name and takes that
        // entry's body. With no match, sourceName keeps the plain file name.
        for (int i = this.GetCount().Count - 1; i >= 0; i--) {
            version = (ExtendedState)this.GetCount()[i];
            if (this.CompareStrings(sourceName.GetText(), version.GetRemark()) == 0) {
                sourceName.SetText(version.GetBody());
                break;
            }
        }
        
        this.CopyFile(sourceName.GetText(), targetBucket.GetText(), targetName.GetText());
    }
}
}

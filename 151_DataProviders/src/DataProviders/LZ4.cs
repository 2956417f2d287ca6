/*
 * Builds and sends three Azure Blob Storage REST calls signed with Shared Key: upload one block,
 * commit a list of block ids, and delete a blob. It also decodes LZ4 frame-format streams. Each
 * request class reads account, key, SAS token, container and path from a ColumnDescriptor and
 * builds the URL and the string to sign from one date and one API version. It sends through
 * RequestExecutor and converts non-storage failures with AzureSigner.ParseAzureError.
 * Lz4FrameInputStream parses the frame header, wraps each block in a length-bounded
 * DataBlockStream, and decodes it with Lz4BlockInputStream unless the block is stored
 * uncompressed. The frame and block decoders share one history array so matches can reach into
 * earlier output, and XxHash32 checks header, block and content checksums.
 */
namespace DataProviders
{
using System;
using System.IO;

/// <summary>
/// Uploads one block's bytes under a given block id; the block stays uncommitted until a block-list
/// request names it.
/// </summary>
internal sealed class PutBlockRequest : RetryingAction
{
    /// <summary>
    /// Supplies every connection setting; its column-style fields are reused for account, key,
    /// token, container and path, as read in CreateRequest.
    /// </summary>
    private readonly ColumnDescriptor descriptor;
    /// <summary>
    /// Block body, obtained once by the constructor and sent by every Execute call.
    /// </summary>
    private readonly byte[] data;
    /// <summary>
    /// Inserted verbatim into both the URL query and the string to sign; no encoding is applied
    /// here.
    /// </summary>
    private readonly string blockId;
    /// <summary>
    /// The source is called here and never again, so every attempt sends the byte array obtained at
    /// construction.
    /// </summary>
    public PutBlockRequest(ContentSource source, ColumnDescriptor descriptor, ConnectionProperties properties, string blockId) : base(properties)
    {
        this.descriptor = descriptor;
        this.data = source.K();
        this.blockId = blockId;
    }
    /// <summary>
    /// Builds a freshly signed request on each call, so each attempt carries a new x-ms-date value,
    /// then sends it as PUT.
    /// </summary>
    protected internal override void Execute()
    {
        PendingRequest request = this.CreateRequest(this.blockId);
        RequestExecutor executor = new RequestExecutor();
        try
        {
            try
            {
                executor.r(request, "PUT");
            }
            catch (StorageException)
            {
                // Storage errors pass through untouched so they are not wrapped a second time by
                // the handler below.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure becomes the exception returned by ParseAzureError, which
                // receives executor.Y() together with the original exception.
                throw AzureSigner.ParseAzureError(executor.Y(), ex);
            }
        }
        finally
        {
            // Runs whether the send succeeded or threw, including when a catch block rethrows.
            request.v();
        }
    }
    private PendingRequest CreateRequest(string blockId)
    {
        // The descriptor's generic fields carry the storage settings: name is the account,
        // typeName the key, schema the SAS token, catalog the container and description the blob
        // path.
        string accountName = this.descriptor.name;
        string accountKey = this.descriptor.typeName;
        string sasToken = this.descriptor.schema;
        string container = this.descriptor.catalog;
        string blobPath = this.descriptor.description;
        string host = AzureSigner.BuildBlobHost(this.descriptor.name);
        // defaultValue acts as a path prefix joined to the blob path; the same resourcePath goes
        // into both the URL and the canonicalized resource, so the two agree.
        string resourcePath = RequestHelper.CombinePath(this.descriptor.defaultValue, blobPath);
        // position selects the x-ms-version value; an index outside ApiVersions throws
        // IndexOutOfRangeException before anything is sent.
        string apiVersion = ChunkedUploadTask.ApiVersions[this.descriptor.position];
        // Taken once so the x-ms-date header and the signed string carry the identical timestamp;
        // a mismatch would make the service reject the signature.
        string date = AzureSigner.GetRfc1123Date();
        // Produces host/container/path?blockid=ID&comp=block, with the SAS token appended after
        // another ampersand when present; a null token adds nothing.
        string url = new SqlStringBuilder().SL("").SL(host).SL("/").SL(container).SL("/").SL(resourcePath).SL("?").SL("blockid=").SL(blockId).SL("&").SL("comp=block").SL(sasToken != null ? "&" + sasToken : "").ToString();
        byte[] body = this.data;
        // Shared Key string to sign: the verb, then one line per standard header in fixed order,
        // with empty lines for headers not sent. Content-Length and Content-Type fill their slots,
        // followed by the x-ms headers and the canonicalized resource with its query parameters.
        // Every value must equal what is set on the wrapper below, byte for byte.
        string stringToSign = new SqlStringBuilder().SL("PUT").SL("\n").SL("\n").SL("\n").SL(body.Length).SL("\n").SL("\n").SL("text/plain; charset=UTF-8").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("x-ms-date:").SL(date).SL("\n").SL("x-ms-version:").SL(apiVersion).SL("\n").SL("/").SL(accountName).SL("/").SL(container).SL("/").SL(resourcePath).SL("\n").SL("blockid:").SL(blockId).SL("\n").SL("comp:block").ToString();
        // Signs with the account key even when a SAS token is also present, so both credentials
        // travel with the request.
        string authorization = AzureSigner.BuildSharedKey(accountName, accountKey, stringToSign);
        HttpRequestTemplate template = RequestFactory.W();
        RequestPopulator.of(template, this.context);
        HttpRequestWrapper wrapper = new HttpRequestWrapper(template, this.context.Ly());
        // Descriptor-supplied headers are copied before the signed ones are set, and none of them
        // enter the string to sign.
        RequestHelper.CopyHeaders(wrapper, this.descriptor.qualifiers);
        wrapper.fc(url);
        wrapper.WR(authorization);
        // Must match the Content-Type line in the signed string exactly, charset suffix included.
        wrapper.WQ("text/plain; charset=UTF-8");
        // The header and the signed string both take this count from body.Length, so they cannot
        // drift apart.
        wrapper.e("Content-Length", body.Length.ToString());
        wrapper.e("x-ms-date", date);
        wrapper.e("x-ms-version", apiVersion);
        PendingRequest request = new PendingRequest(wrapper, true);
        request.B(body);
        return request;
    }
}

/// <summary>
/// Commits the listed block ids, in list order, as the blob's content, each marked Latest so the
/// most recently uploaded version of that block is used.
/// </summary>
internal sealed class PutBlockListRequest : RetryingOperation
{
    private readonly ColumnDescriptor descriptor;
    /// <summary>
    /// Written into the XML body verbatim in enumeration order, which fixes the order of blocks in
    /// the committed blob.
    /// </summary>
    private readonly ItemList<string> blockIds;
    public PutBlockListRequest(ColumnDescriptor descriptor, ConnectionProperties properties, ItemList<string> blockIds) : base(properties)
    {
        this.descriptor = descriptor;
        this.blockIds = blockIds;
    }
    /// <summary>
    /// Same send, rethrow and finally pattern as the block upload, with a request built and signed
    /// for this call.
    /// </summary>
    public override void Perform()
    {
        RequestExecutor executor = new RequestExecutor();
        PendingRequest request = this.CreateRequest();
        try
        {
            try
            {
                executor.r(request, "PUT");
            }
            catch (StorageException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw AzureSigner.ParseAzureError(executor.Y(), ex);
            }
        }
        finally
        {
            request.v();
        }
    }
    private PendingRequest CreateRequest()
    {
        string accountName = this.descriptor.name;
        string accountKey = this.descriptor.typeName;
        string sasToken = this.descriptor.schema;
        string container = this.descriptor.catalog;
        string blobPath = this.descriptor.description;
        string host = AzureSigner.BuildBlobHost(this.descriptor.name);
        string resourcePath = RequestHelper.CombinePath(this.descriptor.defaultValue, blobPath);
        string apiVersion = ChunkedUploadTask.ApiVersions[this.descriptor.position];
        string date = AzureSigner.GetRfc1123Date();
        // The query carries blocklisttype=all and comp=blocklist; the canonicalized resource lists
        // the same two parameters, one per line in alphabetical order, as Shared Key requires.
        string url = new SqlStringBuilder().SL("").SL(host).SL("/").SL(container).SL("/").SL(resourcePath).SL("?").SL("blocklisttype=all").SL("&").SL("comp=blocklist").SL(sasToken != null ? "&" + sasToken : "").ToString();
        // An empty id list still yields a body: the declaration plus an empty BlockList element.
        SqlStringBuilder xml = new SqlStringBuilder();
        xml.SL("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        xml.SL("<BlockList>");
        TextEnumerator<string> enumerator = this.blockIds.GetItemEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                xml.SL("<Latest>");
                xml.SL(enumerator.Current);
                xml.SL("</Latest>");
            }
        }
        finally
        {
            // Disposes the enumerator even if appending throws, as a foreach would.
            if (enumerator != null)
            {
                ((IDisposable)enumerator).Dispose();
            }
        }
        xml.SL("</BlockList>");
        // Signing waits until the XML has become bytes, because the signed Content-Length is the
        // byte length of body rather than the string length.
        byte[] body = KeywordValidator.EQ(xml.ToString(), "utf-8");
        // Differs from the block upload's string only in the Content-Type value, text/plain
        // without charset, and in the two query parameter lines.
        string stringToSign = new SqlStringBuilder().SL("PUT").SL("\n").SL("\n").SL("\n").SL(body.Length).SL("\n").SL("\n").SL("text/plain").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("x-ms-date:").SL(date).SL("\n").SL("x-ms-version:").SL(apiVersion).SL("\n").SL("/").SL(accountName).SL("/").SL(container).SL("/").SL(resourcePath).SL("\n").SL("blocklisttype:all").SL("\n").SL("comp:blocklist").ToString();
        string authorization = AzureSigner.BuildSharedKey(accountName, accountKey, stringToSign);
        HttpRequestTemplate template = RequestFactory.W();
        RequestPopulator.of(template, this.context);
        HttpRequestWrapper wrapper = new HttpRequestWrapper(template, this.context.Ly());
        RequestHelper.CopyHeaders(wrapper, this.descriptor.qualifiers);
        wrapper.fc(url);
        wrapper.WR(authorization);
        // Kept identical to the signed Content-Type line.
        wrapper.WQ("text/plain");
        wrapper.fh(true);
        wrapper.e("Content-Length", body.Length.ToString());
        wrapper.e("x-ms-date", date);
        wrapper.e("x-ms-version", apiVersion);
        PendingRequest request = new PendingRequest(wrapper, true);
        request.B(body);
        return request;
    }
}

/// <summary>
/// Deletes the blob at the descriptor's path with one DELETE call that has no body.
/// </summary>
internal sealed class DeleteBlobRequest : SingleOperation
{
    private ColumnDescriptor descriptor;
    public DeleteBlobRequest(ColumnDescriptor descriptor, ConnectionProperties properties) : base(properties)
    {
        this.descriptor = descriptor;
    }
    public override void Perform()
    {
        RequestExecutor executor = new RequestExecutor();
        PendingRequest request = this.CreateRequest();
        try
        {
            try
            {
                executor.r(request, "DELETE");
            }
            catch (StorageException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw AzureSigner.ParseAzureError(executor.Y(), ex);
            }
        }
        finally
        {
            request.v();
        }
    }
    private PendingRequest CreateRequest()
    {
        string accountName = this.descriptor.name;
        string accountKey = this.descriptor.typeName;
        string sasToken = this.descriptor.schema;
        string container = this.descriptor.catalog;
        string blobPath = this.descriptor.description;
        string host = AzureSigner.BuildBlobHost(this.descriptor.name);
        string resourcePath = RequestHelper.CombinePath(this.descriptor.defaultValue, blobPath);
        string apiVersion = ChunkedUploadTask.ApiVersions[this.descriptor.position];
        string date = AzureSigner.GetRfc1123Date();
        // No other query parameters exist here, so the SAS token, if any, opens the query with a
        // question mark instead of an ampersand.
        string url = new SqlStringBuilder().SL("").SL(host).SL("/").SL(container).SL("/").SL(resourcePath).SL(sasToken != null ? "?" + sasToken : "").ToString();
        // With no body, Content-Length is neither set as a header nor filled into the signed
        // string.
        byte[] body = null;
        // Every standard header line after the verb is empty, followed by the x-ms headers and a
        // canonicalized resource with no query lines.
        string stringToSign = new SqlStringBuilder().SL("DELETE").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("\n").SL("x-ms-date:").SL(date).SL("\n").SL("x-ms-version:").SL(apiVersion).SL("\n").SL("/").SL(accountName).SL("/").SL(container).SL("/").SL(resourcePath).ToString();
        string authorization = AzureSigner.BuildSharedKey(accountName, accountKey, stringToSign);
        HttpRequestTemplate template = RequestFactory.W();
        RequestPopulator.of(template, this.context);
        HttpRequestWrapper wrapper = new HttpRequestWrapper(template, this.context.Ly());
        RequestHelper.CopyHeaders(wrapper, this.descriptor.qualifiers);
        wrapper.fc(url);
        wrapper.WR(authorization);
        wrapper.e("x-ms-date", date);
        wrapper.e("x-ms-version", apiVersion);
        PendingRequest request = new PendingRequest(wrapper, true);
        request.B(body);
        return request;
    }
}

internal class NoOptions
{
    public NoOptions()
    {
    }
}

/// <summary>
/// Plain settings holder with public fields; retry and logging default to on, and everything else
/// stays null or false until assigned.
/// </summary>
internal class ConnectionOptions2
{
    public string AccountName;
    public string AccountKey;
    public string ContainerName;
    public string BlobName;
    public string SasToken;
    public string Host;
    public string Path;
    public RetryPolicy RetryPolicy;
    public bool UseHttps;
    public bool EnableRetry = true;
    public bool EnableLogging = true;
    public ConnectionOptions2()
    {
    }
}

/// <summary>
/// Decodes one LZ4 compressed block as a pull stream, writing decoded bytes into a shared window
/// and handing them out as the caller reads. A single Read returns as soon as any bytes are ready,
/// so it can return fewer than requested.
/// </summary>
internal class Lz4BlockInputStream : ReadableStream
{
    /// <summary>
    /// States of one LZ4 sequence in the order Decode visits them; Match leads back to Token for
    /// the next sequence.
    /// </summary>
    private enum BlockState
    {
        Token,
        LiteralLength,
        Literals,
        MatchHeader,
        Match
    }

    private ReadableStream input;
    private BlockState state;
    private byte[] singleByte;
    /// <summary>
    /// Decoded-output window; bytes before writeIndex are history that match offsets may point
    /// into.
    /// </summary>
    private byte[] window;
    /// <summary>
    /// End of decoded data in window; readIndex never passes it, and the gap between them is
    /// decoded data not yet returned.
    /// </summary>
    private int writeIndex;
    private int readIndex;
    private bool ended;
    /// <summary>
    /// Literal bytes still to copy for the current sequence.
    /// </summary>
    private int literalLength;
    /// <summary>
    /// Holds the token's low nibble until the match header is read, then the match bytes still to
    /// produce, including the minimum of four.
    /// </summary>
    private int matchLength;
    /// <summary>
    /// Distance back from writeIndex to where the match is copied from.
    /// </summary>
    private int matchOffset;
    /// <summary>
    /// historyLength bytes already at the front of window count as decoded data: both indices start
    /// after them, so they are never returned again but matches can copy from them.
    /// </summary>
    public Lz4BlockInputStream(ReadableStream input, byte[] singleByte, byte[] window, int historyLength)
    {
        this.input = input;
        this.state = BlockState.Token;
        this.singleByte = singleByte;
        this.window = window;
        if (historyLength > 0)
        {
            this.writeIndex += historyLength;
            this.readIndex += historyLength;
        }
    }
    public override int ReadByte()
    {
        if (this.Read(this.singleByte, 0, 1) == -1)
        {
            return -1;
        }
        // Masking yields 0..255, so a byte of 255 is never confused with the -1 end marker.
        return this.singleByte[0] & 255;
    }
    public override int Read(byte[] buffer, int offset, int count)
    {
        // Once the final sequence has been seen, every later read reports end without touching
        // input.
        if (this.ended)
        {
            return -1;
        }
        if (count == 0)
        {
            return 0;
        }
        return this.Decode(buffer, offset, count);
    }
    /// <summary>
    /// Drops the buffers and closes the wrapped stream once; a second Close finds input null and
    /// closes nothing.
    /// </summary>
    public override void Close()
    {
        this.singleByte = null;
        this.window = null;
        if (this.input != null)
        {
            this.input.Close();
            this.input = null;
        }
    }
    /// <summary>
    /// Advances the state machine, recursing after each header step until bytes are produced, the
    /// block ends or input runs short. Example: token 0x52 gives 5 literals and a 6-byte match (2 +
    /// 4); a read of 100 returns the 5 literals, and the next call reads the offset and returns the
    /// 6 match bytes.
    /// </summary>
    private int Decode(byte[] buffer, int offset, int count)
    {
        int copied;
        switch (this.state)
        {
        case BlockState.Token:
            this.ReadToken();
            this.state = BlockState.LiteralLength;
            return this.Decode(buffer, offset, count);
        case BlockState.LiteralLength:
            this.ReadLiteralLength();
            this.state = BlockState.Literals;
            return this.Decode(buffer, offset, count);
        case BlockState.Literals:
            this.FillLiterals(count);
            copied = this.CopyOutput(buffer, offset, count);
            if (copied > 0)
            {
                return copied;
            }
            this.state = BlockState.MatchHeader;
            return this.Decode(buffer, offset, count);
        case BlockState.MatchHeader:
            if (this.IsBlockEnded())
            {
                return -1;
            }
            this.ReadMatchHeader();
            this.state = BlockState.Match;
            return this.Decode(buffer, offset, count);
        case BlockState.Match:
            this.FillMatch(count);
            copied = this.CopyOutput(buffer, offset, count);
            if (copied > 0)
            {
                return copied;
            }
            this.state = BlockState.Token;
            return this.Decode(buffer, offset, count);
        default:
            // Reached only if state holds a value outside the enum.
            throw new IOException("Detected invalid internal state " + this.state);
        }
    }
    private void ReadToken()
    {
        // The high nibble is the literal count and the low nibble the match count minus four; 15
        // in either means extension bytes follow.
        int token = this.input.ReadByte();
        if (token == -1)
        {
            throw new IOException("Expecting more stream data while reading the token of the sequence of the block ");
        }
        this.matchLength = token & 15;
        this.literalLength = (token & 240) >> 4;
    }
    private void ReadLiteralLength()
    {
        // Only the maximum nibble value 15 reads extension bytes; smaller values are already the
        // full length.
        if (this.literalLength == 15)
        {
            this.literalLength += this.ReadExtendedLength();
        }
    }
    private void ReadMatchHeader()
    {
        // Two little-endian bytes, checked against writeIndex, which includes the carried history,
        // so a match may reach into earlier blocks but not before the window start.
        this.matchOffset = (int)StreamHelpers.ReadLittleEndianLong(this.input, 2);
        if (this.matchOffset > this.writeIndex)
        {
            throw new IOException("Detected the match offset of the sequence of the block beyond the decoded data");
        }
        if (this.matchLength == 15)
        {
            this.matchLength += this.ReadExtendedLength();
        }
        // Adds the minimum match length, so a low nibble of 0 still means a 4-byte match.
        this.matchLength += 4;
    }
    /// <summary>
    /// Sums bytes until one is below 255. Example: bytes 255, 255, 10 give 520, so a literal nibble
    /// of 15 becomes 535.
    /// </summary>
    private int ReadExtendedLength()
    {
        int length = 0;
        int value;
        do
        {
            value = this.input.ReadByte();
            if (value == -1)
            {
                throw new IOException("Expecting more stream data while reading length");
            }
            length += value;
        }
        while (value == 255);
        return length;
    }
    private int CopyOutput(byte[] buffer, int offset, int count)
    {
        // Returns at most what is decoded but not yet handed out; 0 tells Decode to move to the
        // next state.
        int length = Math.Min(count, this.writeIndex - this.readIndex);
        if (length > 0)
        {
            ArrayCopier.O(this.window, this.readIndex, buffer, offset, length);
            this.readIndex += length;
            // Once more than 128 KiB have been consumed, the window slides down 64 KiB so writing
            // can continue while recent history stays in place.
            if (this.readIndex > 131072)
            {
                this.ShiftWindow();
            }
        }
        return length;
    }
    /// <summary>
    /// Reads literals straight from input into the window, but only when the caller wants more than
    /// is already decoded. Each read is bounded by the remaining literal count and the free window
    /// space, and a short read means the block is truncated.
    /// </summary>
    private void FillLiterals(int count)
    {
        int available = this.writeIndex - this.readIndex;
        if (count > available)
        {
            // Example: count 100 with 30 decoded bytes unread and 50 literals left reads min(70,
            // 50) = 50 bytes, given enough window space.
            int length = Math.Min(Math.Min(count - available, this.literalLength), this.window.Length - this.writeIndex);
            if (length > 0)
            {
                int read = StreamHelpers.ReadFully(this.input, this.window, this.writeIndex, length);
                if (read != length)
                {
                    throw new IOException("Expecting more stream data while reading the literal of the sequence of the block");
                }
                this.writeIndex += read;
                this.literalLength -= read;
            }
        }
    }
    /// <summary>
    /// Produces match bytes by copying from distance bytes back in the window, bounded the same way
    /// as literals.
    /// </summary>
    private void FillMatch(int count)
    {
        int available = this.writeIndex - this.readIndex;
        if (count > available)
        {
            int length = Math.Min(Math.Min(count - available, this.matchLength), this.window.Length - this.writeIndex);
            if (length > 0)
            {
                byte[] data = this.window;
                int remaining = this.matchLength;
                int distance = this.matchOffset;
                int position = this.writeIndex;
                // Distance 1 repeats the previous byte, so a plain fill does the job of the
                // overlapping copy.
                if (distance == 1)
                {
                    StreamHelpers.Fill(data, position, position + length, data[position - 1]);
                    position += length;
                    remaining -= length;
                }
                else if (distance == 0)
                {
                    // A zero distance produces no bytes and discards the remaining match length.
                    remaining = 0;
                }
                else if (distance > length)
                {
                    // Source and destination do not overlap when distance exceeds length, so one
                    // copy suffices.
                    ArrayCopier.O(data, position - distance, data, position, length);
                    position += length;
                    remaining -= length;
                }
                else
                {
                    // Overlapping case: copying in distance-sized chunks replicates the repeating
                    // pattern. Example: distance 3 and length 8 copy 3, then 3, then a rest of 2.
                    int repeats = length / distance;
                    for (int i = 0; i < repeats; i++)
                    {
                        ArrayCopier.O(data, position - distance, data, position, distance);
                        position += distance;
                        remaining -= distance;
                    }
                    int rest = length - distance * repeats;
                    if (rest > 0)
                    {
                        ArrayCopier.O(data, position - distance, data, position, rest);
                        position += rest;
                        remaining -= rest;
                    }
                }
                // Partial progress is kept; if count limited length, the next call continues the
                // same match.
                this.writeIndex = position;
                this.matchLength = remaining;
            }
        }
    }
    /// <summary>
    /// Moves window[65536..196607] to the front. This needs a window of at least 196608 bytes,
    /// which is what the frame stream allocates.
    /// </summary>
    private void ShiftWindow()
    {
        ArrayCopier.O(this.window, 65536, this.window, 0, 131072);
        this.writeIndex -= 65536;
        this.readIndex -= 65536;
    }
    /// <summary>
    /// The block ends when a sequence had no match part and the bounded input has no bytes left;
    /// ended then makes every later read return -1.
    /// </summary>
    private bool IsBlockEnded()
    {
        if (this.matchLength == 0 && this.input.Available() == 0)
        {
            this.ended = true;
            return true;
        }
        return false;
    }
}

/// <summary>
/// Reads LZ4 frames, possibly several in a row with skippable frames between them, and returns the
/// decompressed content. The constructor already parses the first header, so a bad header throws at
/// construction.
/// </summary>
internal class Lz4FrameInputStream : ReadableStream, IDisposable
{
    private ReadableStream input;
    /// <summary>
    /// Current block's reader: an Lz4BlockInputStream for compressed blocks or the raw
    /// DataBlockStream for stored ones; null before the first block and after each one closes.
    /// </summary>
    private ReadableStream blockStream;
    private readonly FrameState frame;
    private byte[] singleByte;
    /// <summary>
    /// Passed to each block decoder as its window; the front historyLength bytes are earlier output
    /// kept for later matches.
    /// </summary>
    private byte[] history;
    private int historyLength;
    private bool frameEnded;
    private XxHash32 contentChecksum;
    private XxHash32 blockChecksum;
    public Lz4FrameInputStream(ReadableStream input)
    {
        this.input = input;
        this.frame = new FrameState();
        this.singleByte = new byte[1];
        // Three 64 KiB regions, the room the block decoder's window shift copies within.
        this.history = new byte[196608];
        this.ReadFrameHeader();
    }
    /// <summary>
    /// Swallows errors from Close so disposing never throws.
    /// </summary>
    public void Dispose()
    {
        try
        {
            this.Close();
        }
        catch
        {
        }
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// The finally closes the underlying input even if closing the block stream throws.
    /// </summary>
    public override void Close()
    {
        this.history = null;
        this.singleByte = null;
        try
        {
            if (this.blockStream != null)
            {
                this.blockStream.Close();
                this.blockStream = null;
            }
        }
        finally
        {
            if (this.input != null)
            {
                this.input.Close();
                this.input = null;
            }
        }
    }
    public override int ReadByte()
    {
        if (this.Read(this.singleByte, 0, 1) == -1)
        {
            return -1;
        }
        return this.singleByte[0] & 255;
    }
    public override int Read(byte[] buffer, int offset, int count)
    {
        if (this.frameEnded)
        {
            return -1;
        }
        if (count == 0)
        {
            return 0;
        }
        int read = 0;
        // Moves on when no block is open or the current one is exhausted. The block checksum is
        // verified before the next header is read, because it sits between the block data and that
        // header.
        if (this.blockStream == null || (read = this.blockStream.Read(buffer, offset, count)) == -1)
        {
            if (this.blockStream != null)
            {
                this.blockStream.Close();
                this.blockStream = null;
                this.VerifyBlockChecksum();
            }
            this.ReadNextBlock();
            if (this.frameEnded)
            {
                // Bytes after an end mark are taken as another frame, whose header is parsed
                // before reading continues.
                if (this.input.Available() > 0)
                {
                    this.ReadFrameHeader();
                    this.frameEnded = false;
                    return this.Read(buffer, offset, count);
                }
                return -1;
            }
            read = this.blockStream.Read(buffer, offset, count);
        }
        if (read != -1)
        {
            // Linked blocks need earlier output as history for later blocks' matches; independent
            // blocks skip the copy.
            if (!this.frame.descriptor.flags.BlockIndependent)
            {
                this.AppendHistory(buffer, offset, read);
            }
            if (this.frame.descriptor.flags.ContentChecksum)
            {
                // The content checksum covers decompressed bytes in the order they are returned.
                this.contentChecksum.Update(buffer, offset, read);
            }
        }
        return read;
    }
    public bool IsFrameEnded()
    {
        return this.frameEnded;
    }
    /// <summary>
    /// Magic first, then descriptor; later reads depend on the descriptor flags parsed here.
    /// </summary>
    private void ReadFrameHeader()
    {
        this.ReadMagic();
        this.ReadDescriptor();
    }
    private void ReadMagic()
    {
        int read = StreamHelpers.ReadFully(this.input, this.frame.magic, 0, 4);
        if (read < 4)
        {
            throw new IOException("Expecting more stream data while reading frame magic number");
        }
        // Skippable frames are passed over before the magic is compared, so such frames may come
        // before any real frame.
        this.SkipSkippableFrames();
        if (!StreamHelpers.ArraysEqual(this.frame.magic, FrameMagic))
        {
            throw new IOException("Unknown LZ4 frame format header");
        }
    }
    private void ReadDescriptor()
    {
        FrameState.FrameDescriptor descriptor = this.frame.descriptor;
        int flags = StreamHelpers.ReadUnsignedByte(this.input);
        if (flags == -1)
        {
            throw new IOException("Expecting more stream data while reading 'FLG' field of frame descriptor");
        }
        // Version sits in the top two bits, and only the pattern 01 (64 after masking) is
        // accepted. Example: FLG 0x64 gives version 64 with the block-independent and
        // content-checksum flags set.
        descriptor.version = (byte)(flags & 192);
        descriptor.flags.BlockIndependent = (flags & 32) != 0;
        descriptor.flags.BlockChecksum = (flags & 16) != 0;
        descriptor.flags.ContentSizePresent = (flags & 8) != 0;
        descriptor.flags.ContentChecksum = (flags & 4) != 0;
        descriptor.flags.Reserved = (flags & 2) != 0;
        descriptor.flags.DictionaryIdPresent = (flags & 1) != 0;
        if (descriptor.version != 64)
        {
            throw new IOException("Unsupported LZ4 version " + (flags >> 6));
        }
        int blockDescriptor = StreamHelpers.ReadUnsignedByte(this.input);
        if (blockDescriptor == -1)
        {
            throw new IOException("Expecting more stream data while reading 'BD' field of frame descriptor");
        }
        // Bits 4 to 6 of BD index BlockMaxSizes. Example: BD 0x70 gives index 7, a 4194304-byte
        // maximum.
        descriptor.blockMaxSize = BlockMaxSizes[(blockDescriptor & 112) >> 4];
        byte[] contentSize = null;
        if (descriptor.flags.ContentSizePresent)
        {
            // The fixed 8-byte buffer is filled so the header checksum below can include it.
            contentSize = descriptor.contentSizeBuffer;
            try
            {
                int read = StreamHelpers.ReadFully(this.input, contentSize, 0, contentSize.Length);
                if (read < contentSize.Length)
                {
                    throw new IOException("Expecting more stream data");
                }
            }
            catch (Exception ex)
            {
                throw new IOException("Expecting more stream data while reading 'Content Size' field of frame descriptor", ex);
            }
        }
        if (descriptor.flags.DictionaryIdPresent)
        {
            // Frames that use a dictionary are rejected outright.
            throw new IOException("Unsupported the 'Dictionary ID' flag of LZ4 frame descriptor");
        }
        int headerChecksum = StreamHelpers.ReadUnsignedByte(this.input);
        if (headerChecksum == -1)
        {
            throw new IOException("Expecting more stream data while reading 'HC' field of frame descriptor");
        }
        // The header checksum is taken over FLG, BD and the optional content size using the
        // content hasher, which is reset afterwards so content hashing starts clean.
        this.contentChecksum = new XxHash32(0);
        this.contentChecksum.UpdateByte(flags);
        this.contentChecksum.UpdateByte(blockDescriptor);
        this.contentChecksum.Update(contentSize, 0, contentSize == null ? 0 : contentSize.Length);
        // Keeps bits 8 to 15 of the 32-bit hash, the single byte the frame stores.
        int expected = (int)(this.contentChecksum.Finish() >> 8 & 255L);
        this.contentChecksum.Reset();
        descriptor.headerChecksum = headerChecksum;
        if (headerChecksum != expected)
        {
            throw new IOException("Detected the checksum of LZ4 frame header mismatch");
        }
    }
    private void ReadNextBlock()
    {
        // Block header: 4 little-endian bytes whose top bit marks a stored block and whose lower
        // 31 bits give its size; size 0 is the frame's end mark.
        long header = StreamHelpers.ReadLittleEndianLong(this.input, 4);
        int blockSize = (int)(header & ~UncompressedBlockFlag);
        if (blockSize == 0)
        {
            this.VerifyContentChecksum();
            this.frameEnded = true;
            return;
        }
        // Before each block, history is cut to its last 64 KiB, the farthest a two-byte offset can
        // reach, which leaves room for the new block's output.
        if (this.historyLength > 65536)
        {
            ArrayCopier.O(this.history, this.historyLength - 65536, this.history, 0, 65536);
            this.historyLength = 65536;
        }
        // Bounds this block's reads to blockSize bytes so decoding cannot run into the next block
        // header.
        DataBlockStream block = new DataBlockStream(this.input, blockSize, this.singleByte);
        if (this.frame.descriptor.flags.BlockChecksum)
        {
            if (this.blockChecksum == null)
            {
                this.blockChecksum = new XxHash32(0);
            }
            // The block checksum hashes the bytes as stored in the stream, compressed or not,
            // rather than the decompressed output.
            block.SetChecksum(this.blockChecksum);
        }
        if ((header & UncompressedBlockFlag) == 0L)
        {
            this.blockStream = new Lz4BlockInputStream(block, this.singleByte, this.history, this.historyLength);
        }
        else
        {
            this.blockStream = block;
        }
    }
    private void VerifyContentChecksum()
    {
        if (this.frame.descriptor.flags.ContentChecksum)
        {
            // The stored value follows the end mark. Both values are non-negative longs below
            // 2^32, so they compare directly.
            long stored = StreamHelpers.ReadLittleEndianLong(this.input, 4);
            long computed = this.contentChecksum.Finish();
            if (stored != computed)
            {
                throw new IOException("Detected the checksum of the frame content mismatch");
            }
        }
        this.contentChecksum.Reset();
    }
    private void VerifyBlockChecksum()
    {
        if (this.frame.descriptor.flags.BlockChecksum)
        {
            long stored = StreamHelpers.ReadLittleEndianLong(this.input, 4);
            long computed = this.blockChecksum.Finish();
            if (stored != computed)
            {
                throw new IOException("Detected the checksum of the data block mismatch");
            }
            // Reached only after a successful compare; a mismatch has already thrown.
            this.blockChecksum.Reset();
        }
    }
    private void SkipSkippableFrames()
    {
        // Loops while the magic looks skippable: the first byte shares a set bit with the
        // skippable pattern's first byte, and the other three bytes match exactly. Each such frame
        // gives a 4-byte little-endian size, its payload is discarded, and the next magic is read.
        while ((this.frame.magic[0] & SkippableFrameMagic[0]) != 0 && this.frame.magic[1] == SkippableFrameMagic[1] && this.frame.magic[2] == SkippableFrameMagic[2] && this.frame.magic[3] == SkippableFrameMagic[3])
        {
            int frameSize = (int)StreamHelpers.ReadLittleEndianLong(this.input, 4);
            int skipped = StreamHelpers.SkipBytes(this.input, frameSize);
            if (skipped != frameSize)
            {
                throw new IOException("Expecting more stream data while skipping skippable frame");
            }
            int read = StreamHelpers.ReadFully(this.input, this.frame.magic, 0, 4);
            if (read != 4)
            {
                throw new IOException("Expecting more stream data while reading frame magic number");
            }
        }
    }
    private void AppendHistory(byte[] buffer, int offset, int count)
    {
        // Keeps appended output within 128 KiB of history space; the trim in ReadNextBlock leaves
        // at most 64 KiB before each block.
        if (count > 65536 || this.historyLength + count > 131072)
        {
            throw new IOException("Detected the block length was larger then the LZ4 WINDOWS SIZE");
        }
        ArrayCopier.O(buffer, offset, this.history, this.historyLength, count);
        this.historyLength += count;
    }

    /// <summary>
    /// Top bit of the 32-bit block header.
    /// </summary>
    private static long UncompressedBlockFlag = 2147483648L;
    private static byte[] FrameMagic = new byte[]{4, 34, 77, 24};
    private static byte[] SkippableFrameMagic = new byte[]{80, 42, 77, 24};
    private static int[] BlockMaxSizes = new int[]{65536, 65536, 65536, 65536, 65536, 262144, 1048576, 4194304};

    /// <summary>
    /// Holds the last magic read and the parsed descriptor; concatenated frames reuse it, each
    /// header overwriting the previous values.
    /// </summary>
    public sealed class FrameState
    {
        public byte[] magic = new byte[4];
        public FrameDescriptor descriptor = new FrameDescriptor();
        public FrameState()
        {
        }

        public sealed class FrameDescriptor
        {
            public byte version;
            public int blockMaxSize;
            public int headerChecksum;
            public FrameFlags flags = new FrameFlags();
            public byte[] contentSizeBuffer = new byte[8];
            public byte[] scratch = new byte[4];
            public FrameDescriptor()
            {
            }

            public sealed class FrameFlags
            {
                public bool BlockIndependent;
                public bool BlockChecksum;
                public bool ContentSizePresent;
                public bool ContentChecksum;
                public bool Reserved;
                public bool DictionaryIdPresent;
                public FrameFlags()
                {
                }
            }
        }
    }

    /// <summary>
    /// Exposes exactly length bytes of the underlying stream and reports -1 after that, optionally
    /// feeding everything read into a checksum. Available reports the unread remainder, which the
    /// block decoder uses to detect its last sequence.
    /// </summary>
    public sealed class DataBlockStream : ReadableStream
    {
        private readonly byte[] singleByte;
        private readonly ReadableStream input;
        private readonly int length;
        private int position;
        private XxHash32 checksum;
        public DataBlockStream(ReadableStream input, int length, byte[] singleByte)
        {
            this.input = input;
            this.length = length;
            this.singleByte = singleByte;
            this.position = 0;
        }
        public void SetChecksum(XxHash32 checksum)
        {
            this.checksum = checksum;
        }
        public override int ReadByte()
        {
            if (this.Read(this.singleByte, 0, 1) == -1)
            {
                return -1;
            }
            return this.singleByte[0] & 255;
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            int remaining = this.length - this.position;
            if (remaining <= 0)
            {
                return -1;
            }
            // Clamps so a read never crosses into the bytes after this block.
            count = Math.Min(count, remaining);
            int read = this.input.Read(buffer, offset, count);
            // Bytes are counted and hashed only when the underlying read returned data.
            if (read != -1)
            {
                this.position += read;
                if (this.checksum != null)
                {
                    this.checksum.Update(buffer, offset, read);
                }
            }
            return read;
        }
        public override int Available()
        {
            return Math.Max(this.length - this.position, 0);
        }
    }
}

internal class StreamHelpers
{
    internal static int ReadUnsignedByte(ReadableStream stream)
    {
        // A null stream is treated like the end of the stream.
        if (stream == null)
        {
            return -1;
        }
        int value = stream.ReadByte();
        if (value == -1)
        {
            return -1;
        }
        return value & 255;
    }
    /// <summary>
    /// Loops until count bytes arrive or the stream reports -1, then returns the total; callers
    /// compare it with count to detect truncation. An invalid range throws before anything is read.
    /// </summary>
    internal static int ReadFully(ReadableStream stream, byte[] buffer, int offset, int count)
    {
        if (count < 0 || offset < 0 || count + offset > buffer.Length)
        {
            throw new Exception();
        }
        int total = 0;
        while (total != count)
        {
            int read = stream.Read(buffer, offset + total, count - total);
            if (read == -1)
            {
                break;
            }
            total += read;
        }
        return total;
    }
    /// <summary>
    /// Discards up to count bytes through a 2 KiB scratch buffer and returns how many were actually
    /// skipped; an IOException while reading is replaced by one with a fixed message.
    /// </summary>
    internal static int SkipBytes(ReadableStream stream, int count)
    {
        int remaining = count;
        byte[] scratch = new byte[2048];
        try
        {
            while (remaining > 0)
            {
                int read = stream.Read(scratch, 0, Math.Min(2048, remaining));
                if (read == -1)
                {
                    break;
                }
                remaining -= read;
            }
        }
        catch (IOException)
        {
            throw new IOException("Expecting more stream data while skipping bytes");
        }
        return count - remaining;
    }
    /// <summary>
    /// Assembles count bytes, least significant first. Example: bytes 0x10, 0x27 with count 2 give
    /// 0x2710 = 10000. Running out of data throws instead of returning a partial value.
    /// </summary>
    internal static long ReadLittleEndianLong(ReadableStream stream, int count)
    {
        long result = 0L;
        for (int i = 0; i < count; i++)
        {
            long value = stream.ReadByte();
            if (value == -1L)
            {
                throw new IOException("Expecting more data for long value");
            }
            result |= value << i * 8;
        }
        return result;
    }
    internal static bool ArraysEqual(byte[] first, byte[] second)
    {
        // The same reference, including both null, counts as equal.
        if (first == second)
        {
            return true;
        }
        if (first == null || second == null)
        {
            return false;
        }
        int length = first.Length;
        if (second.Length != length)
        {
            return false;
        }
        for (int i = 0; i < length; i++)
        {
            if (first[i] != second[i])
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Sets array[fromIndex..toIndex), end exclusive, after the range checks.
    /// </summary>
    internal static void Fill(byte[] array, int fromIndex, int toIndex, byte value)
    {
        if (fromIndex > toIndex)
        {
            throw new ArgumentException("fromIndex(" + fromIndex + ") > toIndex(" + toIndex + ")");
        }
        if (fromIndex < 0)
        {
            throw new Exception("ArrayIndexOutOfBoundsException(" + fromIndex + ")");
        }
        if (toIndex > array.Length)
        {
            throw new Exception("ArrayIndexOutOfBoundsException(" + toIndex + ")");
        }
        for (int i = fromIndex; i < toIndex; i++)
        {
            array[i] = value;
        }
    }
}

/// <summary>
/// Incremental 32-bit hash that consumes data in 16-byte stripes across four accumulators,
/// buffering any leftover under 16 bytes until more arrives. Finish reads the state without
/// changing it, so callers call Reset to start over.
/// </summary>
internal class XxHash32
{
    private readonly int seed;
    /// <summary>
    /// Bytes hashed since construction or Reset; it selects the Finish branch and is mixed into the
    /// result.
    /// </summary>
    private int totalLength;
    /// <summary>
    /// Bytes waiting in buffer, always below 16 between calls.
    /// </summary>
    private int bufferedLength;
    private readonly byte[] singleByte = new byte[1];
    private readonly byte[] buffer = new byte[16];
    private readonly int[] accumulators = new int[4];
    public XxHash32(int seed)
    {
        this.seed = seed;
        this.InitAccumulators();
    }
    public void Reset()
    {
        this.InitAccumulators();
        this.totalLength = 0;
        this.bufferedLength = 0;
    }
    public void UpdateByte(int value)
    {
        this.singleByte[0] = (byte)(value & 255);
        this.Update(this.singleByte, 0, 1);
    }
    public void Update(byte[] data, int offset, int count)
    {
        // Zero or negative counts change nothing, so the header-checksum call that passes a null
        // array with count 0 is accepted.
        if (count <= 0)
        {
            return;
        }
        this.totalLength += count;
        int end = offset + count;
        // Too little for a full stripe, so the bytes are only buffered.
        if (this.bufferedLength + count < 16)
        {
            ArrayCopier.O(data, offset, this.buffer, this.bufferedLength, count);
            this.bufferedLength += count;
            return;
        }
        // Completes the partial stripe first. Example: with 10 buffered and 20 new, 6 complete the
        // stripe and the remaining 14, under 16, are buffered.
        if (this.bufferedLength > 0)
        {
            int fill = 16 - this.bufferedLength;
            ArrayCopier.O(data, offset, this.buffer, this.bufferedLength, fill);
            this.ProcessStripe(this.buffer, 0);
            offset += fill;
        }
        int limit = end - 16;
        while (offset <= limit)
        {
            this.ProcessStripe(data, offset);
            offset += 16;
        }
        // Reached only with a new remainder; when input ends on a stripe boundary, ProcessStripe
        // has already set bufferedLength to 0.
        if (offset < end)
        {
            this.bufferedLength = end - offset;
            ArrayCopier.O(data, offset, this.buffer, 0, this.bufferedLength);
        }
    }
    public long Finish()
    {
        int hash;
        if (this.totalLength >= 16)
        {
            // For 16 or more bytes, the four accumulators merge with different rotations; shorter
            // inputs never processed a stripe and start from the seed-based third accumulator
            // instead.
            hash = RotateLeft(this.accumulators[0], 1) + RotateLeft(this.accumulators[1], 7) + RotateLeft(this.accumulators[2], 12) + RotateLeft(this.accumulators[3], 18) + this.totalLength;
        }
        else
        {
            hash = this.accumulators[2] + 374761393 + this.totalLength;
        }
        int index = 0;
        // Remaining buffered bytes are mixed four at a time, then one at a time.
        int limit = this.bufferedLength - 4;
        while (index <= limit)
        {
            hash = RotateLeft(hash + this.ReadInt32(this.buffer, index) * -1028477379, 17) * 668265263;
            index += 4;
        }
        while (index < this.bufferedLength)
        {
            hash = RotateLeft(hash + (this.buffer[index++] & 255) * 374761393, 11) * -1640531535;
        }
        // The final shifts and multiplies spread every input bit across the result.
        hash ^= (int)((uint)hash >> 15);
        hash *= -2048144777;
        hash ^= (int)((uint)hash >> 13);
        hash *= -1028477379;
        hash ^= (int)((uint)hash >> 16);
        // Returned as an unsigned value in a long so it compares equal to checksums read with
        // ReadLittleEndianLong.
        return hash & 4294967295L;
    }
    private int ReadInt32(byte[] data, int offset)
    {
        long value = 0L;
        for (int i = 0; i < 4; i++)
        {
            value |= (data[offset + i] & 255L) << 8 * i;
        }
        return (int)(value & 4294967295L);
    }
    /// <summary>
    /// Seed-derived starting values, which Reset restores.
    /// </summary>
    private void InitAccumulators()
    {
        this.accumulators[0] = this.seed + -1640531535 + -2048144777;
        this.accumulators[1] = this.seed + -2048144777;
        this.accumulators[2] = this.seed;
        this.accumulators[3] = this.seed - -1640531535;
    }
    /// <summary>
    /// Mixes one 16-byte stripe, four bytes per accumulator, and marks the buffer empty, which
    /// matters when the stripe came from buffer.
    /// </summary>
    private void ProcessStripe(byte[] data, int offset)
    {
        int first = this.accumulators[0];
        int second = this.accumulators[1];
        int third = this.accumulators[2];
        int fourth = this.accumulators[3];
        first = RotateLeft(first + this.ReadInt32(data, offset) * -2048144777, 13) * -1640531535;
        second = RotateLeft(second + this.ReadInt32(data, offset + 4) * -2048144777, 13) * -1640531535;
        third = RotateLeft(third + this.ReadInt32(data, offset + 8) * -2048144777, 13) * -1640531535;
        fourth = RotateLeft(fourth + this.ReadInt32(data, offset + 12) * -2048144777, 13) * -1640531535;
        this.accumulators[0] = first;
        this.accumulators[1] = second;
        this.accumulators[2] = third;
        this.accumulators[3] = fourth;
        this.bufferedLength = 0;
    }
    /// <summary>
    /// Callers pass distances from 1 to 18, so both shifts stay within the 32-bit range.
    /// </summary>
    private int RotateLeft(int value, int distance)
    {
        return (value << distance) | (int)((uint)value >> (32 - distance));
    }
}
}

/*
 * Parses the header database of a 7z archive into folders, file entries and pack streams that
 * ArchiveExtractor then decodes. ReadDatabase first checks the fixed 32-byte start header and
 * loads the next header into an in-memory buffer. If that header is packed, it is decoded and the
 * decoded bytes replace the buffer before streams info and files info are read. Every Read helper
 * pulls bytes through ReadByte, which serves the buffer until it is used up and then falls back to
 * the stream, so the order of reads must match the byte layout exactly. DecodeFolder and
 * ResolveFolderPasswords are static and are also used during extraction.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace Compression
{
    internal sealed class ArchiveReader
    {
        /// <summary>
        /// Compared byte by byte with the first six bytes of the stream; any mismatch rejects the
        /// input.
        /// </summary>
        private static byte[] signature = new byte[] { (byte)'7', (byte)'z', (byte)0xBC, (byte)0xAF, (byte)0x27, (byte)0x1C };
        private byte majorVersion;
        private byte minorVersion;
        private InputStream stream = null;
        /// <summary>
        /// Header bytes under parse: bufferPos is the next byte, bufferEnd the count of valid
        /// bytes. ReadByte nulls buffer once bufferPos reaches either limit, which sends later
        /// reads to the stream.
        /// </summary>
        private byte[] buffer = null;
        private int bufferPos = 0;
        private int bufferEnd = 0;
        private string password = null;

        /// <summary>
        /// Filled by ReadDatabase; ArchiveExtractor reads these lists directly.
        /// </summary>
        public FolderList folders = new FolderList();
        public FileEntryList fileEntries = new FileEntryList();
        public PackStreamList packStreams = new PackStreamList();


        /// <summary>
        /// True when the first ID after the start header is not 1, so the header was decoded from
        /// packed data first.
        /// </summary>
        public bool hasEncodedHeader = false;

        /// <summary>
        /// Copies the decoded header folder's CRC flag; set to false when the header is not packed.
        /// </summary>
        public bool unpackCrcDefined = false;

        public ArchiveReader(InputStream str, string password)
        {
            this.password = password;
            stream = str;
        }
        //关闭文件
        public void CloseStream()
        {
            try
            {
                // An IOException from closing is rewrapped as EdiException, the error type used
                // throughout this code.
                stream.Close();
            }
            catch (IOException ex)
            {
                throw new EdiException(ex);
            }
        }
        public void SetStream(InputStream fis)
        {
            // Only replaces the stream; an active header buffer is still read first.
            stream = fis;
        }
        //解压Folder
        public static void DecodeFolder(Folder folderInfo, PackStreamList inStreamInfo, string password, InputStream str, ICoderOutput Out)
        {
            // Each call uses a fresh FolderCoder. The password, reset, decode and finish steps run
            // in this order, and Finish is reached only if Decode returns normally.
            FolderCoder decoderStream = new FolderCoder();
            decoderStream.SetPassword(password);
            decoderStream.ResetState();
            decoderStream.Decode(folderInfo, inStreamInfo, str, Out);
            decoderStream.Finish();
        }
        //设置解压器
        public static void ResolveFolderPasswords(Folder folderInfo, int numFolder, IArchiveCallback extractCallback, bool testModeBln, string password)
        {
            // Rebuilds Coders from CoderInfos in the same order, so this must run before
            // DecodeFolder.
            folderInfo.Coders.Clear();
            for (int i = 0; i < folderInfo.CoderInfos.Count(); i++)
            {
                CoderInfo info = folderInfo.CoderInfos.Get(i);
                // A null result means the method is not supported and raises code 250, naming the
                // method.
                CoderBase method = CoderBase.CreateCoder(info, false);
                if (method == null)
                {
                    throw new EdiException(250, "Unsupported method: " + info.MethodName);
                }
                // Only coders that report SupportsProperties need a password. In test mode the
                // password argument is used; otherwise the callback's GetPassword for this folder
                // is used when a callback exists.
                if (method.SupportsProperties())
                {
                    string folderPassword = password;
                    if (testModeBln == false && extractCallback != null)
                    {
                        folderPassword = extractCallback.GetPassword(numFolder);
                    }
                    // A null or empty password for a coder that needs one stops with code 105.
                    if (folderPassword != null && folderPassword.Length > 0)
                    {
                        method.SetFilePath(folderPassword);
                        // AesCoder first tries a key cached by the callback under this password.
                        // Without one, it calls GetStreamCount and caches ValidateOutputSizes
                        // under the password, so later folders with the same password reuse it.
                        if (method is AesCoder)
                        {
                            AesCoder aesMethod = (AesCoder)method;

                            byte[] encData = null;
                            if (testModeBln == false && extractCallback != null)
                            {
                                encData = extractCallback.GetCachedKey(folderPassword);
                            }
                            if (encData != null && encData.Length > 0)
                            {
                                aesMethod.SetKey(encData);
                            }
                            else
                            {
                                try
                                {
                                    aesMethod.GetStreamCount();
                                }
                                catch (CryptographicException ex)
                                {
                                    // Crypto failures surface as EdiException like every other
                                    // error here.
                                    throw new EdiException(ex);
                                }
                                if (testModeBln == false && extractCallback != null)
                                {
                                    extractCallback.CacheKey(folderPassword, aesMethod.ValidateOutputSizes());
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new EdiException(105, "A password is required, but was not supplied.");
                    }
                }
                folderInfo.Coders.Add(method);
            }
        }
        /// <summary>
        /// Returns the CRC-32 of length bytes from offset, cast to a signed int so it compares
        /// directly with values from ReadUInt32.
        /// </summary>
        private static int ComputeCrc(byte[] data, int offset, int length)
        {
            Crc32 DigestCalculator = new Crc32();
            DigestCalculator.Compute(data, (uint)offset, (uint)length);
            int d = (int)DigestCalculator.GetValue();
            return d;
        }
        private static int ComputeCrc(byte[] data)
        {
            int x = ComputeCrc(data, 0, data.Length);
            return x;
        }
        //读取7Z压缩包内必要信息
        private void ReadSignatureHeader()
        {
            // The start header is always 32 bytes. It holds six signature bytes, major and minor
            // version, a CRC of the remaining 20 bytes, and then the next header's offset, size
            // and CRC.
            byte[] bt0 = new byte[32];
            int re0 = ReadBytes(bt0, 0, 32);
            if (re0 != 32)
            {
                throw new EdiException("Stream length is too short");
            }

            int ix;
            for (ix = 0; ix < signature.Length; ix++)
            {
                if (bt0[ix] != signature[ix])
                {
                    throw new EdiException("Invalid signature");
                }
            }
            // ix is 6 here because the loop ended at signature.Length.
            majorVersion = bt0[ix];

            ix++;
            minorVersion = bt0[ix];
            ix++;
            // Little-endian fields: start-header CRC at 8, next-header offset at 12, size at 20,
            // next-header CRC at 28.
            int nextHeaderCRC = ReadUInt32(bt0, ix);
            ix += 4;
            long nextHeaderOffset = ReadUInt64(bt0, ix);
            ix += 8;
            long nextHeaderSize = ReadUInt64(bt0, ix);
            ix += 8;
            int nextHeaderCRC1 = ReadUInt32(bt0, ix);
            ix += 4;
            // When all four values are zero, the next header's location is recovered by scanning
            // the tail of the stream instead of trusting the start header.
            if (nextHeaderOffset == 0 && nextHeaderSize == 0 && nextHeaderCRC == 0 && nextHeaderCRC1 == 0)
            {
                try
                {
                    // endPos counts bytes from position 32 to the end, and the window is capped at
                    // 500. For example, a 300-byte stream gives endPos 268, so the scan covers
                    // bytes 32 to 299.
                    long endPos = stream.GetLength() - stream.GetPosition();
                    int scaleLng = 500;
                    if (endPos < scaleLng)
                    {
                        scaleLng = (int)endPos;
                    }
                    byte[] bt = new byte[scaleLng];
                    stream.Seek(stream.GetLength() - scaleLng);
                    stream.Read(bt, 0, scaleLng);
                    int i = 0;
                    // Scans backwards from the second-to-last byte, so i stops at the last place
                    // where either two-byte marker pair starts.
                    for (i = scaleLng - 2; i >= 0; i--)
                    {
                        if ((bt[i] == 0x17 && bt[i + 1] == 0x06) || (bt[i] == 0x01 && bt[i + 1] == 0x04))
                        {
                            break;
                        }
                    }
                    // With no marker, a stream of exactly 32 bytes is accepted as holding nothing
                    // more, and ReadDatabase then finds zero remaining bytes.
                    if (i < 0)
                    {
                        if (stream.GetLength() == 32)
                        {
                            return;
                        }
                        ThrowFormatInvalid("Cannot find next header.");
                    }
                    // The header is taken to run from the marker to the end of the stream. Window
                    // 500 with the marker at 450 gives size 50 and offset endPos minus 50, counted
                    // from byte 32. Its CRC is computed from these same bytes, so the CRC check
                    // below compares matching data.
                    nextHeaderSize = scaleLng - i;
                    nextHeaderOffset = endPos - nextHeaderSize;
                    nextHeaderCRC1 = ComputeCrc(bt, i, (int)nextHeaderSize);
                }
                catch (IOException ex)
                {
                    throw new EdiException(ex);
                }
            }
            else
            {

                // The start-header CRC covers bytes 12 to 31: next-header offset, size and CRC.
                int calcCRC = ComputeCrc(bt0, 12, 20);

                if (calcCRC != nextHeaderCRC)
                {
                    ThrowFormatInvalid("Header invalid");
                }
            }


            try
            {
                // Next-header offsets are relative to the end of the 32-byte start header.
                stream.Seek(bt0.Length + (long)nextHeaderOffset);
            }
            catch (IOException ex) { throw new EdiException(ex); }

            // The whole next header is read into one byte array, so its size must fit in an int.
            if (nextHeaderSize > int.MaxValue)
            {
                throw new EdiException("The header size is:" + nextHeaderSize + ",This version does not support huge array.");
            }
            byte[] bt1 = new byte[(int)nextHeaderSize];
            ReadBytes(bt1, 0, (int)nextHeaderSize);

            int calcCRC1 = ComputeCrc(bt1);

            if (calcCRC1 != nextHeaderCRC1)
            {
                ThrowFormatInvalid("Next header invalid");
            }
            // From here on, ReadByte serves header bytes from this buffer.
            this.SetBuffer(bt1, (int)nextHeaderSize);

        }
        private void SetBuffer(byte[] data, int dataSize)
        {
            bufferPos = 0;
            bufferEnd = dataSize;
            buffer = data;
        }
        public void ReadDatabase()
        {
            // Parses top-level sections after the start header is buffered. A first ID other than
            // 1 marks a packed header; it is decoded, its bytes become the buffer, and two IDs are
            // then read from it before the section checks. In the other case one ID follows the 1.
            // The sections checked are, in order: 2 archive properties, 3 additional streams, 4
            // main streams info and 5 files info; ID 0 ends parsing.
            ReadSignatureHeader();

            // No bytes after the start header, as in the exactly-32-byte case, leaves every list
            // empty.
            if (RemainingHeaderBytes() == 0)
            {
                return;
            }

            int a = ReadId();

            // An ID that reads as -1 also ends parsing with empty lists.
            if (a == -1)
            {
                return;
            }

            // Shared by every section reader, so ReadExternal can switch the buffer to an indexed
            // block.
            ExternalDataSource dataVector = new ExternalDataSource();

            if (a != 1)
            {
                hasEncodedHeader = true;
                // Base 32 places the packed header's data offset after the start header.
                this.ReadAndDecodePackedStreams(32, 0, dataVector);
                a = ReadId();
            }
            else
            {
                hasEncodedHeader = false;
                unpackCrcDefined = false;
            }
            a = ReadId();
            if (a == 2)
            {
                SkipArchiveProperties();
                a = ReadId();
            }
            if (a == 3)
            {
                this.ReadAndDecodePackedStreams(0, 0, dataVector);
                a = ReadId();
            }

            UInt64List unpackSizes = new UInt64List();
            BoolVector digestsDefined = new BoolVector();
            ObjectList2 digests = new ObjectList2();

            UInt64List packSizes = new UInt64List();
            BoolVector packCRCsDefined = new BoolVector();
            ObjectList2 packCRCs = new ObjectList2();
            ObjectList2 numUnpackStreamsInFolders = new ObjectList2();

            if (a == 4)
            {
                this.ReadStreamsInfo(dataVector, 0, packSizes, packCRCsDefined, packCRCs, folders, numUnpackStreamsInFolders, unpackSizes, digestsDefined, digests);

                // Pack streams lie back to back from byte 32; for example, sizes 100 and 40 give
                // offsets 32 and 132.
                long pos = 32;
                for (int i = 0; i < packSizes.Count(); i++)
                {
                    PackStream dataRef = new PackStream();
                    dataRef.Offset = pos;
                    dataRef.Size = packSizes.Get(i);
                    dataRef.Crc = packCRCs.GetInt(i);
                    pos += dataRef.Size;
                    packStreams.Add(dataRef);
                }

                // o walks packStreams in order, and each folder takes the next
                // PackedStreams.Count() entries. For example, folders with 2 and 1 packed streams
                // take entries 0–1 and 2.
                int o = 0;
                for (int i = 0; i < folders.Count(); i++)
                {
                    Folder folderInfo = folders.Get(i);
                    folderInfo.NumUnpackStreams = numUnpackStreamsInFolders.GetInt(i);
                    folderInfo.PackStreams = new PackStreamList();
                    for (int j = 0; j < folderInfo.PackedStreams.Count(); j++)
                    {
                        folderInfo.PackStreams.Add(packStreams.Get(o + j));
                    }
                    o += folderInfo.PackedStreams.Count();
                }

                a = ReadId();
            }

            ObjectList2 propIds = new ObjectList2();
            // ID 0 here means there is no files section: folders are known but fileEntries stays
            // empty.
            if (a == 0)
            {
                return;
            }
            if (a != 5)
            {
                this.ThrowFormatInvalid();
            }
            // propIds only records which property IDs appeared; ReadFilesInfo adds 9 and each
            // known file property it reads.
            if (packSizes.IsEmpty() == false)
            {
                propIds.Add(6);
            }
            if (digests.IsEmpty() == false)
            {
                propIds.Add(10);
            }
            this.ReadFilesInfo(fileEntries, propIds, unpackSizes, digests, digestsDefined, dataVector);

            int fileIndex = 0;
            // Assigns files to folders in order: each folder claims the next NumUnpackStreams
            // files that have a stream. Empty-stream files passed on the way get only Index and
            // FolderCrcDefined. For example, folder streams 2 with files [stream, empty, stream]
            // put files 0 and 2 in folder 0.
            for (int i = 0; i < folders.Count() && fileIndex < fileEntries.Count(); i++)
            {
                Folder folderInfo = folders.Get(i);
                int streamIndex = 0;
                while (streamIndex < folderInfo.NumUnpackStreams && fileIndex < fileEntries.Count())
                {
                    CodingRequest file = fileEntries.Get(fileIndex);
                    file.Index = fileIndex;
                    file.FolderCrcDefined = folderInfo.IsUnpackCrcDefined();
                    if (file.HasStream())
                    {
                        folderInfo.FileIndices.Add(fileIndex);
                        streamIndex++;
                    }
                    fileIndex++;
                }
            }
        }

        private void SkipArchiveProperties()
        {
            // Consumes property IDs until 0, calling SkipData after each one.
            while (true)
            {
                if (ReadId() == 0)
                {
                    break;
                }
                SkipData();
            }
        }
        private void ReadExternal(ExternalDataSource dataVector)
        {
            // A nonzero flag byte is followed by an index into dataVector. That block replaces the
            // header buffer, so the reads that follow come from it; index 0 and indexes past the
            // end are rejected.
            int external = this.ReadByte();

            if (external != 0)
            {
                int index = ReadNumberAsInt();
                if (index <= 0 || index >= dataVector.Count())
                {
                    ThrowFormatInvalid("Read External part data error");
                }
                SetBuffer(dataVector.GetData(index), dataVector.GetData(index).Length);
            }
        }
        private void ReadFilesInfo(FileEntryList files, ObjectList2 propIds, UInt64List unpackSizes, ObjectList2 digests, BoolVector digestsDefined, ExternalDataSource dataVector)
        {
            // Builds numFiles blank entries, then reads tagged properties until ID 0, each tag
            // followed by its byte size. Known tags fill names, attributes, the stream/empty/anti
            // vectors and times. Tag 25 must be zero padding, and unknown tags are skipped by
            // size. Finally, sizes, CRCs and the directory flag are assigned per file.
            files.Clear();
            int numFiles = ReadNumberAsInt();
            // Each file either has an unpack size or needs at least one header bit. For example, 3
            // sizes and 10 remaining bytes allow at most 83 files, which bounds the allocation
            // loop below.
            if (numFiles < 0 || numFiles > unpackSizes.Count() + RemainingHeaderBytes() * 8)
            {
                ThrowFormatInvalid("File count out of range");
            }
            for (int i = 0; i < numFiles; i++)
            {
                CodingRequest file = new CodingRequest();
                files.Add(file);
            }
            propIds.Add(9);

            BoolVector emptyStreamVector = new BoolVector();
            // Default is that every file has a stream, unless tag 14 says otherwise.
            FillBoolVector(emptyStreamVector, numFiles, false);
            BoolVector emptyFileVector = new BoolVector();
            BoolVector antiFileVector = new BoolVector();
            int numEmptyStreams = 0;

            while (true)
            {
                int type;
                type = ReadId();
                if (type == 0)
                {
                    break;
                }

                long size = ReadNumber();

                bool addPropIdToList = true;
                bool isKnownType = true;

                // IDs above 0x40000000 are treated as unknown and skipped by their size.
                if (type > 0x40000000)
                {
                    isKnownType = false;
                }
                else
                {
                    switch (type)
                    {
                        case 17:
                            {
                                // ReadExternal may first redirect reads to an external block; each
                                // name is read up to its zero terminator.
                                ReadExternal(dataVector);
                                for (int i = 0; i < files.Count(); i++)
                                {
                                    files.Get(i).Name = ReadName();
                                }
                                break;
                            }

                        case 21:
                            {
                                BoolVector attributesDefined = new BoolVector();
                                // The defined vector comes before the external flag; only files
                                // marked as defined consume four attribute bytes.
                                ReadOptionalBoolVector(files.Count(), attributesDefined);
                                ReadExternal(dataVector);
                                for (int i = 0; i < numFiles; i++)
                                {
                                    CodingRequest file = files.Get(i);
                                    file.AttributesDefined = attributesDefined.Get(i);
                                    if (file.AttributesDefined)
                                    {
                                        file.Attributes = ReadUInt32();
                                    }
                                }
                                break;
                            }

                        case 14:
                            {
                                // Counting set bits gives numEmptyStreams, which sizes the vectors
                                // for tags 15 and 16, so those tags need tag 14 to come first.
                                ReadBoolVector(numFiles, emptyStreamVector);
                                for (int i = 0; i < emptyStreamVector.Count(); i++)
                                {
                                    if (emptyStreamVector.Get(i))
                                    {
                                        numEmptyStreams++;
                                    }
                                }
                                // Both default to false: an empty-stream entry is a directory
                                // unless tag 15 marks it as an empty file.
                                FillBoolVector(emptyFileVector, numEmptyStreams, false);
                                FillBoolVector(antiFileVector, numEmptyStreams, false);
                                break;
                            }

                        case 15:
                            {
                                ReadBoolVector(numEmptyStreams, emptyFileVector);
                                break;
                            }

                        case 16:
                            {
                                ReadBoolVector(numEmptyStreams, antiFileVector);
                                break;
                            }

                        case 24:
                            {
                                UInt64List startPositions = new UInt64List();
                                // Start positions use the same encoding as the time tags and are
                                // stored without conversion.
                                ReadTimes(dataVector, startPositions, numFiles);
                                for (int i = 0; i < numFiles; i++)
                                {
                                    CodingRequest file = files.Get(i);
                                    file.StartPosition = startPositions.Get(i);
                                }
                                break;
                            }

                        case 18:
                            {
                                UInt64List ctimes = new UInt64List();
                                ReadTimes(dataVector, ctimes, numFiles);
                                for (int i = 0; i < numFiles; i++)
                                {
                                    CodingRequest file = files.Get(i);
                                    // Raw 64-bit values go through CodingRequest.FromFileTime;
                                    // undefined entries arrive as 0.
                                    file.CreationTime = CodingRequest.FromFileTime(ctimes.Get(i));
                                }
                                break;
                            }

                        case 19:
                            {
                                UInt64List atimes = new UInt64List();
                                ReadTimes(dataVector, atimes, numFiles);
                                for (int i = 0; i < numFiles; i++)
                                {
                                    CodingRequest file = files.Get(i);
                                    file.LastAccessTime = CodingRequest.FromFileTime(atimes.Get(i));
                                }
                                break;
                            }
                        case 20:
                            {
                                UInt64List mtimes = new UInt64List();
                                ReadTimes(dataVector, mtimes, numFiles);
                                for (int i = 0; i < numFiles; i++)
                                {
                                    CodingRequest file = files.Get(i);
                                    file.LastWriteTime = CodingRequest.FromFileTime(mtimes.Get(i));

                                }
                                break;
                            }

                        case 25:
                            {
                                // Every padding byte must be zero, and this tag is not recorded in
                                // propIds.
                                for (long i = 0; i < size; i++)
                                {
                                    if (ReadByte() != 0)
                                    {
                                        ThrowFormatInvalid();
                                    }
                                }

                                addPropIdToList = false;
                                break;
                            }

                        default:
                            {
                                // Unlisted tags below the limit are also skipped by their declared
                                // size.
                                addPropIdToList = isKnownType = false;
                                break;
                            }
                    }
                }
                if (isKnownType)
                {
                    if (addPropIdToList)
                    {
                        propIds.Add(type);
                    }
                }
                else
                {
                    SkipBytes(size);
                }
            }

            // sizeIndex walks the sizes and digests of files that have streams, and emptyFileIndex
            // walks only empty-stream entries. For example, the empty-stream vector [false, true,
            // false] gives file 0 size 0, file 1 empty index 0, and file 2 size 1.
            int emptyFileIndex = 0; int sizeIndex = 0;
            for (int i = 0; i < numFiles; i++)
            {
                CodingRequest file = files.Get(i);
                bool hasStream = !emptyStreamVector.Get(i);
                if (hasStream)
                {
                    file.IsDirectory = false;
                    file.Size = unpackSizes.Get(sizeIndex);
                    file.Crc = digests.GetInt(sizeIndex);
                    file.CrcDefined = digestsDefined.Get(sizeIndex);
                    sizeIndex++;
                }
                else
                {
                    // An empty-stream entry is a directory exactly when its empty-file bit is
                    // clear.
                    file.IsDirectory = !emptyFileVector.Get(emptyFileIndex);
                    emptyFileIndex++;
                    file.Size = 0;
                    file.CrcDefined = false;
                }
            }
        }

        private void ThrowFormatInvalid()
        {
            throw new EdiException("Format invalid");
        }
        private void ThrowFormatInvalid(string info)
        {
            throw new EdiException("Format invalid:" + info);
        }
        private long ReadStreamsInfo(ExternalDataSource dataVector, long size, UInt64List packSizes,
            BoolVector packCRCsDefined, ObjectList2 packCRCs, FolderList codersInfo,
            ObjectList2 numUnpackStreamsInFolders, UInt64List unpackSizes, BoolVector digestsDefined, ObjectList2 digests)
        {
            // Dispatches sections until ID 0: 6 pack info, 7 folders and 8 substreams; any other
            // ID is rejected. Substreams info loops over the folders already read, so 7 must come
            // before 8. The return value is the pack info's data offset, or 0 if none appeared.
            long re = 0;
            while (true)
            {
                int nid = ReadId();
                if (nid > 0x40000000)
                {
                    ThrowFormatInvalid();
                }
                switch (nid)
                {
                    case 0:
                        {
                            return re;
                        }
                    case 6:
                        {
                            re = this.ReadPackInfo(size, packSizes, packCRCsDefined, packCRCs);
                            break;
                        }
                    case 7:
                        {
                            ReadUnpackInfo(dataVector, codersInfo);
                            break;
                        }
                    case 8:
                        {
                            ReadSubStreamsInfo(codersInfo, numUnpackStreamsInFolders, unpackSizes, digestsDefined, digests);
                            break;
                        }
                    default:
                        {
                            ThrowFormatInvalid();
                            break;
                        }
                }
            }
        }
        private void ReadSubStreamsInfo(FolderList codersInfo, ObjectList2 numUnpackStreamsInFolders, UInt64List unpackSizes, BoolVector digestsDefined, ObjectList2 digests)
        {
            // Splits each folder's output into per-file streams. ID 13 gives stream counts per
            // folder (default 1 each), ID 9 gives sizes for all but the last stream, and ID 10
            // gives CRCs for streams no folder CRC covers.
            numUnpackStreamsInFolders.Clear();
            int type;
            while (true)
            {
                type = ReadId();
                if (type == 13)
                {
                    for (int i = 0; i < codersInfo.Count(); i++)
                    {
                        numUnpackStreamsInFolders.Add(ReadNumberAsInt());
                    }
                    continue;
                }
                // Stops at sizes (9), digests (10) or end (0), and type carries which one into the
                // steps below.
                if (type == 10 || type == 9 || type == 0)
                {
                    break;
                }

                SkipData();
            }
            if (numUnpackStreamsInFolders.IsEmpty())
            {
                for (int i = 0; i < codersInfo.Count(); i++)
                {
                    numUnpackStreamsInFolders.Add(1);
                }
            }
            // A folder of unpack size 1000 with 3 streams reads 300 and 200, then adds 1000 − 500
            // = 500 for the last stream. Folders with zero streams add nothing.
            for (int i = 0; i < numUnpackStreamsInFolders.Count(); i++)
            {
                int numsInFolder = numUnpackStreamsInFolders.GetInt(i);
                if (numsInFolder == 0)
                {
                    continue;
                }
                long sum = 0;
                for (int j = 1; j < numsInFolder; j++)
                {
                    if (type == 9)
                    {
                        long size = ReadNumber();
                        unpackSizes.Add(size);
                        sum += size;
                    }
                }
                unpackSizes.Add(codersInfo.Get(i).GetUnpackSize() - sum);
            }
            if (type == 9)
            {
                type = ReadId();
            }
            // A folder with one stream and its own CRC needs no digest here. For example, folders
            // with 1 stream (CRC defined) and 3 streams give numDigests 3 and numDigestsTotal 4.
            int numDigests = 0;
            int numDigestsTotal = 0;
            for (int i = 0; i < codersInfo.Count(); i++)
            {
                int numsInFolder = numUnpackStreamsInFolders.GetInt(i);
                if (!(numsInFolder == 1 && codersInfo.Get(i).UnpackCrcDefined))
                {
                    numDigests += numsInFolder;
                }
                numDigestsTotal += numsInFolder;
            }
            while (true)
            {
                if (type == 10)
                {
                    BoolVector digestsDefined2 = new BoolVector();
                    ObjectList2 digests2 = new ObjectList2();
                    ReadHashDigests(numDigests, digestsDefined2, digests2);
                    int digestIndex = 0;
                    for (int i = 0; i < codersInfo.Count(); i++)
                    {
                        int numsInFolder = numUnpackStreamsInFolders.GetInt(i);
                        Folder folder = codersInfo.Get(i);
                        // The folder CRC is reused for its single stream, so digests stay one
                        // entry per stream, in the same order as unpackSizes.
                        if (numsInFolder == 1 && folder.UnpackCrcDefined)
                        {
                            digestsDefined.Add(true);
                            digests.Add(folder.UnpackCrc);
                        }
                        else
                        {
                            for (int j = 0; j < numsInFolder; j++)
                            {
                                digestsDefined.Add(digestsDefined2.Get(digestIndex));
                                digests.Add(digests2.GetInt(digestIndex));
                                digestIndex++;
                            }
                        }
                    }
                }
                else if (type == 0)
                {
                    // Without digests, every stream gets an undefined CRC of 0 so lookups by
                    // stream index in ReadFilesInfo still find an entry.
                    if (digestsDefined.IsEmpty())
                    {
                        FillBoolVector(digestsDefined, numDigestsTotal, false);
                        digests.Clear();
                        for (int i = 0; i < numDigestsTotal; i++)
                        {
                            digests.Add(0);
                        }
                    }
                    break;
                }
                else
                {
                    SkipData();
                }
                type = ReadId();
            }
        }
        private long ReadPackInfo(long size, UInt64List packSizes, BoolVector packCRCsDefined, ObjectList2 packCRCs)
        {
            int type;
            // The offset is counted from the pack data base the caller supplies;
            // ReadAndDecodePackedStreams adds it to its own base.
            long dataOffset = ReadNumber();
            int numPackStreams = ReadNumberAsInt();
            // Sizes come under tag 9, one per pack stream.
            WaitAttribute(9);
            packSizes.Clear();
            for (int i = 0; i < numPackStreams; i++)
            {
                packSizes.Add(this.ReadNumber());
            }
            while (true)
            {
                type = ReadId();
                if (type == 0)
                {
                    break;
                }
                if (type == 10)
                {
                    ReadHashDigests(numPackStreams, packCRCsDefined, packCRCs);
                    continue;
                }

                SkipData();
            }
            // Missing CRCs become undefined zeros, so packCRCs always holds one entry per pack
            // stream.
            if (packCRCsDefined.IsEmpty())
            {
                FillBoolVector(packCRCsDefined, numPackStreams, false);
                packCRCs.Clear();
                for (int i = 0; i < numPackStreams; i++)
                {
                    packCRCs.Add(0);
                }
            }

            return dataOffset;
        }
        private void ReadHashDigests(int numItems, BoolVector digestsDefined, ObjectList2 digests)
        {
            // Only items marked as defined consume four bytes; the rest get 0, so the list length
            // always equals numItems.
            ReadOptionalBoolVector(numItems, digestsDefined);
            digests.Clear();
            for (int i = 0; i < numItems; i++)
            {
                int crc = 0;
                if (digestsDefined.Get(i))
                {
                    crc = this.ReadUInt32();
                }
                digests.Add(crc);
            }
        }
        private void ReadUnpackInfo(ExternalDataSource dataVector, FolderList codersInfo)
        {
            // Tag 11 is followed by the folder count and an external flag. Each folder is added to
            // the list before ReadFolder fills it.
            WaitAttribute(11);
            int numFolders = ReadNumberAsInt();
            ReadExternal(dataVector);
            codersInfo.Clear();
            for (int i = 0; i < numFolders; i++)
            {
                Folder folder = new Folder();
                codersInfo.Add(folder);
                this.ReadFolder(folder);
            }
            // Under tag 12, one unpack size is read per coder output of each folder, in folder
            // order.
            WaitAttribute(12);
            for (int i = 0; i < numFolders; i++)
            {
                Folder folder = codersInfo.Get(i);
                int numOutStreams = folder.GetNumOutStreams();
                for (int j = 0; j < numOutStreams; j++)
                {
                    folder.UnpackSizes.Add(ReadNumber());
                }
            }
            while (true)
            {
                int type = ReadId();
                if (type == 0)
                {
                    break;
                }
                // Optional folder CRCs, one per folder, set UnpackCrcDefined and UnpackCrc.
                if (type == 10)
                {
                    BoolVector crcsDefined = new BoolVector();
                    ObjectList2 crcs = new ObjectList2();
                    this.ReadHashDigests(numFolders, crcsDefined, crcs);
                    for (int i = 0; i < numFolders; i++)
                    {
                        Folder folder = codersInfo.Get(i);
                        folder.UnpackCrcDefined = crcsDefined.Get(i);
                        folder.UnpackCrc = crcs.GetInt(i);
                    }
                    continue;
                }
                SkipData();
            }
        }

        private long ReadAndDecodePackedStreams(long size, long pos, ExternalDataSource dataVector)
        {
            // Decodes a packed header. It reads its streams info, copies the first folder's packed
            // bytes into memory, decodes them, checks the folder CRC, and makes the result the new
            // header buffer. The size argument is the base position that the data offset is added
            // to.
            UInt64List packSizes = new UInt64List();
            BoolVector packCRCsDefined = new BoolVector();
            ObjectList2 packCRCs = new ObjectList2();
            FolderList codersInfo = new FolderList();
            ObjectList2 numUnpackStreamsInFolders = new ObjectList2();
            UInt64List unpackSizes = new UInt64List();
            BoolVector digestsDefined = new BoolVector();
            ObjectList2 digests = new ObjectList2();

            long offset0 = ReadStreamsInfo(null, pos,
                packSizes, packCRCsDefined, packCRCs,
                codersInfo, numUnpackStreamsInFolders, unpackSizes, digestsDefined, digests);
            Folder folder = codersInfo.Get(0);

            PackStreamList inStreams = new PackStreamList();
            // Offsets are relative to the in-memory copy, which starts at the first pack stream;
            // for example, sizes 64 and 16 give offsets 0 and 64.
            long streamPos = 0;
            for (int psi = 0; psi < packSizes.Count(); psi++)
            {
                PackStream dataRef = new PackStream();
                dataRef.Offset = streamPos;
                dataRef.Size = packSizes.Get(psi);
                dataRef.Crc = packCRCs.GetInt(psi);
                streamPos += dataRef.Size;
                inStreams.Add(dataRef);
            }
            unpackCrcDefined = folder.IsUnpackCrcDefined();
            folder.NumUnpackStreams = 1;

            byte[] packedData;
            InputStream str = null;

            {
                // Only the first pack size is copied. It must be non-negative, no larger than what
                // remains after size + offset0, and fit in an int.
                long headerOffset = packSizes.Get(0);
                long available;
                try
                {
                    available = stream.GetLength() - (size + offset0);
                }
                catch (IOException ex)
                {
                    throw new EdiException(ex);
                }
                if (headerOffset < 0 || headerOffset > available || headerOffset > int.MaxValue)
                {
                    ThrowFormatInvalid("Packed header size out of range");
                }

                packedData = new byte[(int)headerOffset];
                // SubStream confines reads to the packed region starting at size + offset0.
                SubStream source = new SubStream(stream, size + offset0, headerOffset);
                source.Read(packedData, 0, packedData.Length);

                try
                {
                    str = new InputStream(packedData);
                }
                catch (IOException ex)
                {
                    throw new EdiException(ex);
                }

            }
            {
                // Test mode with no callback: the reader's own password serves every coder that
                // needs one.
                ResolveFolderPasswords(folder, 0, null, true, password);
                // Decoded bytes collect in memory, and the CRC below covers GetSize() bytes of
                // that buffer.
                CoderStream checkByteData = new CoderStream("");
                DecodeFolder(folder, inStreams, "", str, checkByteData);
                packedData = checkByteData.GetBuffer();

                if (folder.UnpackCrcDefined)
                {
                    Crc32 neq = new Crc32();
                    neq.Reset();
                    neq.Update(packedData, 0, (int)checkByteData.GetSize());
                    // Both CRCs are masked to 32 bits before comparing; a mismatch raises code
                    // 253.
                    int crrc = (int)(neq.GetValue() & 0xFFFFFFFFL);

                    if (crrc != (int)(folder.UnpackCrc & 0xFFFFFFFFL))
                    {
                        throw new EdiException(253, "Decompressed header CRC failed.");
                    }
                }
            }
            // The previous buffer is fully consumed, so ReadDatabase continues parsing from the
            // decoded header.
            SetBuffer(packedData, packedData.Length);

            return offset0;

        }
        private void ReadFolder(Folder folderInfo)
        {
            // Reads a folder's coders, bind pairs and packed-stream indexes. Each coder begins
            // with a flag byte: the low four bits give the method ID length, 0x10 means explicit
            // stream counts (otherwise one in and one out), 0x20 means a properties block follows,
            // and 0x80 is rejected.
            int numCoders = ReadNumberAsInt();
            folderInfo.CoderInfos.Clear();

            int inStreamsIndex = 0;
            int outStreamsIndex = 0;
            int coderIndex = 0;

            while (coderIndex < numCoders)
            {
                int mainByte = this.ReadByte();
                int techniqueLen = mainByte & 0xF;
                byte[] technique = new byte[0xF];
                this.ReadBytes(technique, 0, techniqueLen);
                if (techniqueLen > 8)
                {
                    ThrowFormatInvalid();
                }

                // Method ID bytes are big-endian: bytes 01 02 give 0x0102.
                long techniqueID = 0;
                for (int j = 0; j < techniqueLen; j++)
                {
                    long b = technique[techniqueLen - 1 - j] & 0xFF;
                    techniqueID |= b << (8 * j);
                }
                CoderInfo createTechnique = CoderInfo.FromMethodId(techniqueID);

                folderInfo.CoderInfos.Add(createTechnique);

                if ((mainByte & 0x10) != 0)
                {
                    createTechnique.NumInStreams = (ReadNumberAsInt());
                    createTechnique.NumOutStreams = (ReadNumberAsInt());
                }
                else
                {
                    createTechnique.NumInStreams = (1);
                    createTechnique.NumOutStreams = (1);
                }

                if ((mainByte & 0x20) != 0)
                {
                    int propertiesSize = ReadNumberAsInt();
                    // Bounding the properties length by the bytes left keeps a bad count from
                    // allocating a huge array.
                    if (propertiesSize < 0 || propertiesSize > RemainingHeaderBytes())
                    {
                        ThrowFormatInvalid("Coder properties size out of range");
                    }
                    createTechnique.Properties = new byte[propertiesSize];
                    ReadBytes(createTechnique.Properties, 0, propertiesSize);
                }
                if ((mainByte & 0x80) != 0)
                {
                    ThrowFormatInvalid();
                }


                // Running totals of inputs and outputs across all coders, which size the bind
                // pairs and packed streams below.
                inStreamsIndex += createTechnique.NumInStreams;
                outStreamsIndex += createTechnique.NumOutStreams;

                coderIndex++;
            }

            // All outputs but one are bound to an input, giving outputs − 1 bind pairs.
            int bindPairsNum = outStreamsIndex - 1;
            folderInfo.BindPairs.Clear();
            for (int i = 0; i < bindPairsNum; i++)
            {
                BindPair bp = new BindPair();
                bp.InIndex = (ReadNumberAsInt());
                bp.OutIndex = (ReadNumberAsInt());
                folderInfo.BindPairs.Add(bp);
            }

            if (inStreamsIndex < bindPairsNum)
            {
                ThrowFormatInvalid();
            }
            // Inputs not fed by a bind pair read packed data. For example, 4 inputs and 3 bind
            // pairs leave one, found as the first unbound input; when there are several, their
            // indexes are read explicitly.
            int packedStreamsNum = inStreamsIndex - bindPairsNum;
            folderInfo.PackedStreams.Clear();
            if (packedStreamsNum == 1)
            {
                int i;
                for (i = 0; i < inStreamsIndex; i++)
                {
                    if (folderInfo.FindBindPairForInStream(i) < 0)
                    {
                        folderInfo.PackedStreams.Add(i);
                        break;
                    }
                }
                if (folderInfo.PackedStreams.Count() != 1)
                {
                    ThrowFormatInvalid();
                }
            }
            else
            {
                for (int i = 0; i < packedStreamsNum; i++)
                {
                    folderInfo.PackedStreams.Add(ReadNumberAsInt());
                }
            }
        }

        private static void FillBoolVector(BoolVector vector, int numItems, bool value)
        {
            // Clearing first makes each call reset the length to exactly numItems.
            vector.Clear();

            for (int i = 0; i < numItems; i++)
            {
                vector.Add(value);
            }
        }
        private static int ReadUInt16(byte[] p, int offset)
        {
            // Assembles bytes little-endian starting at p[offset].
            int value = 0;
            for (int i = 0; i < 2; i++)
            {
                int b = p[offset + i];
                value |= ((b & 0xFF) << (8 * i));
            }
            int re = value;
            return re;
        }
        private static int ReadUInt32(byte[] p, int offset)
        {
            // Little-endian; the result is a signed int, so values at or above 2^31 come out
            // negative.
            int value = 0;
            for (int i = 0; i < 4; i++)
            {
                int b = p[offset + i];
                value |= ((b & 0xFF) << (8 * i));
            }
            int re = value;
            return re;
        }
        private static long ReadUInt64(byte[] p, int offset)
        {
            // Each half is masked after widening to long, so a negative low half cannot spread its
            // sign bits into the high word.
            long value = (0xFFFFFFFFL & ReadUInt32(p, offset + 4));
            value <<= 32;
            value |= (0xFFFFFFFFL & ReadUInt32(p, offset));
            long re = value;
            return re;
        }
        private void ReadTimes(ExternalDataSource dataVector, UInt64List values, int numItems)
        {
            // Every time property uses this layout: an optional defined vector, an external flag,
            // then eight bytes per defined item; undefined items get 0.
            BoolVector defined = new BoolVector();
            ReadOptionalBoolVector(numItems, defined);
            ReadExternal(dataVector);
            for (int i = 0; i < numItems; i++)
            {
                long time = 0;
                if (defined.Get(i))
                {
                    time = ReadUInt64();
                }
                values.Add(time);
            }
        }
        private void ReadBoolVector(int numFiles, BoolVector daysVector)
        {
            // Bits are packed most significant first, eight per byte. numFiles 10 reads two bytes,
            // using bits 7 to 0 of the first and bits 7 to 6 of the second.
            daysVector.Clear();
            int b = 0;
            int mask = 0;
            for (int i = 0; i < numFiles; i++)
            {
                if (mask == 0)
                {
                    b = ReadByte();
                    mask = 0x80;
                }
                daysVector.Add((b & mask) != 0);
                mask >>= 1;
            }
        }
        private void ReadOptionalBoolVector(int numFiles, BoolVector daysVector)
        {
            // A nonzero leading byte means every item is defined and no bit array follows.
            int allAreDefined = ReadByte();
            if (allAreDefined == 0)
            {
                ReadBoolVector(numFiles, daysVector);
            }
            else
            {
                daysVector.Clear();
                for (int i = 0; i < numFiles; i++)
                {
                    daysVector.Add(true);
                }
            }
        }
        private void WaitAttribute(int attribute)
        {
            // Reads IDs until the wanted one appears; 0 before it is a format error, and each
            // other ID is followed by one skipped byte.
            while (true)
            {
                int type = ReadId();
                if (type == attribute)
                {
                    break;
                }
                if (type == 0)
                {
                    ThrowFormatInvalid();
                }
                ReadByte();
            }
        }
        private void SkipData()
        {
        }
        private long RemainingHeaderBytes()
        {
            // Counts unread buffer bytes while a buffer is active, otherwise bytes left in the
            // stream; used to bound counts read from the header.
            if (buffer != null && buffer.Length > 0)
            {
                return bufferEnd - bufferPos;
            }
            try
            {
                return stream.GetLength() - stream.GetPosition();
            }
            catch (IOException ex)
            {
                throw new EdiException(ex);
            }
        }
        private void SkipBytes(long size)
        {
            // Skips one byte at a time through ReadByte, so the switch from buffer to stream
            // happens as for any other read.
            long pos = 0;
            while (pos < size)
            {
                ReadByte();
                pos++;
            }
        }
        private string ReadName()
        {
            // Reads 16-bit little-endian code units until a zero unit; each unit becomes one char.
            TextBuilder2 codeArray = new TextBuilder2();
            byte[] p = new byte[2];
            while (true)
            {
                ReadBytes(p, 0, 2);
                int value = ReadUInt16(p, 0);
                if (value == 0)
                {
                    break;
                }
                codeArray.Append((char)value);
            }
            string re = codeArray.GetText();
            return re;
        }
        private int ReadId()
        {
            // IDs use the same variable-length encoding, truncated to int.
            int v0 = (int)ReadNumber();
            return v0;
        }
        private int ReadNumberAsInt()
        {
            int re = (int)ReadNumber();
            return re;
        }
        //获取一个long
        private long ReadNumber()
        {
            // Leading one bits of the first byte count the extra little-endian bytes that follow,
            // and its remaining low bits become the top part. For example, 0x05 gives 5; 0x81 0x20
            // gives 0x20 plus (1 << 8), which is 0x120; 0xFF is followed by eight full bytes.
            int lms = this.ReadByte();
            int cei = 0x80;
            long value = 0;
            for (int i = 0; i < 8; i++)
            {
                if ((lms & cei) == 0)
                {
                    long foll = lms & (cei - 1);
                    value += foll << (i * 8);
                    long u = value;
                    return u;
                }
                long fdpb = this.ReadByte();
                value |= (fdpb << 8 * i);
                cei >>= 1;
            }
            long u1 = value;
            return u1;
        }
        //获取一个int
        private int ReadUInt32()
        {
            // Four bytes read through ReadByte, so they come from the buffer or the stream as
            // usual.
            byte[] orgOsopp = new byte[4];
            ReadBytes(orgOsopp, 0, 4);
            int orgOsoppp = ReadUInt32(orgOsopp, 0);
            return orgOsoppp;
        }
        //获取一个long
        private long ReadUInt64()
        {
            byte[] b = new byte[8];
            ReadBytes(b, 0, 8);
            long orgOsoppa = ReadUInt64(b, 0);
            return orgOsoppa;
        }
        private int ReadBytes(byte[] data, int start, int cnt)
        {
            // Stops at the end of data instead of throwing and returns how many bytes were stored;
            // end of input raises from ReadByte.
            int numRead = 0;
            for (int i = 0; i < cnt; i++)
            {
                int p = start + i;
                if (p >= data.Length)
                {
                    break;
                }
                data[p] = (byte)ReadByte();
                numRead++;
            }
            return numRead;
        }
        private int ReadByte()
        {
            // Serves the header buffer while one is active and drops it after the last valid byte,
            // so the next read goes to the stream.
            if (buffer != null && buffer.Length > 0)
            {
                int re = buffer[bufferPos];
                bufferPos++;
                if (bufferPos >= buffer.Length || bufferPos >= bufferEnd)
                {
                    buffer = null;
                    bufferPos = 0; bufferEnd = 0;
                }
                return re & 0xFF;
            }
            try
            {
                int re123 = stream.ReadByte();
                // End of stream and IOException both become EdiException.
                if (re123 < 0)
                {
                    throw new EdiException("Unexpected end of stream");
                }
                return re123 & 0xFF;
            }
            catch (IOException ex)
            {
                throw new EdiException(ex);
            }
        }

    }
}

/*
 * Builds and runs one folder's coder graph: coders joined by bind records, each linking one
 * coder's output slot to another coder's input slot. Encode and Decode bind an in-memory buffer
 * for each record and bind the outer streams. They then fix a run order layer by layer from the
 * coders nothing feeds, and call Code on each coder in that order. Encode writes pack streams,
 * bind pairs and sizes back into the folder; Decode reads pack streams from the archive. All lists
 * persist until ResetState.
 */
using System;


namespace DataProvider
{
    internal sealed class FolderCoder
    {
        public void AddCoder(CoderFactory coder)
        {
            coders.U(coder);
        }

        /// <summary>
        /// Records that output slot outIndex of coder outCoder feeds input slot inIndex of coder
        /// inCoder. BindStreams reads these back as D and b for the source and q and S for the
        /// target.
        /// </summary>
        public void AddCoderInfo(int outCoder, int outIndex, int inCoder, int inIndex)
        {
            bindInfos.U(new global::CoderInfo(outCoder, outIndex, inCoder, inIndex));
        }

        /// <summary>
        /// Wires the graph before any coder runs. Each bind record gets its own MemoryOutStream,
        /// bound as the source coder's output and the target coder's input, so the target later
        /// reads what the source wrote. When there are no records, ChainCoders first links each
        /// coder's output 0 to the next coder's input 0.
        /// </summary>
        public void BindStreams()
        {
            int index;
            global::CoderInfo bindInfo;
            MemoryOutStream buffer;
            CoderFactory source, target;
            EntrySelection startCoders;
            CoderFactory coder;
            bool outputBound;
            int outIndex;
            bool hasBindInfos = !(bindInfos.x() == 0);
            if (!hasBindInfos)
            {
                ChainCoders();
            }

            for (index = 0; index < bindInfos.x(); index++)
            {
                bindInfo = bindInfos.v(index);
                buffer = new MemoryOutStream(name);
                source = coders.q(bindInfo.D);
                source.BindOutput(bindInfo.b, buffer);
                target = coders.q(bindInfo.q);
                target.BindInput(bindInfo.S, buffer);
                buffers.U(buffer);
            }

            // An input set by SetInputStream goes to input slot 0 of the first start coder only.
            if (inputStream != null)
            {
                startCoders = this.GetStartCoders();
                if (startCoders.x() > 0)
                {
                    coder = coders.q(startCoders.Y(0));
                    coder.BindInput(0, inputStream);
                }
            }

            // Runs only when an output was added, as Encode does. The first free output slot, one
            // named by no bind record, gets that output. Each further free slot gets a new buffer
            // that joins outputs and is later appended to the first output by MergeOutputs.
            if (outputs.x() > 0)
            {
                outputBound = false;
                for (index = 0; index < coders.x(); index++)
                {
                    coder = coders.q(index);
                    for (outIndex = 0; outIndex < coder.C(); outIndex++)
                    {
                        global::CoderInfo boundInfo = FindBindInfo(index, outIndex);
                        if (boundInfo == null)
                        {
                            IDataSink2 sink = null;
                            if (!outputBound)
                            {
                                sink = outputs.A(0);
                                coder.BindOutput(outIndex, sink);
                                outputBound = true;
                            }
                            else
                            {
                                sink = new MemoryOutStream(name);
                                buffers.U((MemoryOutStream)sink);
                                coder.BindOutput(outIndex, sink);
                                outputs.U(sink);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes every buffer created by BindStreams; it is called both from MergeOutputs and from
        /// the finally blocks.
        /// </summary>
        public void CloseStreams()
        {
            for (int index = 0; index < buffers.x(); index++)
            {
                MemoryOutStream buffer = (MemoryOutStream)buffers.B(index);
                if (buffer != null)
                {
                    buffer.Close();
                }
            }
        }

        /// <summary>
        /// Builds the run order: first the coders no record feeds, then repeatedly the coders fed
        /// by the previous layer, until a layer is empty. A coder's input buffers are thus filled
        /// before its Code runs. Example: chained coders 0, 1, 2 give the order 0, 1, 2.
        /// </summary>
        public void PrepareFolder()
        {
            BindStreams();
            EntrySelection startCoders = this.GetStartCoders();
            order.C(startCoders);

            EntrySelection current = startCoders;
            while (current != null && current.x() > 0)
            {
                EntrySelection next = GetNextCoders(current);
                order.C(next);
                current = next;
            }
        }

        /// <summary>
        /// Clears coders, buffers, records, run order and recorded sizes; nothing else clears them,
        /// so reuse for another folder needs this call first.
        /// </summary>
        public void ResetState()
        {
            coders.W();
            buffers.W();
            bindInfos.W();
            order.W();
            packSizes.W();
            outputs = new SinkList();
        }

        /// <summary>
        /// The order of the setup steps matters. First the graph and run order are built. Then
        /// start coder inputs are bound to pack stream segments and the single end coder's output 0
        /// to the caller's output. Each output gets its unpacked size before any coder runs.
        /// outputs stays empty here, so BindStreams skips its output step.
        /// </summary>
        public void Decode(FolderData folder, PackStreamCollection packStreams, ArchiveSource source, IDataSink2 output)
        {
            ArchiveSource archiveSource = source;

            coders.C(folder.Files);
            PrepareFolder();
            BindPackStreams(folder, packStreams, archiveSource);
            BindDestination(output);
            ApplyUnpackSizes(folder.UnpackSizes);
            try
            {
                RunCoders();
                MergeOutputs();
            }
            catch (ArchiveEntryException entryException)
            {
                throw entryException;
            }
            catch (Exception ex)
            {
                // Any other failure in a folder with an AES coder is reported as a missing or
                // wrong password, code 105; otherwise it is wrapped in ArchiveException.
                if (folder.HasAesCoder())
                {
                    throw new ArchiveException(105, "The password is missing or incorrect.");
                }
                throw new ArchiveException(ex);
            }
            finally
            {
                CloseStreams();
            }
        }

        /// <summary>
        /// Example: with three coders the links are 0 to 1 and 1 to 2, each from output slot 0 to
        /// input slot 0.
        /// </summary>
        private void ChainCoders()
        {
            for (int index = 0; index < coders.x() - 1; index++)
            {
                AddCoderInfo(index, 0, index + 1, 0);
            }
        }

        /// <summary>
        /// Returns the record that uses output slot outIndex of that coder, or null when that slot
        /// is free.
        /// </summary>
        private global::CoderInfo FindBindInfo(int coderIndex, int outIndex)
        {
            {
                for (int index = 0; index < bindInfos.x(); index++)
                {
                    global::CoderInfo bindInfo = bindInfos.v(index);
                    if (bindInfo.D == coderIndex && bindInfo.b == outIndex)
                    {
                        return bindInfo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every coder fed by any coder in current, each only once in the result.
        /// </summary>
        private EntrySelection GetNextCoders(EntrySelection current)
        {
            EntrySelection result = new EntrySelection();
            for (int index = 0; index < current.x(); index++)
            {
                int coderIndex = current.Y(index);
                EntrySelection targets = GetTargetCoders(coderIndex);
                for (int targetIndex = 0; targetIndex < targets.x(); targetIndex++)
                {
                    if (!result.C(targets.Y(targetIndex)))
                    {
                        result.U(targets.Y(targetIndex));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Start coders are those no record feeds; both Decode and BindPackStreams depend on this
        /// set.
        /// </summary>
        private EntrySelection GetStartCoders()
        {
            EntrySelection result = new EntrySelection();
            for (int index = 0; index < coders.x(); index++)
            {
                if (GetSourceCoders(index).x() == 0)
                {
                    result.U(index);
                }
            }
            return result;
        }

        /// <summary>
        /// End coders are those that feed no other coder; BindDestination requires exactly one.
        /// </summary>
        private EntrySelection GetEndCoders()
        {
            EntrySelection result = new EntrySelection();
            for (int index = 0; index < coders.x(); index++)
            {
                if (GetTargetCoders(index).x() == 0)
                {
                    result.U(index);
                }
            }
            return result;
        }

        private EntrySelection GetSourceCoders(int inCoder)
        {
            EntrySelection result = new EntrySelection();
            for (int index = 0; index < bindInfos.x(); index++)
            {
                if (bindInfos.v(index).q == inCoder)
                {
                    result.U(bindInfos.v(index).D);
                }
            }
            return result;
        }

        private EntrySelection GetTargetCoders(int coderIndex)
        {
            EntrySelection result = new EntrySelection();
            for (int index = 0; index < bindInfos.x(); index++)
            {
                if (bindInfos.v(index).D == coderIndex)
                {
                    result.U(bindInfos.v(index).q);
                }
            }
            return result;
        }

        /// <summary>
        /// Runs each coder in order, then records the relative position of each of its inputs into
        /// packSizes; BuildPackSizeList returns these after Encode.
        /// </summary>
        private void RunCoders()
        {
            for (int index = 0; index < order.x(); index++)
            {
                CoderFactory coder = coders.q(order.Y(index));
                coder.Code();
                coder.r();
                long size = 0;
                for (int inIndex = 0; inIndex < coder.U().P; inIndex++)
                {
                    Coder input = coder.baM(inIndex);
                    size = input.GetRelativePosition();
                    packSizes.U(size);
                }
            }
        }

        /// <summary>
        /// With more than one output, each extra buffer is copied in order after the first output's
        /// data and closed; then all buffers are closed.
        /// </summary>
        private void MergeOutputs()
        {
            if (outputs.x() > 1)
            {
                IDataSink2 first = outputs.A(0);
                for (int index = 1; index < outputs.x(); index++)
                {
                    MemoryOutStream buffer = (MemoryOutStream)outputs.A(index);
                    CopyStream(buffer, first);
                    buffer.Close();
                }
            }
            CloseStreams();
        }

        private static void CopyStream(MemoryOutStream source, IDataSink2 target)
        {
            byte[] chunk = new byte[4096];
            while (true)
            {
                int count = source.Read(chunk, 0, chunk.Length);
                if (count <= 0)
                {
                    break;
                }
                target.Write(chunk, 0, count);
            }
        }

        private void BindDestination(IDataSink2 output)
        {
            EntrySelection endCoders = GetEndCoders();
            if (endCoders.x() != 1)
            {
                throw new ArchiveException("Destination coder is not unique.");
            }
            coders.q(endCoders.Y(0)).BindOutput(0, output);
        }

        /// <summary>
        /// Hands pack streams to start coders in order. The n-th input slot across all start coders
        /// reads the pack stream given by entry n of folder.PackStreamIndices, as a SegmentStream
        /// over that stream's offset and size. SetNoReposition gets true only for a coder with a
        /// single input.
        /// </summary>
        private void BindPackStreams(FolderData folder, PackStreamCollection packStreams, ArchiveSource source)
        {
            EntrySelection startCoders = GetStartCoders();
            int packIndex = 0;
            for (int index = 0; index < startCoders.x(); index++)
            {
                CoderFactory coder = coders.q(startCoders.Y(index));
                CoderInfo info = coder.U();
                for (int inIndex = 0; inIndex < info.P; inIndex++)
                {
                    PackStream packStream = packStreams.baV(folder.PackStreamIndices.Y(packIndex));
                    packIndex++;

                    SegmentStream segment = new SegmentStream(source, packStream.Offset, packStream.Size);
                    coder.BindInput(inIndex, segment);

                    segment.SetNoReposition(info.P == 1);
                }
            }
        }

        private void AddOutput(IDataSink2 output)
        {
            outputs.U(output);
        }

        private PackStreamCollection BuildPackStreams()
        {
            PackStreamCollection packStreams = new PackStreamCollection();
            for (int index = 0; index < outputs.x(); index++)
            {
                IDataSink2 output = outputs.A(index);
                PackStream packStream = new PackStream();
                packStream.Index = output.bXJ();
                packStream.Size = output.GetRelativePosition();
                packStreams.U(packStream);
            }
            return packStreams;
        }

        private void LoadFolder(FolderData folder)
        {
            FileItemList files = folder.Files;
            for (int index = 0; index < files.x(); index++)
            {
                AddCoder(files.q(index));
            }

            {
                if (folder.Records != null)
                {
                    bindInfos.C(folder.Records);
                }
            }
        }

        /// <summary>
        /// Assigns unpacked sizes in run order, one per output slot of each coder, so the list must
        /// follow that order; running out of sizes throws ArchiveException.
        /// </summary>
        private void ApplyUnpackSizes(NumberList unpackSizes)
        {
            int sizeIndex = 0;
            for (int index = 0; index < order.x(); index++)
            {
                CoderFactory coder = coders.q(order.Y(index));
                for (int outIndex = 0; outIndex < coder.U().q; outIndex++)
                {
                    if (sizeIndex >= unpackSizes.x())
                    {
                        throw new ArchiveException("unpacked size invalid");
                    }
                    coder.baJ(outIndex).bat(unpackSizes.g(sizeIndex));
                    sizeIndex++;
                }
            }
        }

        /// <summary>
        /// Turns each record's coder-and-slot pairs into flat stream numbers by adding the output
        /// or input slot counts of all earlier coders. Example: if coders 0 and 1 have 1 and 2
        /// outputs, output slot 1 of coder 1 is stream 1 + 1 = 2.
        /// </summary>
        public BindPairList BuildUnpackSizes()
        {
            BindPairList bindPairs = new BindPairList();
            for (int index = 0; index < bindInfos.x(); index++)
            {
                BindPair bindPair = new BindPair();
                global::CoderInfo bindInfo = bindInfos.v(index);
                for (int coderIndex = 0; coderIndex < bindInfo.D; coderIndex++)
                {
                    bindPair.OutIndex += coders.q(coderIndex).U().q;
                }
                bindPair.OutIndex += bindInfo.b;
                for (int coderIndex = 0; coderIndex < bindInfo.q; coderIndex++)
                {
                    bindPair.InIndex += coders.q(coderIndex).U().P;
                }
                bindPair.InIndex += bindInfo.S;
                bindPairs.U(bindPair);
            }
            return bindPairs;
        }

        public NumberList BuildPackSizeList()
        {
            NumberList sizes = new NumberList();
            sizes.C(packSizes);
            return sizes;
        }

        /// <summary>
        /// The name is given to every MemoryOutStream created after this call.
        /// </summary>
        public void SetName(string value)
        {
            name = value;
        }

        public void Clear()
        {
        }

        /// <summary>
        /// Coders and records come from the folder, the input and output are registered, then
        /// PrepareFolder binds everything and fixes the run order. After the coders run, the output
        /// is flushed before pack streams, bind pairs and sizes are written back into folder. Extra
        /// outputs are merged last.
        /// </summary>
        public void Encode(FolderData folder, Coder input, IDataSink2 output)
        {
            LoadFolder(folder);
            SetInputStream(input);
            AddOutput(output);
            PrepareFolder();
            try
            {
                RunCoders();
                output.Flush();
                folder.PackStreams = BuildPackStreams();
                folder.BindPairs = BuildUnpackSizes();
                folder.UnpackSizes = BuildPackSizeList();
                MergeOutputs();
            }
            finally 
            {
                CloseStreams();
            }
        }

        public void SetInputStream(Coder input)
        {
            inputStream = input;
        }

        private Coder inputStream;
        private FileItemList coders = new FileItemList();
        private BufferList buffers = new BufferList();
        private RecordList bindInfos = new RecordList();
        private NumberList packSizes = new NumberList();
        private EntrySelection order = new EntrySelection();

        SinkList outputs = new SinkList();
        private string name = "";
    }
}

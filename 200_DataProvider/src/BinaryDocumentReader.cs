/*
 * Rebuilds a parser's element tree from a compact binary stream instead of markup text.
 * LoadFromFile opens the path and hands off to LoadFromStream. LoadFromStream checks a two-byte
 * signature, resets the parser, turns on tree building and installs the root returned by the
 * recursive ReadElement. Every element and attribute is a run of length-prefixed strings and
 * four-byte counts, read through ReadString and ReadInt. Each name passes through ResolveName,
 * which records its prefix and URI in one namespaces list shared by every element of the load, and
 * any failure surfaces as ArchiveException.
 */
using System;
using System.IO;

namespace DataProvider {
    internal sealed class BinaryDocumentReader {
        /// <summary>
        /// Scratch space reused by every ReadInt call.
        /// </summary>
        private byte[] intBuffer = new byte[4];

        /// <summary>
        /// Distinct prefix/URI bindings seen so far. The same list is handed to every
        /// ElementDefinition and is never cleared, so a second load on this instance starts with
        /// the first load's bindings.
        /// </summary>
        private ItemList namespaces = new ItemList();

        public BinaryDocumentReader() {
        }

        public void LoadFromFile(MarkupParser parser, string path) {
            StreamWrapper stream = null;
            try {
                stream = (StreamWrapper)FileHandle.r(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            } catch (Exception ex) {
                // Open errors are wrapped so callers only see ArchiveException; the stream opened
                // here is closed by LoadFromStream because closeStream is passed as true.
                throw new ArchiveException(ex);
            }

            this.LoadFromStream(parser, stream, true);
        }

        public void LoadFromStream(MarkupParser parser, StreamWrapper stream, bool closeStream) {
            try {
                ReadSignature(stream);
                // The parser is reset only after the signature passes, so a stream with a bad
                // signature leaves the parser as it was.
                parser.ResetState();
                parser.SetBuildDom(true);
                parser.SetRootNode(ReadElement(stream, parser, null));
            } catch (Exception ex) {
                throw new ArchiveException(ex);
            } finally {
                // Close errors are swallowed so they cannot replace the exception from the read
                // itself.
                if (closeStream && stream != null) {
                    try {
                        stream.CloseStream();
                    } catch (IOException) {
                    }
                }
            }
        }

        private void ReadSignature(StreamWrapper stream) {
            byte[] signature = new byte[2];
            int read = stream.ReadInto(signature, 0, signature.Length);
            // A short read counts as a bad signature too; a one-byte stream fails with code 204.
            bool valid = read == signature.Length && signature[0] == 7 && signature[1] == 2;
            if (!valid) {
                throw new ArchiveException(204, "Invalid signature found in file");
            }
        }

        private ElementDefinition ReadElement(StreamWrapper stream, MarkupParser parser, ElementDefinition parent) {
            // Element layout: qualified name, namespace URI, text, attribute count and attributes,
            // child count, then each child in the same layout, read depth-first.
            string name = this.ReadString(stream);
            string uri = this.ReadString(stream);
            ElementInfo info = ResolveName(parser, name, uri);
            string text = this.ReadString(stream);
            ItemList attributes = this.ReadAttributes(stream, parser);
            ElementDefinition element = new ElementDefinition(parent, info, attributes, namespaces, 0, 0);
            element.xK(text);
            int childCount = ReadInt(stream);
            // Children are read recursively, so nesting depth in the data becomes call-stack
            // depth.
            for (int i = 0; i < childCount; i++) {
                element.Y(ReadElement(stream, parser, element));
            }

            return element;
        }

        private ItemList ReadAttributes(StreamWrapper stream, MarkupParser parser) {
            int count = ReadInt(stream);
            ItemList attributes = new ItemList(count);
            for (int i = 0; i < count; i++) {
                attributes.Add(ReadAttribute(stream, parser));
            }

            return attributes;
        }

        private XmlAttribute ReadAttribute(StreamWrapper stream, MarkupParser parser) {
            string name = this.ReadString(stream);
            string uri = this.ReadString(stream);
            ElementInfo info = ResolveName(parser, name, uri);
            string value = this.ReadString(stream);
            return new XmlAttribute(info.k, info.b, info.L, value);
        }

        private string ReadString(StreamWrapper stream) {
            // A zero length yields "" without reading further. A negative length fails when the
            // array is created, which ends the load through the ArchiveException wrapper.
            int length = ReadInt(stream);
            if (length == 0) {
                return "";
            }

            byte[] bytes = new byte[length];
            // The length is replaced by what ReadInto returned, so only bytes actually delivered
            // are decoded.
            length = stream.ReadInto(bytes, 0, length);
            return StringHelper.yO(bytes, 0, length);
        }

        private ElementInfo ResolveName(MarkupParser parser, string qualifiedName, string uri) {
            string localName = qualifiedName;
            // Only a colon after the first character splits the name. "x:item" gives prefix "x"
            // and local name "item", while ":item" and "item" keep the whole text as the local
            // name with an empty prefix.
            int separator = qualifiedName.IndexOf(':');
            string prefix = "";
            if (separator > 0) {
                prefix = StringHelper.yN(qualifiedName, 0, separator);
                localName = StringHelper.ss(qualifiedName, separator + 1);
            }

            RegisterNamespace(prefix, uri);
            return new ElementInfo(prefix, localName, uri, qualifiedName);
        }

        private void RegisterNamespace(string prefix, string uri) {
            // A binding is added only when no entry has both the same prefix and the same URI, so
            // "x" bound to two URIs gives two entries.
            for (int i = 0; i < namespaces.Count; i++) {
                NameValuePair2 binding = (NameValuePair2)namespaces[i];
                if (prefix.Equals(binding.B()) && uri.Equals(binding.s())) {
                    return;
                }
            }

            namespaces.Add(new NameValuePair2(uri, prefix));
        }

        private int ReadInt(StreamWrapper stream) {
            int read = 0;
            // Loops because one read may return fewer than four bytes. A zero or negative count
            // means the stream ended inside a number.
            while (read < 4) {
                int count = stream.ReadInto(intBuffer, read, 4 - read);
                if (count <= 0) {
                    throw new EndOfStreamException();
                }
                read += count;
            }
            return StringHelper.ya(intBuffer, 0, 4);
        }
    }
}

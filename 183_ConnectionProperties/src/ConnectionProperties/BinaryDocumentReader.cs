/*
 * Rebuilds a SoapDocument's element tree from a compact binary stream. A fixed two-byte signature
 * comes first. Each element record then holds a qualified name, a namespace URI and text, followed
 * by a count and that many attribute records (name, namespace URI, value), then a count and that
 * many child element records, read depth-first by recursion. Every string is a four-byte count
 * followed by that many bytes, which are handed to StringUtil.BytesToString. Each distinct prefix
 * and URI pair met along the way is added once to a namespace list that every created element
 * shares and that lasts as long as the reader.
 */
using System;
using System.IO;

namespace ConnectionProperties
{
    internal sealed class BinaryDocumentReader
    {
        /// <summary>
        /// Reused by every ReadInt call, so one reader instance must not parse two streams at once.
        /// </summary>
        private byte[] fIntBuffer = new byte[4];
        /// <summary>
        /// Namespace declarations collected while parsing; the same list object is passed to every
        /// XmlElement, and it is not cleared between ReadStream calls.
        /// </summary>
        private ObjectList fNamespaces = new ObjectList();

        public BinaryDocumentReader()
        {
        }

        public void ReadFile(SoapDocument document, String fileName)
        {
            BodyStream stream = null;
            try
            {
                // Any failure to open the file is rethrown as PgpException; the opened stream is
                // owned here and closed by ReadStream because closeStream is true.
                stream = (BodyStream)FilePath.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {
                throw new PgpException(e);
            }
            ReadStream(document, stream, true);
        }

        /// <summary>
        /// closeStream decides whether the stream is closed in finally, on success and failure
        /// alike; an IOException from Close is swallowed so it cannot replace the error that ended
        /// the parse.
        /// </summary>
        public void ReadStream(SoapDocument document, BodyStream stream, bool closeStream)
        {
            try
            {
                // Must run first: it consumes the two signature bytes so the element records start
                // at the next byte.
                CheckSignature(stream);
                document.BeginParse();
                document.SetPrettyPrint(true);
                // The root is read with a null parent; all its descendants are attached inside
                // ReadElement.
                document.SetRootElement(ReadElement(stream, document, null));
            }
            catch (Exception e)
            {
                // Every error, including the signature PgpException and an EndOfStreamException
                // from ReadInt, arrives at the caller wrapped in a new PgpException.
                throw new PgpException(e);
            }
            finally
            {
                if (closeStream && stream != null)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private void CheckSignature(BodyStream stream)
        {
            byte[] signature = new byte[2];
            int count = stream.Read(signature, 0, signature.Length);
            // A short read fails the same way, so a file of fewer than two bytes reports the same
            // error as a wrong signature.
            if (count != signature.Length || signature[0] != 7 || signature[1] != 2)
            {
                throw new PgpException(204, "Invalid signature found in file");
            }
        }

        private XmlElement ReadElement(BodyStream stream, SoapDocument document, XmlElement parent)
        {
            String qualifiedName = ReadString(stream);
            String namespaceUri = ReadString(stream);
            QualifiedName name = ParseName(document, qualifiedName, namespaceUri);
            String text = ReadString(stream);
            ObjectList attributes = ReadAttributes(stream, document);
            XmlElement element = new XmlElement(parent, name, attributes, fNamespaces, 0, 0);
            element.SetText(text);
            // Children follow the attribute block; a count of 0 ends the element, and nesting
            // depth is bounded only by the recursion depth.
            int childCount = ReadInt(stream);
            for (int i = 0; i < childCount; i++)
            {
                XmlElement child = ReadElement(stream, document, element);
                element.AddChild(child);
            }
            return element;
        }

        private ObjectList ReadAttributes(BodyStream stream, SoapDocument document)
        {
            int count = ReadInt(stream);
            ObjectList retval = new ObjectList(count);
            for (int i = 0; i < count; i++)
            {
                retval.Add(ReadAttribute(stream, document));
            }
            return retval;
        }

        private XmlAttribute2 ReadAttribute(BodyStream stream, SoapDocument document)
        {
            String qualifiedName = ReadString(stream);
            String namespaceUri = ReadString(stream);
            QualifiedName name = ParseName(document, qualifiedName, namespaceUri);
            String value = ReadString(stream);
            XmlAttribute2 retval = new XmlAttribute2(name.LocalName, name.NamespaceUri, name.Prefix, value);
            return retval;
        }

        private String ReadString(BodyStream stream)
        {
            int length = ReadInt(stream);
            String retval;
            // A zero length yields an empty string without touching the stream.
            if (length == 0)
            {
                retval = "";
            }
            else
            {
                byte[] bytes = new byte[length];
                // length is reassigned to the count Read returned, so only those bytes are
                // converted.
                length = stream.Read(bytes, 0, length);
                retval = StringUtil.BytesToString(bytes, 0, length);
            }
            return retval;
        }

        private QualifiedName ParseName(SoapDocument document, String qualifiedName, String namespaceUri)
        {
            String localName = qualifiedName;
            // Only a colon after the first character splits the name: "soap:Body" gives prefix
            // "soap" and local name "Body", while ":x" or "x" keep the whole text as local name
            // with an empty prefix.
            int index = qualifiedName.IndexOf(':');
            String prefix = "";
            if (index > 0)
            {
                prefix = StringUtil.Substring(qualifiedName, 0, index);
                localName = StringUtil.SubstringFrom(qualifiedName, index + 1);
            }
            // Attribute names pass through here too, so prefixes seen only on attributes are still
            // recorded.
            RegisterNamespace(prefix, namespaceUri);
            QualifiedName retval = new QualifiedName(prefix, localName, namespaceUri, qualifiedName);
            return retval;
        }

        private void RegisterNamespace(String prefix, String namespaceUri)
        {
            // Linear scan; a pair is skipped only when both prefix and URI match, so one prefix
            // bound to two URIs gets two entries.
            for (int i = 0; i < fNamespaces.Count; i++)
            {
                XmlAttribute entry = (XmlAttribute)fNamespaces[i];
                if (prefix.Equals(entry.GetPrefix()) && namespaceUri.Equals(entry.GetNamespaceUri()))
                {
                    return;
                }
            }
            fNamespaces.Add(new XmlAttribute(namespaceUri, prefix));
        }

        private int ReadInt(BodyStream stream)
        {
            int read = 0;
            // Loops because Read may return fewer bytes than asked; a zero or negative count means
            // the stream ended partway through the integer.
            while (read < 4)
            {
                int count = stream.Read(fIntBuffer, read, 4 - read);
                if (count <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += count;
            }
            int retval = StringUtil.ReadInt(fIntBuffer, 0, 4);
            return retval;
        }
    }
}

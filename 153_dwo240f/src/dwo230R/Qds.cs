/*
 * Keeps a static map from numeric string handles to opened QdW and QdO objects, plus helpers that
 * query a QdW and drive a QdO. g opens an object by mode and stores it under a fresh handle; k
 * calls J() on a QdO and removes its entry. p and A return a stored object of the required kind
 * or, when no handle is given, open a new one from the "uri" input that is never stored. The
 * counter and map are shared static state guarded by syncRoot.
 */
using MelmeTro;
using System;

namespace dwo230R
{
    class Qds
    {
        /// <summary>
        /// NextHandle increments past any value already a key, e.g. with the counter at 4 and "5"
        /// in use, the next handle is "6".
        /// </summary>
        private static int handleCounter = 0;
        private static jNy handles = new jNy();
        private static object syncRoot = new object();

        /// <summary>
        /// Open runs before the lock is taken, so if it throws, no handle is drawn and handles.W is
        /// never reached.
        /// </summary>
        public static string g(int mode, string uri, string unused, RSBContext ctx)
        {
            object instance = Open(ctx, mode, uri);
            lock (syncRoot)
            {
                string handle = NextHandle();
                handles.W(handle, instance);
                return handle;
            }
        }

        public static void k(string handle)
        {
            if (handle == null || !handles.ContainsKey(handle))
            {
                throw new ye("The handle '" + handle + "' is invalid.");
            }

            // Only a QdO gets J() before removal; a QdW entry is just removed.
            object instance = handles.S(handle);
            if (instance is QdO)
            {
                ((QdO)instance).J();
            }
            lock (syncRoot)
            {
                handles.Remove(handle);
            }
        }

        /// <summary>
        /// When KK.aG(handle) holds, a new QdW is opened in mode 1 and returned without being
        /// stored, so the caller alone holds it; a handle that maps to anything other than a QTp
        /// fails with ye.
        /// </summary>
        public static QTp p(RSBContext ctx, string handle)
        {
            if (KK.aG(handle))
            {
                return (QTp)OpenFromContext(ctx, 1);
            }

            object instance = Lookup(handle);
            if (instance is QTp)
            {
                return (QTp)instance;
            }
            throw new ye("The mode is not matched. The handle is not a valid IXPathHandler handle.");
        }

        /// <summary>
        /// Mirrors p for QdO: mode 2 when KK.aG(handle) holds, and ye when the stored object is not
        /// a QdO.
        /// </summary>
        public static QdO A(RSBContext ctx, string handle)
        {
            if (KK.aG(handle))
            {
                return (QdO)OpenFromContext(ctx, 2);
            }

            object instance = Lookup(handle);
            if (instance is QdO)
            {
                return (QdO)instance;
            }
            throw new ye("The mode is not matched. The handle is not a valid MyXMLWriter handle.");
        }

        /// <summary>
        /// An RSBException passes through unchanged; any other exception is wrapped in ye with
        /// KK.BG(ex) appended to the message.
        /// </summary>
        private static object OpenFromContext(RSBContext ctx, int mode)
        {
            string uri = ctx.GetInput("uri");
            if (KK.aG(uri))
            {
                throw new ye("The attribute handle or uri is required by the current operation.");
            }

            try
            {
                return Open(ctx, mode, uri);
            }
            catch (RSBException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ye("Opening the XML file failed. " + KK.BG(ex));
            }
        }

        /// <summary>
        /// Mode 1 builds a QdW and calls rb(uri); mode 3 builds one and calls z(uri) then I(); mode
        /// 2 builds a QdO and passes it KK.o(ctx, uri, true). Any other mode throws ye.
        /// </summary>
        private static object Open(RSBContext ctx, int mode, string uri)
        {
            if (mode == 1)
            {
                QdW reader = new QdW(uri);
                reader.rb(uri);
                return reader;
            }
            if (mode == 2)
            {
                QdO writer = new QdO();
                writer.M(KK.o(ctx, uri, true));
                return writer;
            }
            if (mode == 3)
            {
                QdW reader = new QdW(uri);
                reader.z(uri);
                reader.I();
                return reader;
            }
            throw new ye("Unknown open mode");
        }

        private static string NextHandle()
        {
            // Monitor locks are re-entrant, so the call from g, which already holds syncRoot, does
            // not block here.
            lock (syncRoot)
            {
                string handle = null;
                while (handle == null || handles.ContainsKey(handle))
                {
                    handle = (++handleCounter).ToString();
                }
                return handle;
            }
        }

        private static object Lookup(string handle)
        {
            lock (syncRoot)
            {
                if (handle == null || !handles.ContainsKey(handle))
                {
                    throw new ye("The handle '" + handle + "' is invalid.");
                }
                return handles.S(handle);
            }
        }

        public static string k(QTp reader, string xpath)
        {
            if (reader == null)
            {
                throw new ye("Reader must be set");
            }
            if (KK.aG(xpath))
            {
                throw new ye("Invalid XPath.");
            }
            return QKl.Q(reader, xpath);
        }

        /// <summary>
        /// Lists indexed XPaths for the matches of xpath. reader.s() is saved first and passed back
        /// to reader.s in finally, even when a probe throws. A KK.aG match on xpath or a false
        /// QKl.X returns an empty list.
        /// </summary>
        public static jNB<string> H(QTp reader, string xpath)
        {
            if (reader == null)
            {
                throw new ye("Reader must be set");
            }

            jNB<string> paths = new jNB<string>();
            if (!KK.aG(xpath))
            {
                string savedXPath = reader.s();
                try
                {
                    if (xpath.Length > 1 && xpath.EndsWith("/*"))
                    {
                        xpath = jNR.L(xpath, 0, xpath.Length - 1);
                    }
                    if (QKl.X(reader, xpath))
                    {
                        string current = reader.s();
                        char requestedLast = xpath[xpath.Length - 1];
                        char currentLast = current[current.Length - 1];
                        // When the request and the reached position differ in their last
                        // character, a trailing '/' is reconciled: current ending in '/' goes
                        // through jNR.L with its length minus one, while a request ending in '/'
                        // gets '/' appended to current.
                        if (requestedLast != currentLast)
                        {
                            if (currentLast == '/')
                            {
                                current = jNR.L(current, 0, current.Length - 1);
                            }
                            else if (requestedLast == '/')
                            {
                                current = current + '/';
                            }
                        }

                        // An XPath ending in "]" already carries an index, so only that one
                        // position is returned.
                        if (xpath.EndsWith("]"))
                        {
                            paths.Add(current);
                        }
                        else
                        {
                            // Unless the request ends in '/', "[1]" is added without probing and
                            // reader.n is probed from "[2]"; probing stops at the first false.
                            // E.g. for "/a/b" with n true for "[2]" and "[3]" but false for "[4]",
                            // the result is "/a/b[1]", "/a/b[2]", "/a/b[3]".
                            int index = 1;
                            if (requestedLast != '/')
                            {
                                paths.Add(current + "[1]");
                                index = 2;
                            }
                            while (true)
                            {
                                string candidate = current + "[" + index++ + "]";
                                if (!reader.n(candidate))
                                {
                                    break;
                                }
                                paths.Add(candidate);
                            }
                        }
                    }
                }
                finally
                {
                    reader.s(savedXPath);
                }
            }
            return paths;
        }

        /// <summary>
        /// Applies a batch of writer calls chosen by mode. In modes 1 to 3, values and namespaces
        /// may be shorter than names, missing entries reading as null: mode 1 calls M(name, ns) for
        /// a null value and U(name, ns, value) otherwise, mode 3 calls W only for non-null values,
        /// and mode 2 calls F() once per name, or once when names is empty. Modes 4 to 7 call b, C,
        /// J or v with values.D(i) for each index of names; any other mode makes no writer call.
        /// </summary>
        public static void D(QdO writer, int mode, jNB<string> names, jNB<string> values, jNB<string> namespaces)
        {
            if (writer == null)
            {
                throw new ye("Writer must be set");
            }
            if (names == null || values == null || namespaces == null)
            {
                throw new ye("names, values and namespaces should not be null");
            }

            if (mode == 1 || mode == 2 || mode == 3)
            {
                for (int i = 0; i < names.F(); i++)
                {
                    string name = names.D(i);
                    string value = i < values.F() ? values.D(i) : null;
                    string ns = i < namespaces.F() ? namespaces.D(i) : null;
                    if (mode == 1)
                    {
                        if (value == null)
                        {
                            writer.M(name, ns);
                        }
                        else
                        {
                            writer.U(name, ns, value);
                        }
                    }
                    else if (mode == 3 && value != null)
                    {
                        writer.W(name, ns, value);
                    }
                    else if (mode == 2)
                    {
                        writer.F();
                    }
                }
                if (mode == 2 && names.F() <= 0)
                {
                    writer.F();
                }
            }
            else
            {
                for (int i = 0; i < names.F(); i++)
                {
                    string value = values.D(i);
                    if (mode == 4)
                    {
                        writer.b(value);
                    }
                    else if (mode == 5)
                    {
                        writer.C(value);
                    }
                    else if (mode == 6)
                    {
                        writer.J(value);
                    }
                    else if (mode == 7)
                    {
                        writer.v(value);
                    }
                }
            }
        }
    }
}

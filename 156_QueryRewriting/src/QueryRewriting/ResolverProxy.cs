using System;

namespace QueryRewriting
{
    /// <summary>
    /// Wraps the native resolver: exposes its query settings, runs lookups and gives access to the
    /// returned resource records. Status and log messages are forwarded to an optional listener.
    /// </summary>
    internal class ResolverProxy : IMessageWriter, IDisposable
    {
        /// <summary>
        /// Null until the constructor's native setup succeeds, and null again after Dispose. Every
        /// accessor below dereferences it unchecked, so calling one on a failed or disposed proxy
        /// raises NullReferenceException rather than WrappedResolverException.
        /// </summary>
        private NativeResolver resolver = null;
        /// <summary>
        /// May stay null for the whole lifetime; every Write* forwarder checks it first, so a proxy
        /// built without a listener silently drops all status and log messages.
        /// </summary>
        private ResolverListener listener = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ResolverProxy()
            : this((ResolverListener)null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="informer">a informer</param>
        public ResolverProxy(ResolverListener informer)
            : this(informer, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="informer">a informer</param>
        /// <param name="reference">a reference</param>
        public ResolverProxy(ResolverListener informer, Object reference)
        {
            // The listener is stored before the resolver is created because the resolver is handed
            // this proxy as its message writer and may report messages while it is being built.
            listener = informer;
            try
            {
                // When no reference is supplied the proxy passes itself as the second argument, so
                // the resolver always receives a non-null reference.
                resolver = new NativeResolver(this, reference == null ? this : reference);
                // Protocol value 0, which GetProtocolName maps to "UDP", is applied as the
                // starting transport for every new proxy.
                resolver.Y(0);
                // The starting timeout is 60; GetTimeout documents this setting in seconds.
                resolver.djf(60);
            }
            catch (PgpException)
            {
                // Internal core reference may not have been instantiated successfully.
            }
        }

        /// <summary>
        /// Releases resources allocated by this component.
        /// </summary>
        public void Dispose()
        {
            // The null check makes Dispose safe to call more than once: the second call finds the
            // field already cleared and does nothing.
            if (resolver != null)
            {
                resolver.Dispose();
                // Clearing the field keeps a later Dispose from releasing the native resolver
                // twice.
                resolver = null;
            }
        }

        /// <summary>
        /// Gets the number of retries.
        /// </summary>
        /// <returns>the retry count</returns>
        public virtual int GetRetryCount()
        {
            // The cast picks the ResolverInfo view of the resolver for reading, while setters such
            // as SetRetryCount call NativeResolver directly; the two must keep referring to the
            // same underlying state.
            int result = ((ResolverInfo)resolver).k();

            return result;
        }

        /// <summary>
        /// Sets the number of retries.
        /// </summary>
        /// <param name="aValue">the retry count.</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetRetryCount(int aValue)
        {
            try
            {
                // Any PgpException from the native side is rewrapped, so callers of every setter
                // only need to handle WrappedResolverException.
                resolver.A(aValue);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Gets the server used for queries.
        /// </summary>
        /// <returns>the server</returns>
        public virtual string GetServer()
        {
            string result = ((ResolverInfo)resolver).Y();

            return result;
        }

        /// <summary>
        /// Sets the server used for queries.
        /// </summary>
        /// <param name="aValue">a String value for the server.</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetServer(string aValue)
        {
            try
            {
                // The server is passed through as given; any validation of null or malformed names
                // happens inside the resolver.
                resolver.dog(aValue);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Returns whether the resolver is recursive.
        /// </summary>
        /// <returns>true,false</returns>
        public virtual bool IsRecursive()
        {
            // This reports the resolver's own recursion state through ResolverInfo; the
            // recursion-desired flag for outgoing queries is read and written separately by
            // IsRecursionDesired and SetRecursionDesired.
            bool result = ((ResolverInfo)resolver).J();

            return result;
        }

        /// <summary>
        /// Gets the domain.
        /// </summary>
        /// <returns>the domain.</returns>
        public virtual string GetDomain()
        {
            // GetDomain reads through MU while SetDomain writes through the IServerLimits view, so
            // a change in either interface can break the round trip.
            string result = resolver.MU();

            return result;
        }

        /// <summary>
        /// Sets the domain.
        /// </summary>
        /// <param name="aValue">the domain</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetDomain(string aValue)
        {
            try
            {
                ((IServerLimits)resolver).U(aValue);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Gets the current transport layer protocol used to talk to the Name Server to this query.
        /// @throws Exception
        /// </summary>
        /// <returns>transportInt
        ///UDP or TCP.</returns>
        public virtual int GetProtocol()
        {
            int result = resolver.X();

            return result;
        }

        /// <summary>
        /// Retrieves the current transport layer protocol used to talk to the Name Server to this query.
        /// @throws Exception
        /// </summary>
        /// <returns>transportString
        ///UDP or TCP.</returns>
        public virtual string GetProtocolName()
        {
            string tmpStr = null;
            try
            {
                // Protocol codes are 0 for UDP, 1 for TCP, 2 for TLS and 3 for HTTPS; these must
                // match the codes used by SetProtocol(string).
                int tmpVal = GetProtocol();
                int tmpEnumVal = tmpVal;
                switch (tmpEnumVal)
                {

                    case 0:
                        tmpStr = "UDP";
                        break;

                    case 1:
                        tmpStr = "TCP";
                        break;

                    case 2:
                        tmpStr = "TLS";
                        break;

                    case 3:
                        tmpStr = "HTTPS";
                        break;

                    // Any other code is turned into a PgpException so that the catch below reports
                    // it like a native failure, as WrappedResolverException.
                    default:
                        throw new PgpException("The Enum value '" + tmpVal + "' is invalid.");

                }
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }

            return tmpStr;
        }

        /// <summary>
        /// Sets the transport layer protocol used to talk to the Name Server for this query.
        /// @throws Exception
        /// </summary>
        /// <param name="aValue">Transport layer protocol as specified by TRANSPORT_TCP, TRANSPORT_TLS, or
        ///TRANSPORT_UDP and TRANSPORT_HTTPS</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetProtocol(int aValue)
        {
            try
            {
                resolver.Y(aValue);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Sets the transport layer protocol used to talk to the Name Server for this query.
        /// @throws Exception
        /// </summary>
        /// <param name="aValue">Transport layer protocol as specified by TRANSPORT_TCP, TRANSPORT_TLS, or
        ///TRANSPORT_UDP and TRANSPORT_HTTPS</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetProtocol(string aValue)
        {
            try
            {
                // A null name is rejected explicitly, because calling ToUpper on it would raise
                // NullReferenceException, which the catch below would not wrap.
                if (aValue == null)
                {
                    throw new PgpException("The Enum string value can't be null.");
                }

                // Matching is case-insensitive: "udp", "Udp" and "UDP" all select code 0. ToUpper
                // uses the current culture, so under some locales letters such as i may not
                // convert to the expected capitals.
                switch (aValue.ToUpper())
                {
                    case "UDP":
                        // Each case goes through SetProtocol(int), so a native failure is wrapped
                        // there once and then passes straight through, since the catch below
                        // handles only PgpException.
                        this.SetProtocol(0);
                        break; 

                    case "TCP":
                        this.SetProtocol(1);
                        break;

                    case "TLS":
                        this.SetProtocol(2);
                        break;

                    case "HTTPS":
                        this.SetProtocol(3);
                        break;
                    default:
                        throw new PgpException("The Enum string value '" + aValue + "' is invalid.");
                }
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Returns the type of query currently selected.
        /// @throws Exception
        /// </summary>
        /// <returns>type
        ///The type of query currently selected. One of TYPE_ADDRESS, TYPE_ANY, TYPE_AAAA,
        ///TYPE_AFSDB, TYPE_CERT, TYPE_CNAME, TYPE_HINFO, TYPE_HOST_INFO, TYPE_ISDN,
        ///TYPE_MAIL_BOX, TYPE_MAIL_GROUP, TYPE_MAIL_INFO, TYPE_MB, TYPE_MD, TYPE_MF, TYPE_MG, TYPE_MINFO
        ///TYPE_MR, TYPE_MX, TYPE_NAPTR, TYPE_NS, TYPE_NULL, TYPE_POINTER, TYPE_RP, TYPE_RT, TYPE_SOA,
        ///TYPE_SRV, TYPE_TEXT, TYPE_WKS, or TYPE_X25.</returns>
        public virtual int GetRecordType()
        {
            int result = resolver.Y();

            return result;
        }

        /// <summary>
        /// Returns the type of query currently selected.
        /// @throws Exception
        /// </summary>
        /// <returns>type
        ///The type of query returned as a string enumeration. One of ADDRESS, NS, MD, MF, CNAME, SOA,
        ///MAIL_BOX, MAIL_GROUP, MR, NULL, WKS, POINTER, HOST_INFO, MAIL_INFO, MX, TEXT, RP, AFSDB,
        ///X25, ISDN, RT, AAAA, SRV, NAPTR, CERT or REV_LOOKUP.</returns>
        public virtual string GetRecordTypeName()
        {
            string tmpStr = null;
            try
            {
                // Record type codes are not contiguous: 1 to 21 are listed in order, followed by
                // 28, 33, 35, 37 and 100. Any other code, including 0, causes an exception here.
                int tmpVal = GetRecordType();
                int tmpEnumVal = tmpVal;
                switch (tmpEnumVal)
                {

                    case 1:
                        tmpStr = "ADDRESS";
                        break;

                    case 2:
                        tmpStr = "NS";
                        break;

                    case 3:
                        tmpStr = "MD";
                        break;

                    case 4:
                        tmpStr = "MF";
                        break;

                    case 5:
                        tmpStr = "CNAME";
                        break;

                    case 6:
                        tmpStr = "SOA";
                        break;

                    case 7:
                        tmpStr = "MAIL_BOX";
                        break;

                    case 8:
                        tmpStr = "MAIL_GROUP";
                        break;

                    case 9:
                        tmpStr = "MR";
                        break;

                    case 10:
                        tmpStr = "NULL";
                        break;

                    case 11:
                        tmpStr = "WKS";
                        break;

                    case 12:
                        tmpStr = "POINTER";
                        break;

                    case 13:
                        tmpStr = "HOST_INFO";
                        break;

                    case 14:
                        tmpStr = "MAIL_INFO";
                        break;

                    case 15:
                        tmpStr = "MX";
                        break;

                    case 16:
                        tmpStr = "TEXT";
                        break;

                    case 17:
                        tmpStr = "RP";
                        break;

                    case 18:
                        tmpStr = "AFSDB";
                        break;

                    case 19:
                        tmpStr = "X25";
                        break;

                    case 20:
                        tmpStr = "ISDN";
                        break;

                    case 21:
                        tmpStr = "RT";
                        break;

                    case 28:
                        tmpStr = "AAAA";
                        break;

                    case 33:
                        tmpStr = "SRV";
                        break;

                    case 35:
                        tmpStr = "NAPTR";
                        break;

                    case 37:
                        tmpStr = "CERT";
                        break;

                    // 100 stands for "REV_LOOKUP" and is not part of the 1 to 37 range; the string
                    // setter maps the same name back to 100.
                    case 100:
                        tmpStr = "REV_LOOKUP";
                        break;

                    default:
                        throw new PgpException("The Enum value '" + tmpVal + "' is invalid.");

                }
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }

            return tmpStr;
        }

        /// <summary>
        /// Sets the query type to perform.
        /// @throws Exception
        /// </summary>
        /// <param name="aValue">What type of query to perform.</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetRecordType(int aValue)
        {
            try
            {
                resolver.c(aValue);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Sets the query type to perform.
        /// @throws Exception
        /// </summary>
        /// <param name="aValue">a String value the type of query to perform.</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetRecordType(string aValue)
        {
            try
            {
                if (aValue == null)
                {
                    throw new PgpException("The Enum string value can't be null.");
                }

                // Names are matched case-insensitively, and each one must map to the same code
                // that GetRecordTypeName returns, so the name and number round-trip, for example
                // "MX" becomes 15 and 15 becomes "MX".
                switch (aValue.ToUpper())
                {
                    case "ADDRESS":
                        this.SetRecordType(1);
                        break; 

                    case "NS":
                        this.SetRecordType(2);
                        break;

                    case "MD":
                        this.SetRecordType(3);
                        break;

                    case "MF":
                        this.SetRecordType(4);
                        break;

                    case "CNAME":
                        this.SetRecordType(5);
                        break;

                    case "SOA":
                        this.SetRecordType(6);
                        break;

                    case "MAIL_BOX":
                        this.SetRecordType(7);
                        break;

                    case "MAIL_GROUP":
                        this.SetRecordType(8);
                        break;

                    case "MR":
                        this.SetRecordType(9);
                        break;

                    case "NULL":
                        this.SetRecordType(10);
                        break;

                    case "WKS":
                        this.SetRecordType(11);
                        break;

                    case "POINTER":
                        this.SetRecordType(12);
                        break;

                    case "HOST_INFO":
                        this.SetRecordType(13);
                        break;

                    case "MAIL_INFO":
                        this.SetRecordType(14);
                        break;

                    case "MX":
                        this.SetRecordType(15);
                        break;

                    case "TEXT":
                        this.SetRecordType(16);
                        break;

                    case "RP":
                        this.SetRecordType(17);
                        break;

                    case "AFSDB":
                        this.SetRecordType(18);
                        break;

                    case "X25":
                        this.SetRecordType(19);
                        break;

                    case "ISDN":
                        this.SetRecordType(20);
                        break;

                    case "RT":
                        this.SetRecordType(21);
                        break;

                    case "AAAA":
                        this.SetRecordType(28);
                        break;

                    case "SRV":
                        this.SetRecordType(33);
                        break;

                    case "NAPTR":
                        this.SetRecordType(35);
                        break;

                    case "CERT":
                        this.SetRecordType(37);
                        break;

                    case "REV_LOOKUP":
                        this.SetRecordType(100);
                        break;
                    default:
                        throw new PgpException("The Enum string value '" + aValue + "' is invalid.");
                }
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// None of the per-record accessors checks the index. An index outside the collection
        /// returned by k() throws from the indexer, and that exception is not wrapped.
        /// </summary>
        public virtual string GetRecordName(int index)
        {
            string aVal = ((ResourceRecord)resolver.k()[index]).I();
            return aVal;
        }

        public virtual int GetRecordTtl(int index)
        {
            int aVal = ((ResourceRecord)resolver.k()[index]).b();
            return aVal;
        }

        public virtual int GetRecordDataLength(int index)
        {
            int aVal = ((ResourceRecord)resolver.k()[index]).U();
            return aVal;
        }

        /// <summary>
        /// This writes the TTL onto the record object inside the resolver's result collection; only
        /// the native PgpException is wrapped, so indexing errors pass through unwrapped.
        /// </summary>
        public virtual void SetRecordTtl(int index, int value)
        {
            try
            {
                ((ResourceRecord)resolver.k()[index]).Y(value);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        public virtual string GetRecordData(int index)
        {
            string aVal = ((ResourceRecord)resolver.k()[index]).Y();
            return aVal;
        }

        public virtual byte[] GetRecordRawData(int index)
        {
            byte[] aVal = ((ResourceRecord)resolver.k()[index]).X();
            return aVal;
        }

        public virtual string GetRecordDataText(int index)
        {
            try
            {
                // Decodes the raw data bytes using the resolver's current an() setting, so the
                // same record may produce different text if that setting changes between calls.
                return ByteDecoder.I(((ResourceRecord)resolver.k()[index]).X(), resolver.an());
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        public virtual byte[] GetRecordRawName(int index)
        {
            byte[] aVal = ((ResourceRecord)resolver.k()[index]).D();
            return aVal;
        }

        public virtual string GetRecordNameText(int index)
        {
            try
            {
                // This is the name counterpart of GetRecordDataText: the raw name bytes from D()
                // are decoded with the same an() setting.
                return ByteDecoder.I(((ResourceRecord)resolver.k()[index]).D(), resolver.an());
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        public virtual int GetRecordClass(int index)
        {
            int aVal = ((ResourceRecord)resolver.k()[index]).J();
            return aVal;
        }

        public virtual string GetRecordClassName(int index)
        {
            string aVal = ((ResourceRecord)resolver.k()[index]).l();
            return aVal;
        }

        public virtual int GetRecordPriority(int index)
        {
            int aVal = ((ResourceRecord)resolver.k()[index]).N();
            return aVal;
        }

        /// <summary>
        /// Returns the record section currently being retrieved.
        /// @throws Exception
        /// </summary>
        /// <returns>the record section currently being retrieved.</returns>
        public virtual int GetSection()
        {
            int result = resolver.U();

            return result;
        }

        /// <summary>
        /// Returns the record section currently being retrieved.
        /// @throws Exception
        /// </summary>
        /// <returns>the record section currently being retrieved.</returns>
        public virtual string GetSectionName()
        {
            string tmpStr = null;
            try
            {
                // Section codes are 0 for the answer section, 1 for the name server section and 2
                // for the additional records section, matching SetSection(string).
                int tmpVal = GetSection();
                int tmpEnumVal = tmpVal;
                switch (tmpEnumVal)
                {

                    case 0:
                        tmpStr = "ANSWER_SECTION";
                        break;

                    case 1:
                        tmpStr = "NAME_SERVER_SECTION";
                        break;

                    case 2:
                        tmpStr = "ADDITIONAL_RECORDS_SECTION";
                        break;

                    default:
                        throw new PgpException("The Enum value '" + tmpVal + "' is invalid.");

                }
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }

            return tmpStr;
        }

        /// <summary>
        /// Sets the record section to process next.
        /// @throws Exception
        /// </summary>
        /// <param name="aValue">the record section to process - can be ANSWER_SECTION,
        ///NAME_SERVER_SECTION, or ADDITIONAL_RECORDS_SECTION.</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetSection(int aValue)
        {
            try
            {
                resolver.J(aValue);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Sets the record section to process next.
        /// @throws Exception
        /// </summary>
        /// <param name="aValue">the name of the record section.</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetSection(string aValue)
        {
            try
            {
                if (aValue == null)
                {
                    throw new PgpException("The Enum string value can't be null.");
                }

                // Only the full upper-case section names are accepted, after conversion to
                // capitals; short forms such as "ANSWER" fall through to the invalid-value
                // exception.
                switch (aValue.ToUpper())
                {
                    case "ANSWER_SECTION":
                        SetSection(0);
                        break; 

                    case "NAME_SERVER_SECTION":
                        SetSection(1);
                        break;

                    case "ADDITIONAL_RECORDS_SECTION":
                        SetSection(2);
                        break;
                    default:
                        throw new PgpException("The Enum string value '" + aValue + "' is invalid.");
                }
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Returns if a recursive query should be performed.
        /// @throws Exception
        /// </summary>
        /// <returns>true or false</returns>
        public virtual bool IsRecursionDesired()
        {
            bool result = resolver.m();

            return result;
        }

        /// <summary>
        /// Set if a recursive query should be performed by the server.
        /// @throws Exception
        /// </summary>
        /// <param name="aValue">true or false</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetRecursionDesired(bool aValue)
        {
            try
            {
                // The flag is passed to the resolver's boolean k overload; the parameterless k()
                // elsewhere returns the record collection, so the two overloads must not be
                // confused.
                resolver.k(aValue);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Gets the buffer size.
        /// </summary>
        /// <returns>a int value for the buffer size.</returns>
        public virtual int GetBufferSize()
        {
            int result = ((ResolverInfo)resolver).m();

            return result;
        }

        /// <summary>
        /// Sets the buffer size.
        /// </summary>
        /// <param name="aValue">int value for the buffer size.</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetBufferSize(int aValue)
        {
            try
            {
                // Range checks on the buffer size, if any, happen inside the resolver; a rejected
                // value comes back as WrappedResolverException.
                resolver.b(aValue);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Gets the local domain.
        /// </summary>
        /// <returns>the local domain</returns>
        public virtual string GetLocalDomain()
        {
            string result = resolver.djw();

            return result;
        }

        /// <summary>
        /// Gets the port.
        /// </summary>
        /// <returns>the port.</returns>
        public virtual int GetPort()
        {
            int result = resolver.dja();

            return result;
        }

        /// <summary>
        /// Gets the timeout in seconds.
        /// </summary>
        /// <returns>a int value for the timeout in seconds.</returns>
        public virtual int GetTimeout()
        {
            int result = resolver.ay();

            return result;
        }

        /// <summary>
        /// Sets the timeout in seconds.
        /// </summary>
        /// <param name="aValue">int value for the timeout in seconds.</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetTimeout(int aValue)
        {
            try
            {
                // The same setter runs in the constructor with 60; calling it here replaces that
                // starting value.
                resolver.djf(aValue);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Looks up the given host.
        /// @throws Exception
        /// </summary>
        /// <param name="scription">scription describing what should be queried.</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual string LookupHost(string scription)
        {
            try
            {
                // The lookup uses the server, protocol, timeout and other settings applied before
                // the call, so all configuration must come first.
                return resolver.dji(scription);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Resets the resolver.
        /// @throws Exception
        /// </summary>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void Reset()
        {
            try
            {
                // Whether Reset also restores the constructor's starting protocol and timeout is
                // decided by the resolver, not by this proxy.
                resolver.ar();
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Return the data for a given field of a given record.
        /// @throws Exception
        /// </summary>
        /// <param name="index">record number to get field from</param>
        /// <param name="fieldName">name of field to retrieve</param>
        /// <returns>value of given field from given record</returns>
        public virtual string Query(int index, string fieldName)
        {
            try
            {
                // The field name is passed through unchanged; index and name are both validated by
                // the resolver.
                return resolver.A(index, fieldName);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Opens the resolver.
        /// @throws Exception
        /// </summary>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void Open()
        {
            try
            {
                // Native failures during opening come back as WrappedResolverException, the same
                // as for the setters.
                resolver.ag();
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Sets the local domain.
        /// @throws Exception
        /// </summary>
        /// <param name="aValue">is the domain name.</param>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void SetLocalDomain(string aValue)
        {
            try
            {
                // SetLocalDomain writes through U(string) on NativeResolver, while SetDomain uses
                // U through IServerLimits; the two calls go to different members despite sharing a
                // name.
                resolver.U(aValue);
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Closes the resolver.
        /// @throws Exception
        /// </summary>
        /// <exception cref="Exception">Throws Exception if any errors occur.</exception>
        public virtual void Close()
        {
            try
            {
                // Close does not release the native resolver; only Dispose does, so the proxy must
                // still be disposed afterwards.
                resolver.djC();
            }
            catch (PgpException e)
            {
                throw new WrappedResolverException(e);
            }
        }

        /// <summary>
        /// Forwards a status event to the listener.
        /// </summary>
        /// <param name="level">the level of the event.</param>
        /// <param name="message">the message of the event.</param>
        public virtual void WriteMessageCode(int level, string message)
        {
            // The listener is read without synchronization; these forwarders may be called back
            // from inside resolver operations.
            if (listener != null)
            {
                listener.W(level, message);
            }
        }

        /// <summary>
        /// Forwards a message to the listener.
        /// </summary>
        /// <param name="level">the level of the message.</param>
        /// <param name="name">the name of the message.</param>
        /// <param name="message">the message.</param>
        public virtual void WriteMessageTriple(int level, string name, string message)
        {
            if (listener != null)
            {
                listener.i(level, name, message);
            }
        }

        /// <summary>
        /// Forwards a record-style message, with a numeric code and a flag, to the listener's
        /// five-argument overload of i.
        /// </summary>
        public virtual void WriteMessageRecord(int level, string name, int code, string message, bool flag)
        {
            if (listener != null)
            {
                listener.i(level, name, code, message, flag);
            }
        }

        /// <summary>
        /// Forwards the data array and flags array as-is; nothing here copies them.
        /// </summary>
        public virtual void WriteMessageBlob(string name, int code, byte[] data, string first, string second, string third, bool[] flags)
        {
            if (listener != null)
            {
                listener.H(name, code, data, first, second, third, flags);
            }
        }

        /// <summary>
        /// Forwards a named value with a code; like every forwarder, it is dropped when there is no
        /// listener.
        /// </summary>
        public virtual void WriteMessageValue(string name, int code, string value)
        {
            if (listener != null)
            {
                listener.A(name, code, value);
            }
        }
    }

}

using System.Collections.Generic;
using System.Data.Common;
using System.Windows.Forms;

namespace rcp200q
{
    /// <summary>
    /// Represents the connection.
    /// </summary>
    internal sealed class HHL : HHk, HHH
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HHL"/> class.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="version">The version.</param>
        /// <param name="connectionId">The unique ID of the connection.</param>
        public HHL(BP log, byte version, string connectionId)
        {
            m_version = version;
            m_connectionInfoData = new HHF();
            m_connectionId = connectionId;
            m_isConnectionOpen = false;
            m_log = log;
        }

        /// <summary>
        /// Called by the <see cref="HHC"/> instance to initialize the object.
        /// </summary>
        /// <param name="connectionInfo">The connection information.</param>
        public void t(HHI connectionInfo)
        {
            m_connectionInfo = connectionInfo;
        }

        /// <summary>
        /// Opens the connection.
        /// </summary>
        public void y()
        {
            this.InitializeTcpClient();
            m_streamPool = new HHn();
            Hkq startupMessage = this.SendStartup();
            this.CheckError(startupMessage);

            if (startupMessage is HkM)
            {
                startupMessage = Login((startupMessage as HkM).a());
                this.CheckError(startupMessage);
            }

            // Register to events if needed.
            if (this.m_connectionInfo.cyr &&
                (startupMessage is Hnj || startupMessage is HHS))
            {
                startupMessage = RegisterEvents();
                this.CheckError(startupMessage);
            }

            new HLn(this).f();

            if (!nR.GT(this.m_connectionInfo.W))
            {
                startupMessage = ExecuteCql("USE " + this.m_connectionInfo.W, null, null);
                this.CheckError(startupMessage);
                this.m_connectionInfoData.l = (startupMessage as HnP).K();
            }

            m_isConnectionOpen = true;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void q()
        {
            if (m_tcpClient.K())
            {
                m_tcpClient.P();
            }

            m_isConnectionOpen = false;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:HHL"/> is connected.
        /// </summary>
        public bool D()
        {
            return m_isConnectionOpen;
        }

        public HnP i(string cql, HnD queryArguments)
        {
            return this.y(cql, (byte[])null, queryArguments);
        }

        /// <summary>
        /// Prepares the CQL to be executed.
        /// </summary>
        /// <param name="cql">The CQL to prepare.</param>
        /// <returns>The result.</returns>
        public HnP i(string cql)
        {
            Hny prepareMessage = new Hny(m_version, this.NextStreamId(), this.O().J, cql);
            Hkq response = this.SendRequest(prepareMessage);
            this.ReleaseStreamId(response.f().R());
            this.CheckError(response);

            if (response is HnP)
            {
                return response as HnP;
            }

            this.Tz(0, "Unknown response.");
            throw HHP.q("prepare", "Unknown response.");
        }

        /// <summary>
        /// Executes the prepared statement.
        /// </summary>
        /// <param name="preparedStatement">The prepared statement.</param>
        /// <param name="executeArguments">The execute arguments.</param>
        /// <returns>The result.</returns>
        public HnP f(HFq preparedStatement, ejv executeArguments)
        {
            HFu queryMessage = new HFu(m_version, this.NextStreamId(), this.O().J, preparedStatement, executeArguments);
            Hkq response = this.SendRequest(queryMessage);
            this.ReleaseStreamId(response.f().R());
            this.CheckError(response);
            if (response is HnP)
            {
                return response as HnP;
            }

            this.Tz(0, "Unknown response.");
            throw HHP.q("prepare", "Unknown response.");
        }

        /// <summary>
        /// Executes the CQL and checks whether the Cassandra server returns an error.
        /// </summary>
        /// <param name="cql">The CQL.</param>
        /// <param name="id">The unique ID of the prepare.</param>
        /// <param name="queryArguments">The execute query arguments.</param>
        /// <returns>The result if the CQL is executed and succeeds.</returns>
        public HnP y(string cql, byte[] id, HnD queryArguments)
        {
            Hkq response = this.ExecuteCql(cql, id, queryArguments);
            this.CheckError(response);
            if (response is HnP)
            {
                return response as HnP;
            }

            this.Tz(0, "Unknown response.");
            throw HHP.q("executeQuery", "Unknown response.");
        }

        /// <summary>
        /// Executes the CQL query.
        /// </summary>
        /// <param name="cql">The CQL query.</param>
        /// <returns>The response of the Cassandra server.</returns>
        public Hkq B(string cql)
        {
            this.Tz(2, nR.xV("CQL query: [{0}].", cql));

            Hng executeQueryMessage = new Hng(m_version, this.NextStreamId(), this.O().J, cql, this.O().cys, null);
            Hkq response = this.SendRequest(executeQueryMessage);
            this.ReleaseStreamId(response.f().R());
            return response;
        }

        /// <summary>
        /// Executes the batch queries.
        /// </summary>
        /// <param name="queries">The CQL queries.</param>
        /// <param name="queryArguments">The arguments of the queries.</param>
        /// <returns>The response of the Cassandra server.</returns>
        public Hkq C(eLF<string> queries, eLF<HnD> queryArguments)
        {
            if (m_log != null)
            {
                // Logs the query.
                kDq queryBuilder = new kDq();
                using (kDv<string> enumerator = queries.f())
                {
                    while (enumerator.MoveNext())
                    {
                        queryBuilder.wG(enumerator.Current);
                        queryBuilder.wG(nR.atx);
                    }
                }

                this.Tz(2, nR.xV("CQL batch queries: [{0}].", queryBuilder.ToString()));
            }

            HHe executeBatchQueryMessage = new HHe(m_version, this.NextStreamId(), this.O().J, queries, queryArguments);

            Hkq response = this.SendRequest(executeBatchQueryMessage);
            this.ReleaseStreamId(response.f().R());
            return response;
        }

        /// <summary>
        /// Gets the connection information.
        /// </summary>
        /// <returns>The connection information.</returns>
        public HHI O()
        {
            return m_connectionInfo;
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        public byte K()
        {
            return m_version;
        }

        private short NextStreamId()
        {
            short streamId;

            if (m_streamPool.L())
            {
                throw HHP.q("executeQuery", "The stream Id reached the maximum value.");
            }

            streamId = m_streamPool.W();
            return streamId;
        }

        private void ReleaseStreamId(short streamId)
        {
            m_streamPool.y(streamId);
        }

        /// <summary>
        /// Initializes the TCP client.
        /// </summary>
        private void InitializeTcpClient()
        {
            m_tcpClient = new Hwc(m_connectionInfo.e, m_connectionInfo.y);

            if (!nR.GT(m_connectionInfo.h))
            {
                // Server is specified and use it.
                m_tcpClient.ot(m_connectionInfo.h);
                m_tcpClient.oB(m_connectionInfo.cyq);
                if (!nR.GT(m_connectionInfo.Y))
                {
                    // User and password.
                    m_tcpClient.oR(m_connectionInfo.Y);
                    m_tcpClient.oP(m_connectionInfo.R);
                }

                string firewallType = m_connectionInfo.Q;

                if (kDP.O(firewallType, "none"))
                {
                    m_tcpClient.oD(0);
                }
                else if (kDP.O(firewallType, "tunnel"))
                {
                    m_tcpClient.oD(1);
                }
                else if (kDP.O(firewallType, "socks4"))
                {
                    m_tcpClient.oD(2);
                }
                else if (kDP.O(firewallType, "socks5"))
                {
                    m_tcpClient.oD(3);
                }
            }

            if (m_connectionInfo.czg)
            {
                if (!nR.GT(m_connectionInfo.C))
                {
                    m_tcpClient.x(m_connectionInfo.D, m_connectionInfo.C, m_connectionInfo.u, m_connectionInfo.Z);
                }

                m_tcpClient.U(m_connectionInfo.@do);
                m_tcpClient.oK("AUTOMATIC");
            }
            else
            {
                m_tcpClient.oK("NONE");
            }

            if (m_connectionInfo.cyz)
            {
                m_tcpClient.K(true);
                m_tcpClient.t(m_connectionInfo.ds);
                m_tcpClient.B(m_connectionInfo.cza);
                m_tcpClient.R(m_connectionInfo.de);

                if (nR.GT(m_connectionInfo.dg) || nR.lF("Password", m_connectionInfo.dg))
                {
                    m_tcpClient.P(m_connectionInfo.dW);
                }

                m_tcpClient.D(m_connectionInfo.dN);

                if (m_connectionInfo.X >= 5)
                {
                    m_tcpClient.q("LogSSHPackets=true");
                }

                if (!nR.GT(m_connectionInfo.dj) && nR.lF("PUBLIC_KEY", m_connectionInfo.dg))
                {
                    m_tcpClient.h(m_connectionInfo.czb, m_connectionInfo.dj, m_connectionInfo.dh, m_connectionInfo.dY);
                }

                if (!nR.GT(m_connectionInfo.dg))
                {
                    m_tcpClient.i(m_connectionInfo.dg);
                }
            }

            m_tcpClient.J(m_connectionId);
            m_tcpClient.V(m_log);
            m_tcpClient.M(m_connectionInfo.czh);

            m_responseReader = new HHu();
            m_tcpClient.h(this.m_responseReader);
        }

        /// <summary>
        /// Sends the start-up message.
        /// </summary>
        /// <returns>The Cassandra response message.</returns>
        private Hkq SendStartup()
        {
            byte tempVersion = m_version;
            Hnx startupMessage = new Hnx(tempVersion, this.NextStreamId());

            Hkq response = this.SendRequest(startupMessage);
            this.ReleaseStreamId(response.f().R());

            // If there is server error because of bad Cassandra protocol version, here it will auto detect the right Cassandra protocol version.

            if (response is HFj)
            {
                int errorCode = (response as HFj).y();

                if (errorCode == 10)
                {
                    // Resends the start-up message.
                    m_tcpClient.P();
                    tempVersion = response.f().E();
                    startupMessage = new Hnx(tempVersion, this.NextStreamId());
                    response = this.SendRequest(startupMessage);
                    this.ReleaseStreamId(response.f().R());
                }
            }

            this.CheckError(response);

            if (response is Hnj || response is HkM)
            {
                m_version = tempVersion;
                return response;
            }

            throw HHP.q("startup", "Unknown response.");
        }

        /// <summary>
        /// Registers the events.
        /// </summary>
        /// <returns>The result message.</returns>
        private Hkq RegisterEvents()
        {
            HnB registerMessage = new HnB(m_version, this.NextStreamId());
            Hkq response = this.SendRequest(registerMessage);
            this.ReleaseStreamId(response.f().R());

            if (response is HFj)
            {
                throw HHP.q("registerEvents", "The CQL error message is '{0}'.", (response as HFj).q());
            }

            if (response is Hnj)
            {
                return response;
            }

            throw HHP.q("registerEvents", "Unknown response.");
        }

        /// <summary>
        /// Logins with the credentials.
        /// </summary>
        /// <param name="authenticator">The authenticator requested by the server.</param>
        private Hkq Login(string authenticator)
        {
            Hkq response = null;
            Hkz loginMessage = null;

            // Uses the basic security.
            if (nR.lF(this.m_connectionInfo.dl, "basic") || nR.lF(this.m_connectionInfo.dl, "dse"))
            {
                HHc credentialsBuilder = new HHc();
                byte[] credentials = credentialsBuilder.uH(new string[] { this.m_connectionInfo.B, this.m_connectionInfo.F });
                loginMessage = new Hkz(m_version, credentials, this.NextStreamId());
                response = this.SendRequest(loginMessage);
            }
            else if (nR.lF(this.m_connectionInfo.dl, "kerberos"))
            {
                HwA gSSConfig = new HwA(88, m_connectionInfo.dd, m_connectionInfo.dp, m_connectionInfo.B, m_connectionInfo.dk, m_connectionInfo.F, m_connectionInfo.dA, false, m_connectionInfo.e);
                HcH gSSAPIHandler = new HcH(gSSConfig);
                gSSAPIHandler.dG(false);
                HkA challenge = null;
                do
                {
                    response = this.SendRequest(new Hkz(m_version, gSSAPIHandler.de(), this.NextStreamId()));

                    if (response is HkA)
                    {
                        challenge = response as HkA;
                        gSSAPIHandler.dr(challenge.L());
                    }
                    else
                    {
                        break;
                    }
                }
                while (!gSSAPIHandler.@do());
            }
            else if (nR.lF(this.m_connectionInfo.dl, "ldap"))
            {
                Hnt ldapClient = new Hnt(m_connectionInfo);
                ldapClient.L(m_connectionInfo.dT, m_connectionInfo.dx);
                string dn = ldapClient.i(m_connectionInfo.di, m_connectionInfo.dm + m_connectionInfo.B);
                ldapClient.L(dn, m_connectionInfo.F);
                HHc credentialsBuilder = new HHc();
                byte[] credentials = credentialsBuilder.uH(new string[] { m_connectionInfo.B, m_connectionInfo.F });
                loginMessage = new Hkz(m_version, credentials, this.NextStreamId());
                response = this.SendRequest(loginMessage);
            }

            this.ReleaseStreamId(response.f().R());

            if (response is HFj)
            {
                throw HHP.q("registerEvents", "The CQL error message is '{0}'.", (response as HFj).q());
            }

            if (response is HHS)
            {
                return response;
            }

            throw HHP.q("login", "Unknown response.");
        }

        /// <summary>
        /// Executes the CQL.
        /// </summary>
        /// <param name="cql">The CQL.</param>
        /// <param name="id">The unique ID of the prepare.</param>
        /// <param name="queryArguments">The execute query arguments.</param>
        /// <returns>The response of the Cassandra server.</returns>
        private Hkq ExecuteCql(string cql, byte[] id, HnD queryArguments)
        {
            if (null == id)
            {
                this.Tz(2, nR.xV("CQL query: [{0}].", cql));
            }

            Hng executeQueryMessage = new Hng(m_version, this.NextStreamId(), this.O().J, cql, this.O().cys, id);

            if (queryArguments != null && queryArguments.V() > 0)
            {
                executeQueryMessage.f(queryArguments.x(), queryArguments.t(), queryArguments.S());
            }

            Hkq response = this.SendRequest(executeQueryMessage);
            this.ReleaseStreamId(response.f().R());
            return response;
        }

        /// <summary>
        /// Sends the request message.
        /// </summary>
        /// <param name="requestMessage">The request message.</param>
        /// <returns>The response message.</returns>
        private Hkq SendRequest(Hkx requestMessage)
        {
            if (!m_tcpClient.K())
            {
                m_tcpClient.oq(true);
                if (m_connectionInfo.cyz)
                {
                    m_tcpClient.M();
                }

                if (!m_tcpClient.K())
                {
                    throw HHP.q("sendRequest", "The connection is not open.");
                }
            }

            HwH writer = new HwL();
            requestMessage.wz(writer);
            byte[] request = requestMessage.t(writer);
            HHM currentStreamInfo = new HHM(m_connectionInfo.czh, this);
            m_responseReader.K(string.Concat(requestMessage.W()), currentStreamInfo);
            m_tcpClient.g(request);

            // Gets all the log messages.
            m_logMessages.Clear();
            Hkq result = HLR.L(currentStreamInfo, m_logMessages);

            using (kDv<string> enumerator = m_logMessages.f())
            {
                while (enumerator.MoveNext())
                {
                    Tz(1, enumerator.Current);
                }
            }

            // Frees the response slot of the request message.
            m_responseReader.S(string.Concat(requestMessage.W()));

            return result;
        }

        /// <summary>
        /// Checks if the returned result contains any error and adds the corresponding log messages if there exist any.
        /// </summary>
        /// <param name="result">The result to be checked.</param>
        private void CheckError(Hkq result)
        {
            if (result is HFj)
            {
                Tz(0, HHP.L("The CQL error message is '{0}'.", (result as HFj).q()));
                kDq logMessageBuilder = new kDq();
                using (kDv<string> enumerator = m_logMessages.f())
                {
                    while (enumerator.MoveNext())
                    {
                        if (logMessageBuilder.y() > 0)
                        {
                            logMessageBuilder.wG(";");
                        }

                        logMessageBuilder.wG(enumerator.Current);
                    }
                }

                if (logMessageBuilder.y() > 0)
                {
                    string errorMessage = "{0}. {1}";
                    errorMessage = nR.xV(errorMessage, (result as HFj).q(), logMessageBuilder.ToString());

                    throw HHP.q("checkError", "The CQL error message is '{0}'.", errorMessage);
                }

                throw HHP.q("checkError", "The CQL error message is '{0}'.", (result as HFj).q());
            }
        }

        /// <summary>
        /// Writes the log file.
        /// </summary>
        /// <param name="level">The logging level.</param>
        /// <param name="content">The logging content.</param>
        public void Tz(int level, string content)
        {
            if (m_log != null)
            {
                m_log.rs(level, "[Connection: " + m_connectionId + "]", content);
            }
        }

        public bool us()
        {
            return m_tcpClient.K();
        }

        /// <summary>
        /// The version.
        /// </summary>
        private byte m_version;

        /// <summary>
        /// The TCP client.
        /// </summary>
        private Hwc m_tcpClient;

        /// <summary>
        /// The pool of the stream IDs.
        /// </summary>
        private HHn m_streamPool;

        /// <summary>
        /// The log.
        /// </summary>
        private BP m_log;

        /// <summary>
        /// The state (i.e. state) of the connection.
        /// </summary>
        private HHF m_connectionInfoData;

        private bool m_isConnectionOpen;

        /// <summary>
        /// The unique ID of the connection.
        /// </summary>
        private string m_connectionId;

        /// <summary>
        /// Contains the connection information.
        /// </summary>
        private HHI m_connectionInfo;

        /// <summary>
        /// The response reader that knows how to read the result from.
        /// </summary>
        private HHu m_responseReader;

        /// <summary>
        /// Contains some logging messages of the request sent.
        /// </summary>
        private eLF<string> m_logMessages = new eLF<string>();
    }

    /// <summary>
    /// Represents the connection information data.
    /// </summary>
    internal sealed class HHF
    {
        #region Public Fields
        
        /// <summary>
        /// The prepared statement ID.
        /// </summary>
        public string l = null;

        #endregion
    }

    /// <summary>
    /// Returns the some unused stream ID between 0 to 127.
    /// </summary>
    internal sealed class HHn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HHn"/> class.
        /// </summary>
        public HHn()
        {
            m_streamPool = new eLF<short>();

            short tempIndex = 0;

            while (tempIndex <= 0x7F)
            {
                m_streamPool.Add(tempIndex);
                tempIndex++;
            }
        }

        /// <summary>
        /// Gets the next stream ID from the stream pool.
        /// </summary>
        /// <returns>
        /// The next stream ID from the stream pool.
        /// </returns>
        public short W()
        {
            lock (m_syncRoot)
            {
                if (m_streamPool.jN() > 0)
                {
                    short result = m_streamPool.cH(0);
                    m_streamPool.Remove(0);
                    return result;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Determines whether the stream pool is empty.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the stream pool is empty; otherwise, <c>false</c>.
        /// </returns>
        public bool L()
        {
            lock (m_syncRoot)
            {
                return m_streamPool.jN() == 0;
            }
        }

        /// <summary>
        /// Puts a stream ID into the stream pool.
        /// </summary>
        /// <param name="streamId">The stream ID to put into the pool.</param>
        public void y(short streamId)
        {
            lock (m_syncRoot)
            {
                m_streamPool.g(0, streamId);
            }
        }

        /// <summary>
        /// Contains all the stream IDs.
        /// </summary>
        private eLF<short> m_streamPool;

        object m_syncRoot = new object();
    }

    internal abstract class HHw
    {
        public abstract byte[] uH(object arguments);
    }

    internal sealed class HHc : HHw
    {
        public override byte[] uH(object arguments)
        {
            string username = (arguments as string[])[0];
            string password = (arguments as string[])[1];

            HwL credentialsBuilder = new HwL();
            // writes AuthenticationId is NULL
            credentialsBuilder.ue(0);

            if (username != null)
            {
                credentialsBuilder.cT(username, HLR.dah);
            }

            // writes AuthorizationId is NULL
            credentialsBuilder.ue(0);

            if (password != null)
            {
                credentialsBuilder.cT(password, HLR.dah);
            }

            byte[] result = credentialsBuilder.pm();
            return result;
        }
    }
}

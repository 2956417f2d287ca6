/*
 * Routes configuration and certificate calls to many component types by testing an untyped object
 * against each type in turn and forwarding to that type's own method. ReadSetting passes one
 * string to a per-type method and returns its result. ApplyCertificate passes one string, and
 * ApplyComponentOption passes a numeric request type with three strings. All three throw a plain
 * System.Exception when no branch matches. ApplyFromSettings picks a certificate value from
 * connection options and hands it to ApplyServerCertificates, which tries ApplyCertificate, then
 * ApplyComponentOption if needed, then ReadSetting, logging each failure instead of rethrowing.
 */
using System.Runtime.CompilerServices;
using DataProvider;
namespace DataProvider
{
    /// <summary>
    /// Has only static members and no fields, so each method works only on the object, strings and
    /// logger passed in.
    /// </summary>
    internal class CertificateConfigurator
    {


        /// <summary>
        /// Writes two entries under LogEntry.SslCertificateLog, both with the level value 1: first
        /// a fixed text through a, with an empty argument array, then the exception itself through
        /// bV. With a null logger nothing is written and the exception is dropped, so a caller that
        /// needs the failure surfaced must log or rethrow it itself.
        /// </summary>
        public static void ReportInitFailure(Logger logger, System.Exception e) {
           if (logger != null) {
               logger.a(1, LogEntry.SslCertificateLog, "Failed to initialize platform SSL validator.", new object[0]);
               logger.bV(1, LogEntry.SslCertificateLog, e);
            }
        }

        /// <summary>
        /// Finds the first listed type that t is an instance of and returns whatever that type's
        /// one-string method returns for item. The method differs by type, so the same item string
        /// may be handled differently by each component. Order matters: if one listed type derives
        /// from another listed earlier, only the earlier test can ever fire for it. Every type
        /// accepted by ApplyCertificate and ApplyComponentOption also has a branch here, which
        /// ApplyServerCertificates relies on when it sends its SSLServerCACerts string through this
        /// method.
        /// </summary>
        public static string ReadSetting(object t, string item) {
            // Each branch casts to the type it has just tested, so the cast cannot fail, and the
            // branch returns immediately, so at most one method runs per call.
            if (t is SslStreamHandler) {
                return ((SslStreamHandler)t).rN(item);
            }

            if (t is ConfigBuilder) {
                return ((ConfigBuilder)t).J(item);
            }

            if (t is ArchiveForwarder) {
                return ((ArchiveForwarder)t).Query(item);
            }

            // FtpClientBase, ClientSessionWrapper and FileTransferClient route to a method named
            // SendCommand, as do StorageClient and SshSessionWrapper further down.
            if (t is FtpClientBase) {
                return ((FtpClientBase)t).SendCommand(item);
            }

            if (t is ClientSessionWrapper) {
                return ((ClientSessionWrapper)t).SendCommand(item);
            }

            if (t is FileTransferClient) {
                return ((FileTransferClient)t).SendCommand(item);
            }

            if (t is SslServerBinding) {
                return ((SslServerBinding)t).A(item);
            }

            if (t is SslClientBinding) {
                return ((SslClientBinding)t).l(item);
            }

            if (t is SslKeyProvider) {
                return ((SslKeyProvider)t).K(item);
            }

            if (t is SslHandshakeOptions) {
                return ((SslHandshakeOptions)t).bye(item);
            }

            if (t is SslSessionCache) {
				return ((SslSessionCache)t).s(item);
            }

            if (t is SslRevocationChecker) {
                return ((SslRevocationChecker)t).bye(item);
            }

            if (t is SessionAdapter) {
                return ((SessionAdapter)t).QueryValue(item);
            }

            if (t is ReceiptAdapter) {
                return ((ReceiptAdapter)t).QueryValue(item);
            }

            if (t is UserMessageAdapter) {
                return ((UserMessageAdapter)t).QueryValue(item);
            }

            if (t is SignalAdapter) {
                return ((SignalAdapter)t).QueryValue(item);
            }

            if (t is EndpointAdapter) {
                return ((EndpointAdapter)t).QueryValue(item);
            }

            if (t is SubmissionAdapter) {
                return ((SubmissionAdapter)t).QueryValue(item);
            }

            if (t is MessagePartAdapter) {
                return ((MessagePartAdapter)t).QueryValue(item);
            }

            if (t is KeyStoreAdapter) {
                return ((KeyStoreAdapter)t).QueryValue(item);
            }

            if (t is EncryptionAdapter) {
                return ((EncryptionAdapter)t).QueryValue(item);
            }

            if (t is PemEncoderAdapter) {
                return ((PemEncoderAdapter)t).QueryValue(item);
            }

            if (t is RetryAdapter) {
                return ((RetryAdapter)t).QueryValue(item);
            }

            if (t is LogAdapter) {
                return ((LogAdapter)t).QueryValue(item);
            }

            if (t is MessageBodyAdapter) {
                return ((MessageBodyAdapter)t).QueryValue(item);
            }

            if (t is SslAlpnNegotiator) {
                return ((SslAlpnNegotiator)t).F(item);
            }

            if (t is RsaSigner) {
                return ((RsaSigner)t).Y(item);
            }

            if (t is SslSecureChannel) {
                return ((SslSecureChannel)t).v(item);
            }

            if (t is SslCertificateRequest) {
                return ((SslCertificateRequest)t).q(item);
            }

            if (t is SslClientHello) {
                return ((SslClientHello)t).Y(item);
            }

            if (t is SslServerHello) {
                return ((SslServerHello)t).W(item);
            }

            if (t is SslFinishedMessage) {
                return ((SslFinishedMessage)t).byD(item);
            }


            if (t is SslKeyExchange) {
                return ((SslKeyExchange)t).U(item);
            }

            if (t is SslSignatureVerifier) {
                return ((SslSignatureVerifier)t).I(item);
            }

            if (t is SslRandomSource) {
                return ((SslRandomSource)t).x(item);
            }

            if (t is SslBufferPool) {
                return ((SslBufferPool)t).F(item);
            }

            // The archive entry adapters, GzipEntryAdapter here and TarEntryAdapter and
            // ZipEntryAdapter below, all route to ReadText.
            if (t is GzipEntryAdapter) {
                return ((GzipEntryAdapter)t).ReadText(item);
            }

            if (t is HmacSigner) {
                return ((HmacSigner)t).I(item);
            }

            if (t is RecordForwarder) {
                return ((RecordForwarder)t).Query(item);
            }

            if (t is ResultForwarder) {
                return ((ResultForwarder)t).Lookup(item);
            }

            if (t is BufferForwarder) {
                return ((BufferForwarder)t).Fetch(item);
            }

            if (t is SslAesCipher) {
                return ((SslAesCipher)t).C(item);
            }

            if (t is ListForwarder) {
                return ((ListForwarder)t).Search(item);
            }

            if (t is JsonDocument) {
                return ((JsonDocument)t).C(item);
            }

			if (t is TokenForwarder) {
                return ((TokenForwarder)t).Read(item);
            }

            if (t is PageForwarder) {
                return ((PageForwarder)t).Evaluate(item);
            }

            if (t is ContextForwarder) {
                return ((ContextForwarder)t).Resolve(item);
            }

            if (t is FolderForwarder) {
                return ((FolderForwarder)t).Query(item);
            }

            if (t is FileForwarder) {
                return ((FileForwarder)t).Lookup(item);
            }

            if (t is TableForwarder) {
                return ((TableForwarder)t).Find(item);
            }

            if (t is StreamForwarder) {
                return ((StreamForwarder)t).Lookup(item);
            }

            if (t is PackageForwarder) {
                return ((PackageForwarder)t).Query(item);
            }

            if (t is SettingForwarder){
                return ((SettingForwarder)t).Query(item);
            }

            if (t is ExportForwarder) {
                return ((ExportForwarder)t).Query(item);
            }

            if (t is SslConnectionPool) {
                return ((SslConnectionPool)t).B(item);
            }

            if (t is SslSessionTicket) {
                return ((SslSessionTicket)t).byb(item);
            }

            if (t is SslResumptionCache) {
                return ((SslResumptionCache)t).U(item);
            }

            if (t is SslCertChainCache) {
                return ((SslCertChainCache)t).U(item);
            }

            if (t is SslTrustAnchor) {
				return ((SslTrustAnchor)t).q(item);
			}

            if (t is SslIssuerResolver) {
                return ((SslIssuerResolver)t).r(item);
            }

            if (t is CertificateSigner) {
                return ((CertificateSigner)t).U(item);
            }

            if (t is SslPolicyEvaluator) {
                return ((SslPolicyEvaluator)t).x(item);
            }

            if (t is StorageClient) {
                return ((StorageClient)t).SendCommand(item);
            }

            if (t is SslEndpointIdentity) {
                return ((SslEndpointIdentity)t).m(item);
            }

            if (t is SslOcspStapler) {
                return ((SslOcspStapler)t).U(item);
            }

            if (t is SslCrlCache) {
                return ((SslCrlCache)t).U(item);
            }

            if (t is SessionForwarder) {
                return ((SessionForwarder)t).Fetch(item);
            }

            if (t is SshSessionWrapper) {
                return ((SshSessionWrapper)t).SendCommand(item);
            }

            if (t is SftpForwarder) {
                return ((SftpForwarder)t).Fetch(item);
            }

            if (t is SslStreamAdapter) {
                return ((SslStreamAdapter)t).C(item);
            }

            if (t is MailboxForwarder) {
                return ((MailboxForwarder)t).Fetch(item);
            }

            if (t is CipherForwarder) {
                return ((CipherForwarder)t).Transform(item);
            }

            if (t is TransferForwarder) {
                return ((TransferForwarder)t).Process(item);
            }

            if (t is ChannelForwarder2) {
                return ((ChannelForwarder2)t).Read(item);
            }

            if (t is ConnectionForwarder) {
                return ((ConnectionForwarder)t).Read(item);
            }

            if (t is AuthForwarder) {
                return ((AuthForwarder)t).Read(item);
            }

            if (t is SslDigestProvider) {
                return ((SslDigestProvider)t).U(item);
            }

            if (t is ClientForwarder) {
                return ((ClientForwarder)t).Fetch(item);
            }

            if (t is ServerForwarder) {
                return ((ServerForwarder)t).Read(item);
            }

            if (t is SslChangeCipherSpec) {
                return ((SslChangeCipherSpec)t).q(item);
            }

            if (t is SslErrorReporter) {
                return ((SslErrorReporter)t).v(item);
            }

            if (t is SslCipherBinding){
                return ((SslCipherBinding)t).j(item);
            }

            if (t is SslSessionResumer) {
                return ((SslSessionResumer)t).bye(item);
            }

            if (t is TarEntryAdapter) {
                return ((TarEntryAdapter)t).ReadText(item);
            }

            if (t is SslNegotiationTimer) {
                return ((SslNegotiationTimer)t).q(item);
            }

            if (t is SslHandshakeLogger) {
                return ((SslHandshakeLogger)t).r(item);
            }

            if (t is SslStateMachine) {
                return ((SslStateMachine)t).U(item);
            }

            if (t is SslConnectionState) {
                return ((SslConnectionState)t).m(item);
            }

            if (t is SslDataTransfer) {
                return ((SslDataTransfer)t).l(item);
            }

            if (t is SslPaddingScheme) {
                return ((SslPaddingScheme)t).byb(item);
            }

            if (t is SslIvGenerator) {
                return ((SslIvGenerator)t).n(item);
            }

            if (t is SslMessageAuthenticator) {
                return ((SslMessageAuthenticator)t).E(item);
            }

            if (t is SslWriteBuffer) {
                return ((SslWriteBuffer)t).K(item);
            }

            if (t is SslReadBuffer) {
                return ((SslReadBuffer)t).q(item);
            }

            if (t is SslShutdownHandler) {
                return ((SslShutdownHandler)t).B(item);
            }

            if (t is SslRenegotiationGuard){
                return ((SslRenegotiationGuard)t).s(item);
            }

            if (t is XmlNavigator) {
                return ((XmlNavigator)t).AA(item);
            }

            if (t is SslPolicyLoader) {
                return ((SslPolicyLoader)t).T(item);
            }

            if (t is SslConfigWatcher) {
                return ((SslConfigWatcher)t).B(item);
            }

            if (t is SslPlatformBridge) {
                return ((SslPlatformBridge)t).F(item);
            }

            if (t is SslNativeContext) {
                return ((SslNativeContext)t).W(item);
            }

            if (t is ZipEntryAdapter) {
                return ((ZipEntryAdapter)t).ReadText(item);
            }

            if (t is SamlRequestBuilder) {
                return ((SamlRequestBuilder)t).C(item);
            }

            // Reached for null and for any type without a branch. With null, the concatenation
            // yields an empty name, giving "Object  is not a configurable component".
            // ApplyServerCertificates catches this exception and logs it.
            throw new System.Exception("Object " + t + " is not a configurable component");
        }


        /// <summary>
        /// Covers a smaller set of types than ReadSetting and forwards str to each type's
        /// one-string method. It returns nothing, so success shows only as not throwing.
        /// ApplyServerCertificates uses that: a normal return sets its flag and skips the
        /// ApplyComponentOption fallback.
        /// </summary>
        public static void ApplyCertificate(object t, string str) {
            // Tests run top to bottom and each branch returns right after its call, so only the
            // first matching type's method is invoked.
            if (t is SslStreamHandler) {
                ((SslStreamHandler)t).rM(str);
                return;
            }

            if (t is ConfigBuilder) {
                ((ConfigBuilder)t).t(str);
                return;
            }

            if (t is ArchiveForwarder) {
                ((ArchiveForwarder)t).PushText(str);
                return;
            }

            // The client types FtpClientBase, ClientSessionWrapper, FileTransferClient and
            // StorageClient forward str to LoadServerCertificateFile, while the other types use
            // their own one-string methods.
            if (t is FtpClientBase) {
                ((FtpClientBase)t).LoadServerCertificateFile(str);
                return;
            }

            if (t is ClientSessionWrapper) {
                ((ClientSessionWrapper)t).LoadServerCertificateFile(str);
                return;
            }

            if (t is FileTransferClient) {
                ((FileTransferClient)t).LoadServerCertificateFile(str);
                return;
            }

            if (t is SslServerBinding) {
                ((SslServerBinding)t).U(str);
                return;
            }

            if (t is SslClientBinding) {
                ((SslClientBinding)t).q(str);
                return;
            }

            if (t is SslHandshakeOptions) {
                ((SslHandshakeOptions)t).byb(str);
                return;
            }

            if (t is SslSessionCache) {
                ((SslSessionCache)t).I(str);
                return;
            }

            if (t is SslRevocationChecker) {
                ((SslRevocationChecker)t).byb(str);
                return;
            }

            if (t is SessionAdapter) {
                ((SessionAdapter)t).AddSegment(str);
                return;
            }

            if (t is ReceiptAdapter) {
                ((ReceiptAdapter)t).AddEntry(str);
                return;
            }

            if (t is UserMessageAdapter) {
                ((UserMessageAdapter)t).AddEntry(str);
                return;
            }

            if (t is EndpointAdapter) {
                ((EndpointAdapter)t).AddEntry(str);
                return;
            }

            if (t is SubmissionAdapter) {
                ((SubmissionAdapter)t).AddEntry(str);
                return;
            }

            if (t is EncryptionAdapter) {
                ((EncryptionAdapter)t).AddText(str);
                return;
            }

            if (t is MessageBodyAdapter) {
                ((MessageBodyAdapter)t).AddText(str);
                return;
            }

            if (t is SslRandomSource) {
                ((SslRandomSource)t).v(str);
                return;
            }

            if (t is SslBufferPool) {
                ((SslBufferPool)t).I(str);
                return;
            }

            if (t is FileForwarder) {
                ((FileForwarder)t).Append(str);
                return;
            }

            // StreamForwarder receives str through Delete, and in ApplyComponentOption through
            // DeleteEntry. The dispatcher passes the value on unchanged either way.
            if (t is StreamForwarder) {
                ((StreamForwarder)t).Delete(str);
                return;
            }

            if (t is ExportForwarder) {
                ((ExportForwarder)t).Add(str);
                return;
            }

            if (t is SslIssuerResolver) {
                ((SslIssuerResolver)t).U(str);
                return;
            }

            if (t is SslPolicyEvaluator) {
                ((SslPolicyEvaluator)t).j(str);
                return;
            }

            if (t is StorageClient) {
                ((StorageClient)t).LoadServerCertificateFile(str);
                return;
            }

            if (t is SslEndpointIdentity) {
                ((SslEndpointIdentity)t).n(str);
                return;
            }

            if (t is SslStreamAdapter) {
                ((SslStreamAdapter)t).Y(str);
                return;
            }

            if (t is MailboxForwarder) {
                ((MailboxForwarder)t).SendCommand(str);
                return;
            }

            if (t is TransferForwarder) {
                ((TransferForwarder)t).SendPath(str);
                return;
            }

            if (t is ConnectionForwarder) {
                ((ConnectionForwarder)t).SendText(str);
                return;
            }

            if (t is SslDigestProvider) {
                ((SslDigestProvider)t).K(str);
                return;
            }

            if (t is SslCipherBinding) {
                ((SslCipherBinding)t).g(str);
                return;
            }

            if (t is SslSessionResumer) {
                ((SslSessionResumer)t).byb(str);
                return;
            }

            if (t is SslMessageAuthenticator) {
                ((SslMessageAuthenticator)t).U(str);
                return;
            }

            if (t is SslPlatformBridge) {
                ((SslPlatformBridge)t).j(str);
                return;
            }

            // Thrown for null or for a type without a branch, including types that ReadSetting
            // does accept, such as SslKeyProvider or JsonDocument.
            throw new System.Exception("Object " + t + " is not an SSL-enabled component");
        }
        /// <summary>
        /// Accepts the same types, tested in the same order, as ApplyCertificate and forwards
        /// requestType and the three strings unchanged to each type's four-argument method. How
        /// requestType and the strings are read is up to the target's method, not this dispatcher.
        /// ApplyServerCertificates calls it with requestType 9, the tU result as cert, an empty
        /// certServer and * as certClient.
        /// </summary>
        public static void ApplyComponentOption(object target, int requestType, string cert, string certServer, string certClient) {
            if (target is SslStreamHandler) {
                ((SslStreamHandler)target).P(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is ConfigBuilder) {
                ((ConfigBuilder)target).Y(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is ArchiveForwarder) {
                ((ArchiveForwarder)target).PushEntry(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is FtpClientBase) {
                ((FtpClientBase)target).SetServerCertificate(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is ClientSessionWrapper) {
                ((ClientSessionWrapper)target).SetServerCertificate(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is FileTransferClient) {
                ((FileTransferClient)target).SetServerCertificate(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslServerBinding) {
                ((SslServerBinding)target).U(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslClientBinding) {
                ((SslClientBinding)target).r(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslHandshakeOptions) {
                ((SslHandshakeOptions)target).q(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslSessionCache) {
                ((SslSessionCache)target).g(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslRevocationChecker) {
                ((SslRevocationChecker)target).U(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SessionAdapter) {
                ((SessionAdapter)target).AddRecord(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is ReceiptAdapter) {
                ((ReceiptAdapter)target).AddRecord(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is UserMessageAdapter) {
                ((UserMessageAdapter)target).AddRecord(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is EndpointAdapter) {
                ((EndpointAdapter)target).AddRecord(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SubmissionAdapter) {
                ((SubmissionAdapter)target).AddRecord(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is EncryptionAdapter) {
                ((EncryptionAdapter)target).AddRecord(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is MessageBodyAdapter) {
                ((MessageBodyAdapter)target).AddRecord(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslRandomSource) {
                ((SslRandomSource)target).A(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslBufferPool) {
                ((SslBufferPool)target).v(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is FileForwarder) {
                ((FileForwarder)target).AppendEntry(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is StreamForwarder) {
                ((StreamForwarder)target).DeleteEntry(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is ExportForwarder) {
                ((ExportForwarder)target).AddEntry(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslIssuerResolver) {
                ((SslIssuerResolver)target).U(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslPolicyEvaluator) {
                ((SslPolicyEvaluator)target).q(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is StorageClient) {
                ((StorageClient)target).SetServerCertificate(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslEndpointIdentity) {
                ((SslEndpointIdentity)target).QX(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslStreamAdapter) {
                ((SslStreamAdapter)target).Q(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is MailboxForwarder) {
                ((MailboxForwarder)target).SendRequest(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is TransferForwarder) {
                ((TransferForwarder)target).SendOperation(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is ConnectionForwarder) {
                ((ConnectionForwarder)target).SendFrame(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslDigestProvider) {
                ((SslDigestProvider)target).P(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslCipherBinding) {
                ((SslCipherBinding)target).D(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslSessionResumer) {
                ((SslSessionResumer)target).q(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslMessageAuthenticator) {
                ((SslMessageAuthenticator)target).q(requestType, cert, certServer, certClient);
                return;
            }
            
            if (target is SslPlatformBridge) {
                ((SslPlatformBridge)target).V(requestType, cert, certServer, certClient);
                return;
            }
            
            // Same failure as ApplyCertificate, including for a null target, so a type that fails
            // there also fails here. In ApplyServerCertificates the two failures are caught and
            // logged as separate entries.
            throw new System.Exception("Object " + target + " is not an SSL-enabled component");

        }

		/// <summary>
		/// Reads the certificate value and the event log from m_Info's connection settings, then
		/// leaves all applying and error handling to ApplyServerCertificates.
		/// </summary>
		public static void ApplyFromSettings(object target, IDatabase m_Info)
		{
			string str = m_Info.GetConnectionOption("SSLServerCert");
			// When StringUtil.vO is true for the SSLServerCert value, the SSLCert option is read
			// instead, so SSLServerCert takes precedence whenever vO is false for it. The fallback
			// value gets no vO check here because ApplyServerCertificates repeats that check at
			// its start.
			if (StringUtil.vO(str))
			{
				str = m_Info.GetConnectionOption("SSLCert");
			}
			// GetEventLog's result is passed as the logger; ApplyServerCertificates checks it for
			// null before each log call.
			ApplyServerCertificates(target, str, m_Info.GetEventLog());
		}

		/// <summary>
		/// Makes up to three attempts on target, each in its own try block, so a failure in one
		/// never stops the next and no exception from the dispatch calls leaves the method. For
		/// example, with a target type none of the dispatchers list and a path that reaches all
		/// three calls, each call throws. With a logger, that gives three level-4 entries under
		/// SslCertificateLog, tagged File, Encoded and SSLServerCACert.
		/// </summary>
		public static void ApplyServerCertificates(object target, string ssl_server_cert_path, Logger logger)
		{
			// When vO is true for the path, nothing is applied and nothing is logged.
			if (StringUtil.vO(ssl_server_cert_path))
			{
				return;
			}
			// When tA returns true for * and the path, both certificate attempts are skipped, but
			// the SSLServerCACerts step below still runs.
			if (!StringUtil.tA("*", ssl_server_cert_path))
			{
				// flag records whether ApplyCertificate returned normally. It stays false when Y
				// rejects the path or the call throws.
				bool flag = false;
				// ApplyCertificate is tried only when StringUtil.Y is true for the path; otherwise
				// control goes straight to the ApplyComponentOption attempt.
				if (StringUtil.Y(ssl_server_cert_path))
				{
					try
					{
						ApplyCertificate(target, ssl_server_cert_path);
						// Set only after ApplyCertificate returns, so an exception leaves flag
						// false and lets the fallback below run.
						flag = true;
					}
					catch (System.Exception t)
					{
						// With a null logger the failure is swallowed silently; StringUtil.xB
						// supplies the text for the {0} placeholder.
						if (logger != null)
						{
							logger.a(4, LogEntry.SslCertificateLog, "SSLServerCert File: {0}", StringUtil.xB(t));
						}
					}
				}
				// The fallback runs when the first attempt was skipped or failed.
				// ApplyComponentOption never runs after a successful ApplyCertificate.
				if (!flag)
				{
					try
					{
						// The arguments 9, an empty string and * are fixed, and tU is called with
						// false to produce cert. Any exception, including one thrown inside tU, is
						// caught below.
						ApplyComponentOption(target, 9, StringUtil.tU(ssl_server_cert_path, false), "", "*");
					}
					catch (System.Exception t)
					{
						if (logger != null)
						{
							logger.a(4, LogEntry.SslCertificateLog, "SSLServerCert Encoded: {0}", StringUtil.xB(t));
						}
					}
				}
			}
			// Runs for every path that passed the vO check, whether or not either earlier attempt
			// succeeded, and also when the tA test skipped them.
			try
			{
				// The setting goes out as a single string: SSLServerCACerts= followed by tU's
				// result for the path. ReadSetting's return value is discarded, so a failure shows
				// up only as a caught exception and, with a logger, a log entry.
				ReadSetting(target, "SSLServerCACerts=" + StringUtil.tU(ssl_server_cert_path, false));
			}
			catch (System.Exception t)
			{
				if (logger != null)
				{
					logger.a(4, LogEntry.SslCertificateLog, "SSLServerCACert: {0}", StringUtil.xB(t));
				}
			}
		}

        /// <summary>
        /// Returns the object held in SkippingSslHandler.Instance.
        /// </summary>
        public static ISerializer GetDefaultPolicy(AttributeCollection2 c) {
            return SkippingSslHandler.Instance;
        }

        /// <summary>
        /// Returns the same SkippingSslHandler.Instance property as GetDefaultPolicy, so both entry
        /// points yield the object that property provides.
        /// </summary>
        public static ISerializer GetSettingsPolicy(IDatabase c) {
            return SkippingSslHandler.Instance;
        }
    }
}

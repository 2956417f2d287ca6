/*
 * Routes configuration calls to many component types by testing the runtime type of a plain object
 * and calling that type's own method. GetSetting reads a named setting. SetSetting passes a single
 * string value. ApplySslConfiguration passes a store type, store, password and subject. Each of
 * the three tries its types in a fixed order and throws when none match. InstallServerCertificate
 * builds on all three: it tries SetSetting, falls back to ApplySslConfiguration with store type 9,
 * and then sends a CA-certificates entry through GetSetting, logging each failure instead of
 * rethrowing it. The class has no fields of its own, so no state is shared between calls.
 */
namespace QueryRewriting
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Static helper with no fields. The three dispatchers and InstallServerCertificate take the
    /// component as object, so an unsupported type shows up only at run time, as an exception.
    /// </summary>
    internal class SslConfigurator
    {
        /// <summary>
        /// Returns whatever string the matched component's method produces for the given setting
        /// name; nothing here parses or checks the setting text. It covers more types than
        /// SetSetting and ApplySslConfiguration. For example, ProtocolSelector, SslLogSink and Xml
        /// are accepted here but make the other two throw. InstallServerCertificate also calls it
        /// with a "SSLServerCACerts=" plus value string.
        /// </summary>
        static public string GetSetting(object component, string setting)
        {
            // Checks run top to bottom and the first match returns. If an object matches several
            // listed types, the earliest line decides which method runs, so reordering or
            // inserting lines can change behaviour. A null component matches no "is" test and
            // falls through to the throw.
            if (component is ServerCertificateHost) return ((ServerCertificateHost)component).rO(setting);
            if (component is TlsChannel) return ((TlsChannel)component).P(setting);
            if (component is ClientAuthenticator) return ((ClientAuthenticator)component).P(setting);
            if (component is ProxySettings) return ((ProxySettings)component).K(setting);
            if (component is ListenerBinding) return ((ListenerBinding)component).n(setting);
            if (component is SessionCache) return ((SessionCache)component).n(setting);
            if (component is HandshakeOptions) return ((HandshakeOptions)component).m(setting);
            if (component is CipherPolicy) return ((CipherPolicy)component).e(setting);
            if (component is ProtocolSelector) return ((ProtocolSelector)component).v(setting);
            if (component is RevocationChecker) return ((RevocationChecker)component).m(setting);
            if (component is TrustStore) return ((TrustStore)component).P(setting);
            if (component is KeyStore) return ((KeyStore)component).P(setting);
            if (component is SniResolver) return ((SniResolver)component).b(setting);
            if (component is AlpnNegotiator) return ((AlpnNegotiator)component).m(setting);
            if (component is SessionTicketKeys) return ((SessionTicketKeys)component).K(setting);
            if (component is OcspResponder) return ((OcspResponder)component).L(setting);
            if (component is DhParameters) return ((DhParameters)component).T(setting);
            if (component is EcdhCurves) return ((EcdhCurves)component).m(setting);
            if (component is RenegotiationGuard) return ((RenegotiationGuard)component).y(setting);
            if (component is CrlDistributor) return ((CrlDistributor)component).h(setting);
            if (component is CertChainBuilder) return ((CertChainBuilder)component).h(setting);
            if (component is PrivateKeyLoader) return ((PrivateKeyLoader)component).g(setting);
            if (component is SslLogSink) return ((SslLogSink)component).c(setting);
            if (component is CertificateValidator) return ((CertificateValidator)component).j(setting);
            if (component is ClientCertRequester) return ((ClientCertRequester)component).m(setting);
            if (component is HsmBridge) return ((HsmBridge)component).L(setting);
            if (component is CipherSuiteList) return ((CipherSuiteList)component).K(setting);
            if (component is SslEngineAdapter) return ((SslEngineAdapter)component).Etp(setting);
            if (component is BufferPool) return ((BufferPool)component).O(setting);
            if (component is AlertDispatcher) return ((AlertDispatcher)component).m(setting);
            if (component is DtlsOptions) return ((DtlsOptions)component).m(setting);
            if (component is RecordLayer) return ((RecordLayer)component).e(setting);
            if (component is SniHostMap) return ((SniHostMap)component).L(setting);
            if (component is HandshakeLogger) return ((HandshakeLogger)component).O(setting);
            if (component is ContextFactory) return ((ContextFactory)component).K(setting);
            if (component is SslStreamWrapper) return ((SslStreamWrapper)component).P(setting);
            if (component is PeerVerifier) return ((PeerVerifier)component).K(setting);
            if (component is KeyExchangeConfig) return ((KeyExchangeConfig)component).O(setting);
            if (component is MacSelector) return ((MacSelector)component).D(setting);
            if (component is CompressionPolicy) return ((CompressionPolicy)component).R(setting);
            if (component is SessionCacheTimeout) return ((SessionCacheTimeout)component).S(setting);
            if (component is TlsVersionRange) return ((TlsVersionRange)component).x(setting);
            if (component is ExportedKeyingMaterial) return ((ExportedKeyingMaterial)component).U(setting);
            if (component is SslSocketOptions) return ((SslSocketOptions)component).P(setting);
            if (component is ServerNameIndicator) return ((ServerNameIndicator)component).K(setting);
            if (component is CertificateRequestMode) return ((CertificateRequestMode)component).c(setting);
            if (component is FallbackScsv) return ((FallbackScsv)component).m(setting);
            if (component is PskIdentityStore) return ((PskIdentityStore)component).L(setting);
            if (component is RenegotiationLimits) return ((RenegotiationLimits)component).U(setting);
            if (component is StaplingPolicy) return ((StaplingPolicy)component).L(setting);
            if (component is OcspStaplingCache) return ((OcspStaplingCache)component).X(setting);
            if (component is ChainOrderRules) return ((ChainOrderRules)component).S(setting);
            if (component is ExtensionHandler) return ((ExtensionHandler)component).L(setting);
            if (component is WeakCipherFilter) return ((WeakCipherFilter)component).m(setting);
            if (component is Xml) return ((Xml)component).O(setting);
            if (component is EarlyDataPolicy) return ((EarlyDataPolicy)component).L(setting);
            if (component is CertificateReloader) return ((CertificateReloader)component).Etp(setting);
            if (component is ConnectionQuota) return ((ConnectionQuota)component).O(setting);
            if (component is PinningRules) return ((PinningRules)component).D(setting);
            if (component is HostnameVerifier) return ((HostnameVerifier)component).m(setting);
            if (component is TimeoutPolicy) return ((TimeoutPolicy)component).c(setting);
            if (component is SslSessionLimits) return ((SslSessionLimits)component).U(setting);
            if (component is LegacyTlsAdapter) return ((LegacyTlsAdapter)component).Wg(setting);
            if (component is CertificateAuthorityList) return ((CertificateAuthorityList)component).A(setting);
            if (component is ServerHelloOptions) return ((ServerHelloOptions)component).b(setting);
            if (component is ClientHelloOptions) return ((ClientHelloOptions)component).K(setting);
            if (component is NamedGroupPolicy) return ((NamedGroupPolicy)component).S(setting);
            if (component is SignatureAlgorithms) return ((SignatureAlgorithms)component).m(setting);
            if (component is ProtocolVersionPolicy) return ((ProtocolVersionPolicy)component).K(setting);
            if (component is SslErrorMapper) return ((SslErrorMapper)component).H(setting);
            if (component is CertificateBundle) return ((CertificateBundle)component).EtB(setting);
            if (component is AlpnProtocolList) return ((AlpnProtocolList)component).D(setting);
            if (component is OcspRequestBuilder) return ((OcspRequestBuilder)component).Q(setting);
            if (component is SessionResumptionStore) return ((SessionResumptionStore)component).D(setting);
            if (component is TicketEncryptor) return ((TicketEncryptor)component).m(setting);
            if (component is HandshakeTimer) return ((HandshakeTimer)component).P(setting);
            if (component is SslCertificateStore) return ((SslCertificateStore)component).j(setting);
            if (component is ChannelBinding) return ((ChannelBinding)component).y(setting);
            if (component is SecureRenegotiation) return ((SecureRenegotiation)component).Etp(setting);
            if (component is ProtocolNegotiator) return ((ProtocolNegotiator)component).S(setting);
            if (component is AuthenticationModes) return ((AuthenticationModes)component).i(setting);
            if (component is CertificateChainCache) return ((CertificateChainCache)component).U(setting);
            if (component is ExtendedMasterSecret) return ((ExtendedMasterSecret)component).m(setting);
            if (component is ServerKeyExchange) return ((ServerKeyExchange)component).K(setting);
            if (component is ClientKeyExchange) return ((ClientKeyExchange)component).m(setting);
            if (component is SessionIdGenerator) return ((SessionIdGenerator)component).m(setting);
            if (component is CipherStateTracker) return ((CipherStateTracker)component).S(setting);
            if (component is SslRecordBuffer) return ((SslRecordBuffer)component).S(setting);
            if (component is PeerCertificateInfo) return ((PeerCertificateInfo)component).b(setting);
            if (component is TrustAnchorList) return ((TrustAnchorList)component).m(setting);
            if (component is CertificateRevocationCache) return ((CertificateRevocationCache)component).S(setting);
            if (component is SslProxyEndpoint) return ((SslProxyEndpoint)component).m(setting);
            if (component is HandshakeStateMachine) return ((HandshakeStateMachine)component).b(setting);
            if (component is SslSocketPool) return ((SslSocketPool)component).P(setting);
            if (component is ResumptionTicketCache) return ((ResumptionTicketCache)component).m(setting);
            if (component is SslDiagnostics) return ((SslDiagnostics)component).P(setting);
            if (component is ConnectionMetrics) return ((ConnectionMetrics)component).BR(setting);
            if (component is ClientSessionState) return ((ClientSessionState)component).O(setting);
            if (component is ServerSessionState) return ((ServerSessionState)component).D(setting);
            if (component is SslEndpointHandler) return ((SslEndpointHandler)component).m(setting);
            if (component is CipherSuiteRegistry) return ((CipherSuiteRegistry)component).O(setting);
            if (component is SslTraceWriter) return ((SslTraceWriter)component).m(setting);
            if (component is SslOptionsStore) return ((SslOptionsStore)component).i(setting);
            // Reached for any unlisted type and for null. With null, string concatenation treats
            // the component as empty, so the message reads "Object  is not a configurable
            // component" with a double space.
            throw new System.Exception("Object " + component + " is not a configurable component");
        }

        /// <summary>
        /// Hands one string to the matched component's own method and returns nothing, so any
        /// validation or failure comes from that method. The accepted types are a subset of
        /// GetSetting's. InstallServerCertificate relies on an exception from here, for an unlisted
        /// type or a failing component method, to fall back to ApplySslConfiguration.
        /// </summary>
        static public void SetSetting(object component, string value)
        {
            // Uses the same first-match rule as GetSetting. This list holds the same types, in the
            // same order, as ApplySslConfiguration, so every component reaching the certificate
            // fallback in InstallServerCertificate supports both paths or neither.
            if (component is ServerCertificateHost) { ((ServerCertificateHost)component).rq(value); return; }
            if (component is TlsChannel) { ((TlsChannel)component).v(value); return; }
            if (component is ClientAuthenticator) { ((ClientAuthenticator)component).S(value); return; }
            if (component is ProxySettings) { ((ProxySettings)component).c(value); return; }
            if (component is ListenerBinding) { ((ListenerBinding)component).h(value); return; }
            if (component is SessionCache) { ((SessionCache)component).L(value); return; }
            if (component is HandshakeOptions) { ((HandshakeOptions)component).L(value); return; }
            if (component is CipherPolicy) { ((CipherPolicy)component).w(value); return; }
            if (component is RevocationChecker) { ((RevocationChecker)component).L(value); return; }
            if (component is TrustStore) { ((TrustStore)component).S(value); return; }
            if (component is KeyStore) { ((KeyStore)component).S(value); return; }
            if (component is SniResolver) { ((SniResolver)component).S(value); return; }
            if (component is AlpnNegotiator) { ((AlpnNegotiator)component).L(value); return; }
            if (component is SessionTicketKeys) { ((SessionTicketKeys)component).L(value); return; }
            if (component is DhParameters) { ((DhParameters)component).S(value); return; }
            if (component is EcdhCurves) { ((EcdhCurves)component).L(value); return; }
            if (component is CertChainBuilder) { ((CertChainBuilder)component).K(value); return; }
            if (component is ClientCertRequester) { ((ClientCertRequester)component).L(value); return; }
            if (component is ContextFactory) { ((ContextFactory)component).R(value); return; }
            if (component is SslStreamWrapper) { ((SslStreamWrapper)component).S(value); return; }
            if (component is RenegotiationLimits) { ((RenegotiationLimits)component).O(value); return; }
            if (component is OcspStaplingCache) { ((OcspStaplingCache)component).R(value); return; }
            if (component is WeakCipherFilter) { ((WeakCipherFilter)component).L(value); return; }
            if (component is HostnameVerifier) { ((HostnameVerifier)component).L(value); return; }
            if (component is SslSessionLimits) { ((SslSessionLimits)component).K(value); return; }
            if (component is LegacyTlsAdapter) { ((LegacyTlsAdapter)component).We(value); return; }
            if (component is CertificateAuthorityList) { ((CertificateAuthorityList)component).b(value); return; }
            if (component is SslErrorMapper) { ((SslErrorMapper)component).O(value); return; }
            if (component is CertificateBundle) { ((CertificateBundle)component).Etp(value); return; }
            if (component is OcspRequestBuilder) { ((OcspRequestBuilder)component).D(value); return; }
            if (component is TicketEncryptor) { ((TicketEncryptor)component).L(value); return; }
            if (component is SslCertificateStore) { ((SslCertificateStore)component).n(value); return; }
            if (component is CertificateChainCache) { ((CertificateChainCache)component).O(value); return; }
            if (component is ExtendedMasterSecret) { ((ExtendedMasterSecret)component).L(value); return; }
            if (component is SslProxyEndpoint) { ((SslProxyEndpoint)component).L(value); return; }
            if (component is SslEndpointHandler) { ((SslEndpointHandler)component).L(value); return; }
            // This message differs from GetSetting's, so a log entry can tell a rejection by
            // SetSetting apart from one by GetSetting.
            throw new System.Exception("Object " + component + " is not an SSL-enabled component");
        }

        /// <summary>
        /// Passes the four values through unchanged to the matched component's method. This class
        /// gives no meaning to storeType and does not check store, password or subject.
        /// InstallServerCertificate calls it with storeType 9, an empty password and subject "*".
        /// </summary>
        static public void ApplySslConfiguration(object component, int storeType, string store, string password, string subject)
        {
            // First match wins, as in the other two dispatchers. An unlisted type or null reaches
            // the throw at the end.
            if (component is ServerCertificateHost) { ((ServerCertificateHost)component).M(storeType, store, password, subject); return; }
            if (component is TlsChannel) { ((TlsChannel)component).L(storeType, store, password, subject); return; }
            if (component is ClientAuthenticator) { ((ClientAuthenticator)component).L(storeType, store, password, subject); return; }
            if (component is ProxySettings) { ((ProxySettings)component).S(storeType, store, password, subject); return; }
            if (component is ListenerBinding) { ((ListenerBinding)component).m(storeType, store, password, subject); return; }
            if (component is SessionCache) { ((SessionCache)component).S(storeType, store, password, subject); return; }
            if (component is HandshakeOptions) { ((HandshakeOptions)component).S(storeType, store, password, subject); return; }
            if (component is CipherPolicy) { ((CipherPolicy)component).m(storeType, store, password, subject); return; }
            if (component is RevocationChecker) { ((RevocationChecker)component).T(storeType, store, password, subject); return; }
            if (component is TrustStore) { ((TrustStore)component).m(storeType, store, password, subject); return; }
            if (component is KeyStore) { ((KeyStore)component).O(storeType, store, password, subject); return; }
            if (component is SniResolver) { ((SniResolver)component).w(storeType, store, password, subject); return; }
            if (component is AlpnNegotiator) { ((AlpnNegotiator)component).S(storeType, store, password, subject); return; }
            if (component is SessionTicketKeys) { ((SessionTicketKeys)component).S(storeType, store, password, subject); return; }
            if (component is DhParameters) { ((DhParameters)component).K(storeType, store, password, subject); return; }
            if (component is EcdhCurves) { ((EcdhCurves)component).S(storeType, store, password, subject); return; }
            if (component is CertChainBuilder) { ((CertChainBuilder)component).n(storeType, store, password, subject); return; }
            if (component is ClientCertRequester) { ((ClientCertRequester)component).L(storeType, store, password, subject); return; }
            if (component is ContextFactory) { ((ContextFactory)component).j(storeType, store, password, subject); return; }
            if (component is SslStreamWrapper) { ((SslStreamWrapper)component).L(storeType, store, password, subject); return; }
            if (component is RenegotiationLimits) { ((RenegotiationLimits)component).n(storeType, store, password, subject); return; }
            if (component is OcspStaplingCache) { ((OcspStaplingCache)component).g(storeType, store, password, subject); return; }
            if (component is WeakCipherFilter) { ((WeakCipherFilter)component).S(storeType, store, password, subject); return; }
            if (component is HostnameVerifier) { ((HostnameVerifier)component).S(storeType, store, password, subject); return; }
            if (component is SslSessionLimits) { ((SslSessionLimits)component).CE(storeType, store, password, subject); return; }
            if (component is LegacyTlsAdapter) { ((LegacyTlsAdapter)component).L(storeType, store, password, subject); return; }
            if (component is CertificateAuthorityList) { ((CertificateAuthorityList)component).P(storeType, store, password, subject); return; }
            if (component is SslErrorMapper) { ((SslErrorMapper)component).E(storeType, store, password, subject); return; }
            if (component is CertificateBundle) { ((CertificateBundle)component).L(storeType, store, password, subject); return; }
            if (component is OcspRequestBuilder) { ((OcspRequestBuilder)component).b(storeType, store, password, subject); return; }
            if (component is TicketEncryptor) { ((TicketEncryptor)component).D(storeType, store, password, subject); return; }
            if (component is SslCertificateStore) { ((SslCertificateStore)component).L(storeType, store, password, subject); return; }
            if (component is CertificateChainCache) { ((CertificateChainCache)component).L(storeType, store, password, subject); return; }
            if (component is ExtendedMasterSecret) { ((ExtendedMasterSecret)component).v(storeType, store, password, subject); return; }
            if (component is SslProxyEndpoint) { ((SslProxyEndpoint)component).P(storeType, store, password, subject); return; }
            if (component is SslEndpointHandler) { ((SslEndpointHandler)component).d(storeType, store, password, subject); return; }
            // Uses the same message as SetSetting, so the text alone cannot tell which of these
            // two dispatchers rejected the component.
            throw new System.Exception("Object " + component + " is not an SSL-enabled component");
        }

        /// <summary>
        /// Runs up to three component calls, each in its own try block. A failing call is logged at
        /// level 4 under LogCategories.k with ImportHelpers.oV applied to the exception, and the
        /// next step still runs, so exceptions from those calls never reach the caller. A null
        /// logger is allowed and simply drops the messages. Exceptions from the ImportHelpers
        /// checks that sit outside the try blocks are not caught here.
        /// </summary>
        static public void InstallServerCertificate(object component, string certificate, ILogger logger)
        {
            // When ImportHelpers.dG returns true for the certificate text, the method returns
            // before any component call. None of the three steps runs, including the CA step at
            // the end.
            if (ImportHelpers.dG(certificate)) { /*do nothing */ return; }
            // acceptAny holds the result of ImportHelpers.Cr with "*" and the certificate. When it
            // is true, both install attempts are skipped and only the CA step at the end runs.
            bool acceptAny = ImportHelpers.Cr("*", certificate);
            // applied starts false and becomes true only after SetSetting returns normally; it
            // decides whether the ApplySslConfiguration fallback runs.
            bool applied = false;
            if (!acceptAny)
            {
                // SetSetting is attempted only when ImportHelpers.fs accepts the text. Otherwise
                // applied stays false and control goes straight to the fallback.
                if (ImportHelpers.fs(certificate))
                {
                    // The assignment sits after the call inside the try, so it happens only when
                    // SetSetting completes. An unsupported component type, or a failure inside the
                    // component's method, jumps to the catch and leaves applied false.
                    try { SetSetting(component, certificate); applied = true; }
                    catch (System.Exception ex) { if (logger != null) logger.s(4, LogCategories.k, "SSLServerCert File: {0}", ImportHelpers.oV(ex)); }
                }
                // If fs returns false, the fallback runs with storeType 9, the store built by
                // ImportHelpers.j(certificate, false), an empty password and subject "*". If fs
                // returns true and SetSetting succeeds, the fallback is skipped. If fs returns
                // true but SetSetting throws, one "SSLServerCert File" entry is logged and then
                // the fallback runs, which may log a second, "Encoded" entry.
                if (!applied)
                {
                    /* SSLServerCert failed, try SSLServerCertEncoded */
                    try { ApplySslConfiguration(component, 9, ImportHelpers.j(certificate, false), "", "*"); }
                    catch (System.Exception ex) { if (logger != null) logger.s(4, LogCategories.k, "SSLServerCert Encoded: {0}", ImportHelpers.oV(ex)); }
                }
            }
            // Runs whenever the early return was not taken, whether an install attempt succeeded,
            // both failed, or acceptAny skipped them. The component method receives the text
            // "SSLServerCACerts=" followed by ImportHelpers.j(certificate, false) as one
            // name=value string, and the returned string is discarded. Because GetSetting accepts
            // more types, this step can succeed for components on which both install attempts
            // threw.
            try { GetSetting(component, "SSLServerCACerts=" + ImportHelpers.j(certificate, false)); }
            catch (System.Exception ex) { if (logger != null) logger.s(4, LogCategories.k, "SSLServerCACert: {0}", ImportHelpers.oV(ex)); }
        }
        /// <summary>
        /// Does not read record; every call returns PolicyDefaults.S.
        /// </summary>
        static public PolicyResult GetDefaultPolicy(ImportRecord record) { return PolicyDefaults.S; }
        /// <summary>
        /// Does not read context and returns the same PolicyDefaults.S value as GetDefaultPolicy.
        /// </summary>
        static public PolicyResult GetDefaultProfile(IClusterContext context) { return PolicyDefaults.S; }

    }
}

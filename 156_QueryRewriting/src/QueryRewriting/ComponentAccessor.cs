namespace QueryRewriting
{
    using System;

    internal class ComponentAccessor
    {
        public static string GetValue(object component, string setting)
        {
            string result;
            if (component is Qj)
            {
                result = ((Qj) component).WM(setting);
            }
            else if (component is SecuritySettings)
            {
                result = ((SecuritySettings) component).MX(setting);
            }
            else if (component is GtY)
            {
                result = ((GtY) component).Uh(setting);
            }
            else if (component is GaO)
            {
                result = ((GaO) component).hJ(setting);
            }
            else if (component is Gid)
            {
                result = ((Gid) component).vN(setting);
            }
            else if (component is GiM)
            {
                result = ((GiM) component).bF(setting);
            }
            else if (component is Gai)
            {
                result = ((Gai) component).SX(setting);
            }
            else if (component is GcM)
            {
                result = ((GcM) component).dE(setting);
            }
            else if (component is CipherEngine)
            {
                result = ((CipherEngine) component).H(setting);
            }
            else if (component is GSn)
            {
                result = ((GSn) component).DU(setting);
            }
            else if (component is GSv)
            {
                result = ((GSv) component).RC(setting);
            }
            else if (component is GSi)
            {
                result = ((GSi) component).tH(setting);
            }
            else if (component is GSt)
            {
                result = ((GSt) component).dxj(setting);
            }
            else if (component is GSj)
            {
                result = ((GSj) component).tC(setting);
            }
            else if (component is GSz)
            {
                result = ((GSz) component).NN(setting);
            }
            else if (component is GiQ)
            {
                result = ((GiQ) component).YS(setting);
            }
            else if (component is GiF)
            {
                result = ((GiF) component).Wn(setting);
            }
            else if (component is Gir)
            {
                result = ((Gir) component).IA(setting);
            }
            else if (component is GiO)
            {
                result = ((GiO) component).R(setting);
            }
            else if (component is CertificateReader)
            {
                result = ((CertificateReader) component).dzu(setting);
            }
            else if (component is GiY)
            {
                result = ((GiY) component).tF(setting);
            }
            else if (component is Gin)
            {
                result = ((Gin) component).sp(setting);
            }
            else if (component is Giv)
            {
                result = ((Giv) component).Z(setting);
            }
            else if (component is ResolverProxy)
            {
                result = ((ResolverProxy) component).LookupHost(setting);
            }
            else if (component is Git)
            {
                result = ((Git) component).bb(setting);
            }
            else if (component is Gij)
            {
                result = ((Gij) component).SS(setting);
            }
            else if (component is CryptoFacade)
            {
                result = ((CryptoFacade) component).TransformCoreText(setting);
            }
            else if (component is GaQ)
            {
                result = ((GaQ) component).LW(setting);
            }
            else if (component is GaF)
            {
                result = ((GaF) component).b(setting);
            }
            else if (component is Gad)
            {
                result = ((Gad) component).R(setting);
            }
            else if (component is GaM)
            {
                result = ((GaM) component).Je(setting);
            }
            else if (component is CipherSettings)
            {
                result = ((CipherSettings) component).J(setting);
            }
            else if (component is GaY)
            {
                result = ((GaY) component).MH(setting);
            }
            else if (component is Gan)
            {
                result = ((Gan) component).um(setting);
            }
            else if (component is Gav)
            {
                result = ((Gav) component).gk(setting);
            }
            else if (component is Gat)
            {
                result = ((Gat) component).cg(setting);
            }
            else if (component is Gaj)
            {
                result = ((Gaj) component).nuo(setting);
            }
            else if (component is Gaz)
            {
                result = ((Gaz) component).m(setting);
            }
            else if (component is GtQ)
            {
                result = ((GtQ) component).wG(setting);
            }
            else if (component is GtF)
            {
                result = ((GtF) component).MS(setting);
            }
            else if (component is Gtd)
            {
                result = ((Gtd) component).t(setting);
            }
            else if (component is wQ)
            {
                result = ((wQ) component).Bc(setting);
            }
            else if (component is GtG)
            {
                result = ((GtG) component).CY(setting);
            }
            else if (component is JsonReader)
            {
                result = ((JsonReader) component).bT(setting);
            }
            else if (component is GtL)
            {
                result = ((GtL) component).CW(setting);
            }
            else if (component is Gtr)
            {
                result = ((Gtr) component).I(setting);
            }
            else if (component is GtO)
            {
                result = ((GtO) component).l(setting);
            }
            else if (component is Gtv)
            {
                result = ((Gtv) component).ld(setting);
            }
            else if (component is Gti)
            {
                result = ((Gti) component).Sf(setting);
            }
            else if (component is Gtt)
            {
                result = ((Gtt) component).Sa(setting);
            }
            else if (component is Gtj)
            {
                result = ((Gtj) component).cP(setting);
            }
            else if (component is Gtz)
            {
                result = ((Gtz) component).k(setting);
            }
            else if (component is GcQ)
            {
                result = ((GcQ) component).k(setting);
            }
            else if (component is GcF)
            {
                result = ((GcF) component).kC(setting);
            }
            else if (component is Gcd)
            {
                result = ((Gcd) component).mN(setting);
            }
            else if (component is Gcr)
            {
                result = ((Gcr) component).kJ(setting);
            }
            else if (component is GcO)
            {
                result = ((GcO) component).H(setting);
            }
            else if (component is GcY)
            {
                result = ((GcY) component).R(setting);
            }
            else if (component is Gcn)
            {
                result = ((Gcn) component).xO(setting);
            }
            else if (component is Gcv)
            {
                result = ((Gcv) component).AK(setting);
            }
            else if (component is Gci)
            {
                result = ((Gci) component).bd(setting);
            }
            else if (component is Gct)
            {
                result = ((Gct) component).NG(setting);
            }
            else if (component is BufferBase)
            {
                result = ((BufferBase) component).gH(setting);
            }
            else if (component is Gtn)
            {
                result = ((Gtn) component).ec(setting);
            }
            else if (component is Gcj)
            {
                result = ((Gcj) component).BZ(setting);
            }
            else if (component is Gcz)
            {
                result = ((Gcz) component).Kq(setting);
            }
            else if (component is GjQ)
            {
                result = ((GjQ) component).MO(setting);
            }
            else if (component is GjF)
            {
                result = ((GjF) component).wO(setting);
            }
            else if (component is SshSession)
            {
                result = ((SshSession) component).ResolveAlgorithm(setting);
            }
            else if (component is Qt)
            {
                result = ((Qt) component).lr(setting);
            }
            else if (component is GjM)
            {
                result = ((GjM) component).AH(setting);
            }
            else if (component is Gjr)
            {
                result = ((Gjr) component).pF(setting);
            }
            else if (component is GjO)
            {
                result = ((GjO) component).Iy(setting);
            }
            else if (component is GjY)
            {
                result = ((GjY) component).V(setting);
            }
            else if (component is SoapRequest)
            {
                result = ((SoapRequest) component).Vj(setting);
            }
            else if (component is GjX)
            {
                result = ((GjX) component).sE(setting);
            }
            else if (component is wr)
            {
                result = ((wr) component).lb(setting);
            }
            else if (component is GjS)
            {
                result = ((GjS) component).ks(setting);
            }
            else if (component is Gja)
            {
                result = ((Gja) component).wI(setting);
            }
            else if (component is Gjc)
            {
                result = ((Gjc) component).Sl(setting);
            }
            else if (component is GjH)
            {
                result = ((GjH) component).O(setting);
            }
            else if (component is jq)
            {
                result = ((jq) component).lT(setting);
            }
            else if (component is GHU)
            {
                result = ((GHU) component).V(setting);
            }
            else if (component is GHw)
            {
                result = ((GHw) component).am(setting);
            }
            else if (component is GHK)
            {
                result = ((GHK) component).uk(setting);
            }
            else if (component is GHG)
            {
                result = ((GHG) component).KF(setting);
            }
            else if (component is GHL)
            {
                result = ((GHL) component).E(setting);
            }
            else if (component is GHP)
            {
                result = ((GHP) component).U(setting);
            }
            else if (component is GHb)
            {
                result = ((GHb) component).Cm(setting);
            }
            else if (component is GHE)
            {
                result = ((GHE) component).W(setting);
            }
            else if (component is GHX)
            {
                result = ((GHX) component).H(setting);
            }
            else if (component is GHS)
            {
                result = ((GHS) component).bs(setting);
            }
            else if (component is GHa)
            {
                result = ((GHa) component).uW(setting);
            }
            else if (component is GHc)
            {
                result = ((GHc) component).O(setting);
            }
            else if (component is GHH)
            {
                result = ((GHH) component).J(setting);
            }
            else if (component is XmlTraceWriter)
            {
                result = ((XmlTraceWriter) component).MO(setting);
            }
            else if (component is XmlNavigator)
            {
                result = ((XmlNavigator) component).MI(setting);
            }
            else if (component is GzF)
            {
                result = ((GzF) component).Cm(setting);
            }
            else if (component is Gzd)
            {
                result = ((Gzd) component).l(setting);
            }
            else if (component is wE)
            {
                result = ((wE) component).mf(setting);
            }
            else if (component is GzM)
            {
                result = ((GzM) component).k(setting);
            }
            else if (component is Gzr)
            {
                result = ((Gzr) component).wZ(setting);
            }
            else if (component is GzO)
            {
                result = ((GzO) component).W(setting);
            }
            else
            {
                throw new Exception("Object " + component + " is not a configurable component");
            }
            return result;
        }

        public static void SetValue(object component, string value)
        {
            if (component is Qj)
            {
                ((Qj) component).dL(value);
            }
            else if (component is SecuritySettings)
            {
                ((SecuritySettings) component).ng(value);
            }
            else if (component is GtY)
            {
                ((GtY) component).nuB(value);
            }
            else if (component is GaO)
            {
                ((GaO) component).nnM(value);
            }
            else if (component is Gid)
            {
                ((Gid) component).daf(value);
            }
            else if (component is GiM)
            {
                ((GiM) component).dBs(value);
            }
            else if (component is Gai)
            {
                ((Gai) component).noC(value);
            }
            else if (component is GcM)
            {
                ((GcM) component).nKP(value);
            }
            else if (component is GSn)
            {
                ((GSn) component).dCw(value);
            }
            else if (component is GSv)
            {
                ((GSv) component).dia(value);
            }
            else if (component is GSi)
            {
                ((GSi) component).dva(value);
            }
            else if (component is GSt)
            {
                ((GSt) component).dhe(value);
            }
            else if (component is GSj)
            {
                ((GSj) component).dff(value);
            }
            else if (component is GSz)
            {
                ((GSz) component).dxy(value);
            }
            else if (component is GiF)
            {
                ((GiF) component).dwa(value);
            }
            else if (component is Gir)
            {
                ((Gir) component).dMP(value);
            }
            else if (component is GiY)
            {
                ((GiY) component).dzj(value);
            }
            else if (component is Git)
            {
                ((Git) component).njj(value);
            }
            else if (component is Gav)
            {
                ((Gav) component).nPw(value);
            }
            else if (component is Gat)
            {
                ((Gat) component).nyQ(value);
            }
            else if (component is Gti)
            {
                ((Gti) component).nQr(value);
            }
            else if (component is Gtj)
            {
                ((Gtj) component).nrd(value);
            }
            else if (component is GcF)
            {
                ((GcF) component).nso(value);
            }
            else if (component is Gcv)
            {
                ((Gcv) component).nLn(value);
            }
            else if (component is Gct)
            {
                ((Gct) component).niy(value);
            }
            else if (component is BufferBase)
            {
                ((BufferBase) component).zy(value);
            }
            else if (component is Qt)
            {
                ((Qt) component).e(value);
            }
            else if (component is GjM)
            {
                ((GjM) component).nhs(value);
            }
            else if (component is GjO)
            {
                ((GjO) component).nfL(value);
            }
            else if (component is SoapRequest)
            {
                ((SoapRequest) component).ney(value);
            }
            else if (component is wr)
            {
                ((wr) component).PK(value);
            }
            else if (component is jq)
            {
                ((jq) component).os(value);
            }
            else if (component is GHU)
            {
                ((GHU) component).nwf(value);
            }
            else if (component is GHS)
            {
                ((GHS) component).naM(value);
            }
            else if (component is wE)
            {
                ((wE) component).yj(value);
            }
            else
            {
                throw new Exception("Object " + component + " is not an SSL-enabled component");
            }
        }

        public static void Configure(object component, int storeType, string store, string password, string subject)
        {
            if (component is Qj)
            {
                ((Qj) component).y(storeType, store, password, subject);
            }
            else if (component is SecuritySettings)
            {
                ((SecuritySettings) component).Q(storeType, store, password, subject);
            }
            else if (component is GtY)
            {
                ((GtY) component).sL(storeType, store, password, subject);
            }
            else if (component is GaO)
            {
                ((GaO) component).sd(storeType, store, password, subject);
            }
            else if (component is Gid)
            {
                ((Gid) component).rK(storeType, store, password, subject);
            }
            else if (component is GiM)
            {
                ((GiM) component).rL(storeType, store, password, subject);
            }
            else if (component is Gai)
            {
                ((Gai) component).su(storeType, store, password, subject);
            }
            else if (component is GcM)
            {
                ((GcM) component).Ky(storeType, store, password, subject);
            }
            else if (component is GSn)
            {
                ((GSn) component).QP(storeType, store, password, subject);
            }
            else if (component is GSv)
            {
                ((GSv) component).QQ(storeType, store, password, subject);
            }
            else if (component is GSi)
            {
                ((GSi) component).QL(storeType, store, password, subject);
            }
            else if (component is GSt)
            {
                ((GSt) component).Qh(storeType, store, password, subject);
            }
            else if (component is GSj)
            {
                ((GSj) component).Qw(storeType, store, password, subject);
            }
            else if (component is GSz)
            {
                ((GSz) component).rn(storeType, store, password, subject);
            }
            else if (component is GiF)
            {
                ((GiF) component).rr(storeType, store, password, subject);
            }
            else if (component is Gir)
            {
                ((Gir) component).ri(storeType, store, password, subject);
            }
            else if (component is GiY)
            {
                ((GiY) component).rf(storeType, store, password, subject);
            }
            else if (component is Git)
            {
                ((Git) component).rx(storeType, store, password, subject);
            }
            else if (component is Gav)
            {
                ((Gav) component).so(storeType, store, password, subject);
            }
            else if (component is Gat)
            {
                ((Gat) component).sQ(storeType, store, password, subject);
            }
            else if (component is Gti)
            {
                ((Gti) component).se(storeType, store, password, subject);
            }
            else if (component is Gtj)
            {
                ((Gtj) component).sa(storeType, store, password, subject);
            }
            else if (component is GcF)
            {
                ((GcF) component).Kd(storeType, store, password, subject);
            }
            else if (component is Gcv)
            {
                ((Gcv) component).KC(storeType, store, password, subject);
            }
            else if (component is Gct)
            {
                ((Gct) component).Ke(storeType, store, password, subject);
            }
            else if (component is BufferBase)
            {
                ((BufferBase) component).PK(storeType, store, password, subject);
            }
            else if (component is Qt)
            {
                ((Qt) component).n(storeType, store, password, subject);
            }
            else if (component is GjM)
            {
                ((GjM) component).To(storeType, store, password, subject);
            }
            else if (component is GjO)
            {
                ((GjO) component).Tr(storeType, store, password, subject);
            }
            else if (component is SoapRequest)
            {
                ((SoapRequest) component).TK(storeType, store, password, subject);
            }
            else if (component is wr)
            {
                ((wr) component).T(storeType, store, password, subject);
            }
            else if (component is jq)
            {
                ((jq) component).v(storeType, store, password, subject);
            }
            else if (component is GHU)
            {
                ((GHU) component).TM(storeType, store, password, subject);
            }
            else if (component is GHS)
            {
                ((GHS) component).Lj(storeType, store, password, subject);
            }
            else if (component is wE)
            {
                ((wE) component).e(storeType, store, password, subject);
            }
            else
            {
                throw new Exception("Object " + component + " is not an SSL-enabled component");
            }
        }

        public static void InstallServerCertificates(object component, string certificate, IOutputSink output)
        {
            if (StringUtil2.CZ(certificate))
            {
                return;
            }
            if (!StringUtil2.uQ("*", certificate))
            {
                bool installed = false;
                if (StringUtil2.D(certificate))
                {
                    try
                    {
                        SetValue(component, certificate);
                        installed = true;
                    }
                    catch (Exception exception)
                    {
                        if (output != null)
                        {
                            output.Log(4, (IChainBuilder) LogCategory.SslCertificate, "SSLServerCert File: {0}", new object[] { StringUtil2.xq(exception) });
                        }
                    }
                }
                if (!installed)
                {
                    try
                    {
                        Configure(component, 9, StringUtil2.uk(certificate, false), "", "*");
                    }
                    catch (Exception exception2)
                    {
                        if (output != null)
                        {
                            output.Log(4, (IChainBuilder) LogCategory.SslCertificate, "SSLServerCert Encoded: {0}", new object[] { StringUtil2.xq(exception2) });
                        }
                    }
                }
            }
            try
            {
                GetValue(component, "SSLServerCACerts=" + StringUtil2.uk(certificate, false));
            }
            catch (Exception exception3)
            {
                if (output != null)
                {
                    output.Log(4, (IChainBuilder) LogCategory.SslCertificate, "SSLServerCACert: {0}", new object[] { StringUtil2.xq(exception3) });
                }
            }
        }

        public static IDecoder GetDefaultSettings(IConnectionHost host)
        {
            IDecoder decoder = AcceptingCertificateValidator.Instance;
            return decoder;
        }
    }
}

/*
 * Large contract of value accessors and buffer operations. Most of the leading members come in
 * pairs: a parameterless method returning a value, followed by a one-argument void method of the
 * same type (object, string, int, long, bool or byte[]). qg() has no such partner. The names qa,
 * qm, qW, qH, qn, qg, qu and qt are each overloaded, once as a getter and again with a parameter.
 */
namespace fn200a
{
    internal interface BjW
    {
        object qa();
        void Vz(object p0);
        string qm();
        void kx(string p0);
        int qW();
        void kd(int p0);
        string qH();
        void ka(string p0);
        int qn();
        void km(int p0);
        bool qg();
        bool qu();
        void kW(bool p0);
        bool qt();
        void kH(bool p0);
        long qF();
        void kn(long p0);
        bool qi();
        void kg(bool p0);
        bool qb();
        void ku(bool p0);
        bool qs();
        void kt(bool p0);
        int qP();
        void kF(int p0);
        bool qr();
        void ki(bool p0);
        int qO();
        void kb(int p0);
        bool qY();
        void ks(bool p0);
        bool qc();
        void kP(bool p0);
        int qE();
        void kr(int p0);
        bool qV();
        void kO(bool p0);
        bool qk();
        void kY(bool p0);
        bool qq();
        void kc(bool p0);
        int ql();
        void kE(int p0);
        int qj();
        void kV(int p0);
        int qz();
        void kk(int p0);
        int lx();
        void kq(int p0);
        byte[] ld();
        void kl(byte[] p0);
        int la();
        void kj(int p0);
        bool lm();
        void kz(bool p0);
        bool lW();
        void qx(bool p0);
        bool lH();
        void qd(bool p0);
        bool ln();
        void qa(bool p0);
        bool lg();
        void qm(bool p0);
        /// <summary>
        /// From lu on the pairing stops; the rest mix void calls, byte-array methods with int
        /// arguments, and pOI/pOk exchanges, with li returning the pOI type that qg accepts.
        /// </summary>
        void lu();
        void qW(bool p0);
        void uj(bool p0, bool p1);
        void qH(byte[] p0);
        void WP(byte[] p0, int p1, int p2);
        void ad(byte[] p0, int p1, int p2, int p3);
        int lt();
        void qn(byte[] p0);
        void lF();
        void qg(pOI p0);
        pOI li();
        void lb();
        void qu(pOk p0);
        void qt(pOk p0);
        void uz(byte[] p0, bool p1);
        void cg(pOk p0);
        void ls();
        void tx(int p0, byte[] p1);
    }
}

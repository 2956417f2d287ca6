/*
 * Builds a Ceb array from the names in f, appending u for each entry ShP.yW pairs with "view" and
 * j for each it pairs with "table", in input order; cc returns the shared S array.
 */
using EvdeFen;
using EvdeFen.FiremCsv;

namespace rvp220H {
internal partial class Igh : StW {

    public override Ceb[] iB(string a, string c, string d, string[] f) {
        Ceb[] g = new Ceb[0];
        Ceb[] k;

        int i = 0;
        // Entries matching neither word add nothing, and an empty f returns the zero-length
        // starting array.
        while (i < f.Length) {
            if (ShP.yW(f[i], "view")) {
                g = this.Combine(g, u);
            } else if (ShP.yW(f[i], "table")) {
                g = this.Combine(g, j);
            }
            i++;
        }

        k = g;
        return k;
    }

    private Ceb[] Combine(Ceb[] first, Ceb[] second) {
        // The result is sized first.Length plus second.Length, with second placed from index
        // first.Length.
        Ceb[] combined = new Ceb[first.Length + second.Length];
        Ieo.e(first, 0, combined, 0, first.Length);
        Ieo.e(second, 0, combined, first.Length, second.Length);
        Ceb[] result = combined;

        return result;
    }

    public override Cee[] cc(string a) {
        Cee[] c = S;

        return c;
    }

    /// <summary>
    /// All three shared arrays start empty.
    /// </summary>
    static Igh() {
        j = new Ceb[0];
        u = new Ceb[0];
        S = new Cee[0];
    }
}
}

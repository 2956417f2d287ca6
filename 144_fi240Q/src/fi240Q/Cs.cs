/*
 * Reads a principal from reader in fixed order. The first HO() value is discarded and the second
 * gives the component count; then k and that many components are read through Ce.e.
 */
namespace fi240Q
{
    internal sealed class Cs
    {
        public string k;
        public string[] e;
        public static Cs D(hAh reader)
        {
            Cs principal;
            principal = new Cs();
            reader.HO();
            int componentCount = reader.HO();
            principal.k = Ce.e(reader);
            principal.e = new string[componentCount];
            for (int index = 0; index < componentCount; index++)
            {
                principal.e[index] = Ce.e(reader);
            }
            return principal;
        }
    }
}

/*
 * Rewrites column metadata when a positive maxNameLength or NormalizeNames is set. Each column is
 * copied field by field into a new ColumnInfo, with one name replaced by the result of
 * ColumnNameNormalizer.ResolveColumnName. That call receives the map of names chosen so far for
 * earlier columns. Otherwise W is set to the input array itself, and TransformFirst does nothing,
 * so row values pass through untouched.
 */
namespace DataProvider
{
    using System;

    internal sealed class RowWindowTransform : IRowSink
    {
        private int maxNameLength;
        private bool NormalizeNames { get; set; }

        public RowWindowTransform(int p0, bool p1)
        {
            maxNameLength = p0;
            NormalizeNames = p1;
        }

        public void Transform(Xd p0)
        {
            if (this.maxNameLength > 0 || this.NormalizeNames)
            {
                int columnLength = p0.f.Length;
                // full list of column meta data
                p0.W = new ColumnInfo[columnLength];

                TypedHashtable<string, string> names = new TypedHashtable<string, string>(); // full names map
                TableRef owner = new TableRef(NameUtil.dT);
                int colIndex = 0;
                while (colIndex < columnLength)
                {
                    ColumnInfo colMeta = p0.f[colIndex];
                    // Uses C() when it is non-null and falls back to X().
                    String columnFullName = colMeta.C() == null ? colMeta.X() : colMeta.C();
                    String shorterName = ColumnNameNormalizer.ResolveColumnName(names, owner, columnFullName, this.maxNameLength, this.NormalizeNames);

                    p0.W[colIndex] = new ColumnInfo(colMeta.Y(), colMeta.H(), colMeta.T(), colMeta.l(),
                    colMeta.I(), colMeta.G(), colMeta.X(), shorterName,
                    colMeta.p(), colMeta.f(), colMeta.j(), colMeta.v(),
                    colMeta.N(), colMeta.W(), colMeta.z(), colMeta.bY(),
                    colMeta.bb(), colMeta.bH(), colMeta.bT(), colMeta.be(),
                    colMeta.bl(), colMeta.bI(), colMeta.bG());

                    // Records the chosen name under the owner's full name plus the bracketed qd
                    // form, so later columns in this call see it in names.
                    names.Replace(owner.GetFullName() + "[" + NameUtil.qd(shorterName) + "]", shorterName);
                    colIndex++;
                }
            }
            else
            {
                // The same array object is passed on, not a copy.
                p0.W = p0.f;
            }
        }

        public void TransformFirst(Xd p0)
        {
        }
    }
}

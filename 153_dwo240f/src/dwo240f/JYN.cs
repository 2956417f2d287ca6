/*
 * Static helpers shared by operations: read and write named properties on the connection's gJE
 * object, push schema rows, copy items, run a query into an array of items, and create an object
 * through its public parameterless constructor. Properties are stored wrapped in qW holders, and c
 * and H return null both for a missing property and for a stored null.
 */
using System;

namespace dwo240f
{
    internal class JYN
    {
        public static object c(MelmeTro.RSBContext bm, string propName)
        {
            gJE statement = i(bm);
            object result = H(statement, propName);
            return result;
        }

        public static object H(gJE stmt, string propName)
        {
            JYN.qW prop = (JYN.qW)stmt.qY(propName);
            if (prop != null) {
                return prop.B;
            }
            return null;
        }

        public static void n(MelmeTro.RSBContext bm, string propName, object value)
        {
            U(i(bm), propName, value);
        }

        /// <summary>
        /// Reuses an existing holder and overwrites its value, or creates one; either way VT stores
        /// it under the name again.
        /// </summary>
        public static void U(gJE stmt, string propName, object value)
        {
            JYN.qW prop = (JYN.qW)stmt.qY(propName);
            if (prop == null) {
                prop = new JYN.qW();
            }
            prop.B = value;
            stmt.VT(propName, prop);
        }

        public static gJE i(MelmeTro.RSBContext bm)
        {
            gJE cat = ((fk)bm.GetObject("connection")).BL();
            return cat;
        }

        /// <summary>
        /// Writes one schema row to the shared output item and pushes it; catalog and schema names
        /// are set only when LA.Gh is false for them, flags become "true" or "false" and the
        /// ordinal a decimal string.
        /// </summary>
        public static void i(MelmeTro.RSBContext bm, DDW col)
        {
            MelmeTro.RSBItem item = bm.GetOutputItem();
            item.SetAttr("@isschema", "true");
            if (!dwo240f.LA.Gh(col.G()))
            {
                item.SetAttr("CatalogName", col.G());
            }
            if (!dwo240f.LA.Gh(col.R()))
            {
                item.SetAttr("SchemaName", col.R());
            }
            item.SetAttr("TableName", col.w());
            item.SetAttr("ColumnName", col.U());
            item.SetAttr("DataTypeName", col.sm());
            item.SetAttr("Description", col.sR());
            item.SetAttr("IsKey", col.sq() ? "true" : "false");
            item.SetAttr("IsNullable", col.sk() ? "true" : "false");
            item.SetAttr("Ordinal", col.m() + "");
            bm.PushItem();
        }

        /// <summary>
        /// Copies every value of every attribute by index, so multi-valued attributes keep all
        /// entries in order; target is cleared first and takes the source's vector setting.
        /// </summary>
        public static void F(MelmeTro.RSBItem src, MelmeTro.RSBItem target)
        {
            target.ClearAttrs(null);
            target.UseVectorItem(src.IsVectorItem());
            string[] attrs = src.ListAttrs();
            for (int index = 0; (index < attrs.Length); index = (index + 1))
            {
                string attr = attrs[index];
                for (int j = 0; (j < src.GetAttrCount(attr)); j = (j + 1))
                {
                    target.SetAttr(attr, src.GetAttr(attr, j), j);
                }
            }
        }

        public static MelmeTro.RSBItem[] x(string query, fk con)
        {
            try
            {
                dwo240f.Bs resultSet = con.WA().gB(new dwo240f.kX(con, new dwo240f.DJC(dwo240f.gZr.U(query), 1)), new dwo240f.DJu(), 0);
                try
                {
                    dwo240f.gEA<MelmeTro.RSBItem> rows = new dwo240f.gEA<MelmeTro.RSBItem>();
                    while (resultSet.VX())
                    {
                        MelmeTro.RSBItem row = dwo240f.gqf.Q();
                        dwo240f.DDW[] meta = resultSet.VZ();
                        for (int index = 0; (index < meta.Length); index = (index + 1))
                        {
                            dwo240f.DDW c = meta[index];
                            object obj = resultSet.WE(c.m());
                            // Each row gets one attribute per column, named by U and read by
                            // ordinal m; null becomes an empty string, other values use ToString.
                            row.SetAttr(c.U(), (obj == null ? "" : obj.ToString()));
                        }
                        rows.Add(row);
                    }
                    return rows.i();
                }
                finally
                {
                    // Vh runs on the result set whether reading succeeds or throws.
                    resultSet.Vh();
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including one from Vh, is rethrown wrapped in EM.
                throw new dwo240f.EM(ex);
            }
        }

        public static object j(System.Type clazz)
        {
            try
            {
                // Needs a public parameterless constructor; without one GetConstructor returns
                // null, and that failure, like any thrown by the constructor, becomes an
                // RSBException with code "500".
                return clazz.GetConstructor(new System.Type[0]).Invoke(new object[0]);
            }
            catch (System.Exception ex)
            {
                throw new MelmeTro.RSBException("500", dwo240f.LA.hx(ex));
            }
        }

        /// <summary>
        /// True when any element's runtime type equals the given type exactly; subclasses do not
        /// match, and a null element throws.
        /// </summary>
        public static bool R(object[] args, System.Type instance)
        {
            for (int index = 0; (index < args.Length); index = (index + 1))
            {
                if (args[index].GetType().Equals(instance))
                {
                    return true;
                }
            }
            return false;
        }
        public static bool Q = false;

        /// <summary>
        /// Holder for a stored property value; Ag resets it to null.
        /// </summary>
        public sealed class qW : dwo240f.IA
        {
            public object B;

            public qW()
            {
            }

            public void Ag()
            {
                this.B = null;
            }
        }
    }
}

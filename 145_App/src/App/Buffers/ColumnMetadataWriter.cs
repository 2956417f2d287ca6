namespace App.Buffers {
    using System;

    /// <summary>
    /// Implementation utility methods
    /// </summary>
    internal class ColumnMetadataWriter {
        /// <summary>
        /// Copy the row data values into another object
        /// </summary>
        /// <param name="source">source of the data</param>
        /// <param name="target">target for the data</param>
        public static void CopyRow(IRowResult source, IRowResult target) {
            // Clear the target first, so values from an earlier row do not remain.
            target.sM(null);
            target.sr(source.fd());
            string[] names = source.fy();
            for (int index = 0; index < names.Length; index++) {
                string name = names[index];
                // Each name can hold several positional values, and all of them are copied at the
                // same positions.
                for (int position = 0; position < source.sG(name); position++) {
                    target.Ew(name, source.lT(name, position), position);
                }
            }
        }

        /// <summary>
        /// Build the layer used for HTTP/S connections.
        /// </summary>
        /// <param name="context">the Context</param>
        /// <param name="layerType">select the layer type</param>
        /// <param name="outerLayer">optional layer whose type wraps the built layers</param>
        /// <returns>the layer used for HTTP/S connections.</returns>
        public static @in CreateWrapper(IRequestBase context, XXa layerType, @in outerLayer) {
            return (CreateWrapper(context, layerType, XbM.M, outerLayer));
        }

        /// <summary>
        /// Build the layer used for HTTP/S connections.
        /// </summary>
        /// <param name="context">the Context</param>
        /// <param name="layerType">select the layer type</param>
        /// <param name="httpLevel">the configured HTTP-level passed to the typed layer</param>
        /// <param name="outerLayer">optional layer whose type wraps the built layers</param>
        /// <returns>the layer used for HTTP/S connections.</returns>
        public static @in CreateWrapper(IRequestBase context, XXa layerType, XbM httpLevel, @in outerLayer) {
            // The extra outer layer is added only when the Logfile property has a non-empty value.
            bool wrapOuter = !StringHelper.Uh(((ConnectionContext)(object)context).GV(PropertyKey.Logfile, null));
            bool typedLayer = (layerType == XXa.V);
            @in baseLayer = new YHb(context, (@in)null);
            @in second = new YHD(context, baseLayer);
            // Layers are built from the inside out; the typed layer with httpLevel is inserted
            // only for XXa.V.
            @in third = (typedLayer ? (@in)new Xtv(context, second, httpLevel) : second);
            @in fourth = new YYQ(context, third);
            @in outer = (wrapOuter ? (@in)new YMO(context, fourth) : fourth);
            @in result = outer;
            if (outerLayer != null) {
                Type type = outerLayer.GetType();
                object[] args = new object[2];
                args[0] = context;
                args[1] = outer;
                // The outer layer's type must have a (context, inner layer) constructor; its
                // instance is only used for its type.
                result = (@in)Activator.CreateInstance(type, args);
            }
            if (CachedMetadataProvider.IsEnabled) {
                // When enabled, the cached provider is always the outermost wrapper.
                return (new CachedMetadataProvider(context, result));
            } else {
                return (result);
            }
        }

        /// <summary>
        /// Copy (or infer) property content from schema groups into the ResultSet
        /// </summary>
        public static void WriteColumns(IntList<CatalogEntry> entries, IRowSource source) {
            ItemEnumerator<CatalogEntry> items = entries.L();
            try {
                while (true == items.MoveNext()) {
                    CatalogEntry entry = items.get_Current();
                    WriteColumn(entry, source);
                }
            } finally {
                if (items != null) {
                    ((IDisposable)items).Dispose();
                }
            }
        }

        /// <summary>
        /// Copy (or infer) property content from schema into the ResultSet
        /// </summary>
        public static void WriteColumn(CatalogEntry entry, IRowSource source) {
            WriteColumnMetadata(entry, source, entry.F());
        }

        /// <summary>
        /// Copy (or infer) property content from schema into the ResultSet
        /// </summary>
        public static void WriteColumnMetadata(CatalogEntry entry, IRowSource source, string tableName) {
            // output the column values
            IRequestContext connection = (IRequestContext)source.Hp("connection");
            source.jw("TableName", tableName);
            // Empty catalog or schema names fall back to the connection defaults.
            source.jw("BaseCatalogName", (StringHelper.Uh(entry.t()) ? connection.Ez() : entry.t()));
            source.jw("BaseSchemaName", (StringHelper.Uh(entry.U()) ? connection.Mk() : entry.U()));
            source.jw("IsKey", StringHelper.RZ(entry.L()));
            source.jw("IsReadOnly", StringHelper.RZ(entry.P()));
            source.jw("IsRequired", StringHelper.RZ(entry.R()));
            source.jw("IsHidden", StringHelper.RZ(entry.W()));
            source.jw("ColumnName", entry.v());
            source.jw("DataTypeName", entry.g());
            source.jw("IsPseudoColumn", StringHelper.RZ(entry.m()));
            source.jw("other:internalname", entry.h());
            source.jw("other:filterable", StringHelper.RZ(entry.S()));
            source.jw("other:filtername", entry.I());
            source.jw("other:aggregate", entry.PL());
            source.jw("Description", entry.PP());
            source.jw("Values", entry.PR());
            source.jw("default", entry.Pm());
            source.jw("References", entry.PW());
            source.jw("NumericPrecision", entry.PE());
            source.jw("NumericScale", entry.Py());
            // A negative size means unknown, and then no ColumnSize is written.
            if ((entry.PU() > -1)) {
                source.jw("ColumnSize", "" + entry.PU());
            }
            ColumnEnumerator properties = entry.Pj().t();
            while (true == properties.Tk()) {
                string property = (string)properties.fz();
                // Extra properties are written after the fixed ones, so a property with the same
                // name overwrites the fixed value.
                source.jw(property, (string)entry.Pj().U(property));
            }
            // Ends the metadata row for this column.
            source.fX();
        }
    }
}

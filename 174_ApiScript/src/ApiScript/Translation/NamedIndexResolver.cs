namespace ApiScript.Translation
{
    internal sealed class NamedIndexResolver : CollectionSchemaBase
    {

        protected internal NamedIndexResolver(MongoConnection c, string e, ParsedCommand h) : base(c, e)
        {

        }

        protected internal override ColumnDefinition[] ReadSampleColumns(string c, string e)
        {
            ColumnDefinition[] columns = new ColumnDefinition[0];
            return columns;
        }

        /// <summary>
        /// Builds result columns for a find command by sampling the collection, then keeps only the
        /// sampled columns the projection selects; any other statement yields no columns.
        /// </summary>
        protected internal override ColumnDefinition[] ReadResultColumns(string c, object e)
        {
            if (!(e is FindCommand))
            {
                return new ColumnDefinition2[0];
            }
            var command = (FindCommand)e;
            CollectionSchemaBase resolver;
            // More than one field part selects the projection-aware resolver; a single part falls
            // back to plain sampling.
            if (command.GetFields().Fx() > 1)
            {
                resolver = new ProjectionResolver(Connection, CollectionName);
            }
            else
            {
                resolver = new SampleSchemaGenerator(Connection, CollectionName);
            }
            // A sample source set on this resolver is passed on, so the inner resolver reads the
            // same documents instead of opening its own cursor.
            if (this.SampleSource != null)
            {
                resolver.SetSampleSource(this.SampleSource);
            }
            var query = StringHelper.kV(this.Options.PeriodsSeparator, command.GetFields().L(typeof(string)));
            var sampleColumns = resolver.ReadSampleColumns(c, query);
            var projection = command.ParseProjection();
            ColumnDefinition[] result = null;
            // An empty projection means every sampled column is returned unchanged.
            if (projection.Fx() == 0)
            {
                result = sampleColumns;
            }
            else
            {
                var selected = new Cursor();
                var ordinal = 0;
                // A projection that includes no field keeps every column it does not exclude.
                var anyIncluded = false;
                foreach (var field in projection.h())
                {
                    anyIncluded |= field.include;
                }
                // Output order follows the sampled columns, not the projection, and ordinals are
                // renumbered from zero over the kept columns only.
                foreach (var s in sampleColumns)
                {
                    ColumnDefinition match = anyIncluded ? null : s;
                    foreach (var field in projection.h())
                    {
                        // A column matches on either string comparison, so a field listed once can
                        // select several columns if more than one satisfies either test. The first
                        // matching field includes or excludes the column.
                        if (StringHelper.SY(s.U(), field.text) || StringHelper.L(s.U(), field.text, false))
                        {
                            match = field.include ? s : null;
                            break;
                        }
                    }
                    if (match != null)
                    {
                        selected.G(new ColumnDefinition(ordinal++, match));
                    }
                }
                result = selected.t();
            }
            return ColumnMetaFactory.U(result);
        }
    }
}

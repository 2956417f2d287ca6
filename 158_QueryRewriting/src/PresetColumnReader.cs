/*
 * A ColumnReaderBase2 whose M is set to the caller's column array after the base constructor has
 * run.
 */
namespace QueryRewriting
{
	internal class PresetColumnReader : ColumnReaderBase2
	{
		public PresetColumnReader(ConfigSource settings, DataReaderWrapper reader, ColumnDescriptor[] columns) : base(settings, reader)
		{
			this.M = columns;
		}
	}
}

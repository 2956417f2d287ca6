/*
 * Describes one field by name, label, width, scale and an optional IEntityStore mapper. The
 * shorter constructors chain to the full one, using the name as the label and a null mapper.
 */
namespace QueryEngine
{
	internal sealed class FieldSpec
	{
		public FieldSpec(string name, int width, int scale) : this(name, name, width, scale)
		{
		}

		public FieldSpec(string name, string label, int width, int scale) : this(name, label, width, scale, null)
		{
		}

		public FieldSpec(string name, string label, int width, int scale, IEntityStore mapper)
		{
			this.Name = name;
			this.Scale = scale;
			this.Width = width;
			this.Label = label;
			this.Mapper = mapper;
		}

		public string Name;

		public int Width;

		public int Scale;

		public string Label;

		public IEntityStore Mapper;
	}
}

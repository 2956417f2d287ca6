/*
 * Stores one field's options as readonly public fields, all set once by the long constructor,
 * which the short one forwards to. The nullable ints and bools let null stand for a setting that
 * was not supplied. Plain ints such as size, width and position always hold a value.
 */
namespace JiraConnector
{
	class FieldOptions
	{
		public readonly string Name;
		public readonly int Size;
		public readonly int DisplayOrder;
		public readonly string Format;
		/// <summary>
		/// Minimum, maximum and step are nullable, so 0 and not set stay distinct.
		/// </summary>
		public readonly System.Nullable<int> Minimum;
		public readonly System.Nullable<int> Maximum;
		public readonly System.Nullable<int> Step;
		/// <summary>
		/// DefaultIndex and GroupIndex are null when no index was given; the short constructor
		/// always passes null for the group.
		/// </summary>
		public readonly System.Nullable<int> DefaultIndex;
		public readonly System.Nullable<int> GroupIndex;
		public readonly int Precision;
		public readonly string DefaultValue;
		public readonly int Position;
		public readonly string Caption;
		public readonly System.Nullable<bool> IsAutoIncrement;
		public readonly string Description;
		public readonly int Width;
		public readonly System.Nullable<bool> IsUnique;
		public readonly System.Nullable<bool> IsKey;
		public readonly System.Nullable<bool> IsHidden;

		/// <summary>
		/// Uses the size as the display order and no group index.
		/// </summary>
		public FieldOptions(string name, int size, int precision, string defaultValue, string caption, string description, int position, System.Nullable<bool> isAutoIncrement, int width, 
			System.Nullable<bool> isUnique, System.Nullable<bool> isKey, System.Nullable<bool> isHidden, string format, 
			System.Nullable<int> minimum, System.Nullable<int> maximum, System.Nullable<int> step, System.Nullable<int> defaultIndex) 
				: this(name, size, precision, defaultValue, caption, description, position, isAutoIncrement, width, 
					isUnique, isKey, isHidden, format, 
				minimum, maximum, size, step, defaultIndex, null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public FieldOptions(string name, int size, int precision, string defaultValue, string caption, string description, int position, System.Nullable<bool> isAutoIncrement, int width, 
			System.Nullable<bool> isUnique, System.Nullable<bool> isKey, System.Nullable<bool> isHidden, string format, 
			System.Nullable<int> minimum, System.Nullable<int> maximum, int displayOrder, 
			System.Nullable<int> step, System.Nullable<int> defaultIndex, System.Nullable<int> groupIndex)
		{
			// The parameter order differs from the field order. Display order sits between maximum
			// and step, and group index comes last, which is why the short constructor's size
			// lands in DisplayOrder.
			this.Name = name;
			this.Size = size;
			this.Precision = precision;
			this.DefaultValue = defaultValue;
			this.Caption = caption;
			this.Description = description;
			this.Position = position;
			this.IsAutoIncrement = isAutoIncrement;
			this.Width = width;
			this.IsUnique = isUnique;
			this.IsKey = isKey;
			this.IsHidden = isHidden;
			this.Format = format;
			this.Minimum = minimum;
			this.Maximum = maximum;
			this.DisplayOrder = displayOrder;
			this.Step = step;
			this.DefaultIndex = defaultIndex;
			this.GroupIndex = groupIndex;
		}
	}
}

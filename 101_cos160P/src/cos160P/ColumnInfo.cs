/*
 * Holds a column title and tag as two plain internal string fields.
 */
namespace cos160P {
	class ColumnInfo {
		internal string Title;
		internal string Tag;

	}
}

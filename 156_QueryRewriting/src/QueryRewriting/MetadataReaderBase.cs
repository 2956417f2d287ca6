/*
 * Defines the abstract contract of a metadata reader: query variants taking an integer kind, three
 * object or integer arguments and sometimes a flag return a TypeDescriptor, and per-column getters
 * return integers such as type code, precision, length, character-set id and decimal digits.
 */
namespace QueryRewriting {
	#region Using directives


	#endregion

	#region Class
internal abstract class MetadataReaderBase {
    public abstract TypeDescriptor QueryRows(int kind, object first, object second, object third);

    public abstract TypeDescriptor QueryRowsFlagged(int kind, object first, object second, object third, bool flag);

    public abstract TypeDescriptor QueryRowsByIndex(int kind, int first, int second, int third);

    public abstract TypeDescriptor QueryRowsByIndexFlagged(int kind, int first, int second, int third, bool flag);

    public abstract TypeDescriptor QueryRowsOrdered(int kind, object first, object second, object third, bool flag);

    public abstract int ResolveColumnIndex(int kind, int first, int second, string name, bool flag);

    public abstract int GetDataTypeCode(int column);

    public abstract int GetPrecision(int column);

    public abstract int GetMaxLength(int column);

    public abstract int GetCharacterSetId(int column);

    public abstract int GetDecimalDigits(int column);

    /// <summary>
    /// Only subclasses can call this constructor, and they must implement every abstract member.
    /// </summary>
    protected MetadataReaderBase() {
    }
}
	#endregion

	
}

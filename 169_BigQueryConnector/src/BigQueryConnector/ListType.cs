/*
 * Creates the VariableBinaryVector2 that holds this field's values. It maps schema versions 1 to 4
 * to a numeric type code and throws BigQueryException for any other version.
 */
namespace BigQueryConnector
{
internal class ListType : ArrowTypeBase
{
    public ListType(FieldEntry entry) : base(entry)
    {
    }


    #region implemented members of ArrowTypeBase

    public override ValueVector CreateArrowType()
    {
        ValueVector vector = new VariableBinaryVector2(field);
        return vector;
    }

    protected internal override int GetTypeCode(int version)
    {
        int code;
        int value = version;
        switch (value)
        {
        case 1:
            code = 17;
            break;
        case 2:
            code = 21;
            break;
        case 3:
            code = 22;
            break;
        // Versions 3 and 4 share the same code, so only versions 1 and 2 differ.
        case 4:
            code = 22;
            break;
        default:
            throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
        }

        return code;
    }

    #endregion
}
}

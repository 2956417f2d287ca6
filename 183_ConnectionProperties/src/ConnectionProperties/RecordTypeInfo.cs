/*
 * Holds a record type's name and ordered field names; FieldCount is fixed to the array's length.
 */
namespace ConnectionProperties
{
internal sealed class RecordTypeInfo
	{
	public string Name="";
	public int FieldCount=0;
	public string[] FieldNames=new string[0];

internal RecordTypeInfo(string name,string[] fieldNames)
		{
		Name=name;
		FieldCount=fieldNames.Length;
		FieldNames=fieldNames;
		}
	}
}

/*
 * Pairs a record type name with its ordered field names; Y holds their count.
 */
namespace fbo230O {
internal sealed class Dpi {
	public string v="";

	public int Y=0;
	public string [] E=new string[0];

	internal Dpi(string typeName,string [] fieldNames) {
		v=typeName;
		Y=fieldNames.Length;
		E=fieldNames;
	}
}}

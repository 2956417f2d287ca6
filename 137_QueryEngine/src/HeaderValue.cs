/*
 * Holds one header as a name and a value, both empty when built without arguments. The value can
 * be replaced or extended in place, and name comparison is left to ByteStringHelper.CD.
 */
namespace QueryEngine
{
		internal sealed class HeaderValue : CertificateBase
		{
				public HeaderValue() : this( "" , "" )
				{
				}
				private string headerName = "";
				private string headerValue = "";
				public HeaderValue ( string name , string value )
				{
						this.headerName = name;
						this.headerValue = value;
				}
				public string GetName ()
				{
						string name = this.headerName;
						return name;
				}
				public void SetValue ( string value )
				{
						this.headerValue = value;
				}
				public string GetValue ()
				{
						string value = this.headerValue;
						return value;
				}
				public void AppendValue ( string value )
				{
						// A space goes in only when a value already exists, so appending b to a
						// gives "a b" but to empty gives "b".
						if ( this.headerValue.Length > 0 )
						{
								this.headerValue += " ";
						}
						this.headerValue += value;
				}
				public bool NameEquals ( string name )
				{
						bool equal = ByteStringHelper.CD( name , this.headerName );
						return equal;
				}
		}
}

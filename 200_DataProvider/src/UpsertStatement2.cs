/*
 * Builds UPSERT statements on ColumnNode; both constructors set H to "UPSERT", and Clone copies
 * this statement's state into an empty instance.
 */
namespace DataProvider
{
  public class UpsertStatement2 : ColumnNode
  {
    public UpsertStatement2( SqlDialect a_parent ) : base( a_parent )
    {
      this.H = "UPSERT";
    }

    public UpsertStatement2( TokenStream a_str, SqlDialect a_parent ) : base( a_str, a_parent )
    {
      this.H = "UPSERT";
    }

    public override object Clone()
    {
      // Created with a null dialect; CopyFrom then fills the copy from this instance.
      UpsertStatement2 oRetVal = new UpsertStatement2( (SqlDialect) null );
      oRetVal.CopyFrom( (ColumnSchemaRow) this );
      return oRetVal;
    }
  }
}

/*
 * Checks a record operation before it runs. For any non-insert query on the "policy" table, a role
 * key must come from the query criteria or from the "RoleKey" value of p; otherwise an Nlb error
 * with "500" and "roleKey" is thrown. In every other case the check is skipped and an HNf for
 * NpV.QUERY is returned.
 */
using AnotherCode;
using EvdeFen.ODBC;
using Aggregates;
namespace Aggregates
{
  //--------------------------------------------------------------------------------------------------------
  // class PolicyRoleValidator
  //--------------------------------------------------------------------------------------------------------
  internal class PolicyRoleValidator : BaseRecordPolicy
  {
    //----------------------------------------------------------------------------
    public override HNE ValidatePolicy(NpI record)
    {
      {
        if( !( record.y().H() == QueryOperatorType.Insert || !StringUtil.CD(record.y().P().I(), "policy") ) )
        {
          CriteriaSource criteria=record.y().P().nq();
          string roleKey=ServiceUtil.a(criteria, "roleKey");
          {
            if( StringUtil.xD(roleKey) )
            {
              roleKey=this.p.Am("RoleKey");
            }
          }
          {
            if( StringUtil.xD(roleKey) )
            {
              throw (new Nlb("500", "roleKey"));
            }
          }
        }
      }
      return new HNf(NpV.QUERY)
      ;
    }
  }
}

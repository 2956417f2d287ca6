/*
 * Resolves the service names for a connection and emits one schema row per name, each tagged with
 * the catalog name from A.
 */
namespace jwo230I
{
  internal class Dlc : DUS, bP
  {
    public string PB()
    {
      return "";
    }


    public void xw( fbM a_outputStream )
    {
      jw( a_outputStream );

      string[] serviceNames = l( A );

      for ( int i = 0; i < serviceNames.Length; i++ )
      {
        a_outputStream.FE( "BaseSchemaName", k( serviceNames[ i ] ) );
        a_outputStream.FE( "BaseCatalogName", A.Ao() );
        a_outputStream.jL();
      }
    }


    public static string[] l( oI a )
    {
      string wsdlURL = a.AP( "WSDLURL" );
      // A WSDLURL value for which Hw.Fe does not hold takes precedence: the fixed list DlM.e is
      // returned and the Service property is ignored.
      if ( ! Hw.Fe( wsdlURL ) ) return DlM.e;

      string serviceName = a.AP( "Service" );
      // Hw.ayh combines the Service property with the built-in comma-separated service list before
      // Hw.Ic turns the result into the array.
      serviceName = Hw.ayh( serviceName, "Absence_Management,Academic_Advising,Academic_Foundation,Admissions,Adoption,Benefits_Administration,Campus_Engagement,Cash_Management,Compensation,Compensation_Review,Dynamic_Document_Generation,Financial_Aid,Financial_Management,Human_Resources,Identity_Management,Integrations,Inventory,Learning,Payroll,Payroll_CAN,Payroll_GBR,Payroll_Interface,Performance_Management,Recruiting,Resource_Management,Revenue_Management,Scheduling,Settlement_Services,Staffing,Student_Core,Student_Finance,Student_Recruiting,Talent,Time_Tracking,Workday_Connect,Workday_Extensibility,Workforce_Planning" );
      return Hw.Ic( serviceName, true );
    }
    

  }
    
}

using System;

namespace App.Models
{
  ///
  /// This class handles  contact group delete operation.           
  ///               
  class ContactGroupDeleteOperation:ContactFeedReader,IContactOperation
  {
    ///
    /// Deletes the contact group given by the input parameters.
    ///
    ///Name/value collection of input parameters.
    public void Execute(IOutputContext pm_oCollOrgInput)
    {  
      if(ValidationHelper.s())
        ValidationHelper.bq(pm_oCollOrgInput, null) ;   
        
      // Deletion is handed to the shared routine, which takes its editlink and optional etag from
      // the same input collection.
      UpdateContact(pm_oCollOrgInput);      
    }//Execute  

    
    /// 
    /// This method returns the string containing the metadata for this operation:
    /// its description, its input parameters and its output parameters.
	  ///
    /// String containing metadata for this operation.
    /// 
    public string Describe()
    {
	    //Assign metadata for this operation
	    DescriptionBuilder descriptor=new DescriptionBuilder();                           
	    descriptor.EP("<rsb:info desc='Deletes a Google contact group.'>");
	    descriptor.EP(ServiceBase.cfb);                     
	    descriptor.EP(ServiceBase.B);                     
	    descriptor.EP(ServiceBase.C);                     
	    descriptor.EP(ServiceBase.cfc);                     
	    descriptor.EP("<input  name=editlink              desc='The editlink of the contact/contact group.'   req='true'/>");   
	    descriptor.EP("<input  name=etag                  desc='Before deleting the item checks if the item has been changed.' />");
	    descriptor.EP(ServiceBase.R); 	     
	    descriptor.EP("<output name=success               desc='True if the contact group is deleted.' />");
	    descriptor.EP("</rsb:info>");

      return descriptor.ToString();
    }//Describe
  }//class
}//namespace

using System;

namespace App.Models
{
    /// 
    /// This class handles  contact group get operation.                         
    ///
  class ContactGroupGetOperation:ContactFeedReader,IContactOperation
  {
    ///
    /// Variables
    /// 
    private string feedBase = "";
    /// <summary>
    /// The fields are kept on the instance and are overwritten each time Execute runs.
    /// </summary>
    private string response = "";

    ///
    /// Gets the contact group given by its self link and writes its fields.
    ///
    ///Name/value collection of input parameters.
    /// 
    public void Execute(IOutputContext pm_oCollOrgInput)
    {       
      string selfLink;

      if(ValidationHelper.s())
        ValidationHelper.bq(pm_oCollOrgInput, null) ;
        
     
      this.U = pm_oCollOrgInput;
      
        //Build up  feed url 
             
      this.feedBase=Q(pm_oCollOrgInput, ContactFeedReader.ContactProjection);
      // The self link is used directly as the request URL, so no separate feed address is built
      // for a single group.
      selfLink=pm_oCollOrgInput.EC("selflink");
      this.response=l(ServiceBase.j, null, this.feedBase, selfLink, "3.0");
                  
      // An empty response is turned into an error instead of being loaded into an empty cache.
      if(ValidationHelper.dn(this.response))
         throw ErrorFactory.i("ContactGroupGetException", "No results were returned.");
      
      //Initialize the navigator
      this.Navigator=new FeedCache();
      // The cache is loaded before ReadFeed because ReadFeed walks the cached document.
      this.Navigator.H(true);
      this.Navigator.tt("CacheContent=true");
      this.Navigator.tO(this.response); 

      // Read the feed and write the results
               
      ReadFeed(pm_oCollOrgInput, ContactFeedReader.GroupKind, false);         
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
	    descriptor.EP("<rsb:info desc='Gets a Google contact group.'>");
	    descriptor.EP(ServiceBase.cfb);                     
	    descriptor.EP(ServiceBase.B);                     
	    descriptor.EP(ServiceBase.C);                     
	    descriptor.EP(ServiceBase.cfc);                     
	    descriptor.EP("<input name=selflink                     desc='The self link of the contact group to get.'  req=true/>");  
	    descriptor.EP("<input name=extendedproperties           desc='Comma separated list of the extended properties to return. Use &apos;ALL&apos; to fetch all extended properties.'  def='ALL'/>");                                  
	    descriptor.EP(ServiceBase.R); 	     	    
	    descriptor.EP("<output name=etag                        desc='Note, the quotation marks are part of the etag.' />");
	    descriptor.EP("<output name=id                          desc='The id of the contact group.' />");
	    descriptor.EP("<output name=updated                     desc='The last update time.' />");            
	    descriptor.EP("<output name=group                       desc='The title of the contact group.' />");   
	    descriptor.EP("<output name=systemgroup                 desc='Determines if this group is a system group.' />");
	    descriptor.EP("<output name=selflink                    desc='The self link of the contact group.' />");
	    descriptor.EP("<output name=editlink                    desc='The self link of the contact group.' />");          
	    descriptor.EP("</rsb:info>");

      return descriptor.ToString();
    }//Describe
  }//class
}//namespace

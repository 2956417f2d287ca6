/*
 * Updates one contact group in four steps: it fetches the group's current entry from the edit
 * link, changes its name and extended properties from the input, sends the changed entry back with
 * an If-Match header, and writes the result. The fetched reply is loaded into a FeedCache
 * navigator before ReadGroups is called with the /entry path to build the ContactGroup. The update
 * reply is then loaded into the same navigator, success is set to true, and ReadFeed writes the
 * group's fields. Describe returns the fixed metadata text for these inputs and outputs.
 */
using System;

namespace App.Models
{
    /// 
    /// This class handles  contact group update operation.                         
    ///               
  class ContactGroupUpdateOperation:ContactFeedReader,IContactOperation
  {
    ///
    /// Updates the contact group given by its edit link and writes its fields.
    ///
    ///Name/value collection of input parameters.
    public void Execute(IOutputContext pm_oCollOrgInput)
    {                          
      string feedBase;
      string editLink;
      string response;
      
      ContactGroup group;
      string etag;
      QueryParameters headers;
      string groupName;
      int nameCount, valueCount, typeCount, index;
      string propertyName, propertyValue;
      ExtendedPropertyType propertyType;

      if(ValidationHelper.s())
        ValidationHelper.bq(pm_oCollOrgInput, null) ;
      
      //Initialization
      this.U=pm_oCollOrgInput;
      
        //Get the contact group to update                             
      feedBase=Q(pm_oCollOrgInput, ContactFeedReader.ContactProjection);
      // editlink is used only for this fetch; the later update request goes to the address that
      // group.D() returns, not to this input.
      editLink=pm_oCollOrgInput.EC("editlink");
      response=l(ServiceBase.j, null, feedBase, editLink, "3.0");        

      // An empty reply is reported as the group not being found, and the method stops before any
      // navigator, headers or group object are built.
      if(ValidationHelper.dn(response))
         throw ErrorFactory.i("ContactGroupUpdateException", "The contact group specified cannot be found."); 
         
      // The navigator is loaded with this reply before ReadGroups is called with the /entry path,
      // so these steps must keep their order.
      this.Navigator=new FeedCache();
      this.Navigator.H(true);
      this.Navigator.tt("CacheContent=true");
      this.Navigator.tO(response);                                   
      
      // Build up contact group XML
      group=ReadGroups(pm_oCollOrgInput, "/entry"); 
      // etag is optional. When it is given, its text, quotation marks included, becomes the
      // If-Match value. When dn reports it unset, '*' is sent instead, which under HTTP matches
      // any current version, so the update then proceeds even if the group changed after the
      // fetch.
      etag=pm_oCollOrgInput.EC("etag");
      headers=new QueryParameters();
      if(!ValidationHelper.dn(etag))
      {
        headers.Q("If-Match", etag);
      }
      else
      {
        headers.Q("If-Match", "*");
      }
      
      // Only a null name leaves the fetched title in place; an empty string is still passed to
      // group.l, while the create operation rejects an empty name.
      groupName=pm_oCollOrgInput.EC("group");
      if(groupName != null)        
        group.l(groupName);

      // Names and values must match in number, while types may be fewer, because a missing type
      // falls back to ExtendedPropertyType.y.
      nameCount=pm_oCollOrgInput.EU("extendedpropertyname");
      valueCount=pm_oCollOrgInput.EU("extendedpropertyvalue");
      typeCount=pm_oCollOrgInput.EU("extendedpropertytype");
      
      //Number of extendedpropertyname and extendedpropertyvalue should be the same
      if(nameCount != valueCount ) 
      {
        // The check runs before the loop, so a mismatch such as two names and one value throws
        // with no property changed and no request sent.
        throw ErrorFactory.i("ContactGroupUpdateException", "The ExtendedPropertyName count must equal the ExtendPropertyValue count.");
      }    
      
      //Loop through each extendedpropertyname and extendedpropertyvalue
      for(index = 0; index < nameCount; index++ )
      {
        // Example: three names, three values and one type give the input type for index 0 and
        // ExtendedPropertyType.y for indexes 1 and 2; with zero names and values the loop is
        // skipped.
        propertyName=pm_oCollOrgInput.jR("extendedpropertyname",index);
        propertyValue=pm_oCollOrgInput.jR("extendedpropertyvalue",index);

        //if available extendedpropertytype is XMLBLOB or KEYVALUEPAIR
        if(index < typeCount)  
          propertyType= ExtendedPropertyType.u(pm_oCollOrgInput.jR("extendedpropertytype",index));
        else
          propertyType=ExtendedPropertyType.y;

        //delete existing extendedpropertyname and extendedpropertyvalue      
        group.B(propertyName);
                  
        //append new extendedpropertyname and extendedpropertyvalue
        group.Cn(propertyName, propertyValue, propertyType);
      }//for

      // The request carries ServiceBase.cfe, the group's form from H(), the same feedBase as the
      // fetch, the target from D() and the If-Match headers, and its reply replaces the fetched
      // one in response.
      response=q(ServiceBase.cfe, group.H(), feedBase, group.D(), headers, "3.0");
      
      // The existing FeedCache is reused instead of replaced: a() is called on it first, then the
      // same H, tt and tO sequence reloads it with the update reply.
      this.Navigator.a();
              
      //Initialize the navigator
      this.Navigator.H(true);
      this.Navigator.tt("CacheContent=true");
      this.Navigator.tO(response);    

      //Set the success flag to true
      pm_oCollOrgInput.jG("success", "true");  

      // success is set before ReadFeed runs, and ReadFeed gets GroupKind and false, the same
      // arguments the Get operation passes.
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
	    descriptor.EP("<rsb:info desc='Updates a Google contact group.'>");
	    descriptor.EP(ServiceBase.cfb);                     
	    descriptor.EP(ServiceBase.B);                     
	    descriptor.EP(ServiceBase.C);                     
	    descriptor.EP(ServiceBase.cfc);                     
	    // editlink is the only required input; group, etag and the extended property lists are
	    // optional, and Execute checks the group name for null and the etag with dn.
	    descriptor.EP("<input name=editlink                     desc='The editlink of the contact you want to update.' req=true />");   
	    descriptor.EP("<input name=group                        desc='The name of the contact group.' />"); 
	    descriptor.EP("<input name=etag                         desc='Sets this tag to avoid overwriting other ones&apos; modifications of the contact. Use the ContactGet operation to get the ETag of the contact.' />"); 
	    // Execute reads these three inputs by index, requires equal name and value counts, and
	    // uses ExtendedPropertyType.y for any index without a type.
	    descriptor.EP("<input name=extendedpropertytype#        desc='The type of the extended property to associate with the group.'  values='KEYVALUEPAIR, XMLBLOB'  def='KEYVALUEPAIR' />");
	    descriptor.EP("<input name=extendedpropertyname#        desc='The name of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");
	    descriptor.EP("<input name=extendedpropertyvalue#       desc='The value of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");      
	    descriptor.EP(ServiceBase.R); 	     	    
	    descriptor.EP("<output name=success                     desc='True if the contact is updated successfully.' />");
	    descriptor.EP("<output name=etag                        desc='Note, the quotation marks are part of the etag.' />");
	    descriptor.EP("<output name=id                          desc='The id of the contact group.' />");
	    descriptor.EP("<output name=updated                     desc='The last update time.' />");
	    descriptor.EP("<output name=group                       desc='The title of the contact group.' />");
	    descriptor.EP("<output name=systemgroup                 desc='Determines if this group is a system group.' />");
	    descriptor.EP("<output name=selflink                    desc='The self link of the contact group.' />");
	    descriptor.EP("<output name=editlink                    desc='The edit link of the contact group.' />");
	    descriptor.EP("</rsb:info>");

      return descriptor.ToString();
    }//Describe
  }//class
}//namespace

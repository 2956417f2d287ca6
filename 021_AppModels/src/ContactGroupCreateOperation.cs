using System;

namespace App.Models
{
  ///
  /// This class handles  contact group create operation.           
  ///               
  class ContactGroupCreateOperation:ContactFeedReader,IContactOperation
  {
    ///
    /// Creates a contact group from the input parameters and writes the links of the new group.
    ///
    ///Name/value collection of input parameters.
    public void Execute(IOutputContext pm_oCollOrgInput)
    {
      string groupName;
      ContactGroup group;
      int nameCount, valueCount, typeCount, index;
      string propertyName, propertyValue;
      ExtendedPropertyType propertyType;
      string projection;
      string response, selfLinkPath, editLinkPath;
      string[] links;

      if(ValidationHelper.s())
        ValidationHelper.bq(pm_oCollOrgInput, null) ;
    
      //Initialization
      this.U=pm_oCollOrgInput;
      // A null or empty group name is rejected before any request is sent, so the service never
      // receives a group without a title.
      groupName=pm_oCollOrgInput.EC("group");
      if((groupName == null) || groupName.Equals(""))
      {
        throw ErrorFactory.i("ContactGroupCreate", "The name of the group must be specified.");
      }
      
      //Build Contact Group XML

      group=new ContactGroup();
      group.l(groupName); 
      // The three counts are read separately because the name, value and type lists are indexed
      // inputs that may each have a different length.
      nameCount=pm_oCollOrgInput.EU("extendedpropertyname");
      valueCount=pm_oCollOrgInput.EU("extendedpropertyvalue");
      typeCount=pm_oCollOrgInput.EU("extendedpropertytype");
      
      //Number of extendedpropertyname and extendedpropertyvalue should be the same
      if(nameCount != valueCount ) 
      {
        // Names and values are paired by index, so unequal counts are refused rather than pairing
        // a name with the wrong value.
        throw ErrorFactory.i("ContactGroupCreate", "The ExtendedPropertyName count must equal the ExtendPropertyValue count.");
      }    
      
      // Build up extendedproperty XML
      for(index = 0; index < nameCount; index++ )
      {
        propertyName=pm_oCollOrgInput.jR("extendedpropertyname",index);
        propertyValue=pm_oCollOrgInput.jR("extendedpropertyvalue",index);
                            
        // The type list may be shorter than the name list; any index past its end falls back to
        // the default type.
        if(index < typeCount)  
          propertyType= ExtendedPropertyType.u(pm_oCollOrgInput.jR("extendedpropertytype",index));
        else
          propertyType=ExtendedPropertyType.y;
                                        
        group.Cn(propertyName,propertyValue,propertyType); 
      }//for                 

      //Create new contact group
            
      projection = Q(pm_oCollOrgInput, ContactFeedReader.ContactProjection);
      // The group entry is posted to the groups feed, and the returned entry becomes the response.
      response=l(ServiceBase.h, group.H(), projection, ContactFeedReader.GroupsUrl, "3.0");                 
      
      // A fresh cache is loaded with the response so that the link lookups below read from the
      // newly created entry.
      this.Navigator=new FeedCache();
      this.Navigator.H(true);
      this.Navigator.tt("CacheContent=true");
      this.Navigator.tO(response);
      
      //Set the success flag to true
      pm_oCollOrgInput.jG("success", "true");

      //Set the selflink and editlink of the newly created contact group
      selfLinkPath="/entry/link[@rel=\"self\"]";
      editLinkPath="/entry/link[@rel=\"edit\"]";
      // A single array is reused for both lookups, so each result must be written out before the
      // next lookup overwrites it.
      links = new string[1];    

      // The self link is read from the entry's link element whose rel is self; the edit link is
      // read the same way from rel edit.
      TrySelectFirstMatch(selfLinkPath, "href", links);
      pm_oCollOrgInput.jG("selflink", links[0]);

      TrySelectFirstMatch(editLinkPath, "href", links);
      pm_oCollOrgInput.jG("editlink", links[0]);

      // This step runs only after success and both links have been written.
      g();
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
	    descriptor.EP("<rsb:info desc='Creates a Google contact group.'>");
	    descriptor.EP(ServiceBase.cfb);                     
	    descriptor.EP(ServiceBase.B);                     
	    descriptor.EP(ServiceBase.C);                     
	    descriptor.EP(ServiceBase.cfc);                     
	    descriptor.EP("<input name=group                  desc='The name of the group.'  req=true/>");   
	    descriptor.EP("<input name=extendedpropertytype#  desc='The type of the extended property to associate with the group.'  values='KEYVALUEPAIR, XMLBLOB'  def='KEYVALUEPAIR' />");
	    descriptor.EP("<input name=extendedpropertyname#  desc='The name of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");
	    descriptor.EP("<input name=extendedpropertyvalue# desc='The value of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");
	    descriptor.EP(ServiceBase.R); 	     	    
	    descriptor.EP("<output name=success               desc='True if the contact is created successfully.' />");
	    descriptor.EP("<output name=selflink              desc='The selflink of the contact.'/>");
	    descriptor.EP("<output name=editlink              desc='The editlink of the contact.'/>");
	    descriptor.EP("</rsb:info>");

      return descriptor.ToString();
    }//Describe
  }//class
}//namespace

/*
 * Reads Google Contacts Atom XML, either a whole feed or a single entry, into mkk contacts and mkS
 * groups through the shared gsd reader. It then copies their values onto a wgo item under the
 * output names listed in w. K is the entry point: it walks the top-level children, collects
 * openSearch paging values, and for each entry calls C or O and then AR or e, AddPagingInfo and q.
 * Each Read helper takes one child element by 1-based position and ends with gsd.fi(".."), pairing
 * the child-path call it made. O(wgo) sends an edit request guarded by an If-Match header.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace ralvetro {  
  class mkQ : mke { 
    /// <summary>
    /// Passed to X in O(wgo) to build the request url.
    /// </summary>
    public static readonly string grz = "cp";
    /// <summary>
    /// Contacts feed for the default user; f below is the matching groups feed, and S builds the
    /// contacts feed for a named user.
    /// </summary>
    public static readonly string gsa = "https://www.google.com/m8/feeds/contacts/default/full";
    public static readonly string f = "https://www.google.com/m8/feeds/groups/default/full"; 

    /// <summary>
    /// Entry-type selectors for K: gsb makes it build contacts through C, and gsc makes it build
    /// groups through O.
    /// </summary>
    public static readonly int gsb = 0;
    public static readonly int gsc = 1;

    /// <summary>
    /// Output names and descriptions this reader can set on an item. Names ending in "#" match keys
    /// built per element, such as the im_ keys written by mkB.q.
    /// </summary>
    protected internal static string w = "" +
     "<output name=\"etag\"                        desc=\"Note, the quotation marks are part of the etag.\" />" +
     "<output name=\"id\"                          desc=\"The id of the contact.\" />" +
     "<output name=\"updated\"                     desc=\"The last update time.\" />" +
     "<output name=\"fullname\"                    desc=\"The full name of the contact.\" />" +
     "<output name=\"nameprefix\"                  desc=\"The name prefix of the contact.\" />" +
     "<output name=\"givenname\"                   desc=\"The first name of the contact.\" />" +
     "<output name=\"additionalname\"              desc=\"The middle name of the contact.\" />" +
     "<output name=\"familyname\"                  desc=\"The last name of the contact.\" />" +
     "<output name=\"namesuffix\"                  desc=\"The name suffix of the contact.\" />" +
     "<output name=\"nickname\"                    desc=\"The nickname of the contact.\" />" +
     "<output name=\"billinginfo\"                 desc=\"The billing information of the contact.\" />" +
     "<output name=\"birthday\"                    desc=\"The birthday of the contact.\" />" +
     "<output name=\"gender\"                      desc=\"The gender of the person represented by the contact.\" />" +
     "<output name=\"notes\"                       desc=\"The notes added for the contact.\" />" +
     "<output name=\"orgname\"                     desc=\"The name of the organization the contact belongs to.\" />" +
     "<output name=\"orgtitle\"                    desc=\"The title of the contact in the organization.\" />" +
     "<output name=\"photo\"                       desc=\"The photo link of the contact.\" />" +
     "<output name=\"event_customtype#\"           desc=\"The custom event type of the contact.\" />" +
     "<output name=\"event_custom#\"               desc=\"The custom event value of the contact.\" />" +
     "<output name=\"event_anniversary#\"          desc=\"The anniversaries of the contact.\" />" +
     "<output name=\"group#\"                      desc=\"The group the contact belongs to.\" />" +
     "<output name=\"email_home#\"                 desc=\"The home email of the contact.\" />" +
     "<output name=\"email_work#\"                 desc=\"The work email of the contact.\" />" +
     "<output name=\"email_customtype#\"           desc=\"The custom email type of the contact.\" />" +
     "<output name=\"email_custom#\"               desc=\"The custom email value of the contact.\" />" +
     "<output name=\"phonenumber_home#\"           desc=\"The home phone number of the contact.\" />" +
     "<output name=\"phonenumber_work#\"           desc=\"The work phone number of the contact.\" />" +
     "<output name=\"phonenumber_mobile#\"         desc=\"The mobile phone number of the contact.\" />" +
     "<output name=\"phonenumber_googlevoice#\"    desc=\"The google voice phone number of the contact.\" />" +
     "<output name=\"phonenumber_customtype#\"     desc=\"The custom phone number type of the contact.\" />" +
     "<output name=\"phonenumber_custom#\"         desc=\"The custom phone number value of the contact.\" />" +     
     "<output name=\"homefax#\"                    desc=\"The home fax of the contact.\" />" +
     "<output name=\"workfax#\"                    desc=\"The work fax of the contact.\" />" +
     "<output name=\"pager#\"                      desc=\"The pager of the contact.\" />" +
     "<output name=\"address_home#\"               desc=\"The home address of the contact.\" />" +
     "<output name=\"address_home_city#\"          desc=\"The home city of the contact.\" />" +
     "<output name=\"address_home_country#\"       desc=\"The home country of the contact.\" />" +
     "<output name=\"address_home_postcode#\"      desc=\"The home postcode of the contact.\" />" +
     "<output name=\"address_home_region#\"        desc=\"The home region of the contact.\" />" +
     "<output name=\"address_home_street#\"        desc=\"The home street of the contact.\" />" +
     "<output name=\"address_work#\"               desc=\"The work address of the contact.\" />" +
     "<output name=\"address_work_city#\"          desc=\"The work city of the contact.\" />" +
     "<output name=\"address_work_country#\"       desc=\"The work country of the contact.\" />" +     
     "<output name=\"address_work_postcode#\"      desc=\"The work postcode of the contact.\" />" +
     "<output name=\"address_work_region#\"        desc=\"The work region of the contact.\" />" +
     "<output name=\"address_work_street#\"        desc=\"The work street of the contact.\" />" +     
     "<output name=\"address_customtype#\"         desc=\"The custom address type of the contact.\" />" +
     "<output name=\"address_custom#\"              desc=\"The custom address of the contact.\" />" +
     "<output name=\"address_custom_city#\"         desc=\"The custom city of the contact.\" />" +
     "<output name=\"address_custom_country#\"      desc=\"The custom country of the contact.\" />" +
     "<output name=\"address_custom_postcode#\"     desc=\"The custom postcode of the contact.\" />" +
     "<output name=\"address_custom_region#\"       desc=\"The custom region of the contact.\" />" +
     "<output name=\"address_custom_street#\"       desc=\"The custom street of the contact.\" />" +
     "<output name=\"relation_assistant#\"         desc=\"The assistant of the contact.\" />" +
     "<output name=\"relation_brother#\"           desc=\"The brother of the contact.\" />" +
     "<output name=\"relation_child#\"             desc=\"The child of the contact.\" />" +
     "<output name=\"relation_domesticpartner#\"   desc=\"The domestic partner of the contact.\" />" +
     "<output name=\"relation_father#\"            desc=\"The father of the contact.\" />" +
     "<output name=\"relation_friend#\"            desc=\"The friend of the contact.\" />" +
     "<output name=\"relation_manager#\"           desc=\"The manager of the contact.\" />" +
     "<output name=\"relation_mother#\"            desc=\"The mother of the contact.\" />" +
     "<output name=\"relation_parent#\"            desc=\"The parent of the contact.\" />" +
     "<output name=\"relation_partner#\"           desc=\"The partner of the contact.\" />" +
     "<output name=\"relation_referredby#\"        desc=\"The referred by of the contact.\" />" +
     "<output name=\"relation_relative#\"          desc=\"The relative of the contact.\" />" +
     "<output name=\"relation_sister#\"            desc=\"The sister of the contact.\" />" +
     "<output name=\"relation_spouse#\"            desc=\"The spouse of the contact.\" />" +
     "<output name=\"relation_customtype#\"        desc=\"The custom relation type of the contact.\" />" +
     "<output name=\"relation_custom#\"            desc=\"The custom relation value of the contact.\" />" +     
     "<output name=\"website_homepage#\"           desc=\"The homepage website of the contact.\" />" +
     "<output name=\"website_blog#\"               desc=\"The work website of the contact.\" />" +
     "<output name=\"website_profile#\"            desc=\"The profile website of the contact.\" />" +
     "<output name=\"website_home#\"               desc=\"The home website of the contact.\" />" +
     "<output name=\"website_work#\"               desc=\"The work website of the contact.\" />" +
     "<output name=\"website_ftp#\"                desc=\"The ftp website of the contact.\" />" +
     "<output name=\"website_customtype#\"         desc=\"The custom website type of the contact.\" />" +
     "<output name=\"website_custom#\"             desc=\"The custom website value of the contact.\" />" +     
     "<output name=\"im_googletalk#\"              desc=\"The Google Talk IM of the contact.\" />" +
     "<output name=\"im_aim#\"                     desc=\"The AIM IM of the contact.\" />" +
     "<output name=\"im_yahoo#\"                   desc=\"The Yahoo IM of the contact.\" />" +
     "<output name=\"im_skype#\"                   desc=\"The Skype IM of the contact.\" />" +
     "<output name=\"im_qq#\"                      desc=\"The QQ IM of the contact.\" />" +
     "<output name=\"im_msn#\"                     desc=\"The MSN IM of the contact.\" />" +
     "<output name=\"im_icq#\"                     desc=\"The ICQ IM of the contact.\" />" +
     "<output name=\"im_jabber#\"                  desc=\"The Jabber IM of the contact.\" />" +
     "<output name=\"im_customtype#\"              desc=\"The custom IM type of the contact.\" />" +
     "<output name=\"im_custom#\"                  desc=\"The custom IM value of the contact.\" />" +
     "<output name=\"selflink\"                    desc=\"The self link of the contact.\" />" +
     "<output name=\"editlink\"                    desc=\"The edit link of the contact.\" />";

     /// <summary>
     /// The userId is concatenated as given, with no escaping. For example, "me" gives
     /// .../contacts/me/full.
     /// </summary>
     public static string S(string userId) {
      string url = "https://www.google.com/m8/feeds/contacts/" + userId + "/full";
      return url;
    }

    /// <summary>
    /// The reader every method here calls. It is null until assigned elsewhere, so K, C, O and the
    /// Read helpers need it set before use.
    /// </summary>
    protected internal UwT gsd = null;      

    /// <summary>
    /// Returns the number of entry children handled in feed mode, and 0 in single-entry mode
    /// because entryCount only grows inside the feed branch. entryType picks contacts (gsb) or
    /// groups (gsc); any other value still records etag, id, updated and title, but builds no
    /// object.
    /// </summary>
    protected internal int K (wgo item, int entryType, bool isFeed) {
      int entryCount;
      string totalResults;
      string startIndex;
      string itemsPerPage;
      int i;
      string childName;
      string childValue;
      int k;
      string entryChildName;
      string entryChildValue;
      mkk contact;
      mkS group;
      int result;
      // isFeed true selects the "/feed" root; false selects "/entry".
      bool flag = !isFeed;
        
      if (!flag) {
        gsd.fi("/feed");
      } else {
        gsd.fi("/entry");
      } 
      
      entryCount = 0;
      totalResults = "";
      startIndex = "";
      itemsPerPage = "";
      
      // In feed mode, the child loop handles paging elements and entries. In single-entry mode, it
      // records only id, updated and title, and the entry's object is built after the loop.
      for (i = 0; i < gsd.D (); i++) {
        childName = gsd.Y(i);
        childValue = gsd.n(i);
        
        flag = !isFeed;
        if (!flag) {
          // Paging values are kept as plain strings and passed to AddPagingInfo with whatever was
          // read so far. If an openSearch element came after an entry, that entry would get the
          // earlier or empty value.
          flag = !childName.Equals("openSearch:totalResults");
          if (!flag) {
            totalResults = childValue;
          } else {
            flag = !childName.Equals("openSearch:startIndex");
            if (!flag) {
              startIndex = childValue;
            } else {
              flag = !childName.Equals("openSearch:itemsPerPage");
              if (!flag) {
                itemsPerPage = childValue;
              } else {
                flag = !childName.Equals("entry");
                if (!flag) {
                  // The position counts only entry children seen so far plus one, because these
                  // paths are 1-based. For example, the third entry uses ./entry[3] even when
                  // other children sit between entries.
                  gsd.fi("./entry[" + (entryCount + 1) + "]");
                
                  // The etag is an attribute of the entry element, so it is read before the child
                  // loop; per w, its quotation marks are kept.
                  item.NN ("etag", gsd.ff ("etag"));
                
                  for (k = 0; k < gsd.D (); k++) {
                    entryChildName = gsd.Y(k);
                    entryChildValue = gsd.n(k);
                    
                    flag = !entryChildName.Equals("id");
                    if (!flag) {
                      item.NN ("id", entryChildValue);
                    } else {
                      flag = !entryChildName.Equals("updated");
                      if (!flag) {
                        // The updated text passes through b before being stored, while id and
                        // title are stored unchanged.
                        item.NN ("updated", b (entryChildValue));
                      } else {
                        flag = !entryChildName.Equals("title");
                        if (!flag) {
                          item.NN ("rss:title", entryChildValue);
                        }
                      }
                    }       
                                                  
                  }
                  
                  // gsd.p() is passed as the path, so C and O find the current path equal to it
                  // and skip their own fi call.
                  flag = !(entryType == mkQ.gsb);
                  if (!flag) {
                    contact = C (item, gsd.p ());
                    contact.AR(item);
                  } else {
                    flag = !(entryType == mkQ.gsc);
                    if (!flag) {
                      group = O(item, gsd.p ());
                      group.e (item);
                    }
                  }              
                
                  // Each entry gets the same feed-level paging outputs.
                  AddPagingInfo (item, totalResults, startIndex, itemsPerPage);
                  // q runs once per entry here, and once for a single entry below.
                  q ();
              
                  entryCount++;
                    
                  // Pairs the ./entry[n] call above, so the loop reads the feed's children on its
                  // next turn.
                  gsd.fi("..");
                }
              }
            }
          }
        } else {
          // Single-entry mode: id, updated and title come straight from the entry's own children.
          flag = !childName.Equals("id");
          if (!flag) {
            item.NN ("id", childValue);
          } else {
            flag = !childName.Equals("updated");
            if (!flag) {
              item.NN ("updated", b (childValue));
            } else {
              flag = !childName.Equals("title");
              if (!flag) {
                item.NN ("rss:title", childValue);
              }
            }
          }
          
        }
      }
      
      // The single-entry object is built only after all children were scanned, with the same type
      // dispatch as the feed branch but without paging outputs.
      flag = isFeed;
      if (!flag) {
        item.NN ("etag", gsd.ff ("etag"));
        
        flag = !(entryType == mkQ.gsb);
        if (!flag) {
          contact = C (item, gsd.p ());
          contact.AR(item);
        } else {
          flag = !(entryType == mkQ.gsc);
          if (!flag) {
            group = O(item, gsd.p ());
            group.e (item);
          }
        }              
      
        q ();
      }
      
      result = entryCount;
      return result;
    }
    
    /// <summary>
    /// Copies the three raw strings to the item, then reads them as numbers through UnV.pT with
    /// default 0. nextindex is written only when start + perPage does not exceed total.
    /// </summary>
    private void AddPagingInfo (wgo item, string totalResults, string startIndex, string itemsPerPage) {
      item.NN ("totalresults", totalResults);
      item.NN ("startindex", startIndex);
      item.NN ("itemsperpage", itemsPerPage);
      
      int total = UnV.pT (totalResults, 0);
      int start = UnV.pT (startIndex, 0);
      int perPage = UnV.pT (itemsPerPage, 0);
      
      // For example, total 25, start 1, per page 10 gives 11, which is not above 25, so nextindex
      // is 11. Start 21 gives 31 > 25, so nextindex is omitted. With all three at 0, the sum 0 is
      // not above 0, so nextindex "0" is written.
      bool isLastPage = (start + perPage > total);
      if (!isLastPage) {
        item.NN ("nextindex", "" + (start + perPage));
      }
    }

    /// <summary>
    /// Appends parameters as a query string in the order given by the enumerator from
    /// parameters.C(). A null or empty parameter set returns the url unchanged.
    /// </summary>
    protected internal string p (string url, mXh parameters) {
      mXw enumerator;
      string key;
      string value;
      string result;
      bool flag = (parameters != null && parameters.e() > 0);
      if (flag) {
        url = url + "?";
      
        for (enumerator = parameters.C (); enumerator.El (); ) {
          key = (string)enumerator.Ey (); 
          value = (string)parameters.K (key);
            
          // Only the first pair follows "?"; later pairs are joined with "&". For example, a=1 and
          // b=2 give url?a=1&b=2.
          flag = url.EndsWith ("?");
          if (!flag) {
            url = url + "&";
          }
            
          // Only the value goes through UnV.Qg; the key is appended as it stands.
          url = url + key + "=" + UnV.Qg (value);
        }  
      }     
    
      result = url;
      return result;
    }
  
    /// <summary>
    /// Adds the next gd:email element to the contact. Its position comes from contact.UF() plus
    /// one, so a UF() of 0 reads gd:email[1].
    /// </summary>
    private void ReadEmail (mkk contact) {
      int index;
      string address;
      mSX type;
      string rel;
      bool primary;
    
      index = contact.UF ();
      
      gsd.fi("./gd:email[" + (index + 1) + "]");
    
      address = gsd.ff ("address");
      
      type = mSX.a;
      // The label attribute is used only when UnV.QF reports true for rel, so a present rel wins
      // over a label. If both fail, the type stays mSX.a.
      rel = gsd.ff ("rel");
      bool flag = !UnV.QF(rel);
      if (!flag) {
        rel = gsd.ff ("label");
      }
      
      flag = UnV.QF (rel);
      if (!flag) {
        type = mSX.q (rel);
      }
      
      // The primary flag defaults to false when UnV.pH cannot use the attribute.
      primary = UnV.pH (gsd.ff ("primary"), false);
                          
      contact.F (address, type, primary);
      
      gsd.fi("..");
    }

    /// <summary>
    /// Same rel-then-label rule as ReadEmail, with a default of mSf.D and a position taken from
    /// contact.UT() plus one.
    /// </summary>
    private void ReadPhoneNumber (mkk contact) {
      int index = contact.UT();
      
      gsd.fi("./gd:phoneNumber[" + (index + 1) + "]");
      
      // The number is taken from gsd.a() on the phoneNumber element itself, not from an attribute.
      string number = gsd.a();
      
      mSf type = mSf.D;
      string rel = gsd.ff ("rel");
      bool flag = !UnV.QF(rel);
      if (!flag) {
        rel = gsd.ff ("label");
      }
      
      flag = UnV.QF (rel);
      if (!flag) {
        type = mSf.q (rel);
      }
      
      bool primary = UnV.pH (gsd.ff ("primary"), false);
                          
      contact.p (number, type, primary);
      
      gsd.fi("..");
    }

    /// <summary>
    /// Position comes from contact.Ud() plus one. Type and primary follow the same rel-then-label
    /// and default-false rules as email.
    /// </summary>
    private void ReadAddress (mkk contact) {
      int index = contact.Ud();
      
      gsd.fi("./gd:structuredPostalAddress[" + (index + 1) + "]");
    
      mSX type = mSX.a;
      string rel = gsd.ff ("rel");
      bool flag = !UnV.QF(rel);
      if (!flag) {
        rel = gsd.ff ("label");
      }
      
      flag = UnV.QF (rel);
      if (!flag) {
        type = mSX.q (rel);
      }
      
      bool primary = UnV.pH (gsd.ff ("primary"), false);
      
      string formattedAddress = "";
      string street = "";
      string postcode = "";
      string city = "";
      string region = "";
      string country = "";
      int i;
      string childName;
      string childValue;
      // Each known address part keeps the value of the last matching child. Parts that are missing
      // stay "" and are still passed to contact.q.
      for (i = 0; i < gsd.D (); i++) {
        childName = gsd.Y(i);
        childValue = gsd.n(i);
        flag = !childName.Equals("gd:formattedAddress");
        if (!flag) {
          formattedAddress = childValue;
        } else {
          flag = !childName.Equals("gd:street");
          if (!flag) {
            street = childValue;
          } else {
            flag = !childName.Equals("gd:postcode");
            if (!flag) {
              postcode = childValue;
            } else {
              flag = !childName.Equals("gd:city");
              if (!flag) {
                city = childValue;
              } else {
                flag = !childName.Equals("gd:region");
                if (!flag) {
                  region = childValue;
                } else {
                  flag = !childName.Equals("gd:country");
                  if (!flag) {
                    country = childValue;
                  }
                }
              }
            }
          }
        }
      }
      
      contact.q (formattedAddress, street, postcode, city, region, country, type, primary);

      gsd.fi("..");
    }
    
    /// <summary>
    /// Relations have no primary flag. The value comes from gsd.a(), and the type defaults to mSm.X
    /// unless rel or label gives one.
    /// </summary>
    private void ReadRelation (mkk contact) {
      int index = contact.UW();
      
      gsd.fi("./gContact:relation[" + (index + 1) + "]");
      
      string value = gsd.a();
      
      mSm type = mSm.X;
      string rel = gsd.ff ("rel");
      bool flag = !UnV.QF(rel);
      if (!flag) {
        rel = gsd.ff ("label");
      }
      
      flag = UnV.QF (rel);
      if (!flag) {
        type = mSm.p (rel);
      }
                          
      contact.U (value, type);
      
      gsd.fi("..");
    }
    
    /// <summary>
    /// Position comes from contact.US() plus one. The href attribute is the site, and the type
    /// defaults to mSw.L with the same rel-then-label rule.
    /// </summary>
    private void ReadWebsite (mkk contact) {
      int index = contact.US();
      
      gsd.fi("./gContact:website[" + (index + 1) + "]");
      
      string href = gsd.ff ("href");
      
      bool primary = UnV.pH (gsd.ff ("primary"), false);
                                    
      mSw type = mSw.L;
      string rel = gsd.ff ("rel");
      bool flag = !UnV.QF(rel);
      if (!flag) {
        rel = gsd.ff ("label");
      }
      
      flag = UnV.QF (rel);
      if (!flag) {
        type = mSw.G (rel);
      }

      contact.K (href, type, primary);
      
      gsd.fi("..");
    }
    
    /// <summary>
    /// Only the href attribute is kept for each membership, at position contact.Ub() plus one.
    /// </summary>
    private void ReadGroupMembership (mkk contact) {
      int index = contact.Ub();
      
      gsd.fi("./gContact:groupMembershipInfo[" + (index + 1) + "]");
      
      string href = gsd.ff ("href");
                                                
      contact.Ai (href);
      
      gsd.fi("..");
    }

    /// <summary>
    /// Position comes from contact.Ur() plus one. Unlike the other helpers, there is no label
    /// fallback here: only the protocol attribute is read.
    /// </summary>
    private void ReadInstantMessenger (mkk contact) {
      int index = contact.Ur();
      
      gsd.fi("./gd:im[" + (index + 1) + "]");
      
      mSU protocol = mSU.T;
      string protocolName = gsd.ff ("protocol");
      // When UnV.QF reports true for the protocol name, the protocol stays mSU.T.
      bool flag = !UnV.QF(protocolName);
      if (flag) {
        protocol = mSU.U (protocolName);
      }
      
      bool primary = UnV.pH (gsd.ff ("primary"), false);
      string address = gsd.ff ("address");
                          
      contact.h (address, protocol, primary);
      
      gsd.fi("..");
    }
    
    /// <summary>
    /// Reads the startTime of the first gd:when child only. The event's rel or label is read
    /// afterwards, once the inner fi("..") has paired the ./gd:when call.
    /// </summary>
    private void ReadEvent (mkk contact) {
      int index = contact.UN();
      
      gsd.fi("./gContact:event[" + (index + 1) + "]");
      
      string startTime = "";
      int i;
      string childName;
      bool flag;
      mSV type;
      string rel;
      
      // The break stops at the first gd:when, so later ones are ignored. If there is none,
      // startTime stays "".
      for (i = 0; i < gsd.D (); i++) {
        childName = gsd.Y(i);
        flag = !childName.Equals("gd:when");
        if (!flag) {
          gsd.fi("./gd:when");
        
          startTime = gsd.ff ("startTime");
        
          gsd.fi("..");
        
          break;
        }
      }
      
      // Type defaults to mSV.d and follows the same rel-then-label rule as the other helpers.
      type = mSV.d;
      rel = gsd.ff ("rel");
      flag = !UnV.QF(rel);
      if (!flag) {
        rel = gsd.ff ("label");
      }
      
      flag = UnV.QF (rel);
      if (!flag) {
        type = mSV.X (rel);
      }
    
      contact.v (startTime, type);
      
      gsd.fi("..");
    }

    /// <summary>
    /// The position comes from the caller's counter, which advances for every userDefinedField
    /// child whether or not this method keeps it.
    /// </summary>
    private void ReadUserDefinedField (mkk contact, wgo item, int index) {
      // mSS instances always accept every field. Otherwise, the item's userdefinedfields parameter
      // applies, and UnV.pn falls back to "ALL".
      string fieldList = (this is mSS ? "ALL" : UnV.pn (item.md ("userdefinedfields"), "ALL"));
      wzz fields = SplitList (fieldList);
      // Returning here, before any fi call, leaves the pairs of fi calls balanced.
      if (fields.U () <= 0) {
        return;
      }
      
      // Accept-all applies only when the list is exactly one entry equal to "ALL"
      // (case-sensitive). In a longer list, "ALL" is just a name compared like any other.
      bool all = (fields.U () == 1 && fields.i (0).Equals ("ALL"));
      
      gsd.fi("./gContact:userDefinedField[" + (index + 1) + "]");
      
      string key = gsd.ff ("key");
      
      bool flag = UnV.QF (key);
      bool found = false;
      int i;
      if (!flag) {
        // Names are matched case-insensitively, so a list "Home, Work" accepts a key "work". A key
        // for which UnV.QF reports true is never stored.
        for (i = 0; i < fields.U (); i++) {
          flag = all;
          if (!flag) {
            flag = fields.i (i).ToString ().ToLower ().Equals (key.ToLower ());
          }
          
          if (flag) {
            found = true;
            break;
          }
        }
      
        flag = found;
        if (flag) {
          string value = gsd.ff ("value");
        
          contact.a (key, value);
        }
      }
      
      gsd.fi("..");
    }

    /// <summary>
    /// Adds one gd:extendedProperty to target, which can be a contact or a group. It uses the same
    /// filter rules as ReadUserDefinedField, with the extendedproperties parameter and accept-all
    /// for both mSS and mSp.
    /// </summary>
    private void ReadExtendedProperty (mkp target, wgo item, int index) {
      string propertyList = (this is mSS || this is mSp ? "ALL" : UnV.pn (item.md ("extendedproperties"), "ALL"));
      wzz properties = SplitList (propertyList);
      if (properties.U () <= 0) {
        return;
      }

      bool all = (properties.U () == 1 && properties.i (0).Equals ("ALL"));
      
      gsd.fi("./gd:extendedProperty[" + (index + 1) + "]");
      
      string name = gsd.ff ("name");
      
      bool flag = UnV.QF (name);
      bool found = false;
      int i;
      if (!flag) {
        for (i = 0; i < properties.U (); i++) {
          flag = all;
          if (!flag) {
            flag = properties.i (i).ToString ().ToLower ().Equals (name.ToLower ());
          }
          
          if (flag) {
            found = true;
            break;
          }
        }
      
        flag = found;
        if (flag) {
          string value = null;
          mSD valueType = mSD.k;
          string attributeName;
          // A value attribute wins, and the first one found stops the scan; the type is then
          // mSD.k.
          for (i = 0; i < gsd.U (); i++) {
            attributeName = gsd.S (i);
            flag = !attributeName.Equals ("value");
            if (!flag) {
              valueType = mSD.k;
              value = gsd.h (i);
              break;
            }
          }
          
          // With no value attribute, the type becomes mSD.P. The value then comes from gsd.R() on
          // the first child element, or from gsd.a() when there are no children.
          flag = (value == null);
          if (flag) {
            valueType = mSD.P;
            
            flag = gsd.D () > 0;
            if (flag) {
              gsd.fi ("./" + gsd.Y (0));
              value = gsd.R ();
              gsd.fi ("..");
            } else {
              value = gsd.a ();
            }
          }
        
          target.Ic (name, value, valueType);
        }
      }
      
      gsd.fi("..");
    }

    /// <summary>
    /// Splits on commas, drops parts for which UnV.QF reports true, and trims the rest. Null or ""
    /// returns an empty list without calling mXS.X.
    /// </summary>
    private wzz SplitList (string list) {
      wzz result = new wzz();
      bool flag = (list == null || list.Equals (""));
      if (flag) {
        return result;
      }
      
      bool isEmpty = UnV.QF (list);
      if (!isEmpty) {
        string[] parts = mXS.X (list, ",");
        
        for (int i = 0; i < parts.Length; i++) {
          isEmpty = UnV.QF (parts [i]);
          if (!isEmpty) {
            result.Add (parts [i].Trim ());
          }
        }
      }
      
      return result;
    }
    
    /// <summary>
    /// Returns the trimmed value of attributeName at path through value[0]. value[0] is set to ""
    /// first, so callers get "" when nothing matches.
    /// </summary>
    internal bool F (string path, string attributeName, string[] value) {
      bool found = false;
      
      value [0] = "";
      
      try {
        gsd.fi (path);
        
        string attributeValue;
        string name;
        bool flag;
        
        // There is no break, so if the name repeats, the last matching attribute wins.
        for (int i = 0; i < gsd.U(); i++) {
          attributeValue = gsd.h (i);
          name = gsd.S (i);
          
          flag = name.Equals (attributeName);
          if (flag) {
            value [0] = attributeValue.Trim ();
            found = true;
          }
        }
      } catch (Exception) {}
      
      // Any exception is swallowed, and the result is whatever was found before it, usually false.
      return found;
    }
    
    /// <summary>
    /// Builds an mkk from the children at path, calling fi only when the current path differs.
    /// Unknown children are skipped.
    /// </summary>
    internal mkk C (wgo item, string path) {
      mkk contact = new mkk();
      if (!gsd.p ().Equals (path)) {
        gsd.fi(path);
      }
      
      // Links are addressed by 1-based position and counted for every link, whatever its rel. The
      // user-field and property counters start at 0 because their helpers add one.
      int linkIndex = 1;
      int userFieldIndex = 0;
      int propertyIndex = 0;
      int i = 0;
      string childName, childValue;
      for (; i < gsd.D(); i++) {
        childName = gsd.Y(i);
        childValue = gsd.n(i);
        
        // Name parts are read from gd:name's own children; any part that is absent is simply not
        // set.
        if (childName.Equals ("gd:name")) {
          gsd.fi ("./gd:name");
        
          int k;
          string partName, partValue;
          for (k = 0; k < gsd.D (); k++) {
            partName = gsd.Y (k);
            partValue = gsd.n (k);
            
            if (partName.Equals ("gd:fullName")) {
              contact.X (partValue);
            } else if (partName.Equals ("gd:namePrefix")) {
              contact.e(partValue);
            } else if (partName.Equals ("gd:givenName")) {
              contact.K (partValue);
            } else if (partName.Equals ("gd:additionalName")) {
              contact.M (partValue);
            } else if (partName.Equals ("gd:familyName")) {
              contact.W (partValue);
            } else if (partName.Equals ("gd:nameSuffix")) {
              contact.i (partValue);
            } 
          }
          
          gsd.fi("..");
        } else if (childName.Equals ("gContact:billingInformation")) {
          contact.h (childValue);
        } else if (childName.Equals ("gContact:birthday")) {
          // Birthday and gender keep attribute values (when and value), not element text.
          gsd.fi("./gContact:birthday");
          contact.F (gsd.ff ("when"));
          gsd.fi("..");
        } else if (childName.Equals ("gContact:gender")) {
          gsd.fi("./gContact:gender");
          contact.O (gsd.ff ("value"));
          gsd.fi("..");
        } else if (childName.Equals ("gd:organization")) {
          gsd.fi("./gd:organization");
          
          int k;
          string partName, partValue;
          for (k = 0; k < gsd.D(); k++) {
            partName = gsd.Y(k);
            partValue = gsd.n(k);
            
            if (partName.Equals ("gd:orgName")) {
              contact.R (partValue);
            } else if (partName.Equals ("gd:orgTitle")) {
              contact.b (partValue);
            }
          }
          
          gsd.fi("..");
        } else if (childName.Equals ("gContact:nickname")) {
          contact.n (childValue);
        } else if (childName.Equals ("content")) {
          contact.J (childValue);
        } else if (childName.Equals ("link")) {
          // Only self, edit and the photo rel are stored; links with other rels still advance
          // linkIndex.
          gsd.fi("./link[" + linkIndex + "]");
          string rel = gsd.ff("rel");
          bool flag = !UnV.QF (rel);
          if (flag) {
            flag = rel.Equals ("self");
            if (flag) {
              contact.G (gsd.ff ("href"));
            } else {
              flag = rel.Equals ("edit");
              if (flag) {
                contact.C (gsd.ff ("href"));
              } else {
                flag = rel.Equals ("http://schemas.google.com/contacts/2008/rel#photo");
                if (flag) {
                  contact.AX (gsd.ff ("href"));
                }
              }
            }
          }
          
          linkIndex++;
          
          gsd.fi("..");
        } else if (childName.Equals ("gd:email")) {
          ReadEmail (contact);
        } else if (childName.Equals ("gd:phoneNumber")) {
          ReadPhoneNumber (contact);
        } else if (childName.Equals ("gd:structuredPostalAddress")) {
          ReadAddress (contact);
        } else if (childName.Equals ("gContact:relation")) {
          ReadRelation (contact);
        } else if (childName.Equals ("gContact:website")) {
          ReadWebsite (contact);
        } else if (childName.Equals ("gContact:event")) {
          ReadEvent (contact);
        } else if (childName.Equals ("gContact:groupMembershipInfo")) {
          ReadGroupMembership (contact);
        } else if (childName.Equals ("gd:im")) {
          ReadInstantMessenger (contact);
        } else if (childName.Equals ("gContact:userDefinedField")) {
          // These two helpers get their position from the local counters, while the other Read
          // helpers compute it from the contact.
          ReadUserDefinedField (contact, item, userFieldIndex);
          userFieldIndex++;
        } else if (childName.Equals ("gd:extendedProperty")) {
          ReadExtendedProperty (contact, item, propertyIndex);
          propertyIndex++;
        }
      }
      
      mkk result = contact;
      return result;
    }

    /// <summary>
    /// Builds an mkS from a group entry at path, following the same link and extended-property
    /// counting as C.
    /// </summary>
    internal mkS O (wgo item, string path) {
      mkS group = new mkS();
      if (!gsd.p().Equals (path)) {
        gsd.fi(path);
      }
      
      int linkIndex = 1;
      int propertyIndex = 0;
      int i = 0;
      string childName, childValue;
      for (; i < gsd.D (); i++) {
        childName = gsd.Y(i);
        childValue = gsd.n(i);
        
        if (childName.Equals ("title")) {
          // A title such as "System Group: My Contacts" is stored as "My Contacts"; any other
          // title is kept whole.
          string[] titleParts = mXS.X (childValue, ": ");
          if (titleParts.Length > 1 && titleParts [0].Equals ("System Group")) {
            group.n (titleParts [1]);
          } else {
            group.n (childValue);
          }
        } else if (childName.Equals ("link")) {
          gsd.fi("./link[" + linkIndex + "]");

          string rel = gsd.ff("rel");
          bool flag = !UnV.QF (rel);
          if (flag) {
            flag = rel.Equals ("self");
            if (flag) {
              group.i (gsd.ff ("href"));
            } else {
              flag = rel.Equals ("edit");
              if (flag) {
                group.t (gsd.ff ("href"));
              }
            }
          }
          
          linkIndex++;
          
          gsd.fi("..");
        } else if (childName.Equals ("gContact:systemGroup")) {
          // The system-group flag is set by the mere presence of the element.
          group.F (true);
        } else if (childName.Equals ("gd:extendedProperty")) {
          ReadExtendedProperty (group, item, propertyIndex);
          propertyIndex++;
        }
      }
      
      mkS result = group;
      return result;
    }

    /// <summary>
    /// Requires an editlink parameter and throws UIQ without one. Before any check, the item is
    /// stored in this.k and the url is built from grz.
    /// </summary>
    internal void O (wgo item) {
      this.k = item;  
      string url = X (item, mkQ.grz);
      string editLink = item.md ("editlink");
      bool flag = !UnV.QF (editLink);
      if (!flag) {
        throw new UIQ ("EditLink parameter must be specified");
      }
      
      string etag = item.md ("etag");
      mXh headers;
      bool isEmpty;
      headers = new mXh ();
      // A present etag is sent as If-Match, so the request applies only to that version. Without
      // one, "*" is sent, which in HTTP matches any current version.
      isEmpty = UnV.QF (etag);
      if (!isEmpty) {
        headers.M ("If-Match", etag);
      } else {
        headers.M ("If-Match", "*");
      }
      // The edit link and headers are passed to S together with the url and "3.0".
      this.S (mke.Q, null, url, editLink, headers, "3.0");
      
      item.NN ("editlink", editLink);
            
      // editlink and success are written only after S returns, so an exception from S leaves them
      // unset.
      item.NN ("success", "true");

      item.rj();
    }
  }
}

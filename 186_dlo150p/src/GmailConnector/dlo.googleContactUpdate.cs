/*
 * Updates an existing Google contact in three stages. It fetches the contact at the editlink
 * input, loads that reply into the cti cache and obtains a ContactBuilder for its /entry. It then
 * applies each supplied input to the builder and sends the builder's output back with an If-Match
 * header. Single-valued inputs are applied only when non-null. Repeated inputs arrive as numbered
 * value/type pairs, and each distinct type triggers one per-type builder call before its first
 * value is added. After the send, cti is reset and refilled with the reply, success is set, and V
 * finishes the output.
 */
using System;
using System.Text.RegularExpressions;

namespace GmailConnector {
internal class ContactUpdateOperation : OperationBase, IOperation {

    public void Execute(IRequestContext context) {
        string authorization;
        string editLink;
        string response;
        ContactBuilder contact;
        string etag;
        JsonObject headers;
        string fullName;
        string namePrefix;
        string givenName;
        string additionalName;
        string familyName;
        string nameSuffix;
        string nickname;
        string orgName;
        string orgTitle;
        string billingInfo;
        string gender;
        string birthday;
        string notes;
        JsonArray clearedTypes;
        int typeCount;
        int valueCount;
        int index;
        string valueInput;
        string value;
        EventType eventType;
        LabelType labelType;
        PhoneType phoneType;
        RelationType relationType;
        WebsiteType websiteType;
        ImType imType;
        int groupCount;
        int nameCount;
        string fieldName;
        string fieldValue;
        PropertyType propertyType;
        if (OperationHelper.S())
        {
            OperationHelper.KT(context, (string[]) null);
        }
        this.w = context;
        // The authorization is computed once and reused for both the fetch and the final send.
        authorization = this.c(context, OperationBase.p);
        editLink = context.tE("editlink");
        // The contact is fetched from the editlink input, but the final send targets contact.Sx()
        // instead of this editlink.
        response = this.W(DocsConstants.P, null, authorization, editLink, "3.0");
        // A response for which Bh holds stops the update before any builder exists, and it is
        // reported as contact not found.
        if (OperationHelper.Bh(response))
        {
            throw ErrorFactory.r("ContactUpdateException", "The contact specified cannot be found.", new object[0]);
        }
        // The fetched entry is loaded into a fresh CacheContext before h is asked for the builder
        // at /entry. cti is emptied and refilled with the update reply at the end.
        this.cti = new CacheContext();
        this.cti.q(true);
        this.cti.qL("CacheContent=true");
        this.cti.qB(response);
        contact = this.h(context, "/entry");
        etag = context.tE("etag");
        headers = new JsonObject();
        // When Bh holds for the etag, If-Match "*" matches whatever version the server holds, so
        // concurrent changes are overwritten. A supplied etag makes the server refuse the update
        // if the contact changed after that etag was read.
        if (OperationHelper.Bh(etag))
        {
            headers.g("If-Match", "*");
        }
        else
        {
            headers.g("If-Match", etag);
        }
        fullName = context.tE("fullname");
        namePrefix = context.tE("namePrefix");
        givenName = context.tE("givenName");
        additionalName = context.tE("additionalName");
        familyName = context.tE("familyName");
        nameSuffix = context.tE("nameSuffix");
        // fullname takes precedence over the five name parts. When it is non-null, the parts are
        // ignored and each is overwritten with an empty string. Example: fullname "Ann Lee" with
        // givenName "Bob" gives S("Ann Lee") and j(""), so "Bob" is dropped.
        if (fullName == null)
        {
            // The name parts are only touched when at least one of them is non-null. If fullname
            // and all five parts are omitted, no name call is made at all.
            if (((((namePrefix != null) || (givenName != null)) || (additionalName != null)) || (familyName != null)) || (nameSuffix != null))
            {
                // This throws only when Bh holds for all five parts at once. If any one part
                // passes, every non-null part is written, including parts for which Bh holds.
                if (!((!OperationHelper.Bh(namePrefix) || !OperationHelper.Bh(givenName)) || (!OperationHelper.Bh(additionalName) || !OperationHelper.Bh(familyName)) || !OperationHelper.Bh(nameSuffix)))
                {
                    throw ErrorFactory.r("ContactUpdateException", "The name of the contact must be specified.", new object[0]);
                }
                if (namePrefix != null)
                {
                    contact.m(namePrefix);
                }
                if (givenName != null)
                {
                    contact.j(givenName);
                }
                if (additionalName != null)
                {
                    contact.o(additionalName);
                }
                if (familyName != null)
                {
                    contact.V(familyName);
                }
                if (nameSuffix != null)
                {
                    contact.N(nameSuffix);
                }
            }
        }
        else
        {
            // An explicitly empty fullname is rejected rather than written.
            if (fullName.Equals(""))
            {
                throw ErrorFactory.r("ContactUpdateException", "The name of the contact must be specified.", new object[0]);
            }
            contact.S(fullName);
            contact.m("");
            contact.j("");
            contact.o("");
            contact.V("");
            contact.N("");
        }
        // Each remaining single-valued field leads to a builder call only when its input is
        // non-null, so omitted fields cause no call.
        nickname = context.tE("nickname");
        if (nickname != null)
        {
            contact.r(nickname);
        }
        orgName = context.tE("orgname");
        if (orgName != null)
        {
            contact.K(orgName);
        }
        orgTitle = context.tE("orgtitle");
        if (orgTitle != null)
        {
            contact.U(orgTitle);
        }
        billingInfo = context.tE("billinginfo");
        if (billingInfo != null)
        {
            contact.b(billingInfo);
        }
        gender = context.tE("gender");
        if (gender != null)
        {
            contact.F(gender);
        }
        birthday = context.tE("birthday");
        if (birthday != null)
        {
            contact.e(birthday);
        }
        notes = context.tE("notes");
        if (notes != null)
        {
            contact.d(notes);
        }
        // A single clearedTypes list is shared by every repeated group and emptied before each
        // one. Without that, a label type seen among emails would suppress the per-type call for
        // addresses, which use the same LabelType.
        clearedTypes = new JsonArray();
        typeCount = context.tx("eventtype");
        // Event values come from event#N inputs when any exist, and otherwise from when#N, which
        // is the name GetDescription documents.
        if (context.tx("event") > 0)
        {
            valueInput = "event";
        }
        else
        {
            valueInput = "when";
        }
        valueCount = context.tx(valueInput);
        clearedTypes.Clear();
        index = 0;
        // Inputs are numbered from #1 while index starts at 0, hence index + 1. Each value needs a
        // type at the same position. With 3 values and 2 eventtype inputs, the pass at index 2
        // throws after two values were already given to the builder, and nothing is sent. Types
        // beyond the value count are never read.
        while (index < valueCount)
        {
            value = context.tE(valueInput + "#" + (index + 1));
            if (index >= typeCount)
            {
                throw ErrorFactory.r("ContactUpdateException", "You must specify an equal number of Event Types and Event Values", new object[0]);
            }
            eventType = EventType.W(context.tE("eventtype#" + (index + 1)));
            // Cj runs once per distinct event type in this call, just before that type's first
            // value. For example, types [X, X, Y] give one Cj for X and one for Y.
            if (!clearedTypes.Contains(eventType))
            {
                contact.Cj(eventType);
                clearedTypes.Add(eventType);
            }
            // A value for which Bh holds is not added. When that value is exactly "", Cj is called
            // again for its type.
            if (!OperationHelper.Bh(value))
            {
                contact.N(value, eventType);
            }
            else if (((value != null) && value.Equals("")))
            {
                contact.Cj(eventType);
            }
            index++;
        }
        typeCount = context.tx("emailaddresstype");
        valueCount = context.tx("emailaddress");
        clearedTypes.Clear();
        index = 0;
        while (index < valueCount)
        {
            value = context.tE("emailaddress#" + (index + 1));
            if (index >= typeCount)
            {
                throw ErrorFactory.r("ContactUpdateException", "You must specify an equal number of Email Types and Email Values", new object[0]);
            }
            labelType = LabelType.c(context.tE("emailaddresstype#" + (index + 1)));
            if (!clearedTypes.Contains(labelType))
            {
                contact.P(labelType);
                clearedTypes.Add(labelType);
            }
            // Unlike events, any non-null email value is passed on, even an empty one.
            if (value != null)
            {
                // The third argument is true only for the first email (index 0), and only when SY
                // returns false. The phone, address, website and IM loops apply the same rule with
                // Sq, Sp, SD and SG.
                contact.S(value, labelType, !contact.SY() && (index == 0));
            }
            index++;
        }
        typeCount = context.tx("phonenumbertype");
        valueCount = context.tx("phonenumber");
        clearedTypes.Clear();
        index = 0;
        // Phones follow the same pairing rule as emails: phonenumber#N needs phonenumbertype#N,
        // and Ct runs once per distinct phone type.
        while (index < valueCount)
        {
            value = context.tE("phonenumber#" + (index + 1));
            if (index >= typeCount)
            {
                throw ErrorFactory.r("ContactUpdateException", "You must specify an equal number of PhoneNumber Types and PhoneNumber Values", new object[0]);
            }
            phoneType = PhoneType.S(context.tE("phonenumbertype#" + (index + 1)));
            if (!clearedTypes.Contains(phoneType))
            {
                contact.Ct(phoneType);
                clearedTypes.Add(phoneType);
            }
            if (value != null)
            {
                contact.g(value, phoneType, !contact.Sq() && (index == 0));
            }
            index++;
        }
        typeCount = context.tx("addresstype");
        valueCount = context.tx("address");
        clearedTypes.Clear();
        index = 0;
        // Addresses reuse LabelType as emails do, so the clear before this loop keeps email types
        // from counting here.
        while (index < valueCount)
        {
            value = context.tE("address#" + (index + 1));
            if (index >= typeCount)
            {
                throw ErrorFactory.r("ContactUpdateException", "You must specify an equal number of Address Types and Address Values", new object[0]);
            }
            labelType = LabelType.c(context.tE("addresstype#" + (index + 1)));
            if (!clearedTypes.Contains(labelType))
            {
                contact.CC(labelType);
                clearedTypes.Add(labelType);
            }
            if (value != null)
            {
                contact.K(value, labelType, !contact.Sp() && (index == 0));
            }
            index++;
        }
        typeCount = context.tx("relationtype");
        // As with events, relation#N inputs are used when present, and otherwise person#N.
        if (context.tx("relation") > 0)
        {
            valueInput = "relation";
        }
        else
        {
            valueInput = "person";
        }
        valueCount = context.tx(valueInput);
        clearedTypes.Clear();
        index = 0;
        while (index < valueCount)
        {
            value = context.tE(valueInput + "#" + (index + 1));
            if (index >= typeCount)
            {
                throw ErrorFactory.r("ContactUpdateException", "You must specify an equal number of Relation Types and Relation Values", new object[0]);
            }
            relationType = RelationType.S(context.tE("relationtype#" + (index + 1)));
            if (!clearedTypes.Contains(relationType))
            {
                contact.Cl(relationType);
                clearedTypes.Add(relationType);
            }
            if (value != null)
            {
                // Relation values take no third argument, so this loop has no first-entry flag.
                contact.V(value, relationType);
            }
            index++;
        }
        typeCount = context.tx("websitetype");
        valueCount = context.tx("website");
        clearedTypes.Clear();
        index = 0;
        while (index < valueCount)
        {
            value = context.tE("website#" + (index + 1));
            if (index >= typeCount)
            {
                throw ErrorFactory.r("ContactUpdateException", "You must specify an equal number of Website Types and Website Values", new object[0]);
            }
            websiteType = WebsiteType.g(context.tE("websitetype#" + (index + 1)));
            if (!clearedTypes.Contains(websiteType))
            {
                contact.Cm(websiteType);
                clearedTypes.Add(websiteType);
            }
            if (value != null)
            {
                contact.j(value, websiteType, !contact.SD() && (index == 0));
            }
            index++;
        }
        typeCount = context.tx("imtype");
        valueCount = context.tx("im");
        clearedTypes.Clear();
        index = 0;
        while (index < valueCount)
        {
            value = context.tE("im#" + (index + 1));
            if (index >= typeCount)
            {
                throw ErrorFactory.r("ContactUpdateException", "You must specify an equal number of IM Types and IM Values", new object[0]);
            }
            imType = ImType.o(context.tE("imtype#" + (index + 1)));
            if (!clearedTypes.Contains(imType))
            {
                contact.Z(imType);
                clearedTypes.Add(imType);
            }
            if (value != null)
            {
                contact.N(value, imType, !contact.SG() && (index == 0));
            }
            index++;
        }
        groupCount = context.tx("group");
        // Sv runs once before the first group whenever at least one group input exists. With no
        // group inputs, no group call is made.
        if (groupCount > 0)
        {
            contact.Sv();
        }
        index = 0;
        while (index < groupCount)
        {
            value = context.tE("group#" + (index + 1));
            // Group ids for which Bh holds are skipped. An exactly empty id calls Sv again
            // mid-loop, after any groups that CS already received.
            if (!OperationHelper.Bh(value))
            {
                contact.CS(value);
            }
            else if (((value != null) && value.Equals("")))
            {
                contact.Sv();
            }
            index++;
        }
        nameCount = context.tx("userdefinedname");
        valueCount = context.tx("userdefinedvalue");
        // Custom fields need equal name and value counts checked up front. The typed loops instead
        // check their pairing one index at a time.
        if (nameCount != valueCount)
        {
            throw ErrorFactory.r("ContactUpdateException", "The UserDefinedName count must equal the UserDefinedValue count.", new object[0]);
        }
        clearedTypes.Clear();
        index = 0;
        while (index < nameCount)
        {
            fieldName = context.pB("userdefinedname", index);
            fieldValue = context.pB("userdefinedvalue", index);
            // Names are compared lower-cased, so "Hobby" and "hobby" count as one. In that case Co
            // runs once with "Hobby", and m runs for both pairs.
            if (!clearedTypes.Contains(fieldName.ToLower()))
            {
                contact.Co(fieldName);
                clearedTypes.Add(fieldName.ToLower());
            }
            contact.m(fieldName, fieldValue);
            index++;
        }
        nameCount = context.tx("extendedpropertyname");
        valueCount = context.tx("extendedpropertyvalue");
        typeCount = context.tx("extendedpropertytype");
        // Only names and values must match in count, so extendedpropertytype may be shorter. With
        // 3 names, 3 values and 1 type, index 0 uses the parsed type and indexes 1 and 2 use
        // PropertyType.x.
        if (nameCount != valueCount)
        {
            throw ErrorFactory.r("ContactUpdateException", "The ExtendedPropertyName count must equal the ExtendPropertyValue count.", new object[0]);
        }
        clearedTypes.Clear();
        index = 0;
        while (index < nameCount)
        {
            fieldName = context.pB("extendedpropertyname", index);
            fieldValue = context.pB("extendedpropertyvalue", index);
            if (index < typeCount)
            {
                propertyType = PropertyType.r(context.pB("extendedpropertytype", index));
            }
            else
            {
                propertyType = PropertyType.x;
            }
            if (!clearedTypes.Contains(fieldName.ToLower()))
            {
                contact.CV(fieldName);
                clearedTypes.Add(fieldName.ToLower());
            }
            contact.GH(fieldName, fieldValue, propertyType);
            index++;
        }
        // The send passes contact.S() to contact.Sx() with the If-Match headers, the same
        // authorization, and the same "3.0" argument used for the fetch.
        response = this.a(DocsConstants.ctc, contact.S(), authorization, contact.Sx(), headers, "3.0");
        // cti is reset and reloaded with the update reply, so it no longer holds the pre-update
        // fetch.
        this.cti.F();
        this.cti.q(true);
        this.cti.qL("CacheContent=true");
        this.cti.qB(response);
        // success is set only once the send has returned without throwing.
        context.ps("success", "true");
        this.V(context, OperationBase.cth, false);
    }

    /// <summary>
    /// The # suffix marks the repeated inputs that Execute reads as name#1, name#2 and so on. The
    /// event#N and relation#N names that Execute also accepts are not listed.
    /// </summary>
    public String GetDescription() {
        DescriptionBuilder snb = new DescriptionBuilder();
        snb.Dt("<rsb:info desc='Updates a Google contact.'>");
        snb.Dt(DocsConstants.g);
        snb.Dt(DocsConstants.J);
        snb.Dt(DocsConstants.F);
        snb.Dt(DocsConstants.l);
        snb.Dt("<input name=editlink                     desc='The editlink of the contact you want to update.' req=true />");
        snb.Dt("<input name=etag                         desc='Sets this tag to avoid overwriting other ones&apos; modifications of the contact. Use the ContactGet operation to get the ETag of the contact.' />");
        snb.Dt("<input name=fullname                     desc='The fullname of the contact.' />");
        snb.Dt("<input name=nameprefix                   desc='The name prefix of the contact.' />");
        snb.Dt("<input name=givenname                    desc='The first name of the contact.' />");
        snb.Dt("<input name=additionalname               desc='The middle name of the contact.' />");
        snb.Dt("<input name=familyname                   desc='The last name of the contact.' />");
        snb.Dt("<input name=namesuffix                   desc='The name suffix of the contact.' />");
        snb.Dt("<input name=nickname                     desc='The nickname of the contact.' />");
        snb.Dt("<input name=orgname                      desc='The name of the orgnization which the contact belongs to.' />");
        snb.Dt("<input name=orgtitle                     desc='The title the contact has in the orgnization' />");
        snb.Dt("<input name=billinginfo                  desc='The billing information of the contact.' />");
        snb.Dt("<input name=birthday                     desc='The birthday of the contact.(yyyy-MM-dd)' />");
        snb.Dt("<input name=gender                       desc='The gender of the person represented by the contact.' values='Female,Male' />");
        snb.Dt("<input name=notes                        desc='The notes for the contact. ' />");
        snb.Dt("<input name=eventtype#                   desc='The type of the event to create for the contact. Common values: ANNIVERSARY'  def='ANNIVERSARY' />");
        snb.Dt("<input name=when#                        desc='The time of the event to create.(yyyy-MM-dd)'  />");
        snb.Dt("<input name=emailaddresstype#            desc='The type of email for contact. Common values: HOME, WORK' def='HOME' />");
        snb.Dt("<input name=emailaddress#                desc='The email address of the contact.' />");
        snb.Dt("<input name=phonenumbertype#             desc='The type of phone number for the contact. Common values: MOBILE, HOME, GOOGLEVOICE, WORKFAX, HOMEFAX, WORK, PAGER' def='HOME' />");
        snb.Dt("<input name=phonenumber#                 desc='The phone number of the contact.'  />");
        snb.Dt("<input name=addresstype#                 desc='The type of address for the contact. Common values: HOME, WORK'  def='HOME' />");
        snb.Dt("<input name=address#                     desc='The address of the contact.' />");
        snb.Dt("<input name=relationtype#                desc='The person&apos;s relationship to the contact. Common values: ASSISTANT, BROTHER, CHILD, DOMESTIC-PARTNER, FATHER, FRIEND, MANAGER, MOTHER, PARENT, PARTNER, REFERRED-BY, RELATIVE, SISTER, SPOUSE'  def='SPOUSE' />");
        snb.Dt("<input name=person#                      desc='The person who is related to the contact.' />");
        snb.Dt("<input name=websitetype#                 desc='The type of website for the contact. Common values: HOMEPAGE, BLOG, PROFILE, HOME, WORK, FTP'  def='HOMEPAGE'  />");
        snb.Dt("<input name=website#                     desc='The website of the contact.' />");
        snb.Dt("<input name=imtype#                      desc='The instant messaging protocol for the contact. Common values: GOOGLETALK, AIM, YAHOO, SKYPE, MSN, ICQ, JABBER, QQ'  def='GOOGLETALK' />");
        snb.Dt("<input name=im#                          desc='The instant messaging number or screen name of the contact.' />");
        snb.Dt("<input name=group#                       desc='Assigns the contact to a group. Here is the group id needed. You can use ContactGroupList to find the ID for the specified group.' />");
        snb.Dt("<input name=userdefinedname#             desc='Adds custom field name for the contact.' />");
        snb.Dt("<input name=userdefinedvalue#            desc='Adds custom field value for the contact.' />");
        snb.Dt("<input name=extendedpropertytype#        desc='The type of the extended property to associate with the contact.'  values='KEYVALUEPAIR, XMLBLOB'  def='KEYVALUEPAIR' />");
        snb.Dt("<input name=extendedpropertyname#        desc='The name of the extended property to associate with the contact. Each contact may have at most ten (10) extended properties associated.' />");
        snb.Dt("<input name=extendedpropertyvalue#       desc='The value of the extended property to associate with the contact. Each contact may have at most ten (10) extended properties associated.' />");
        snb.Dt(DocsConstants.y);
        snb.Dt("<output name=success                     desc='True if the contact is updated successfully.' />");
        snb.Dt(OperationBase.M);
        snb.Dt("</rsb:info>");
        return snb.ToString();
    }
    public ContactUpdateOperation() {
    }
}
}

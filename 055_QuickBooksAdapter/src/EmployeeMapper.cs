/*
 * Translates employee data in two directions for a QuickBooks adapter: ApplyEmployeeFields and
 * ApplyCustomFields copy text inputs from a RequestContext onto an EmployeeRecord, and
 * ReadEmployee writes a record's values back out under the names listed in OutputSpec. On the way
 * in, word values such as "Regular", "Weekly" or "Yes" become small integer codes or "Key=value"
 * strings on the record. On the way out, those codes are mapped back to words. ApplyEmployeeFields
 * always ends by calling ApplyEarnings, so earnings are applied after every other field. VF()
 * selects one of two earnings modes, and GetInputSpec and ApplyEarnings both test it, so the
 * advertised inputs and the accepted inputs change together. The type keeps no state of its own
 * between calls.
 */
namespace QuickBooksAdapter {
    using System;
    
    
    /// <summary>
    /// Declares no fields; every method works only on the RequestContext and EmployeeRecord passed
    /// in and on members inherited from BaseRequestBuilder, such as VF(), d(...), s(...), Y(...)
    /// and A(...), which it calls without overriding.
    /// </summary>
    internal class EmployeeMapper : BaseRequestBuilder {
        
        /// <summary>
        /// Built on each call rather than cached, because its content depends on VF(): the
        /// earningsbehavior# entry is present only when VF() returns 1.
        /// </summary>
        protected internal virtual string GetInputSpec() {
            // Input names ending in '#' are the repeated earnings fields that ApplyEarnings reads
            // by index through a.yb(name, p). The plain names match the keys ApplyEmployeeFields
            // reads through a.DZ. BaseRequestBuilder.E("", "Employee") is spliced in after
            // accountnumber, with the same empty first argument that ApplyEmployeeFields passes to
            // this.s. The values listed for the sick and vacation accrual periods are matched
            // case-sensitively in ApplyEmployeeFields, unlike the other enumerations, which are
            // lowercased first.
            return @"<input name='accountnumber'                  desc='The account number for this employee.'/>" + 
                BaseRequestBuilder.E("", "Employee") +
                @"<input name='alternatephone'                 desc='An alternate phone number for the employee.'/>" +
                @"<input name='earningsid#'                    desc='Id of the employee earnings entry.'/>" +
                @"<input name='earningsrate#'                  desc='Employee Earnings rate. Used for payroll. Format Float.'/>" +
                @"<input name='earningsratepercent#'           desc='Employee Earnings ratepercent. Used for payroll. Format Float.'/>" +
                @"<input name='earningswageid#'                desc='A reference id to the wage. Used for payroll.'/>" +
                @"<input name='earningswagename#'              desc='A reference name to the wage. Used for payroll.'/>" +
                (VF() == 1 ? @"<input name='earningsbehavior#'   desc='The behavior for the earning. This is required for updating earnings. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") +
                @"<input name='salutation'                     desc='A salutation, such as Mr., Mrs., etc.'/>" +
                @"<input name='firstname'                      desc='First name of the employee.'/>" +
                @"<input name='middleinitial'                  desc='Middle initial of the employee.'/>" +
                @"<input name='lastname'                       desc='Last name of the employee.'/>" +
                @"<input name='jobtitle'                       desc='Job title of the employee.'/>" +
                @"<input name='email'                          desc='The email address of the employee.'/>" +
                @"<input name='employeetype'                   desc='The type of employee. A default value of etRegular will be assigned after Add operations if the field is not specified. This property is allowed in Add operations, and not used in Update operations. />" +
                @"<input name='gender'                         desc='The gender of the Employee: gMale or gFemale. This property is allowed in Add operations, and not used in Update operations.' />" +
                @"<input name='hireddate'                      desc='The date the employee was hired. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.'/>" +
                @"<input name='isactive'                       desc='Boolean indicating whether this object is currently enabled for use by QuickBooks.' />" +
                @"<input name='notes'                          desc='This property may contain any notes you wish to make concerning the transaction.' />" +
                @"<input name='payperiod'                      desc='Indicates how often employees are paid. The default value is whatever the QuickBooks user has set in the QuickBooks Employee Preferences.' />" +
                @"<input name='payrollclassid'                 desc='A reference to the class into which this employee payroll falls. Id/Name Reference Properties.'/>" +
                @"<input name='payrollclassname'               desc='A reference to the class into which this employee payroll falls. Id/Name Reference Properties.'/>" +
                @"<input name='phone'                          desc='The phone number of the employee.'/>" +
                @"<input name='printas'                        desc='The name to be printed.'/>" +
                @"<input name='mobilephone'                    desc='The employees mobile phone number.'/>" +
                @"<input name='pager'                          desc='The employee&apos;s pager number.'/>" +
                @"<input name='pagerpin'                       desc='A personal identification number for the employees pager.'/>" +
                @"<input name='fax'                            desc='The employees fax number.'/>" +
                @"<input name='birthdate'                      desc='The employees date of birth.'/>" +
                @"<input name='timedataforpaychecks'           desc='Indicates whether time data is used to create paychecks for this employee.' />" +
                @"<input name='sicktimeaccrualperiod'          desc='Sicktime hours accrual period.' value='BeginningOfYear,EveryHourOnPaycheck,EveryPaycheck' />" +
                @"<input name='sicktimeaccrualstartdate'       desc='Sicktime accrual start date. Minimum QBXMLVersion ""5.0"". The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.'/>" +
                @"<input name='sicktimeaccrued'                desc='Sicktime hours accrued. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported. The integrated application has no permission to access personal data. The QuickBooks administrator can grant permission to access personal data through the Integrated Application preferences.'/>" +
                @"<input name='sicktimeavailable'              desc='Sicktime hours available. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported. The integrated application has no permission to access personal data. The QuickBooks administrator can grant permission to access personal data through the Integrated Application preferences.' />" +
                @"<input name='sicktimemaximum'                desc='Sicktime maximum hours. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported'/>" +
                @"<input name='sicktimeyearlyreset'            desc='Sicktime hours resets each year. Default false.' values='true,false' def='false' />" +
                @"<input name='sicktimeused'                   desc='Sicktime hours used. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported. Minimum QBXMLVersion ""5.0"". '/>" +
                @"<input name='vacationtimeaccrualperiod'      desc='Vacationtime hours accrual period.' value='BeginningOfYear,EveryHourOnPaycheck,EveryPaycheck' />" +
                @"<input name='vacationtimeaccrualstartdate'   desc='Vacationtime accrual start date. Minimum QBXMLVersion ""5.0"". The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.'/>" +
                @"<input name='vacationtimeaccrued'            desc='Vacationtime hours accrued. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported.'/>" +
                @"<input name='vacationtimeavailable'          desc='Vacationtime hours available. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported.' />" +
                @"<input name='vacationtimemaximum'            desc='VacationTime maximum hours. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported.'/>" +
                @"<input name='vacationtimeyearlyreset'        desc='Vacationtime hours resets each year. Default false.' values='true,false' def='false' />" +
                @"<input name='vacationtimeused'               desc='Vacationtime hours used. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported. Minimum QBXMLVersion ""5.0"".'/>";
        }
        
        /// <summary>
        /// Applies the indexed earnings inputs to c in one of two modes chosen by VF(). When VF()
        /// returns 1, each entry carries a behavior of ADD, DELETE or UPDATE and addresses an
        /// existing entry by its earningsid. When VF() returns 0, every indexed entry is added
        /// through c.W() after one call to c.t(). Invalid entries throw a bad-request error from
        /// QueryErrorFactory. If that happens partway through, the entries already handled stay
        /// applied to c.
        /// </summary>
        private void ApplyEarnings(RequestContext a, EmployeeRecord c) {
            // h is the loop bound, meaning the number of indexed earnings entries processed. It
            // stays 0, so the loop does nothing, when VF() returns neither 0 nor 1.
            int h = 0;
            if ((VF() == 1)) {
                // In the behavior mode the bound comes only from the earningsbehavior input. Rate
                // or wage values beyond that bound are never read.
                h = a.DV("earningsbehavior");
            }
            else {
                if ((VF() == 0)) {
                    // In the add-only mode the larger of the two wage values sets the bound. For
                    // example, if a.DV gives 3 for earningswagename and 2 for earningswageid, then
                    // h is 3, and at p = 2 only the name is present. That passes the name-or-id
                    // check further down.
                    bool k = (a.DV("earningswagename") > a.DV("earningswageid"));
                    if (k) {
                        h = a.DV("earningswagename");
                    }
                    else {
                        h = a.DV("earningswageid");
                    }
                    // Runs once, before the loop, and only in the add-only mode. It runs even when
                    // h is 0.
                    c.t();
                }
            }
            // p advances at the bottom of the body and also inside the DELETE branch, because that
            // branch leaves the body early with continue.
            int p = 0;
            for (
            ; (p < h); 
            ) {
                // All six indexed values for position p are read up front. Later steps test each
                // one with StringHelper2.No or d(...) before use, so a value absent at this index
                // only skips its own setter.
                string r = a.yb("earningsid", p);
                string x = a.yb("earningswagename", p);
                string y = a.yb("earningswageid", p);
                string aa = a.yb("earningsratepercent", p);
                string ab = a.yb("earningsrate", p);
                string ac = a.yb("earningsbehavior", p);
                // ad is the earnings index that the setters below write to. It starts as the loop
                // position and is replaced in the behavior mode by either the new entry's index
                // (ADD) or the parsed earningsid (UPDATE or DELETE).
                int ad = p;
                if ((VF() == 1)) {
                    // In the behavior mode every entry must name its behavior. The first entry
                    // without one aborts the whole call.
                    if (StringHelper2.No(ac)) {
                        throw QueryErrorFactory.CreateBadRequest("500", "The earningsbehavior must be specified for updating earnings.");
                    }
                    // ToUpper makes the match case-insensitive, so "add" and "Add" both take this
                    // branch. ad is set to c.K() before c.W() runs. With two existing entries, the
                    // new entry is therefore addressed as index 2.
                    if (ac.ToUpper().Equals("ADD")) {
                        ad = c.K();
                        c.W();
                    }
                    else {
                        // Every behavior other than ADD, including DELETE, UPDATE and any
                        // unrecognised text, needs an earningsid that names an existing entry.
                        bool k1 = StringHelper2.No(r);
                        if (!(k1 == false)) {
                            throw QueryErrorFactory.CreateBadRequest("500", "The earningsid must be specified to update or delete earnings items.");
                        }
                        // -1 is the marker for "not parsed". Int32.Parse throws for text such as
                        // "abc" or for a number too large for an int. The empty catch swallows
                        // that, so j keeps -1 and the range check below rejects the id.
                        int j = -1;
                        try {
                            j = Int32.Parse(r);
                            ad = j;
                        }
                        catch (System.Exception ) {
                        }
                        // Rejects unparsed ids and ids at or past c.K(). With three entries, "3"
                        // fails and "1" passes. The ids accepted here are the positions that
                        // WriteEarnings emits as earningsid.
                        bool k2 = ((j == -1) 
                                    || (j >= c.K()));
                        if (!(k2 == false)) {
                            throw QueryErrorFactory.CreateBadRequest("500", "The earningsid {0} is not a proper id.", r);
                        }
                    }
                    // Deletion removes entry ad and skips the rate and wage setters entirely. p
                    // must be increased here because continue bypasses the increment at the end of
                    // the body, and the loop would never end without it.
                    if (ac.ToUpper().Equals("DELETE")) {
                        c.x(ad);
                        p = (p + 1);
                        continue;
                    }
                }
                // The add-only mode has no behaviors, so each position must carry at least a wage
                // name or a wage id. It then gets a fresh entry from c.W().
                if ((VF() == 0)) {
                    bool k3 = (StringHelper2.No(x) 
                                && StringHelper2.No(y));
                    if (!(k3 == false)) {
                        throw QueryErrorFactory.CreateBadRequest("500", "Either the earningswagename or the earningswageid must be provided.");
                    }
                    c.W();
                }
                // The rate and the percent are each written only when d(...) holds for them, and
                // each is passed through BaseRequestBuilder.fB with 5 as the second argument
                // before reaching entry ad.
                bool k4 = d(ab);
                if (!(k4 == false)) {
                    c.s(ad, BaseRequestBuilder.fB(ab, 5));
                }
                bool k5 = d(aa);
                if (!(k5 == false)) {
                    c.W(ad, BaseRequestBuilder.fB(aa, 5));
                }
                // The wage id and wage name are set independently. Sending only one leaves the
                // other unchanged on that entry.
                bool k6 = StringHelper2.No(y);
                if (!(k6 == true)) {
                    c.A(ad, y);
                }
                bool k7 = StringHelper2.No(x);
                if (!(k7 == true)) {
                    c.q(ad, x);
                }
                p = (p + 1);
            }
            // Fires only in the behavior mode, when at least one entry was processed and c.K()
            // ends at 0. For example, this happens when every existing entry was deleted. In that
            // case the flag string is added to c.
            bool k8 = ((VF() == 1) 
                        && ((h > 0) 
                            && (c.K() == 0)));
            if (!(k8 == false)) {
                c.eH("ClearEarningsFlag=True");
            }
        }
        
        /// <summary>
        /// Copies the employee inputs onto c in a fixed order and finishes with the earnings. Each
        /// optional field is applied only when its input passes d(...), or when StringHelper2.No is
        /// false for it, so omitted inputs leave the record's values alone. Enumerated inputs are
        /// lowercased before matching. Unknown values for employee type, gender, pay period and
        /// time data throw a bad-request error. Unknown values for the citizen, disability,
        /// form-on-file, veteran, ethnicity and military fields set nothing and raise no error.
        /// </summary>
        protected internal void ApplyEmployeeFields(RequestContext a, EmployeeRecord c) {
            // The name is tested with StringHelper2.No, while most other fields below use d(...).
            // A given input may therefore pass one test and not the other.
            bool k1 = StringHelper2.No(a.DZ("name"));
            if (!(k1 == true)) {
                c.d(a.DZ("name"));
            }
            bool k = d(a.DZ("accountnumber"));
            if (!(k == false)) {
                c.s(a.DZ("accountnumber"));
            }
            // Runs on every call, whatever the inputs are. It passes the same empty first argument
            // as BaseRequestBuilder.E("", "Employee") in GetInputSpec, and it runs under the
            // "EmployeeAddress" filter name when written back.
            c.v(this.s(a, "", c.d()));
            bool k2 = d(a.DZ("alternatephone"));
            if (!(k2 == false)) {
                c.Y(a.DZ("alternatephone"));
            }
            bool k3 = d(a.DZ("email"));
            if (!(k3 == false)) {
                c.q(a.DZ("email"));
            }
            // The name fields, print-as name, phones, pager and birth date are stored on c as
            // "Key=value" text through c.eH. WriteEmployeeFields reads most of them back with
            // c.eH("Key") under the same keys.
            bool k4 = d(a.DZ("salutation"));
            if (!(k4 == false)) {
                c.eH(("Salutation=" 
                            + a.DZ("salutation")));
            }
            bool k5 = d(a.DZ("firstname"));
            if (!(k5 == false)) {
                c.eH(("FirstName=" 
                            + a.DZ("firstname")));
            }
            bool k6 = d(a.DZ("middleinitial"));
            if (!(k6 == false)) {
                c.eH(("MiddleInitial=" 
                            + a.DZ("middleinitial")));
            }
            bool k7 = d(a.DZ("lastname"));
            if (!(k7 == false)) {
                c.eH(("LastName=" 
                            + a.DZ("lastname")));
            }
            bool k8 = d(a.DZ("jobtitle"));
            if (!(k8 == false)) {
                c.eH(("JobTitle=" 
                            + a.DZ("jobtitle")));
            }
            // Maps the employee type to a code from 0 to 4. Both the plain words and the
            // "et"-prefixed forms are accepted, so "Regular", "REGULAR" and "etRegular" all give
            // 1. WriteEmployeeFields prints the same codes back as the plain words.
            bool k9 = StringHelper2.No(a.DZ("employeetype"));
            if (!(k9 == true)) {
                string h = a.DZ("employeetype").ToLower();
                if (h.Equals("unspecified")) {
                    c.R(0);
                }
                else {
                    bool k10 = h.Equals("regular");
                    if (!(k10 == false)) {
                        c.R(1);
                    }
                    else {
                        bool k11 = h.Equals("officer");
                        if (!(k11 == false)) {
                            c.R(2);
                        }
                        else {
                            bool k12 = h.Equals("statutory");
                            if (!(k12 == false)) {
                                c.R(3);
                            }
                            else {
                                bool k13 = h.Equals("owner");
                                if (!(k13 == false)) {
                                    c.R(4);
                                }
                                else {
                                    bool k14 = h.Equals("etunspecified");
                                    if (!(k14 == false)) {
                                        c.R(0);
                                    }
                                    else {
                                        bool k15 = h.Equals("etregular");
                                        if (!(k15 == false)) {
                                            c.R(1);
                                        }
                                        else {
                                            bool k16 = h.Equals("etofficer");
                                            if (!(k16 == false)) {
                                                c.R(2);
                                            }
                                            else {
                                                bool k17 = h.Equals("etstatutory");
                                                if (!(k17 == false)) {
                                                    c.R(3);
                                                }
                                                else {
                                                    bool k18 = h.Equals("etowner");
                                                    if (!(k18 == false)) {
                                                        c.R(4);
                                                    }
                                                    else {
                                                        // The error lists only the plain forms, although the
                                                        // "et"-prefixed ones are accepted as well.
                                                        throw QueryErrorFactory.CreateBadRequest("500", "Unknown {0}. Please set one of the following: {1}.", "EmployeeType", "Unspecified, Regular, Officer, Statutory, Owner");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Maps gender to 0, 1 or 2, accepting both plain words and "g"-prefixed forms such as
            // "gMale". Anything else throws.
            bool k19 = StringHelper2.No(a.DZ("gender"));
            if (!(k19 == true)) {
                string k20 = a.DZ("gender").ToLower();
                if (k20.Equals("unspecified")) {
                    c.n(0);
                }
                else {
                    bool k21 = k20.Equals("male");
                    if (!(k21 == false)) {
                        c.n(1);
                    }
                    else {
                        bool k22 = k20.Equals("female");
                        if (!(k22 == false)) {
                            c.n(2);
                        }
                        else {
                            bool k23 = k20.Equals("gunspecified");
                            if (!(k23 == false)) {
                                c.n(0);
                            }
                            else {
                                bool k24 = k20.Equals("gmale");
                                if (!(k24 == false)) {
                                    c.n(1);
                                }
                                else {
                                    bool k25 = k20.Equals("gfemale");
                                    if (!(k25 == false)) {
                                        c.n(2);
                                    }
                                    else {
                                        throw QueryErrorFactory.CreateBadRequest("500", "Unknown {0}. Please set one of the following: {1}.", "Gender", "Unspecified, Male, Female");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Dates pass through BaseRequestBuilder.s before they are stored. The same conversion
            // is applied below to the released date, the birth date and both accrual start dates.
            bool k26 = d(a.DZ("hireddate"));
            if (!(k26 == false)) {
                c.O(BaseRequestBuilder.s(a.DZ("hireddate")));
            }
            // The active flag is converted by BoolFormatter.f before reaching c. The sick and
            // vacation yearly-reset flags use the same conversion further down.
            bool k27 = StringHelper2.No(a.DZ("isactive"));
            if (!(k27 == true)) {
                c.z(BoolFormatter.f(a.DZ("isactive")));
            }
            bool k28 = d(a.DZ("notes"));
            if (!(k28 == false)) {
                c.sH(a.DZ("notes"));
            }
            // Maps the pay period to codes 1 to 7, from Daily to Yearly, and also accepts
            // "pp"-prefixed forms. No input yields 0, which WriteEmployeeFields prints as
            // "NotSet".
            bool k29 = StringHelper2.No(a.DZ("payperiod"));
            if (!(k29 == true)) {
                string l = a.DZ("payperiod").ToLower();
                if (l.Equals("daily")) {
                    c.ss(1);
                }
                else {
                    bool k30 = l.Equals("weekly");
                    if (!(k30 == false)) {
                        c.ss(2);
                    }
                    else {
                        bool k31 = l.Equals("biweekly");
                        if (!(k31 == false)) {
                            c.ss(3);
                        }
                        else {
                            bool k32 = l.Equals("semimonthly");
                            if (!(k32 == false)) {
                                c.ss(4);
                            }
                            else {
                                bool k33 = l.Equals("monthly");
                                if (!(k33 == false)) {
                                    c.ss(5);
                                }
                                else {
                                    bool k34 = l.Equals("quarterly");
                                    if (!(k34 == false)) {
                                        c.ss(6);
                                    }
                                    else {
                                        bool k35 = l.Equals("yearly");
                                        if (!(k35 == false)) {
                                            c.ss(7);
                                        }
                                        else {
                                            bool k36 = l.Equals("ppdaily");
                                            if (!(k36 == false)) {
                                                c.ss(1);
                                            }
                                            else {
                                                bool k37 = l.Equals("ppweekly");
                                                if (!(k37 == false)) {
                                                    c.ss(2);
                                                }
                                                else {
                                                    bool k38 = l.Equals("ppbiweekly");
                                                    if (!(k38 == false)) {
                                                        c.ss(3);
                                                    }
                                                    else {
                                                        bool k39 = l.Equals("ppsemimonthly");
                                                        if (!(k39 == false)) {
                                                            c.ss(4);
                                                        }
                                                        else {
                                                            bool k40 = l.Equals("ppmonthly");
                                                            if (!(k40 == false)) {
                                                                c.ss(5);
                                                            }
                                                            else {
                                                                bool k41 = l.Equals("ppquarterly");
                                                                if (!(k41 == false)) {
                                                                    c.ss(6);
                                                                }
                                                                else {
                                                                    bool k42 = l.Equals("ppyearly");
                                                                    if (!(k42 == false)) {
                                                                        c.ss(7);
                                                                    }
                                                                    else {
                                                                        // Any other pay period text aborts the call. Fields
                                                                        // applied earlier in this method stay on c.
                                                                        throw QueryErrorFactory.CreateBadRequest("500", "Unknown {0}. Please set one of the following: {1}.", "PayPeriod", "Daily, Weekly, Biweekly, Semimonthly, Monthly, Quarterly, Yearly");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            bool k43 = d(a.DZ("payrollclassid"));
            if (!(k43 == false)) {
                c.se(a.DZ("payrollclassid"));
            }
            bool k44 = d(a.DZ("payrollclassname"));
            if (!(k44 == false)) {
                c.sv(a.DZ("payrollclassname"));
            }
            bool k45 = d(a.DZ("phone"));
            if (!(k45 == false)) {
                c.sY(a.DZ("phone"));
            }
            bool k46 = d(a.DZ("releaseddate"));
            if (!(k46 == false)) {
                c.sb(BaseRequestBuilder.s(a.DZ("releaseddate")));
            }
            bool k47 = d(a.DZ("ssn"));
            if (!(k47 == false)) {
                c.sn(a.DZ("ssn"));
            }
            bool k48 = d(a.DZ("printas"));
            if (!(k48 == false)) {
                c.eH(("PrintAs=" 
                            + a.DZ("printas")));
            }
            bool k49 = d(a.DZ("mobilephone"));
            if (!(k49 == false)) {
                c.eH(("Mobile=" 
                            + a.DZ("mobilephone")));
            }
            bool k50 = d(a.DZ("pager"));
            if (!(k50 == false)) {
                c.eH(("Pager=" 
                            + a.DZ("pager")));
            }
            bool k51 = d(a.DZ("pagerpin"));
            if (!(k51 == false)) {
                c.eH(("PagerPIN=" 
                            + a.DZ("pagerpin")));
            }
            bool k52 = d(a.DZ("fax"));
            if (!(k52 == false)) {
                c.eH(("Fax=" 
                            + a.DZ("fax")));
            }
            // The birth date is converted by BaseRequestBuilder.s and then stored as "BirthDate="
            // text, rather than through a dedicated setter like the hired date.
            bool k53 = d(a.DZ("birthdate"));
            if (!(k53 == false)) {
                c.eH(("BirthDate=" 
                            + BaseRequestBuilder.s(a.DZ("birthdate"))));
            }
            // Uses the three-value code shared by the citizen, disabled, form-on-file and veteran
            // inputs: unspecified is 0, yes is 1 and no is 2. The number is stored inside
            // "Key=value" text. WriteEmployeeFields converts it back with StringHelper2.sQ.
            bool k54 = StringHelper2.No(a.DZ("uscitizen"));
            if (!(k54 == true)) {
                string m = a.DZ("uscitizen").ToLower();
                if (m.Equals("unspecified")) {
                    c.eH(("USCitizen=" 
                                + 0));
                }
                else {
                    bool k55 = m.Equals("yes");
                    if (!(k55 == false)) {
                        c.eH(("USCitizen=" 
                                    + 1));
                    }
                    else {
                        bool k56 = m.Equals("no");
                        if (!(k56 == false)) {
                            c.eH(("USCitizen=" 
                                        + 2));
                        }
                    }
                }
            }
            bool k57 = StringHelper2.No(a.DZ("disabled"));
            if (!(k57 == true)) {
                string n = a.DZ("disabled").ToLower();
                if (n.Equals("unspecified")) {
                    c.eH(("Disabled=" 
                                + 0));
                }
                else {
                    bool k58 = n.Equals("yes");
                    if (!(k58 == false)) {
                        c.eH(("Disabled=" 
                                    + 1));
                    }
                    else {
                        bool k59 = n.Equals("no");
                        if (!(k59 == false)) {
                            c.eH(("Disabled=" 
                                        + 2));
                        }
                    }
                }
            }
            // Ethnicity maps to codes 0 to 7 in the order shown. Unmatched text sets nothing and
            // does not throw.
            bool k60 = StringHelper2.No(a.DZ("ethnicity"));
            if (!(k60 == true)) {
                string o_1 = a.DZ("ethnicity").ToLower();
                if (o_1.Equals("unspecified")) {
                    c.eH(("Ethnicity=" 
                                + 0));
                }
                else {
                    bool k61 = o_1.Equals("americanindian");
                    if (!(k61 == false)) {
                        c.eH(("Ethnicity=" 
                                    + 1));
                    }
                    else {
                        bool k62 = o_1.Equals("asian");
                        if (!(k62 == false)) {
                            c.eH(("Ethnicity=" 
                                        + 2));
                        }
                        else {
                            bool k63 = o_1.Equals("black");
                            if (!(k63 == false)) {
                                c.eH(("Ethnicity=" 
                                            + 3));
                            }
                            else {
                                bool k64 = o_1.Equals("hawaiian");
                                if (!(k64 == false)) {
                                    c.eH(("Ethnicity=" 
                                                + 4));
                                }
                                else {
                                    bool k65 = o_1.Equals("hispanic");
                                    if (!(k65 == false)) {
                                        c.eH(("Ethnicity=" 
                                                    + 5));
                                    }
                                    else {
                                        bool k66 = o_1.Equals("white");
                                        if (!(k66 == false)) {
                                            c.eH(("Ethnicity=" 
                                                        + 6));
                                        }
                                        else {
                                            bool k67 = o_1.Equals("twoormoreraces");
                                            if (!(k67 == false)) {
                                                c.eH(("Ethnicity=" 
                                                            + 7));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The input is named formonfile, but it is stored and read back under the key
            // "OnFile".
            bool k68 = StringHelper2.No(a.DZ("formonfile"));
            if (!(k68 == true)) {
                string p = a.DZ("formonfile").ToLower();
                if (p.Equals("unspecified")) {
                    c.eH(("OnFile=" 
                                + 0));
                }
                else {
                    bool k69 = p.Equals("yes");
                    if (!(k69 == false)) {
                        c.eH(("OnFile=" 
                                    + 1));
                    }
                    else {
                        bool k70 = p.Equals("no");
                        if (!(k70 == false)) {
                            c.eH(("OnFile=" 
                                        + 2));
                        }
                    }
                }
            }
            bool k71 = StringHelper2.No(a.DZ("usveteran"));
            if (!(k71 == true)) {
                string q = a.DZ("usveteran").ToLower();
                if (q.Equals("unspecified")) {
                    c.eH(("USVeteran=" 
                                + 0));
                }
                else {
                    bool k72 = q.Equals("yes");
                    if (!(k72 == false)) {
                        c.eH(("USVeteran=" 
                                    + 1));
                    }
                    else {
                        bool k73 = q.Equals("no");
                        if (!(k73 == false)) {
                            c.eH(("USVeteran=" 
                                        + 2));
                        }
                    }
                }
            }
            // The military status has only three codes: unspecified is 0, active is 1 and reserve
            // is 2.
            bool k74 = StringHelper2.No(a.DZ("militarystatus"));
            if (!(k74 == true)) {
                string k75 = a.DZ("militarystatus").ToLower();
                if (k75.Equals("unspecified")) {
                    c.eH(("MilitaryStatus=" 
                                + 0));
                }
                else {
                    bool k76 = k75.Equals("active");
                    if (!(k76 == false)) {
                        c.eH(("MilitaryStatus=" 
                                    + 1));
                    }
                    else {
                        bool k77 = k75.Equals("reserve");
                        if (!(k77 == false)) {
                            c.eH(("MilitaryStatus=" 
                                        + 2));
                        }
                    }
                }
            }
            bool k78 = d(a.DZ("disabilitydescription"));
            if (!(k78 == false)) {
                c.eH(("DisablilityDesc=" 
                            + a.DZ("disabilitydescription")));
            }
            // Time data accepts the plain and the "td"-prefixed words. It stores 1 for use and 2
            // for do-not-use. There is no input for 0, which is printed as "NotSet" on output.
            bool k79 = StringHelper2.No(a.DZ("timedataforpaychecks"));
            if (!(k79 == true)) {
                string r = a.DZ("timedataforpaychecks").ToLower();
                if (r.Equals("usetimedata")) {
                    c.sO(1);
                }
                else {
                    bool k80 = r.Equals("donotusetimedata");
                    if (!(k80 == false)) {
                        c.sO(2);
                    }
                    else {
                        bool k81 = r.Equals("tdusetimedata");
                        if (!(k81 == false)) {
                            c.sO(1);
                        }
                        else {
                            bool k82 = r.Equals("tddonotusetimedata");
                            if (!(k82 == false)) {
                                c.sO(2);
                            }
                            else {
                                throw QueryErrorFactory.CreateBadRequest("500", "Unknown {0}. Please set one of the following: {1}.", "TimeDataForPaychecks", "UseTimeData, DoNotUseTimeData");
                            }
                        }
                    }
                }
            }
            // The sick-time block runs only when at least one of these six inputs passes d(...).
            // sicktimeyearlyreset is not in this test, so a reset value sent on its own is never
            // applied.
            bool k83 = ((((((d(a.DZ("sicktimeaccrualperiod")) 
                        || d(a.DZ("sicktimeaccrualstartdate"))) 
                        || d(a.DZ("sicktimeaccrued"))) 
                        || d(a.DZ("sicktimemaximum"))) 
                        || d(a.DZ("sicktimeavailable"))) 
                        || d(a.DZ("sicktimeused"))));
            if (!(k83 == false)) {
                // Compared with Equals on the raw input, so the match is case-sensitive.
                // "BeginningOfYear" gives 1, while "beginningofyear" sets nothing and raises no
                // error.
                string k84 = a.DZ("sicktimeaccrualperiod");
                bool k85 = StringHelper2.No(k84);
                if (!(k85 == true)) {
                    bool k86 = k84.Equals("BeginningOfYear");
                    if (!(k86 == false)) {
                        c.sm(1);
                    }
                    else {
                        bool k87 = k84.Equals("EveryHourOnPaycheck");
                        if (!(k87 == false)) {
                            c.sm(2);
                        }
                        else {
                            bool k88 = k84.Equals("EveryPaycheck");
                            if (!(k88 == false)) {
                                c.sm(3);
                            }
                        }
                    }
                }
                // The accrued, maximum, available and used hours are passed through as given. Only
                // the start date is converted.
                bool k89 = d(a.DZ("sicktimeaccrualstartdate"));
                if (!(k89 == false)) {
                    c.sA(BaseRequestBuilder.s(a.DZ("sicktimeaccrualstartdate")));
                }
                bool k90 = d(a.DZ("sicktimeaccrued"));
                if (!(k90 == false)) {
                    c.sq(a.DZ("sicktimeaccrued"));
                }
                bool k91 = d(a.DZ("sicktimemaximum"));
                if (!(k91 == false)) {
                    c.sd(a.DZ("sicktimemaximum"));
                }
                bool k92 = d(a.DZ("sicktimeavailable"));
                if (!(k92 == false)) {
                    c.sp(a.DZ("sicktimeavailable"));
                }
                bool k93 = d(a.DZ("sicktimeused"));
                if (!(k93 == false)) {
                    c.sk(a.DZ("sicktimeused"));
                }
                // Read only inside the guarded block. It is converted by BoolFormatter.f when
                // StringHelper2.No is false for it.
                string k94 = a.DZ("sicktimeyearlyreset");
                bool k95 = StringHelper2.No(k94);
                if (!(k95 == true)) {
                    c.sR(BoolFormatter.f(k94));
                }
            }
            // Mirrors the sick-time block for vacation time, with the same six-field guard. The
            // yearly reset is likewise read only inside it.
            bool k96 = ((((((d(a.DZ("vacationtimeaccrualperiod")) 
                        || d(a.DZ("vacationtimeaccrualstartdate"))) 
                        || d(a.DZ("vacationtimeaccrued"))) 
                        || d(a.DZ("vacationtimemaximum"))) 
                        || d(a.DZ("vacationtimeavailable"))) 
                        || d(a.DZ("vacationtimeused"))));
            if (!(k96 == false)) {
                // Uses the same case-sensitive match and the same codes 1 to 3 as the sick-time
                // accrual period.
                string k97 = a.DZ("vacationtimeaccrualperiod");
                bool k98 = StringHelper2.No(k97);
                if (!(k98 == true)) {
                    bool k99 = k97.Equals("BeginningOfYear");
                    if (!(k99 == false)) {
                        c.sw(1);
                    }
                    else {
                        bool k100 = k97.Equals("EveryHourOnPaycheck");
                        if (!(k100 == false)) {
                            c.sw(2);
                        }
                        else {
                            bool k101 = k97.Equals("EveryPaycheck");
                            if (!(k101 == false)) {
                                c.sw(3);
                            }
                        }
                    }
                }
                bool k102 = d(a.DZ("vacationtimeaccrualstartdate"));
                if (!(k102 == false)) {
                    c.sL(BaseRequestBuilder.s(a.DZ("vacationtimeaccrualstartdate")));
                }
                bool k103 = d(a.DZ("vacationtimeaccrued"));
                if (!(k103 == false)) {
                    c.sF(a.DZ("vacationtimeaccrued"));
                }
                bool k104 = d(a.DZ("vacationtimemaximum"));
                if (!(k104 == false)) {
                    c.sC(a.DZ("vacationtimemaximum"));
                }
                bool k105 = d(a.DZ("vacationtimeavailable"));
                if (!(k105 == false)) {
                    c.sG(a.DZ("vacationtimeavailable"));
                }
                bool k106 = d(a.DZ("vacationtimeused"));
                if (!(k106 == false)) {
                    c.sz(a.DZ("vacationtimeused"));
                }
                string k107 = a.DZ("vacationtimeyearlyreset");
                bool k108 = StringHelper2.No(k107);
                if (!(k108 == true)) {
                    c.sU(BoolFormatter.f(k107));
                }
            }
            // Earnings run last, so an earnings error is thrown only after every field above has
            // already been applied to c.
            this.ApplyEarnings(a, c);
        }
        
        /// <summary>
        /// Applies indexed name and value pairs as custom fields on c. The pairs are read from
        /// customfield_name# and customfield_value#, and the int from a.DV("customfield_name")
        /// bounds the loop.
        /// </summary>
        protected internal void ApplyCustomFields(RequestContext a, EmployeeRecord c) {
            int h = a.DV("customfield_name");
            bool k = false;
            // Added on every call, before any pairs are examined, even when no custom fields are
            // given.
            c.eH("IncludeRetElements=ListID,EditSequence,DataExtRet");
            bool k1 = (h > 0);
            if (!(k1 == false)) {
                // When there is at least one indexed name, c.es receives c.Hf() before the loop.
                // It may receive it a second time after the loop.
                c.es(c.Hf());
            }
            int p = 0;
            for (
            ; (p < h); 
            ) {
                // A position whose name fails StringHelper2.No is skipped along with its value.
                // Names ["A", ""] with values ["1", null] apply only the pair ("A", "1").
                string r = a.yb("customfield_name", p);
                bool k2 = StringHelper2.No(r);
                if (!(k2 == true)) {
                    string x = a.yb("customfield_value", p);
                    // A missing value is sent as an empty string, so a named field is never paired
                    // with null.
                    x = ((x != null)? x : "");
                    c.t(r, x);
                    k = true;
                }
                p = (p + 1);
            }
            // k becomes true only when at least one pair was handed to c.t(name, value). Only then
            // does c.es get c.Hf() again.
            bool k3 = k;
            if (!(k3 == false)) {
                c.es(c.Hf());
            }
        }
        
        /// <summary>
        /// Entry point for output. It delegates with a newly constructed StringSet as the field
        /// filter.
        /// </summary>
        protected internal void ReadEmployee(RequestContext a, EmployeeRecord c) {
            this.ReadEmployeeFields(a, c, new StringSet<string>());
        }
        
        /// <summary>
        /// Writes the record c to the context a. The "outputitem" input decides the layout. When it
        /// equals exactly "earnings", one output group is produced per earnings entry, each
        /// carrying the employee fields. Otherwise the employee fields come first, followed by all
        /// earnings numbered 0, 1, 2 and so on, and a.FI() is called once.
        /// </summary>
        protected internal void ReadEmployeeFields(RequestContext a, EmployeeRecord c, StringSet<string> h) {
            // Always runs before any field is written, with c.Hm() and a null second argument.
            // WriteEmployeeFields ends with this.A(a, c.Hm()) on the same value.
            Y(a, null, c.Hm());
            string k = a.DZ("outputitem");
            // String.Equals is an ordinal, case-sensitive comparison, so "Earnings" takes the
            // default branch. An absent outputitem also takes the default branch.
            bool p = (StringHelper2.No(k) 
                        || (k.Equals("earnings") == false));
            if (!(p == true)) {
                // In this mode the employee fields are written only inside WriteEarnings, once per
                // entry. A record with no earnings therefore produces no fields at all and no call
                // to a.FI().
                this.WriteEarnings(a, c, true, h);
            }
            else {
                // The employee fields are written before the earnings, and a.FI() follows both.
                // That makes one a.FI() call per employee, whatever the number of earnings.
                this.WriteEmployeeFields(a, c, h);
                this.WriteEarnings(a, c, false, h);
                a.FI();
            }
        }
        
        /// <summary>
        /// Writes each group of employee values to a under the names listed in OutputSpec, filtered
        /// by h. Each group is written either when h.l() returns 0 or when h contains the group's
        /// name. Some groups also skip an empty value. Stored integer codes are turned back into
        /// the words that ApplyEmployeeFields accepts.
        /// </summary>
        private void WriteEmployeeFields(RequestContext a, EmployeeRecord c, StringSet<string> h) {
            // Computed once and tested by every group below. A zero result bypasses every Contains
            // check.
            int k = h.l();
            bool p = ((k == 0) 
                        || (h.Contains("AccountNumber") == true));
            if (!(p == false)) {
                a.yw("accountnumber", c.g());
            }
            // Name, hired date, released date, birth date, time created and time modified are
            // written only when StringHelper2.No is false for the value. The other selected fields
            // are written even when they are empty.
            bool r = (((k == 0) 
                        || (h.Contains("Name") == true)) 
                        && !StringHelper2.No(c.f()));
            if (!(r == false)) {
                a.yw("name", c.f());
            }
            bool x = ((k == 0) 
                        || (h.Contains("Salutation") == true));
            if (!(x == false)) {
                a.yw("salutation", c.eH("Salutation"));
            }
            bool y = ((k == 0) 
                        || (h.Contains("FirstName") == true));
            if (!(y == false)) {
                a.yw("firstname", c.eH("FirstName"));
            }
            // The middleinitial output is selected by the filter name "MiddleName", not
            // "MiddleInitial".
            bool aa = ((k == 0) 
                        || (h.Contains("MiddleName") == true));
            if (!(aa == false)) {
                a.yw("middleinitial", c.eH("MiddleInitial"));
            }
            bool ab = ((k == 0) 
                        || (h.Contains("LastName") == true));
            if (!(ab == false)) {
                a.yw("lastname", c.eH("LastName"));
            }
            bool ac = ((k == 0) 
                        || (h.Contains("JobTitle") == true));
            if (!(ac == false)) {
                a.yw("jobtitle", c.eH("JobTitle"));
            }
            bool ad = ((k == 0) 
                        || (h.Contains("EmployeeAddress") == true));
            if (!(ad == false)) {
                // Writes the "EmployeeAddress" group with the same empty first argument and c.d()
                // that ApplyEmployeeFields passes to this.s.
                d(a, "", c.d());
            }
            bool ae = ((k == 0) 
                        || (h.Contains("AltPhone") == true));
            if (!(ae == false)) {
                a.yw("alternatephone", c.s());
            }
            bool af = ((k == 0) 
                        || (h.Contains("Email") == true));
            if (!(af == false)) {
                a.yw("email", c.m());
            }
            bool ag = ((k == 0) 
                        || (h.Contains("EmployeeType") == true));
            if (!(ag == false)) {
                // Reverses the codes 0 to 4 set by ApplyEmployeeFields into the plain words. Any
                // other code writes nothing for employeetype.
                int ah = c.q();
                if ((ah == 0)) {
                    a.yw("employeetype", "Unspecified");
                }
                else {
                    if ((ah == 1)) {
                        a.yw("employeetype", "Regular");
                    }
                    else {
                        if ((ah == 2)) {
                            a.yw("employeetype", "Officer");
                        }
                        else {
                            if ((ah == 3)) {
                                a.yw("employeetype", "Statutory");
                            }
                            else {
                                if ((ah == 4)) {
                                    a.yw("employeetype", "Owner");
                                }
                            }
                        }
                    }
                }
            }
            bool ai = ((k == 0) 
                        || (h.Contains("Gender") == true));
            if (!(ai == false)) {
                // Reverses the gender codes 0, 1 and 2. Any other code leaves the output
                // unwritten.
                int aj = c.v();
                if ((aj == 0)) {
                    a.yw("gender", "Unspecified");
                }
                else {
                    if ((aj == 1)) {
                        a.yw("gender", "Male");
                    }
                    else {
                        if ((aj == 2)) {
                            a.yw("gender", "Female");
                        }
                    }
                }
            }
            bool ak = (((k == 0) 
                        || (h.Contains("HiredDate") == true)) 
                        && !StringHelper2.No(c.Y()));
            if (!(ak == false)) {
                a.yw("hireddate", c.Y());
            }
            bool al = ((k == 0) 
                        || (h.Contains("IsActive") == true));
            if (!(al == false)) {
                a.yw("isactive", (c.z() + ""));
            }
            bool an = ((k == 0) 
                        || (h.Contains("Notes") == true));
            if (!(an == false)) {
                a.yw("notes", c.Hg());
            }
            // Under the single filter name "EmployeePayrollInfo", this block writes the pay
            // period, time data and both payroll class outputs together.
            bool ao = ((k == 0) 
                        || (h.Contains("EmployeePayrollInfo") == true));
            if (!(ao == false)) {
                // Code 0, which no input produces, prints as "NotSet". Codes 1 to 7 print as Daily
                // through Yearly, and other codes write nothing.
                int ap = c.Hd();
                if ((ap == 0)) {
                    a.yw("payperiod", "NotSet");
                }
                else {
                    if ((ap == 1)) {
                        a.yw("payperiod", "Daily");
                    }
                    else {
                        if ((ap == 2)) {
                            a.yw("payperiod", "Weekly");
                        }
                        else {
                            if ((ap == 3)) {
                                a.yw("payperiod", "Biweekly");
                            }
                            else {
                                if ((ap == 4)) {
                                    a.yw("payperiod", "Semimonthly");
                                }
                                else {
                                    if ((ap == 5)) {
                                        a.yw("payperiod", "Monthly");
                                    }
                                    else {
                                        if ((ap == 6)) {
                                            a.yw("payperiod", "Quarterly");
                                        }
                                        else {
                                            if ((ap == 7)) {
                                                a.yw("payperiod", "Yearly");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                int aq = c.dt();
                if ((aq == 0)) {
                    a.yw("timedataforpaychecks", "NotSet");
                }
                else {
                    if ((aq == 1)) {
                        a.yw("timedataforpaychecks", "UseTimeData");
                    }
                    else {
                        if ((aq == 2)) {
                            a.yw("timedataforpaychecks", "DoNotUseTimeData");
                        }
                    }
                }
                // The class id and class name are written whenever the payroll group is selected,
                // with no emptiness check.
                a.yw("payrollclassid", c.Hs());
                a.yw("payrollclassname", c.Ht());
            }
            bool ar = ((k == 0) 
                        || (h.Contains("Phone") == true));
            if (!(ar == false)) {
                a.yw("phone", c.HW());
            }
            bool asv = ((k == 0) 
                        || (h.Contains("SSN") == true));
            if (!(asv == false)) {
                a.yw("ssn", c.dC());
            }
            bool at = ((k == 0) 
                        || (h.Contains("ListID") == true));
            if (!(at == false)) {
                // The "id" output comes from c.Hf(), selected by the filter name "ListID".
                // ApplyCustomFields passes the same c.Hf() value to c.es.
                a.yw("id", c.Hf());
            }
            bool au = (((k == 0) 
                        || (h.Contains("ReleasedDate") == true)) 
                        && !StringHelper2.No(c.Hq()));
            if (!(au == false)) {
                a.yw("releaseddate", c.Hq());
            }
            bool av = ((k == 0) 
                        || (h.Contains("PrintAs") == true));
            if (!(av == false)) {
                a.yw("printas", c.eH("PrintAs"));
            }
            bool aw = ((k == 0) 
                        || (h.Contains("Mobile") == true));
            if (!(aw == false)) {
                a.yw("mobilephone", c.eH("Mobile"));
            }
            bool ax = ((k == 0) 
                        || (h.Contains("Pager") == true));
            if (!(ax == false)) {
                a.yw("pager", c.eH("Pager"));
            }
            bool ay = ((k == 0) 
                        || (h.Contains("PagerPIN") == true));
            if (!(ay == false)) {
                a.yw("pagerpin", c.eH("PagerPIN"));
            }
            bool az = ((k == 0) 
                        || (h.Contains("Fax") == true));
            if (!(az == false)) {
                a.yw("fax", c.eH("Fax"));
            }
            bool ba = (((k == 0) 
                        || (h.Contains("BirthDate") == true)) 
                        && !StringHelper2.No(c.eH("BirthDate")));
            if (!(ba == false)) {
                a.yw("birthdate", c.eH("BirthDate"));
            }
            bool bb = ((k == 0) 
                        || (h.Contains("USCitizen") == true));
            if (!(bb == false)) {
                // The code is stored as text inside the record's "USCitizen" entry.
                // StringHelper2.sQ turns it into a number, with 0 as its second argument. Results
                // 0, 1 and 2 print as Unspecified, Yes and No, the reverse of the apply mapping.
                int k1 = StringHelper2.sQ(c.eH("USCitizen"), 0);
                if ((k1 == 0)) {
                    a.yw("uscitizen", "Unspecified");
                }
                else {
                    if ((k1 == 1)) {
                        a.yw("uscitizen", "Yes");
                    }
                    else {
                        if ((k1 == 2)) {
                            a.yw("uscitizen", "No");
                        }
                    }
                }
            }
            bool bc = ((k == 0) 
                        || (h.Contains("Disabled") == true));
            if (!(bc == false)) {
                int bd = StringHelper2.sQ(c.eH("Disabled"), 0);
                if ((bd == 0)) {
                    a.yw("disabled", "Unspecified");
                }
                else {
                    if ((bd == 1)) {
                        a.yw("disabled", "Yes");
                    }
                    else {
                        if ((bd == 2)) {
                            a.yw("disabled", "No");
                        }
                    }
                }
            }
            bool be = ((k == 0) 
                        || (h.Contains("OnFile") == true));
            if (!(be == false)) {
                // The "OnFile" key written by the formonfile input is read back here and output
                // under formonfile again.
                int bf = StringHelper2.sQ(c.eH("OnFile"), 0);
                if ((bf == 0)) {
                    a.yw("formonfile", "Unspecified");
                }
                else {
                    if ((bf == 1)) {
                        a.yw("formonfile", "Yes");
                    }
                    else {
                        if ((bf == 2)) {
                            a.yw("formonfile", "No");
                        }
                    }
                }
            }
            bool bg = ((k == 0) 
                        || (h.Contains("USVeteran") == true));
            if (!(bg == false)) {
                int bh = StringHelper2.sQ(c.eH("USVeteran"), 0);
                if ((bh == 0)) {
                    a.yw("usveteran", "Unspecified");
                }
                else {
                    if ((bh == 1)) {
                        a.yw("usveteran", "Yes");
                    }
                    else {
                        if ((bh == 2)) {
                            a.yw("usveteran", "No");
                        }
                    }
                }
            }
            bool bi = ((k == 0) 
                        || (h.Contains("MilitaryStatus") == true));
            if (!(bi == false)) {
                int bj = StringHelper2.sQ(c.eH("MilitaryStatus"), 0);
                if ((bj == 0)) {
                    a.yw("militarystatus", "Unspecified");
                }
                else {
                    if ((bj == 1)) {
                        a.yw("militarystatus", "Active");
                    }
                    else {
                        if ((bj == 2)) {
                            a.yw("militarystatus", "Reserve");
                        }
                    }
                }
            }
            bool bk = ((k == 0) 
                        || (h.Contains("Ethnicity") == true));
            if (!(bk == false)) {
                // Codes 0 to 7 print back as the same words, in the same order, that
                // ApplyEmployeeFields accepts for ethnicity.
                int bl = StringHelper2.sQ(c.eH("Ethnicity"), 0);
                if ((bl == 0)) {
                    a.yw("ethnicity", "Unspecified");
                }
                else {
                    if ((bl == 1)) {
                        a.yw("ethnicity", "AmericanIndian");
                    }
                    else {
                        if ((bl == 2)) {
                            a.yw("ethnicity", "Asian");
                        }
                        else {
                            if ((bl == 3)) {
                                a.yw("ethnicity", "Black");
                            }
                            else {
                                if ((bl == 4)) {
                                    a.yw("ethnicity", "Hawaiian");
                                }
                                else {
                                    if ((bl == 5)) {
                                        a.yw("ethnicity", "Hispanic");
                                    }
                                    else {
                                        if ((bl == 6)) {
                                            a.yw("ethnicity", "White");
                                        }
                                        else {
                                            if ((bl == 7)) {
                                                a.yw("ethnicity", "TwoOrMoreRaces");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            bool bm = ((k == 0) 
                        || (h.Contains("DisabilityDesc") == true));
            if (!(bm == false)) {
                a.yw("disabilitydescription", c.eH("DisabilityDesc"));
            }
            // The creation and modification times are written only when the record holds a value.
            // The edit sequence below is written whenever it is selected.
            bool bn = (((k == 0) 
                        || (h.Contains("TimeCreated") == true)) 
                        && !StringHelper2.No(c.eH("TimeCreated")));
            if (!(bn == false)) {
                a.yw("timecreated", c.eH("TimeCreated"));
            }
            bool bo = (((k == 0) 
                        || (h.Contains("TimeModified") == true)) 
                        && !StringHelper2.No(c.eH("TimeModified")));
            if (!(bo == false)) {
                a.yw("timemodified", c.eH("TimeModified"));
            }
            bool bq = ((k == 0) 
                        || (h.Contains("EditSequence") == true));
            if (!(bq == false)) {
                a.yw("editsequence", c.eH("EditSequence"));
            }
            bool br = ((k == 0) 
                        || (h.Contains("SickHours") == true));
            if (!(br == false)) {
                // Accrual code 0 prints as an empty string, and codes 1 to 3 print as the three
                // period names. The hour and start-date values are written only when present.
                bool bs = (c.Hv() == 0);
                if (!(bs == false)) {
                    a.yw("sicktimeaccrualperiod", "");
                }
                else {
                    bool bt = (c.Hv() == 1);
                    if (!(bt == false)) {
                        a.yw("sicktimeaccrualperiod", "BeginningOfYear");
                    }
                    else {
                        bool bu = (c.Hv() == 2);
                        if (!(bu == false)) {
                            a.yw("sicktimeaccrualperiod", "EveryHourOnPaycheck");
                        }
                        else {
                            bool bv = (c.Hv() == 3);
                            if (!(bv == false)) {
                                a.yw("sicktimeaccrualperiod", "EveryPaycheck");
                            }
                        }
                    }
                }
                bool bw = (!StringHelper2.No(c.Hz()));
                if (!(bw == false)) {
                    a.yw("sicktimeaccrued", c.Hz());
                }
                bool bx = (!StringHelper2.No(c.dg()));
                if (!(bx == false)) {
                    a.yw("sicktimeavailable", c.dg());
                }
                bool by = (!StringHelper2.No(c.ds()));
                if (!(by == false)) {
                    a.yw("sicktimeused", c.ds());
                }
                bool bz = (!StringHelper2.No(c.dH()));
                if (!(bz == false)) {
                    a.yw("sicktimemaximum", c.dH());
                }
                bool ca = (!StringHelper2.No(c.HY()));
                if (!(ca == false)) {
                    a.yw("sicktimeaccrualstartdate", c.HY());
                }
                // The yearly reset is always written when the group is selected, as the literal
                // "true" or "false".
                a.yw("sicktimeyearlyreset", c.dd() == true? "true" : "false");
            }
            bool cb = ((k == 0) 
                        || (h.Contains("VacationHours") == true));
            if (!(cb == false)) {
                // @do is used because do is a C# keyword. This block mirrors the sick-hours block,
                // with codes 0 to 3 and an always-written reset flag.
                bool cc = (c.@do() == 0);
                if (!(cc == false)) {
                    a.yw("vacationtimeaccrualperiod", "");
                }
                else {
                    bool cd = (c.@do() == 1);
                    if (!(cd == false)) {
                        a.yw("vacationtimeaccrualperiod", "BeginningOfYear");
                    }
                    else {
                        bool ce = (c.@do() == 2);
                        if (!(ce == false)) {
                            a.yw("vacationtimeaccrualperiod", "EveryHourOnPaycheck");
                        }
                        else {
                            bool cf = (c.@do() == 3);
                            if (!(cf == false)) {
                                a.yw("vacationtimeaccrualperiod", "EveryPaycheck");
                            }
                        }
                    }
                }
                bool cg = (!StringHelper2.No(c.db()));
                if (!(cg == false)) {
                    a.yw("vacationtimeaccrued", c.db());
                }
                bool ch = (!StringHelper2.No(c.dU()));
                if (!(ch == false)) {
                    a.yw("vacationtimeavailable", c.dU());
                }
                bool ci = (!StringHelper2.No(c.dm()));
                if (!(ci == false)) {
                    a.yw("vacationtimeused", c.dm());
                }
                bool cj = (!StringHelper2.No(c.dp()));
                if (!(cj == false)) {
                    a.yw("vacationtimemaximum", c.dp());
                }
                bool cl = (!StringHelper2.No(c.dW()));
                if (!(cl == false)) {
                    a.yw("vacationtimeaccrualstartdate", c.dW());
                }
                a.yw("vacationtimeyearlyreset", (c.dK() == true? "true" : "false"));
            }
            // Runs last on every call, whatever the filter, with the same c.Hm() value that
            // ReadEmployeeFields passed to Y.
            this.A(a, c.Hm());
        }
        
        /// <summary>
        /// Writes each earnings entry of c to a. The argument h picks the layout. When h is true,
        /// every entry is written at index 0 and followed by the full employee fields and a.FI().
        /// When h is false, the entries take indexes 0, 1, 2 and so on within a single group.
        /// </summary>
        private void WriteEarnings(RequestContext a, EmployeeRecord c, bool h, StringSet<string> k) {
            int p = c.K();
            // Starts at -1 so that the first increment in the numbered layout gives index 0. With
            // three entries the indexes are 0, 1 and 2.
            int r = -1;
            int x = 0;
            for (
            ; (x < p); 
            ) {
                bool k1 = h;
                if (!(k1 == false)) {
                    r = 0;
                }
                else {
                    r = (r + 1);
                }
                // The earningsid output is the entry's position x as text. ApplyEarnings accepts
                // that same position back as earningsid for UPDATE and DELETE.
                a.Xy("earningsid", (x + ""), r);
                // The rate and the percent are written only when present. The wage id and wage
                // name are written for every entry, even when empty.
                bool kk = StringHelper2.No(c.t(x));
                if (!(kk == true)) {
                    a.Xy("earningsrate", c.t(x), r);
                }
                bool kk1 = StringHelper2.No(c.J(x));
                if (!(kk1 == true)) {
                    a.Xy("earningsratepercent", c.J(x), r);
                }
                a.Xy("earningswageid", c.m(x), r);
                a.Xy("earningswagename", c.A(x), r);
                bool kk2 = h;
                if (!(kk2 == false)) {
                    // In the per-entry layout, the employee fields are repeated after each entry,
                    // so each group is complete on its own. The filter k is passed through
                    // unchanged.
                    this.WriteEmployeeFields(a, c, k);
                    a.FI();
                }
                x = (x + 1);
            }
        }
        
        /// <summary>
        /// A static field, so the concatenation runs once when the type is initialised. It does not
        /// depend on VF(). Its names match the keys written through a.yw and a.Xy, and
        /// BaseRequestBuilder.f("", "Employee") and BaseRequestBuilder.H are spliced into it.
        /// </summary>
        public static string OutputSpec = (@"<output name='accountnumber'                 desc='The account number for this employee.'/><output name='name'                          desc='The name of the employee.'/>" + BaseRequestBuilder.f("", "Employee") + @"<output name='alternatephone'                desc='An alternate phone number for the employee.'/><output name='earningsid#'                   desc='Id of the employee earnings entry.'/><output name='earningsrate#'                 desc='Employee Earnings rate. Used for payroll. Format Float.'/><output name='earningsratepercent#'          desc='Employee Earnings ratepercent. Used for payroll. Format Float.'/><output name='earningswageid#'               desc='A reference id to the wage. Used for payroll.'/><output name='earningswagename#'             desc='A reference name to the wage. Used for payroll.'/><output name='email'                         desc='The email address of the employee.'/><output name='salutation'                    desc='A salutation, such as Mr., Mrs., etc.'/><output name='firstname'                     desc='First name of the employee.'/><output name='middleinitial'                 desc='Middle initial of the employee.'/><output name='lastname'                      desc='Last name of the employee.'/><output name='jobtitle'                      desc='Job title of the employee.'/><output name='employeetype'                  desc='The type of employee.'/><output name='gender'                        desc='The gender of the Employee: gMale or gFemale.'/><output name='hireddate'                     desc='The date the employee was hired.'/><output name='ssn'                           desc='The social security number for the employee.'/><output name='isactive'                      desc='This property indicates whether this object is currently enabled for use by QuickBooks.'/><output name='notes'                         desc='This property may contain any notes you wish to make concerning the transaction.'/><output name='payperiod'                     desc='Indicates how often employees are paid. The default value is whatever the QuickBooks user has set in the QuickBooks Employee Preferences.'/><output name='payrollclassid'                desc='A reference to the class into which this employee payroll falls. Id/Name Reference Properties.'/><output name='payrollclassname'              desc='A reference to the class into which this employee payroll falls. Id/Name Reference Properties.'/><output name='phone'                         desc='The phone number of the employee.'/><output name='printas'                       desc='The name to be printed.'/><output name='mobilephone'                   desc='The employees mobile phone number.'/><output name='pager'                         desc='The employee&apos;s pager number.'/><output name='pagerpin'                      desc='A personal identification number for the employees pager.'/><output name='fax'                           desc='The employees fax number.'/><output name='birthdate'                     desc='The employees date of birth.'/><output name='id'                            desc='A RefId is an alphanumerical identifier assigned by the server whenever an object is added to QuickBooks.'/><output name='releaseddate'                  desc='The date the employee was released (if he/she was released).'/><output name='timedataforpaychecks'          desc='Indicates whether time data is used to create paychecks for this employee.'/><output name='timecreated'                   desc='The time the employee was created.'/><output name='timemodified'                  desc='The time the employee was modified.'/><output name='editsequence'                  desc='An identifier for this copy of the object.'/><output name='sicktimeaccrualperiod'         desc='Sicktime hours accrual period.'/><output name='sicktimeaccrualstartdate'      desc='Sicktime accrual start date. Minimum QBXMLVersion ""5.0"". The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.'/><output name='sicktimeaccrued'               desc='Sicktime hours accrued. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported. The integrated application has no permission to access personal data. The QuickBooks administrator can grant permission to access personal data through the Integrated Application preferences.'/><output name='sicktimeavailable'             desc='Sicktime hours available. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported. The integrated application has no permission to access personal data. The QuickBooks administrator can grant permission to access personal data through the Integrated Application preferences.'/><output name='sicktimemaximum'               desc='Sicktime maximum hours. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported'/><output name='sicktimeyearlyreset'        desc='Sicktime hours resets each year. Default false.'/><output name='sicktimeused'                  desc='Sicktime hours used. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported. Minimum QBXMLVersion ""5.0"". '/><output name='vacationtimeaccrualperiod'     desc='Vacationtime hours accrual period.'/><output name='vacationtimeaccrualstartdate ' desc='Vacationtime accrual start date. Minimum QBXMLVersion ""5.0"". The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.'/><output name='vacationtimeaccrued'           desc='Vacationtime hours accrued. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported.'/><output name='vacationtimeavailable'         desc='Vacationtime hours available. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported.'/><output name='vacationtimemaximum'           desc='VacationTime maximum hours. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported.'/><output name='vacationtimeyearlyreset'    desc='Vacationtime hours resets each year. Default false.'/><output name='vacationtimeused'              desc='Vacationtime hours used. Time is represented in hours followed by minutes, with the character "":"" (colon) separating them. For instance, two hours and thirty minutes is represented as ""2:30"". Seconds are not supported. Minimum QBXMLVersion ""5.0"".'/>" + BaseRequestBuilder.H);
    }
}

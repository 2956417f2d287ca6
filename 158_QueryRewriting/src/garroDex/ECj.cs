/*
 * Adds user DNs to a group whose members are stored as one ';'-joined Member text in the Group
 * table. EF requires GroupId and UserDNs, tags the connection with an operation name, and calls
 * UpdateGroupMembers. That method reads the current list through ECO's d(connection, groupId),
 * adds DNs from the entries gvA.w returns for UserDNs, and writes the joined list back with a
 * parameterized UPDATE. Only then is a Success row pushed, and database failures throw kS.
 */
using garroDex;
using cdo23C;
using dornetra7;
using cdo23K;
using System;

namespace garroDex {
    internal class ECj : ECO, fj {
        internal Sv connection = (Sv)null;
        internal string groupId = (string)null;

        public string sG() {
            string str = "";
            return str;
        }

        /// <summary>
        /// Both inputs are checked with lA.jw before any database work, and a missing one throws
        /// with its property name.
        /// </summary>
        public void EF(DuC input) {
            ((nR)this).o = input;
            this.connection = (Sv)input.kG("connection");
            this.connection.r("opName", (object)"AddMembersFromGroup");
            if (lA.jw(input.ki("GroupId")))
                throw EYg.L("AddMembersToGroup Exception", "Property ' {0} ' must be specified in the input.", new object[1]
                {
          (object) "GroupId"
                });
            if (lA.jw(input.ki("UserDNs")))
                throw EYg.L("AddMembersToGroup Exception", "Property ' {0} ' must be specified in the input.", new object[1]
                {
          (object) "UserDNs"
                });
            this.groupId = ((nR)this).o.ki("GroupId");
            this.UpdateGroupMembers();
            input.Dx("Success", (object)"True");
            input.Yi();
        }

        private void UpdateGroupMembers() {
            gYD<string> members = this.d(this.connection, this.groupId);
            Epu[] entries;
            try {
                entries = gvA.w(this.connection.lA(), ((nR)this).o.ki("UserDNs"), (Spl)null, (ECs)null, true, true);
            }
            catch (System.Exception ex) {
                throw new kS(ex);
            }
            // An entry's "dn" value may hold several DNs separated by ';'. A DN is added after the
            // existing ones only when lA.Yd(members, dn, true) is false.
            foreach (Epu entry in entries) {
                foreach (string dn in lA.vP(entry.kH("dn"), ';')) {
                    if (!lA.Yd(members, dn, true))
                        members.Add(dn);
                }
            }
            // Every member is followed by ';', so members a and b build "a;b;". lA.Yu and lA.vm
            // then deal with the trailing separator before the text is written.
            string memberList = "";
            EEm<string> iterator = members.o();
            try {
                while (iterator.MoveNext())
                    memberList = memberList + iterator.get_Current() + ";";
            }
            finally {
                if (iterator != null)
                    iterator.Dispose();
            }
            if (lA.Yu(memberList, ";", true))
                memberList = lA.vm(memberList, ';');
            DpY parameters = new DpY();
            parameters.Add((object)new DpC("@member", (Dr)16, (object)memberList));
            // The WHERE value is the GroupId checked and read in EF.
            parameters.Add((object)new DpC("@group", (Dr)16, (object)this.groupId));
            string str = "UPDATE Group Set Member = @member Where Id = @group";
            // Database errors here are wrapped in kS, as in the read.
            try {
                this.connection.PH().NC(this.connection, 1, str).Ei(parameters);
            }
            catch (System.Exception ex) {
                throw new kS(ex);
            }
        }
    }
}

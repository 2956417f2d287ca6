using System;

namespace SharePointConnector
{
    /// <summary>
    /// Provides Role Assignments on the list located in the SharePoint Server.
    /// </summary>
    internal class RoleAssignmentReader : BulkOperationBase, ICommand
    {
        /// <summary>
        /// No Special Update Processing.
        /// </summary>
        /// <returns>Null.</returns>
        public string GetOperationName()
        {
            string specialProcessing = null;

            return specialProcessing;
        }

        /// <summary>
        /// Performs the actual stmt execution.
        /// </summary>
        /// <param name="stmt">The redirected stmt.</param>
        public void Execute(IRequestContext stmt)
        {
            Initialize(stmt);//Add the connection to the ready for next Adapter


            string listName = stmt.YY("ObjectName");
            if (ODataHelper.hY(listName))
            {
                throw ErrorFactory.x("SharePoint Exception", "The ObjectName must be specified.", new object[0]);
            }

            Row.bl("listName", listName);
            RoleAssignmentCollector ioDataV = new RoleAssignmentCollector();
            ((IQueryExecutor)stmt).Re(new Opm(), Row, ioDataV);



            for (int i = 0; i < ioDataV.responses.C(); i++)
            {
                PropertyBag row = ioDataV.responses.t(i);

                RoleAssignmentMember ioDataH = new RoleAssignmentMember();
                // Each assignment costs two more requests, one for the member and one for its role
                // bindings; an assignment with no member link stops the whole read.
                if (!ODataHelper.hY(row.vR("MemberDeferred")))
                {
                    Row.bl("MemberDeferred", row.vR("MemberDeferred"));//Query for Member URI
                    ((IQueryExecutor)stmt).Re(new Opw(), Row, ioDataH);
                    ioDataH.LoadMember();//Process Member(Principal)

                    Row.bl("roledefinitionbindingsdeferred", row.vR("roledefinitionbindingsdeferred"));
                    ((IQueryExecutor)stmt).Re(new Ojp(), Row, ioDataH);
                    ioDataH.CollectRoleBindings();//Process role Bindings
                }
                else
                {
                    throw ErrorFactory.x("SharePoint Exception", "The member URI of the Role Assignment does not find.", new object[0]);
                }

                stmt.bA("MemberID", ioDataH.member.k("id"));
                stmt.bA("Mask", ioDataH.GetPermissionMask());//Permission Mask

                bool memberIsUser = ODataHelper.Ko(ioDataH.member.k("type"), "sp.user");
                stmt.bA("MemberIsUser", "" + memberIsUser);
                // MemberGlobal is the inverse of MemberIsUser, so any non-user principal is
                // reported as global.
                stmt.bA("MemberGlobal", "" + !memberIsUser);

                stmt.bA("RoleName", ioDataH.member.k("loginname"));

                stmt.hs();
            }
        }

        /// <summary>
        /// Nested class to collect the rows returned by the Nested Query
        /// </summary>
        private sealed class RoleAssignmentCollector : IResponseHandler
        {
            public void AddResponse(PropertyBag row)
            {//append the row

                this.responses.Add(row);
            }

            public LookupTable<PropertyBag> responses = new LookupTable<PropertyBag>();
        }

        /// <summary>
        /// Nested Class to collect the rows returned by the Nested Query
        /// </summary>
        private sealed class RoleAssignmentMember : IResponseHandler
        {
            public ODataMessage member;

            /// <summary>
            /// Obtains the only row present in the row collection.
            /// </summary>
            public void LoadMember()
            {
                // Exactly one member row is required, and the buffer is cleared so the following
                // bindings request starts empty.
                if (rows.S() != 1)
                {
                    throw ErrorFactory.x("SharePoint Exception", "The member of the Role Assignment does not find.", new object[0]);
                }

                member = ((IItemResult)rows.p(0)).H();
                rows.Clear();
            }

            /// <summary>
            /// Copies all the values from the resulting list into a nested list.
            /// </summary>
            public void CollectRoleBindings()
            {
                foreach (Object row in rows)
                {
                    ioData.Add(row);
                }

                rows.Clear();
            }
            /// <summary>
            /// Computes the Permission Mask for the created list of Resulting Row from the list
            /// </summary>
            /// <returns>The combined permission mask.</returns>
            public string GetPermissionMask()
            {
                // The mask is the bitwise OR of every binding's PermissionLow, with missing values
                // counted as 0. For example, bindings 3 and 5 give 7.
                long mask = 0;
                foreach (Object row in ioData)
                {
                    PropertyBag values = (PropertyBag)row;

                    mask |= ODataHelper.KU(values.vR("PermissionLow"), 0L);
                }
                long _mask = mask;

                return "" + _mask;
            }

            #region Nested Collection
            private ItemList ioData = new ItemList();
            private ItemList rows = new ItemList();
            #endregion

            /// <summary>
            /// Pushes a single row into the collection.
            /// </summary>
            /// <param name="row">The row to be added into the Collection.</param>
            public void AddResponse(PropertyBag row)
            {//append the row

                this.rows.Add(row);
            }
        }
    }
}

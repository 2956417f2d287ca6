/*
 * Defines operation classes, each with an Exec that reads named inputs from an RSBContext, drives
 * a connection object and writes output attributes before pushing an item. Most follow one
 * sequence: set up the connection with Qjl.Y, add UsePlatformHTTPClient=true when KK.F() returns
 * true, check required inputs through Qjl.k or Qjl.o, make the calls inside try, send failures to
 * Qjl.X and then Qjl.T or a rethrow, and end with Qjl.L. Classes that pass themselves to the
 * connection through Xt(this) push their rows from jt rather than from Exec, so state that Exec
 * stores, such as _itemCount, shapes those rows. jZp builds on the others: after _connection.o it
 * applies list properties, runs jZv on an item of column attributes, and runs QlU on that item
 * when a later step fails.
 */
namespace dwo230R {
    using System;
    using System.IO;
    using System.Net.Sockets;
    using System.Security.Authentication;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.RegularExpressions;
    using System.Transactions;
    using System.Web;
    using MelmeTro;

    /// <summary>
    /// Passes field names and formatted values for the list named by the list input to a Qjy
    /// connection, either as one row from parallel name/value inputs or as itemcount rows from
    /// fieldname inputs, and reports rows through jt.
    /// </summary>
    class jZx : RSBOperation, Qv
    {

        public void Exec(RSBContext context)
        {
            Qjy _connection = new Qjy(this);
            Qjl.Y(context, _connection);

            // When KK.F() returns true, KK.CU runs first and the connection gets
            // UsePlatformHTTPClient=true; most operations in this file repeat this block.
            if (KK.F()){
              KK.CU(context, null);
              _connection.T("UsePlatformHTTPClient=true");
            }

            Qjl.k("list", context);
            try
            {
                _connection.E(context.GetInput("list"));
                // ContinueOnError is passed on only when KK.aG returns false for the
                // continueonerror input, and its text goes through unchanged.
                if(!KK.aG(context.GetInput("continueonerror")))
                _connection.T("ContinueOnError=" + context.GetInput("continueonerror"));
            }
            catch (Exception e)
            {
            // Any failure while setting the list or the option goes to Qjl.X and is rethrown
            // wrapped in ye, so none of the code below runs.
            Qjl.X(context, _connection, e);
            throw new ye(e);
            }

            int names = context.GetInputCount("name");
            int values = context.GetInputCount("value");

            // Checked before any row is built, so 3 names with 2 values throws here even when
            // itemcount mode will ignore the name and value inputs.
            if (names != values)
            {
            throw QNQ.E("SharePoint Exception", "Your parameter names and values must contain the same number of entries.");
            }

            try
            {
                if (!KK.aG(context.GetInput("subfolder"))) _connection.T("Subfolder=" + context.GetInput("subfolder"));

                // ItemCount >= 0 means that the data was chunked
                if(!KK.aG(context.GetInput("itemcount")))
                {
                    // The itemcount text goes through KK.Rs with -1 as its second argument; the
                    // result bounds the row loop and is the value jt later compares with -1.
                    this._itemCount = KK.Rs(context.GetInput("itemcount"), -1);
                    for(int c=0;c<this._itemCount;c++)
                    {
                        _connection.A();
                        // Each row is sized from the number of fieldname entries; the inner loop
                        // then runs up to whatever _connection.p(c) returns.
                        _connection.I(c, context.GetInputCount("fieldname"));
                        for(int d=0;d<_connection.p(c);d++)
                        {
                            _connection.W(c, d);
                            // Field names and formats are indexed by d (column) while values are
                            // read at index c (row), so row 2 of field Title reads
                            // context.GetInput("Title", 2).
                            string fieldName = context.GetInput("fieldname", d);
                            _connection.F(c, fieldName);
                            // When the input item has an attribute named attr_ plus the field
                            // name, that attribute is read instead; for fieldname Status with
                            // attr_Status present, row values come from attr_Status.
                            if(context.GetInputItem().ListAttrs("attr_" + fieldName).Length > 0)
                                fieldName = "attr_" + fieldName;
                            // The format for column d goes through KK.Rx with "String" as its
                            // second argument before Qjl.M formats the value.
                            string val = Qjl.M(context.GetInput(fieldName, c), KK.Rx(context.GetInput("format", d), "String"));
                            _connection.b(c, val);
                        }
                    }
                }
                else
                {
                    // Single-row mode adds one row and takes its index as _connection.N() - 1;
                    // each name/value pair at index i then fills slot i of that row.
                    _connection.A();
                    int toRow = _connection.N() - 1;
                    _connection.I(toRow, names);
                    for (int i = 0; i < names; i++)
                    {
                        // In this mode the format input is passed as read, without the KK.Rx step
                        // used in the itemcount branch.
                        string val = Qjl.M(context.GetInput("value", i), context.GetInput("format", i));
                        _connection.W(toRow, i);
                        _connection.F(toRow, context.GetInput("name", i));
                        _connection.b(toRow, val);
                    }
                }
                // ReturnItems=True and the handoff of this object through Xt are both set before
                // k(), the last call in the try.
                _connection.T("ReturnItems=True");
                _connection.Xt(this);
                _connection.k();
            }
            catch (QNs e)
            {
            Qjl.X(context, _connection, e);
            // Qjl.T is skipped only when itemcount was supplied and e.g() returns 909; every other
            // QNs goes through both Qjl.X and Qjl.T.
            if(KK.aG(context.GetInput("itemcount")) || e.g() != 909)
            Qjl.T(context, e);
            }
            catch (RSBException e)
            {
            Qjl.X(context, _connection, e);
            // Other RSBException errors are rethrown after Qjl.X, so Qjl.L below is not reached
            // for them.
            throw;
            }

            Qjl.L(context, _connection);
        }

        public void jt(RSBContext context)
        {
            // _itemCount stays -1 unless Exec stored a value from itemcount before calling Xt and
            // k, so this flag follows the mode Exec ran in.
            bool _includeErrors = this._itemCount > -1;
            RSBItem row = context.GetOutputItem();
            context.SetOutput("id", row.GetAttr("ows_id"));

            if(_includeErrors)
            {
                // A row whose errortext is empty is reported as Success=true, and a non-empty
                // errortext gives Success=false.
                if(KK.aG(row.GetAttr("errortext")))
                context.SetOutput("Success", "true");
                else
                {
                context.SetOutput("Success", "false");
                context.SetOutput("ErrorMessage", row.GetAttr("errortext"));
                }
            }
            else
            {
                // Single-row mode reports one affected row and result true for each row it
                // receives, with no per-row error check.
                context.SetOutput("title", row.GetAttr("ows_title"));
                context.SetOutput("@affectedrows", "1");
                context.SetOutput("result", "true");
            }

            context.PushItem();
        }

        public String Info(){
            String Text="";
            return Text;
        }

        #region Callback Operations
        /// <summary>
        /// Starts at -1; only the itemcount branch of Exec changes it, and jt reads it.
        /// </summary>
        private int _itemCount = -1;
        #endregion Callback Operations
    }
    /// <summary>
    /// Sends column definitions for the list input, built from the parallel ColumnName,
    /// DisplayName, DefaultValue, ColumnType, MaxLength, PrimaryKey, ReadOnly and Required inputs,
    /// and pushes Success unless a non-matching RSBException is rethrown; jZp runs it on an item it
    /// fills with these attribute names.
    /// </summary>
    class jZv : RSBOperation
    {

        public void Exec(RSBContext context)
        {

            Qja _connection = new Qja(this);
            Qjl.Y(context, _connection);

            string listname = context.GetInput("list");
            // Every column attribute is read at the same index j, so entry j of each input
            // describes column j, and the ColumnName count sets how many rows are built.
            int inColumns = context.GetInputCount("ColumnName");

            // build contents
            for (int j = 0; j < inColumns; j++)
            {
                string name = context.GetInput("ColumnName", j);
            
                // A new row is added per column and its index is taken as _connection.F() - 1, the
                // last row.
                _connection.k();
                int contents_row = _connection.F() - 1;
                _connection.o(contents_row, name);
                // When KK.aG returns true for DisplayName j, the ColumnName is reused as the
                // display name.
                _connection.p(contents_row, (KK.aG(context.GetInput("DisplayName", j)) ? name : context.GetInput("DisplayName", j)));
                // DefaultValue, ColumnType, MaxLength and the three flags are each applied only
                // when KK.aG returns false for that input at index j.
                if(!KK.aG(context.GetInput("DefaultValue", j))) _connection.Q(contents_row, context.GetInput("DefaultValue", j));
                if(!KK.aG(context.GetInput("ColumnType", j))) _connection.A(contents_row, Qjl.A(context.GetInput("ColumnType", j)));
                if(!KK.aG(context.GetInput("MaxLength", j))) {
                // MaxLength text goes through KK.Rs with 2000 as its second argument.
                int maxLength = KK.Rs(context.GetInput("MaxLength", j), 2000);
                _connection.Y(contents_row, maxLength);
                }
                if(!KK.aG(context.GetInput("PrimaryKey", j))){
                // PrimaryKey, ReadOnly and Required each go through KK.Rk with false as the second
                // argument.
                bool isPrimaryKey = KK.Rk(context.GetInput("PrimaryKey", j), false);
                _connection.H(contents_row, isPrimaryKey);
                }
                if(!KK.aG(context.GetInput("ReadOnly", j))){
                bool isReadOnly = KK.Rk(context.GetInput("ReadOnly", j), false);
                _connection.U(contents_row, isReadOnly);
                }
                if(!KK.aG(context.GetInput("Required", j))){
                bool isRequired = KK.Rk(context.GetInput("Required", j), false);
                _connection.W(contents_row, isRequired);
                }
                // Every row gets 0 through N, whatever the inputs say.
                _connection.N(contents_row, 0);
            }

            try
            {
                // The list is sent only after all rows are built; Xu then receives an RSBException
                // with code 500 and text SuccessWithError.
                _connection.W(listname);
                _connection.Xu(new RSBException("500", "SuccessWithError"));
            }
            catch (QNs e)
            {
            Qjl.X(context, _connection, e);
            Qjl.T(context, e);
            }
            catch (RSBException e)
            {
            // An RSBException for which KK.mY(KK.BG(e), "[0x00000000]", true) returns true is
            // swallowed and Success is still reported; any other goes to Qjl.X and is rethrown.
            if(!KK.mY(KK.BG(e), "[0x00000000]", true))
            {
            Qjl.X(context, _connection, e);
            throw;
            }
            }

            // For a vector output item a jNy key index is attached before the Success row is
            // pushed.
            if(context.GetOutputItem().IsVectorItem()) context.GetOutputItem().SetKeyIndex(new jNy());

            // Reached after the try succeeds, after the QNs catch if Qjl.T returns, and after a
            // swallowed RSBException.
            context.SetOutput("Success", "true");
            context.PushItem();
        }

        public String Info(){
            String Text=null;
            return Text;
        }
}
    /// <summary>
    /// Fills one Qjj entry per loginname, with optional name, email and notes at the same index,
    /// passes the group input to SX, then outputs the values held at index 0.
    /// </summary>
    class QlB : RSBOperation, Qll
    {

        /// <summary>
        /// Both fields are set at the start of Exec before any connection call.
        /// </summary>
        private Qjj _connection;
        private RSBContext _context;

        public void Exec(RSBContext context)
        {
            _context = context;

            this._connection = new Qjj(this);

            Qjl.Y(context, this._connection);


            if (KK.F()){
              KK.CU(context, null);
              this._connection.qo("UsePlatformHTTPClient=true");
            }
            Qjl.o("loginname", context);
            Qjl.k("group", context);

            try
            {
                // The loop count comes from loginname, so name, email or notes entries beyond that
                // count are ignored, and each is set only when its own input has an entry at i.
                for(int i=0;i<context.GetInputCount("loginname");i++)
                {
                    // p() runs once per login name, before index i is filled.
                    this._connection.p();
                    if(context.GetInputCount("name") > i)
                    this._connection.U(i, context.GetInput("name", i));
                    if(context.GetInputCount("loginname") > i)
                    this._connection.b(i, context.GetInput("loginname", i));
                    if(context.GetInputCount("email") > i)
                    this._connection.Y(i, context.GetInput("email", i));
                    if(context.GetInputCount("notes") > i)
                    this._connection.J(i, context.GetInput("notes", i));
                }
                // SX is called once for all entries, after every index is filled.
                this._connection.SX(context.GetInput("group"));
            }
            catch (QNs e)
            {
                Qjl.X(context, this._connection, e);
                Qjl.T(context, e);
            }
            catch (RSBException e)
            {
                Qjl.X(context, this._connection, e);
                throw;
            }

            // @affectedrows is always 1, and Name, LoginName, Email and Notes come from index 0
            // only, so with three login names only the first is echoed.
            context.SetOutput("@affectedrows", "1");
            context.SetOutput("Success", "true");
            context.SetOutput("Name", this._connection.b(0));
            context.SetOutput("LoginName", this._connection.z(0));
            context.SetOutput("Email", this._connection.SC(0));
            context.SetOutput("Notes", this._connection.SS(0));
            // Group is echoed from the input rather than read back from the connection.
            context.SetOutput("Group", context.GetInput("group"));
            context.PushItem();

            // Runs after the push, so it is reached on success and also after a QNs error if Qjl.T
            // returns.
            Qjl.L(context, this._connection);
        }

        public String Info(){
            String Text="";
            return Text;
        }

    #region Callback Operations
    /***Callback Operations***/
    public void iZ(int Count,String Input)
    {
    }

    /// <summary>
    /// This and the other callback members of this class have empty bodies, so calls to them change
    /// nothing.
    /// </summary>
    public void ja(String Input,String Output,String OriginalName,String Format,String Type)
    {
    }

    public void s(String Input,bool Required,String Output,String OriginalName,long Option,String Format)
    {
    }

    public void j(String Key,String OriginalName,bool PrimaryKey,bool Required,String Format,String Rel,String Type,String Flags)
    {
    }
    #endregion Callback Operations
}

    /// <summary>
    /// Adds users to the role named by "role". The name input is written through its own setter, so
    /// it does not replace the loginname value.
    /// </summary>
    class QlN : RSBOperation, Qll
    {

        private Qjj _connection;
        private RSBContext _context;

        public void Exec(RSBContext context)
        {
            _context = context;

            this._connection = new Qjj(this);

            Qjl.Y(context, this._connection);

            if (KK.F()){
              KK.CU(context, null);
              this._connection.qo("UsePlatformHTTPClient=true");
            }
            Qjl.o("loginname", context);
            Qjl.k("role", context);

            try
            {
                // Same per-index filling as QlB, except loginname is written before name and Sg
                // receives the role input.
                for(int i=0;i<context.GetInputCount("loginname");i++)
                {
                    this._connection.p();
                    if(context.GetInputCount("loginname") > i)
                    this._connection.b(i, context.GetInput("loginname", i));
                    if(context.GetInputCount("name") > i)
                    this._connection.U(i, context.GetInput("name", i));
                    if(context.GetInputCount("email") > i)
                    this._connection.Y(i, context.GetInput("email", i));
                    if(context.GetInputCount("notes") > i)
                    this._connection.J(i, context.GetInput("notes", i));
                }
                this._connection.Sg(context.GetInput("role"));
            }
            catch (QNs e)
            {
                Qjl.X(context, this._connection, e);
                Qjl.T(context, e);
            }
            catch (RSBException e)
            {
                Qjl.X(context, this._connection, e);
                throw;
            }

            context.SetOutput("@affectedrows", "1");
            context.SetOutput("Success", "true");
            context.SetOutput("Name", this._connection.b(0));
            context.SetOutput("LoginName", this._connection.z(0));
            context.SetOutput("Email", this._connection.SC(0));
            context.SetOutput("Notes", this._connection.SS(0));
            // Role is echoed from the input, like Group in QlB.
            context.SetOutput("Role", context.GetInput("role"));
            context.PushItem();

            // Reached on success and after a QNs error if Qjl.T returns; an RSBException skips it
            // by rethrowing.
            Qjl.L(context, this._connection);
        }

        public String Info(){
            String Text="";
            return Text;
        }

    #region Callback Operations
    /***Callback Operations***/
    public void iZ(int Count,String Input)
    {
    }

    public void ja(String Input,String Output,String OriginalName,String Format,String Type)
    {
    }

    public void s(String Input,bool Required,String Output,String OriginalName,long Option,String Format)
    {
    }

    public void j(String Key,String OriginalName,bool PrimaryKey,bool Required,String Format,String Rel,String Type,String Flags)
    {
    }
    #endregion Callback Operations
}

    /// <summary>
    /// Sets up the list named by list through _connection.o with description and template, applies
    /// optional list properties one call at a time, adds columns by running jZv, and runs QlU on
    /// the same item when a later step throws.
    /// </summary>
    class jZp : RSBOperation
    {
        /// <summary>
        /// Filled by KK.BU from the input item, then given the column attributes that jZv and QlU
        /// receive.
        /// </summary>
        private RSBItem _columnsItem;
        public void Exec(RSBContext context)
        {
            _columnsItem = context.CreateItem();
            KK.BU(context.GetInputItem(),_columnsItem, false);
            // Turns true only once _connection.o returns, and decides whether the catch runs QlU.
            Boolean _listCreated = false;

            Qja _connection = new Qja(this);
            Qjl.Y(context, _connection);

            if (KK.F()){
              KK.CU(context, null);
              _connection.qo("UsePlatformHTTPClient=true");
            }

            Qjl.k("list", context);
            Qjl.k("template", context);
            Qjl.k("description", context);

            String _listname = context.GetInput("list");

            try
            {
                // The template goes through Qjl.L with "GenericList" as its third argument, then
                // Qjl.I, then RSBUtils.GetAsLong, and the long is cast to int.
                _connection.o(_listname, context.GetInput("description"), (int) RSBUtils.GetAsLong(Qjl.I(Qjl.L("template", context, "GenericList"))));

                _listCreated = true;

                Qjl.L(context, _connection);

                // Properties
                if(!KK.aG(context.GetInput("allowmultiresponses")))
                {
                    // Each property is sent only when KK.aG returns false for its input, with the
                    // input text passed unchanged and a fixed property name per input; Qjl.L
                    // follows each call.
                    _connection.Q(_listname, "AllowMultiResponses", context.GetInput("allowmultiresponses"));
                    Qjl.L(context, _connection);
                }
                if(!KK.aG(context.GetInput("direction")))
                {
                    _connection.Q(_listname, "Direction", context.GetInput("direction"));
                    Qjl.L(context, _connection);
                }
                if(!KK.aG(context.GetInput("enableassignedtoemail")))
                {
                    _connection.Q(_listname, "EnableAssignedToEmail", context.GetInput("enableassignedtoemail"));
                    Qjl.L(context, _connection);
                }
                if(!KK.aG(context.GetInput("enableattachments")))
                {
                    _connection.Q(_listname, "EnableAttachments", context.GetInput("enableattachments"));
                    Qjl.L(context, _connection);
                }
                if(!KK.aG(context.GetInput("enablemoderation")))
                {
                    _connection.Q(_listname, "EnableModeration", context.GetInput("enablemoderation"));
                    Qjl.L(context, _connection);
                }
                if(!KK.aG(context.GetInput("enableversioning")))
                {
                    _connection.Q(_listname, "EnableVersioning", context.GetInput("enableversioning"));
                    Qjl.L(context, _connection);
                }
                if(!KK.aG(context.GetInput("hidden")))
                {
                    _connection.Q(_listname, "Hidden", context.GetInput("hidden"));
                    Qjl.L(context, _connection);
                }
                if(!KK.aG(context.GetInput("multipledatalist")))
                {
                    _connection.Q(_listname, "MultipleDataList", context.GetInput("multipledatalist"));
                    Qjl.L(context, _connection);
                }
                if(!KK.aG(context.GetInput("ordered")))
                {
                    _connection.Q(_listname, "Ordered", context.GetInput("ordered"));
                    Qjl.L(context, _connection);
                }
                if(!KK.aG(context.GetInput("showuser")))
                {
                    _connection.Q(_listname, "ShowUser", context.GetInput("showuser"));
                    Qjl.L(context, _connection);
                }

                // columns
                if(!KK.aG(context.GetInput("columns")))
                {
                // The columns input and the aP() of the context's connection object go to BGp.I,
                // which returns an RSBItem array with one element per column.
                RSBItem[] _columns = BGp.I(((sG)context.GetObject("connection")).aP(), context.GetInput("columns"), "", "", true, true);

                for (int i = 0; i < _columns.Length; i++)
                {
                    // Column i becomes index i of each attribute, matching the index at which jZv
                    // reads GetInput(name, j); each value goes through KK.Rx with an empty second
                    // argument.
                    _columnsItem.SetAttr("ColumnName", KK.Rx(_columns[i].GetAttr("ColumnName"), ""), i);
                    _columnsItem.SetAttr("DisplayName", KK.Rx(_columns[i].GetAttr("DisplayName"), ""), i);
                    _columnsItem.SetAttr("DefaultValue", KK.Rx(_columns[i].GetAttr("DefaultValue"), ""), i);
                    _columnsItem.SetAttr("ColumnType", KK.Rx(_columns[i].GetAttr("ColumnType"), ""), i);
                    // The column's ColumnSize attribute is stored as MaxLength, the name jZv
                    // reads.
                    _columnsItem.SetAttr("MaxLength", KK.Rx(_columns[i].GetAttr("ColumnSize"), ""), i);
                    _columnsItem.SetAttr("PrimaryKey", KK.Rx(_columns[i].GetAttr("PrimaryKey"), ""), i);
                    _columnsItem.SetAttr("ReadOnly", KK.Rx(_columns[i].GetAttr("ReadOnly"), ""), i);
                    _columnsItem.SetAttr("Required", KK.Rx(_columns[i].GetAttr("Required"), ""), i);
                }
                ((NpF)context).Call(new jZv(), _columnsItem);
                }

            }
            catch (Exception e)
            {

                // Runs for any exception from the try, including failures inside jZv or a property
                // call, but only once _listCreated is true; a failure inside _connection.o skips
                // it.
                if(_listCreated) ((NpF)context).Call(new QlU(), _columnsItem); // try to remove the list we created because we created it in a half done state

                Qjl.X(context, _connection, e);
                // If Qjl.T returns, the Success output and the push below still run after a
                // failure.
                Qjl.T(context, e);
            }

            context.SetOutput("Success", "true");
            // The message text names the list input.
            context.PushItem("Successfully created list " + context.GetInput("list"), null);
            
        }

        public String Info(){
            String Text="";
            return Text;
        }
}
    /// <summary>
    /// Passes parallel name, description and permissions entries to a Qjj connection and calls H(),
    /// with output rows produced by jt.
    /// </summary>
    class jZZ : RSBOperation, Qv
    {
        private Qjj _connection;
        private RSBContext _context;

        public void Exec(RSBContext context)
        {
            _context = context;

            // This Qjj is built without passing this, unlike QlB and QlN; the object is handed
            // over later through Xt(this).
            this._connection = new Qjj();
            Qjl.Y(context, this._connection);

            if (KK.F()){
              KK.CU(context, null);
              this._connection.qo("UsePlatformHTTPClient=true");
            }

            Qjl.o("name", context);

            try
            {
                // T() runs once before any entry is set.
                this._connection.T();
                for (int i = 0; i < context.GetInputCount("name"); i++)
                {
                    // Entries are set by index i; description and permissions are each optional
                    // per index, and permissions text goes through KK.Rp first.
                    if(context.GetInputCount("name") > i) this._connection.N(i, context.GetInput("name", i));
                    if(context.GetInputCount("description") > i) this._connection.v(i, context.GetInput("description", i));
                    if(context.GetInputCount("permissions") > i) this._connection.E(i, KK.Rp(context.GetInput("permissions", i)));
                }
                // Xt(this) comes before H(), the last call in the try.
                this._connection.Xt(this);
                this._connection.H();
            }
            catch (QNs e)
            {
                Qjl.X(context, this._connection, e);
                Qjl.T(context, e);
            }
            catch (RSBException e)
            {
                Qjl.X(context, this._connection, e);
                throw;
            }

            Qjl.L(context, this._connection);

        }

        public void jt(RSBContext context)
        {
            RSBItem _output = context.GetOutputItem();
            _output.SetAttr("@affectedrows", "1");
            // When several attributes match *name, each overwrites name in turn, so the last one
            // listed wins; with no match, name is left as it was.
            String[] _outputSrcStr = context.GetOutputItem().ListAttrs("*name");
            for (int i = 0; i < _outputSrcStr.Length; i++)
            {
                var att = _outputSrcStr[i];
                _output.SetAttr("name", _output.GetAttr(att));
            }
            context.PushItem();
        }

        public String Info(){
            String Text="";
            return Text;
        }
}
    /// <summary>
    /// Sets list, name, fields, isdefault, query and type on a Qjc connection, calls z(), then
    /// outputs the values read back from the connection.
    /// </summary>
    class QlQ : RSBOperation, Qlj
    {

        private RSBContext _context;

        public void Exec(RSBContext context)
        {
            _context = context;

            Qjc _connection = new Qjc(this);
            Qjl.Y(context, _connection);

            if (KK.F()){
              KK.CU(context, null);
              _connection.qo("UsePlatformHTTPClient=true");
            }

            // Only name and list go through Qjl.k; fields and query are passed as read.
            Qjl.k("name", context);
            Qjl.k("list", context);

            // These setters run outside the try, so a failure in them bypasses Qjl.X and Qjl.T.
            _connection.o(context.GetInput("list"));
            _connection.I(context.GetInput("name"));
            _connection.b(context.GetInput("fields"));
            // isdefault goes through KK.Rk with false as its second argument.
            _connection.J(KK.Rk(context.GetInput("isdefault"), false));
            _connection.E(context.GetInput("query"));
            // type goes through Qjl.L with "HTML" as its third argument.
            _connection.F(Qjl.L("type", context, "HTML"));

            try
            {
                _connection.z();
                Qjl.L(context, _connection);

                context.SetOutput("@affectedrows", "1");
                context.SetOutput("result", "true");
                // Outputs are taken from the connection's getters after z(), so they show what the
                // connection holds after the call rather than the raw inputs.
                context.SetOutput("viewid", _connection.R());
                context.SetOutput("name", _connection.Q());
                context.SetOutput("list", _connection.S());
                context.SetOutput("fields", _connection.M());
                // The value from L() is turned into text by concatenating it with an empty string.
                context.SetOutput("isdefault", "" + _connection.L());
                context.SetOutput("query", _connection.v());
                context.SetOutput("type", _connection.H());
                context.PushItem("Successfully added the view to list " + context.GetInput("list"), null);

            }
            catch (Exception e)
            {
                // Catches every exception type, so a failure anywhere after z() starts, including
                // while setting outputs, goes to Qjl.X and Qjl.T and nothing is pushed.
                Qjl.X(context, _connection, e);
                Qjl.T(context, e);
            }

        }

        public String Info(){
            String Text="";
            return Text;
        }

    #region Callback Operations
    /***Callback Operations***/
    public void ql(int Count,String Input)
    {
    }

    public void jr(String Input,String Output,String OriginalName,String Format,bool Required)
    {
    }
    #endregion Callback Operations
}

    /// <summary>
    /// Builds one three-field row for the list input on a Qjy with Moderate=True, holding ID,
    /// _ModerationStatus and _ModerationComments, and sends it with p().
    /// </summary>
    class QlT : RSBOperation, QlG
    {

        private RSBContext _context;

        public void Exec(RSBContext context)
        {
            _context = context;

            Qjy _connection = new Qjy(this);
            Qjl.Y(context, _connection);

            if (KK.F()){
              KK.CU(context, null);
              _connection.T("UsePlatformHTTPClient=true");
            }

            Qjl.k("list", context);
            Qjl.k("itemid", context);
            Qjl.k("status", context);

            String _listName = context.GetInput("list");
            String _itemId = context.GetInput("itemid");
            // status is lower-cased, so Approved and APPROVED both match approved below.
            String _status = context.GetInput("status").ToLower();
            // comments goes through KK.Rx with an empty second argument, then through KK.aJ.
            String _comments = KK.aJ(KK.Rx(context.GetInput("comments"), ""));


            // The list and Moderate=True are set outside the try, so failures there bypass Qjl.X.
            _connection.E(_listName);
            _connection.T("Moderate=True");

            try
            {
                _connection.A();

                int _contents_row = _connection.N() - 1;
                // The row is sized for three fields; W selects slot 0, 1 or 2 before F names it
                // and b gives its value.
                _connection.I(_contents_row, 3);
                _connection.W(_contents_row, 0);
                _connection.F(_contents_row, "ID");
                _connection.b(_contents_row, _itemId);
                _connection.W(_contents_row, 1);
                _connection.F(_contents_row, "_ModerationStatus");

                // approved maps to 0, rejected to 1 and pending to 2, so status Rejected gives 1;
                // any other status leaves slot 1 named with no b call.
                if (_status.Equals("approved"))
                    _connection.b(_contents_row, "0");
                else if (_status.Equals("rejected"))
                    _connection.b(_contents_row, "1");
                else
                    if (_status.Equals("pending"))
                        _connection.b(_contents_row, "2");

                _connection.W(_contents_row, 2);
                _connection.F(_contents_row, "_ModerationComments");
                _connection.b(_contents_row, _comments);
                // p() runs only after all three slots are filled.
                _connection.p();
            }
            catch (QNs e)
            {
                // The QNs path calls Qjl.L itself and returns, so no result row is pushed after
                // that error.
                Qjl.X(context, _connection, e);
                Qjl.T(context, e);
                Qjl.L(context, _connection);
                return;
            }
            catch (RSBException e)
            {
                Qjl.X(context, _connection, e);
                throw;
            }

            Qjl.L(context, _connection);
            
            context.SetOutput("result", "true");
            // The message text names the list input.
            context.PushItem("Successfully performing approval item on " + context.GetInput("list"), null);

        }

        public String Info(){
            String Text="";
            return Text;
        }

    #region Callback Operations
    /***Callback Operations***/
    public void nK(String name)
    {
    }
    /// <summary>
    /// These callback members have empty bodies, so calls to them change nothing.
    /// </summary>
    public void qj(int Count, String Input)
    {
    }                         
    public void yt(int Count,String Input,String OriginalName,String Format)
    {
    }                         
    #endregion Callback Operations
}


    /// <summary>
    /// Handles a document in the library input through a jvc, sending localFile first when one is
    /// given and passing an optional comment with the final W call.
    /// </summary>
    class Qld : RSBOperation, jpc
    {
        /// <summary>
        /// Set at the start of Exec and read by O, so O relies on Exec having stored it.
        /// </summary>
        private RSBContext _context;
        public void Exec(RSBContext context)
        {

            _context = context;

            jvc _connection = new jvc(this);
            Qjl.Y(context, _connection);

            if (KK.F()){
              KK.CU(context, null);
              _connection.qo("UsePlatformHTTPClient=true");
            }

            Qjl.k("library", context);

            // comment is optional
            String _comment = Qjl.L("comment", context, "");

            // optional local file path. If supplied, it will upload this document instead of an empty one to start off with
            String _localFile = context.GetInput("localFile");

            // Document URL relative to base site or list name, whichever is supplied
            QNp _docUrl = Qjl.S(context.GetInput("siteURL"), context.GetInput("library"), context.GetInput("remotefile"));

            try
            {

                // v(localFile) is called only when KK.aG returns false for localFile.
                if (!KK.aG(_localFile))
                _connection.v(_localFile);

                // The V, S and J members of the QNp from Qjl.S go to D, RR and W in that order,
                // with the comment passed alongside J.
                _connection.D(_docUrl.V);
                _connection.RR(_docUrl.S);
                _connection.W(_docUrl.J, _comment);
                context.SetOutput("Success", "true");
                context.PushItem("Successfully added the document to document library " + context.GetInput("library"), null);
            }
            catch (Exception e)
            {
                // Every exception goes straight to Qjl.T without Qjl.X, and Qjl.L is never called
                // in this operation.
                Qjl.T(context, e);
            }
        }

        public String Info(){
            String Text="";
            return Text;
        }

    #region Callback Operations
    /***Callback Operations***/
    public void l(String Text,String Key,String Name,String AbsoluteURL,String URL,String Title,String Description,bool Folder)
    {
    }                         
    public void B(String Text,String DskKey,String Key,long IsInFolder,String dskRef,String Title)
    {
    }                         
    public void K(int Count,String Key,String Title)
    {
    }                         
    /// <summary>
    /// Passes _context, the bytes and the current flag to QQ.M and stores the returned flag in
    /// element 0; if QQ.M throws, element 0 keeps its earlier value.
    /// </summary>
    public void O(byte[] imageBytes,String Key,String ImageUrl,String ImageFormat,bool[] _doAssignValue)
    {
        //we try to return it as it is first, if error thrown, it means it is not a byte[]
        try
        {
            _doAssignValue[0] = QQ.M(_context, imageBytes, _doAssignValue[0]);
        }
        catch (Exception)
        {
            //otherwise does nothing, meaning it will be assigned by the default serializer (will assume base64 string then)
        }
    }
        #endregion Callback Operations
    }

/// <summary>
/// Takes the list and site from the url input, letting the list input override the list part, and
/// passes them to a Qjy connection through E and J.
/// </summary>
class Qlh : RSBOperation
    {

        public void Exec(RSBContext context)
        {
            Qjy _connection = new Qjy(this);
            Qjl.Y(context, _connection);

            if (KK.F()){
              KK.CU(context, null);
              _connection.T("UsePlatformHTTPClient=true");
            }

            // The current HttpCookies value is read back through T and, when KK.aG returns false
            // for it, set again as HttpCookies=value.
            String _customCookie = _connection.T("HttpCookies");
            if(!KK.aG(_customCookie)) _connection.T("HttpCookies=" + _customCookie);


            String _siteUrl_listName = context.GetInput("url");
            String _explicitListName = KK.Rx(context.GetInput("list"), "");

            String _listName = _explicitListName;
            String _site = "";
            if(!KK.aG(_siteUrl_listName))
            {
                // url is split on / by KK.mV and needs at least 4 parts; counting from the end,
                // the fourth part is the list and the second is the site, so parts
                // [p0,p1,p2,p3,p4] give list p1 and site p3.
                String[] parts = KK.mV(_siteUrl_listName, true, "/");
                if(parts.Length < 4) throw QNQ.E("SharePointException", "Invalid URL: {0}", _siteUrl_listName);
                // An explicit list input replaces only the list name; the site still comes from
                // url.
                if (_explicitListName == "") _listName = parts[parts.Length - 4];
                _site = parts[parts.Length - 2];
            }
            else
            {
                // A url for which KK.aG returns true throws before any connection call.
                throw QNQ.E("SharePointException", "URL is null or empty.");
            }

            try
            {            
                _connection.E(_listName);
                // J receives both the site part and the full url text.
                _connection.J(_site, _siteUrl_listName);
            }
            catch (QNs e)
            {
                Qjl.X(context, _connection, e);
                Qjl.T(context, e);
            }
            catch (RSBException e)
            {
                Qjl.X(context, _connection, e);
                throw;
            }

                // If Qjl.T returns after a QNs, Success is still set and pushed.
                Qjl.L(context, _connection);

                context.SetOutput("Success", "true");

                context.PushItem();           
        }

        public String Info(){
            // Delegates to the virtual T(), so a subclass can change the text returned.
            return T();
        }

        protected internal virtual string T()
        {
            String Text = "";
            return Text;
        }
    }

    /// <summary>
    /// Resolves a document from siteURL, library and remotefile and calls D, RR and W on a jvc; the
    /// same flow as Qld without a local file or comment.
    /// </summary>
    class Qly : RSBOperation, jpc
    {
        private RSBContext _context;
        public void Exec(RSBContext context)
        {
            _context = context;

            jvc _connection = new jvc(this);
            Qjl.Y(context, _connection);


            if (KK.F()){
              KK.CU(context, null);
              _connection.qo("UsePlatformHTTPClient=true");
            }

            Qjl.k("library", context);
            // Document URL relative to base site or list name, whichever is supplied
            QNp _docUrl = Qjl.S(context.GetInput("siteURL"), context.GetInput("library"), context.GetInput("remotefile"));

            try
            {
                _connection.D(_docUrl.V);
                _connection.RR(_docUrl.S);
                // W here takes only the J part.
                _connection.W(_docUrl.J);
                context.SetOutput("Success", "true");
                context.PushItem("Successfully check outs the document from document library " + context.GetInput("library"), null);
            }
            catch (Exception e)
            {
                // All exceptions go to Qjl.T without Qjl.X, and Qjl.L is never called.
                Qjl.T(context, e);
            }
        }

        public String Info(){
            String Text="";
            return Text;
        }

    #region Callback Operations
    /***Callback Operations***/
    public void l(String Text,String Key,String Name,String AbsoluteURL,String URL,String Title,String Description,bool Folder)
    {
    }                         
    public void B(String Text,String DskKey,String Key,long IsInFolder,String dskRef,String Title)
    {
    }                         
    public void K(int Count,String Key,String Title)
    {
    }                         
    /// <summary>
    /// Same as Qld.O: QQ.M's result replaces element 0, and a throw leaves it unchanged.
    /// </summary>
    public void O(byte[] imageBytes,String Key,String ImageUrl,String ImageFormat,bool[] _doAssignValue)
    {
        //we try to return it as it is first, if error thrown, it means it is not a byte[]
        try
        {
            _doAssignValue[0] = QQ.M(_context, imageBytes, _doAssignValue[0]);
        }
        catch (Exception)
        {
            //otherwise does nothing, meaning it will be assigned by the default serializer (will assume base64 string then)
        }
    }
    #endregion Callback Operations
}

    /// <summary>
    /// Works on a source document at DocumentLibrary/documentname and a target at
    /// NewDocumentLibrary/newdocumentname, going through a temp file or one E call, then outputs
    /// the key/value pairs RC returns for the target.
    /// </summary>
    class QlK : RSBOperation
    {
        public void Exec(RSBContext context)
        {
            jvc _connection = new jvc(this);
            Qjl.Y(context, _connection);

            if (KK.F()){
              // Throws when KK.F() returns true, where most other operations here switch on
              // UsePlatformHTTPClient instead.
              throw QNQ.E("SharePointException", "This operation is not supported in the GAE platform.");
            }

            // validation
            Qjl.k("DocumentLibrary", context);
            Qjl.k("NewDocumentLibrary", context);

            try
            {
                // Existing document
                String siteUrl = context.GetInput("siteurl");
                String docName = context.GetInput("documentname");
                // newdocumentname falls back to documentname when KK.aG returns true for it, so
                // leaving it out keeps the same name.
                String newDocName = KK.aG(context.GetInput("newdocumentname")) ? docName : context.GetInput("newdocumentname");

                QNp _docUrl = Qjl.S(siteUrl, context.GetInput("DocumentLibrary"), docName);
                QNp _newDocUrl = Qjl.S(siteUrl, context.GetInput("NewDocumentLibrary"), newDocName);

                // Avoid URLs ending in a slash since that ends up with them being
                // treated as directories
                siteUrl = _docUrl.V;

                // Holds the target's V before trimming; the source's V is held in siteUrl.
                String newLibPath = _newDocUrl.V;

                // Removes one trailing slash: a/b/ becomes a/b, while a/b// keeps one slash.
                _docUrl.V = siteUrl.EndsWith("/") ? siteUrl.Substring(0, siteUrl.Length - 1) : siteUrl;
                _newDocUrl.V = newLibPath.EndsWith("/") ? newLibPath.Substring(0, newLibPath.Length - 1) : newLibPath; ;

                _connection.D(_docUrl.V);
                 
                _connection.RR(_docUrl.S);
                       
                // KK.Rd receives the trimmed V parts of source and target; a false result takes
                // the temp-file path and a true result takes the single E call.
                if (!KK.Rd(_docUrl.V, _newDocUrl.V))
                {
                    // The temp path joins the temp folder with a fixed prefix and a new Guid, so
                    // concurrent runs get distinct file names.
                    String _dstFileName = KK.U(GetTempDirectory(), "EvdeFen.Temp" + Guid.NewGuid().ToString() + ".bak");

                    try
                    {
                        // v(temp path) is set before RI(source J); D and RR are then switched to
                        // the target before o(target J).
                        _connection.v(_dstFileName);

                        _connection.RI(_docUrl.J);

                        _connection.D(_newDocUrl.V);
                        _connection.RR(_newDocUrl.S);
                        _connection.o(_newDocUrl.J);
                    }
                    catch (Exception e)
                    {
                        Qjl.X(context, _connection, e);
                        // Errors here go to Qjl.X and are rethrown as ye, which the outer catch
                        // then passes to Qjl.X again and to Qjl.T.
                        throw new ye(e);
                    }
                    finally
                    {
                        // The temp file is removed in finally when jBZ.A() returns true, whether
                        // the steps above failed or not.
                        jBZ dstFileObj = new jBZ(_dstFileName);
                        if (dstFileObj.A()) dstFileObj.T();
                    }
                }
                else
                {
                    // Xp(true) is set before E, which gets the source J and the target S and J.
                    _connection.Xp(true);
                    _connection.E(_docUrl.J, _newDocUrl.S, _newDocUrl.J);
                }

                Qjl.L(context, _connection);


                try {
                  // siteUrl now holds the source's untrimmed V from above, not the siteurl input,
                  // so this second Qjl.S call starts from that value.
                  QNp _newDocUrl2 = Qjl.S(siteUrl, context.GetInput("NewDocumentLibrary"), newDocName);
                  _connection.RR(_newDocUrl2.S);
                  _connection.Tg();
                  Nmy<string, string> mData = _connection.RC(_newDocUrl2.J);

                  // The key index and all attributes are cleared so the output row carries only
                  // the pairs RC returned.
                  context.GetOutputItem().GetKeyIndex().Clear();
                  context.GetOutputItem().ClearAttrs("*");

                  jNQ _attrs = mData.E();
                  // Walks mData's keys with sh and sq and writes each key with the value b returns
                  // for it as an output.
                  while (_attrs.sh())
                  {
                      string att = (string)_attrs.sq();
                      context.SetOutput(att, mData.b(att));
                  }
                }
                catch (Exception e) {
                  // A failure while reading these values is only passed to Qjl.X; Success is still
                  // set and pushed.
                  Qjl.X(context, _connection, e);
                }

                Qjl.L(context, _connection);

                context.SetOutput("Success", "true");

                context.PushItem();
            }
            catch (Exception e)
            {
                Qjl.X(context, _connection, e);
                Qjl.T(context, e);
            }

        }

        static string GetTempDirectory()
        {
            // Path.GetTempPath returns the current user's temporary folder path, ending with a
            // directory separator.
            string tempPath = System.IO.Path.GetTempPath();

            return tempPath;
        }

        public String Info(){
            String Text="";
            return Text;
        }
}

    /// <summary>
    /// Calls D, RR and S on a jvc for the item at siteurl, library and path, then reports its
    /// library-relative path as rss:guid.
    /// </summary>
    class Qla : RSBOperation, jpc
    {
        private RSBContext _context;
        public void Exec(RSBContext context)
        {
            _context = context;

            jvc _connection = new jvc(this);
            Qjl.Y(context, _connection);

            if (KK.F()){
              KK.CU(context, null);
              _connection.qo("UsePlatformHTTPClient=true");
            }

            Qjl.k("library", context);
            // Document URL relative to base site or list name, whichever is supplied
            QNp _docUrl = Qjl.S(context.GetInput("siteurl"), context.GetInput("library"), context.GetInput("path"));

            try
            {
                _connection.D(_docUrl.V);
                _connection.RR(_docUrl.S);
                _connection.S(_docUrl.J);
            }
            catch (QNs e)
            {
                Qjl.X(context, _connection, e);
                Qjl.T(context, e);
            }
            catch (RSBException e)
            {
                Qjl.X(context, _connection, e);
                throw;
            }

            Qjl.L(context, _connection);

            context.SetOutput("Success", "true");
            // rss:guid joins library and path with /, so Docs and a/b.txt give Docs/a/b.txt.
            context.SetOutput("rss:guid", context.GetInput("library") + "/" + context.GetInput("path"));
            context.PushItem("Successfully deleted document (or folder) from the document library " + context.GetInput("library"), null);
        }

        public String Info(){
            String Text="";
            return Text;
        }

    #region Callback Operations
    /***Callback Operations***/
    public void l(String Text,String Key,String Name,String AbsoluteURL,String URL,String Title,String Description,bool Folder)
    {
    }
    public void B(String Text,String DskKey,String Key,long IsInFolder,String dskRef,String Title)
    {
    }
    public void K(int Count,String Key,String Title)
    {
    }
    /// <summary>
    /// Same as Qld.O: QQ.M's result replaces element 0, and a throw leaves it unchanged.
    /// </summary>
    public void O(byte[] imageBytes,String Key,String ImageUrl,String ImageFormat,bool[] _doAssignValue)
    {
        //we try to return it as it is first, if error thrown, it means it is not a byte[]
        try
        {
            _doAssignValue[0] = QQ.M(_context, imageBytes, _doAssignValue[0]);
        }
        catch (Exception)
        {
            //otherwise does nothing, meaning it will be assigned by the default serializer (will assume base64 string then)
        }
    }
    #endregion Callback Operations
}

    /// <summary>
    /// Passes itself to a Qjj through Xt and calls SF with the name input; the output row comes
    /// from jt.
    /// </summary>
    class QlI : RSBOperation, Qv
    {
        private Qjj _connection;

        public void Exec(RSBContext context)
        {
            this._connection = new Qjj();
            Qjl.Y(context, this._connection);

            if (KK.F()){
              KK.CU(context, null);
              this._connection.qo("UsePlatformHTTPClient=true");
            }

            Qjl.k("name", context);

            try
            {
                // Xt(this) runs before SF, so the object has been passed on before the call that
                // can produce rows.
                this._connection.Xt(this);
                this._connection.SF(context.GetInput("name"));
            }
            catch (QNs e)
            {
                Qjl.X(context, this._connection, e);
                Qjl.T(context, e);
            }
            catch (RSBException e)
            {
                Qjl.X(context, this._connection, e);
                throw;
            }

            Qjl.L(context, this._connection);
        }

        public void jt(RSBContext context)
        {
            // name is echoed from the input, not read from the row, and @affectedrows is always 1.
            context.SetOutput("name", context.GetInput("name"));
            context.SetOutput("@affectedrows", "1");
            context.PushItem();
        }

        public String Info(){
            String Text="";
            return Text;
        }
}
}

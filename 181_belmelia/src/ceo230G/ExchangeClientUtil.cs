/*
 * Turns a named Exchange operation request into a runnable operation. evaluateRight stores the
 * environment and reads the operation name from it, then fills input entries through g.gg
 * according to that name. It then hands the object chosen by GetOperation, together with g and
 * this instance, to the environment's ro call. Folder create, update and delete draw their inputs
 * from etj: its buildInsertValues or buildUpdateValues string "names|values" is split back into
 * parallel name and value arrays. buildQueryParams writes into the stored environment, so
 * evaluateRight must run first.
 */
using System;
using System.Windows.Forms;
using System.Web;


namespace ceo230G
{
	/// <summary>
	/// Maps Exchange operation names to their operation classes and prepares the input data of those operations.
	/// </summary>
	class ExchangeClientUtil : lOO, Sw, JJq
	{
		/// <summary>
		/// Matches opName exactly and case-sensitively against ten names, each giving a new
		/// operation object. An unknown name such as "ewsGetItem" throws kU instead of returning
		/// null, so callers never receive a null operation.
		/// </summary>
		public static Sw GetOperation(string opName)
		{
			Sw op = null; 
			if(opName.Equals("ewsSendItem")) 
			{
				op = new lSl();
				
			}
			else if(opName.Equals("ewsMoveItem")) 
			{
				op = new lSd();
			}
			else if(opName.Equals("ewsCreateFolder"))
			{
				op = new lex();
			}
			else if(opName.Equals("ewsUpdateFolder"))
			{
				op = new lSw();
			}
			else if(opName.Equals("ewsDeleteFolder"))
			{
				op = new lec();
			}
			else if(opName.Equals("ewsGetFolder"))
			{
				op = new leZ();
			}
			else if(opName.Equals("ewsGetUserOofSettings"))
			{
				op = new lSJ();
			}
			else if(opName.Equals("ewsGetAttachment"))
			{
				op = new leS();
			}
			else if(opName.Equals("ewsSendMail"))
			{
				op = new lSY();
			}
			else if(opName.Equals("ewsCreateAttachment"))
			{
				op = new leG();
			}			
			else
			{
				throw new kU("operation", "The operation ["+opName+"] has not been mapped.");
			}
			return op;
		}

		/// <summary>
		/// Environment from the latest evaluateRight call. buildInputData and buildQueryParams both
		/// read or write through it, so they depend on evaluateRight having run first.
		/// </summary>
		private dSv ExchangeOp;

		/// <summary>
		/// Evaluate right in the specified connection
		/// </summary>
		/// <param name="environment"></param>
		public void evaluateRight(dSv environment) 
		{
			// The environment must be stored before buildInputData runs, because that method reads
			// server, user and attachment settings from ExchangeOp.
			this.ExchangeOp = environment;
			this.y(this.ExchangeOp, true);

			string opName = this.ExchangeOp.oJ("operationname");
			etg.M(environment.oJ("constraintType"), opName);

			// Inputs are built before the url is set here, so any url a branch wrote, including
			// the g.Fb("server") value of the update branch, is replaced by the environment's
			// server setting.
			this.buildInputData(opName);				  
			g.gg("url", ExchangeOp.oJ("server"));
			a.Clear();
			environment.ro(ExchangeClientUtil.GetOperation(opName), g, (JJq)this);
		}
		
		/// <summary>
		/// Only five operation names add inputs here. Other mapped names, such as ewsSendItem, get
		/// nothing beyond the url set by evaluateRight.
		/// </summary>
		private void buildInputData(string opName)
		{
			if (opName.Equals("ewsCreateFolder"))
			{
				lJY pc = this.ExchangeOp.Jg();
				pc.gg("query:table",this.t);
				pc.gg("connectionobject", this.etg.rE("connectionobject"));				
				JZS[] cols = OY.D(this.ExchangeOp, this.t);
				g.gg("url", ExchangeOp.oJ("server"));
				g.gg("foldername", this.t);				
				string rs = this.etj.buildInsertValues();
				if (qd.Ft(rs))
				{
					throw new kU("ExchangeError","You must specify column(s) to update");
				}
				
				// rs has the form "names|values": part 0 gives the column names and part 1 the
				// values in the same positions. For example, "DisplayName,Class|Inbox2,IPF.Note"
				// pairs DisplayName with Inbox2.
				string[] colNames = qd.ym(qd.ym(rs, false, "|")[0], false, ",");
				string[] values = qd.ym(qd.ym(rs, false, "|")[1], false, ",");								
				//set the column
				foreach (JZS col in cols)
				{
					// Only table columns whose name appears in the insert list add entries. The
					// #-suffixed keys are written once per matched column, and each value is taken
					// at the same index as its name.
					int index = lOO.u(colNames, col.A());
					if (index > -1)
					{
						string xpath = col.it("other:XPath");
						// A column without its own XPath falls back to lOO.I of the table, then
						// "/", then the column name.
						xpath = qd.Ft(xpath)?(lOO.I(this.t)+"/"+colNames[index]):xpath;						
						g.gg("fieldotherxpath#", xpath);
						g.gg("fieldotherindex#", qd.yq(col.it("other:FieldIndex"),""));
						g.gg("fieldname#", colNames[index]);
						g.gg("fieldvalue#", values[index]);
					}
				}					
			}
			else if (opName.Equals("ewsUpdateFolder"))
			{
				lJY pc = this.ExchangeOp.Jg();
				pc.gg("query:table",this.t);
				pc.gg("connectionobject", this.etg.rE("connectionobject"));				
				
				
				string rs = this.etj.buildUpdateValues();
				if (qd.Ft(rs))
				{
					throw new kU("ExchangeError","You must specify column(s) to update");
				}
				
				
				// Collects the EQ leaves of the filter into the helper's field value pairs. The
				// folderid and folderchangekey lookups below read those pairs, so this call must
				// come first.
				this.etj.preBuildSelectProperties((JGb)eth.l().dq());
				
				JZS[] cols = OY.D(this.ExchangeOp, this.t);
				g.gg("url", g.Fb("server"));
				g.gg("foldername", this.t.ToLower());
				String folderID = (string)etj.getFieldValuePair().v("folderid");
				g.gg("folderid", folderID);
				String folderChangeKey = (string)etj.getFieldValuePair().v("folderchangekey");
				// When the filter gives no change key, the result of R for the table and folder id
				// is used instead.
				if (qd.Ft(folderChangeKey))
				{
					folderChangeKey = R(this.t, folderID);
				}
				g.gg("folderchangekey", folderChangeKey);
				string[] colNames = qd.ym(qd.ym(rs, false, "|")[0], false, ",");
				string[] values = qd.ym(qd.ym(rs, false, "|")[1], false, ",");
				//set the column
				foreach (JZS col in cols)
				{
					int index = lOO.u(colNames, col.A());
					if (index > -1)
					{
						string xpath = col.it("other:XPath");
						xpath = qd.Ft(xpath)?(lOO.I(this.t)+"/"+colNames[index]):xpath;						
						g.gg("fieldotherxpath#", xpath);
						g.gg("fieldotherindex#", qd.yq(col.it("other:FieldIndex"),""));
						g.gg("fieldotheruri#", col.it("other:FieldURI"));
						g.gg("fieldname#", colNames[index]);
						g.gg("fieldvalue#", values[index]);
					}
				}					
			}
			else if (opName.Equals("ewsDeleteFolder"))
			{
				this.etj.preBuildSelectProperties((JGb)eth.l().dq());
				g.gg("url", ExchangeOp.oJ("server"));
				g.gg("foldername", this.t.ToLower());
				// parentfoldername takes whatever the helper's buildQuery returns for the current
				// filter.
				g.gg("parentfoldername", this.etj.buildQuery());
				String folderID = (string)etj.getFieldValuePair().v("folderid");
				g.gg("folderid", folderID);
				String folderChangeKey = (string)etj.getFieldValuePair().v("folderchangekey");
				if (qd.Ft(folderChangeKey))
				{
					folderChangeKey = R(this.t, folderID);
				}
				g.gg("folderchangekey", folderChangeKey);
			}
			else if (opName.Equals("ewsGetUserOofSettings"))
			{
				g.gg("OofUser", this.ExchangeOp.oJ("User"));
				g.gg("ImpersonationUser", this.ExchangeOp.oJ("ImpersonationUser"));				
			}
			else if (opName.Equals("ewsGetAttachment"))
			{
				g.gg("AttachmentIds", this.ExchangeOp.oJ("AttachmentIds"));
				g.gg("IncludeMimeContent", this.ExchangeOp.oJ("IncludeMimeContent"));
				g.gg("BodyType", this.ExchangeOp.oJ("BodyType"));
			}
		}

		public string getFolderID()
		{
			return "";
		}
		/// <summary>
		/// This method copies the ews: prefixed query parameters into the connection settings
		/// </summary>
		/// <param name="qParams"></param>
		public void buildQueryParams(lJY qParams) 
		{
			// Each parameter matching "ews:*" with a value for which qd.Ft does not hold is stored
			// under lle.R(name, 4); 4 is the length of "ews:". Ji is called once after every
			// parameter is copied.
			string[] names = qParams.FS("ews:*");
			foreach(string name in names)
			{
				if (!qd.Ft(qParams.Fb(name))) 
				{
					this.ExchangeOp.PV(lle.R(name, 4), qParams.Fb(name));
				}
			}
			this.ExchangeOp.Ji();
		}
	}
}

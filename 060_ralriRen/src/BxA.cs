/*
 * Collects column metadata from Attributes/Attribute XML, one attribute at a time. D, as each
 * element opens, switches collection on at Attributes or PrimaryKey and extends the slash path q;
 * p, as each element closes, copies the text in B into the field matching the element name or full
 * path, then trims q and renews B. Closing an Attribute turns the fields into flags, scale,
 * precision, length and value lists, passes them to j or to b.q, and calls Reset.
 */
using System ;
using evdefen.util ;
using evdefen.ado ;

namespace ralriRen {
	internal sealed class BxA : Bxf {
	/// <summary>
	/// Clears every per-attribute field so one attribute cannot leak into the next; primaryKey is
	/// kept because it is needed when Attributes closes.
	/// </summary>
	private void Reset(  ) {
		description="";
		displayName="";
		this.logicalName="";
		targetsDescription="";
		schemaName="";
		attributeType="";
		validForCreate="";
		validForRead="";
		validForUpdate="";
		this.readOnly="";
		entityLogicalName="";
		options=new BEA();
		optionList=new BEA();

		numericPrecision=-1;
		scale=-1;
		maxLength=-1;
		precisionSource="";
		maxValue="";
		minValue="";
		optionElement="";
		attributeOf="";
	}

	public override void D (string ns , string name , string qname , bool flag)
	{
		// Collection starts only at these elements, so q always begins with /Attributes or
		// /PrimaryKey.
		if(name.Equals("Attributes"))
		{
			cjm=true; //begin attribute type
		}
		if(name.Equals("PrimaryKey"))
		{
			cjm=true; //begin attribute type
		}

		if(cjm)
		{
			// p trims by the length of y(name) plus one, so both callbacks must apply y alike or
			// the path drifts.
			name=y(name);

			((BxB) this).q.tD("/").tD(name);

			// Needs AttributeType/Value closed earlier in the same attribute; every other type
			// reads its options from Option elements.
			if(name.Equals("Options"))
			{
				optionElement="Option";
				if(this.attributeType.Equals("Status"))
				{
					optionElement="StatusOption";
				}
				if(this.attributeType.Equals("State"))
				{
					optionElement="StateOption";
				}
			}
		}
	}

	public override void p (string ns , string name , string qname , bool flag)
	{

		if(cjm)
		{
			try
			{
				// Turns collection off until the next Attributes opens.
				if(name.Equals("PrimaryKey"))
				{
					this.primaryKey=B.ToString();
					cjm=false;
				}
				if(name.Equals("Attributes"))
				{
					// Once all attributes are handled, a cjq entry named by a non-empty primary
					// key gets W set.
					if(!BYn.kj(this.primaryKey))
					{
						if(cjq.ContainsKey(this.primaryKey))
						{
							ColumnInfo attr=(ColumnInfo)cjq.U(this.primaryKey);
							attr.W="true"; //assume valid for read, to mark as a forign key
						}
					}

					cjm=false;
				}
				if(name.Equals("EntityLogicalName"))
				{
					this.entityLogicalName=B.ToString();
				}
				if(name.Equals("LogicalName"))
				{
					this.logicalName=B.ToString();
				}
				if(name.Equals("SchemaName"))
				{
					this.schemaName=B.ToString();
				}
				if(name.Equals("ValidForCreate"))
				{
					this.validForCreate=B.ToString();
				}
				if(name.Equals("ValidForRead"))
				{
					this.validForRead=B.ToString();
				}
				if(name.Equals("ValidForUpdate"))
				{
					this.validForUpdate=B.ToString();
				}
				if(name.Equals("Precision"))
				{
					scale=BYn.kF(B.ToString());
				}
				if(name.Equals("PrecisionSource"))
				{
					precisionSource=B.ToString();
				}
				if(name.Equals("MaxValue"))
				{
					maxValue=B.ToString();
				}
				if(name.Equals("MinValue"))
				{
					minValue=B.ToString();
				}
				// MaxLength counts only for Memo and String, and only once AttributeType has been
				// read; otherwise it stays -1 unless set below.
				if(name.Equals("MaxLength") && (this.attributeType.Equals("Memo") || this.attributeType.Equals("String") ))
				{
					maxLength=BYn.kF(B.ToString());
				}

				if(((BxB) this).q.ToString().Equals("/Attributes/Attribute/AttributeType/Value"))
				{
					this.attributeType=B.ToString();
				}
				if(((BxB) this).q.ToString().Equals("/Attributes/Attribute/Description/UserLocLabel/Label"))
				{
					this.description=B.ToString();
				}
				if(((BxB) this).q.ToString().Equals("/Attributes/Attribute/DisplayName/UserLocLabel/Label"))
				{
					this.displayName=B.ToString();
				}



				// Targets account then contact give optionList "account, contact" and options
				// "account\ncontact\n".
				if(name.Equals("Target") && (this.attributeType.Equals("Owner") || this.attributeType.Equals("Lookup") || this.attributeType.Equals("Customer") ))
				{

					if(optionList.g()>0)
					{
						optionList.tD(", ");
					}
					optionList.tD(B.ToString());
					options.tD(B.ToString());
					options.tD("\n");
				}

				if(((BxB) this).q.ToString().Equals("/Attributes/Attribute/Options/"+optionElement+"/Label/UserLocLabel/Label"))
				{
					if(optionList.g()>0)
					{
						optionList.tD(", ");
					}
					optionList.tD(B.ToString());
					// Whichever of Value and Label comes first is held in optionValue or optionLabel
					// and written when the other arrives, as label, tab, value.
					if(BYn.kj(optionValue))
					{
						optionLabel=B.ToString();
					}
					else
					{
						options.tD(B.ToString());
						options.tD("\t");
						options.tD(optionValue);
						optionValue="";
					}
				}

				if(((BxB) this).q.ToString().Equals("/Attributes/Attribute/Options/"+optionElement+"/Value"))
				{
					if(optionLabel!=null)
					{
						options.tD(optionLabel);
						options.tD("\t");
						options.tD(B.ToString());
						optionLabel=null;
					}
					else
					{
						optionValue=B.ToString();
					}
				}
				// For a Status option whose Value 1, Label Active and State 0 close in that order,
				// options gains "Active\t1\t0\n".
				if(((BxB) this).q.ToString().Equals("/Attributes/Attribute/Options/"+optionElement))
				{
					// A label still held because its option had no value is written with an empty value.
					if(optionLabel!=null)
					{
						options.tD(optionLabel);
						options.tD("\t");
						optionLabel=null;
					}
					options.tD("\n");
				}

				if(((BxB) this).q.ToString().Equals("/Attributes/Attribute/Options/"+optionElement+"/State"))
				{
					if(this.attributeType.Equals("Status"))
					{
						options.tD("\t");
						options.tD(B.ToString());
					}
				}

				if(name.Equals("AttributeOf"))
				{
					attributeOf=B.ToString();
				}

				if(name.Equals("Attribute"))
				{
					//end attribute type
					if(!BEM.e(this.logicalName,schemaName))
					{
						schemaName=this.logicalName;
					}

					// A flag that never arrived leaves "" and so yields "false".
					this.readOnly=this.validForCreate.Equals("false") && this.validForUpdate.Equals("false")?"true":"false";

					// BPd.b is set by the describe operations from PricingDecimalPrecision;
					// Integer keeps the scale it read.
					if(this.attributeType.Equals("Money") || this.attributeType.Equals("Decimal") || this.attributeType.Equals("Float") || this.attributeType.Equals("Integer"))
					{
						if(!this.attributeType.Equals("Integer"))
						{
							scale=c(scale,BPd.b,precisionSource);
						}

						numericPrecision=d(maxValue,minValue,scale);
					}

					if(this.attributeType.Equals("UniqueIdentifier") || this.attributeType.Equals("PrimaryKey"))
					{
						maxLength=BPd.Q;
					}
					else if(this.attributeType.Equals("Status"))
					{
						maxLength=BPd.m;
					}
					else if(this.attributeType.Equals("State"))
					{
						maxLength=BPd.cjc;
					}

					// Lookup types describe their targets in targetsDescription, while option-set
					// types append to description: with schemaName StatusCode and labels Active
					// and Inactive, description gains " The StatusCode column should have one of
					// the following values (Active, Inactive)."
					if(this.attributeType.Equals("Owner") || this.attributeType.Equals("Lookup") || this.attributeType.Equals("Customer"))
					{
							targetsDescription=string.Format( "The {0} column should have one of the following values ({1})." , schemaName+"_LogicalName" , optionList.ToString());
					}
					else if(this.attributeType.Equals("Picklist") || this.attributeType.Equals("Status") || this.attributeType.Equals("State"))
					{
						description=description+" "+string.Format( "The {0} column should have one of the following values ({1})." , schemaName , optionList.ToString());
					}

					// Unreadable attributes are dropped but still reset.
					if(this.validForRead.Equals("true"))
					{
						if((entityLogicalName.ToLower().Equals("userquery") || entityLogicalName.Equals("savedquery")) && logicalName.ToLower().Equals("returnedtypecode"))
						{
							this.attributeType="String";
							maxLength=BPd.W;
						}

						// Attributes with AttributeOf are not passed to j; they go to b.q under
						// their logical name with AttributeOf in h.
						if(BYn.kj(attributeOf))
						{
							j(this.entityLogicalName,this.readOnly,this.logicalName,schemaName,this.attributeType,description, this.displayName, numericPrecision,scale,maxLength,options.ToString(), targetsDescription, primaryKey);
						}
						else
						{
							ColumnInfo attribute=new ColumnInfo(this.entityLogicalName,this.readOnly,"false",this.logicalName,schemaName,this.attributeType,description, this.displayName, numericPrecision,scale,maxLength,options.ToString());
							attribute.h=attributeOf;
							((BxB) this).b.q(this.logicalName,attribute);
						}
					}

					this.Reset();
				}

			}
			catch(Exception ex)
			{
				// The error text goes to v and parsing goes on; a failed Attribute is still
				// cleared.
				v.tD(BYn.On(ex));
				if(name.Equals("Attribute"))
				{
					this.Reset();
				}
			}
			finally
			{
				// Runs even after errors to keep q in step with nesting: closing LogicalName cuts
				// 12 characters, so "/Attributes/Attribute/LogicalName" becomes
				// "/Attributes/Attribute".
				name=y(name);
				int pathLength = ((BxB) this).q.g()-(name.Length+1 );
				((BxB) this).q.H(pathLength);
				this.B=new BEA();
			}
		}
	}

	 /// <summary>
	 /// optionLabel uses null, and optionValue uses the empty string, to mean that no half of an
	 /// option pair is waiting.
	 /// </summary>
	 private string         optionValue="";
	 private string         optionLabel=null;
	 private string         primaryKey="";
	 private string         description="";
	 private string         displayName="";
	 private string         logicalName="";
	 private string         targetsDescription="";
	 private string         schemaName="";
	 private string         attributeType="";
	 private string         validForCreate="";
	 private string         validForRead="";
	 private string         validForUpdate="";
	 private string         readOnly="";
	 private string         entityLogicalName="";
	 private BEA            options=new BEA();
	 private BEA            optionList=new BEA();

	 /// <summary>
	 /// -1 marks a value not read or derived for this attribute.
	 /// </summary>
	 private int            numericPrecision=-1 ;
	 private int            scale=-1 ;
	 private int            maxLength=-1 ;
	 private string         precisionSource="";
	 private string         maxValue="";
	 private string         minValue="";
	 private string         optionElement="";
	 private string         attributeOf="";
    public BxA()
    {
    }
}
}

/*
 * Collects column metadata from AttributeMetadata XML, one attribute per element. D maps each name
 * through y, switches collection on at AttributeMetadata or PrimaryIdAttribute, and extends the
 * slash path q while it is on; p copies the text in B into the field matching the name or full
 * path, trims q and renews B. Closing AttributeMetadata turns collection off, fills in missing
 * numeric bounds, derives the read-only flag, scale, precision, length and value lists, passes the
 * result to j or b.q, and calls Reset.
 */
using System ;
using evdefen.util ;
using evdefen.ado ;
namespace ralriRen {
	internal sealed class BxH : Bxf {
	/// <summary>
	/// primaryIdAttribute is cleared here too, so it reaches j only for the attribute finalized
	/// next after PrimaryIdAttribute closes.
	/// </summary>
	private void Reset(  ) {
		primaryIdAttribute="";
		description="";
		targetsDescription="";
		displayName="";
		logicalName="";
		schemaName="";
		attributeType="";
		validForCreate="";
		validForRead="";
		validForUpdate="";
		readOnly="";
		options=new BEA();
		optionList=new BEA();

		maxLength=0;
		numericPrecision=-1;
		scale=-1;
		precisionSource="";
		entityLogicalName="";
		maxValue="";
		minValue="";
		maxLengthText="";
		attributeOf="";
	}

	public override void D (string ns , string name , string qname , bool flag)
	{

		name=y(name);

		// Collection restarts at every AttributeMetadata because closing one turns it off.
		if(name.Equals("AttributeMetadata") || name.Equals("PrimaryIdAttribute"))
		{
			cjm=true; //begin attribute type
		}

		if(cjm)
		{
			((BxB) this).q.tD("/").tD(name);
		}
	}

	public override void p (string ns , string name , string qname , bool flag)
	{

		if(cjm)
		{
			try
			{
				name=y(name);

				// The W mark is applied as soon as PrimaryIdAttribute closes, to whatever cjq
				// already holds under that name; collection then stops until the next
				// AttributeMetadata.
				if(name.Equals("PrimaryIdAttribute"))
				{
					cjm=false;

					this.primaryIdAttribute=B.ToString();

					if(cjq.ContainsKey(this.primaryIdAttribute))
					{
						ColumnInfo attr=(ColumnInfo)cjq.U(this.primaryIdAttribute);
						attr.W="true"; //assume valid for read, to mark as a forign key
					}

				}
				if(name.Equals("EntityLogicalName"))
				{
					entityLogicalName=B.ToString();
				}
				if(name.Equals("LogicalName"))
				{
					logicalName=B.ToString();
				}
				if(name.Equals("SchemaName"))
				{
					schemaName=B.ToString();
				}
				if(name.Equals("AttributeType"))
				{
					attributeType=B.ToString();
				}
				if(name.Equals("IsValidForCreate"))
				{
					validForCreate=B.ToString();
				}
				if(name.Equals("IsValidForRead"))
				{
					validForRead=B.ToString();
				}
				if(name.Equals("IsValidForUpdate"))
				{
					validForUpdate=B.ToString();
				}
				if(((BxB) this).q.ToString().Equals("/AttributeMetadata/Description/UserLocalizedLabel/Label"))
				{
					description=B.ToString();
				}
				if(((BxB) this).q.ToString().Equals("/AttributeMetadata/DisplayName/UserLocalizedLabel/Label"))
				{
					displayName=B.ToString();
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

				// MaxLength is kept for every type here; the fixed lengths below override it for
				// identifiers, Status and State.
				if(name.Equals("MaxLength"))
				{

					maxLength=BYn.kF(B.ToString());
				}
				if(name.Equals("AttributeOf"))
				{
					attributeOf=B.ToString();
				}

				// Targets of a PartyList attribute are skipped; others go both to the comma list
				// and to options, one per line.
				if(((BxB) this).q.ToString().Equals("/AttributeMetadata/Targets/string") && !attributeType.Equals("PartyList"))
				{

					if(optionList.g()>0)
					{
						optionList.tD(", ");
					}
					optionList.tD(B.ToString());
					options.tD(B.ToString());
					options.tD("\n");
				}

				// Options are recorded only once AttributeType has closed. If Label Active, Value
				// 1 and State 0 close in that order, options gains "Active\t1\t0\n"; unlike BxA,
				// State is kept for all three types.
				if(attributeType.Equals("Picklist") || attributeType.Equals("Status") || attributeType.Equals("State"))
				{
					if(((BxB) this).q.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Label/UserLocalizedLabel/Label"))
					{
						if(optionList.g()>0)
						{
							optionList.tD(", ");
						}
						optionList.tD(B.ToString());
						options.tD(B.ToString());
						options.tD("\t");
					}

					if(((BxB) this).q.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Value"))
					{
						options.tD(B.ToString());
					}

					if(((BxB) this).q.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/State"))
					{
						options.tD("\t");
						options.tD(B.ToString());
					}

					if(((BxB) this).q.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata"))
					{
						options.tD("\n");
					}
				}

				if(name.Equals("AttributeMetadata"))
				{
					//end attribute type
					cjm=false;

					if(!BEM.e(logicalName,schemaName))
					{
						schemaName=logicalName;
					}

					// A flag that never arrived is "" and so yields "false".
					readOnly=validForCreate.Equals("false") && validForUpdate.Equals("false")?"true":"false";

					// Scale comes from c with the shared BPd.b, set by the describe operations
					// from PricingDecimalPrecision.
					if(attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Double"))
					{
						scale=c(scale,BPd.b,precisionSource);
					}

					// Missing bounds get defaults before d runs: the full long range for BigInt,
					// the full int range for Integer, and 0 to 1000000000 for Double, Money and
					// Decimal, so an Integer with no bounds reaches d as ("2147483647",
					// "-2147483648", scale).
					if(attributeType.Equals("BigInt") || attributeType.Equals("Double") || attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Integer"))
					{
						if(attributeType.Equals("BigInt"))
						{
							if(BYn.kj(maxValue))
							{
								maxValue="9223372036854775807";
							}

							if(BYn.kj(minValue))
							{
								minValue="-9223372036854775808";
							}
						}
						if(attributeType.Equals("Double") || attributeType.Equals("Money") || attributeType.Equals("Decimal"))
						{
							if(BYn.kj(maxValue))
							{
								maxValue="1000000000";
							}

							if(BYn.kj(minValue))
							{
								minValue="0";
							}
						}
						if(attributeType.Equals("Integer"))
						{
							if(BYn.kj(maxValue))
							{
								maxValue= "2147483647";
							}

							if(BYn.kj(minValue))
							{
								minValue= "-2147483648";
							}
						}

						numericPrecision=d(maxValue,minValue,scale);
					}


					if(attributeType.Equals("Memo") || attributeType.Equals("String"))
					{

						if(!BYn.kj(maxLengthText))
						{
							maxLength=BYn.kF(maxLengthText);
						}
					}

					if(attributeType.Equals("Uniqueidentifier") || attributeType.Equals("PrimaryKey"))
					{
						maxLength=BPd.Q;
					}
					else if(attributeType.Equals("Status"))
					{
						maxLength=BPd.m;
					}
					else if(attributeType.Equals("State"))
					{
						maxLength=BPd.F;
					}

					// Lookup types describe their targets in targetsDescription through a
					// schemaName_LogicalName column; option-set types append the allowed labels to
					// description.
					if(attributeType.Equals("Owner") || attributeType.Equals("Lookup") || attributeType.Equals("Customer"))
					{
						targetsDescription=string.Format( "The {0} column should have one of the following values ({1})." , schemaName+"_LogicalName" , optionList.ToString());
					}
					else if(attributeType.Equals("Picklist") || attributeType.Equals("Status") || attributeType.Equals("State"))
					{
						description=description+" "+string.Format( "The {0} column should have one of the following values ({1})." , schemaName , optionList.ToString());
					}

					if(validForRead.Equals("true"))
					{
						// Attributes with AttributeOf skip j and go to b.q under their logical
						// name with AttributeOf in h.
						if(BYn.kj(attributeOf))
						{
							j(entityLogicalName,readOnly,logicalName,schemaName,attributeType,description, displayName, numericPrecision,scale,maxLength,options.ToString(), targetsDescription, primaryIdAttribute);
						}
						else
						{
							ColumnInfo attribute=new ColumnInfo(entityLogicalName, readOnly, "false", logicalName, schemaName, attributeType, description, displayName, numericPrecision,scale,maxLength,options.ToString());
							attribute.h=attributeOf;
							((BxB) this).b.q(logicalName,attribute);
						}
					}


					this.Reset();

				}


				// Closing IsValidForRead cuts 15 characters, so
				// "/AttributeMetadata/IsValidForRead" becomes "/AttributeMetadata"; if an earlier
				// step throws, this trim is not reached.
				int pathLength = ((BxB) this).q.g()-(name.Length+1 );
				((BxB) this).q.H(pathLength);


			}
			catch(Exception ex)
			{
				// Unlike BxA's handler, no Reset is done here; B is still renewed in finally.
				v.tD(BYn.On(ex));
			}
			finally
			{
				this.B=new BEA();
			}
		}

	}




	 private string         primaryIdAttribute="";
	 private string         description="";
	 private string         targetsDescription="";
	 private string         displayName="";
	 private string         logicalName="";
	 private string         schemaName="";
	 private string         attributeType="";
	 private string         validForCreate="";
	 private string         validForRead="";
	 private string         validForUpdate="";
	 private string         readOnly="";
	 private BEA            options=new BEA();
	 private BEA            optionList=new BEA();

	 /// <summary>
	 /// maxLength starts at 0 here, not -1; numericPrecision and scale use -1 for "not derived".
	 /// </summary>
	 private int            maxLength=0 ;
	 private int            numericPrecision=-1 ;
	 private int            scale=-1 ;
	 private string         precisionSource="";
	 private string         entityLogicalName="";
	 private string         maxValue="";
	 private string         minValue="";
	 private string         maxLengthText="";
	 private string         attributeOf="";
    public BxH()
    {
    }
}
}

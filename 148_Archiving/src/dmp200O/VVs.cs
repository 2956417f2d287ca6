/*
 * Runs a stored procedure by generating call text instead of substituting placeholders. Parameters
 * with direction 6 are kept apart as return values, and all others go to the base list. kn then
 * writes either a CALL or a SET into the first return value. It follows that with a SELECT which
 * reads back the output variables.
 */
namespace dmp200O
{
	internal sealed class VVs : VVt
	{
	   private IAP<VVB> returnParameters;
	   public VVs()
	   {
		  this.returnParameters = new IAP<VVB>();
	   }

	   public override void aL(int direction, int sqlType, string name, string value)
	   {
		  bool isReturnValue = direction == 6;
		  if (isReturnValue)
		  {
			 VVB parameter = new VVB(name, direction, sqlType, value);
			 this.returnParameters.Add(parameter);
		  }
		  else
		  {
			 base.aL(direction, sqlType, name, value);
		  }
	   }

	   /// <summary>
	   /// base.da calls the overridden kn again, so the text it sends is rebuilt from the same
	   /// parameters. Afterwards reader.B() is called when reader.Q() is zero.
	   /// </summary>
	   public override void da(Vhe reader, bool schemaOnly)
	   {
		  this.kn(schemaOnly);
		  this.X.O(this.LV(this.X.v()));
		  base.da(reader, schemaOnly);
		  bool noColumns = 0 == reader.Q();
		  if (noColumns)
		  {
			 reader.B();
		  }
	   }

	   protected internal override void kn(bool schemaOnly)
	   {
		  IsU procedure = new IsU();
		  procedure.O(n);
		  IsU procedureName = new IsU();
		  VVr.U(procedure);
		  procedureName.r(procedure.v());
		  VVB returnValue = null;
		  bool check = this.returnParameters.j() > 0;
		  if (check)
		  {
			 returnValue = this.returnParameters.T(0);
		  }

		  IsU call = new IsU();
		  IsU select = new IsU();
		  check = returnValue == null;
		  if (check)
		  {
			 call.r("CALL ");
			 call.r(procedureName.v());
			 call.r("(");
		  }
		  else
		  {
			 call.r("SET ");
			 call.r(returnValue.M());
			 call.r("=");
			 call.r(procedureName.v());
			 call.r("(");
			 select.r("SELECT ");
			 select.r(returnValue.M());
		  }

		  // Suppose the procedure text is p, with an unquoted input 5 and an output b. The loop
		  // then yields CALL p(5, @b);SELECT @b AS b; because both parts are joined without a
		  // space. A return value r would instead start the text with SET r=p( and the select with
		  // SELECT r, @b AS b;.
		  for (int index = 0; index < this.I.ef(); index++)
		  {
			 VVB parameter = this.I.Sh(index);
			 string name = parameter.M();
			 check = index > 0;
			 if (check)
			 {
				call.r(", ");
			 }

			 check = parameter.c();
			 if (check)
			 {
				call.r(parameter.M());
			 }
			 else
			 {
				check = parameter.H();
				if (check)
				{
				   check = select.y() == 0;
				   if (check)
				   {
					  select.r("SELECT");
				   }
				   else
				   {
					  select.r(",");
				   }

				   select.r(" @");
				   select.r(name);
				   select.r(" AS ");
				   select.r(name);
				   call.r("@");
				   call.r(name);
				}
				else
				{
				   check = parameter.I();
				   if (check)
				   {
					  call.r("'");
					  call.r(this.EscapeString(parameter.P()));
					  call.r("'");
				   }
				   else
				   {
					  call.r(parameter.P());
				   }
				}
			 }
		  }

		  call.r(");");
		  check = select.y() > 0;
		  if (check)
		  {
			 select.r(";");
		  }

		  this.X.B();
		  this.X.r(call.v());
		  this.X.r(select.v());
	   }
	}
}

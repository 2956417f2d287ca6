/*
 * Holds one statement parameter: its name, a direction code, a numeric type code, a text value and
 * optional type details, all read back through one-letter accessors. The statement classes use I()
 * to choose between a quoted and a bare literal. They use H() to find output parameters, and c()
 * to spot raw entries whose name is written verbatim in place of a value.
 */
using System;

namespace dmp200O
{
	internal class VVB
	{
	   private int direction;
	   private int sqlType;
	   private string name;
	   private string value;
	   private bool isUnsigned;
	   private string typeName;
	   private string extraInfo1;
	   private string extraInfo2;
	   private string extraInfo3;
	   private bool isNull;
	   private readonly bool isRaw;

	   /// <summary>
	   /// Value-carrying form. A null value sets isNull, so P() later yields the literal NULL and
	   /// I() asks for no quoting.
	   /// </summary>
	   public VVB(string name, int direction, int sqlType, string value)
	   {
		  this.name = name;
		  this.direction = direction;
		  this.sqlType = sqlType;
		  typeName = "VARCHAR";
		  isUnsigned = false;
		  extraInfo1 = null;
		  extraInfo2 = null;
		  extraInfo3 = null;
		  this.value = value;
		  bool noValue = value == null;
		  if (noValue)
		  {
			 isNull = true;
		  }

		  isRaw = false;
	   }

	   /// <summary>
	   /// Raw form: only the name is set and c() is true, so resolvers write the name itself into
	   /// the SQL.
	   /// </summary>
	   public VVB(string name)
	   {
		  this.name = name;
		  isRaw = true;
	   }

	   /// <summary>
	   /// Declared form: the type code comes from VVr.F on the type name and signedness. No value
	   /// is stored, so P() returns null for this entry.
	   /// </summary>
	   public VVB(string name, int direction, string typeName, bool isUnsigned, string extra1, string extra2, string extra3)
	   {
		  this.name = name;
		  this.direction = direction;
		  sqlType = VVr.F(typeName, isUnsigned);
		  this.typeName = typeName;
		  this.isUnsigned = isUnsigned;
		  extraInfo1 = extra1;
		  extraInfo2 = extra2;
		  extraInfo3 = extra3;
		  isRaw = false;
	   }

	   public bool c()
	   {
		  bool result = isRaw;
		  return result;
	   }

	   public string M()
	   {
		  string result = this.name;
		  return result;
	   }

	   public int N()
	   {
		  int result = this.direction;
		  return result;
	   }

	   public int F()
	   {
		  int result = this.sqlType;
		  return result;
	   }

	   public string v()
	   {
		  string result = this.typeName;
		  return result;
	   }

	   public string K()
	   {
		  string result = this.extraInfo1;
		  return result;
	   }

	   public string A()
	   {
		  string result = this.extraInfo2;
		  return result;
	   }

	   public string B()
	   {
		  string result = this.extraInfo3;
		  return result;
	   }

	   public string P()
	   {
		  string result;
		  bool nullValue = this.isNull;
		  if (nullValue)
		  {
			 result = "NULL";
		  }
		  else
		  {
			 result = this.value;
		  }

		  return result;
	   }

	   public bool H()
	   {
		  // Direction 2 is the code the static P gives for "OUT".
		  bool result = this.direction == 2;
		  return result;
	   }

	   public bool I()
	   {
		  bool result;
		  bool nullValue = this.isNull;
		  if (nullValue)
		  {
			 result = false;
		  }
		  else
		  {
			 switch (this.sqlType)
			 {
				case 11:
				case 15:
				case 19:
				case 247:
				case 248:
				case 253:
				case 254:
				   result = true;
				   break;
				default:
				   result = false;
				   break;
			 }
		  }

		  return result;
	   }

	   /// <summary>
	   /// Matching is exact and case-sensitive: "IN" gives 1, "OUT" 2 and "INOUT" 3. Any other
	   /// text, such as "out", falls back to 1.
	   /// </summary>
	   public static int P(string mode)
	   {
		  int result;
		  bool matches = mode.Equals("IN");
		  if (matches)
		  {
			 result = 1;
		  }
		  else
		  {
			 matches = mode.Equals("OUT");
			 if (matches)
			 {
				result = 2;
			 }
			 else
			 {
				matches = mode.Equals("INOUT");
				if (matches)
				{
				   result = 3;
				}
				else
				{
				   result = 1;
				}
			 }
		  }

		  return result;
	   }
	}
}

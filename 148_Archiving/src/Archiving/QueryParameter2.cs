/*
 * Holds one statement parameter: its name, a direction code, a numeric type code, the raw value
 * and extra metadata. It also decides how the value is written into SQL text. A null value becomes
 * the literal NULL and is never quoted, and a parameter built from a name alone is a placeholder
 * that is written by its name.
 */
using System;

namespace Archiving
{

internal class QueryParameter2 
	{
	/// <summary>
	/// i_type is stored as the direction and returned by GetPosition and IsOutput. iLength is
	/// stored as the type code returned by GetTypeCode and tested by RequiresQuotes. A null
	/// strValue sets m_bAppNull, so GetValueText yields "NULL".
	/// </summary>
	public QueryParameter2(string strName, int i_type, int iLength, string strValue)
		{
		m_strName = strName;
		m_iType = i_type;
		m_iLength = iLength;
		m_strDataType = "VARCHAR";
		m_bAllowNull = false;
		m_strValue = null;
		m_strTypeName = null;
		m_strScale = null;
		m_strInputValue = strValue;
		if (strValue == null)
			{
			m_bAppNull = true;
			}
		isReturnValue = false;
		}
	
	/// <summary>
	/// Only this constructor sets isReturnValue. Every other field keeps its default, so IsOutput
	/// is false and GetValueText returns null.
	/// </summary>
	public QueryParameter2(string strName)
		{
		m_strName = strName;
		isReturnValue = true;
		}

	/// <summary>
	/// The type code is derived from the type name and nullability. The input value is left null
	/// and m_bAppNull false, so GetValueText returns null and StatementExecutor.BuildSql writes
	/// "NULL ".
	/// </summary>
	public QueryParameter2(string strName, int i_type, string strDataType, bool bAllowNull, string strValue,
		string strTypeName, string strScale)
		{
		m_strName = strName;
		m_iType = i_type;
		m_iLength = PacketProtocol.GetColumnTypeFromName(strDataType, bAllowNull);
		m_strDataType = strDataType;
		m_bAllowNull = bAllowNull;
		m_strValue = strValue;
		m_strTypeName = strTypeName;
		m_strScale = strScale;
		isReturnValue = false;
		}

	public bool IsPlaceholder()
		{
		bool retval = isReturnValue;
		return retval;
		}
	
	public string GetName()
		{
		string retval = m_strName;
		return retval;
		}

	public int GetPosition()
		{
		int retval = m_iType;
		return retval;
		}
	
	public int  GetTypeCode()
		{
		int retval = m_iLength;
		return retval;
		}
	
	public string GetTypeName()
		{
		string retval = m_strDataType;
		return retval;
		}
	
	public string GetCharacterSet()
		{
		string retval = m_strValue;
		return retval;
		}
	
	public string GetCollation()
		{
		string retval = m_strTypeName;
		return retval;
		}
	
	public string GetExtraInfo()
		{
		string retval = m_strScale;
		return retval;
		}

	/// <summary>
	/// Returns the literal text NULL for a null user value; otherwise it returns the entered text
	/// unchanged, with no escaping.
	/// </summary>
	public string GetValueText()
		{
		string value;
		if (m_bAppNull)
			{
			value = "NULL";
			}
		else
			{
			value = m_strInputValue;
			}
		return value;
		}

	public bool IsOutput()
		{
		// Direction 2 is what ParseDirection returns for "OUT". INOUT (3) is not treated as
		// output.
		bool retval = m_iType == 2;
		return retval;
		}

	public bool RequiresQuotes()
		{
		bool retval;
		if (m_bAppNull)
			{
			retval = false;
			}
		else
			{
			// Only the type codes listed below get quotes. A null value never does, because "NULL"
			// must stay a keyword.
			switch (m_iLength)
				{
				case 11:
				case 15:
				case 19:
				case 247:
				case 248:
				case 253:
				case 254:
					retval = true;
					break;
				default:
					retval = false;
					break;
				}
			}
		return retval;
		}

	//Convert Parameter Type to integer value 
	public static int ParseDirection(string param_type)
		{
		int retval;
		// The match is exact and case-sensitive, so "in" falls to the default of 1, the same as
		// "IN". A null argument throws.
		if (param_type.Equals("IN"))
			{
			retval = 1;
			}
		else if (param_type.Equals("OUT"))
			{
			retval = 2;
			}
		else if (param_type.Equals("INOUT"))
			{
			retval = 3;
			}
		else
			{
			retval = 1;
			}
		return retval;
		}
	

	//CLASS VARIABLES
	private string m_strName;
	private bool m_bAppNull       = false; //True when user specified Null keyword
	private bool m_bAllowNull;
	private string m_strValue;
	private int m_iType;                   //PARM_INPUT, PARM_INPUT_OUTPUT etc
	private int m_iLength;
	private string m_strDataType;
	private string m_strInputValue;//The value that user entered
	private string m_strTypeName;
	private string m_strScale;
	/// <summary>
	/// Set only by the name-only constructor; IsPlaceholder returns it.
	/// </summary>
	private readonly bool isReturnValue;
	}
}

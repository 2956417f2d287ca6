/*
 * Collects query parameters into one list and keeps a clone of a row object, so that a later row
 * object can be tested for naming the same database row. MatchesMetadata compares key names first,
 * then row keys, and can only be used after CollectParameters has stored the row object.
 */
namespace Archiving
{
internal sealed class ParameterCollection
	{

	//Public Methods

	public int CollectParameters(ObjectName oMySqlRowObj, ValueList<QueryParameter2> oInputParameters)
		{
		//if there are input parameters then add them into the params collection
		if (oInputParameters != null)
			{
			// Parameters are appended and never cleared, so repeated calls add to the same list. A
			// null list adds nothing.
			for (int i = 0; i < oInputParameters.GetCount(); i++)
				{
				this.parameters.Add(oInputParameters.GetAt(i));
				}
			}
		// The clone keeps the stored row fixed even if the caller later changes its own object.
		// Until this runs the field is null, and MatchesMetadata would throw on it.
		m_oMySqlRowObj = (ObjectName)oMySqlRowObj.Clone();
		return 0;
		}


	//this method returns true if the two objects represent the same record in database
	public bool MatchesMetadata(ObjectName oMySqlRowObj)
		{
		string primaryKeyName = m_oMySqlRowObj.GetKeyName();
		if (primaryKeyName != null)
			{
			// The key name only decides a mismatch. When the names agree, or no key name is
			// stored, the result depends on the row keys alone.
			if (!StringHelper.AreEqual(primaryKeyName, oMySqlRowObj.GetKeyName()))
				{
				return false;
				}
			else
				{
				return (StringHelper.AreEqual(m_oMySqlRowObj.GetRowKey(), oMySqlRowObj.GetRowKey()));
				}
			}
		else
			{
			return (StringHelper.AreEqual(m_oMySqlRowObj.GetRowKey(), oMySqlRowObj.GetRowKey()));
			}
		}

	public ValueList<QueryParameter2> GetParameters()
		{
		return parameters;
		}

	//Private Instance variables
	private ValueList<QueryParameter2> parameters = new ValueList<QueryParameter2>();

	//the current row object
	private ObjectName m_oMySqlRowObj;
	}
}

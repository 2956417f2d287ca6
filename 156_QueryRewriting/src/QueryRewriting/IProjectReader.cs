/*
 * Declares reads of a non-generic ArrayList by name, a value by name and key, all names, and a
 * root string.
 */
using System.Collections;


namespace QueryRewriting
{
	internal interface IProjectReader
	{
		ArrayList ReadProjectList(string name);

		string ReadProjectValue(string name, string key);

		string[] ReadProjectNames();

		string ReadProjectRoot();
	}
}

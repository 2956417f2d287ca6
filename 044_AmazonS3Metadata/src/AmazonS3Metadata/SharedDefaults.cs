/*
 * Declares SharedDefaults, an internal class with no members.
 */
using System.Linq.Expressions;

namespace AmazonS3Metadata
{
	internal class SharedDefaults
	{
	}
}

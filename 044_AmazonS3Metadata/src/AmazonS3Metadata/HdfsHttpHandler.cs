/*
 * Declares HdfsHttpHandler as a subclass of gko that adds no members.
 */
namespace AmazonS3Metadata
{
	internal class HdfsHttpHandler : gko
	{
	}
}

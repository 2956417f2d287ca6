/*
 * Hands out writers, builds readers from writers, and releases writers.
 */
namespace QueryRewriting {
	internal interface ISerializationContext
	{
		IBinaryWriter CreateWriter();

		IBinaryReader CreateReader(IBinaryWriter writer);

		void Release(IBinaryWriter writer);

		void Close();
	}
}

/*
 * Presents a FeedResponse that forwards every read and write to whatever response the batch
 * reports as current, so code holding this one object reaches the batch's active response. Nothing
 * is buffered or remembered here. Each override asks FeedRequestBatch.GetCurrent() afresh, passes
 * its arguments through unchanged and returns the target's result as is.
 */
namespace App.Reporting
{
	internal sealed class DelegatingWriter : FeedResponse
	{
		private FeedRequestBatch batch = null;
		private string separator = "_";
		/// <summary>
		/// The batch is the only state used, and it must be non-null because every forwarding
		/// method dereferences it on each call.
		/// </summary>
		public DelegatingWriter(FeedRequestBatch batch)
		{
			this.batch = batch;
		}
		public override void SetAttribute(string name, string value)
		{
			// The target is resolved per call, so two consecutive calls can land on different
			// responses if the batch switches its current response between them.
			FeedResponse target = batch.GetCurrent();
			target.SetAttribute(name, value);
		}
		public override void AppendNode(FeedResponse node)
		{
			FeedResponse target = batch.GetCurrent();
			target.AppendNode(node);
		}
		public override void SetValue(string name, string value)
		{
			FeedResponse target = batch.GetCurrent();
			target.SetValue(name, value);
		}
		public override void AddText(string text)
		{
			FeedResponse target = batch.GetCurrent();
			target.AddText(text);
		}
		public override void Complete()
		{
			FeedResponse target = batch.GetCurrent();
			target.Complete();
		}
		public override FeedResponse GetChild(string name, bool create)
		{
			FeedResponse target = batch.GetCurrent();
			// The child comes from the current target, so later writes to it go straight to that
			// response, not through this forwarder.
			FeedResponse child = target.GetChild(name, create);
			return child;
		}
		public override void MergeNode(FeedResponse node, bool overwrite)
		{
			FeedResponse target = batch.GetCurrent();
			target.MergeNode(node, overwrite);
		}
		public override string GetString(string name, bool required)
		{
			FeedResponse target = batch.GetCurrent();
			string result = target.GetString(name, required);
			return result;
		}
		public override string FormatValue(string name, bool required, int index)
		{
			FeedResponse target = batch.GetCurrent();
			string result = target.FormatValue(name, required, index);
			return result;
		}
		public override int GetInt(string name, bool required)
		{
			FeedResponse target = batch.GetCurrent();
			int result = target.GetInt(name, required);
			return result;
		}
		public override ValueList GetValues(string name, bool required)
		{
			FeedResponse target = batch.GetCurrent();
			ValueList result = target.GetValues(name, required);
			return result;
		}
		public override string GetOptionalString(string name, bool required)
		{
			FeedResponse target = batch.GetCurrent();
			string result = target.GetOptionalString(name, required);
			return result;
		}
		public override ValueList GetNames()
		{
			FeedResponse target = batch.GetCurrent();
			ValueList result = target.GetNames();
			return result;
		}
		public override string ResolvePrefix(string prefix)
		{
			FeedResponse target = batch.GetCurrent();
			string result = target.ResolvePrefix(prefix);
			return result;
		}
		public override ValueMap GetAttributes()
		{
			FeedResponse target = batch.GetCurrent();
			ValueMap result = target.GetAttributes();
			return result;
		}
		public override ValueList SelectValues(string pattern, bool required)
		{
			FeedResponse target = batch.GetCurrent();
			ValueList result = target.SelectValues(pattern, required);
			return result;
		}
		/// <summary>
		/// Defaults, fields and values go to the response that is current at the time of the call.
		/// Nothing is replayed onto a response that becomes current later.
		/// </summary>
		public override void SetDefault(string name, string value)
		{
			FeedResponse target = batch.GetCurrent();
			target.SetDefault(name, value);
		}
		public override bool IsValueEqual(string name, string value)
		{
			FeedResponse target = batch.GetCurrent();
			bool result = target.IsValueEqual(name, value);
			return result;
		}
		public override void AddValue(string name, string value)
		{
			FeedResponse target = batch.GetCurrent();
			target.AddValue(name, value);
		}
		public override void SetField(string name, string value)
		{
			FeedResponse target = batch.GetCurrent();
			target.SetField(name, value);
		}
		public override void SetFieldValues(string name, ValueList values)
		{
			FeedResponse target = batch.GetCurrent();
			target.SetFieldValues(name, values);
		}
		public override void AppendValues(ValueList values)
		{
			FeedResponse target = batch.GetCurrent();
			target.AppendValues(values);
		}
	}
}

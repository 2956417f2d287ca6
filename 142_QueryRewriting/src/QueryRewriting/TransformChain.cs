/*
 * Filters a stream of XML events through a stack of TransformStep objects, with one step for each
 * open element. At each element start a step is pushed and filled with that element's attributes.
 * It is then checked against the comma-separated rules from LoadRules. The first matching rule's
 * name stays in matchedRule until that element ends, and IsSuppressed uses it with mode to decide
 * whether each start, end or other event is forwarded. The Transform methods ask steps from the
 * innermost outward to transform a name into outputBuffer and stop at the first that succeeds.
 */
using System;
using System.Data;

namespace QueryRewriting
{
	internal class TransformChain : TransformBase
	{
		internal const int ModeKeepMatches = 0;
		internal const int ModeDropMatches = 1;
		internal const int ModePassThrough = 2;

		private const int EventElementStart = 1;
		private const int EventElementEnd = 2;

		/// <summary>
		/// ResetState sets mode to 0 (ModeKeepMatches). With rules loaded, that suppresses every
		/// event outside a matched element.
		/// </summary>
		private int mode;

		private ObjectList steps = new ObjectList();

		private ObjectList rules = new ObjectList();

		private TextBuffer matchedRule = new TextBuffer();

		public TransformChain(Object source, Object context) : base(source, context)
		{
			try
			{
				ResetState();
			}
			catch (InteropException)
			{
			}
		}

		public void LoadRules(string ruleText)
		{
			// Any earlier rules are replaced. For example, "a,b" yields two rules, with patterns
			// "a" and "b" in that order.
			StringList parts = new StringList();
			SplitString(ruleText, ",", parts);
			rules.Clear();
			for (int index = 0; index < parts.GetCount(); index++)
			{
				StepRule rule = new StepRule();
				rule.SetPattern(parts.Get(index));
				rules.Add(rule);
			}
		}

		public void SetMode(int value)
		{
			mode = value;
		}

		public int GetStepCount()
		{
			int result = steps.Count;
			return result;
		}

		public string TransformLast(string name)
		{
			outputBuffer.Clear();
			// With no open element the buffer stays empty and an empty string is returned.
			if (steps.Count > 0)
			{
				TransformStep step = LastStep();
				step.Transform(name, outputBuffer);
			}
			string result = outputBuffer.GetText();
			return result;
		}

		public string TransformUntilMatch(string name, bool includeLast)
		{
			outputBuffer.Clear();
			// With includeLast false the innermost step is skipped. With only one step, start is
			// -1, no step is tried and the result is empty.
			int start = includeLast ? (steps.Count - 1) : (steps.Count - 2);
			for (int index = start; index >= 0; index--)
			{
				TransformStep step = (TransformStep) steps[index];
				if (step.TryTransform(name, outputBuffer))
				{
					return outputBuffer.GetText();
				}
			}
			string result = outputBuffer.GetText();
			return result;
		}

		public string TransformFromIndex(string name, int start)
		{
			outputBuffer.Clear();
			// start indexes steps directly, so it must be below steps.Count. A value below 0 tries
			// nothing.
			for (int index = start; index >= 0; index--)
			{
				TransformStep step = (TransformStep) steps[index];
				if (step.TryTransform(name, outputBuffer))
				{
					return outputBuffer.GetText();
				}
			}
			string result = outputBuffer.GetText();
			return result;
		}

		public void ApplyStepsExceptLast(StringList names)
		{
			// Every step except the innermost collects namespaces into names, from the second
			// innermost outward.
			for (int index = steps.Count - 2; index >= 0; index--)
			{
				TransformStep step = (TransformStep) steps[index];
				step.CollectNamespaces(names, true);
			}
		}

		public TransformStep LastStep()
		{
			TransformStep result = steps.Count == 0 ? null : (TransformStep) CollectionHelper.Last(steps);
			return result;
		}

		public TransformStep StepAt(int index)
		{
			// Returns null only for an empty stack; otherwise the index is used as given.
			TransformStep result = steps.Count == 0 ? null : (TransformStep) steps[index];
			return result;
		}

		public override void ResetState()
		{
			base.ResetState();
			mode = 0;
		}

		private void CollectAttributes(StringList names, StringList values)
		{
			int count = attributes.Count;
			for (int index = 0; index < count; index++)
			{
				TextBuffer name = new TextBuffer();
				XmlAttribute attribute = (XmlAttribute) attributes[index];
				string prefix = attribute.GetPrefix();
				string localName = attribute.GetLocalName();
				string value = attribute.GetValue();
				// The stored name is "prefix:local", or just "local" when the prefix is empty.
				name.SetText(prefix);
				if (name.GetLength() > 0)
				{
					name.Append(":");
				}
				name.Append(localName);
				names.Add(name.GetText());
				values.Add(value);
			}
		}

		private void InitializeStep(TransformStep step, string name)
		{
			StringList names = new StringList();
			StringList values = new StringList();
			step.SetName(name);
			CollectAttributes(names, values);
			for (int index = 0; index < names.GetCount(); index++)
			{
				string attributeName = names.Get(index);
				string value = values.Get(index);
				// Each attribute goes either to the ordinary list or to the namespace list,
				// depending on MatchesPrefix with an empty prefix.
				if (!MatchesPrefix(attributeName, ""))
				{
					step.AddAttribute(attributeName, value);
				}
				else
				{
					step.AddNamespaceAttribute(attributeName, value);
				}
			}
		}

		private bool ApplyRules(TransformStep step)
		{
			for (int index = 0; index < rules.Count; index++)
			{
				// Every rule is updated with the new step and its parent, which is null for the
				// root, even while a match is already active.
				TransformStep parent = (steps.Count < 2) ? null : (TransformStep) steps[steps.Count - 2];
				StepRule rule = (StepRule) rules[index];
				rule.Update(parent, step);
			}
			// While an outer element's match is open, no inner element can match. Its step stays
			// unmarked, so its end tag does not clear the outer match.
			if (matchedRule.GetLength() > 0)
			{
				return false;
			}
			// Rules are tried in the order given, and the first match wins.
			for (int index = 0; index < rules.Count; index++)
			{
				StepRule rule = (StepRule) rules[index];
				if (rule.Matches(step))
				{
					matchedRule.SetText(rule.GetName());
					return true;
				}
			}
			return false;
		}

		private bool IsSuppressed()
		{
			bool result;
			// With no rules nothing is suppressed. ModeDropMatches suppresses events inside a
			// match, ModeKeepMatches suppresses events outside one, and pass-through or any
			// unknown mode forwards everything.
			if (rules.Count > 0)
			{
				switch (mode)
				{
					case ModePassThrough:
						result = false;
						break;
					case ModeDropMatches:
						result = matchedRule.GetLength() > 0;
						break;
					case ModeKeepMatches:
						result = matchedRule.GetLength() == 0;
						break;
					default:
						result = false;
						break;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		protected internal override void ProcessEvent(int eventType, string uri, string localName, string qualifiedName, string data)
		{
			if (eventType == EventElementStart)
			{
				TransformStep added = new TransformStep();
				// The step is pushed first, so LastStep is the new element and steps[Count-2] is
				// its parent during ApplyRules.
				steps.Add(added);
				TransformStep step = LastStep();
				InitializeStep(step, qualifiedName);
				if (ApplyRules(step))
				{
					step.SetMatched(true);
				}
				// Suppression is decided after matching, so the matched element's own start tag
				// counts as inside the match.
				if (!IsSuppressed())
				{
					ForwardEvent(eventType, uri, localName, qualifiedName, data);
				}
			}
			else if (eventType == EventElementEnd)
			{
				// The end tag is judged before matchedRule is cleared, so it shares its start
				// tag's fate.
				if (!IsSuppressed())
				{
					ForwardEvent(eventType, uri, localName, qualifiedName, data);
				}
				TransformStep step = LastStep();
				if (step.IsMatched())
				{
					matchedRule.Clear();
				}
				// The step is popped only after forwarding, keeping the stack aligned with open
				// elements.
				steps.RemoveAt(steps.Count - 1);
			}
			else
			{
				if (!IsSuppressed())
				{
					ForwardEvent(eventType, uri, localName, qualifiedName, data);
				}
			}
		}
	}
}

using System.Collections.Generic;

internal sealed class ConditionFilter : ParentNavigator {
	private FilterRule condition;
	public ConditionFilter() {
	}

	public FilterRule GetCondition() {
		return condition;
	}

	public void SetCondition(FilterRule a) {
		condition = a;
	}

	/// <summary>
	/// Each item in e is treated as a sequence, and its children are tested against a. Evaluation
	/// is deferred until the result is enumerated, and the current condition is read for every
	/// candidate.
	/// </summary>
	public override IEnumerable<SchemaValue> Evaluate(SchemaValue a, IEnumerable<SchemaValue> e, bool option) {
		foreach (SchemaValue container in e) {
			foreach (SchemaValue candidate in container) {
				if (GetCondition().Matches(a, candidate)) {
					yield return candidate;
				}
			}
		}
	}
}

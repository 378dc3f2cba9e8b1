using System;
using System.Collections.Generic;

/// <summary>
/// Combines child conditions as And or Or, stopping at the first deciding result. With no children,
/// And matches and Or does not. Any other mode throws.
/// </summary>
internal sealed class CompositeCondition : FilterRule {

	private List<FilterRule> conditions;

	public CompositeCondition() {
		SetConditions(new List<FilterRule>());
	}

	public List<FilterRule> GetConditions() {
		return conditions;
	}

	public void SetConditions(List<FilterRule> a) {
		conditions = a;
	}

	public override bool Matches(SchemaValue a, SchemaValue e) {
		ExecutionScope mode = GetScope();
		switch (mode) {
		case ExecutionScope.And:
			foreach (FilterRule condition in GetConditions()) {
				if (!condition.Matches(a, e)) {
					return false;
				}
			}
			return true;
		case ExecutionScope.Or:
			foreach (FilterRule condition in GetConditions()) {
				if (condition.Matches(a, e)) {
					return true;
				}
			}
			return false;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}
}

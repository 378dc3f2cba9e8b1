/// <summary>How a filter rule compares or combines what it tests.</summary>
internal enum ExecutionScope
{
    None,
    Equals,
    NotEquals,
    Exists,
    LessThan,
    LessThanOrEqualTo,
    GreaterThan,
    GreaterThanOrEqualTo,
    And,
    Or,
    Matches
}

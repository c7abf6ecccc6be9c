/*
 * Application errors split by failure kind (missing record, conflicting data, broken business
 * rule, denied access), so callers can branch on the exception type while the message carries the
 * detail.
 */
namespace LeadGen.Application.Exceptions;

/// <summary>Base for all application-level exceptions surfaced to the UI layer.</summary>
public abstract class AppException : Exception
{
    protected AppException(string message) : base(message) { }
}

public sealed class NotFoundException : AppException
{
    /// <summary>
    /// The key is rendered with ToString, e.g. entity "LeadSource" and key 7 give "LeadSource with
    /// id '7' was not found."
    /// </summary>
    public NotFoundException(string entity, object key)
        : base($"{entity} with id '{key}' was not found.") { }
}

public sealed class ConflictException : AppException
{
    public ConflictException(string message) : base(message) { }
}

public sealed class BusinessRuleException : AppException
{
    public BusinessRuleException(string message) : base(message) { }
}

public sealed class UnauthorizedException : AppException
{
    public UnauthorizedException(string message) : base(message) { }
}

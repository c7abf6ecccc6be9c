/*
 * Kinds of lead activity, stored as integers, so member order matters.
 */
namespace LeadGen.Domain.Enums;

public enum ActivityType
{
    Note,
    Call,
    Email,
    Meeting,
    StatusChange
}

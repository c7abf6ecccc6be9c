/*
 * Lead pipeline stages, stored as integers: New is 0 and Lost is 4.
 */
namespace LeadGen.Domain.Enums;

public enum LeadStatus
{
    New,
    Contacted,
    Qualified,
    Won,
    Lost
}

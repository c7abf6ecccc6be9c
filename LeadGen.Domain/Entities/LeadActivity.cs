/*
 * An entry in a lead's history. LeadId ties it to its lead, and deleting the lead deletes its
 * activities.
 */
using LeadGen.Domain.Common;
using LeadGen.Domain.Enums;

namespace LeadGen.Domain.Entities;

public sealed class LeadActivity : BaseEntity
{
    public int LeadId { get; set; }
    public ActivityType Type { get; set; }
    public string Subject { get; set; } = string.Empty;
    public string? Description { get; set; }
    public DateTime ActivityDate { get; set; }
}

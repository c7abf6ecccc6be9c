/*
 * Where leads come from: each lead needs one, and names are unique.
 */
using LeadGen.Domain.Common;

namespace LeadGen.Domain.Entities;

public sealed class LeadSource : BaseEntity
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsActive { get; set; }
}

/*
 * A campaign that leads can reference. The database context limits Name to 200 characters and
 * keeps Budget to two decimals.
 */
using LeadGen.Domain.Common;

namespace LeadGen.Domain.Entities;

public sealed class Campaign : BaseEntity
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public decimal? Budget { get; set; }
    public bool IsActive { get; set; }
}

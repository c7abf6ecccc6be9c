/*
 * Flat read model of one lead as handed to callers. Besides the lead's own fields, it carries the
 * display names of its lead source and campaign. Those names are null whenever the mapping finds
 * the related entity not loaded.
 */
using LeadGen.Domain.Enums;

namespace LeadGen.Application.DTOs.Leads;

public sealed record LeadDto
{
    public int Id { get; init; }
    public string FirstName { get; init; } = string.Empty;
    public string LastName { get; init; } = string.Empty;
    /// <summary>
    /// FullName is copied from the entity rather than composed here.
    /// </summary>
    public string FullName { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public string? Phone { get; init; }
    public string? Company { get; init; }
    public string? JobTitle { get; init; }
    public string? Country { get; init; }
    public string? Notes { get; init; }
    public string? AssignedTo { get; init; }
    public decimal? EstimatedValue { get; init; }
    public LeadStatus Status { get; init; }
    public int Score { get; init; }
    public int LeadSourceId { get; init; }
    public string? LeadSourceName { get; init; }
    public int? CampaignId { get; init; }
    public string? CampaignName { get; init; }
    public DateTime CreatedAt { get; init; }
    public DateTime? UpdatedAt { get; init; }
}

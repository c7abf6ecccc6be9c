using System.ComponentModel.DataAnnotations;
using LeadGen.Domain.Enums;

namespace LeadGen.Application.DTOs.Leads;

/// <summary>
/// The lead fields that create and update share.
/// </summary>
public abstract record SaveLeadDto
{
    [Required, StringLength(100)] public string FirstName { get; init; } = string.Empty;
    [Required, StringLength(100)] public string LastName { get; init; } = string.Empty;
    [Required, StringLength(256)] public string Email { get; init; } = string.Empty;
    [StringLength(50)] public string? Phone { get; init; }
    [StringLength(200)] public string? Company { get; init; }
    [StringLength(100)] public string? JobTitle { get; init; }
    [StringLength(100)] public string? Country { get; init; }
    [StringLength(4000)] public string? Notes { get; init; }
    [StringLength(100)] public string? AssignedTo { get; init; }
    public decimal? EstimatedValue { get; init; }
    public int LeadSourceId { get; init; }
    public int? CampaignId { get; init; }
}

public sealed record CreateLeadDto : SaveLeadDto;

public sealed record UpdateLeadDto : SaveLeadDto;

/// <summary>
/// The reason is kept as the description of the status-change activity.
/// </summary>
public sealed record ChangeLeadStatusDto(LeadStatus Status, [StringLength(4000)] string? Reason = null);

/// <summary>
/// Filters and page of the lead list; the search text matches name, email or company.
/// </summary>
public sealed record LeadQuery(
    [Range(1, int.MaxValue)] int Page = 1,
    [Range(0, int.MaxValue)] int PageSize = 20,
    string? Search = null,
    LeadStatus? Status = null,
    int? LeadSourceId = null,
    int? CampaignId = null);

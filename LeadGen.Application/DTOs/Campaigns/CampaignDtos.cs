/*
 * Campaign shapes for the API: CampaignDto is returned with a count of its leads, and
 * SaveCampaignDto is the validated body of both create and update.
 */
using System.ComponentModel.DataAnnotations;

namespace LeadGen.Application.DTOs.Campaigns;

public sealed record CampaignDto(
    int Id,
    string Name,
    string? Description,
    DateTime StartDate,
    DateTime? EndDate,
    decimal? Budget,
    bool IsActive,
    int LeadCount);

public sealed record SaveCampaignDto(
    [Required, StringLength(200)] string Name,
    [StringLength(1000)] string? Description,
    DateTime StartDate,
    DateTime? EndDate = null,
    decimal? Budget = null,
    bool IsActive = true);

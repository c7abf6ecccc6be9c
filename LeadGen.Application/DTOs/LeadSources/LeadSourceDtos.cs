/*
 * The lead-source read model with its lead count, and the validated body shared by create and
 * update.
 */
using System.ComponentModel.DataAnnotations;

namespace LeadGen.Application.DTOs.LeadSources;

public sealed record LeadSourceDto(int Id, string Name, string? Description, bool IsActive, int LeadCount);

public sealed record SaveLeadSourceDto(
    [Required, StringLength(100)] string Name,
    [StringLength(500)] string? Description,
    bool IsActive = true);

/*
 * Activity records for a lead: a read shape with its lead id and date, and an input shape whose
 * fields are checked by data annotations.
 */
using System.ComponentModel.DataAnnotations;
using LeadGen.Domain.Enums;

namespace LeadGen.Application.DTOs.Activities;

public sealed record LeadActivityDto(
    int Id,
    int LeadId,
    ActivityType Type,
    string Subject,
    string? Description,
    DateTime ActivityDate);

public sealed record CreateLeadActivityDto
{
    /// <summary>
    /// Defaults to Note when the caller omits a type.
    /// </summary>
    [Required] public ActivityType Type { get; init; } = ActivityType.Note;
    [Required, StringLength(200)] public string Subject { get; init; } = string.Empty;
    [StringLength(4000)] public string? Description { get; init; }

    /// <summary>
    /// Nullable, so a caller may leave the activity date out.
    /// </summary>
    public DateTime? ActivityDate { get; init; }
}

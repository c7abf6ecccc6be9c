using LeadGen.Domain.Common;
using LeadGen.Domain.Enums;

namespace LeadGen.Domain.Entities;

/// <summary>
/// A prospective customer. Status and score change only through ChangeStatus and SetScore.
/// </summary>
public sealed class Lead : BaseEntity
{
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string FullName => $"{FirstName} {LastName}";
    public string Email { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public string? Company { get; set; }
    public string? JobTitle { get; set; }
    public string? Country { get; set; }
    public string? Notes { get; set; }
    public string? AssignedTo { get; set; }
    public decimal? EstimatedValue { get; set; }
    public LeadStatus Status { get; private set; } = LeadStatus.New;
    public int Score { get; private set; }
    public int LeadSourceId { get; set; }
    public LeadSource? LeadSource { get; set; }
    public int? CampaignId { get; set; }
    public Campaign? Campaign { get; set; }
    public ICollection<LeadActivity> Activities { get; } = new List<LeadActivity>();

    public void SetScore(int score) => Score = score;

    /// <summary>
    /// Sets the status and logs the change, with the reason as its description, as a StatusChange
    /// activity of this lead.
    /// </summary>
    public void ChangeStatus(LeadStatus status, string? reason)
    {
        Activities.Add(new LeadActivity
        {
            Type = ActivityType.StatusChange,
            Subject = $"Status changed from {Status} to {status}",
            Description = reason,
            ActivityDate = DateTime.UtcNow
        });
        Status = status;
    }
}

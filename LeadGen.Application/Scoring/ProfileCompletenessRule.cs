/*
 * Awards up to 30 points for filled profile fields: 10 each for phone and company, 5 each for job
 * title and country. Whitespace-only values count as empty.
 */
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Scoring;

public sealed class ProfileCompletenessRule : ILeadScoringRule
{
    public string Name => "Profile completeness";

    public int Evaluate(Lead lead)
    {
        var score = 0;
        if (HasValue(lead.Phone)) score += 10;
        if (HasValue(lead.Company)) score += 10;
        if (HasValue(lead.JobTitle)) score += 5;
        if (HasValue(lead.Country)) score += 5;
        return score;
    }

    private static bool HasValue(string? value) => !string.IsNullOrWhiteSpace(value);
}

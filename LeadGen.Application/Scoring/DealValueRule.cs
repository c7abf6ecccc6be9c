/*
 * Scores estimated deal value in tiers: 25 from 50,000, 15 from 10,000, 5 above zero, and
 * otherwise 0, null included.
 */
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Scoring;

public sealed class DealValueRule : ILeadScoringRule
{
    public string Name => "Deal value";

    public int Evaluate(Lead lead) => lead.EstimatedValue switch
    {
        >= 50_000m => 25,
        >= 10_000m => 15,
        > 0 => 5,
        _ => 0
    };
}

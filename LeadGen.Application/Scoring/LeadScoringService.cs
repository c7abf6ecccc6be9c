/*
 * Computes a lead's score as the sum of every injected rule's points, clamped to 0–100.
 */
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Scoring;

public sealed class LeadScoringService : ILeadScoringService
{
    private readonly IEnumerable<ILeadScoringRule> _rules;

    public LeadScoringService(IEnumerable<ILeadScoringRule> rules)
    {
        _rules = rules;
    }

    public int Calculate(Lead lead)
    {
        // An empty rule set yields 0.
        var raw = _rules.Sum(r => r.Evaluate(lead));
        return Math.Clamp(raw, 0, 100);
    }
}

using System.Text.RegularExpressions;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Scoring;

public sealed class SeniorityRule : ILeadScoringRule
{
    private static readonly string[] Executive =
        { "ceo", "cto", "cfo", "coo", "chief", "founder", "owner", "president", "director", "vp", "vice president", "head" };
    private static readonly string[] Management =
        { "manager", "lead", "supervisor", "principal" };

    public string Name => "Seniority";

    /// <summary>
    /// Returns 25 for executive titles (executive keywords match whole words only, so "coordinator"
    /// is not "coo"), 15 for management titles, 5 for any other title, and 0 when the title is blank.
    /// </summary>
    public int Evaluate(Lead lead)
    {
        if (string.IsNullOrWhiteSpace(lead.JobTitle)) return 0;

        var title = lead.JobTitle.ToLowerInvariant();
        // The executive list is checked first, so "Head of Lead Generation" scores 25 even though
        // it contains "lead".
        if (Executive.Any(k => Regex.IsMatch(title, $@"\b{Regex.Escape(k)}\b"))) return 25;
        if (Management.Any(title.Contains)) return 15;
        return 5;
    }
}

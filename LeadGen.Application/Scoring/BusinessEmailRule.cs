/*
 * Scoring rule that gives 20 points when the lead's email domain is not a listed free provider.
 */
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Scoring;

public sealed class BusinessEmailRule : ILeadScoringRule
{
    private static readonly HashSet<string> FreeDomains = new(StringComparer.OrdinalIgnoreCase)
    {
        "gmail.com", "yahoo.com", "hotmail.com", "outlook.com", "live.com",
        "aol.com", "icloud.com", "mail.com", "proton.me", "protonmail.com", "yandex.com"
    };

    public string Name => "Business email";

    public int Evaluate(Lead lead)
    {
        var at = lead.Email.LastIndexOf('@');
        if (at < 0) return 0;

        var domain = lead.Email[(at + 1)..];
        return FreeDomains.Contains(domain) ? 0 : 20;
    }
}

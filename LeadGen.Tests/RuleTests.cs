/*
 * Checks each scoring rule, the 0–100 clamp and PagedResult's page count in memory, with each rule
 * run on a bare Lead that has only the tested field set.
 */
using LeadGen.Application.Common;
using LeadGen.Application.Scoring;
using LeadGen.Domain.Entities;

namespace LeadGen.Tests;

/// <summary>
/// The scoring rules and paging arithmetic, without a database.
/// </summary>
public sealed class RuleTests
{
    /// <summary>
    /// The free-mail domain is matched whatever its case, and an address without @ earns nothing.
    /// </summary>
    [Theory]
    [InlineData("ada@acme.io", 20)]
    [InlineData("ada@GMAIL.com", 0)]
    [InlineData("no-at-sign", 0)]
    public void BusinessEmailRule_RewardsBusinessDomains(string email, int points) =>
        Assert.Equal(points, new BusinessEmailRule().Evaluate(new Lead { Email = email }));

    /// <summary>
    /// Tier bounds are inclusive: exactly 50 000 and 10 000 reach 25 and 15, a value of 1 already
    /// gets 5, and no value gets 0.
    /// </summary>
    [Theory]
    [InlineData(50_000, 25)]
    [InlineData(10_000, 15)]
    [InlineData(1, 5)]
    [InlineData(null, 0)]
    public void DealValueRule_ScoresByTier(int? value, int points) =>
        Assert.Equal(points, new DealValueRule().Evaluate(new Lead { EstimatedValue = value }));

    /// <summary>
    /// A title that is only a space gets 0, while ordinary titles such as Engineer still get 5.
    /// </summary>
    [Theory]
    [InlineData("Head of Lead Generation", 25)]
    [InlineData("Sales Manager", 15)]
    [InlineData("Engineer", 5)]
    [InlineData("Marketing Coordinator", 5)]
    [InlineData(" ", 0)]
    public void SeniorityRule_ChecksExecutiveBeforeManagement(string title, int points) =>
        Assert.Equal(points, new SeniorityRule().Evaluate(new Lead { JobTitle = title }));

    /// <summary>
    /// The whitespace-only company counts as missing, so only phone and title score, giving 15.
    /// </summary>
    [Fact]
    public void ProfileCompletenessRule_CountsWhitespaceAsEmpty() =>
        Assert.Equal(15, new ProfileCompletenessRule().Evaluate(new Lead { Phone = "555", Company = "  ", JobTitle = "Engineer" }));

    [Fact]
    public void LeadScoringService_ClampsToZeroToHundred()
    {
        // 80 + 50 = 130 is cut to 100, and -10 is raised to 0.
        Assert.Equal(100, new LeadScoringService([new FixedRule(80), new FixedRule(50)]).Calculate(new Lead()));
        Assert.Equal(0, new LeadScoringService([new FixedRule(-10)]).Calculate(new Lead()));
    }

    [Fact]
    public void PagedResult_HasNoPagesAtPageSizeZero()
    {
        // The arguments are items, page, page size and total. Size 0 gives 0 pages, and 45 items
        // at 20 a page round up to 3.
        Assert.Equal(0, new PagedResult<int>([], 1, 0, 45).TotalPages);
        Assert.Equal(3, new PagedResult<int>([], 1, 20, 45).TotalPages);
    }

    /// <summary>
    /// This rule returns its fixed number whatever the lead, so the clamp can be tested apart from
    /// the real rules.
    /// </summary>
    private sealed class FixedRule(int points) : ILeadScoringRule
    {
        public string Name => "Fixed";
        public int Evaluate(Lead lead) => points;
    }
}

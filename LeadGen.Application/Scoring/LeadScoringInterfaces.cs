/*
 * Defines a named rule that gives a lead an int score, and a service that calculates one lead
 * score.
 */
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Scoring;

public interface ILeadScoringRule
{
    string Name { get; }

    int Evaluate(Lead lead);
}

public interface ILeadScoringService
{
    int Calculate(Lead lead);
}

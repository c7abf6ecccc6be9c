/*
 * Lead queries beyond the generic repository. One detail query, which loads source and campaign
 * and sorts newest first, backs the single-lead read, the filtered page and the recent list, so
 * all three load and order leads alike.
 */
using LeadGen.Application.Common;
using LeadGen.Application.DTOs.Leads;
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Domain.Entities;
using LeadGen.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace LeadGen.Infrastructure.Repositories;

public sealed class LeadRepository(LeadGenDbContext context) : Repository<Lead>(context), ILeadRepository
{
    /// <summary>
    /// Leads with their source and campaign, newest first.
    /// </summary>
    private IQueryable<Lead> Details => Set.Include(l => l.LeadSource).Include(l => l.Campaign)
        .OrderByDescending(l => l.CreatedAt).ThenByDescending(l => l.Id);

    public Task<Lead?> GetDetailsAsync(int id, CancellationToken ct = default) =>
        Details.FirstOrDefaultAsync(l => l.Id == id, ct);

    /// <summary>
    /// The search text matches first name, last name, email or company, ignoring case.
    /// </summary>
    public async Task<PagedResult<Lead>> GetPagedAsync(LeadQuery query, CancellationToken ct = default)
    {
        // Each filter below narrows the same query with AND; a filter left null or blank is
        // skipped.
        var leads = Details;
        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            // Trimmed and lowered once here, so "  ACME " searches for "acme" in the lowered names
            // and company.
            var search = query.Search.Trim().ToLower();
            leads = leads.Where(l => l.FirstName.ToLower().Contains(search) || l.LastName.ToLower().Contains(search)
                || l.Email.Contains(search) || (l.Company != null && l.Company.ToLower().Contains(search)));
        }
        if (query.Status is { } status)
            leads = leads.Where(l => l.Status == status);
        if (query.LeadSourceId is { } sourceId)
            leads = leads.Where(l => l.LeadSourceId == sourceId);
        if (query.CampaignId is { } campaignId)
            leads = leads.Where(l => l.CampaignId == campaignId);

        // The total counts every match before paging, so the client can work out the page count.
        var total = await leads.CountAsync(ct);
        // Page 3 with PageSize 20 skips 40 rows and takes 20. PageSize 0 returns no items but
        // still the total.
        var items = await leads.Skip((query.Page - 1) * query.PageSize).Take(query.PageSize).ToListAsync(ct);
        return new PagedResult<Lead>(items, query.Page, query.PageSize, total);
    }

    /// <summary>
    /// Compares the address lower-cased, as Apply stores it.
    /// </summary>
    public Task<bool> EmailExistsAsync(string email, int? excludeLeadId = null, CancellationToken ct = default)
    {
        var normalized = email.ToLowerInvariant();
        // When excludeLeadId is null, l.Id != null holds for every row, so any lead with the
        // address counts. Passing a lead's own id lets that lead keep its address.
        return Set.AnyAsync(l => l.Email == normalized && l.Id != excludeLeadId, ct);
    }

    public async Task<IReadOnlyList<Lead>> GetRecentAsync(int count, CancellationToken ct = default) =>
        await Details.Take(count).ToListAsync(ct);
}

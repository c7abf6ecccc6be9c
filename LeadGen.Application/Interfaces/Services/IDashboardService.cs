/*
 * Builds one dashboard summary record in a single call.
 */
using LeadGen.Application.DTOs.Dashboard;

namespace LeadGen.Application.Interfaces.Services;

public interface IDashboardService
{
    Task<DashboardDto> GetSummaryAsync(CancellationToken ct = default);
}

using LeadGen.Domain.Common;

namespace LeadGen.Domain.Entities;

/// <summary>
/// A user who signs in; active by default, so a newly created account can sign in.
/// </summary>
public sealed class User : BaseEntity
{
    public string Username { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string FullName { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public string PasswordHash { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
    public DateTime? LastLoginAt { get; set; }
}

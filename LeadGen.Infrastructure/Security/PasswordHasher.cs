using LeadGen.Application.Interfaces.Security;

namespace LeadGen.Infrastructure.Security;

/// <summary>
/// BCrypt password hashes, salted per password.
/// </summary>
public sealed class PasswordHasher : IPasswordHasher
{
    public string Hash(string password) => BCrypt.Net.BCrypt.HashPassword(password);

    public bool Verify(string password, string hash) => BCrypt.Net.BCrypt.Verify(password, hash);
}

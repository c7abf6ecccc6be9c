/*
 * Turns a plain password into a stored string and checks a password against that string.
 */
namespace LeadGen.Application.Interfaces.Security;

public interface IPasswordHasher
{
    string Hash(string password);

    bool Verify(string password, string hash);
}

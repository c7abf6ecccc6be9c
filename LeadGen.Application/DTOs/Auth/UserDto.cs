using System.ComponentModel.DataAnnotations;

namespace LeadGen.Application.DTOs.Auth;

/// <summary>Exposed user details — excludes password hash.</summary>
public sealed record UserDto(int Id, string Username, string FullName, string Email, string Role);

/// <summary>Sign-in input: the login is a username or an e-mail address.</summary>
public sealed record LoginDto([Required] string Login, [Required] string Password);

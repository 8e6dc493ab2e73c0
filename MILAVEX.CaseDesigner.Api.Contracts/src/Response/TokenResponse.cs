/*
 * Carries one token string, which is set only through the constructor and is read-only after that.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class TokenResponse
{
    public TokenResponse(string token) => Token = token;

    public string Token { get; }
}

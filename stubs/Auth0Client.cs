// Stand-in for Auth0.OidcClient's Auth0Client (not served by any registry here): no sign-in
// service is reached; it signs in the local user and hands out a fresh random token.
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using System;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Auth0.OidcClient
{
    public class Auth0ClientOptions
    {
        public string Domain { get; set; }
        public string ClientId { get; set; }
        public string Scope { get; set; }
    }

    public class Auth0Client
    {
        private readonly Auth0ClientOptions Options;

        public Auth0Client(Auth0ClientOptions options)
        {
            Options = options;
        }

        public Task<LoginResult> LoginAsync(object extraParameters = null)
        {
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, Environment.UserName) }, "local", ClaimTypes.Name, ClaimTypes.Role);
            return Task.FromResult<LoginResult>(new LocalLoginResult(new ClaimsPrincipal(identity), NewToken(), NewToken()));
        }

        public Task<RefreshTokenResult> RefreshTokenAsync(string refreshToken)
        {
            if (string.IsNullOrWhiteSpace(refreshToken))
                return Task.FromResult(new RefreshTokenResult { Error = "invalid_grant" });

            // Any non-blank refresh token succeeds here and is handed back unchanged with a new
            // access token and a fixed two-day lifetime, whereas the real client sends it to the
            // Auth0 token endpoint, which may refuse it.
            return Task.FromResult<RefreshTokenResult>(new LocalRefreshTokenResult(NewToken(), refreshToken));
        }

        private string NewToken()
        {
            return Options.ClientId + "." + Guid.NewGuid().ToString("N");
        }
    }

    // The package's result types only set their values internally; these overrides hand them out.
    internal class LocalLoginResult : LoginResult
    {
        private readonly ClaimsPrincipal user;
        private readonly string accessToken, refreshToken;
        private readonly DateTime expiration = DateTime.Now.AddDays(2);

        public LocalLoginResult(ClaimsPrincipal user, string accessToken, string refreshToken)
        {
            this.user = user;
            this.accessToken = accessToken;
            this.refreshToken = refreshToken;
        }

        public override ClaimsPrincipal User { get { return user; } }
        public override string AccessToken { get { return accessToken; } }
        public override string RefreshToken { get { return refreshToken; } }
        public override DateTime AccessTokenExpiration { get { return expiration; } }
    }

    internal class LocalRefreshTokenResult : RefreshTokenResult
    {
        private readonly string accessToken, refreshToken;

        public LocalRefreshTokenResult(string accessToken, string refreshToken)
        {
            this.accessToken = accessToken;
            this.refreshToken = refreshToken;
        }

        public override string AccessToken { get { return accessToken; } }
        public override string RefreshToken { get { return refreshToken; } }
        public override int ExpiresIn { get { return 2 * 24 * 3600; } }
    }
}

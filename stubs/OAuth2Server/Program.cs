// A stand-in for the OAuth2 authorization server that DravezaAuthorizeService calls, not the real
// sign-in service: it serves oauth2/token, oauth2/refreshToken and oauth2/user/me over HTTPS on
// localhost, with its client and port from appsettings.json and its users from users.json.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

namespace OAuth2Server;

public static class StandIn
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>
    /// Builds the server from its settings; a Port of 0 makes Kestrel pick a free one.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var settings = builder.Configuration;
        var certificate = TrustedLocalhostCertificate();
        builder.WebHost.ConfigureKestrel(kestrel =>
            kestrel.Listen(IPAddress.Loopback, settings.GetValue<int>("Port"), listen => listen.UseHttps(certificate)));
        var app = builder.Build();

        // Each authorization code maps to the profile that user/me returns for its tokens.
        var profiles = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, settings["UsersFile"]!)))!.AsObject();
        var accessTokens = new ConcurrentDictionary<string, JsonNode>();
        var refreshTokens = new ConcurrentDictionary<string, JsonNode>();

        // A refused request is a 200 reply with error and error_description.
        IResult Refuse(string error, string description) => Results.Json(new { error, error_description = description });

        async Task<IResult> Grant(HttpRequest request, string grantType, Func<IFormCollection, JsonNode?> findProfile)
        {
            var form = await request.ReadFormAsync();
            if (form["client_id"] != settings["ClientId"] || form["client_secret"] != settings["ClientSecret"])
                return Refuse("invalid_client", "Unknown client or wrong client secret.");
            if (form["grant_type"] != grantType)
                return Refuse("unsupported_grant_type", $"This path takes grant_type {grantType}.");
            var profile = findProfile(form);
            if (profile == null)
                return Refuse("invalid_grant", "The code or refresh token is not known.");

            var accessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            var refreshToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            accessTokens[accessToken] = profile;
            refreshTokens[refreshToken] = profile;
            return Results.Json(new { access_token = accessToken, expires_in = 3600, refresh_token = refreshToken, token_type = "bearer" });
        }

        app.MapPost("/oauth2/token", (HttpRequest request) => Grant(request, "authorization_code",
            form => profiles[form["code"].ToString()]));
        app.MapPost("/oauth2/refreshToken", (HttpRequest request) => Grant(request, "refresh_token",
            form => refreshTokens.TryRemove(form["refresh_token"].ToString(), out var profile) ? profile : null));
        app.MapGet("/oauth2/user/me", (HttpRequest request) =>
            accessTokens.TryGetValue(request.Headers.Authorization.ToString().Replace("Bearer ", ""), out var profile)
                ? Results.Content(profile.ToJsonString(), "application/json")
                : Results.Unauthorized());
        return app;
    }

    /// <summary>
    /// Makes a self-signed certificate for localhost and adds it to the current user's root store,
    /// which .NET's HttpClient trusts in this process and others. Each one gets a subject of its own,
    /// since chain building picks a root by subject and would find an older one first.
    /// </summary>
    private static X509Certificate2 TrustedLocalhostCertificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest($"CN=localhost, OU=OAuth2 stand-in {Guid.NewGuid():N}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
        }
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }
}

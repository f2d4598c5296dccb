// Example host: the MiniEmr modules, a sign-in stand-in and the npm libraries under /libs.
using System.Security.Claims;
using Melteria.MiniEmr;
using Melteria.MiniEmr.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.FileProviders;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.Modularity;

var builder = WebApplication.CreateBuilder(args);
// The login and access-denied redirects share one handler that only sets 403, so an anonymous or
// unpermitted request gets 403 instead of a redirect.
builder.Services.AddAuthentication("Cookies").AddCookie(options => options.Events.OnRedirectToAccessDenied = options.Events.OnRedirectToLogin =
    context => Task.FromResult(context.Response.StatusCode = 403));
// Modules register their services before Build; InitializeAsync runs their initialization,
// including database creation and seeding, once the provider exists.
var application = await builder.Services.AddApplicationAsync<ExampleModule>();
var app = builder.Build();
await application.InitializeAsync(app.Services);
app.UseStaticFiles();
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/libs"
});
app.UseAuthentication();
app.UseAuthorization();
app.MapRazorPages();
// Sign-in stand-in: a user of the Users setting, with its permissions as claims.
app.MapGet("/signin/{user}", async (string user, HttpContext context) =>
{
    // Users maps a user name to its permission list; an unknown name binds to null and gets 404.
    var permissions = app.Configuration.GetSection("Users:" + user).Get<string[]>();
    if (permissions == null) return Results.NotFound();
    // Each permission becomes a claim of the type the policy provider checks; the non-empty
    // authentication type marks the identity authenticated.
    var claims = permissions.Select(p => new Claim(PermissionPolicyProvider.ClaimType, p)).Append(new Claim(ClaimTypes.Name, user));
    await context.SignInAsync(new ClaimsPrincipal(new ClaimsIdentity(claims, "Cookies")));
    return Results.Redirect("/");
});
app.Run();

[DependsOn(typeof(MiniEmrWebModule), typeof(MiniEmrApplicationModule))]
public class ExampleModule : AbpModule;

public partial class Program;

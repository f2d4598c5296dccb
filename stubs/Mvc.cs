// Stands in for the parts of ABP's MVC UI, theme, bundling, features, permissions and virtual file
// system that are not served here: the members the module calls, each done on ASP.NET Core.
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;
using Volo.Abp.AspNetCore.Mvc.Localization;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.Modularity;
using Volo.Abp.UI.Navigation;
using Volo.Abp.VirtualFileSystem;

namespace Volo.Abp.AspNetCore.Mvc.UI.Theme.Shared
{
    public class AbpAspNetCoreMvcUiThemeSharedModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            var services = context.Services;
            var localization = services.ExecutePreConfiguredActions<AbpMvcDataAnnotationsLocalizationOptions>();
            services.AddLocalization().AddTransient<MenuManager>().AddAuthorization();
            services.AddSingleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>();
            Configure<AbpVirtualFileSystemOptions>(options => options.FileSets.AddEmbedded<AbpAspNetCoreMvcUiThemeSharedModule>());
            services.ExecutePreConfiguredActions(services.AddRazorPages().AddDataAnnotationsLocalization(options =>
                options.DataAnnotationLocalizerProvider = (type, factory) =>
                    factory.Create(localization.AssemblyResources.GetValueOrDefault(type.Assembly, type))));
        }

        // The virtual files are served from the web root.
        public override void OnApplicationInitialization(ApplicationInitializationContext context)
        {
            var environment = context.ServiceProvider.GetRequiredService<IWebHostEnvironment>();
            var fileSets = context.ServiceProvider.GetRequiredService<IOptions<AbpVirtualFileSystemOptions>>().Value.FileSets;
            environment.WebRootFileProvider = new CompositeFileProvider(fileSets.Prepend(environment.WebRootFileProvider));
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpMvcBuilderExtensions
    {
        public static IMvcBuilder AddApplicationPartIfNotExists(this IMvcBuilder mvcBuilder, Assembly assembly) =>
            mvcBuilder.PartManager.ApplicationParts.OfType<AssemblyPart>().Any(part => part.Assembly == assembly)
                ? mvcBuilder : mvcBuilder.AddApplicationPart(assembly);
    }
}

namespace Volo.Abp.AspNetCore.Mvc.Localization
{
    public class AbpMvcDataAnnotationsLocalizationOptions
    {
        public Dictionary<Assembly, Type> AssemblyResources { get; } = new();

        public void AddAssemblyResource(Type resourceType, params Assembly[] assemblies)
        {
            foreach (var assembly in assemblies) AssemblyResources[assembly] = resourceType;
        }
    }
}

namespace Volo.Abp.AspNetCore.Mvc.UI.RazorPages
{
    public abstract class AbpPageModel : Microsoft.AspNetCore.Mvc.RazorPages.PageModel
    {
        /// <summary>
        /// Only these two type properties exist here; ABP's AbpPageModel also offers services such
        /// as L and ObjectMapper.
        /// </summary>
        public Type LocalizationResourceType { get; protected set; }
        public Type ObjectMapperContext { get; protected set; }
    }
}

namespace Volo.Abp.Features
{
    // A feature is on when configuration sets Features:{name} to true.
    public static class FeatureChecker
    {
        public static bool IsEnabled(IServiceProvider services, string name) =>
            services.GetRequiredService<IConfiguration>().GetValue<bool>("Features:" + name);
    }

    public class RequiresFeatureAttribute(params string[] features) : Attribute, IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationFilterContext context)
        {
            // Every listed feature must be on here. ABP's RequiresFeatureAttribute defaults
            // RequiresAll to false, so there any one listed feature suffices.
            if (!features.All(name => FeatureChecker.IsEnabled(context.HttpContext.RequestServices, name)))
                context.Result = new StatusCodeResult(403);
        }
    }
}

namespace Volo.Abp.Authorization.Permissions
{
    // A policy name that is not otherwise defined is a permission, held through a claim of that name.
    public class PermissionPolicyProvider(IOptions<AuthorizationOptions> options) : DefaultAuthorizationPolicyProvider(options)
    {
        public const string ClaimType = "permission";

        /// <summary>
        /// ABP's provider builds a policy only for defined permissions and checks grants through
        /// its permission checker. Here any unknown name is accepted and checked only against the
        /// user's claims.
        /// </summary>
        public override async Task<AuthorizationPolicy> GetPolicyAsync(string policyName) =>
            await base.GetPolicyAsync(policyName) ?? new AuthorizationPolicyBuilder().RequireClaim(ClaimType, policyName).Build();
    }
}

namespace Volo.Abp.VirtualFileSystem
{
    public class AbpVirtualFileSystemOptions
    {
        public VirtualFileSetList FileSets { get; } = new();
    }

    public class VirtualFileSetList : List<IFileProvider>
    {
        public void AddEmbedded<T>() => Add(new ManifestEmbeddedFileProvider(typeof(T).Assembly));
    }
}

namespace Volo.Abp.AspNetCore.Mvc.UI.Bundling
{
    public class AbpBundlingOptions
    {
        public BundleConfigurationCollection ScriptBundles { get; } = new();
    }

    // Bundle name to its files, in the order they were added.
    public class BundleConfigurationCollection : Dictionary<string, List<string>>
    {
        public void Configure(string name, Action<List<string>> configure) =>
            configure(TryGetValue(name, out var files) ? files : this[name] = new());
    }

    public static class BundleConfigurationExtensions
    {
        public static void AddFiles(this List<string> bundle, params string[] files) => bundle.AddRange(files);
    }

    // Writes a script tag for src, or one for each file of the bundle called name, unbundled.
    [HtmlTargetElement("abp-script")]
    [HtmlTargetElement("abp-script-bundle")]
    public class AbpScriptTagHelper(IOptions<AbpBundlingOptions> options) : TagHelper
    {
        public string Src { get; set; }
        public string Name { get; set; }

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            output.TagName = null;
            foreach (var file in Src != null ? new List<string> { Src } : options.Value.ScriptBundles.GetValueOrDefault(Name) ?? [])
                output.Content.AppendHtml(new TagBuilder("script") { Attributes = { ["src"] = file } });
        }
    }
}

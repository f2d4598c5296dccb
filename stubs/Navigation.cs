// Stands in for ABP's navigation (Volo.Abp.UI.Navigation), not served here.
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Volo.Abp.Features;

namespace Volo.Abp.UI.Navigation;

public class AbpNavigationOptions
{
    public List<IMenuContributor> MenuContributors { get; } = new();
}

public interface IMenuContributor
{
    Task ConfigureMenuAsync(MenuConfigurationContext context);
}

public class MenuConfigurationContext(ApplicationMenu menu, IServiceProvider serviceProvider)
{
    public ApplicationMenu Menu { get; } = menu;

    public IStringLocalizer GetLocalizer<TResource>() => serviceProvider.GetRequiredService<IStringLocalizer<TResource>>();
}

public class ApplicationMenu(string name)
{
    public string Name { get; } = name;
    public List<ApplicationMenuItem> Items { get; } = new();

    public ApplicationMenu AddItem(ApplicationMenuItem item) { Items.Add(item); return this; }
}

public class ApplicationMenuItem(string name, string displayName, string url = null, string icon = null)
{
    public string Name { get; } = name;
    public string DisplayName { get; } = displayName;
    public string Url { get; } = url;
    public string Icon { get; } = icon;
    public List<ApplicationMenuItem> Items { get; } = new();
    public bool RequiresAuthentication { get; private set; }
    public string[] RequiredFeatures { get; private set; } = [];
    public string[] RequiredPermissions { get; private set; } = [];

    public ApplicationMenuItem AddItem(ApplicationMenuItem item) { Items.Add(item); return this; }

    public ApplicationMenuItem RequireAuthenticated() { RequiresAuthentication = true; return this; }

    public ApplicationMenuItem RequireFeatures(params string[] features) { RequiredFeatures = features; return this; }

    public ApplicationMenuItem RequirePermissions(params string[] permissions) { RequiredPermissions = permissions; return this; }
}

public class MenuManager(IOptions<AbpNavigationOptions> options, IServiceProvider serviceProvider, IAuthorizationService authorizationService)
{
    /// <summary>
    /// ABP's MenuManager.GetAsync takes only the menu name and finds the current user itself. Here
    /// the caller passes the user whose requirements are checked.
    /// </summary>
    public async Task<ApplicationMenu> GetAsync(string name, ClaimsPrincipal user)
    {
        var menu = new ApplicationMenu(name);
        foreach (var contributor in options.Value.MenuContributors)
            await contributor.ConfigureMenuAsync(new MenuConfigurationContext(menu, serviceProvider));
        await RemoveHiddenAsync(menu.Items, user);
        return menu;
    }

    // Drops items whose requirements fail, and items with no URL left with no child item.
    private async Task RemoveHiddenAsync(List<ApplicationMenuItem> items, ClaimsPrincipal user)
    {
        foreach (var item in items.ToList())
        {
            await RemoveHiddenAsync(item.Items, user);
            var shown = (!item.RequiresAuthentication || user.Identity?.IsAuthenticated == true)
                && item.RequiredFeatures.All(feature => FeatureChecker.IsEnabled(serviceProvider, feature))
                && (item.Url != null || item.Items.Count > 0);
            foreach (var permission in item.RequiredPermissions)
                shown = shown && (await authorizationService.AuthorizeAsync(user, permission)).Succeeded;
            if (!shown) items.Remove(item);
        }
    }
}

using Volo.Abp.AspNetCore.Mvc.UI.Theme.Shared;
using Volo.Abp.Modularity;

namespace Melteria.Shared.Web;

/// <summary>
/// The product's shared web module; the web modules of the product depend on it for the theme.
/// </summary>
[DependsOn(typeof(AbpAspNetCoreMvcUiThemeSharedModule))]
public class sharedWebModule : AbpModule
{
}

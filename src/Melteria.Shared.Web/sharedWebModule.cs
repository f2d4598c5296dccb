using Volo.Abp.AspNetCore.Mvc.UI.Theme.Shared;
using Volo.Abp.Modularity;

namespace Melteria.Shared.Web;

// The product's shared web module; the web modules of the product depend on it for the theme.
[DependsOn(typeof(AbpAspNetCoreMvcUiThemeSharedModule))]
public class sharedWebModule : AbpModule
{
}

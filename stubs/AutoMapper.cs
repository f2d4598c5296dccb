// Stands in for ABP's AutoMapper integration (Volo.Abp.AutoMapper), not served here. No page of the
// module maps objects, so no maps are made.
using Volo.Abp.Modularity;

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperModule : AbpModule;

    public class AbpAutoMapperOptions
    {
        public void AddMaps<TModule>(bool validate = false) { }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpAutoMapperServiceCollectionExtensions
    {
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services) => services;
    }
}

// Stands in for ABP's AutoMapper integration (Volo.Abp.AutoMapper), not served here. No page of the
// module maps objects and no mapper library is used: the options record whose maps were asked for.
using System.Reflection;
using Volo.Abp.Modularity;

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperModule : AbpModule
    {
    }

    public class AbpAutoMapperOptions
    {
        public Dictionary<Assembly, bool> MapAssemblies { get; } = new();

        public void AddMaps<TModule>(bool validate = false) => MapAssemblies[typeof(TModule).Assembly] = validate;
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpAutoMapperServiceCollectionExtensions
    {
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services) => services;
    }
}

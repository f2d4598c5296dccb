using Volo.Abp.Modularity;

namespace Melteria.MiniEmr;

public class MiniEmrApplicationContractsModule : AbpModule
{
}

/// <summary>
/// The outcome of a service call: a value when IsSuccess, else an error text.
/// </summary>
public record ServiceResult<T>(bool IsSuccess, T Value, string Error = null);

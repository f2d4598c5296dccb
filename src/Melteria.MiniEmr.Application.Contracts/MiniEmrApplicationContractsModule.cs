using Volo.Abp.Modularity;

namespace Melteria.MiniEmr;

public class MiniEmrApplicationContractsModule : AbpModule
{
}

// The outcome of a service call: a value when IsSuccess, else an error text.
public record ServiceResult<T>(bool IsSuccess, T Value, string Error = null);

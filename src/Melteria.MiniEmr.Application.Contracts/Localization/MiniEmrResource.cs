namespace Melteria.MiniEmr.Localization;

/// <summary>
/// Marks the module's texts, kept in MiniEmrResource.resx beside this file.
/// </summary>
public class MiniEmrResource
{
}

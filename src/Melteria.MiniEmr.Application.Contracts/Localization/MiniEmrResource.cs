namespace Melteria.MiniEmr.Localization;

// Marks the module's texts, kept in MiniEmrResource.resx beside this file.
public class MiniEmrResource
{
}

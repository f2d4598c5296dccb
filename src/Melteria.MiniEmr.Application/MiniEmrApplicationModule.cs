using Melteria.MiniEmr.LabAnswers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Modularity;

namespace Melteria.MiniEmr;

// Stores lab questions and answers in the SQLite database of connection string MiniEmr; the database is created, with the seed, at start.
[DependsOn(typeof(MiniEmrApplicationContractsModule))]
public class MiniEmrApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var connectionString = context.Services.GetConfiguration().GetConnectionString("MiniEmr");
        context.Services.AddDbContext<MiniEmrDbContext>(options => options.UseSqlite(connectionString));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        using var scope = context.ServiceProvider.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<MiniEmrDbContext>();
        if (dbContext.Database.EnsureCreated())
        {
            dbContext.LabQuestions.AddRange(LabQuestionSeed.Questions());
            dbContext.SaveChanges();
        }
    }
}

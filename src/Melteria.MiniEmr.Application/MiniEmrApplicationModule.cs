/*
 * Registers the EF Core context on SQLite with the MiniEmr connection string. At start it creates
 * the schema and seeds the questions. EnsureCreated returns true only when it created tables, so
 * seeding runs once per new database. An existing database keeps its rows and schema unchanged.
 */
using Melteria.MiniEmr.LabAnswers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Modularity;

namespace Melteria.MiniEmr;

// Lab questions and answers in SQLite; the database is created, with the seed, at start.
[DependsOn(typeof(MiniEmrApplicationContractsModule))]
public class MiniEmrApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var configuration = context.Services.GetConfiguration();
        context.Services.AddDbContext<MiniEmrDbContext>(options => options.UseSqlite(configuration.GetConnectionString("MiniEmr")));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        // The context is scoped, so it is resolved in a scope that is disposed with it after
        // seeding.
        using var scope = context.ServiceProvider.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<MiniEmrDbContext>();
        if (dbContext.Database.EnsureCreated())
        {
            dbContext.LabQuestions.AddRange(LabQuestionSeed.Questions());
            dbContext.SaveChanges();
        }
    }
}

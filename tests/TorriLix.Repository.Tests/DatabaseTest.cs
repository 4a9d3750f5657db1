using Microsoft.EntityFrameworkCore;
using TorriLix.Repository.Context;
using TorriLix.Repository.Controllers;

namespace TorriLix.Repository.Tests;

/// <summary>
/// Gives each test a new PostgreSQL database named after its class, and a new context for each
/// operation, joined to the LA classes as the program joins them. TORRILIX_TEST_DB overrides the
/// login.
/// </summary>
public abstract class DatabaseTest
{
    private readonly DbContextOptions _options;

    protected DatabaseTest()
    {
        var login = Environment.GetEnvironmentVariable("TORRILIX_TEST_DB")
            ?? "Host=localhost;Username=torrilix;Password=torrilix";
        _options = new DbContextOptionsBuilder()
            .UseNpgsql($"{login};Database=torrilix_{GetType().Name.ToLowerInvariant()};Pooling=false")
            .Options;
        using var context = new VelroRenContext(_options);
        context.Database.EnsureDeleted();
        context.Database.EnsureCreated();
    }

    protected T Use<T>(Func<VelroRenContext, T> operation)
    {
        using var context = new VelroRenContext(_options);
        return operation(context);
    }

    protected T Slips<T>(Func<WorkSlipLA, T> operation) =>
        Use(context => operation(new WorkSlipLA(context, new NotificationLA(context))));

    protected T Engines<T>(Func<RebuiltEngineLA, T> operation) =>
        Use(context => operation(new RebuiltEngineLA(context)));
}

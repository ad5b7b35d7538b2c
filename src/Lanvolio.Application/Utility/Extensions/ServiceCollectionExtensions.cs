/*
 * Registration helpers for startup, each returning the same collection so calls chain. They
 * register an Npgsql DbContext exposed through an interface, a per-request UserIdentity built from
 * claims, a singleton disk upload service, and a typed HttpClient for NotificationService.
 */
using Lanvolio.Utility.Services.Files;
using Lanvolio.Utility.Services.Notifications;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvolio.Utility.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// One scoped context serves both its own type and the interface the handlers ask for.
    /// </summary>
    public static IServiceCollection AddDb<TInterface, TContext>(this IServiceCollection services, IConfiguration configuration)
        where TInterface : class where TContext : DbContext, TInterface
    {
        services.AddDbContext<TContext>(options => options.UseNpgsql(configuration.GetConnectionString("DefaultConnection")));
        // GetRequiredService returns the context already created in this scope. A separate
        // implementation registration would give handlers a second context, whose tracked changes
        // the first never saves.
        services.AddScoped<TInterface>(provider => provider.GetRequiredService<TContext>());
        return services;
    }

    public static IServiceCollection AddUserIdentity(this IServiceCollection services)
    {
        services.AddHttpContextAccessor();
        // Built once per scope on first resolve. Outside a request HttpContext is null, and From
        // yields an identity with an empty UserId.
        services.AddScoped(provider => UserIdentity.From(provider.GetRequiredService<IHttpContextAccessor>().HttpContext?.User));
        return services;
    }

    public static IServiceCollection AddFileService(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddSingleton<IFileUploadService>(provider => new FileUploadService(
            Path.Combine(provider.GetRequiredService<IWebHostEnvironment>().ContentRootPath, configuration["FileUpload:Folder"])));
        return services;
    }

    public static IServiceCollection AddNotificationService(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddHttpClient<NotificationService>();
        return services;
    }
}

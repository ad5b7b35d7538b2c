/*
 * Registers the MediatR handlers and FluentValidation validators found in this assembly, and adds
 * the validation behavior to the request pipeline.
 */
using FluentValidation;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

namespace Lanvolio.Application
{
  public static class DependencyInjection
  {
    public static IServiceCollection AddApplication(this IServiceCollection services, IConfiguration configuration)
    {
      var assembly = Assembly.GetExecutingAssembly();

      // The open generic behavior is closed over each request and response type, so it wraps every
      // MediatR handler.
      services.AddMediatR(config => config.RegisterServicesFromAssembly(assembly)
        .AddOpenBehavior(typeof(ValidationBehavior<,>)));
      services.AddValidatorsFromAssembly(assembly);

      return services;
    }
  }
}

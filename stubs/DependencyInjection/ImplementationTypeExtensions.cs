// Stand-in for ABP's registration callbacks (OnRegistered), which only its Autofac integration
// runs: the modules find the classes they gather among the registered services instead.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Extensions.DependencyInjection;

public static class ImplementationTypeExtensions
{
    /// <summary>The distinct concrete classes registered so far that match the predicate.</summary>
    public static List<Type> GetImplementationTypes(this IServiceCollection services, Func<Type, bool> predicate) =>
        services.Where(s => !s.IsKeyedService && s.ImplementationType is { IsAbstract: false })
            .Select(s => s.ImplementationType!)
            .Where(predicate)
            .Distinct()
            .ToList();
}

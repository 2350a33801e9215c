/*
 * Gives tests R<T>, which resolves a required service from any service provider.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Zaltavan.School.Repositories;

internal static class RepositoryTestData
{
    public static T R<T>(this IServiceProvider sp) where T : notnull => sp.GetRequiredService<T>();
}

/*
 * Holds the app's service provider statically so code without constructor injection can resolve
 * services; Initialize must run before GetService.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace talreZa.Commerce.App.Services
{
    public static class ServiceHelper
    {
        public static IServiceProvider Services { get; private set; }

        public static void Initialize(IServiceProvider serviceProvider) => Services = serviceProvider;

        public static T GetService<T>() => Services.GetService<T>();
    }
}

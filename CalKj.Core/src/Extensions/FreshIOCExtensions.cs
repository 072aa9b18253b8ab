/*
 * Resolves a service from the static FreshIOC.Container, returning null instead of throwing when
 * resolution fails.
 */
using FreshMvvm;

namespace CalKj.Core.Extensions
{
    public static class FreshIOCExtensions
    {
        public static T TryResolve<T>(this IFreshIOC container) where T : class
        {
			try
			{
    			return FreshIOC.Container.Resolve<T>();
			}
			catch
			{
    			return default(T);
			}

        }
    }
}

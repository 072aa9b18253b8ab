using FreshMvvm;

namespace CalKj.Core.Extensions
{
    public static class FreshIOCExtensions
    {
        public static T TryResolve<T>(this IFreshIOC container) where T : class
        {
			T result = default(T);
			try
			{
    			result = FreshIOC.Container.Resolve<T>();
			}
			catch
			{
    			return default(T);
			}
			return result;

        }
    }
}

// Stand-in for FreshMvvm's IoC (FreshIOC.Container, IFreshIOC) over TinyIoC's root container.
using TinyIoC;

namespace FreshMvvm
{
    public interface IFreshIOC
    {
        /// <summary>
        /// Returns nothing here, unlike FreshMvvm's IFreshIOC, whose Register methods return
        /// registration options for chaining.
        /// </summary>
        void Register<RegisterType>(RegisterType instance) where RegisterType : class;
        void Register<RegisterType, RegisterImplementation>() where RegisterType : class where RegisterImplementation : class, RegisterType;
        ResolveType Resolve<ResolveType>() where ResolveType : class;
    }

    public static class FreshIOC
    {
        public static IFreshIOC Container { get; } = new FreshTinyIOC();
    }

    class FreshTinyIOC : IFreshIOC
    {
        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
            => TinyIoCContainer.Current.Register(instance);

        public void Register<RegisterType, RegisterImplementation>() where RegisterType : class where RegisterImplementation : class, RegisterType
            => TinyIoCContainer.Current.Register<RegisterType, RegisterImplementation>();

        public ResolveType Resolve<ResolveType>() where ResolveType : class
            => TinyIoCContainer.Current.Resolve<ResolveType>();
    }
}

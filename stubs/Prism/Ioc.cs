// Replacement for the Prism library's container API (Prism is not served here); the work is handed on to Unity.
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace Prism.Ioc
{
    public interface IContainerExtension
    {
        void Register<TFrom, TTo>() where TTo : TFrom;

        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        void RegisterInstance<T>(T instance);

        T Resolve<T>();

        /// <summary>
        /// Each (Type, object) pair overrides the constructor dependency of that type.
        /// </summary>
        T Resolve<T>(params (Type Type, object Instance)[] parameters);
    }

    public class UnityContainerExtension : IContainerExtension
    {
        private readonly IUnityContainer container = new UnityContainer();

        public UnityContainerExtension()
        {
            container.RegisterInstance<IContainerExtension>(this);
        }

        public void Register<TFrom, TTo>() where TTo : TFrom => container.RegisterType<TFrom, TTo>();

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom =>
            container.RegisterType<TFrom, TTo>(new ContainerControlledLifetimeManager());

        public void RegisterInstance<T>(T instance) => container.RegisterInstance(instance);

        public T Resolve<T>() => container.Resolve<T>();

        public T Resolve<T>(params (Type Type, object Instance)[] parameters) =>
            container.Resolve<T>(parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray());
    }
}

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
        public UnityContainerExtension() : this(new UnityContainer())
        {
        }

        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
            container.RegisterInstance<IContainerExtension>(this);
        }

        /// <summary>
        /// The Unity container itself; IUnityContainer resolves to it.
        /// </summary>
        public IUnityContainer Instance { get; }

        public void Register<TFrom, TTo>() where TTo : TFrom => Instance.RegisterType<TFrom, TTo>();

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom =>
            Instance.RegisterType<TFrom, TTo>(new ContainerControlledLifetimeManager());

        public void RegisterInstance<T>(T instance) => Instance.RegisterInstance(instance);

        public T Resolve<T>() => Instance.Resolve<T>();

        public T Resolve<T>(params (Type Type, object Instance)[] parameters) =>
            Instance.Resolve<T>(parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray());
    }
}

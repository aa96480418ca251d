// Stand-in for the outside DotNetFramework.Extension framework (not served by any registry):
// service singletons, business modules, their results and the log manager. Written from its callers.
using System;
using System.Collections.Generic;
using DotNetFramework.Extension.Events;
using DotNetFramework.Extension.MVCFramework.Services;

namespace DotNetFramework.Extension.MVCFramework
{
    /// <summary>
    /// One shared instance of a service, made on first use.
    /// </summary>
    public abstract class ServicesModule<T> where T : ServicesModule<T>, new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        public static T Instance => instance.Value;

        public virtual void Init(object arg)
        {
        }
    }

    /// <summary>
    /// The module manager, for callers that name no service type.
    /// </summary>
    public static class ServicesModule
    {
        public static ModuleManager Instance => ServicesModule<ModuleManager>.Instance;
    }

    /// <summary>
    /// A module that the manager creates, releases and reaches by its class name; its events are
    /// made on first use, so listeners can attach before the module raises them.
    /// </summary>
    public abstract class BusinessModule
    {
        private readonly Dictionary<string, FrameworkEvent<object>> events = new Dictionary<string, FrameworkEvent<object>>();

        public virtual void Create(object arg = null)
        {
        }

        public virtual void Release(object arg)
        {
        }

        public FrameworkEvent<object> Event(string name)
        {
            lock (events)
            {
                if (!events.TryGetValue(name, out var value))
                {
                    value = new FrameworkEvent<object>();
                    events.Add(name, value);
                }
                return value;
            }
        }
    }

    /// <summary>
    /// A module's answer: the result, or the exception that stood in its way.
    /// </summary>
    public class ModuleEventArgs<T>
    {
        public T Result { get; set; }

        public Exception Exception { get; set; }
    }

    public class KeyValueEntity<TKey, TValue>
    {
        public KeyValueEntity(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }

        public TValue Value { get; }
    }

    public interface ILogger
    {
        void Debug(string message);

        void Warn(string message);

        void Error(string message);
    }

    /// <summary>
    /// Writes through the logger given to Init; without one, messages are dropped.
    /// </summary>
    public class LogManager : ServicesModule<LogManager>
    {
        private ILogger logger;

        public override void Init(object arg)
        {
            base.Init(arg);
            logger = arg as ILogger;
        }

        public void Debug(string message) => logger?.Debug(message);

        public void Warn(string message) => logger?.Warn(message);

        public void Error(string message) => logger?.Error(message);
    }
}

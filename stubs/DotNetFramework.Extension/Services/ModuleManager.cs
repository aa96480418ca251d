// Stand-in for the outside DotNetFramework.Extension framework (not served by any registry):
// the module manager that joins the views to the modules. Written from its callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using DotNetFramework.Extension.Events;

namespace DotNetFramework.Extension.MVCFramework.Services
{
    /// <summary>
    /// Keeps the registered modules by class name, calls their public methods by name and hands out
    /// their events.
    /// </summary>
    public class ModuleManager : ServicesModule<ModuleManager>
    {
        private readonly Dictionary<string, BusinessModule> modules = new Dictionary<string, BusinessModule>();

        /// <summary>
        /// Registers the module under its class name and creates it.
        /// </summary>
        public void Register(BusinessModule module, object arg = null)
        {
            modules[module.GetType().Name] = module;
            module.Create(arg);
        }

        /// <summary>
        /// Releases every registered module and forgets them.
        /// </summary>
        public void Release(object arg = null)
        {
            foreach (var module in modules.Values)
            {
                module.Release(arg);
            }
            modules.Clear();
        }

        /// <summary>
        /// Calls the module's public method of that name whose parameters take the arguments, and
        /// returns its result; an exception of the method is thrown on as it is.
        /// </summary>
        public object HandleMessage(string moduleName, string methodName, params object[] args)
        {
            var module = modules[moduleName];
            foreach (var method in module.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.Name != methodName || !Accepts(method.GetParameters(), args))
                    continue;
                try
                {
                    return method.Invoke(module, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            throw new MissingMethodException(moduleName, methodName);
        }

        private static bool Accepts(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
                return false;
            for (int i = 0; i < args.Length; i++)
            {
                var type = parameters[i].ParameterType;
                if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i]))
                    return false;
            }
            return true;
        }

        public FrameworkEvent<object> Event(string moduleName, string eventName)
        {
            return modules[moduleName].Event(eventName);
        }
    }
}

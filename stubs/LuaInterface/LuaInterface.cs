// Stand-in for the LuaInterface build the program was written against, which can't be had.
// NLua, its successor, does the work; this layer adds only what the program calls that NLua
// lacks: Lua.RegisterType, and LuaException.Interpreter (the Lua instance an error belongs to).
using System;
using System.Reflection;
using NLua;
using NLua.Method;

namespace LuaInterface
{
    /// <summary>
    /// A Lua state whose errors are thrown as LuaException with this state as their Interpreter.
    /// </summary>
    public class Lua : NLua.Lua
    {
        /// <summary>
        /// Makes a .NET type usable from Lua under the name (static members, constructors,
        /// enum values, events). Lua functions handed to an event of a registered (sender, args)
        /// delegate type report their errors as LuaException too.
        /// </summary>
        public void RegisterType(string name, Type type)
        {
            DoString("luanet.load_assembly('" + type.Assembly.FullName + "') " + name + " = luanet.import_type('" + type.FullName + "')", "RegisterType");

            MethodInfo invoke = typeof(Delegate).IsAssignableFrom(type) ? type.GetMethod("Invoke") : null;
            if (invoke != null && invoke.ReturnType == typeof(void)
                && invoke.GetParameters().Length == 2 && invoke.GetParameters()[0].ParameterType == typeof(object))
            {
                RegisterLuaDelegateType(type, typeof(LuaEventDelegate<>).MakeGenericType(invoke.GetParameters()[1].ParameterType));
            }
        }

        public new object[] DoString(string chunk, string chunkName = "chunk")
        {
            try
            {
                return base.DoString(chunk, chunkName);
            }
            catch (NLua.Exceptions.LuaException error)
            {
                throw new LuaException(error, this);
            }
        }

        public new object[] DoFile(string fileName)
        {
            try
            {
                return base.DoFile(fileName);
            }
            catch (NLua.Exceptions.LuaException error)
            {
                throw new LuaException(error, this);
            }
        }
    }

    /// <summary>
    /// An error of a Lua script, with the Lua state it happened in when that is known.
    /// </summary>
    public class LuaException : NLua.Exceptions.LuaException
    {
        public LuaException(string message)
            : base(message)
        {
        }

        public LuaException(Exception error, Lua interpreter)
            : base(error.Message, error)
        {
            Interpreter = interpreter;
        }

        public Lua Interpreter { get; private set; }
    }

    /// <summary>
    /// Calls a Lua function as the handler of a (sender, args) event.
    /// </summary>
    public class LuaEventDelegate<TArgs> : LuaDelegate
    {
        private static readonly MethodInfo tryGetLua = typeof(LuaBase).GetMethod("TryGet", BindingFlags.Instance | BindingFlags.NonPublic);

        public void CallFunction(object sender, TArgs args)
        {
            object[] arguments = { sender, args };
            try
            {
                CallFunction(arguments, arguments, new int[0]);
            }
            catch (NLua.Exceptions.LuaException error)
            {
                object[] state = { null };
                tryGetLua.Invoke(Function, state);
                throw new LuaException(error, state[0] as Lua);
            }
        }
    }
}

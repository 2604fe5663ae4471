// Stand-in for uLua's LuaInterface (LuaState, LuaFunction, LuaRegistrationHelper, [LuaGlobal]): an adapter over NLua (Lua 5.4).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using KeraLua;

namespace LuaInterface
{
	/// <summary>The shape of a function bound with <see cref="LuaState.BindCall"/>: param holds the
	/// arguments, converted to the method's parameter types, with a slot for every out parameter.</summary>
	public delegate object LuaBindFunction(ref object[] param);

	public class LuaState
	{
		/// <summary>Reads a script by name ("config/main.lua"); DoFile and require go through it.
		/// Unset, scripts are read from files.</summary>
		public static Func<string, byte[]> Loader;

		readonly NLua.Lua lua = new NLua.Lua();
		readonly List<KeraLua.LuaFunction> keep = new List<KeraLua.LuaFunction>();
		readonly int errorRef;

		public LuaState()
		{
			lua.State.Encoding = Encoding.UTF8;
			// A C# function never raises a Lua error itself (a longjmp across .NET frames breaks the
			// runtime): it returns the error marker and the message, and its Lua wrapper raises it.
			lua.DoString(@"local err = {}
				local function check(first, ...)
					if first == err then error((...), 2) end
					return first, ...
				end
				__cs_error = err
				function __cs_wrap(f) return function(...) return check(f(...)) end end", "init");
			lua.State.GetGlobal("__cs_error");
			errorRef = lua.State.Ref(LuaRegistry.Index);
			// require "a.b" finds script "a/b.lua" through the loader, before Lua's own searchers.
			Bind("__loadscript", new[] { typeof(string) }, null, true, (ref object[] a) => Read((string)a[0]));
			lua.DoString(@"table.insert(package.searchers, 2, function(name)
				local path = (name:gsub('%.', '/')) .. '.lua'
				local src = __loadscript(path)
				if src then return assert(load(src, '@' .. path)), name end
				return ""\n\tno game script '"" .. path .. ""'""
			end)", "init");
			// os.getenv reads the settings as .NET holds them, so one set in-process (a test's server port) reaches the scripts.
			Bind("os_getenv", new[] { typeof(string) }, null, true, (ref object[] a) => Environment.GetEnvironmentVariable((string)a[0]));
			lua.DoString("os.getenv, os_getenv = os_getenv, nil", "init");
		}

		static byte[] Read(string name)
		{
			byte[] b = Loader != null ? Loader(name) : File.Exists(name) ? File.ReadAllBytes(name) : null;
			if (b != null && b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
				b = b[3..];
			return b;
		}

		public object[] DoFile(string name)
		{
			byte[] b = Read(name);
			if (b == null)
				throw new FileNotFoundException("cannot open lua file " + name, name);
			return LuaFunction.Numbers(lua.DoString(b, "@" + name));
		}

		public object[] DoString(string code)
		{
			return LuaFunction.Numbers(lua.DoString(code, "chunk"));
		}

		/// <summary>The global function of that name, or null when there is none.</summary>
		public LuaFunction GetFunction(string name)
		{
			NLua.LuaFunction f = lua[name] as NLua.LuaFunction;
			return f == null ? null : new LuaFunction(f);
		}

		/// <summary>Binds fn as the Lua global named after the method: Lua's arguments are converted to the
		/// method's parameter types, and fn's result (unless the method is void) and then the out slots
		/// of param come back to Lua.</summary>
		public void BindCall(MethodInfo method, LuaBindFunction fn)
		{
			Bind(method.Name, method, fn);
		}

		internal void Bind(string name, MethodInfo m, LuaBindFunction call)
		{
			ParameterInfo[] ps = m.GetParameters();
			Type[] types = Array.ConvertAll(ps, p => p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType);
			Bind(name, types, ps, m.ReturnType != typeof(void), call);
		}

		void Bind(string name, Type[] types, ParameterInfo[] ps, bool hasResult, LuaBindFunction call)
		{
			KeraLua.LuaFunction f = L =>
			{
				var s = KeraLua.Lua.FromIntPtr(L);
				string error;
				try
				{
					int top = s.GetTop();
					var args = new object[types.Length];
					for (int i = 0; i < types.Length; i++)
					{
						if (ps != null && ps[i].IsOut) continue;
						args[i] = i >= top && ps != null && ps[i].HasDefaultValue ? ps[i].DefaultValue : Arg(s, i + 1, types[i]);
					}
					object r = call(ref args);
					int n = 0;
					if (hasResult) { Push(s, r); n++; }
					for (int i = 0; ps != null && i < ps.Length; i++)
						if (ps[i].IsOut) { Push(s, args[i]); n++; }
					return n;
				}
				catch (Exception e)
				{
					while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
					error = name + ": " + e.Message;
				}
				s.RawGetInteger(LuaRegistry.Index, errorRef);
				s.PushString(error);
				return 2;
			};
			keep.Add(f);
			lua.State.GetGlobal("__cs_wrap");
			lua.State.PushCFunction(f);
			lua.State.Call(1, 1);
			lua.State.SetGlobal(name);
		}

		object Arg(KeraLua.Lua s, int i, Type t)
		{
			if (t == typeof(bool)) return s.ToBoolean(i);
			if (s.IsNoneOrNil(i)) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return s.ToString(i, false);
			if (t == typeof(LuaFunction))
			{
				if (!s.IsFunction(i)) throw new ArgumentException("argument " + i + " is not a function");
				s.PushCopy(i);
				return new LuaFunction(new NLua.LuaFunction(s.Ref(LuaRegistry.Index), lua));
			}
			if (t.IsPrimitive)
			{
				if (!s.IsNumber(i)) throw new ArgumentException("argument " + i + " is not a number");
				double d = s.ToNumber(i);
				// uLua's numbers were doubles: an integer parameter takes the truncated value.
				return t == typeof(float) || t == typeof(double) ? Convert.ChangeType(d, t) : Convert.ChangeType(Math.Truncate(d), t);
			}
			s.PushCopy(i);
			return lua.Pop();
		}

		void Push(KeraLua.Lua s, object o)
		{
			switch (o)
			{
				case null: s.PushNil(); break;
				case bool b: s.PushBoolean(b); break;
				case string str: s.PushString(str); break;
				case byte[] buf: s.PushBuffer(buf); break;
				case int or long or short or byte or uint: s.PushInteger(Convert.ToInt64(o)); break;
				case float or double: s.PushNumber(Convert.ToDouble(o)); break;
				case LuaFunction lf: lua.Push(lf.fn); break;
				default: lua.Push(o); break;
			}
		}
	}

	public class LuaFunction : IDisposable
	{
		internal readonly NLua.LuaFunction fn;

		internal LuaFunction(NLua.LuaFunction fn) { this.fn = fn; }

		/// <summary>Calls the Lua function; its results come back with numbers as double, as uLua gave them.</summary>
		public object[] Call(params object[] args)
		{
			return Numbers(fn.Call(args ?? new object[0]));
		}

		internal static object[] Numbers(object[] r)
		{
			if (r != null)
				for (int i = 0; i < r.Length; i++)
					if (r[i] is long l) r[i] = (double)l;
			return r;
		}

		public void Dispose() { fn.Dispose(); }
	}

	/// <summary>Marks a static method that TaggedStaticMethods makes a Lua global.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class LuaGlobalAttribute : Attribute
	{
		/// <summary>The Lua name, when it is not the method's own.</summary>
		public string Name { get; set; }
	}

	public static class LuaRegistrationHelper
	{
		/// <summary>Makes each public static [LuaGlobal] method of type a Lua global; out parameters come
		/// back to Lua as extra results.</summary>
		public static void TaggedStaticMethods(LuaState lua, Type type)
		{
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				var a = (LuaGlobalAttribute)Attribute.GetCustomAttribute(m, typeof(LuaGlobalAttribute));
				if (a != null)
					lua.Bind(a.Name ?? m.Name, m, (ref object[] args) => m.Invoke(null, args));
			}
		}
	}
}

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

		public LuaState()
		{
			lua.State.Encoding = Encoding.UTF8;
			// require "a.b" finds script "a/b.lua" through the loader, before Lua's own searchers.
			Bind("__loadscript", new[] { typeof(string) }, a => Read((string)a[0]), true, null);
			lua.DoString(@"table.insert(package.searchers, 2, function(name)
				local path = (name:gsub('%.', '/')) .. '.lua'
				local src = __loadscript(path)
				if src then return assert(load(src, '@' .. path)), name end
				return ""\n\tno game script '"" .. path .. ""'""
			end)", "init");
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
			Bind(method.Name, method, a => fn(ref a));
		}

		internal void Bind(string name, MethodInfo m, Func<object[], object> call)
		{
			ParameterInfo[] ps = m.GetParameters();
			var types = new Type[ps.Length];
			var outs = new List<int>();
			for (int i = 0; i < ps.Length; i++)
			{
				types[i] = ps[i].ParameterType.IsByRef ? ps[i].ParameterType.GetElementType() : ps[i].ParameterType;
				if (ps[i].IsOut) outs.Add(i);
			}
			Bind(name, types, call, m.ReturnType != typeof(void), outs, ps);
		}

		void Bind(string name, Type[] types, Func<object[], object> call, bool hasResult, List<int> outs, ParameterInfo[] ps = null)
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
						if (outs != null && outs.Contains(i)) continue;
						if (i >= top && ps != null && ps[i].HasDefaultValue) args[i] = ps[i].DefaultValue;
						else args[i] = Arg(s, i + 1, types[i]);
					}
					object r = call(args);
					int n = 0;
					if (hasResult) { Push(s, r); n++; }
					if (outs != null)
						foreach (int i in outs) { Push(s, args[i]); n++; }
					return n;
				}
				catch (Exception e)
				{
					while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
					error = name + ": " + e.Message;
				}
				s.PushString(error);
				return s.Error();
			};
			keep.Add(f);
			lua.State.PushCFunction(f);
			lua.State.SetGlobal(name);
		}

		object Arg(KeraLua.Lua s, int i, Type t)
		{
			if (t == typeof(bool)) return s.ToBoolean(i);
			if (s.IsNil(i)) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return s.ToString(i, false);
			if (t == typeof(LuaFunction) || t == typeof(NLua.LuaFunction))
			{
				if (!s.IsFunction(i)) throw new ArgumentException("argument " + i + " is not a function");
				s.PushCopy(i);
				var nf = new NLua.LuaFunction(s.Ref(LuaRegistry.Index), lua);
				return t == typeof(LuaFunction) ? new LuaFunction(nf) : nf;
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
			if (args != null)
				for (int i = 0; i < args.Length; i++)
					if (args[i] is LuaFunction f) args[i] = f.fn;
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
					lua.Bind(a.Name ?? m.Name, m, args => m.Invoke(null, args));
			}
		}
	}
}

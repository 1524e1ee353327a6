// Stand-in for the Boo runtime (Boo.Lang), which no registry serves: the members the scripts call.
using System;

namespace Boo.Lang
{
	/// <summary>Something that can be called with a list of arguments.</summary>
	public interface ICallable
	{
		object Call(object[] args);
	}

	public static class Builtins
	{
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>Converts a value to the type: as it is when it already is one, else through IConvertible.</summary>
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			return Convert.ChangeType(value, toType);
		}
	}
}

// Stand-in for the script runtime's helpers (Boo.Lang.Runtime) that the decompiled scripts call.
using System;
using System.Globalization;

namespace Boo.Lang
{
	/// <summary>Anchor so that the namespace the scripts import exists.</summary>
	internal static class NamespaceAnchor { }
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>The script '+' on values of any type: concatenation of their text.</summary>
		public static string op_Addition(object lhs, object rhs)
		{
			return Text(lhs) + Text(rhs);
		}

		/// <summary>The script '==': numbers by value whatever their boxed type, strings by text, else Equals.</summary>
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs == rhs) return true;
			if (lhs == null || rhs == null) return false;
			if (IsNumber(lhs) && IsNumber(rhs))
				return Convert.ToDouble(lhs, CultureInfo.InvariantCulture) == Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
			return lhs.Equals(rhs);
		}

		static bool IsNumber(object o)
		{
			return o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint
				|| o is long || o is ulong || o is float || o is double || o is decimal;
		}

		static string Text(object o)
		{
			return o == null ? string.Empty : Convert.ToString(o, CultureInfo.InvariantCulture);
		}
	}
}

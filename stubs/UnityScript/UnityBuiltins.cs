// Stand-in for the script runtime's built-in functions (UnityScript.Lang) that the decompiled scripts call.
namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		/// <summary>The integer a string starts with (after leading blanks, with an optional sign); 0 when there is none.</summary>
		public static int parseInt(string value)
		{
			if (value == null) return 0;
			int i = 0;
			while (i < value.Length && char.IsWhiteSpace(value[i])) i++;
			bool negative = false;
			if (i < value.Length && (value[i] == '-' || value[i] == '+')) { negative = value[i] == '-'; i++; }
			long result = 0;
			while (i < value.Length && value[i] >= '0' && value[i] <= '9' && result < int.MaxValue)
				result = result * 10 + (value[i++] - '0');
			if (result > int.MaxValue) result = int.MaxValue;
			return (int)(negative ? -result : result);
		}
	}
}

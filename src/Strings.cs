public class Strings
{
	/// <summary>
	/// Align text to lines with max length of count characters.
	/// Line cannot be more width then count.
	/// </summary>
	/// <returns>
	/// Aligned text.
	/// </returns>
	/// <param name='text'>
	/// Text. It can be null.
	/// </param>
	/// <param name='count'>
	/// Count of characters per line.
	/// </param>
	/// <param name='lines'>
	/// Lines count in text. If text is null lines is zero.
	/// </param>
	public static string AlignText(string text, int count, out int lines)
	{
		if (text == null)
		{
			lines = 0;
			return null;
		}

		int length = text.Length;
		string result = string.Empty;
		lines = 0;
		int end;
		// Each line takes at most count characters. It breaks at the first newline, otherwise at
		// the last space in the window, and drops that character. "ab cd ef" with count 5 gives
		// "ab\ncd ef" and 2 lines.
		for(int begin = 0; begin < length; begin = end)
		{
			// count must be at least 1, or begin never advances.
			int right = begin + count < length ? begin + count : length;
			int newBegin = right;
			end = right;
			// The final stretch is taken whole. A word with no space in the window is cut at count
			// characters.
			if (right != length)
				for(int position = begin; position < right; position++)
				{
					if (text[position] == '\n')
					{
						newBegin = position;
						end = position + 1;
						break;
					}

					if (text[position] == ' ')
					{
						newBegin = position;
						end = position + 1;
					}
				}

			if (begin != 0)
				result += "\n";
			result += text.Substring(begin, newBegin - begin);

			lines++;
		}

		return result;
	}
}

/*
 * Swaps each listed character for its partner at the same position in the replacement table, so
 * text uses only the 7-bit set the game's fonts map these letters to.
 */
using System;
using System.Linq;

namespace DoP.Helpers
{
    	public class StringUtils
	{
		static char[] 		latinCharacters = {'[', '{', ']', '}', '|', '\\', 'š', 'č', 'ć', 'ž', 'đ', 'Š', 'Č', 'Ć', 'Ž', 'Đ'};
		static char[] 		replaceCharacters = {'_', '_', '_', '_', '_', '_', '{', '|', '}', '~', 'd', '[', '\\', ']', '^', 'D'};

		// Remove the latin extended charcters (7-bit) from the string
		public static String ConvertToLatin( String input )
		{
			String output = input;

			// Order matters: brackets, braces, bar and backslash become '_' first, and only then
			// do the accented letters take those codes. So "[š" becomes "_{", and the brace coming
			// from š is not turned into '_'.
			for( int i = 0 ; i < latinCharacters.Length ; i ++ )
			{
				output = output.Replace( latinCharacters [i], replaceCharacters [i] );
			}

			return output;
		}
	}
}

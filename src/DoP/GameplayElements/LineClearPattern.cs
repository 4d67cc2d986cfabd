/*
 * Static lookup from a line-clear signature in 0..15 to its display data, and from a combo count
 * in 1..12 to an uppercase combo name, both built once in the static constructor.
 */
using System;

namespace DoP.GameplayElements
{
	public class LineClearPattern
	{
		public int LinesCleared;
		public float CountHeight;
		public float DescriptionHeight;
		public string Description;
		public string DescriptionUppercase;

		private static LineClearPattern[] patterns;
		private static string[] comboNames;

		protected LineClearPattern()
		{
		}

		static LineClearPattern()
		{
			// Only index 0 and the odd indices get patterns, so PatternForSignature returns null
			// for 2, 4, … 14 and throws outside 0..15.
			patterns = new LineClearPattern[16];
			comboNames = new string[13];
			//Because of the range of signatures we'll encounter
			//And because we're in static initialization, might as well do
			//the faster thing
			for (int i = 0; i < 16; ++i) {
				patterns [i] = null;
			}

			//Initialize the base patterns
			patterns [0] = new LineClearPattern();
			patterns [1] = new LineClearPattern();
			patterns [3] = new LineClearPattern();
			patterns [5] = new LineClearPattern();
			patterns [7] = new LineClearPattern();
			patterns [9] = new LineClearPattern();
			patterns [11] = new LineClearPattern();
			patterns [13] = new LineClearPattern();
			patterns [15] = new LineClearPattern();

			//Calculate lines cleared for those patterns
			patterns [0].LinesCleared = 0;
			patterns [1].LinesCleared = 1;
			patterns [3].LinesCleared = 2;
			patterns [5].LinesCleared = 2;
			patterns [7].LinesCleared = 3;
			patterns [9].LinesCleared = 2;
			patterns [11].LinesCleared = 3;
			patterns [13].LinesCleared = 3;
			patterns [15].LinesCleared = 4;

			patterns [1].CountHeight = .5f;
			patterns [3].CountHeight = 1.0f;
			patterns [5].CountHeight = 2.0f;
			patterns [7].CountHeight = 2.0f;
			patterns [9].CountHeight = 2.0f;
			patterns [11].CountHeight = 2.5f;
			patterns [13].CountHeight = 3.0f;
			patterns [15].CountHeight = 2.5f;

			patterns [1].DescriptionHeight = -.5f;
			patterns [3].DescriptionHeight = 0.0f;
			patterns [5].DescriptionHeight = +.5f;
			patterns [7].DescriptionHeight = +.5f;
			patterns [9].DescriptionHeight = +.5f;
			patterns [11].DescriptionHeight = +.5f;
			patterns [13].DescriptionHeight = +.5f;
			patterns [15].DescriptionHeight = 1.0f;

			patterns [1].Description = "Dreamy!";
			patterns [3].Description = "Awesome!";
			patterns [5].Description = "Twin Laser!";
			patterns [7].Description = "Phantasmagorical!";
			patterns [9].Description = "Double Rainbow!";
			patterns [11].Description = "Magical!";
			patterns [13].Description = "Wonderful!";
			patterns [15].Description = "Beyond Dreams!";

			// Pattern 0 has no Description, so its DescriptionUppercase stays null.
			for (int i = 0; i < 16; ++i) {
				if (patterns [i] != null && patterns [i].Description != null) {
					patterns [i].DescriptionUppercase = patterns [i].Description.ToUpper();
				}	
			}

			// Index 0 stays null, and after the loop below only the uppercase form remains, so
			// NameForCombo(2) returns DOUBLE.
			comboNames [1] = "Single";
			comboNames [2] = "Double";
			comboNames [3] = "Triple";
			comboNames [4] = "Quadruple";
			comboNames [5] = "Quintuple";
			comboNames [6] = "Sextuple";
			comboNames [7] = "Septuple";
			comboNames [8] = "Octuple";
			comboNames [9] = "Nonuple";
			comboNames [10] = "Decuple";
			comboNames [11] = "Undecuple";
			comboNames [12] = "Duodecuple";

			for (int i = 1; i < 13; ++i) {
				comboNames [i] = comboNames [i].ToUpper();
			}
		}

		public static LineClearPattern PatternForSignature(int signature)
		{
			return patterns [signature];
		}

		/// <summary>
		/// Valid for 1..12; 0 returns null and any larger value throws.
		/// </summary>
		public static string NameForCombo(int combo)
		{
			return comboNames [combo];
		}
	}
}

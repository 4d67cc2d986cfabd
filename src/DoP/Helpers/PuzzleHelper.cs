using System;
using Microsoft.Xna.Framework;
using Artificial.Mirage;
using System.Collections.Generic;
using Artificial.Everywhere;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DoP.ProgressTracking;

namespace DoP.Helpers
{
    public class PuzzleHelper
    {
        /// <summary>
        /// Maps each pack name to the global indexes of its puzzles, in file order; the int pack
        /// index used elsewhere is resolved through packNames.
        /// </summary>
        private static Dictionary<string, List<int>> packs;
        /// <summary>
        /// Pack names in file order, so a pack's position here is its int pack index.
        /// </summary>
        private static List<string> packNames;
        /// <summary>
        /// names, files and blocks are parallel lists: position i in each belongs to the same
        /// puzzle, and that position is the puzzle's global index.
        /// </summary>
        private static List<string> names;
        private static List<string> files;
        private static List<string> blocks;

        static PuzzleHelper ()
        {
            // Runs once, before the first member is used, so every static method can rely on the
            // lists being filled.
            String puzzlesJson = "Content/Puzzles/puzzles.json";
			String text;
			using (StreamReader reader = new StreamReader(Microsoft.Xna.Framework.TitleContainer.OpenStream(puzzlesJson))) { text = reader.ReadToEnd(); }
			JArray json = (JArray) JsonConvert.DeserializeObject(text);

			names = new List<string>();
			files = new List<string>();
			blocks = new List<string>();

			packNames = new List<string>();
			packs = new Dictionary<string, List<int>>();

			// Global indexes run on across packs: a first pack of 3 puzzles and a second of 2 give
			// [0,1,2] and [3,4].
			foreach (JObject jsonPack in json)
			{
				String packName = jsonPack["name"].Value<String>();
				JArray jsonPacks = (JArray)jsonPack["puzzles"];

				List<int> packList = new List<int>();

				packNames.Add (packName);
				foreach (JObject jsonPuzzle in jsonPacks)
				{
					names.Add(jsonPuzzle["name"].Value<String>());
					files.Add(jsonPuzzle["file"].Value<String>());
					blocks.Add(jsonPuzzle["blocks"].Value<String>());
					// The new puzzle's global index is the last position just added to names.
					packList.Add (names.Count - 1);
				}

				// A repeated pack name makes Dictionary.Add throw inside the static constructor,
				// so the whole class becomes unusable.
				packs.Add(packName, packList);
			}

            // Called on every load, so saved progress is brought in line with the three-pending
            // rule before any caller reads it.
            UnlockFirst3PuzzlesForEachPack();
        }

        // We must make sure that the first 3 puzzles of each pack are unlocked
        public static void UnlockFirst3PuzzlesForEachPack ()
        {
            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;
            int i = 0;
            // For each pack
            foreach (var aPack in packs) 
            {
                var aPackIndexes = aPack.Value;

                // Empty packs are skipped, but i still advances at the bottom so later packs keep
                // their positions.
                if (aPackIndexes.Count > 0) {


                    // First init the "secretly" unlocked ID
                    int lastSecretlyUnlocked = aPackIndexes [0];
                    int lastVisiblyUnlocked = 0;

                    // Finds the global index of the last puzzle in the pack with any non-zero
                    // general score; it stays 0 if none is found.
                    for (int j = 0; j < aPackIndexes.Count; j++) 
                    {
                        int currentIndex = aPackIndexes [j];
                        string currentSaveKey = "PUZZLE_" + files [currentIndex] + "_STATUS";
                        int currentGeneralScore = tracker.GeneralScoreForKey (currentSaveKey);
                        if (currentGeneralScore != 0) 
                        {
                            lastVisiblyUnlocked = currentIndex;
                        }

                    }

                    // Unlocks every global index from the pack's first puzzle up to, but not
                    // including, the last unlocked one, filling gaps. For pack [3,4,5,6] with only
                    // 3 and 6 unlocked, j runs 3, 4, 5. If nothing is unlocked the range is empty.
                    for (int j = lastSecretlyUnlocked; j < lastVisiblyUnlocked; j++) 
                    {
                        string currentSaveKey = "PUZZLE_" + files [j] + "_STATUS";
                        tracker.SaveGeneralScoreForKey (1, currentSaveKey); // 1 for unlocked
                    }

                    // Is there at least 3 unlocked?
                    if (NumberOfPendingPuzzlesForPack (i) < 3) {

                        // Count how many visibly unlocked we have, and "naturally" unlock
                        // the lasts if needed
                        int j = 0;
                        foreach (int currentIndex in aPackIndexes) {

                            string currentSaveKey = "PUZZLE_" + files [currentIndex] + "_STATUS";
                            int currentGeneralScore = tracker.GeneralScoreForKey (currentSaveKey);
                            // Completed puzzles, with a non-zero user score, fall into neither
                            // branch and do not count toward the three.
                            int currentUserScore = tracker.UserScoreForKey (currentSaveKey);


                            // Is unlocked and not completed: current + 1, continue
                            if (currentGeneralScore >= 1 && currentUserScore == 0) {
                                j++;
                            }
                            // Not unlocked AND not completed: we must unlock the puzzle using the edge
                            else if (currentGeneralScore == 0 && currentUserScore == 0) {
                                tracker.SaveGeneralScoreForKey (1, currentSaveKey); // 1 for unlocked
                                j++;
                            }

                            // If have 3 puzzles unlocked = it's enough
                            if (j >= 3) {
                                break;
                            }
                        }
                    }


                }

                // Advances even for empty packs, keeping i aligned with pack positions.
                i++;
            }
        }
        public static int PackCount()
        { return packs.Count; }

        public static string NameForPack(int index)
        { return packNames[index]; }

        public static List<int> IndexesForPack(int index)
        { return packs[packNames[index]]; }

        public static List<string> AllPuzzles()
        { return names; }
        public static List<string> AllPuzzleIds()
        { return files; }

        /// <summary>
        /// Subtracts each pack's size from the index until it goes negative. With sizes 3 and 2,
        /// index 3 gives 3-3=0 (not below zero, p=1), then 0-2=-2, so pack 1. An index past the
        /// last puzzle returns the pack count.
        /// </summary>
        public static int PackForPuzzleIndex(int index)
        {
            int p = 0;
            int rest = index;
            foreach (var pack in packs)
            {
                var list = pack.Value;
                rest -= list.Count;
                if (rest < 0) { break; }
                p++;
            }

            return p;
        }

        public static string NameForPuzzleIndex(int index)
        { return names[index]; }

        public static string ImageFileForPuzzleIndex(int index)
        { return files[index]; }

        public static string BlocksForPuzzleIndex(int index)
        { return blocks[index]; }

        /// <summary>
        /// The file entry must be numeric; otherwise int.Parse throws.
        /// </summary>
        public static int IdForPuzzleIndex(int index)
        { return int.Parse(files[index]); }

        /// <summary>
        /// Matches against the decimal text of the id, returning -1 when no file has that name.
        /// </summary>
        public static int IndexForPuzzleId(int id)
        { return files.IndexOf("" + id); }

        public static void UnlockAllPuzzles()
        {
            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;
            for (int i = 0; i < names.Count; i++ )
            {
                String saveKey = "PUZZLE_" + files[i] + "_STATUS";
                int storedAccomplish = tracker.GeneralScoreForKey(saveKey);
                if (storedAccomplish == 0)
                {
                    DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey( 1, saveKey);	// 1 for unlocked
                }
            }
        }

        /// <summary>
        /// Returns 0 for locked, 1 for unlocked and 2 for unlocked and completed. The general score
        /// is capped at 1 so values above it still read as plain unlocked; for example, general 1
        /// and user 1 give 2.
        /// </summary>
        public static int PuzzleStatusForIndex( int index )
        {
            string saveKey = "PUZZLE_" + files[index] + "_STATUS";
            int generalValue = DOPProgressTracker.SharedTracker.GeneralScoreForKey(saveKey);
            
            if ( generalValue > 1 )
            {
                generalValue = 1;
            }
            
            int userValue = DOPProgressTracker.SharedTracker.UserScoreForKey(saveKey);

            return generalValue + userValue;
        }

        /// <summary>
        /// Returns true only when it changed a locked puzzle; already unlocked puzzles are left as
        /// they are.
        /// </summary>
        public static Boolean MarkAsUnlocked(int index)
        {
            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;
            String saveKey = "PUZZLE_" + files[index] + "_STATUS";
            int storedAccomplish = tracker.GeneralScoreForKey(saveKey);
            if (storedAccomplish == 0)
            {
                tracker.SaveGeneralScoreForKey(1, saveKey);     // 1 for unlocked
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the global index of the next unlocked, unfinished puzzle in the same pack as
        /// index, or a negative code. It gives -1 when index is in no pack or nothing is found. It
        /// gives -2 when only locked puzzles lie ahead and the pack has at most three pending.
        /// </summary>
        public static int NextUnsolvedPuzzleFromIndex(int index)
        {
            int nextIndex = -1;

            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;

            int pack = PuzzleHelper.PackForPuzzleIndex(index);
            List<int> IndexesInPack = PuzzleHelper.IndexesForPack(pack);

            // IndexOf gives the position inside the pack list, not the global index.
            int positionInPack = IndexesInPack.IndexOf(index);
            if( positionInPack < 0 )
            { return -1; }

            // Look for the next puzzle on the list
            for (int i = (positionInPack+1); i < (IndexesInPack.Count); i++)
            {
                int testIndex = IndexesInPack[i];
                string saveKey = "PUZZLE_" + files[testIndex] + "_STATUS";
                int storedAccomplish = tracker.GeneralScoreForKey(saveKey);
                int storedUser = tracker.UserScoreForKey(saveKey);

                if (storedAccomplish >= 1 && storedUser == 0)	// Unlocked and nto completed
                {
                    nextIndex = testIndex;
                    break;
                }
                else if (storedAccomplish == 0)
                {
                    // Records that a locked puzzle was passed but keeps scanning; a later
                    // unlocked, unfinished puzzle still overwrites it.
                    nextIndex = -2;
                }
            }

			// With more than three pending, a locked puzzle ahead does not stop the search, so the
			// code falls back to the wrap-around search below.
			if ( nextIndex == -2 && NumberOfPendingPuzzlesForPack(pack) > 3 )
			{
				nextIndex = -1;
			}

            // If not found, look from pos 0 in the same pack
            if (nextIndex == -1)
            {
                // Searches from the pack's start up to and including index itself, so the current
                // puzzle can be returned if it is still unfinished.
                for (int i = 0; i < (positionInPack+1); i++)
                {
                    int testIndex = IndexesInPack[i];
                    string saveKey = "PUZZLE_" + files[testIndex] + "_STATUS";
                    int storedAccomplish = tracker.GeneralScoreForKey(saveKey);
                    int storedUser = tracker.UserScoreForKey(saveKey);

                    if (storedAccomplish >= 1 && storedUser == 0)	// Unlocked and not completed
                    {
                        nextIndex = testIndex;
                        break;
                    }
                }
            }

            return nextIndex;
        }

        /// <summary>
        /// Completes only a puzzle that is unlocked and not yet completed, returning whether it
        /// wrote anything.
        /// </summary>
        public static Boolean MarkAsCompleted(int index)
        {
            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;
            String saveKey = "PUZZLE_" + files[index] + "_STATUS";
            int storedAccomplish = tracker.GeneralScoreForKey(saveKey);
            int storedUser = tracker.UserScoreForKey(saveKey);
            if (storedAccomplish >= 1 && storedUser == 0)
            {
                tracker.SaveUserScoreForKeyReport(1, saveKey, false);     // 1 for completed
                return true;
            }

            return false;
        }

		/// <summary>
		/// Unlocks at most one puzzle: the first locked one in pack order, and only while fewer
		/// than three are pending.
		/// </summary>
		public static void UnlockNextPuzzleFromPack(int packIndex)
		{
			if( NumberOfPendingPuzzlesForPack( packIndex ) >= 3)
			{

				return;
			}

            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;
            List<int> IndexesInPack = packs[packNames[packIndex]];

            foreach (int outerIndex in IndexesInPack) {
                string saveKey = "PUZZLE_" + files [outerIndex] + "_STATUS";
                int storedAccomplish = tracker.GeneralScoreForKey (saveKey);
                if (storedAccomplish == 0) {
                    tracker.SaveGeneralScoreForKey (1, saveKey);	// 1 for unlocked
                    break;
                }
            }

		}

        /// <summary>
        /// Unlocks only the first locked puzzle in global index order, regardless of pack or
        /// pending count.
        /// </summary>
        public static void UnlockNextPuzzle()
        {
            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;
            for (int i = 0; i < names.Count; i++)
            {
                String saveKey = "PUZZLE_" + files[i] + "_STATUS";
                int storedAccomplish = tracker.GeneralScoreForKey(saveKey);
                if (storedAccomplish == 0)
                {
                    tracker.SaveGeneralScoreForKey(1, saveKey);	// 1 for unlocked

                    break;

                }
            }
        }

		private static int NumberOfPendingPuzzlesForPack (int packIndex)
		{
            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;
			List<int> IndexesInPack = packs[packNames[packIndex]];

			int count = 0;
			foreach (int index in IndexesInPack)
			{
				// Counts puzzles with a general score of at least 1 whose user score is anything
				// but 1.
				string saveKey = "PUZZLE_" + files[(index)] + "_STATUS";
				int storedAccomplish = tracker.GeneralScoreForKey( saveKey );
				int storedUser = tracker.UserScoreForKey( saveKey );

				// If unlocked but not completed
				if( storedAccomplish >= 1 && storedUser != 1 )
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Counts unlocked puzzles in the pack, completed or not.
		/// </summary>
		public static int NumberOfUnlockedPuzzlesForPack (int packIndex)
		{
            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;
			List<int> IndexesInPack = packs[packNames[packIndex]];

			int count = 0;
			foreach (int index in IndexesInPack)
			{
				string saveKey = "PUZZLE_" + files[(index)] + "_STATUS";
				int storedAccomplish = tracker.GeneralScoreForKey( saveKey );

				// If unlocked
				if( storedAccomplish >= 1 )
				{
					count++;
				}
			}

			return count;
		}

        /// <summary>
        /// Counts across all packs every puzzle with a general score of at least 1.
        /// </summary>
        public static int NumberOfUnlockedPuzzles()
        {
            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;

            int count = 0;
            for (int i = 0; i < names.Count; i++)
            {
                String saveKey = "PUZZLE_" + files[i] + "_STATUS";
                int storedAccomplish = tracker.GeneralScoreForKey(saveKey);
                if (storedAccomplish >= 1)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Counts only puzzles whose user score is exactly 1.
        /// </summary>
        public static int NumberOfCompletedPuzzles()
        {
            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;

            int count = 0;

            for (int i = 0; i < names.Count; i++)
            {
                String saveKey = "PUZZLE_" + files[i] + "_STATUS";
                int storedUser = tracker.UserScoreForKey(saveKey);
                if (storedUser == 1)
                {
                    count++;
                }
            }

            return count;
        }
    }
}

/*
 * Decides once, from the local clock when the class is first used, whether today falls in 18 to 31
 * December, and reports that flag for the rest of the run.
 */
using System;

namespace DoP.Other
{
    public class DateHelper
    {
        private static bool isChristmas = false;
        /// <summary>
        /// The date is read only here, so a session that spans midnight into the 18th keeps the old
        /// answer.
        /// </summary>
        static DateHelper()
        {
            DateTime now = DateTime.Now;
            if (now.Month == 12 && now.Day >= 18 && now.Day <= 31)
            {
                isChristmas = true;
            }
            else
            {
                isChristmas = false;
            }
        }

        public static bool IsChristmas()
        {
            return isChristmas;
        }
    }
}

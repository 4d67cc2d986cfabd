/*
 * Declares an achievement type with no state and only a parameterless constructor.
 */
namespace DoP.ProgressTracking
{
    public class DOPAchievement
    {
        public DOPAchievement()
        {
        }
    }
}

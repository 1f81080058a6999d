/*
 * Declares six public string constants in one static class, giving other code a single place to
 * reference these identifiers by name.
 */
namespace zalvelio.autoracer
{
    public static class consts
    {
        /// <summary>
        /// Being const, these values are copied into each caller's compiled code, so changing one
        /// requires recompiling every assembly that uses it.
        /// </summary>
        public const string
            achievement_trained_indian_biker = "ACHIEVEMENT_TRAINED_ID_PLACEHOLDER",
            achievement_zen_indian_biker = "ACHIEVEMENT_ZEN_ID_PLACEHOLDER",
            leaderboard_the_great_indian_bike_challenge__chennai_edition = "LEADERBOARD_ID_PLACEHOLDER",
            achievement_racer_indian_biker = "ACHIEVEMENT_RACER_ID_PLACEHOLDER",
            achievement_expert_indian_biker = "ACHIEVEMENT_EXPERT_ID_PLACEHOLDER",
            achievement_beginner_indian_biker = "ACHIEVEMENT_BEGINNER_ID_PLACEHOLDER";

    }
}

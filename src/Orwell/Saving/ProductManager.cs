namespace Orwell.Saving
{
    /// <summary>
    /// The settings of each product that shares these scripts, kept in one place.
    /// </summary>
    public static class ProductManager
    {
        public class ProductOptions
        {
            public string SAVEGAME_ABBREVIATION;
            public int GamedayCount;
            public string StoryCompletedPlayerPrefsKey;
            /// <summary>
            /// Id of the flow state that ends the story; a save holding it has been played through.
            /// </summary>
            public long LastGameState;
        }

        public static readonly ProductOptions BASE_GAME = new ProductOptions
        {
            SAVEGAME_ABBREVIATION = ".osg",
            GamedayCount = 5,
            StoryCompletedPlayerPrefsKey = "StoryCompleted",
            LastGameState = 5000
        };

        /// <summary>
        /// The companion game, whose saves lie in the same folder and supply the recruiters.
        /// </summary>
        public static readonly ProductOptions KEEPING_AN_EYE = new ProductOptions
        {
            SAVEGAME_ABBREVIATION = ".kaesg",
            GamedayCount = 3,
            StoryCompletedPlayerPrefsKey = "KeepingAnEyeStoryCompleted",
            LastGameState = 3000
        };

        public static ProductOptions CurrentProduct = BASE_GAME;

        public static bool IsKeepingAnEye
        {
            get { return CurrentProduct == KEEPING_AN_EYE; }
        }
    }
}

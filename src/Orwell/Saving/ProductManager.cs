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
            public long LastGameState;
        }

        public static readonly ProductOptions BASE_GAME = new ProductOptions();

        public static readonly ProductOptions KEEPING_AN_EYE = new ProductOptions();

        public static ProductOptions CurrentProduct = BASE_GAME;

        public static bool IsKeepingAnEye
        {
            get { throw new System.NotImplementedException(); }
        }
    }
}

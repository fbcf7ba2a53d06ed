namespace Tobii.GameHub.Properties
{
    /// <summary>
    /// Per-game texts (such as important notes), looked up by the key a game names.
    /// </summary>
    public static class GameResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Tobii.GameHub.Properties.GameResources", typeof(GameResources).Assembly);
                }

                return resourceMan;
            }
        }
    }
}

namespace TalmeDor.EditorScripts
{
    public static class TestifySetter
    {
        /// <summary>
        /// Set by Testify while the test download is outstanding, so that no other initialisation
        /// starts meanwhile.
        /// </summary>
        public static bool BlockFurtherInits;
    }
}

namespace TalmeDor.EditorScripts
{
    public static class TestifySetter
    {
        /// <summary>
        /// Set by Testify when it starts the test download; the flag only records that.
        /// </summary>
        public static bool BlockFurtherInits;
    }
}

/*
 * Stores TestifyTestSettings offline in the file TestifyTest.tf and supplies a new, freshly
 * constructed settings object as the default.
 */
using TalmeDor.Common;
using TalmeDor.EditorScripts;

namespace TalmeDor.SessionClasses {
    public class TestifyTestStore : TestifyOfflineStore<TestifyTestSettings> {
        protected override string getFileNameWithExtension() {
            return "TestifyTest.tf";
        }

        protected override void setDefault() {
            ObjectToSerialse = new TestifyTestSettings();
        }

        public TestifyTestSettings getSettings() {
            return ObjectToSerialse;
        }
    }
}

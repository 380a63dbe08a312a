using System;

namespace TalmeDor.SessionClasses {
    /// <summary>
    /// Serializable, so Unity can serialize the public id field.
    /// </summary>
    [Serializable]
    public sealed class TestifyCompany {
        public int id;

        // Creates a sandbox (mock) company object to be used in case of failure
        // to retrieve actual info from the server responce
        public static TestifyCompany createSandbox() {
            TestifyCompany company = new TestifyCompany();
            company.id = 0;
            return company;
        }
    }
}

using UnityEngine;
using System;
using System.Collections;
using TalmeDor.SimpleJSON;

namespace TalmeDor.SessionClasses
{
    /// <summary>
    /// Fetches company and test details for a playtest session and reports one combined outcome, or
    /// returns fixed sandbox data when Testify runs in sandbox mode.
    /// </summary>
    public class TestifyInjectionManager : MonoBehaviour
    {
        /// <summary>
        /// Lower values count as worse: when several requests are combined, the smallest value is
        /// the one reported, so Invalid at 100 only seeds the comparison.
        /// </summary>
        public enum RequestResponseSummaries
        {
            // An invalid response, beyond all other types
            Invalid = 100,
            
            // The network couldn't connect at all. Also used for bad/invalid/erroneous responses
            ConnectionFailed = 1,

            // The server rejected the request and returned something, but it wasn't a success
            APIError = 2,

            // The server accepted the request but responded to say that the attempt was denied
            Denied = 3,

            // Everything was successful
            Success = 99
        };

        public delegate void GetTestDataDel(TestifyTest test, TestifyCompany company, RequestResponseSummaries summary);

        public void downloadTestData(string apiDomain, GetTestDataDel callback, string apiKey, int testID, string testerHashedId)
        {
            // Sandbox mode makes no network request and calls the callback synchronously, before
            // this method returns.
            if (Testify.getOpMode() == Testify.TestifyOpModes.Sandbox)
            {
                callback(TestifyTest.createSandbox(), TestifyCompany.createSandbox(), RequestResponseSummaries.Success);
            }
            else
            {
                // The company request runs first and the test request starts only when it has
                // finished, so a failed company lookup still triggers the test lookup and both
                // results reach the callback.
                StartCoroutine(retrieveCompanyData(apiDomain, apiKey, testerHashedId, (company, companyResponse) =>
                {
                    StartCoroutine(retrieveTestData(apiDomain, apiKey, testID, testerHashedId, (testData, testResponse) =>
                    {
                        // Either object can be null here when its request failed; check the
                        // summary before using them.
                        callback(testData, company, getMostSuitabeReponseSummary(companyResponse, testResponse));
                    }));
                }));
            }
        }

        /// <summary>
        /// Returns the worst (numerically lowest) summary. For example, Success (99) with APIError
        /// (2) gives APIError, and ConnectionFailed (1) beats both. With no arguments it returns
        /// Invalid.
        /// </summary>
        private RequestResponseSummaries getMostSuitabeReponseSummary(params RequestResponseSummaries[] summaries)
        {
            RequestResponseSummaries suitabilityScore = RequestResponseSummaries.Invalid;
            foreach (RequestResponseSummaries summary in summaries)
            {
                // Relies on the enum's numeric values, so reordering or renumbering the members
                // changes which failure wins.
                if (suitabilityScore > summary)
                {
                    suitabilityScore = summary;
                }
            }
            return suitabilityScore;
        }

        private delegate void IEnumeratorCallback<T>(T returnValue, RequestResponseSummaries summary);

        private IEnumerator retrieveCompanyData(string domain, string apiKey, string testerHashedId, IEnumeratorCallback<TestifyCompany> callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("api-key", apiKey);
            // The tester hash is optional; an empty or null value leaves the field out of the form
            // entirely.
            if (!String.IsNullOrEmpty(testerHashedId))
            {
                form.AddField("testerHash", testerHashedId);
            }
            WWW www = new WWW(domain + "/game/verify/", form);

            yield return www;

            // A transport error or an empty body is reported as ConnectionFailed, even though the
            // server may have answered.
            if (www != null && String.IsNullOrEmpty(www.error) && !String.IsNullOrEmpty(www.text))
            {
                JSONNode jsonData = JSON.Parse(www.text);

                if (jsonData != null)
                {
                    string isValid = jsonData["success"].Value;
                    // Only the exact string "true" counts as success; any other value, including a
                    // missing field, is treated as an API error.
                    if (isValid.Equals("true"))
                    {
                        TestifyCompany company = new TestifyCompany();
                        // If the company id is missing from the response, AsInt yields a default
                        // rather than failing, so the call still reports Success.
                        company.id = jsonData["data"]["company"]["id"].AsInt;

                        callback(company, RequestResponseSummaries.Success);
                    }
                    else
                    {
                        // Callback with a useless variable, but indicate that it didn't work
                        callback(null, RequestResponseSummaries.APIError);
                    }
                }
                else
                {
                    // Callback with a useless variable, but indicate that it didn't work
                    callback(null, RequestResponseSummaries.APIError);
                }
            }
            else
            {
                // Callback with a useless variable, but indicate that it didn't work
                callback(null, RequestResponseSummaries.ConnectionFailed);
            }
        }

        private IEnumerator retrieveTestData(string domain, string apiKey, int testID, string testerHashedId, IEnumeratorCallback<TestifyTest> callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("api-key", apiKey);
            // Unlike the company request, this one also sends the test id, so the server can pick
            // the test.
            form.AddField("test-id", testID);
            if (!String.IsNullOrEmpty(testerHashedId))
            {
                form.AddField("testerHash", testerHashedId);
            }

            WWW www = new WWW(domain + "/game/retrieve-tests/", form);

            yield return www;

            if (www != null && String.IsNullOrEmpty(www.error) && !String.IsNullOrEmpty(www.text))
            {
                JSONNode jsonData = JSON.Parse(www.text);

                if (jsonData != null)
                {
                    string isValid = jsonData["success"].Value;
                    if (isValid.Equals("true"))
                    {
                        callback(new TestifyTest(jsonData["data"]), RequestResponseSummaries.Success);
                    }
                    else
                    {
                        // Callback with a useless variable, but indicate that it didn't work
                        callback(null, RequestResponseSummaries.APIError);
                    }
                }
                else
                {
                    // Callback with a useless variable, but indicate that it didn't work
                    callback(null, RequestResponseSummaries.APIError);
                }
            }
            else
            {
                // Callback with a useless variable, but indicate that it didn't work
                callback(null, RequestResponseSummaries.ConnectionFailed);
            }
        }
    }
}

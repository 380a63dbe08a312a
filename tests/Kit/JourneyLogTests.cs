using System.Linq;
using System.Threading;
using TalmeDor;
using UnityEngine;
using Xunit;
using static Tests.ServerFixture;

namespace Tests
{
    public class JourneyLogTests : RealTestBase
    {
        static string[] Logged(string condition)
        {
            return Journey().Where(j => j.info != null && j.info.Contains("CONDITION: " + condition + " STACK")).Select(j => j.info).ToArray();
        }

        // A real test's start posts its journey codes; a game error, warning and exception are forwarded with their text and codes.
        [Fact]
        public void RealTest_PostsJourneyCodesAndForwardsErrors()
        {
            ReadyRealTest();
            Debug.LogError("engine overheated");
            Debug.LogWarning("engine warm");
            Debug.LogException(new System.Exception("engine fire"));
            int[] codes = { 1, 2, 3, 4, 6, 7 };
            RunUntil(() => codes.All(c => Journey().Any(j => j.id == c)) && Logged("engine overheated").Length == 1 && Logged("engine warm").Length == 1 && Logged("Exception: engine fire").Length == 1);
            Assert.Equal(102, Journey().Single(j => j.info != null && j.info.Contains("engine overheated")).id);
            Assert.Equal(new[] { 103, 101 }, new[] { "engine warm", "engine fire" }.Select(s => Journey().Single(j => j.info != null && j.info.Contains(s)).id));
        }

        // At most 10 new error logs a minute are forwarded; the next minute forwards again.
        [Fact]
        public void ErrorLogs_CappedPerMinute()
        {
            ReadyRealTest();
            Engine.Frame(61f);
            for (int i = 0; i < 12; i++) Debug.LogError("fault " + i);
            Engine.Frame(61f);
            Debug.LogError("fault 12");
            RunUntil(() => Logged("fault 12").Length == 1 && Enumerable.Range(0, 10).All(i => Logged("fault " + i).Length == 1));
            Thread.Sleep(200);
            Engine.Run(3);
            Assert.Empty(Logged("fault 10").Concat(Logged("fault 11")));
        }

        // A repeated log is sent once, then as a summary after 300 repeats; the rest go out when logs are flushed.
        [Fact]
        public void RepeatedErrors_SummarisedAndFlushed()
        {
            ReadyRealTest();
            Engine.Frame(61f);
            for (int i = 0; i < 305; i++) Debug.LogError("same fault");
            Testify.uploadOfflineTests();
            RunUntil(() => Logged("same fault").Length == 3);
            var sent = Logged("same fault").Select(s => s.Substring(0, 20)).OrderBy(s => s).ToArray();
            Assert.Equal(new[] { "CONDITION: same faul", "OCCURED x301 more ti", "OCCURED x4 more time" }, sent);
        }

        // A log that got no answer is sent again after about 450 frames, and only until it is answered.
        [Fact]
        public void UnansweredLog_IsResent()
        {
            ReadyRealTest();
            Stop();
            Debug.LogError("lost fault");
            for (int i = 0; i < 20; i++) { Thread.Sleep(100); Engine.Frame(); }
            Start();
            Engine.Run(400);
            Assert.Empty(Logged("lost fault"));
            RunUntil(() => Logged("lost fault").Length == 1);
            Engine.Run(460);
            Thread.Sleep(200);
            Engine.Run(3);
            Assert.Single(Logged("lost fault"));
        }
    }
}

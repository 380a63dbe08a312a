/*
 * Counts frames while RecordFPS is set and stores epoch-millisecond marks taken by the three mark
 * methods. The owner calls update once per frame: each frame adds to a running total for the
 * average and to a sample window. When the window reaches a second, a timestamped rate is stored
 * and the window restarts. The append methods write everything as strings into JSON nodes.
 */
using System.Collections.Generic;
using UnityEngine;
using TalmeDor.SimpleJSON;
using TalmeDor.Tools;

namespace TalmeDor.SessionClasses
{
    /// <summary>
    /// Keeps one session's times (epoch milliseconds) and its frame rate: the average over the
    /// gameplay and one sample for each second of it.
    /// </summary>
    public sealed class TestifyTimeKeeper
    {
        private const float _fpsSampleSeconds = 1.0f;

        /// <summary>
        /// Frames are only counted while this is set, from the start of gameplay to its end.
        /// </summary>
        public bool RecordFPS;

        private long _startTimeMS;
        private long _gameplayEndTimeMS;
        private long _sessionOverTimeMS;

        private int _totalFrames;
        private float _totalSeconds;
        private int _sampleFrames;
        private float _sampleSeconds;
        private List<long> _sampleTimesMS = new List<long>();
        private List<int> _sampleFPS = new List<int>();

        public void markStartTime()
        {
            _startTimeMS = TestifyTools.getTimeSinceEpochM();
        }

        public void markGameplayEndTime()
        {
            _gameplayEndTimeMS = TestifyTools.getTimeSinceEpochM();
        }

        public void markSessionOverTime()
        {
            _sessionOverTimeMS = TestifyTools.getTimeSinceEpochM();
        }

        public void update()
        {
            if (RecordFPS)
            {
                // Unscaled time, so frames shown while Testify pauses the game count too.
                _totalFrames++;
                _totalSeconds += Time.unscaledDeltaTime;
                _sampleFrames++;
                _sampleSeconds += Time.unscaledDeltaTime;

                // The window closes on the first frame at or past one second, so it may run over:
                // 61 frames in 1.016 s gives RoundToInt(60.04) = 60.
                if (_sampleSeconds >= _fpsSampleSeconds)
                {
                    _sampleTimesMS.Add(TestifyTools.getTimeSinceEpochM());
                    _sampleFPS.Add(Mathf.RoundToInt(_sampleFrames / _sampleSeconds));
                    // Any time past the second is dropped here rather than carried into the next
                    // window.
                    _sampleFrames = 0;
                    _sampleSeconds = 0;
                }
            }
        }

        public void appendFPSToSubmissionNode(JSONClass jsonObject)
        {
            // With no counted frame the average is reported as 0 instead of dividing by zero.
            int average = _totalSeconds > 0 ? Mathf.RoundToInt(_totalFrames / _totalSeconds) : 0;
            jsonObject["average_fps"] = average.ToString();
        }

        public void appendSessionTimersToSubmissionNode(JSONClass jsonObject)
        {
            // A mark that was never taken is written as 0.
            jsonObject["start_time"] = _startTimeMS.ToString();
            jsonObject["gameplay_end_time"] = _gameplayEndTimeMS.ToString();
            jsonObject["session_end_time"] = _sessionOverTimeMS.ToString();
        }

        public void appendSampledFPSToVideoMetaNode(JSONClass jsonObject)
        {
            JSONArray samples = jsonObject["fps_samples"].AsArray;
            // Times and rates are always added together, so index i pairs a time with its rate.
            for (int i = 0; i < _sampleFPS.Count; i++)
            {
                // Index -1 is out of range, so it yields a lazy node, and AsObject appends a fresh
                // object for each sample.
                JSONNode sample = samples[-1].AsObject;
                sample["time"] = _sampleTimesMS[i].ToString();
                sample["fps"] = _sampleFPS[i].ToString();
            }
        }
    }
}

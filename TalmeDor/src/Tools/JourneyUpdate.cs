namespace TalmeDor.Tools
{
    /// <summary>
    /// Codes of the journey steps Testify logs to the server (logId of log-toolside-journey).
    /// </summary>
    public static class JourneyUpdate
    {
        public enum UpdateEnum
        {
            initialisationStart = 1,
            platformSetupStart = 2,
            screenRecorderSetupOk = 3,
            sessionValidationOk = 4,
            sessionValidationFailed = 5,
            platformSetupComplete = 6,
            initialisationComplete = 7,
            startSession = 8,
            startScreenRecordingOK = 9,
            startScreenRecordingFailed = 10,
            startGameplay = 11,
            shakeEventTriggered = 12,
            shakeOverGameplay = 13,
            pauseSessionForMenuOpen = 14,
            resumeSessionForMenuClosed = 15,
            applicationPaused = 16,
            applicationResumedMediaPresent = 17,
            applicationResumedMediaLost = 18,
            endGamplaySession = 19,
            completeGameplay = 20,
            completeRateGame = 21,
            completeUserSurvey = 22,
            completeMailingList = 23,
            sessionComplete = 24,
            uploadingSession = 25,
            sessionUploadComplete = 26,
            uploadOfflineTestsStart = 27,
            uploadOfflineTestsStop = 28,
            quitSession = 29,
        }
    }

    /// <summary>
    /// Codes of the game logs that TestifyJourneyTracker reports, apart from the journey steps.
    /// </summary>
    public enum TestifyJourneyMessages
    {
        EXCEPTION_THROWN = 101,
        ERROR_THROWN = 102,
        DEBUG_THROWN = 103,
        ASSERT_THROWN = 104,
    }
}

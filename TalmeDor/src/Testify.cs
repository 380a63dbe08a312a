/*
 * Runs a single shared playtest manager inside a Unity game. On awake it loads stored test
 * settings or downloads them through a platform bridge, and validates them. It then waits for the
 * screen recorder and a session validator, builds its GUI windows and enters the ready state. Game
 * code drives a session through static methods that forward to the shared instance, moving the
 * state through ready, gameplay, paused, ended, complete and submitting. During gameplay it
 * gathers moments, observations, highlights, frame timing and a screen recording, then walks a
 * fixed sequence of rating, survey and mailing-list screens. The finished session is serialised to
 * JSON, saved to an offline store and uploaded with every other stored test, and static events
 * announce each stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalmeDor.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using TalmeDor.Dependencies;
using TalmeDor.EditorScripts;
using TalmeDor.GUIObjects;
using TalmeDor.Plugin;
using TalmeDor.ScreenRecording;
using TalmeDor.SessionClasses;
using TalmeDor.SimpleJSON;
using TalmeDor.Tools;
using TalmeDor.TestifyDataObjects;

namespace TalmeDor
{
    /// <summary>
    /// Instance state is reached from outside only through the static methods near the end of the
    /// class, each of which checks isSet() and forwards to getShared(). Everything a session
    /// collects lives in the private fields below and is rebuilt or cleared at fixed points: setup
    /// in initPlatformRoutine, and clearing in resetSessionRecordedVars.
    /// </summary>
    public sealed class Testify : ManagerBase<Testify>
    {

        /// <summary>
        /// Written into every generated submission as the sessiondata tool_version string, so a
        /// value of 13 is sent as "13".
        /// </summary>
        public const int APIVersion = 13;

        // state of testing
        public delegate void FinishedGenerationDel();
        /// <summary>
        /// These signatures type the static events below. FinishedGenerationDel, declared just
        /// above, is no event type: completeSession and safeGenerateAndSaveTest use it only as
        /// their completion callback.
        /// </summary>
        public delegate void GameplaySessionEndedDel();
        public delegate void SessionCompleteDel(bool wasFinishedCompletely);
        public delegate void SessionOfflineUploadCompleteDel(bool success);
        public delegate void SessionPausedDel(bool isPaused);
        public delegate void SessionPreResetDel();
        public delegate void SessionStartedDel();
        /// <summary>
        /// testStored is passed through unchanged from the upload manager's callback, together with
        /// whether a connection was made and the last message received.
        /// </summary>
        public delegate void SessionUploadCompleteDel(bool success, string message, bool testStored);
        public delegate void SessionWillUploadDel();
        /// <summary>
        /// Also used internally as the completion callback for platform and dependency setup, not
        /// only for the public event; failureReason is null on success.
        /// </summary>
        public delegate void TestifyInitalisedDel(bool success, string failureReason);
        public delegate void TestifyReadyDel();

        /// <summary>
        /// All events are static, so handlers outlive any single manager instance; the handlers
        /// this instance adds are removed again in SafeOnDestroy.
        /// </summary>
        public static event TestifyInitalisedDel TestifyInitialisedEvent;
        public static event TestifyReadyDel TestifyReadyEvent;
        public static event SessionStartedDel SessionStartedEvent;
        public static event SessionPausedDel SessionPausedEvent;
        public static event GameplaySessionEndedDel GameplaySessionEndedEvent;
        /// <summary>
        /// Raised with true after completeSession has saved the test offline, and with false when
        /// quitSessionInternal discards a session.
        /// </summary>
        public static event SessionCompleteDel SessionCompleteEvent;
        /// <summary>
        /// Raised before the current-session upload and also before the offline-tests upload
        /// started on boot.
        /// </summary>
        public static event SessionWillUploadDel SessionWillUploadEvent;
        public static event SessionUploadCompleteDel SessionUploadCompleteEvent;
        public static event SessionOfflineUploadCompleteDel SessionOfflineUploadCompleteEvent;
        /// <summary>
        /// Raised first in reset, before the cursor, timescale and GUI are restored.
        /// </summary>
        public static event SessionPreResetDel BeforeTestifyResetEvent;

        
        /// <summary>
        /// Lifecycle of a session: ready, then gameplay and gameplayPaused back and forth, then
        /// gameplayEnded, complete and submitting. Invalid is the field's default before
        /// setInitialStateAndGUI first runs, and it is what getCurrentState returns when no shared
        /// instance exists.
        /// </summary>
        public enum TestifySessionStates
        {
            Invalid = 0,
            ready = 1,
            gameplay = 2,
            gameplayPaused = 3,
            gameplayEnded = 4,
            complete = 5,
            submitting = 6,
        };

        /// <summary>
        /// Sandbox is chosen when the API key is "sandbox" with test id 0. Those values are either
        /// put in place during download when sandbox is enabled in the editor preferences, or found
        /// in the stored settings at bootstrap.
        /// </summary>
        public enum TestifyOpModes
        {
            Invalid = 0,
            Normal = 1,
            Sandbox = 2,
        }

        /// <summary>
        /// Members are compared with == in transitionToNextUserJourneyState, not tested as bit
        /// flags. NoSplash, Splash and PreGameplay share the value 1, so they form one switch case.
        /// The combined members work out to UserSurvey 22 (2|4|16), MailingList 50 (2|16|32) and
        /// SubmittingTest 100 (4|32|64), each distinct from Gameplay 2, UserSentiment 4 and
        /// RateGame 8.
        /// </summary>
        public enum TestifyJourneyFlows
        {
            Invalid = 0,
            NoSplash = 1,
            Splash = 1,
            PreGameplay = 1,
            Gameplay = 1 << 1,
            UserSentiment = 1 << 2,
            RateGame = 1 << 3,
            UserSurvey = 1 << 1 | 1 << 2 | 1 << 4,
            MailingList = 1 << 1 | 1 << 4 | 1 << 5,
            SubmittingTest = 1 << 2 | 1 << 5 | 1 << 6,
        }
        
        // Testing data
        private TestifyTestSettings _testifySettings;

        // GUI objects
        private TestifyIntroScreen _landingGUI;
        /// <summary>
        /// Window fields are filled by initGuiObjects during platform setup and are dereferenced by
        /// disableAllGUI, reset and the journey code, so these calls need platform setup to have
        /// run first.
        /// </summary>
        private TestifyPauseGUI _gameplayPauseGUI;
        private TestifySubmissionGUI _submissionGUI;
        private TestifyTesterSurveyGUI _userSurveyGUI;
        /// <summary>
        /// A plain GameObject rather than a GUI window; waitForPlatformFinishedState shows it while
        /// the recorder finishes.
        /// </summary>
        private GameObject _processingGUI;
        /// <summary>
        /// Created lazily on the first resume during recorded gameplay and not cleared anywhere in
        /// this class. Its null check in OnApplicationPause therefore also tells whether the
        /// suspend timestamp has already been set.
        /// </summary>
        private TestifyAppClosedGUI _appClosedGUI;
        /// <summary>
        /// Kept so SafeOnDestroy can remove it from the static event; the removal is a no-op when
        /// it is still null because no offline upload was started.
        /// </summary>
        private SessionOfflineUploadCompleteDel _offlineUploadGUIHook;

        // states and journies
        private TestifySessionStates _currentTestSessionState;
        /// <summary>
        /// Position in the post-gameplay screen sequence. Only transitionToNextUserJourneyState
        /// advances it, and setInitialStateAndGUI sets it back to NoSplash.
        /// </summary>
        private TestifyJourneyFlows _currentJourneyState;
        /// <summary>
        /// Normal from SafeAwake onward unless sandbox is selected during download or bootstrap.
        /// handleRecordingStartedEvent reads it to decide whether a failed recording blocks the
        /// session.
        /// </summary>
        private TestifyOpModes _opMode;

        // loaded in datas
        private TestifyOfflineTestStore _offlineSessionStore;

        // sesion accumulated data
        private List<TestifyIngameFeedback> _feedbackResponses;
        private List<TestifyObservation> _observations;
        /// <summary>
        /// Replaced by a new instance for each session in resetSessionRecordedVars rather than
        /// being reset in place.
        /// </summary>
        private TestifyTimeKeeper _timerKeeper;
        /// <summary>
        /// Keys are category + "TESTIFY_BREAK" + eventName. An entry is added only after the
        /// feedback was actually recorded.
        /// </summary>
        private Dictionary<string, bool> _firedUniqueEvents;
        private List<TestifyMoment> _moments;
        private List<TestifyHighlight> _highlights;
        /// <summary>
        /// Created in initPlatformRoutine with the hashed tester ID from the bridge; reset per
        /// session and appended to the submission.
        /// </summary>
        private TestifyTester _testerData;

        /// <summary>
        /// Holds the test settings, loaded in SafeAwake. It is a separate object from
        /// _offlineSessionStore, which holds finished tests waiting to upload.
        /// </summary>
        private TestifyTestStore _testStore;
        private TestifyJourneyTracker _journeyTracker;
        private TestifyStateManager _stateManager;
        /// <summary>
        /// Owns the screen recording for a session and is ticked from SafeUpdate only during
        /// gameplay or pause.
        /// </summary>
        private TestifySRManager _recorderManager;

        /// <summary>
        /// Lives on the runtime child created in initRuntimeGameObjects. Key retrieval, tester ID
        /// assignment and environment setup go through it, the first two with asynchronous
        /// callbacks.
        /// </summary>
        private TestifyBridge _bridge;
        private TestifyUploadManager _uploadManager;

        /// <summary>
        /// One-shot inspector trigger: SafeUpdate clears it in the next frame and sets
        /// TestifyActivationListener.ForceSimulateShake.
        /// </summary>
        [Tooltip("Check this to simulate a user shaking their device to bring up the pause screen")]
        public bool EditorSimulateShakeActivation;

        /// <summary>
        /// One-shot inspector trigger: SafeUpdate clears it, empties the offline test list and
        /// saves the store.
        /// </summary>
        [Tooltip("Check this before completing a session to remove all offline tests from the system")]
        public bool EditorDeleteOfflineTests;

        #region Setup
        /// <summary>
        /// Initialisation has three outcomes: abort when the editor preferences are missing or when
        /// running in the editor without sandbox, an immediate bootstrap when the stored settings
        /// are already valid, or an asynchronous download of test data. The test store, the runtime
        /// objects and the state manager are created before the branch, so _bridge and
        /// _uploadManager exist on every path that continues.
        /// </summary>
        protected override void SafeAwake()
        {
            _testStore = new TestifyTestStore();
            // Stored settings are loaded before the platform check below, which may overwrite them
            // with defaults on those platforms.
            _testStore.loadOfflineStore(false);

            // Null when no asset called Testify is found under a Resources folder or the asset is
            // another type; that case aborts below.
            var testifyEditorPreferences = Resources.Load("Testify") as TestifyEditorPreferences;

            // if we're in test mode, or are building to a desktop or Android player
            // reset the offline store and the APIKey/test ID
            if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.Android)
            {
                _testStore.resetToDefaultAndSave();
            }

            // Stays Normal unless sandbox mode is selected later in downloadTestDataAndInit or
            // testifyBootstrap.
            _opMode = TestifyOpModes.Normal;

            _testifySettings = _testStore.getSettings();

            // Must come before downloadTestDataAndInit, which reaches the platform through
            // _bridge.
            initRuntimeGameObjects();

            _stateManager = new TestifyStateManager();
            // The state manager owns cursor and timescale handling for pausing, and SafeUpdate
            // ticks it every frame from now on.
            _stateManager.initDefaultValues();

            if (testifyEditorPreferences != null)
            {
                // if we're running in the editor, and editor sandbox isn't enabled, immediately ignore the system
                if (Application.isEditor && !testifyEditorPreferences.editorSandboxEnabled)
                {
                    TestifyTools.logWarning("Testify does not run in the Unity Editor unless enabled through the Testify Editor Window");
                    // Unity defers Destroy to the end of the frame, so the failure event raised
                    // inside the abort still reaches listeners while this object exists.
                    abortInitialisationOfTestify("Testify does not run in the Unity Editor unless enabled through the Testify Editor Window");
                }
                else
                {
                    // notify the developer if the SDK is out of date and needs updated (will still work, but is a warning)
                    if (testifyEditorPreferences.isOutOfDate)
                    {
                        TestifyTools.logMesssage("Testify is out of date and needs updated");
                    }

                    // notify the developer the SDK is super out of date and data won't be uploaded
                    if (testifyEditorPreferences.needsCriticalUpdate)
                    {
                        TestifyTools.logMesssage("No test feedback will be recorded as the tool is too out of date. Please update before using Testify");
                    }

                    // if we're injected (android/iOS), we've already got a valid api key and an associated test, we can carry on quickly
                    if (_testifySettings.isValid())
                    {
                        // Even with valid settings, the bootstrap repeats validation, including
                        // the critical-update check that blocks the test.
                        testifyBootstrap(testifyEditorPreferences, true);
                    }
                    // otherwise, go and try and download the test data into the session
                    else
                    {
                        TestifySetter.BlockFurtherInits = true;
                        // From here setup is asynchronous: SafeAwake returns and the rest of
                        // initialisation happens in the download callbacks.
                        downloadTestDataAndInit(testifyEditorPreferences);
                    }
                }
            }
            else
            {
                TestifyTools.logWarning("Testify Settings could not be loaded");
                abortInitialisationOfTestify("Testify Settings could not be loaded");
            }
        }

        /// <summary>
        /// Retrieves the API key, test id and hashed tester id from the bridge, then downloads test
        /// and company data through a TestifyInjectionManager. On success it stores them in the
        /// settings and bootstraps. Game time is frozen for the whole wait and restored on every
        /// outcome before the bootstrap or the abort runs.
        /// </summary>
        private void downloadTestDataAndInit(TestifyEditorPreferences editorPrefs)
        {
            // pause the timescale until the data is downloaded. 
            // Testify will be initialised AFTER, so any Timescale changes make by the developer will not be overwritten
            var originalTimescale = Time.timeScale;
            Time.timeScale = 0;

            var setupGUI = initChildMainWindow("GUI/Landing/pTestifySetupGUI") as TestifySetupGUI;
            // Detached from this object so that abortInitialisationOfTestify destroying this
            // object does not destroy the window, which can then show a failure summary.
            setupGUI.transform.SetParent(null);

            // Added to the bridge's object, a child of this one, so it is destroyed together with
            // the manager.
            var injectionManager = _bridge.gameObject.AddComponent<TestifyInjectionManager>();

            //grab an API key from the OS
            _bridge.triggerRetrieveAPIAndTesterHash((apiKey, testID, testerHashedId) =>
            {
                // if running on an already detailed sandbox file, change the api Key/testID to Sandbox
                if ((Application.isEditor && editorPrefs.editorSandboxEnabled) || (!Application.isEditor && editorPrefs.deviceSandboxEnabled))
                {
                    // The sandbox key is used only when the platform returned no key; a real key
                    // takes precedence even with sandbox enabled.
                    if (string.IsNullOrEmpty(apiKey))
                    {
                        apiKey = "sandbox";
                        testID = 0;
                        _opMode = TestifyOpModes.Sandbox;
                    }
                }

                // Example: an empty key with sandbox off, or any key with testID -1, aborts here.
                // With sandbox on, an empty key has already become "sandbox" with test 0 and
                // passes on to the download.
                if (string.IsNullOrEmpty(apiKey) || testID == -1)
                {
                    // Restored before aborting so the game is not left frozen at timescale 0.
                    Time.timeScale = originalTimescale;
                    abortInitialisationOfTestify("Could not load test information");
                    
                    // With secure play the setup window stays up showing an API error summary;
                    // otherwise it is removed and the game runs without testing.
                    if (editorPrefs.securePlayEnabled)
                    {
                        setupGUI.setForFailedInjectionSummary(TestifyInjectionManager.RequestResponseSummaries.APIError);
                    }
                    else
                    {
                        Destroy(setupGUI.gameObject);
                    }
                }
                else
                {
                    // download the test information and save it to the session
                    injectionManager.downloadTestData(_apiDomain,
                        delegate(TestifyTest test, TestifyCompany company, TestifyInjectionManager.RequestResponseSummaries summary)
                        {
                            // set the timescale back to where it was
                            Time.timeScale = originalTimescale;

                            if (test != null && company != null)
                            {
                                _testifySettings.Test = test;
                                _testifySettings.init(company, apiKey, test);
                                // The settings now carry the downloaded test and company, and
                                // IsInjected is set true on this path only.
                                _testifySettings.IsInjected = true;

                                // only store the downloaded test outside of the editor
                                if (!Application.isEditor)
                                {
                                    // In the editor the downloaded settings exist only in memory
                                    // for this run.
                                    _testStore.saveOfflineStore();
                                }

                                // The bootstrap returns before platform setup finishes, because
                                // that setup continues in a coroutine; the window is then
                                // destroyed.
                                testifyBootstrap(editorPrefs, true);
                                Destroy(setupGUI.gameObject);
                            }
                            else
                            {
                                TestifyTools.logWarning("Could not download test");
                                abortInitialisationOfTestify("Could not download test");
                                // The window survives the abort because it was detached, and it
                                // shows why the download failed.
                                setupGUI.setForFailedInjectionSummary(summary);
                            }
                        }, apiKey, testID, testerHashedId);
                }
            });
        }

        /// <summary>
        /// Runs once the settings are known. If validation passes it selects sandbox mode when
        /// applicable and starts platform setup. The setup callback either uploads leftover offline
        /// tests and enters the ready state, or shows the failure reason in a setup window. If
        /// validation fails, the manager aborts.
        /// </summary>
        private void testifyBootstrap(TestifyEditorPreferences editorPrefs, bool isEnabled)
        {
            if (isEnabled && doesTestifyPassValidation(editorPrefs))
            {
                // Sandbox is recognised from the settings themselves, so a stored sandbox
                // configuration counts as well as one created during download.
                if (_testifySettings.APIKey == "sandbox" && _testifySettings.Test.Id == 0)
                {
	                _opMode = TestifyOpModes.Sandbox;
                    TestifyTools.logMesssage("Running in sandbox mode. No test questions/settings will be used, and no responses uploaded.");
                    TestifyTools.logMesssage("Testify can be enabled or disabled using the Testify Editor Window.");
                }

                initPlatform(
                    delegate(bool initSuccess, string failureReason)
                    {
                        if (initSuccess)
                        {
                            // upload any old tests stored offline
                            if (_offlineSessionStore.getOfflineTests().Count != 0)
                            {
                                var offlineUploadGUI =
                                    initChildMainWindow("GUI/Landing/pTestifyUploadingOfflineGUI") as
                                        TestifyAutoUploadOffineGUI;

                                // This handler is unsubscribed when the manager is destroyed. It
                                // checks for null because the window may already be destroyed.
                                _offlineUploadGUIHook = delegate(bool success)
                                {
                                    if (offlineUploadGUI != null)
                                    {
                                        offlineUploadGUI.setGUIForUploaded(success);
                                    }
                                };

                                // Subscribed before the upload starts, so even a fast completion
                                // reaches the window.
                                SessionOfflineUploadCompleteEvent += _offlineUploadGUIHook;
                                
                                startUploadOfflineTests();
                            }

                            _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.initialisationComplete);

                            if (TestifyInitialisedEvent != null)
                            {
                                TestifyInitialisedEvent(true, null);
                            }

                            // Sets the ready state and may pause for the splash screen; this is
                            // the last step of a successful start.
                            this.setInitialStateAndGUI();
                        }
                        else
                        {
                            // something went wrong during the init, display the message 
                            var setupGUI = initChildMainWindow("GUI/Landing/pTestifySetupGUI") as TestifySetupGUI;

                            string message;

                            // Example: a dependency failing with a null message shows "Failed to
                            // start Testify" rather than an empty text.
                            if (string.IsNullOrEmpty(failureReason))
                            {
                                message = "Failed to start Testify";
                            }
                            else
                            {
                                message = failureReason;
                            }

                            setupGUI.enableAndSetForFailureText(message);
                        }
                    });
            }
            else
            {
                abortInitialisationOfTestify("Testify isn't enable or does not pass validation");
            }
        }

        /// <summary>
        /// Returns true only for valid settings without a critical update; an out-of-date SDK logs
        /// a warning and still passes. Example: valid settings with isOutOfDate true and
        /// needsCriticalUpdate false gives true, while invalid settings give false without any log.
        /// </summary>
        private bool doesTestifyPassValidation(TestifyEditorPreferences editorPrefs)
        {
            // normal start init
            if (_testifySettings.isValid())
            {
                if (!editorPrefs.needsCriticalUpdate)
                {

                    if (editorPrefs.isOutOfDate)
                    {
                        TestifyTools.logWarning("Testify is out of date and will soon need updated. Update through the asset store or through the Testify Website");
                    }

                    return true;
                }
                else
                {
                    TestifyTools.logWarning("Testify tool needs updated through the asset store or through the Testify website. Test cannot run");
                }
            }

            return false;
        }
        #endregion

        #region testify internal event listeners

        /// <summary>
        /// Subscribes the logging handlers below to every static event; SafeOnDestroy removes the
        /// same handlers. Because += adds duplicates, each extra call makes every handler log once
        /// more per event.
        /// </summary>
        private void setupTestListeners()
        {
            GameplaySessionEndedEvent += HandleGameplaySessionEndedEvent;
            TestifyInitialisedEvent += HandleTestifyInitialisedEvent;
            SessionCompleteEvent += HandleSessionCompleteEvent;
            SessionOfflineUploadCompleteEvent += HandleSessionOfflineUploadCompleteEvent;
            SessionPausedEvent += HandleSessionPausedEvent;
            SessionStartedEvent += HandleSessionStartedEvent;
            SessionUploadCompleteEvent += HandleSessionUploadCompleteEvent;
            SessionWillUploadEvent += HandleSessionWillUploadEvent;
            BeforeTestifyResetEvent += HandleBeforeTestifyResetEvent;
        }

        /// <summary>
        /// The handlers from here on only write the event name and its arguments to the log.
        /// </summary>
        void HandleBeforeTestifyResetEvent()
        {
            TestifyTools.logMesssage("HandleBeforeTestifyResetEvent");
        }

        void HandleSessionWillUploadEvent()
        {
            TestifyTools.logMesssage("HandleSessionWillUploadEvent");
        }

        void HandleSessionUploadCompleteEvent(bool success, string message, bool testStored)
        {
            TestifyTools.logMesssage("HandleSessionUploadCompleteEvent " + success + " " + message + " " + testStored);
        }

        void HandleSessionStartedEvent()
        {
            TestifyTools.logMesssage("HandleSessionStartedEvent");
        }

        void HandleSessionPausedEvent(bool isPaused)
        {
            TestifyTools.logMesssage("HandleSessionPausedEvent " + isPaused);
        }

        void HandleSessionOfflineUploadCompleteEvent(bool success)
        {
            TestifyTools.logMesssage("HandleSessionOfflineUploadCompleteEvent " + success);
        }

        void HandleSessionCompleteEvent(bool wasFinishedCompletely)
        {
            TestifyTools.logMesssage("HandleSessionCompleteEvent " + wasFinishedCompletely);
        }

        /// <summary>
        /// failureReason is null on success, so the logged text then ends with "because " and
        /// nothing after it.
        /// </summary>
        void HandleTestifyInitialisedEvent(bool success, string failureReason)
        {
            TestifyTools.logMesssage("HandleTestifyInitialisedEvent " + success + " because " + failureReason);
        }

        void HandleGameplaySessionEndedEvent()
        {
            TestifyTools.logMesssage("HandleGameplaySessionEndedEvent");
        }

        #endregion

        #region Platform Setup

        /// <summary>
        /// Asks the bridge for the hashed tester ID and, once the ID arrives, runs the platform
        /// setup coroutine on this MonoBehaviour.
        /// </summary>
        private void initPlatform(TestifyInitalisedDel readyCallback)
        {
            _bridge.triggerAssignTID(hashedId => StartCoroutine(initPlatformRoutine(hashedId, readyCallback)));
        }

        /// <summary>
        /// Builds the per-session objects in order: tester, journey tracker, GUI windows, offline
        /// store, timer, recorder manager and the session lists. It then waits for the recorder and
        /// the session validator before calling readyCallback. The journey tracker comes first
        /// because every later step reports progress through it.
        /// </summary>
        private IEnumerator initPlatformRoutine(string testerHashedId, TestifyInitalisedDel readyCallback)
        {
            yield return new WaitForEndOfFrame();

            _testerData = new TestifyTester();
            _testerData.setTID(testerHashedId);

            _journeyTracker = this.gameObject.AddComponent<TestifyJourneyTracker>();
            // Uses the test id from the settings, so the settings must already hold a test here.
            _journeyTracker.init(Testify._apiDomain, _testifySettings.Test.Id, _testerData);
            _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.initialisationStart);

            // The window fields must exist before disableAllGUI below and before any later reset.
            initGuiObjects();
            _bridge.triggerSetupEnvironment();

            // On the download path the original timescale was restored before the bootstrap, so
            // this check sees the project's own value rather than the temporary 0.
            if (Time.timeScale == 0)
            {
                TestifyTools.logWarning("Initial timescale of Unity Project is 0. This will cause problems when Testify tries to pause/unpause the game during different events. Change the Project's default time scale in Edit->Project Settings->Time to 1, unless you want to handle setting the timescale manually");
            }

            _offlineSessionStore = new TestifyOfflineTestStore();
            _offlineSessionStore.loadOfflineStore(false);

            _timerKeeper = new TestifyTimeKeeper();
            _recorderManager = new TestifySRManager(_testifySettings);

            // The session lists are created once, here; resetSessionRecordedVars only clears them,
            // so starting a session depends on this coroutine having run.
            _feedbackResponses = new List<TestifyIngameFeedback>();
            _firedUniqueEvents = new Dictionary<string, bool>();
            _observations = new List<TestifyObservation>();
            _highlights = new List<TestifyHighlight>();
            _moments = new List<TestifyMoment>();

            // The upload manager gets the same offline store instance, so the tests saved by
            // safeGenerateAndSaveTest are the ones it submits.
            _uploadManager.init(_apiDomain, _offlineSessionStore, _recorderManager);

            // The result of each recording start arrives through this static event, and
            // handleRecordingStartedEvent continues the session start from there.
            TSRBridge.RecordingStartedEvent += handleRecordingStartedEvent;

            // whilst waiting for SDK setup, disable all the child gui,incase they were set visible in editor
            disableAllGUI();

            var dependencySetupGUI = initChildMainWindow("GUI/Landing/pTestifySetupGUI") as TestifySetupGUI;
            // Detached like the download window, and destroyed in the callback below once both
            // dependency waits are over.
            dependencySetupGUI.transform.SetParent(null);

            StartCoroutine(waitForPlatformDependencies(dependencySetupGUI,
                (bool dependencySuccess, string failureReason) =>
                {
                    // The journey update and the ready callback run after the window is gone,
                    // whether setup succeeded or not.
                    Destroy(dependencySetupGUI.gameObject);
                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.platformSetupComplete);

                    readyCallback(dependencySuccess, failureReason);
                }));
        }

        /// <summary>
        /// Runs two waits in sequence: first the screen-recorder bridge, then, only if that
        /// succeeded, a session validator added to this object. setupOk accumulates with AND, while
        /// failureReason keeps only the most recent message. Example: recorder ok with message "a"
        /// and validator failing with "b" gives readyCallback false and "b".
        /// </summary>
        private IEnumerator waitForPlatformDependencies(TestifySetupGUI setupGUI, TestifyInitalisedDel readyCallback)
        {
            _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.platformSetupStart);

            bool setupOk = true;
            string failureReason = null;

            // The waiting text is built from the bridge's own dependency description, lower-cased.
            setupGUI.enableWithText("waiting for " + TSRBridge.getBridgeDependencyDescriptionText().ToLower());

            yield return StartCoroutine(TSRBridge.waitForBridgeSetup((result, message) =>
            {
                // A later true result cannot undo an earlier false one.
                setupOk = setupOk && result;
                failureReason = message;
                
                if (setupOk)
                {
                    _journeyTracker.triggerJourneyUpdate((int)JourneyUpdate.UpdateEnum.screenRecorderSetupOk);
                }
            }));

            if (setupOk)
            {
                var validator = this.gameObject.AddComponent<TestifySessionValidator>();
                // The validator is given the API domain, the hashed tester id, the test id and the
                // API key.
                validator.setupTestInformation(_apiDomain, _testerData.getHashedId(), _testifySettings.Test.Id, _testifySettings.APIKey);

                setupGUI.enableWithText("waiting for " + validator.getDependencyDescriptionText().ToLower());

                yield return StartCoroutine(validator.initWithWait((result, message) =>
                {
                    setupOk = setupOk && result;
                    failureReason = message;
                    // The validation outcome is reported with its message whether it passed or
                    // failed.
                    _journeyTracker.triggerJourneyUpdate(setupOk ? (int) JourneyUpdate.UpdateEnum.sessionValidationOk : (int) JourneyUpdate.UpdateEnum.sessionValidationFailed, message);
                }));
            }

            readyCallback(setupOk, failureReason);
        }

        /// <summary>
        /// Creates the four main windows as children of this object, each wired to the manager
        /// through initChildMainWindow. It also makes sure the scene has an EventSystem and creates
        /// the processing overlay.
        /// </summary>
        private void initGuiObjects()
        {
            _landingGUI =
                initChildMainWindow("GUI/Landing/pTestifyIntroGUI") as
                    TestifyIntroScreen;
            _gameplayPauseGUI =
                initChildMainWindow("GUI/Gameplay/pTestifyPauseGUI") as
                    TestifyPauseGUI;
            _submissionGUI =
                initChildMainWindow("GUI/Submission/pTestifySubmissionGUI") as
                    TestifySubmissionGUI;
            _userSurveyGUI =
                initChildMainWindow("GUI/Survey/pTestifyUserSurveyGUI") as
                    TestifyTesterSurveyGUI;

            // check for an event system in the scene, and create if none is found
            EventSystem eventSystem = FindObjectOfType(typeof (EventSystem)) as EventSystem;
            // UI input needs an EventSystem. One is created only when the scene has none, and it
            // is parented here so it goes away with the manager.
            if (!eventSystem)
            {
                GameObject eventSystemGO =
                    Instantiate(Resources.Load("GUI/TestifyEventSystem")) as GameObject;
                eventSystemGO.transform.SetParent(this.transform);
                eventSystemGO.SetActive(true);
            }
            // Instantiated directly rather than through initChildMainWindow, so it receives no
            // initWithTestify call.
            _processingGUI = Instantiate(Resources.Load("GUI/Submission/TestifyProcessingGUI")) as GameObject;
            _processingGUI.transform.SetParent(this.transform);
        }

        /// <summary>
        /// Creates the runtime child and attaches the bridge, the shake activation listener and the
        /// upload manager. SafeAwake calls it before any path that needs _bridge.
        /// </summary>
        private void initRuntimeGameObjects()
        {
            var runtimeObj = Instantiate(Resources.Load("TestifyRuntime")) as GameObject;
            runtimeObj.transform.SetParent(this.transform);
            _bridge = runtimeObj.AddComponent<TestifyBridge>();
            runtimeObj.AddComponent<TestifyActivationListener>();
            _uploadManager = runtimeObj.AddComponent<TestifyUploadManager>();
        }

        /// <summary>
        /// Clears everything collected in the previous session and is called by
        /// startSessionInternal. Lists are cleared in place, the timer is replaced, and the
        /// recorder and tester objects reset themselves.
        /// </summary>
        private void resetSessionRecordedVars()
        {
            _feedbackResponses.Clear();
            _firedUniqueEvents.Clear();
            _observations.Clear();
            _moments.Clear();
            _highlights.Clear();

            _recorderManager.resetForNewTest();
            _timerKeeper = new TestifyTimeKeeper();
            _testerData.reset();
        }

        #endregion

        #region MonoBehaviors
        protected override void SafeStart()
        {
            
        }

        /// <summary>
        /// Removes every static subscription this instance can hold; static events would otherwise
        /// keep references to a destroyed manager.
        /// </summary>
        protected override void SafeOnDestroy()
        {
            GameplaySessionEndedEvent -= HandleGameplaySessionEndedEvent;
            TestifyInitialisedEvent -= HandleTestifyInitialisedEvent;
            SessionCompleteEvent -= HandleSessionCompleteEvent;
            SessionOfflineUploadCompleteEvent -= HandleSessionOfflineUploadCompleteEvent;
            // A null hook, when no offline upload ever started, makes this removal a harmless
            // no-op.
            SessionOfflineUploadCompleteEvent -= _offlineUploadGUIHook;
            SessionPausedEvent -= HandleSessionPausedEvent;
            SessionStartedEvent -= HandleSessionStartedEvent;
            SessionUploadCompleteEvent -= HandleSessionUploadCompleteEvent;
            SessionWillUploadEvent -= HandleSessionWillUploadEvent;
            BeforeTestifyResetEvent -= HandleBeforeTestifyResetEvent;
            TestifyActivationListener.ShakeActivationEvent -= handleShakeActivationEvent;
            TSRBridge.RecordingStartedEvent -= handleRecordingStartedEvent;
        }

        /// <summary>
        /// The state manager ticks every frame, while the timer and the recorder tick only during
        /// gameplay or paused gameplay.
        /// </summary>
        protected override void SafeUpdate()
        {
            _stateManager.update();

            // getCurrentState is the static accessor, so it reads this shared instance's state.
            if (getCurrentState() == TestifySessionStates.gameplay ||
                getCurrentState() == TestifySessionStates.gameplayPaused)
            {
                _timerKeeper.update();
                _recorderManager.update();
            }

            if (EditorDeleteOfflineTests)
            {
                EditorDeleteOfflineTests = false;
                _offlineSessionStore.getOfflineTests().Clear();
                _offlineSessionStore.saveOfflineStore();
            }

            if (EditorSimulateShakeActivation)
            {
                EditorSimulateShakeActivation = false;
                TestifyActivationListener.ForceSimulateShake = true;
            }
        }

        /// <summary>
        /// On suspend during recorded gameplay it logs a moment and stamps the suspend time. On
        /// resume outside the editor it pauses the session, shows the app-closed window and reports
        /// whether the recording is still usable. Example: suspended at 300 s and resumed at 400 s
        /// of unscaled time gives 100, within 120, so the recording counts as intact; resuming at
        /// 450 s gives 150 and counts as lost.
        /// </summary>
        void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                // Handled only while the recorder is actually running.
                if (_testifySettings.AllowScreenRecording && getCurrentState() == TestifySessionStates.gameplay && TSRBridge.getActiveState() == TSRBridge.RecordingStates.Running)
                {
                    logMoment("Testify", "App minimised");
                    
                    // only set the timestamp time if it hasn't been set. This makes sure the message box remains for 2 mins (as it's the last event the system receives)
                    if (_appClosedGUI == null)
                    {
                        _stateManager.setLastSuspendedTimestamp();    
                    }
                    
                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.applicationPaused);
                }
            }
            else
            {
                // Resume handling is skipped in the editor and whenever the recorder is still
                // initialising.
                if (!Application.isEditor && _testifySettings.AllowScreenRecording && getCurrentState() == TestifySessionStates.gameplay && TSRBridge.getActiveState() != TSRBridge.RecordingStates.Initialising)
                {
                    logMoment("Testify", "App resumed");
                    
                    if (_appClosedGUI == null)
                    {
                        _appClosedGUI = initChildMainWindow("GUI/Gameplay/pTestifyClosedAppGUI") as TestifyAppClosedGUI;
                        // Kept across scene loads so the message stays up through a level change.
                        DontDestroyOnLoad(_appClosedGUI.gameObject);
                        
                        // The static pauseSession sends SessionPausedEvent, and it runs only when
                        // the window is first created.
                        pauseSession(true);
                    }
                    
                    // Unscaled time is used because pausing changes the timescale.
                    var screenRecordingStillActive = Time.unscaledTime - _stateManager.getLastSuspendedTimestamp() <= 120;

                    _appClosedGUI.displayGUIWithScreenRecordingIntact(screenRecordingStillActive);

                    if (screenRecordingStillActive)
                    {
                        _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.applicationResumedMediaPresent);
                    }
                    else
                    {
                        _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.applicationResumedMediaLost);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed only while the journey is in Gameplay. Every shake sends a journey update,
        /// but the menu opens only in the gameplay state, so a shake while already paused does
        /// nothing more.
        /// </summary>
        void handleShakeActivationEvent()
        {
            _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.shakeEventTriggered, "Gameplay state is *" + _currentTestSessionState);

            if (_currentTestSessionState == TestifySessionStates.gameplay)
            {
                _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.shakeOverGameplay);
                pauseAndShowGUIInternal();
            }
        }
        
        /// <summary>
        /// Completes a session start. recordingReady needs both success and microphone permission,
        /// since the permission must equal true. Example: success true with permission false gives
        /// false; in Normal mode that stops the recording without saving, resets to ready and shows
        /// the permission window one frame later. Sandbox mode carries on either way.
        /// </summary>
        void handleRecordingStartedEvent(bool isSuccessful, bool hasMicrophonePermission)
        {
            var shouldRequestMicPerms = true;
            var recordingReady = isSuccessful && hasMicrophonePermission == shouldRequestMicPerms;

            if (getOpMode() == TestifyOpModes.Normal && !recordingReady)
            {
                _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.startScreenRecordingFailed);
                stopScreenRecordingInternal(false);
                reset();

                StartCoroutine(delayedPermissionGUIShow());
            }
            else
            {
                _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.startScreenRecordingOK);
                // The session clock and FPS sampling begin only once recording has started.
                _timerKeeper.markStartTime();
                _timerKeeper.RecordFPS = true;

                // Unpauses without events, which undoes the silent splash pause from
                // setInitialStateAndGUI. The journey then moves from NoSplash to Gameplay, which
                // subscribes shake handling.
                this.pauseSessionInternal(false, false);

                transitionToNextUserJourneyState();

                if (SessionStartedEvent != null)
                {
                    SessionStartedEvent();
                }
            }
        }
        #endregion

        #region internal core exposed functions

        // start or resume a session
        void startSessionInternal()
        {
            // Starting is allowed only from ready. The state is set to gameplay before recording
            // starts, because startScreenRecordingInternal does nothing in any other state; the
            // start then continues in handleRecordingStartedEvent.
            if (_currentTestSessionState == TestifySessionStates.ready)
            {
                _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.startSession);
                _currentTestSessionState = TestifySessionStates.gameplay;

                resetSessionRecordedVars();

                startScreenRecordingInternal(true);
            }
            else
            {
                TestifyTools.logWarning("Cannot start session as the platform isn't in a ready state. Current state is " + _currentTestSessionState);
            }
        }

        // pause session
        void pauseSessionInternal(bool pauseState, bool sendEventMessages = true)
        {
            // The cursor push or pop always happens. State, journey and events change only when
            // the state manager reports the timescale change took effect. Internal callers pass
            // sendEventMessages false, so the game's listeners see no pause or resume for those.
            if (pauseState)
            {
                _stateManager.pushCursorForTestifyMenu();

                if (_stateManager.updateTimeScaleForTestifyPausing())
                {
                    _currentTestSessionState = TestifySessionStates.gameplayPaused;

                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.pauseSessionForMenuOpen);
                   
                    if (sendEventMessages && SessionPausedEvent != null)
                    {
                        SessionPausedEvent(true);
                    }
                }
            }
            else
            {
                _stateManager.popCursorStatesForExitingTestifyMenu();

                if (_stateManager.updateTimeScaleForTestifyUnpausing())
                {
                    _currentTestSessionState = TestifySessionStates.gameplay;
                    
                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.resumeSessionForMenuClosed, "Time.timescale=" + Time.timeScale);

                    if (sendEventMessages && SessionPausedEvent != null)
                    {
                        SessionPausedEvent(false);
                    }
                }
            }
        }

        /// <summary>
        /// Pauses through the static pauseSession, so SessionPausedEvent is sent, and only then
        /// shows the pause menu.
        /// </summary>
        void pauseAndShowGUIInternal()
        {
			pauseSession(true);         
            _gameplayPauseGUI.gameObject.SetActive(true);
        }

        void fireUniqueIngameFeedbackInternal(string category, string eventName, string title, string body)
        {
            // Example: category "ui" and event "open" give the key "uiTESTIFY_BREAKopen". The key
            // is stored only when the feedback was recorded, so a call refused while feedback is
            // disabled can still succeed later.
            var dictKey = category + "TESTIFY_BREAK" + eventName;

            if (_currentTestSessionState == TestifySessionStates.gameplayPaused ||
                _currentTestSessionState == TestifySessionStates.gameplay)
            {
                if (!_firedUniqueEvents.ContainsKey(dictKey))
                {
                    if (fireIngameFeedbackInternal(category, eventName, title, body))
                    {
                        _firedUniqueEvents.Add(dictKey, true);
                    }
                }
            }
            else
            {
                TestifyTools.logWarning("Cannot fire ingame event (" + category + ", " + eventName +
                                   ") because a test session isn't running");
            }
        }

        /// <summary>
        /// Returns true when feedback is allowed and a session is running, whether a new entry was
        /// added or an identical one with the same category, name, title and body already existed.
        /// Returns false in every other case, and logs a warning only when feedback is allowed but
        /// no session runs.
        /// </summary>
        bool fireIngameFeedbackInternal(string category, string eventName, string title, string body)
        {
            if (_testifySettings.AllowIngameFeedback)
            {
                if (_currentTestSessionState == TestifySessionStates.gameplayPaused ||
                    _currentTestSessionState == TestifySessionStates.gameplay)
                {
                    var existingEvent = _feedbackResponses.Find(
                        loopedEvent =>
                            loopedEvent.getCategory() == category &&
                            loopedEvent.getName() == eventName &&
                            loopedEvent.getTitle() == title &&
                            loopedEvent.getBody() == body
                        );

                    if (existingEvent == null)
                    {
                        existingEvent = new TestifyIngameFeedback(category, eventName, title, body);
                        _feedbackResponses.Add(existingEvent);
                    }

                    return true;
                }
                else
                {
                    TestifyTools.logWarning("Cannot fire ingame event (" + category + ", " + eventName +
                                       ") because a test session isn't running");
                }
            }

            return false;
        }

        void logObservationInternal(TestifyObservation.Categories category,
                                             TestifyObservation.Priorities priority, string note)
        {
            // Unlike moments and highlights, observations are also accepted after gameplay ends,
            // while the post-game screens are showing. Null or empty notes are rejected.
            if ((_currentTestSessionState == TestifySessionStates.gameplayPaused ||
                 _currentTestSessionState == TestifySessionStates.gameplay ||
                 _currentTestSessionState == TestifySessionStates.gameplayEnded)
                )
            {
                if (!string.IsNullOrEmpty(note))
                {
                    _observations.Add(new TestifyObservation(category, priority, note));
                }
                else
                {
                    TestifyTools.logWarning(
                        "Cannot add observation, category and priority are undefined, or the note is an empty string");
                }
            }
            else
            {
                TestifyTools.logWarning("Cannot add observation unless a test is in progress");
            }
        }

        void logMomentInternal(string category, string value)
        {
            // Each moment is stamped with epoch milliseconds at the moment it is logged.
            if (_currentTestSessionState == TestifySessionStates.gameplayPaused ||
                _currentTestSessionState == TestifySessionStates.gameplay)
            {
                _moments.Add(new TestifyMoment(category, value, TestifyTools.getTimeSinceEpochM()));
            }
            else
            {
                TestifyTools.logWarning("Cannot log a moment unless there is gameplay running");
            }
        }

        void createHighlightInternal(string title, string note, TestifyHighlight.Categories category,
                                              TestifyHighlight.Priorities priority, long numSecondsLookback = 15, bool autoPin = false)
        {
            if (_currentTestSessionState == TestifySessionStates.gameplayPaused ||
                _currentTestSessionState == TestifySessionStates.gameplay)
            {
                // Example: logged at 100000 ms with a 15 s lookback gives 85000. If recording
                // began at 90000, the highlight starts at 90000 instead. Both the start stamp and
                // the log time are stored.
                var logTimeMS = TestifyTools.getTimeSinceEpochM();
                // look back the requested time, but never before the recording started
                var videoStamp = _recorderManager.getRecordingEpochMilliseconds();
                videoStamp = Math.Max(videoStamp, logTimeMS - numSecondsLookback * 1000);
                _highlights.Add(new TestifyHighlight(title, note, category, priority, autoPin, videoStamp, logTimeMS));
            }
            else
            {
                TestifyTools.logWarning("Cannot create a highlight unless there is gameplay running");
            }
        }

        void endGameplaySessionInternal()
        {
            // Ends play. It pauses silently if needed, marks the end time, stops and keeps the
            // recording, and moves the journey from Gameplay to the rating screen before telling
            // listeners.
            if (_currentTestSessionState == TestifySessionStates.gameplay ||
                _currentTestSessionState == TestifySessionStates.gameplayPaused)
            {
                _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.endGamplaySession);

                // if the gameplay stop is pausing, toggle the paused state and do no send event messages
                if (_currentTestSessionState != TestifySessionStates.gameplayPaused)
                {
                    // Pausing is skipped when already paused, so the state manager's pause step is
                    // not repeated, and no pause event is sent either way.
                    pauseSessionInternal(true, false);
                }

                _currentTestSessionState = TestifySessionStates.gameplayEnded;

                _timerKeeper.markGameplayEndTime();
                _timerKeeper.RecordFPS = false;

                // shouldSave true keeps the video for generateSubmissionData.
                stopScreenRecordingInternal(true);

                transitionToNextUserJourneyState();

                if (GameplaySessionEndedEvent != null)
                {
                    GameplaySessionEndedEvent();
                }
            }
            else
            {
                TestifyTools.logWarning("Cannot end gameplay session - no session is running");
            }
        }

        public void completeSession(FinishedGenerationDel callback)
        {
            // Valid only after gameplay has ended. The state becomes complete at once, but
            // SessionCompleteEvent and the callback run only after the recorder stops and the test
            // has been saved offline. The journey passes a callback that moves on to
            // SubmittingTest, whose upload step requires this complete state.
            if (_currentTestSessionState == TestifySessionStates.gameplayEnded)
            {
                _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.sessionComplete);

                _currentTestSessionState = TestifySessionStates.complete;
                _timerKeeper.markSessionOverTime();

                // store the finished test offline before it is uploaded
                safeGenerateAndSaveTest(delegate
                {
                    if (SessionCompleteEvent != null)
                    {
                        SessionCompleteEvent(true);
                    }

                    callback();
                });
            }
            else
            {
                TestifyTools.logWarning("Cannot complete session - there has been no gameplay session");
            }
        }

        void quitSessionInternal()
        {
            // Allowed in any state past ready, including paused, ended, complete and submitting.
            if (_currentTestSessionState != TestifySessionStates.Invalid &&
                _currentTestSessionState != TestifySessionStates.ready)
            {
                _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.quitSession);

                // cut short the screen recording, don't save the resulting video
                stopScreenRecordingInternal(false);

                // wait for platform to finish whatever activity it is doing
                StartCoroutine(waitForPlatformFinishedState(true,
                    delegate
                    {
                        // Any partial recording is deleted only after the recorder has stopped.
                        if (_recorderManager.hasRecording())
                        {
                            _recorderManager.deleteRecording(_recorderManager.getOutputFilePath());
                        }

                        if (SessionCompleteEvent != null)
                        {
                            SessionCompleteEvent(false);
                        }

                        // The quit ends by returning to ready, the same as after a failed
                        // recording start.
                        reset();
                    }));

            }
            else
            {
                TestifyTools.logWarning("Cannot quit session as there is no session running");
            }
        }

        #endregion

        #region internal recording control
        
        void startScreenRecordingInternal(bool requestMic)
        {
            // The guard relies on the caller having set gameplay first.
            if (_currentTestSessionState == TestifySessionStates.gameplay)
            {
                _recorderManager.startRecording(requestMic);
            }
        }
        
        void stopScreenRecordingInternal(bool shouldSave)
        {
            _recorderManager.stopRecording(shouldSave);
        }

        #endregion

        #region Wiring and Firing

        /// <summary>
        /// Returns to the ready state with all GUI hidden and game time and cursor restored.
        /// Collected session data is not cleared here; that waits for the next
        /// startSessionInternal.
        /// </summary>
        public void reset()
        {
            if (BeforeTestifyResetEvent != null)
            {
                BeforeTestifyResetEvent();
            }

            _stateManager.resetCursor();
            _stateManager.resetTimescale();
            _timerKeeper.RecordFPS = false;

            // Removing a handler that is not subscribed is a no-op, so this is harmless when the
            // journey has already unsubscribed it.
            TestifyActivationListener.ShakeActivationEvent -= handleShakeActivationEvent;

            disableAllGUI();

            // reset the GUI
            setInitialStateAndGUI();
            // Runs before delayedShowLanding's end-of-frame setup, so the landing window is reset
            // first and then prepared for the new session.
            _landingGUI.reset();
        }

        private void setInitialStateAndGUI()
        {
            // With AutoShowSplash the session is paused silently and the landing window appears at
            // the end of the frame. In both branches the journey starts at NoSplash and the state
            // becomes ready before TestifyReadyEvent fires.
            if (_testifySettings.AutoShowSplash)
            {
                // NOTE: Don't send the Pause Event messages. We don't want to confuse the developers event system at this stage.
                // pause the session until user hits go
                pauseSessionInternal(true, false);
                // must wait for prefabs to instantiate
                StartCoroutine(delayedShowLanding());

                _currentJourneyState = TestifyJourneyFlows.NoSplash;
            }
            else
            {
                _currentJourneyState = TestifyJourneyFlows.NoSplash;
            }

            _currentTestSessionState = TestifySessionStates.ready;

            if (TestifyReadyEvent != null)
            {
                TestifyReadyEvent();
            }
        }

        /// <summary>
        /// Deferred to the end of the frame so the landing window is set up only after the current
        /// frame's work, including _landingGUI.reset in reset.
        /// </summary>
        private IEnumerator delayedShowLanding()
        {
            yield return new WaitForEndOfFrame();
            _landingGUI.setupForSessionReady();
            _landingGUI.gameObject.SetActive(true);
        }

        /// <summary>
        /// Loads a prefab from Resources, parents it here and hands the window this manager.
        /// Callers cast the result with as, so a window component of another type gives null at the
        /// call site.
        /// </summary>
        private TestifyMainGUIWindow initChildMainWindow(string resourcePath)
        {
            var instance = instantiateAndChildResourceObject(resourcePath);
            var guiWindow = instance.GetComponent<TestifyMainGUIWindow>();
            guiWindow.initWithTestify(this);

            return guiWindow;
        }

        private GameObject instantiateAndChildResourceObject(string resourcePath)
        {
            GameObject instance = Instantiate(Resources.Load(resourcePath)) as GameObject;
            instance.transform.SetParent(this.transform);
            return instance;
        }

        /// <summary>
        /// Runs at the end of the frame, after reset has hidden the GUI, then shows the permission
        /// window, which is kept across scene loads.
        /// </summary>
        private IEnumerator delayedPermissionGUIShow()
        {
            yield return new WaitForEndOfFrame();
            TestifyMainGUIWindow permissionGUI = initChildMainWindow("GUI/Landing/pTestifyPermissionGUI");
            DontDestroyOnLoad(permissionGUI.gameObject);
        }

        /// <summary>
        /// Needs initGuiObjects to have run, since every field here is dereferenced.
        /// </summary>
        private void disableAllGUI()
        {
            _userSurveyGUI.gameObject.SetActive(false);
            _submissionGUI.gameObject.SetActive(false);
            _landingGUI.gameObject.SetActive(false);
            _gameplayPauseGUI.gameObject.SetActive(false);
            _processingGUI.SetActive(false);
        }

        /// <summary>
        /// Advances one step of the fixed post-gameplay sequence and returns the state afterwards;
        /// optional steps are skipped by calling itself again. Example: with no survey questions
        /// and no mailing-list prompt, RateGame turns into UserSurvey, then MailingList, then
        /// SubmittingTest in one call. The call returns SubmittingTest because the field is read
        /// after the recursion.
        /// </summary>
        public TestifyJourneyFlows transitionToNextUserJourneyState()
        {
            switch (_currentJourneyState)
            {
                // This case also matches Splash and PreGameplay, which share its value.
                case TestifyJourneyFlows.NoSplash:
                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.startGameplay);
                    _currentJourneyState = TestifyJourneyFlows.Gameplay;

                    // Shake handling stays active only from here until the Gameplay case below
                    // removes it.
                    TestifyActivationListener.ShakeActivationEvent += handleShakeActivationEvent;
                    break;
                case TestifyJourneyFlows.Gameplay:
                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.completeGameplay);
                    _currentJourneyState = TestifyJourneyFlows.RateGame;

                    TestifyActivationListener.ShakeActivationEvent -= handleShakeActivationEvent;

                    _gameplayPauseGUI.gameObject.SetActive(false);

                    _submissionGUI.gameObject.SetActive(true);
                    _submissionGUI.goToSurveyState(TestifySubmissionGUI.SubmissionStates.Rate);
                    break;
                case TestifyJourneyFlows.RateGame:
                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.completeRateGame);
                    _currentJourneyState = TestifyJourneyFlows.UserSurvey;

                    _submissionGUI.gameObject.SetActive(false);

                    // The survey is shown only when settings enable it and the test has at least
                    // one question.
                    if (_testifySettings.ShowUserSurveyPanel && getCurrentSession().Questions.Length > 0)
                    {
                        _userSurveyGUI.gameObject.SetActive(true);
                        _userSurveyGUI.initWithQuestions(getCurrentSession().Questions);
                    }
                    else
                    {
                        transitionToNextUserJourneyState(); // skip the survey state completely
                    }


                    break;
                case TestifyJourneyFlows.UserSurvey:
                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.completeUserSurvey);
                    _userSurveyGUI.gameObject.SetActive(false);

                    _currentJourneyState = TestifyJourneyFlows.MailingList;

                    if (_testifySettings.ShowMailingListPrompt)
                    {
                        _submissionGUI.gameObject.SetActive(true);
                        _submissionGUI.goToSurveyState(TestifySubmissionGUI.SubmissionStates.Signup);
                    }
                    else
                    {
                        transitionToNextUserJourneyState(); // skip the mailing list entirely
                    }
                    break;
                case TestifyJourneyFlows.MailingList:
                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.completeMailingList);
                    _currentJourneyState = TestifyJourneyFlows.SubmittingTest;

                    // The next step waits for the save, and completeSession's callback then moves
                    // on to the upload.
                    completeSession(
                        delegate
                        {
                            transitionToNextUserJourneyState();
                        });

                    break;
                case TestifyJourneyFlows.SubmittingTest:
                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.uploadingSession);

                    _submissionGUI.gameObject.SetActive(true);
                    startUploadWithCurrentSessionTest();
                    // The estimate covers all offline tests, including the one just saved, since
                    // they are uploaded together.
                    _submissionGUI.SubmittingSurveyOverlayPanel.resetForMbToUpload(_offlineSessionStore.estimateUploadSizeAllTestsMB());
                    break;
            }

            return _currentJourneyState;
        }

        /// <summary>
        /// Builds the session JSON under a single sessiondata node: tool version, test info, survey
        /// feedback, each in-game feedback entry, each observation, FPS and device info, session
        /// timers, moments and tester data. Highlights go only into the video metadata, which is
        /// built and linked only when a recording exists.
        /// </summary>
        private TestPODO generateSubmissionData()
        {
            var feedback = getSessionFeedback();

            // build the test json to be stored
            JSONNode submissionNode = JSON.Parse("{\"sessiondata\"}");

            submissionNode["sessiondata"]["tool_version"] = Testify.APIVersion.ToString();
            _testifySettings.appendTestInfoToSubmisionJSON(submissionNode["sessiondata"].AsObject);
            feedback.appendFeedbackToSubmissionNode(submissionNode["sessiondata"].AsObject);

            foreach (TestifyIngameFeedback ingameFeedback in _feedbackResponses)
            {
                ingameFeedback.appendEventToSubmisionJSON(submissionNode["sessiondata"]["user_feedback"]);
            }

            foreach (TestifyObservation observation in _observations)
            {
                observation.appendObservationToSubmisionJSON(submissionNode["sessiondata"]["qa_feedback"].AsObject);
            }

            _timerKeeper.appendFPSToSubmissionNode(submissionNode["sessiondata"]["device_info"].AsObject);
            _timerKeeper.appendSessionTimersToSubmissionNode(
                submissionNode["sessiondata"]["session_analytics"].AsObject);
            TestifyDemographic.appendDeviceInfoToJSON(submissionNode["sessiondata"]["device_info"].AsObject);
            TestifyMoment.appendMomentsToSubmissionNode(submissionNode["sessiondata"].AsObject, _moments);
            _testerData.appendFeedbackToSubmissionNode(submissionNode["sessiondata"].AsObject);

            // The session JSON is turned into a string here, so nothing appended to the node after
            // this line reaches the test.
            TestPODO finalTest = new TestPODO(submissionNode.ToString());

            // build the info about the video
            if (_recorderManager.hasRecording())
            {
                JSONNode bodyNode = JSON.Parse("{}");

                _recorderManager.appendVideoMetaToJSON(bodyNode.AsObject);
                _timerKeeper.appendSampledFPSToVideoMetaNode(bodyNode.AsObject);
                TestifyHighlight.appendMomentsToSubmissionNode(bodyNode.AsObject, _highlights);

                // The video record carries its own metadata string and the recording's file path.
                var videoPod = new VideoPODO(bodyNode.ToString(), _recorderManager.getOutputFilePath());
                _testifySettings.assignTestInfoToVideoMeta(videoPod);

                finalTest.linkVideoToTest(videoPod);
            }

            return finalTest;
        }

        /// <summary>
        /// Forces a full garbage collection and waits for finalizers. It then waits, with the
        /// processing window shown, until the recorder stops, so the recording is finished before
        /// generateSubmissionData reads it. The test is saved to the offline store before the
        /// callback runs.
        /// </summary>
        private void safeGenerateAndSaveTest(FinishedGenerationDel callback)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            StartCoroutine(waitForPlatformFinishedState(true, delegate
            {
                var finalTest = generateSubmissionData();

                _offlineSessionStore.addOfflineTest(finalTest);
                _offlineSessionStore.saveOfflineStore();

                callback();
            }));
        }

        public void startUploadWithCurrentSessionTest()
        {
            // Requires complete, then moves to submitting, so a second call is refused. The
            // current test is not sent on its own: it was saved offline, and the upload manager
            // submits all stored tests.
            if (_currentTestSessionState == TestifySessionStates.complete)
            {
                _currentTestSessionState = TestifySessionStates.submitting;

                if (SessionWillUploadEvent != null)
                {
                    SessionWillUploadEvent();
                }

                // Repeated error logs are flushed both before and after the upload.
                _journeyTracker.flushRepeatedErrorLogs();
                _uploadManager.invokeSubmitAllOfflineTests((connectionMade, lastMessage, testStored) =>
                {
                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.sessionUploadComplete, "Connection made? *" + connectionMade + "* last message? *" + lastMessage + "* test stored offline? *" + testStored);

                    if (SessionUploadCompleteEvent != null)
                    {
                        SessionUploadCompleteEvent(connectionMade, lastMessage, testStored);
                    }

                    _journeyTracker.flushRepeatedErrorLogs();
                });
            }
            else
            {
                TestifyTools.logWarning("Cannot submit session - it has not been completed yet");
            }
        }

        /// <summary>
        /// Unlike the current-session upload, this has no state check and leaves the session state
        /// unchanged; it is also started on boot when offline tests exist. Completion raises
        /// SessionOfflineUploadCompleteEvent with only the success flag.
        /// </summary>
        public void startUploadOfflineTests()
        {
            _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.uploadOfflineTestsStart);
            if (SessionWillUploadEvent != null)
            {
                SessionWillUploadEvent();
            }

            _journeyTracker.flushRepeatedErrorLogs();
            _uploadManager.invokeSubmitAllOfflineTests(
                (success, numAccepted, finalTestRejected, lastMessage) =>
                {
                    _journeyTracker.triggerJourneyUpdate((int) JourneyUpdate.UpdateEnum.uploadOfflineTestsStop, "Success? *" + success + "* last message? *" + lastMessage + "* final test rejected?? *" + finalTestRejected + "* num tests accepted? *" + numAccepted);

                    if (SessionOfflineUploadCompleteEvent != null)
                    {
                        SessionOfflineUploadCompleteEvent(success);
                    }

                    _journeyTracker.flushRepeatedErrorLogs();
                }
                );
        }

        /// <summary>
        /// Cancels the upload manager's main upload request and flushes logs; the session state is
        /// left as it was.
        /// </summary>
        public void cancelUploads()
        {
            _uploadManager.cancelMainUploadWWW();
            _journeyTracker.flushRepeatedErrorLogs();
        }

        /// <summary>
        /// Destroys the manager and reports failure. Unity performs the destroy at the end of the
        /// frame, so TestifyInitialisedEvent listeners run while the instance still exists.
        /// </summary>
        private void abortInitialisationOfTestify(string reason)
        {
            Destroy(gameObject);

            if (TestifyInitialisedEvent != null)
            {
                TestifyInitialisedEvent(false, reason);
            }
        }

        #endregion

        #region survey

        TestifySessionFeedback getSessionFeedback()
        {
            var feedback = new TestifySessionFeedback();

            // A partly answered survey contributes nothing, and the feedback object is returned
            // empty.
            if (_userSurveyGUI.isAllQuestionsAnswered())
            {
                feedback.setUserFeedback(_userSurveyGUI.getAnswers());
            }

            return feedback;
        }

        #endregion

        #region accessor
        /// <summary>
        /// Returns the test held in the settings, whose Questions feed the survey step.
        /// </summary>
        public TestifyTest getCurrentSession()
        {
            return _testifySettings.Test;
        }
        #endregion

        #region helpers
        /// <summary>
        /// Polls the recorder once per frame until it stops, optionally showing the processing
        /// window meanwhile, then runs the callback. Used before saving a finished test and before
        /// discarding a quit session.
        /// </summary>
        private IEnumerator waitForPlatformFinishedState(bool showProcessingGUI, Action finishedCallback)
        {
            if (showProcessingGUI)
            {
                _processingGUI.SetActive(true);
            }

            while (TSRBridge.isRecording())
            {
                yield return new WaitForEndOfFrame();
            }

            if (showProcessingGUI)
            {
                _processingGUI.SetActive(false);
            }

            finishedCallback();
        }
        #endregion


        /// <summary>
        /// Read once from the TESTIFY_API_DOMAIN environment variable, with the built-in domain
        /// used when it is unset. The download, journey tracking, validation and upload components
        /// all use it.
        /// </summary>
        private static string _apiDomain = Environment.GetEnvironmentVariable("TESTIFY_API_DOMAIN") ?? "https://admin.sdk-portal.example/api";
        
        #region Static accessors (highly mirror internal API)

        #region session
        /// <summary>
        /// The static entry points follow one pattern: with no shared instance they log and return,
        /// and otherwise they call the matching instance method.
        /// </summary>
        public static void uploadOfflineTests()
        {
            if (isSet())
            {
                Testify session = getShared();
                session.startUploadOfflineTests();
            }
            else
            {
                TestifyTools.logMesssage("No session running, cannot uploadOfflineTests");
            }
        }
        #endregion
        
        #region start a new session
        public static void startSession()
        {
            if (isSet())
            {
                Testify session = getShared();
                session.startSessionInternal();
            }
            else
            {
                TestifyTools.logMesssage("No session running, cannot startSession");
            }
        }
        #endregion

        #region pause a session
        /// <summary>
        /// A pause through here sends SessionPausedEvent when the state changes, unlike the
        /// internal silent pauses.
        /// </summary>
        public static void pauseSession(bool pauseState)
        {
            if (isSet())
            {
                Testify session = getShared();
                session.pauseSessionInternal(pauseState);
            }
            else
            {
                TestifyTools.logMesssage("No session running, cannot pauseSession (" + pauseState + ")");
            }
        }
        #endregion

        #region pause session and show gui
        public static void pauseAndShowMenu()
        {
            if (isSet())
            {
                Testify session = getShared();
                session.pauseAndShowGUIInternal();
            }
            else
            {
                TestifyTools.logMesssage("No session running, cannot pauseAndShowMenu");
            }
        }

        #endregion

        #region fire ingame event
        /// <summary>
        /// Only logs; neither of the internal feedback methods is called from here.
        /// </summary>
        [Obsolete("Ingame feedback is being reworked and is currently unavailable")]
        public static void fireIngameFeedback(string category, string eventName, string title, string body)
        {
            if (isSet())
            {
                TestifyTools.logMesssage("fireIngameFeedback is disabled in this version as it is being reworked");
            }
            else
            {
                TestifyTools.logMesssage("No session running, cannot fireIngameFeedback");
            }
        }

        [Obsolete("Ingame feedback is being reworked and is currently unavailable")]
        public static void fireUniqueIngameFeedback(string category, string eventName, string title, string body)
        {
            if (isSet())
            {
                TestifyTools.logMesssage("fireIngameFeedback is disabled in this version as it is being reworked");
            }
            else
            {
                TestifyTools.logMesssage("No session running, cannot fireUniqueIngameFeedback");
            }
        }

        #endregion

        #region create video highlight

        /// <summary>
        /// numSecondsLookback is in seconds and is clamped to the recording start inside
        /// createHighlightInternal.
        /// </summary>
        public static void createVideoHighlight(string title, string note, TestifyHighlight.Categories category,
                                                TestifyHighlight.Priorities priority, long numSecondsLookback = 15,
                                                bool autoPin = false)
        {
            if (isSet())
            {
                Testify session = getShared();
                session.createHighlightInternal(title, note, category, priority, numSecondsLookback, autoPin);
            }
            else
            {
                TestifyTools.logMesssage("No session running, cannot createVideoHighlight");
            }
        }

        #endregion

        #region madlib moments

        /// <summary>
        /// Also used internally for the app minimised and resumed moments.
        /// </summary>
        public static void logMoment(string category, string value)
        {
            if (isSet())
            {
                Testify session = getShared();
                session.logMomentInternal(category, value);
            }
            else
            {
                TestifyTools.logMesssage("No session running, cannot logMoment");
            }
        }
        #endregion

        #region end gameplay session
        public static void endGameplaySession()
        {
            if (isSet())
            {
                Testify session = getShared();
                session.endGameplaySessionInternal();
            }
            else
            {
                TestifyTools.logMesssage("No session running, cannot endGameplaySession");
            }
        }
        #endregion

        #region quit session early

        public static void quitSession()
        {
            if (isSet())
            {
                Testify session = getShared();
                session.quitSessionInternal();
            }
            else
            {
                TestifyTools.logMesssage("No session running, cannot quitSession");
            }
        }
        #endregion

        #region accessors
        /// <summary>
        /// Invalid means no shared instance exists.
        /// </summary>
        public static TestifySessionStates getCurrentState()
        {
            if (isSet())
            {
                Testify session = getShared();
                return session._currentTestSessionState;
            }
            else
            {
                return TestifySessionStates.Invalid;
            }
        }

        /// <summary>
        /// Counts as set only when getShared, called with true, returns a non-null instance.
        /// </summary>
        public static bool isSet()
        {
            return getShared(true) != null;
        }

        /// <summary>
        /// Returns -1 when no instance exists, which is distinct from zero stored tests.
        /// </summary>
        public static int getNumOfflineTests()
        {
            if (isSet())
            {
                Testify session = getShared();
                return session._offlineSessionStore.getOfflineTests().Count;
            }
            else
            {
                return -1;
            }
        }

        public TestifyTestSettings getSettings()
        {
            return _testifySettings;
        }

        public TestifyTester getTesterObject()
        {
            return _testerData;
        }

        /// <summary>
        /// Invalid when no instance exists; otherwise Normal or Sandbox as chosen during
        /// initialisation.
        /// </summary>
        public static TestifyOpModes getOpMode()
        {
            if (isSet())
            {
                Testify session = getShared();
                return session._opMode;
            }
            else
            {
                return TestifyOpModes.Invalid;
            }
        }
        #endregion

        #endregion
    }
}

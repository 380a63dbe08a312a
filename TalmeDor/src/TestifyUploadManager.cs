using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using TalmeDor.TestifyDataObjects;
using TalmeDor.Tools;
using TalmeDor.SimpleJSON;
using TalmeDor.SessionClasses;

namespace TalmeDor
{
    /// <summary>
	/// Manager handling the offline store, when to perform uploads of stored tests, and retry logic
	/// </summary>
	public sealed class TestifyUploadManager: MonoBehaviour
	{
		// Byte array of our readable video data
		private byte[] _sharedDataBuffer;
		
		// WWW object representin our current upload request
		private WWW _testUploadRequest;

        // Need to keep access to the stream so we can close it between uploads
		private FileStream _fileStream;

		/// <summary>
		/// Kept so cancelMainUploadWWW can report an interruption to whichever step was running
		/// when the cancel happened.
		/// </summary>
		private TestUploadCallbackDel _lastCallback;

		public delegate void TestUploadCallbackDel(bool connectionSuccess, bool testAccepted, string message);

		public delegate void OfflineUploadCallbackDel(bool connectionSuccess, int numTestsUploaded, bool finalTestRejected, string lastMessage);

		private string _apiDomain;

		private TestifyOfflineTestStore _testStore;

		private SessionClasses.TestifySRManager _recordingManager;
		
		/// <summary>
		/// Action fired for every chunk of bytes that got uploaded (not for the main test)
		/// </summary>
		/// <param name="bytesUploaded">Bytes uploaded.</param>
		public delegate void UploadedVideoChunkDel(int bytesUploaded);
		public static event UploadedVideoChunkDel UploadedChunkEvent;
		
		/// <summary>
		/// Chunk sizes are in bytes. A resumed upload works out its chunk index from
		/// NumBytesUploaded divided by the current size, so changing a size between attempts shifts
		/// the chunk numbering.
		/// </summary>
		public static int MobileNumBytesPerChunk = 1000000;
		public static int DesktopNumBytesPerChunk = 8000000;
		
		public void init(string apiDomain, TestifyOfflineTestStore offlineStore, SessionClasses.TestifySRManager recordingManager)
		{
			_apiDomain = apiDomain;
			_testStore = offlineStore;
			_recordingManager = recordingManager;

			// The buffer is allocated here so the first upload does not have to allocate a full
			// chunk mid-session.
			_getDataBuffer(getChunkSizeToUse());
		}
		
		public void invokeSubmitAllOfflineTests(Testify.SessionUploadCompleteDel uploadDelegate)
		{
			StartCoroutine(submitOfflineTestsWithRecent(uploadDelegate));
		}

		public void invokeSubmitAllOfflineTests(OfflineUploadCallbackDel uploadDelegate)
		{
			StartCoroutine(submitOfflineTests(uploadDelegate));
		}
		
		// Submit reference to the video we will eventually upload to Testify
		IEnumerator submitScreenRecordingAction(TestPODO test, TestUploadCallbackDel callback)
		{
			string message = string.Empty;

			bool connectionMade = false;

			bool testAccepted = false;

			_lastCallback = callback;

			string postURL = _apiDomain + "/game/submit-screen-recording";

			WWWForm form = new WWWForm();
			form.AddField("api-key", test.VideoData.APIKey);
			form.AddField("request", test.VideoData.VideoMetaData);

			assignMainUploadWWW( postURL, form );
			yield return _testUploadRequest;
			
			// Was there an error upon submitting the screen recording data?
			if( _testUploadRequest == null || 
					!string.IsNullOrEmpty( _testUploadRequest.error ) || 
					string.IsNullOrEmpty( _testUploadRequest.text ) )
			{
				if(_testUploadRequest != null && _testUploadRequest.error != null)
				{
					TestifyTools.logWarning( "Testify Test Video meta data upload Error: " + _testUploadRequest.error );
				}
				else
				{
					TestifyTools.logWarning( "Testify Test Video meta data upload Interrupted" );
				}

                message = "Failed to add video to Testify";
			}
			else
			{
                connectionMade = true;

                JSONNode jsonData = JSON.Parse( _testUploadRequest.text );
								
				var submissionResult = jsonData[ "success" ].Value;
				if( submissionResult.Equals( "false" ) )
				{
					message = jsonData[ "msg" ].Value;                  
                    TestifyTools.logMesssage( "Testify Test Video meta data upload Error: '" + message + "'. Unable to link Test Video to Test" );

                    // If the server says retry, blocked connection permitting, we will always try. 
                    string canRetry = jsonData[ "retry" ].Value;
                    if( canRetry.Equals( "true" ) )
                    {
                        // A retryable rejection is reported as no connection, so the caller keeps
                        // the test and stops for now instead of dropping it.
                        connectionMade = false;
                    }
				}
				else
				{
					// add video to server success
					testAccepted = true;
				}
			}

			callback( connectionMade, testAccepted, message );
		}

        // This function uploads the given file to Testify
		IEnumerator uploadVideoToTestify(TestPODO test, TestUploadCallbackDel callback)
		{
			string message = string.Empty;

			bool connectionMade = false;

			bool testAccepted = false;

			_lastCallback = callback;

			string postURL = _apiDomain + "/game/submit-screen-video";

			string destinationVideoFile = test.VideoData.TestSessionID + ".mp4";
			
			// Memory is collected before and after a few frames so the large chunk buffer and file
			// read have room on constrained devices.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			
			yield return new WaitForEndOfFrame(); // "Fixes" windows phone crash in web player
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			GC.Collect();
			GC.WaitForPendingFinalizers();
			
            try
            {
                // Read in the file from the persistent data storage directory 
                string videoURL = test.VideoData.getFileURLOnDevice();
                _fileStream = File.Open(videoURL, FileMode.Open);
            }
            catch(Exception e)
            {
                // Failed to find mp4 file.
                // This could happen if the file location on the device has changed, 
                // or the delete has failed on a previous test, this test will no longer be uploaded
                TestifyTools.logMesssage( "Testify Test Video data upload Error: '" + e + "'" );

                message = "There was a problem loading your screen recording";
                        
                // A missing file is reported as connected but not accepted, so the caller removes
                // this test instead of retrying it forever.
                connectionMade = true;
                                        
                testAccepted = false;

                callback( connectionMade, testAccepted, message );

                yield break;
            }

			// set file stream to resume from where we left off
			_fileStream.Seek( test.VideoData.NumBytesUploaded, SeekOrigin.Begin );
			
			int chunkSizeToUse = getChunkSizeToUse();
			
			long numBytesToRead = _fileStream.Length - test.VideoData.NumBytesUploaded;
			
			byte[] dataBuffer = _getDataBuffer(chunkSizeToUse);

			while(numBytesToRead > 0)
			{
                int bytesRead = -1;

                try
                {
				    // Read may return fewer bytes than asked even before the end of the file. Such
				    // a short read is sent as the copied remainder block.
				    bytesRead = _fileStream.Read(dataBuffer, 0, chunkSizeToUse);
                }
                catch(Exception e)
                {
                    TestifyTools.logMesssage( "Testify Test Video data parsing Error: '" + e + "'" );

                    message = "There was a problem loading your screen recording";
                        
                    connectionMade = true;
                                        
                    testAccepted = false;

                    _fileStream.Close();

                    break;
                }
				
				byte[] dataToUpload;
				
				// Determine if we are sending a full block, or if this is just a remainder block
				if(bytesRead < chunkSizeToUse)
				{
					// last chunk
					dataToUpload = new byte[bytesRead];
					
					for(int i = 0; i < bytesRead; ++i)
					{
						dataToUpload[i] = dataBuffer[i];
					}
				}
				else
				{
					// Send our data in the full chunkified size
					dataToUpload = dataBuffer;
				}
				
				// Calcualte our current position chunk-wise
				int currentFileChunk = test.VideoData.NumBytesUploaded / chunkSizeToUse;
				// Integer division gives the index of the final chunk. For example, a 2,500,000
				// byte file with 1,000,000 byte chunks has chunks 0, 1 and 2, and finalName is
				// added on chunk 2; a 2,000,000 byte file has chunks 0 and 1 and gets it on chunk 1.
				int totalFileChunks = (int)( ( _fileStream.Length - 1 ) / chunkSizeToUse );

				// Build our upload form
				WWWForm form = new WWWForm();
				form.AddField( "api-key", test.VideoData.APIKey );
				form.AddField( "sessionID", test.VideoData.TestSessionID );

				// Add our data
				form.AddBinaryData(
						"videoData" + currentFileChunk,
						dataToUpload,
						"data" + currentFileChunk );

				
				// if this is the last chunk, add the file name so the server knows what the final file should be called
				if(currentFileChunk == totalFileChunks)
				{
					// add final name
					form.AddField("finalName", destinationVideoFile);
				}

				// Send our upload request
				assignMainUploadWWW( postURL, form);
				yield return _testUploadRequest;
				
				// Was there an error?
				if( _testUploadRequest == null || 
						!string.IsNullOrEmpty( _testUploadRequest.error ) || 
						string.IsNullOrEmpty( _testUploadRequest.text ) )
				{
					if(_testUploadRequest != null  && _testUploadRequest.error != null)
					{
						TestifyTools.logWarning( "Testify Test Video data upload Error: " + _testUploadRequest.error );
					}
					else
					{
						TestifyTools.logWarning( "Testify Test Video data upload Interrupted" );
					}

                    message = "Failed to upload screen recording to Testify";

                    connectionMade = false;
					
					// Something is not right, we will gracefully exit, but keep the already uploaded parts, and continue it later.
					break;
				}

                connectionMade = true;

                JSONNode jsonData = JSON.Parse( _testUploadRequest.text );

                string submissionResult = jsonData[ "success" ].Value;
                if( submissionResult.Equals( "false" ) )
                {
					message = jsonData[ "msg" ].Value; 
                    TestifyTools.logMesssage( "Testify Test Video data upload Error: '" + message + "'" );

                    testAccepted = false;

                    // If the server says retry, blocked connection permitting, we will always try. 
                    string canRetry = jsonData[ "retry" ].Value;
                    if( canRetry.Equals( "true" ) )
                    {
                        connectionMade = false;
                    }

                    break;
                }
                else
                {   
                    // must be success
                    testAccepted = true;

                    _testUploadRequest.Dispose();

                    _testUploadRequest = null;

					dataToUpload = null; // allow buffer to be collected
					
					GC.Collect();
					GC.WaitForPendingFinalizers();
                }

                // once the server has accepted this chunk, update how far we got. It may get tiresome on slow connections to send thousands of database updates
                test.VideoData.NumBytesUploaded += bytesRead;

                numBytesToRead -= bytesRead;

                if(UploadedChunkEvent != null)
				{	
					UploadedChunkEvent(bytesRead);
				}
				
				// only saves file after 1 chunk, mainly for continual saving when recovering a long download over slow connection
				if(numBytesToRead > 0)
				{
					_testStore.saveOfflineStore();
				}
            }				
			
			if(_fileStream != null)
			{
				_fileStream.Close();
			}

			callback( connectionMade, testAccepted, message );
         }

		/// <summary>
		/// Upload the video portion of the test. If needed, submits link between video file and the test to be sent next
		/// </summary>
		/// <returns>The video portion of test.</returns>
		/// <param name="testToUpload">Test to upload.</param>
		/// <param name="callback">Callback.</param>
		IEnumerator uploadVideoPortionOfTest(TestPODO testToUpload, TestUploadCallbackDel callback)
		{
			string message = string.Empty;
			
			bool connectionMade = false;
			
			bool testAccepted = false;
			
			_lastCallback = callback;
			
			// Save changes to state
			_testStore.saveOfflineStore();
			
			// Put test link request first if needed
			// Has the video file being successfully linked to the test?
			if(!testToUpload.VideoData.HasLinkedToTest)
			{
				// Connection not successful yet
				// Time to try to upload the screen recording
				yield return StartCoroutine(
					submitScreenRecordingAction(testToUpload, 
                               delegate(bool connResult, bool accepted, string serverResponse)
                {
                    connectionMade = connResult;
                    
                    testAccepted = accepted;
                    
                    message = serverResponse;

					// A link is recorded whenever the connection was made, even if the server
					// rejected it. A rejected link is then not sent again.
					testToUpload.VideoData.HasLinkedToTest = connectionMade;

					_testStore.saveOfflineStore();
                })
				);
			}
			else
			{
				connectionMade = true;

				testAccepted = true;
			}
			
            // Continue uploading if we can
            if(connectionMade && testAccepted)
            {
			    yield return StartCoroutine( 
                        uploadVideoToTestify(testToUpload, 
					       delegate(bool connResult, bool accepted, string serverResponse)
					       {
						      connectionMade = connResult;
						 
						      testAccepted = accepted;
						 
					    	  message = serverResponse;
						
							  // Any reply from the server, whether accepted or rejected, ends this
							  // video, so the local file is deleted. A lost connection keeps the
							  // file so it can resume.
							  if(connectionMade)
							  {

							  	testToUpload.VideoData.HasUploadedVideo = true;
							  	if (!testAccepted)
							  	{
							  		testToUpload.HasVideo = false;
							  	}

                                    // Delete this recording from the device's persistent store.
                                    _recordingManager.deleteRecording(testToUpload.VideoData.getFileURLOnDevice());
                              }

                                // save changes
                                _testStore.saveOfflineStore();
		        			})
                );
            }
				
			callback( connectionMade, testAccepted, message );
		}
		
		IEnumerator uploadTest(TestPODO testToUpload, TestUploadCallbackDel callback)
		{
			string message = string.Empty;

			bool connectionMade = false;

			bool testAccepted = false;

			_lastCallback = callback;

            // In sandbox mode the test is reported as connected but rejected, so the caller
            // removes it from the queue and deletes its local recording.
            if(Testify.getOpMode() == Testify.TestifyOpModes.Sandbox)
            {
                // remove all associated data, and finish, cannot upload in sandbox mode
                cleanupAllTestData(testToUpload);

                callback( true, false, "Tests can not be uploaded in Sandbox Mode" );

                yield break;
            }

			// Has the main test object been successfully uploaded?
			if(!testToUpload.HasUploadedMainTest)
			{
				// Nope, this is the first attempt
					
				// Try submitting main test object.
                string postURL = _apiDomain + "/game/submit-session";

				// Upload our test data
				WWWForm form = new WWWForm();
				form.AddField( "request", testToUpload.MainTestData );
				
				assignMainUploadWWW( postURL, form );
                yield return _testUploadRequest;

                // Was there an error upon submitting the test?
                if( _testUploadRequest == null || 
				    	!string.IsNullOrEmpty( _testUploadRequest.error ) || 
				    	string.IsNullOrEmpty( _testUploadRequest.text ) )
                {
					message = string.Empty;

					if(_testUploadRequest != null && _testUploadRequest.error != null)
					{
						TestifyTools.logWarning( "Testify Core Test data upload Error: " + _testUploadRequest.error );
					}
					else
					{
						TestifyTools.logWarning( "Testify Core Test data upload Interrupted" );
					}
                }
                else
                {
                    JSONNode jsonData = JSON.Parse( _testUploadRequest.text );

                    connectionMade = true;
					
					var submissionResult = jsonData[ "success" ].Value;
					if( submissionResult.Equals( "false" ) )
					{
						message = jsonData[ "msg" ].Value;
						// If the server says retry, blocked connection permitting, we will always try. 
						string canRetry = jsonData[ "retry" ].Value;
						// A retryable rejection leaves the test queued. Any other rejection
						// deletes its video and reports connected but not accepted, which removes
						// the test.
						if( canRetry.Equals( "true" ) )
						{
							connectionMade = false;
						}
						else
						{
							// remove all associated data, we will not try again
							cleanupAllTestData(testToUpload);

							TestifyTools.logMesssage( "Testify Main Test data upload Error: '" + message + "'. Removing test (rejected by server)" );
						}
					}
					else
					{
						// update our test data (this will rebuild the MainTestData json string
						testAccepted = true;
						// The session ID returned by the server must be stored before the video
						// steps, which send it with the link request and every chunk.
						testToUpload.updateWithTestSessionID( jsonData[ "test_session_id" ].Value );
					}
				}
			}
			else
			{
				// Main test has successfully been uploaded in a previous attempt
				connectionMade = true;

				testAccepted = true;
			}

			// Did we manage to upload / already upload the main test?
			if(connectionMade && testAccepted)
			{
				// Yes, do we have a video to be sent, and it has not been sent successfully?

				if( testToUpload.HasVideo && !testToUpload.VideoData.HasUploadedVideo )
				{
                    yield return StartCoroutine( 
                        uploadVideoPortionOfTest(testToUpload, 
					               delegate(bool connResult, bool accepted, string serverResponse)
					               {
						              connectionMade = connResult;
						 
						              testAccepted = accepted;
						 
					    	          message = serverResponse;
					                  })
                    );
				}
			}

            callback( connectionMade, testAccepted, message );
		}

		// Note that at the moment we never remove the test details from the server database
		// if an accepted test is not uploaded (for example because the recording file is lost
		// between a crash) then the test data is left on the server, with no video, and will be beyond our control
		void cleanupAllTestData(TestPODO test)
		{
			// so, we get rejected, we still need to cleanup the local copy
			if(test.HasVideo && !test.VideoData.HasUploadedVideo)
			{
				_recordingManager.deleteRecording(test.VideoData.getFileURLOnDevice());
			}
		}

		/// <summary>
        /// Iterates through all the tests which are not already uploaded, and submits the data
        /// A new recording file is first uploaded to the server before the test details are submitted
		/// If a previous connection was rejected it will retry upload
		/// </summary>
        IEnumerator submitOfflineTests(OfflineUploadCallbackDel callback)
		{
			List<TestPODO> offlineTests = _testStore.getOfflineTests();
			
			string lastMessage = string.Empty;
			
            // did we connect successfully?
            bool didConnect = false;

            // How many did we succesfully upload?
            int numTestsUploaded = 0;

			bool finalTestRejected = false;
			
			// we loop over all tests until we have either successfully uploaded them all, or have hit rejection
			while(offlineTests.Count > 0)
			{
				// function parameter indicating the test has been accepted
				bool previousTestAccepted = false;

				yield return StartCoroutine(
							uploadTest(offlineTests[0], delegate(bool connResult, bool accepted, string serverResponse)
							    {

									didConnect = connResult;

									previousTestAccepted = accepted;

									lastMessage = serverResponse;
									

									// If connection was successful we can update our list
									if(didConnect)
									{
										// successfully uploaded test
										offlineTests.RemoveAt(0);
									}

									if(previousTestAccepted)
									{
										numTestsUploaded++;
									}		

									// When the final test fails, but we remove it due to rejection, we need to
									// give the API user a warning, to indicate that aformentioned test has been cleaned,
									// but that other tests previous to this have been uploaded successfully
									if(offlineTests.Count == 0 && !previousTestAccepted)
									{
										finalTestRejected = true;
									}

									// Save the file back to disk
									_testStore.saveOfflineStore();
								}));

				// If we fail to connect, we should stop trying to upload until we next have a connection
				// there is no point in spamming a website with no Internet connection
				if(!didConnect)
				{
					break;
				}	
			}
			
			callback( didConnect, numTestsUploaded, finalTestRejected, lastMessage );
		}

		IEnumerator submitOfflineTestsWithRecent(Testify.SessionUploadCompleteDel uploadDelegate)
		{
			bool connectionSuccessful = false;
			
			int numTestsUploaded = 0;
			
			string message = string.Empty;
	
			bool recentTestRejected = false;
			
			bool originalRunInBackground = Application.runInBackground;
			// Keeps uploads running while the app loses focus. The previous value is restored
			// afterwards.
			Application.runInBackground = true;
			
			yield return StartCoroutine(submitOfflineTests(delegate(bool connResult, int uploadedCount, bool finalRejected, string lastMessage)
			{
				connectionSuccessful = connResult;
				
				numTestsUploaded = uploadedCount;

				recentTestRejected = finalRejected;
				
				message = lastMessage;
			}));

			Application.runInBackground = originalRunInBackground;

            // if we did connect to testify..
            if(connectionSuccessful && numTestsUploaded > 0)
            {
                // If at least one test was accepted the run counts as success, even when a later
                // test failed.
                uploadDelegate(true, message, false);
            }
            else
            {
                // did we not really connect?
                // We dont know if the latest test was rejected here
                if( Application.platform == RuntimePlatform.WindowsWebPlayer ||
                    Application.platform == RuntimePlatform.OSXWebPlayer)
                {
                    // can not connect to testify in web player due to runtime limitations for the moment
                    uploadDelegate(false, string.Empty + message, false);
                }
                else
                {
                    // we tried to connect, but failed the connection
                    // or finall test was rejected.
					uploadDelegate(false, string.Empty + message, !recentTestRejected);
                }
            }
		}
		
		private void assignMainUploadWWW(string url, WWWForm form)
		{
			if(_testUploadRequest != null)
			{
				_testUploadRequest.Dispose();
			}

			_testUploadRequest = new WWW(url, form);
		}

		/// <summary>
		/// Cancels the main upload www. If an upload is streaming it will close the stream, and fire back to the API
		/// so that it can be restarted later by the developer
		/// </summary>
		public void cancelMainUploadWWW()
		{
			if(_testUploadRequest != null)
			{
				_testUploadRequest.Dispose();

				_testUploadRequest = null;	
			}
			
			if(_fileStream != null)
			{
				_fileStream.Close();
			}
			
			// The callback only fires on this platform, and only once some upload step has set
			// _lastCallback.
			if(Application.platform == RuntimePlatform.IPhonePlayer && _lastCallback != null)
			{
				_lastCallback( false, true, "Upload Interrupted");
			}

		}

		byte[] _getDataBuffer(int chunkSize)
		{
			// The buffer is reused across chunks and reallocated only when the chunk size changes.
			if(_sharedDataBuffer == null || _sharedDataBuffer.Length != chunkSize)
			{
				// Saves logging at the start of the app
				bool shouldDebugLog = _sharedDataBuffer != null;

				if(shouldDebugLog)
				{
					TestifyTools.logMesssage("Resizing data buffer for uploading chunks");
				}

				_sharedDataBuffer = new byte[chunkSize];
				
				if(shouldDebugLog)
				{
					TestifyTools.logMesssage("Resize complete");
				}
			}

			return _sharedDataBuffer;
		}

		public int getChunkSizeToUse()
		{	
			if(Application.isMobilePlatform)
			{
				return MobileNumBytesPerChunk;
			}
			
			return DesktopNumBytesPerChunk;
		}
	}
}

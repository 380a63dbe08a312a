using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace TalmeDor.Common
{
	/// <summary>
	/// Saving and loading of data from persistent storage
	/// </summary>
	public abstract class TestifyOfflineStore<T>
	{
		// Object to be serialised/deserialised
		protected T ObjectToSerialse;
		
		// Directory where the file is saved
		string _storeDirectory = Application.persistentDataPath + "/Testify/";

		/// <summary>
		/// Subclasses must call loadOfflineStore before saving, since saving skips a null object
		/// and only logs a warning.
		/// </summary>
		protected TestifyOfflineStore()
		{
		}
		
		protected abstract void setDefault();
		
		/// <summary>
		/// Name of the file to be used when serialising from XML to the device
		/// </summary>
		/// <returns>The file name with extension.</returns>
		protected abstract string getFileNameWithExtension();
		
		/// <summary>
		/// Fully qualified file path for where the file will be saved
		/// </summary>
		/// <returns>The path to the file.</returns>
		protected string getPathToStorageFile()
		{
			return _storeDirectory + getFileNameWithExtension();
		}
		
		/// <summary>
		/// Resets to default and saves object to store
		/// </summary>
		public void resetToDefaultAndSave()
		{
			setDefault();
			saveOfflineStore();
		}

		/// <summary>
		/// Loads stored data. If store file doesnt exist, it will be initiallised
		/// </summary>
		/// <param name="wipeStore">If set to <c>true</c> wipe store.</param>
		public void loadOfflineStore(bool wipeStore = false)
		{
			// Web player builds never read the file and always start from defaults, matching the
			// save path, which writes nothing on those platforms.
			if(!wipeStore && File.Exists(getPathToStorageFile()) &&
					Application.platform != RuntimePlatform.WindowsWebPlayer &&
					Application.platform != RuntimePlatform.OSXWebPlayer)
			{
				XmlSerializer serialiser = new XmlSerializer(typeof(T));
				bool shouldSave = false;
				using (FileStream fileStream = File.Open(getPathToStorageFile(), FileMode.Open))
				{
					try
					{
						ObjectToSerialse = (T)serialiser.Deserialize(fileStream);
					}
					catch(Exception e)
					{
						// A file that cannot be deserialised is replaced by defaults and
						// rewritten, so one corrupt store does not fail every later load.
						Debug.LogWarning("Testify runtime store recovery failed: " + e + ". Wiping store");
						setDefault();
						shouldSave = true;
					}
					finally
					{
						if(fileStream != null)
						{
							fileStream.Close();
						}

						// The save runs only after the read stream is closed, because saving
						// reopens the same path with FileMode.Create.
						if(shouldSave)
						{
							saveOfflineStore();
						}
					}
				}
			}
			else
			{
				setDefault();
			}
		}
		
		/// <summary>
		/// Saves the stored object to disk
		/// </summary>
		public void saveOfflineStore()
		{
            if(Application.platform != RuntimePlatform.WindowsWebPlayer &&
               Application.platform != RuntimePlatform.OSXWebPlayer)
            {
                if (ObjectToSerialse != null)
                {
                    XmlSerializer serialiser = new XmlSerializer(typeof(T));

                    if (!Directory.Exists(_storeDirectory))
                    {
                        Directory.CreateDirectory(_storeDirectory);
                    }

                    // FileMode.Create truncates the old file first, so a failed serialise can
                    // leave a partial or empty store on disk.
                    using (FileStream fileStream = new FileStream(getPathToStorageFile(), FileMode.Create, FileAccess.Write))
                    {
                        try
                        {
                            serialiser.Serialize(fileStream, ObjectToSerialse);
                        }
                        catch (IOException e)
                        {
                            Debug.LogWarning("Testify runtime store save failed: " + e);
                        }
                        finally
                        {
                            fileStream.Close();
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("Testify: Cannot save storage, it has never been loaded from file");
                }
            }
		}
	}
}

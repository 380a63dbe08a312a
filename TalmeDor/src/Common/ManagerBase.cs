/*
 * Gives each concrete manager type a single instance that persists across scene loads. Awake
 * decides whether a new object replaces the stored instance or destroys itself. Only the stored
 * instance forwards Start, Update, OnDestroy and level-loaded callbacks to the subclass's Safe
 * hooks. Static fields exist per closed generic type, so each T keeps its own slot.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalmeDor.Common
{
   [System.Serializable]
   public class BaseManagerVarsStruct
   {
       public bool ShouldOverwritePrevious = false;
       public List<GameObject> EventListeners;
   }

   /// <summary>
   /// T must be the subclass itself so that `this as T` yields this object rather than null.
   /// </summary>
   public abstract class ManagerBase<T>: MonoBehaviour where T : ManagerBase<T> {
       private static T _sharedInstance;
       [HideInInspector]
       public BaseManagerVarsStruct BaseManagerVars;

       protected ManagerBase() {}
       private static bool _sharedInstanceSet = false;
       protected static T getShared(bool suppressWarning=false){
        // Warns only when no instance is stored and the caller did not pass true, then returns
        // null anyway.
        if (ManagerBase<T>._sharedInstance == null && !suppressWarning) {
            Debug.LogWarning("SharedInstance returning null as none exists for " + typeof(T));
        }
        return ManagerBase<T>._sharedInstance;
       }

       protected virtual void Awake() {
            if (ManagerBase<T>._sharedInstanceSet) {
                // DestroyImmediate runs the old instance's OnDestroy at once, clearing the static
                // fields before this object claims them; without overwrite, the newcomer removes
                // itself and skips SafeAwake.
                if (this.BaseManagerVars.ShouldOverwritePrevious) {
                    DestroyImmediate(ManagerBase<T>._sharedInstance.gameObject);
                } else {
                    Destroy(this.gameObject);
                    return;
                }
            }
            DontDestroyOnLoad(this.gameObject);
            ManagerBase<T>._sharedInstance = this as T;
            ManagerBase<T>._sharedInstanceSet = true;
            SafeAwake();
        }

        // cannot be overriden. use SafeStart() instead
        protected void Start() {
            if (ManagerBase<T>._sharedInstance == this as T) {
                SafeStart();
            }
        }

        protected virtual void OnDestroy() {
            // A rejected duplicate's OnDestroy leaves the stored instance's fields and hooks
            // untouched.
            if (ManagerBase<T>._sharedInstance == this as T) {
                ManagerBase<T>._sharedInstance = null;
                ManagerBase<T>._sharedInstanceSet = false;
                SafeOnDestroy();
            }
        }

        // cannot be overriden. use SafeUpdate instead
        protected void Update() {
            if (ManagerBase<T>._sharedInstance == this as T) {
                SafeUpdate();
            }
        }

        protected void OnLevelWasLoaded(int level) {
            if (ManagerBase<T>._sharedInstance == this as T) {
                SafeLevelWasLoaded(level);
            }
        }


        protected abstract void SafeAwake();
        protected abstract void SafeStart();
        protected abstract void SafeOnDestroy();
        protected abstract void SafeUpdate();

        protected virtual void SafeLevelWasLoaded(int level) {

        }
   }
}

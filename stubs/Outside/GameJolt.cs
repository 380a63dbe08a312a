// Stand-in for the GameJolt API for Unity (sign-in and online scores), kept in memory.
// Nobody is signed in at start; sign-in signs in the user named by env GAMEJOLT_USER and fails when it is unset.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameJolt.API.Core
{
    // One live instance per type, found in the scene or made on first use and kept across loads.
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).FullName);
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
                return instance;
            }
        }
    }
}

namespace GameJolt.API.Objects
{
    public class User
    {
        public string Name { get; private set; }

        public User(string name)
        {
            Name = name;
        }
    }

    public class Score
    {
        public int Value { get; private set; }
        public string Text { get; private set; }
        public string PlayerName { get; private set; }
        internal int Table;

        internal Score(int value, string text, string playerName, int table)
        {
            Value = value;
            Text = text;
            PlayerName = playerName;
            Table = table;
        }
    }
}

namespace GameJolt.API
{
    using GameJolt.API.Core;
    using GameJolt.API.Objects;

    public class Manager : MonoSingleton<Manager>
    {
        public User CurrentUser { get; set; }

        // The score tables of the service.
        internal List<Score> scores = new List<Score>();
    }

    public static class Scores
    {
        // Posts a score for the signed-in user; without one nothing is posted.
        public static void Add(int value, string text, int table = 0)
        {
            Manager manager = MonoSingleton<Manager>.Instance;
            if (manager.CurrentUser != null)
            {
                manager.scores.Add(new Score(value, text, manager.CurrentUser.Name, table));
            }
        }

        // Hands the table's scores, highest first (older first on ties), up to limit to the callback.
        public static void Get(Action<Score[]> callback, int table = 0, int limit = 10, bool currentUserOnly = false)
        {
            Manager manager = MonoSingleton<Manager>.Instance;
            string user = manager.CurrentUser != null ? manager.CurrentUser.Name : null;
            callback(manager.scores.Where(s => s.Table == table && (!currentUserOnly || s.PlayerName == user))
                .OrderByDescending(s => s.Value).Take(limit).ToArray());
        }
    }
}

namespace GameJolt.UI
{
    using GameJolt.API.Core;

    public class Manager : MonoSingleton<Manager>
    {
        public void ShowSignIn(Action<bool> callback)
        {
            string name = Environment.GetEnvironmentVariable("GAMEJOLT_USER");
            bool signedIn = !string.IsNullOrEmpty(name);
            if (signedIn)
            {
                MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser = new GameJolt.API.Objects.User(name);
            }
            callback(signedIn);
        }

        public void QueueNotification(string text)
        {
            Debug.Log("GameJolt: " + text);
        }
    }
}

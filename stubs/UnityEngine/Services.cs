// Stand-ins for the platform services the game talks to through the engine: sign-in and
// achievements (Social; it always signs in, as GAME_USER_ID) and the Android device
// (AndroidJavaObject; the alarm plug-in keeps its scheduled notifications by id). Both log what
// they do through EngineHost.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public string id
            {
                get { return Settings.Get("GAME_USER_ID", "local-player"); }
            }

            public bool authenticated { get; set; }

            /// <summary>
            /// Answers on a later frame, a quarter second later, and always succeeds.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                Engine.Schedule(0.25f, () =>
                {
                    authenticated = true;
                    EngineHost.Log("[sign-in] signed in as " + id);
                    callback(true);
                });
            }
        }

        static LocalUser _localUser = new LocalUser();

        static Social()
        {
            EngineHost.Resetting += () => _localUser = new LocalUser();
        }

        public static ILocalUser localUser
        {
            get { return _localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            EngineHost.Log("[sign-in] achievement " + achievementID + " " + progress + "%");
            callback(true);
        }

        public static void ShowAchievementsUI()
        {
            EngineHost.Log("[sign-in] achievements shown");
        }
    }

    public class AndroidJavaObject
    {
        static readonly SortedDictionary<string, string> _notifications = new SortedDictionary<string, string>();
        readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        /// <summary>
        /// The local notifications that the alarm plug-in holds, by id.
        /// </summary>
        public static IDictionary<string, string> ScheduledNotifications
        {
            get { return _notifications; }
        }

        static AndroidJavaObject()
        {
            EngineHost.Resetting += () => _notifications.Clear();
        }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "RegistLocalNotification")
            {
                _notifications[(string)args[0]] = args[3] + " at " + args[4];
                EngineHost.Log("[device] notification " + args[0] + " scheduled for " + args[4] + ": " + args[3]);
            }
            else if (methodName == "RemoveLocalNotification")
            {
                _notifications.Remove((string)args[0]);
                EngineHost.Log("[device] notification " + args[0] + " removed");
            }
            else if (methodName == "CancelAll")
            {
                _notifications.Clear();
                EngineHost.Log("[device] all notifications cancelled");
            }
            else
            {
                EngineHost.Log("[device] " + _className + "." + methodName + "(" + string.Join(", ", args) + ")");
            }
        }
    }
}

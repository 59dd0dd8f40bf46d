// Stand-in for Firebase (Analytics prints each event; Messaging raises TokenReceived with a generated token).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly object value;
        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { name = parameterName; value = parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";
        public const string ParameterSignUpMethod = "sign_up_method";

        /// <summary>Events logged so far, as "name param=value ..." lines (tests read them).</summary>
        public static readonly List<string> Logged = new List<string>();

        /// <summary>
        /// Events go only to the Logged list and the console, never to Firebase.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string line = name + string.Concat(parameters.Select(p => " " + p.name + "=" + p.value));
            Logged.Add(line);
            Debug.Log("Firebase Analytics: " + line);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
        /// <summary>
        /// This only prints and ignores screenClass; Firebase records the current screen for the
        /// events that follow.
        /// </summary>
        public static void SetCurrentScreen(string screenName, string screenClass = null) { Debug.Log("Firebase Analytics: screen " + screenName); }
        /// <summary>
        /// User ids and user properties are only printed here; Firebase attaches them to later
        /// events.
        /// </summary>
        public static void SetUserId(string userId) { Debug.Log("Firebase Analytics: user " + userId); }
        public static void SetUserProperty(string name, string property) { Debug.Log("Firebase Analytics: property " + name + "=" + property); }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public class FirebaseMessage
    {
        public string From { get; set; }
        public string MessageId { get; set; }
        public IDictionary<string, string> Data { get; set; }
        public FirebaseNotification Notification { get; set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; private set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; private set; }
    }

    public static class FirebaseMessaging
    {
        static readonly string token = "fcm-" + Guid.NewGuid().ToString("N");
        static EventHandler<TokenReceivedEventArgs> tokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>A new subscriber gets a generated registration token on the next frame.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenReceived += value;
                EngineLoop.NextFrame(() => value(null, new TokenReceivedEventArgs(token)));
            }
            remove { tokenReceived -= value; }
        }

        /// <summary>The stand-in's own call (tests): a push message arrives with this data.</summary>
        public static void Receive(IDictionary<string, string> data, string title = null, string body = null)
        {
            var message = new FirebaseMessage { From = "stand-in", MessageId = Guid.NewGuid().ToString("N"), Data = data, Notification = title == null ? null : new FirebaseNotification { Title = title, Body = body } };
            if (MessageReceived != null) MessageReceived(null, new MessageReceivedEventArgs(message));
        }
    }
}

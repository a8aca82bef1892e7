// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): the device hands data messages and tokens to the app's [Service].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        static FirebaseMessagingService service;

        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }

        // Device hooks: deliver a data message or a new registration token to the app's messaging service, on the UI queue.
        public static void Deliver(IDictionary<string, string> data) => ActivityHost.Post(() => Instance().OnMessageReceived(new RemoteMessage(data)));
        public static void DeliverToken(string token) => ActivityHost.Post(() => Instance().OnNewToken(token));

        static FirebaseMessagingService Instance()
        {
            if (service != null) return service;
            var type = ActivityHost.AppAssembly.GetTypes().Single(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && t.GetCustomAttribute<ServiceAttribute>() != null);
            service = (FirebaseMessagingService)Activator.CreateInstance(type);
            service.OnCreate();
            return service;
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = new Dictionary<string, string>(data); }

        public IDictionary<string, string> Data { get; }
    }
}

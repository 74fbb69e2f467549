// Stands in for the Firebase Android SDK (Firebase, Firebase.Messaging, Firebase.Installations):
// app initialisation and the phone's messaging token, which changes when deleted.
using System;
using System.IO;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        static FirebaseApp _instance;

        public static FirebaseApp InitializeApp(Android.Content.Context context)
        {
            Console.WriteLine("[phone] Firebase initialised");
            return _instance ??= new FirebaseApp();
        }
    }
}

namespace Firebase.Installations
{
    public class InstallationTokenResult : Java.Lang.Object
    {
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        static readonly object _lock = new object();

        // The token is kept in the phone's data folder: it stays the same from start to start until deleted.
        static string TokenFile => Path.Combine(Microsoft.Maui.Phone.DataFolder, "messaging-token");

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Android.Gms.Tasks.Task GetToken()
        {
            return new Android.Gms.Tasks.Task(() =>
            {
                lock (_lock)
                {
                    if (!File.Exists(TokenFile))
                    {
                        File.WriteAllText(TokenFile + ".new", Guid.NewGuid().ToString("N"));
                        File.Move(TokenFile + ".new", TokenFile, true);
                    }
                    return new Token(File.ReadAllText(TokenFile));
                }
            });
        }

        public Android.Gms.Tasks.Task DeleteToken()
        {
            lock (_lock)
                File.Delete(TokenFile);
            Console.WriteLine("[phone] messaging token deleted");
            return new Android.Gms.Tasks.Task(() => null);
        }

        sealed class Token : Java.Lang.Object
        {
            readonly string _value;

            public Token(string value) => _value = value;

            public override string ToString() => _value;
        }
    }
}

// Stands in for the Firebase Admin SDK (FirebaseAdmin): creating the app from its options.
using Google.Apis.Auth.OAuth2;

namespace FirebaseAdmin
{
    public sealed class AppOptions
    {
        public GoogleCredential Credential { get; set; }
    }

    public sealed class FirebaseApp
    {
        public static FirebaseApp Create(AppOptions options) => new FirebaseApp();
    }
}

namespace FirebaseAdmin.Messaging
{
    // Imported by the app; nothing in it is used.
    public sealed class FirebaseMessaging
    {
        FirebaseMessaging()
        {
        }
    }
}

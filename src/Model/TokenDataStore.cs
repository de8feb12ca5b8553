/*
 * Keeps one Token shared across the app, cached in a static field and persisted in the
 * application's isolated-storage settings under a fixed key. Reads load it lazily from storage.
 * Writes update both places and raise TokenUpdated.
 */
using System;
using System.IO.IsolatedStorage;

namespace FenbeTec.Model
{
    public class TokenDataStore
    {
        private const string TOKEN_KEY = "SGW.TOKEN";

        private static readonly IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
        private static Token _token;

        public static event EventHandler TokenUpdated;

        public static Token Token
        {
            get
            {
                // Storage is read only while the cache is empty, so after the first non-null load
                // the stored copy is not consulted again.
                if (_token == null && appSettings.Contains(TOKEN_KEY))
                {
                    _token = (Token)appSettings[TOKEN_KEY];
                }
                return _token;
            }
            set
            {
                _token = value;
                appSettings[TOKEN_KEY] = value;
                NotifyTokenUpdated();
            }
        }

        private static void NotifyTokenUpdated()
        {
            if (TokenUpdated != null)
            {
                // Listeners receive a null sender and null event args.
                TokenUpdated(null, null);
            }
        }
    }
}

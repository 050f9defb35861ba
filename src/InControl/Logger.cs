/*
 * Sends log text to any listeners as a LogMessage tagged Info, Warning or Error. The static event
 * is the only output. If nothing is subscribed, a call builds nothing and the text is dropped.
 */
namespace InControl {
    public class Logger {
        public delegate void LogMessageHandler( LogMessage message );

        /// <summary>
        /// Static, so every subscriber hears every message until it unsubscribes.
        /// </summary>
        public static event LogMessageHandler OnLogMessage;

        public static void LogInfo( string text ) {
            // The event is null when there are no subscribers, and invoking it then would throw.
            if (OnLogMessage != null) {
                LogMessage logMessage = new LogMessage { text = text, type = LogMessageType.Info };
                OnLogMessage(logMessage);
            }
        }

        public static void LogWarning( string text ) {
            if (OnLogMessage != null) {
                LogMessage logMessage = new LogMessage { text = text, type = LogMessageType.Warning };
                OnLogMessage(logMessage);
            }
        }

        public static void LogError( string text ) {
            if (OnLogMessage != null) {
                LogMessage logMessage = new LogMessage { text = text, type = LogMessageType.Error   };
                OnLogMessage(logMessage);
            }
        }
    }
}

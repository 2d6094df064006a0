/*
 * Prepared message kinds numbered 0 to 2: failed connection, wrong app version, server update.
 */
namespace MegaDraw {
    public enum MessagesController_PreparedMessage {
        FailConnection = 0,
        WrongVersionApp = 1,
        ServerUpdate = 2,
    }
}

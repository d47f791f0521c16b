/*
 * Declares message kinds and outcome statuses; Status.None is the zero default of an unset status.
 */
namespace Melvelin.Security.TcpCommiunicator
{
    public enum MessageType
    {
        Request,
        Response,
        Handshake
    }

    public enum Status
    {
        None,
        Success,
        Error
    }
}

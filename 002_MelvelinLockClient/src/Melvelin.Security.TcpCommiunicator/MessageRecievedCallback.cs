/*
 * Declares the delegate type for handlers that receive one Message.
 */
namespace Melvelin.Security.TcpCommiunicator
{
    public delegate void MessageRecievedCallback(Message message);
}

namespace Melvelin.Security.TcpCommiunicator
{
    public enum MessageType
    {
        Request,
        Response
    }

    public enum Status
    {
        None,
        Success,
        Error
    }
}

using System;

namespace Melvelin.Security.TcpCommiunicator
{
    public class Message
    {
        public Guid Id { get; set; }
        public MessageType MessageType { get; set; }
        public string Subject { get; set; }
        public object Data { get; set; }
        public Guid RequestId { get; set; }
        public Status Status { get; set; }
        public int Code { get; set; }
    }
}

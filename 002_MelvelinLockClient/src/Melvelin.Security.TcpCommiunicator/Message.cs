/*
 * Plain data shape of messages exchanged with the server, filled by JSON serialization in both
 * directions; the four-argument constructor sets only type, data, sender and receiver, leaving Id
 * and the rest at defaults.
 */
using System;

namespace Melvelin.Security.TcpCommiunicator
{
    public class Message
    {
        public Message() { }

        public Message(MessageType messageType, string data, Guid senderId, Guid reciverId)
        {
            MessageType = messageType;
            Data = data;
            SenderID = senderId;
            ReciverID = reciverId;
        }

        public Guid Id { get; set; }
        public MessageType MessageType { get; set; }
        public string Subject { get; set; }
        public object Data { get; set; }
        public Guid RequestId { get; set; }
        public Status Status { get; set; }
        public int Code { get; set; }
        public Guid SenderID { get; set; }
        public Guid ReciverID { get; set; }
    }
}

using System;

namespace RalleLor
{
    public enum MessageType
    {
        Mes_Progress,
        Mes_ProgressEnd,
    }

    /// <summary>
    /// What a progress message carries to the caller's EventHandler.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public MessageType Type { get; }
        public int Max { get; }
        public int Value { get; }

        public MessageEventArgs(MessageType Type, int Max, int Value)
        {
            this.Type = Type;
            this.Max = Max;
            this.Value = Value;
        }
    }

    public static class Message
    {
        /// <summary>
        /// Raises MessageEvent, when there is one, with Value of Max done.
        /// </summary>
        public static void SendMessage_Progress(MessageType Type, int Max, int Value, EventHandler MessageEvent)
        {
            if (MessageEvent != null)
            {
                MessageEvent(null, new MessageEventArgs(Type, Max, Value));
            }
        }
    }
}

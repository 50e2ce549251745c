using System.Collections.Generic;

namespace GE.Message
{
    /// <summary>
    /// Queue of waiting messages. Each pushed message gets a new index, so popMessage removes only
    /// that one.
    /// </summary>
    class MessageSystem
    {
        private static MessageSystem m_instance = new MessageSystem();
        public static MessageSystem Instance
        {
            get
            {
                return m_instance;
            }
        }

        private List<Message> m_messages;
        private int m_nextIndex;

        private MessageSystem()
        {
            m_messages = new List<Message>();
            m_nextIndex = 0;
        }

        public void pushMessage(MessageType type, MessageReceiver receiver, float a, float b, float c, float d)
        {
            Message msg = new Message(m_nextIndex, type, receiver);
            m_nextIndex++;
            msg.A = a;
            msg.B = b;
            msg.C = c;
            msg.D = d;
            m_messages.Add(msg);
        }

        /// <summary>
        /// Returns the waiting messages of the receiver, oldest first, in a new list: the caller
        /// may pop them while it iterates it.
        /// </summary>
        public List<Message> getList(MessageReceiver receiver)
        {
            return m_messages.FindAll(msg => msg.Receiver == receiver);
        }

        public void popMessage(int index)
        {
            m_messages.RemoveAll(msg => msg.Index == index);
        }
    }
}

/*
 * Carries a message as an index, a MessageType and a MessageReceiver, plus four general float
 * slots A to D that callers fill in after construction. Every member is a plain get/set property
 * over a private field.
 */
using System;

using GE.Physics;
using GE.Visualisation;
using GE.World.Entities;
using GE.Physics.Shapes;
using GE.World;
using GE.Gui;
using Microsoft.Xna.Framework;

namespace GE.Message
{
    class Message
    {
        private int m_index;
        private MessageType m_type;
        private MessageReceiver m_receiver;

        private float m_a;
        private float m_b;
        private float m_c;
        private float m_d;

        public int Index
        {
            get { return m_index; }
            set { m_index = value; }
        }
        public MessageType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        public MessageReceiver Receiver
        {
            get { return m_receiver; }
            set { m_receiver = value; }
        }
        public float A
        {
            get { return m_a; }
            set { m_a = value; }
        }
        public float B
        {
            get { return m_b; }
            set { m_b = value; }
        }
        public float C
        {
            get { return m_c; }
            set { m_c = value; }
        }
        public float D
        {
            get { return m_d; }
            set { m_d = value; }
        }

        /// <summary>
        /// Only index, type and receiver are taken here; A to D always start at 0.0 and keep that
        /// value until a caller sets them through their properties.
        /// </summary>
        public Message(int index, MessageType type, MessageReceiver receiver)
        {
            m_index = index;
            m_type = type;
            m_receiver = receiver;

            m_a = 0.0f;
            m_b = 0.0f;
            m_c = 0.0f;
            m_d = 0.0f;
        }
    }
}

/*
 * Checks how input reaches the message queues by feeding built key and pad states straight into
 * the device objects and reading the Gui and World lists by receiver. A message carries the action
 * in A and the input value in C, with the second stick axis in D. Input and MessageSystem are
 * singletons shared by every test. Each test therefore drains both lists before and after, and
 * resets the mode to Gui in a finally block whatever the outcome.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using GE.Input;
using GE.Message;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GE.Tests
{
    public class InputTests
    {
        /// <summary>
        /// Pops every pending Gui and World message by its Index, leaving both lists empty for the
        /// next check.
        /// </summary>
        private static void drain()
        {
            foreach (MessageReceiver receiver in new[] { MessageReceiver.Gui, MessageReceiver.World })
                foreach (Message.Message msg in MessageSystem.Instance.getList(receiver))
                    MessageSystem.Instance.popMessage(msg.Index);
        }

        private static KeyBoard keyboard()
        {
            // The keyboard device is a private instance field, so reflection is used to reach it
            // and hand it a built KeyboardState. If no field has this name, GetField returns null
            // and the next line throws.
            FieldInfo field = typeof(Input.Input).GetField("_deviceKeyboard", BindingFlags.NonPublic | BindingFlags.Instance);
            return (KeyBoard)field.GetValue(Input.Input.Instance);
        }

        [Fact]
        public void keyGoesToTheModesReceiverAndMenusGetNoRelease()
        {
            GameThread.run(() =>
            {
                drain();
                try
                {
                    // The press comes from a built state; Input.update then reads the real keyboard
                    // (no key down under Xvfb), which is the release.
                    Input.Input.Instance.Mode = InputMode.Gui;
                    keyboard().update(new KeyboardState(Keys.Enter), false);
                    Input.Input.Instance.update();
                    List<Message.Message> gui = MessageSystem.Instance.getList(MessageReceiver.Gui);
                    // In Gui mode the Enter press gives exactly one message, the Validate press.
                    // The release read by Input.update is not sent to the menus.
                    Assert.Single(gui);
                    Assert.Equal((float)GameAction.Validate, gui[0].A);
                    Assert.NotEqual(0.0f, gui[0].C);
                    Assert.Empty(MessageSystem.Instance.getList(MessageReceiver.World));
                    drain();

                    Input.Input.Instance.Mode = InputMode.Game;
                    // In Game mode the same press-then-release reaches World as two Jump messages:
                    // 1.0 for the press and 0.0 for the release.
                    keyboard().update(new KeyboardState(Keys.X), true);
                    Input.Input.Instance.update();
                    List<Message.Message> world = MessageSystem.Instance.getList(MessageReceiver.World);
                    Assert.Equal(new[] { (float)GameAction.Jump, (float)GameAction.Jump }, world.Select(m => m.A));
                    Assert.Equal(new[] { 1.0f, 0.0f }, world.Select(m => m.C));
                    Assert.Empty(MessageSystem.Instance.getList(MessageReceiver.Gui));
                }
                finally
                {
                    Input.Input.Instance.Mode = InputMode.Gui;
                    drain();
                }
            });
        }

        [Fact]
        public void padStickPastThresholdAndXYValue()
        {
            GameThread.run(() =>
            {
                drain();
                try
                {
                    Input.Input.Instance.Mode = InputMode.Game;
                    XmlDocument doc = new XmlDocument();
                    // The map binds the left stick's leftward direction to Left, and the full XY
                    // position of the left joystick to Attack.
                    doc.LoadXml("<device type=\"Gamepad\"><map input=\"ThumbStickLeft_Left\" action=\"Left\" />"
                        + "<map input=\"LeftJoystick_XY\" action=\"Attack\" /></device>");
                    Gamepad pad = new Gamepad(doc.DocumentElement);

                    // At x = -0.3 the stick is not far enough left for Left, so only Attack
                    // arrives, carrying both axes.
                    pad.update(new GamePadState(new Vector2(-0.3f, 0.2f), Vector2.Zero, 0.0f, 0.0f, new Buttons[0]), true);
                    List<Message.Message> world = MessageSystem.Instance.getList(MessageReceiver.World);
                    Assert.Single(world);
                    Assert.Equal(new[] { (float)GameAction.Attack, -0.3f, 0.2f }, new[] { world[0].A, world[0].C, world[0].D });
                    drain();

                    // At x = -0.8, Left is sent with value 1.0 alongside Attack carrying (-0.8,
                    // 0.4). The press threshold therefore lies between 0.3 and 0.8.
                    pad.update(new GamePadState(new Vector2(-0.8f, 0.4f), Vector2.Zero, 0.0f, 0.0f, new Buttons[0]), true);
                    world = MessageSystem.Instance.getList(MessageReceiver.World);
                    Message.Message left = world.Single(m => m.A == (float)GameAction.Left);
                    Assert.Equal(1.0f, left.C);
                    Message.Message xy = world.Single(m => m.A == (float)GameAction.Attack);
                    Assert.Equal(new[] { -0.8f, 0.4f }, new[] { xy.C, xy.D });
                }
                finally
                {
                    Input.Input.Instance.Mode = InputMode.Gui;
                    drain();
                }
            });
        }

        [Fact]
        public void messageListPopWhileIteratingAndUniqueIndexes()
        {
            GameThread.run(() =>
            {
                drain();
                // A is 1 for the two World messages and 2 for the Gui one, so the message that
                // remains can be told apart.
                MessageSystem.Instance.pushMessage(MessageType.Input, MessageReceiver.World, 1, 0, 1, 0);
                MessageSystem.Instance.pushMessage(MessageType.Input, MessageReceiver.Gui, 2, 0, 1, 0);
                MessageSystem.Instance.pushMessage(MessageType.Input, MessageReceiver.World, 1, 0, 1, 0);

                List<Message.Message> world = MessageSystem.Instance.getList(MessageReceiver.World);
                Assert.Equal(2, world.Count);
                // popMessage takes only an Index, so indexes must differ across receivers as well
                // as within one.
                Assert.NotEqual(world[0].Index, world[1].Index);

                // getList hands out a copy, so popping inside the loop is safe; with indexes
                // shared, a pop would also take the Gui message.
                foreach (Message.Message msg in world)
                    MessageSystem.Instance.popMessage(msg.Index);
                Assert.Empty(MessageSystem.Instance.getList(MessageReceiver.World));
                Assert.Equal(2.0f, MessageSystem.Instance.getList(MessageReceiver.Gui).Single().A);
                drain();
            });
        }
    }
}

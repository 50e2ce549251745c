/*
 * Tags each message with its destination and its kind, such as input.
 */
using GE.Input;


namespace GE.Message
{
    enum MessageReceiver
    {
        Default,
        World,
        Gui
    };

    enum MessageType
    {
        Default,
        Input
    };
}

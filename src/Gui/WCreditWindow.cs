/*
 * Builds the credits screen from a background, a title, three lines of text and one Back button,
 * drawn in the order they are added. Validate on Back and Cancel both end in onClose.
 */
using Microsoft.Xna.Framework;

namespace GE.Gui
{
    /// <summary>
    /// Credits screen opened from the main menu; Back or Cancel closes it.
    /// </summary>
    class WCreditWindow : Window
    {
        WImage _background;

        WText _title;
        WText _lineGame;
        WText _lineStages;
        WText _lineGoal;
        WButton _buttonBack;

        public WCreditWindow()
            :base()
        {
            _background = new WImage("Widget\\splashScreen", Vector2.Zero);
            _title = new WText(Manager.FontType.MenuTitle, "Credits", new Vector2(20, 100), Color.RosyBrown);

            _lineGame = new WText(Manager.FontType.Default, "A 2D platform game.", new Vector2(100, 200), Color.RosyBrown);
            _lineStages = new WText(Manager.FontType.Default, "Choose a stage, then run, jump, dash and shoot", new Vector2(100, 230), Color.RosyBrown);
            _lineGoal = new WText(Manager.FontType.Default, "your way to the boss at its end.", new Vector2(100, 260), Color.RosyBrown);

            _buttonBack = new WButton(this, "Back", Color.RosyBrown, new Vector2(100, 400));

            // The background is added first, so every later widget is drawn over it.
            addWidget(_background);
            addWidget(_title);
            addWidget(_lineGame);
            addWidget(_lineStages);
            addWidget(_lineGoal);
            addWidget(_buttonBack);

            // Back has no neighbours, so it stays selected and arrow events leave the selection
            // unchanged.
            registerButton(_buttonBack, null, null, null, null);

            // Found by name through reflection, so it must stay public with this name.
            _buttonBack.OnClick = this.GetType().GetMethod("onClickBack");
        }

        public void onClickBack()
        {
            // Uses the default onClose, which removes this window so the window under it is on top
            // again.
            onClose();
        }
    }
}

/*
 * Builds the main menu window from a splash image, a title and Play and Credit buttons, all added
 * as widgets. The two buttons are linked to each other for navigation, and each click is bound by
 * reflection to a public handler that creates and shows a new window.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GE.Gui
{
    internal class WMainMenu : Window
    {
        public WMainMenu()
        {
            _background = new WImage("Widget\\splashScreen", Vector2.Zero);
            _title = new WText(Manager.FontType.MenuTitle, "Megaman Zero", new Vector2(20, 100), Color.RosyBrown);
            _buttonPlay = new WButton(this, "Play", Color.RosyBrown, new Vector2(100f, 300.0f));
            _buttonCredit = new WButton(this, "Credit", Color.RosyBrown, new Vector2(100f, 400.0f));

            addWidget(_background);
            addWidget(_title);
            addWidget(_buttonCredit);
            addWidget(_buttonPlay);

            // Play's last argument names Credit and Credit's fourth names Play, so each button
            // points to the other.
            registerButton(_buttonPlay, null, null, null, _buttonCredit);
            registerButton(_buttonCredit, null, null, _buttonPlay, null);

            // register callback
            _buttonPlay.OnClick = this.GetType().GetMethod("onClickPlay");
            _buttonCredit.OnClick = this.GetType().GetMethod("onClickCredit");
        }

        /// <summary>
        /// Keep this method public and its name unchanged, because the constructor finds it with
        /// GetMethod by name, which returns public methods only.
        /// </summary>
        public void onClickPlay()
        {
            WSelectStage wSelectStage = new WSelectStage();

            wSelectStage.show();
        }

        public void onClickCredit()
        {
            WCreditWindow wCreditWindow = new WCreditWindow();

            wCreditWindow.show();
        }

        /// <summary>
        /// The empty body stops any base onClose logic from running for this window.
        /// </summary>
        public override void onClose() 
        { 
            // override de la fermeture de la fenetre
        }

        private WImage _background; // background du menu
        private WText _title; // Titre du menu
        private WButton _buttonPlay;
        private WButton _buttonCredit;

    }
}

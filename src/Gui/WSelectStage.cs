/*
 * A stage selection menu that shows a splash background, a title and two stage buttons. Clicking
 * either button clears the current game state, loads that stage's level file and starts play. The
 * two buttons are linked for directional navigation, and each button's click handler is looked up
 * by reflection on this class's public method names.
 */
using Microsoft.Xna.Framework;

namespace GE.Gui
{
    class WSelectStage : Window
    {
        WImage _background;

        WText _title;
        WButton _buttonBombmanStage;
        WButton _buttonCutmanStage;

        public WSelectStage()
            :base()
        {
            _background = new WImage("Widget\\splashScreen", Vector2.Zero);
            _title = new WText(Manager.FontType.MenuTitle, "Select your Stage", new Vector2(20, 100), Color.RosyBrown);

            _buttonBombmanStage = new WButton(this, "BombMan", Color.RosyBrown, new Vector2(100, 200));
            _buttonCutmanStage = new WButton(this, "CutMan", Color.RosyBrown, new Vector2(100, 300));

            addWidget(_background);
            addWidget(_title);
            addWidget(_buttonBombmanStage);
            addWidget(_buttonCutmanStage);

            // The two calls name each other in different neighbour slots, so navigation between
            // the buttons works in both directions.
            registerButton(_buttonBombmanStage, null, null, null, _buttonCutmanStage);
            registerButton(_buttonCutmanStage, null, null, _buttonBombmanStage, null);
            
            // GetMethod matches the public method name exactly, so if onClickBombMan or
            // onClickCutMan is renamed without changing this string, OnClick becomes null.
            _buttonBombmanStage.OnClick = this.GetType().GetMethod("onClickBombMan");
            _buttonCutmanStage.OnClick = this.GetType().GetMethod("onClickCutMan");
        }

        public void onClickBombMan()
        {
            // Everything is cleared before loadLevel, so nothing held by the world or the bullet,
            // explosion and enemy managers carries over into the new stage.
            World.World.Instance.clear();
            Manager.BulletManager.Instance.clear();
            Manager.ExplosionManager.Instance.clear();
            Manager.EnemyManager.Instance.clear();

            World.World.Instance.loadLevel("Level/lvlBombman.xml");
            Manager.BulletManager.Instance.init(50);
            Manager.ExplosionManager.Instance.init(10);

            // The world is initialised, activated and started in that order after loading. Then
            // every GUI window is hidden, this one included.
            World.World.Instance.initialise();
            World.World.Instance.activate();
            World.World.Instance.startGame();
            Gui.Instance.hideAllWindows();
        }

        public void onClickCutMan()
        {
            // This handler does the same steps as onClickBombMan; the only difference is the level
            // file passed to loadLevel.
            World.World.Instance.clear();
            Manager.BulletManager.Instance.clear();
            Manager.ExplosionManager.Instance.clear();
            Manager.EnemyManager.Instance.clear();

            World.World.Instance.loadLevel("Level/lvlCutman.xml");
            Manager.BulletManager.Instance.init(50);
            Manager.ExplosionManager.Instance.init(10);

            World.World.Instance.initialise();
            World.World.Instance.activate();
            World.World.Instance.startGame();
            Gui.Instance.hideAllWindows();
        }
    }
}

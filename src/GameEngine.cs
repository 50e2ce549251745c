/*
 * Hosts the game loop on the XNA Game class. Initialize readies the logger and input, and
 * LoadContent readies drawing, fonts and sound and opens the main menu. Each later frame runs
 * Update and then Draw through the shared singletons, so none of them may be used before its init
 * call here.
 */
using System;
using Microsoft.Xna.Framework;
using GE.Gui;
using GE.Manager;
using GE.Tools;
using GE.Visualisation;

namespace GE
{
    /// <summary>
    /// The game: it joins the singletons, then each frame updates input, menus, world and sound,
    /// and draws the world with the menus on top.
    /// </summary>
    class GameEngine : Game
    {
        private const string INPUT_CONFIG_FILE = "Config/input.xml";

        private GraphicsDeviceManager m_graphics;

        public GameEngine()
        {
            m_graphics = new GraphicsDeviceManager(this);
            m_graphics.PreferredBackBufferWidth = 800;
            m_graphics.PreferredBackBufferHeight = 600;
            Content.RootDirectory = "Content";
            Window.Title = "GE";
        }

        protected override void Initialize()
        {
            // The logger gets the game and its parameterless Exit method, found through
            // reflection.
            Logger.Instance.init(this, GetType().GetMethod("Exit", Type.EmptyTypes));
            Input.Input.Instance.init(INPUT_CONFIG_FILE, 1);
            base.Initialize();
        }

        protected override void LoadContent()
        {
            Visu.Instance.init(GraphicsDevice, Content);
            FontManager.Instance.init(Content);
            Audio.Audio.Instance.init(Content);
            new WMainMenu().show();
        }

        protected override void Update(GameTime gameTime)
        {
            // Input runs first so that actions it reports this frame reach the menus in the same
            // update.
            Input.Input.Instance.update();
            Gui.Gui.Instance.update();
            World.World.Instance.update();
            Audio.Audio.Instance.update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            Visu.Instance.preRender();
            // The world is drawn before the menus so the windows appear over the level.
            World.World.Instance.render();
            Gui.Gui.Instance.render();
            Visu.Instance.postRender();
            base.Draw(gameTime);
        }
    }
}

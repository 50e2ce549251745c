/*
 * Holds the level's entities and runs their game loop. loadLevel builds each entity by reflection
 * from its element name and sorts it into the hero, the camera or the entity list; bombs and
 * shrapnel created later go into a second list. loadLevel comes before initialise, which calls
 * init on the hero and camera it found. update and render do nothing until startGame sets the
 * running flag, which goToMainMenu and clear reset. Each frame updates the hero, both lists, the
 * camera and the bullets, then draws spikes, entities, the hero, bullets and explosions in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Microsoft.Xna.Framework;
using GE.Gui;
using GE.Input;
using GE.Manager;
using GE.Tools;
using GE.Visualisation;
using GE.World.Entities;

namespace GE.World
{
    /// <summary>
    /// The running level: the hero, the camera and the other entities read from a level file.
    /// It updates and draws them while a game runs.
    /// </summary>
    class World
    {
        private static World m_instance = new World();
        public static World Instance
        {
            get { return m_instance; }
        }

        private PlayerEntity _player;
        private CameraEntity _camera;
        /// <summary>
        /// The entities of the level file, in its order.
        /// </summary>
        private List<WorldEntity> _listEntity;
        /// <summary>
        /// Bombs and shrapnel: made inactive by their owners, they act while they are active.
        /// </summary>
        private List<WorldEntity> _listSpawned;
        /// <summary>
        /// Spikes keep their rectangle here instead of in a property. render tiles each rectangle
        /// with the spike sprite in red, and activate passes it to the spike.
        /// </summary>
        private Dictionary<SpikeEntity, Rectangle> _dicSpike;
        private int _iIdTextureLevel;
        private int _iIdSpriteSpike;
        /// <summary>
        /// Set only by startGame and cleared by clear and goToMainMenu; update, render and
        /// goToMainMenu check it.
        /// </summary>
        private bool _bGameRunning;

        private World()
        {
            _listEntity = new List<WorldEntity>();
            _listSpawned = new List<WorldEntity>();
            _dicSpike = new Dictionary<SpikeEntity, Rectangle>();
        }

        public Vector2 CameraPosition { get { return _camera.Position; } }
        public PlayerEntity PlayerEntity { get { return _player; } }
        public Vector2 PlayerPosition { get { return _player.Position; } }

        public void clear()
        {
            _bGameRunning = false;
            _player = null;
            _camera = null;
            _listEntity.Clear();
            _listSpawned.Clear();
            _dicSpike.Clear();
            Physics.Physics.Instance.reset();
        }

        /// <summary>
        /// Each element of the level names an entity class; its children set the properties of
        /// the same name (a spike's Rectangle is kept for its activation).
        /// </summary>
        public void loadLevel(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;

                // The element name must be a class in GE.World.Entities that has a parameterless
                // constructor; a PlatformEntity element, for example, creates a PlatformEntity.
                WorldEntity entity = (WorldEntity)Activator.CreateInstance(Type.GetType("GE.World.Entities." + node.Name));
                // The hero and camera are kept out of the list so they are updated and drawn at
                // fixed points; a second one in the file replaces the first.
                if (entity is PlayerEntity)
                    _player = (PlayerEntity)entity;
                else if (entity is CameraEntity)
                    _camera = (CameraEntity)entity;
                else
                    _listEntity.Add(entity);

                foreach (XmlNode setting in node.ChildNodes)
                {
                    if (setting.NodeType != XmlNodeType.Element)
                        continue;
                    // For a spike, every child is read as a rectangle, and with several children
                    // the last one wins.
                    if (entity is SpikeEntity)
                        _dicSpike[(SpikeEntity)entity] = getRectangleFromNode(setting);
                    else
                    {
                        // The child's name must be a public property of the entity; a Rectangle
                        // child holding "0 400 160 16", for example, sets a platform's Rectangle.
                        PropertyInfo property = entity.GetType().GetProperty(setting.Name);
                        property.SetValue(entity, getValueFromNode(setting, property.PropertyType));
                    }
                }
            }
        }

        private static object getValueFromNode(XmlNode node, Type type)
        {
            if (type == typeof(Vector2))
                return XmlHelper.getVector2FromNode(node);
            if (type == typeof(Rectangle))
                return getRectangleFromNode(node);
            if (type.IsEnum)
                return Enum.Parse(type, XmlHelper.getStringFromNode(node));
            // Any other property type is read as an integer.
            return XmlHelper.getIntFromNode(node);
        }

        private static Rectangle getRectangleFromNode(XmlNode node)
        {
            string[] words = XmlHelper.getWordsFromNode(node);
            return new Rectangle(int.Parse(words[0]), int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3]));
        }

        public void initialise()
        {
            _iIdTextureLevel = Visu.Instance.loadTilset("levelsheet.xml");
            _iIdSpriteSpike = Visu.Instance.getSpriteId(_iIdTextureLevel, "spike");
            _player.init();
            foreach (WorldEntity entity in _listEntity)
                entity.init();
            foreach (WorldEntity entity in _listSpawned)
                entity.init();
            _camera.init();
        }

        public void activate()
        {
            _player.activate();
            foreach (WorldEntity entity in _listEntity)
            {
                // Pogobots start from their level position and spikes from their kept rectangle;
                // the other entities take no arguments.
                if (entity is PogobotEntity)
                    ((PogobotEntity)entity).activate(entity.Position);
                else if (entity is SpikeEntity)
                    ((SpikeEntity)entity).activate(_dicSpike[(SpikeEntity)entity]);
                else
                    entity.activate();
            }
            _camera.activate();
        }

        public void startGame()
        {
            _bGameRunning = true;
            Input.Input.Instance.Mode = InputMode.Game;
        }

        public BombmanBombEntity createBomb()
        {
            BombmanBombEntity bomb = new BombmanBombEntity();
            _listSpawned.Add(bomb);
            return bomb;
        }

        public ShrapnelEntity createBlankShrapnel()
        {
            ShrapnelEntity shrapnel = new ShrapnelEntity();
            _listSpawned.Add(shrapnel);
            return shrapnel;
        }

        /// <summary>
        /// Ends the game once; later calls do nothing.
        /// </summary>
        public void goToMainMenu()
        {
            if (!_bGameRunning)
                return;
            _bGameRunning = false;
            Input.Input.Instance.Mode = InputMode.Gui;
            new WMainMenu().show();
        }

        /// <summary>
        /// The boss is dead: the game ends and the main menu shows.
        /// </summary>
        public void gameOver()
        {
            goToMainMenu();
        }

        public void update()
        {
            if (!_bGameRunning)
                return;

            // The camera updates after the hero and every entity have moved.
            _player.update();
            updateEntities(_listEntity);
            updateEntities(_listSpawned);
            _camera.update();
            BulletManager.Instance.update();
        }

        private void updateEntities(List<WorldEntity> list)
        {
            foreach (WorldEntity entity in list)
            {
                // An entity's update may end the game, for example a boss calling gameOver; the
                // loop then stops so no other entity acts once the menu is shown.
                if (!_bGameRunning)
                    return;
                if (entity.Active)
                    entity.update();
            }
        }

        public void render()
        {
            if (!_bGameRunning)
                return;

            // Spikes are drawn first, so everything else is drawn over them.
            foreach (Rectangle spike in _dicSpike.Values)
                PlatformEntity.renderTiles(_iIdTextureLevel, _iIdSpriteSpike, spike, Color.Red);
            renderEntities(_listEntity);
            renderEntities(_listSpawned);
            // The hero is drawn after the entities, so it shows above them.
            _player.render();
            BulletManager.Instance.render();
            ExplosionManager.Instance.render();
        }

        private void renderEntities(List<WorldEntity> list)
        {
            foreach (WorldEntity entity in list)
            {
                if (entity.Active)
                    entity.render();
            }
        }
    }
}

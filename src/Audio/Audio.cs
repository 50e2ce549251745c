/*
 * Keeps one shared sound registry. init stores the content manager, and loadSound later uses it to
 * load a SoundEffect, create a single instance and file it under a caller-chosen key. playSound
 * and stopSound look that instance up by key. update forwards each frame to every playlist made
 * through createPlaylist. init must run before loadSound, because _content stays null until then.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using GE.Interface;

namespace GE.Audio
{
    class Audio
    {
        #region Members

        private static Audio m_instance = new Audio();
        private Dictionary<string, SoundEffectInstance> _soundBank;
        private ContentManager _content;

        List<Playlist> _listPlaylist;

        #endregion

        #region properties
        //Instance unique
        public static Audio Instance
        {
            get { return m_instance; }
        }
        #endregion

        #region Constructor
        //Privé et appelé dans instance
        private Audio()
        {
            _soundBank = new Dictionary<string, SoundEffectInstance>();
            _listPlaylist = new List<Playlist>();
        }
        #endregion

        #region Method

        public void init(ContentManager content)
        {
            _content = content;
        }

        public SoundEffectInstance loadSound(string soundName, string assetName)
        {
            SoundEffect soundEffect = _content.Load<SoundEffect>(assetName);
            SoundEffectInstance instance = soundEffect.CreateInstance();
            // Dictionary.Add throws on a key that is already present, so each soundName can be
            // loaded only once.
            _soundBank.Add(soundName, instance);

            return instance;
        }

        public Playlist createPlaylist() {
            Playlist playlist = new Playlist();
            _listPlaylist.Add(playlist);
            return playlist;
        }

        public void playSound(string name)
        {
            // Stopping immediately first makes Play restart the sound from the beginning. An
            // unknown name throws KeyNotFoundException here.
            _soundBank[name].Stop(true);
            _soundBank[name].Play();
        }

        public void stopSound(string name)
        {
            _soundBank[name].Stop();
        }

        public void update() {
            foreach (var playlist in _listPlaylist)
            {
                playlist.update();
            }
        }
        #endregion
    }
}

using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace GE.Interface
{
    /// <summary>
    /// Sounds played one after another in the order they were added. Audio.update() calls update()
    /// every frame so the next sound starts once the current one has stopped.
    /// </summary>
    class Playlist
    {
        private List<SoundEffectInstance> _listSound;
        // Index of the sound playing; -1 before play(), the sound count once the last one ended.
        private int _iCurrent;

        public Playlist()
        {
            _listSound = new List<SoundEffectInstance>();
            _iCurrent = -1;
        }

        public void addSound(SoundEffectInstance sound)
        {
            _listSound.Add(sound);
        }

        /// <summary>
        /// Starts the first sound; at least one sound must have been added.
        /// </summary>
        public void play()
        {
            _iCurrent = 0;
            _listSound[0].Play();
        }

        public void update()
        {
            if (_iCurrent < 0 || _iCurrent >= _listSound.Count)
                return;

            if (_listSound[_iCurrent].State == SoundState.Stopped)
            {
                _iCurrent++;
                if (_iCurrent < _listSound.Count)
                    _listSound[_iCurrent].Play();
            }
        }
    }
}

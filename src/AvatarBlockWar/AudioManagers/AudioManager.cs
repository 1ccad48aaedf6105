using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace AvatarBlockWar.AudioManagers
{
    /// <summary>
    /// Plays 3D sounds from the content folder Sounds. Every playing sound remembers its emitter,
    /// and Update moves it to the emitter's current place relative to the listener, so looping
    /// sounds follow what makes them. Finished sounds are dropped in Update.
    /// </summary>
    public class AudioManager
    {
        #region Fields

        /// <summary>
        /// The ears of the game; the game logic moves it to the local camera every frame before
        /// Update.
        /// </summary>
        public AudioListener listener = new AudioListener();

        // Loads each sound once and keeps it for later plays.
        ContentManager content;

        // The sounds that are playing, each with the emitter it follows.
        List<ActiveSound> activeSounds = new List<ActiveSound>();

        // One AudioEmitter is refilled from each IAudioEmitter when its sound is placed.
        AudioEmitter audioEmitter = new AudioEmitter();

        #endregion

        #region Nested Types

        class ActiveSound
        {
            public SoundEffectInstance instance;
            public IAudioEmitter emitter;
        }

        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// distanceScale is the distance in world units at which a sound starts to fade (200 is
        /// five cubes); dopplerScale scales the pitch shift of moving sounds.
        /// </summary>
        public AudioManager(ContentManager content, float distanceScale, float dopplerScale)
        {
            this.content = content;

            SoundEffect.DistanceScale = distanceScale;
            SoundEffect.DopplerScale = dopplerScale;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Plays the sound Sounds/name from the place of the emitter. A looped sound goes on until
        /// Dispose.
        /// </summary>
        public void Play3DSound(string name, bool isLooped, IAudioEmitter emitter)
        {
            SoundEffect soundEffect = content.Load<SoundEffect>("Sounds/" + name);

            ActiveSound activeSound = new ActiveSound();
            activeSound.instance = soundEffect.CreateInstance();
            activeSound.instance.IsLooped = isLooped;
            activeSound.emitter = emitter;

            try
            {
                activeSound.instance.Play();
            }
            catch (InstancePlayLimitException)
            {
                // Every voice is busy: this sound is skipped.
                activeSound.instance.Dispose();
                return;
            }

            // A sound is placed after Play, since only a playing instance has a voice to place.
            Apply3D(activeSound);
            activeSounds.Add(activeSound);
        }

        /// <summary>
        /// Moves every playing sound to where its emitter is now, and drops the finished ones.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            for (int i = activeSounds.Count - 1; i >= 0; i--)
            {
                ActiveSound activeSound = activeSounds[i];

                if (activeSound.instance.State == SoundState.Stopped)
                {
                    activeSound.instance.Dispose();
                    activeSounds.RemoveAt(i);
                }
                else
                {
                    Apply3D(activeSound);
                }
            }
        }

        void Apply3D(ActiveSound activeSound)
        {
            audioEmitter.Position = activeSound.emitter.Position;
            audioEmitter.Forward = activeSound.emitter.Forward;
            audioEmitter.Up = activeSound.emitter.Up;
            audioEmitter.Velocity = activeSound.emitter.Velocity;

            activeSound.instance.Apply3D(listener, audioEmitter);
        }

        /// <summary>
        /// Stops and frees every sound, the looping ones too. The sound effects themselves belong
        /// to the ContentManager.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (ActiveSound activeSound in activeSounds)
                {
                    activeSound.instance.Stop();
                    activeSound.instance.Dispose();
                }
            }

            activeSounds.Clear();
        }

        #endregion
    }
}

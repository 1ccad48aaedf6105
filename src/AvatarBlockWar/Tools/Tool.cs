/*
 * Abstract base for a weapon that holds its model, fire delay, damage and the shot effects for the
 * local player and for other players, while subclasses supply both draw paths and the shot sound.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarBlockWar.ParticleEffects;
using AvatarBlockWar.AudioManagers;

namespace AvatarBlockWar.Tools
{
    public abstract class Tool
    {
        #region Fields

        /// <summary>
        /// The model that each subclass draws in DrawTool and DrawEnemyTool.
        /// </summary>
        protected Model tool;

        public int shotDelay;

        public byte healthDamage;

        public ParticleEffect playerShotEffect;

        public ParticleEffect enemyShotEffect;

        #endregion

        #region Constructors & Destructor

        public Tool(Model tool)
        {
            this.tool = tool;
        }

        #endregion


        #region Methods

        public abstract void DrawTool(Matrix view, Matrix projection);

        public abstract void DrawEnemyTool(List<Matrix> bonesWorldSpace, Matrix view, Matrix projection);

        public abstract void PlayShotSound(AudioManager audioManager, IAudioEmitter audioEmitter);

        #endregion
    }
}

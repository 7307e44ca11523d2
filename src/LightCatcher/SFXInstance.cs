#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace LightCatcher
{
    #region SFXInstance
    // A SoundEffect has a single playing instance that can be accessed and stopped only through that instance. This makes it nigh impossible to play multiple instances of a single SFX.
    // This class makes that possible by adding an array of SoundEffectInstances which can be accessed even when the SoundEffect is playing.
    class SFXInstance
    {
        public SoundEffect SFX;
        public SoundEffectInstance[] instance;
        private int numSounds;

        public SFXInstance(SoundEffect sfx, int size)
        {
            instance = new SoundEffectInstance[size];
            SFX = sfx;
            numSounds = size;
        }

        // Plays the SFX in the instances array. If all instances are taken, it does NOT overwrite an instance.
        public bool Play()
        {
            // Slots fill in index order, so the lowest free or stopped slot is reused first; with
            // size zero every call returns false.
            for (int c = 0; c < numSounds; c++)
            {
                // Case: Empty instance.
                if (instance[c] == null)
                {
                    // A null slot has never played, so it receives a new instance of the SFX and
                    // plays it.
                    instance[c] = SFX.CreateInstance();
                    instance[c].Play();
                    return true;
                }
                // Case: Stopped instance.
                if (instance[c].State == SoundState.Stopped)
                {
                    // A stopped slot is reused in place rather than replaced, so the array never
                    // grows past its size; Play starts it again, where Resume only continues a
                    // paused sound.
                    instance[c].Play();
                    return true;
                }
            }
            // If the method makes it through the for loop without playing, SFXInstance does not fit within parameters.
            return false;
        }
    }
#endregion
}

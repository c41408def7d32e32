using System;

namespace DateLensApp
{
    public class Sound
    {
        /// <summary>
        /// SND_ASYNC | SND_FILENAME gives 0x00020001: the name is taken as a file path, and the
        /// call does not wait for playback to finish.
        /// </summary>
        public static void Play(string strFileName)
        {
            PlatformUtils.PlaySound(strFileName, IntPtr.Zero, PlaySoundFlags.SND_ASYNC | PlaySoundFlags.SND_FILENAME);
        }

        /// <summary>
        /// Provides all possible flags that can be passed to the sndPlaySound function.
        /// </summary>
        [Flags]
            public enum PlaySoundFlags : int
	    {
		    /// <summary>
		    /// Play synchronously (default). 
		    /// </summary>
		    SND_SYNC        = 0x0000,
		    /// <summary>
		    /// Play asynchronously.
		    /// </summary>
		    SND_ASYNC       = 0x0001,
		    /// <summary>
		    /// Silence not default, if sound not found. 
		    /// </summary>
		    SND_NODEFAULT   = 0x0002,
		    /// <summary>
		    /// pszSound points to a memory file.
		    /// </summary>
		    SND_MEMORY      = 0x0004,
		    /// <summary>
		    /// Loop the sound until the next sndPlaySound. 
		    /// </summary>
		    SND_LOOP        = 0x0008,
		    /// <summary>
		    /// Don't stop any currently playing sound. 
		    /// </summary>
		    SND_NOSTOP      = 0x0010,
		    /// <summary>
		    /// Don't wait if the driver is busy. 
		    /// </summary>
		    SND_NOWAIT      = 0x00002000,
		    /// <summary>
		    /// Alias is a predefined id. 
		    /// </summary>
		    SND_ALIAS       = 0x00010000,
		    /// <summary>
		    /// Alias is a predefined id. 
		    /// </summary>
		    SND_ALIAS_ID    = 0x00110000,
		    /// <summary>
		    /// Name is a file name.
		    /// </summary>
		    SND_FILENAME    = 0x00020000,
		    /// <summary>
		    /// Name is resource name or atom. 
		    /// </summary>
		    SND_RESOURCE    = 0x00040004,
	    }
    }
}

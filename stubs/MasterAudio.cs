// Stand-in for the Master Audio asset (namespace DarkTonic.MasterAudio). No sound: the calls the
// game makes do nothing; only the volumes it sets are kept (the start shows them).
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        static MasterAudio instance;

        public static float MasterVolumeLevel { get; set; } = 1f;
        public static float PlaylistMasterVolume { get; set; } = 1f;
        /// <summary>Nothing to load, so never warming.</summary>
        public static bool IsWarming => false;
        /// <summary>The instance in the scene, or null.</summary>
        public static MasterAudio SafeInstance => instance ? instance : (instance = FindObjectOfType<MasterAudio>());

        public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f) { }

        public static void ChangePlaylistByName(string playlistControllerName, string playlistName, bool start = true) { }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime) { }

        void Awake() { if (!instance) instance = this; }
        void OnDestroy() { if (instance == this) instance = null; }
    }

    public class DynamicSoundGroupCreator : MonoBehaviour
    {
        public bool removeGroupsOnSceneChange = true;
    }
}

// Stand-in for the Master Audio asset (namespace DarkTonic.MasterAudio). There is no sound: the
// calls are kept (last sound, counts, playlist, volumes) so a run can show what was asked.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        static MasterAudio instance;
        static readonly Dictionary<string, int> soundCounts = new Dictionary<string, int>();

        /// <summary>The last sound asked for, and how many sounds were asked for in all and by name.</summary>
        public static string LastSound { get; private set; }
        public static int SoundCount { get; private set; }
        public static IReadOnlyDictionary<string, int> SoundCounts => soundCounts;
        /// <summary>The playlist controller and playlist last asked for, and the volume all playlists fade to.</summary>
        public static string PlaylistController { get; private set; }
        public static string CurrentPlaylist { get; private set; }
        public static float PlaylistsVolume { get; private set; } = 1f;

        public static float MasterVolumeLevel { get; set; } = 1f;
        public static float PlaylistMasterVolume { get; set; } = 1f;
        /// <summary>Nothing to load, so never warming.</summary>
        public static bool IsWarming => false;
        /// <summary>The instance in the scene, or null.</summary>
        public static MasterAudio SafeInstance => instance ? instance : (instance = FindObjectOfType<MasterAudio>());

        public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            LastSound = sType;
            SoundCount++;
            soundCounts[sType] = soundCounts.TryGetValue(sType, out int n) ? n + 1 : 1;
        }

        public static void ChangePlaylistByName(string playlistControllerName, string playlistName, bool start = true)
        {
            PlaylistController = playlistControllerName;
            CurrentPlaylist = playlistName;
        }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime) => PlaylistsVolume = targetVolume;

        void Awake() { if (!instance) instance = this; }
        void OnDestroy() { if (instance == this) instance = null; }
    }

    public class DynamicSoundGroupCreator : MonoBehaviour
    {
        public bool removeGroupsOnSceneChange = true;
    }
}

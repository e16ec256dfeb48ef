// Stand-in for the Camera Shake asset (Thinksquirrel.CShake): counts the shakes asked for.
namespace Thinksquirrel.CShake
{
    public static class CameraShake
    {
        public static int ShakeCount { get; private set; }
        public static void ShakeAll() => ShakeCount++;
    }
}

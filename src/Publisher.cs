/// <summary>
/// The store the build is made for (MainConfig.Publisher).
/// </summary>
public enum Publisher
{
    Steam,
    WindowsStore,
    WindowsStoreFull,
    MacAppStore,
    iOSFree,
    iOSFull,
    GoogleAndroidFree,
    GoogleAndroidFull,
    AmazonAndroidFree,
    AmazonAndroidFull
}

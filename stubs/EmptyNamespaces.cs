// Stand-in for namespaces the game imports but uses nothing from (UniRx, Stores, Extensions,
// UnityEngine.Serialization, UnityEngine.SocialPlatforms): one placeholder each so the usings compile.
namespace UniRx { internal static class Placeholder { } }
namespace Stores { internal static class Placeholder { } }
namespace Extensions { internal static class Placeholder { } }
namespace UnityEngine.Serialization { internal static class Placeholder { } }
namespace UnityEngine.SocialPlatforms { internal static class Placeholder { } }

// Stand-in placeholders (not the real libraries): the scripts name these namespaces only in a `using`,
// so each gets one internal type to exist.
namespace TMPro { internal static class Placeholder { } }
namespace Unity.Mathematics { internal static class Placeholder { } }
namespace shortid { internal static class Placeholder { } }
namespace ModIO.UI { internal static class Placeholder { } }
namespace nickmaltbie.OpenKCC.Demo { internal static class Placeholder { } }
namespace NesScripts.Controls.PathFind { internal static class Placeholder { } }
namespace UnityEngine.UI.Extensions { internal static class Placeholder { } }
namespace UnityEngine.UI { internal static class Placeholder { } }
namespace UnityEngine.EventSystems { internal static class Placeholder { } }
namespace UnityEngine.Rendering { internal static class Placeholder { } }

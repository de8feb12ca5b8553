// Part of the stand-in for the Windows Phone 7.1 platform: namespaces the app only imports with
// `using` (no type of them is used); each needs one public type so that the namespace exists.
namespace System.Windows.Documents { public sealed class Run { } }
namespace System.Windows.Ink { public sealed class Stroke { } }
namespace System.Windows.Interop { public sealed class SilverlightHost { } }
namespace System.Windows.Resources { public sealed class StreamResourceInfo { } }
namespace System.Windows.Shapes { public sealed class Rectangle { } }
namespace System.Windows.Media.Animation { public sealed class Storyboard { } }
namespace Microsoft.Phone.Controls.Primitives { public sealed class LoopingSelector { } }
namespace Microsoft.Phone.Notification { public sealed class HttpNotificationChannel { } }
namespace Coding4Fun.Phone.Controls.Binding { public static class TextBoxBinding { } }
namespace Microsoft.Xna.Framework.Media { public sealed class Song { } }
namespace AudioPlaybackAgent { public sealed class AudioPlayer { } }

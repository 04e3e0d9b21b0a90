// Stand-in for the MonoMac binding of the Mac desktop (Cocoa), which these machines lack.
// It holds only what Program.Main calls and does nothing, so that Program.Main goes on to
// Application.Run(new LauncherForm()).
namespace MonoMac.AppKit
{
	public class NSApplication
	{
		public static NSApplication SharedApplication { get; } = new NSApplication();

		public static void Init()
		{
		}

		public static void Main(string[] args)
		{
		}
	}
}

namespace MonoMac.ObjCRuntime
{
}

namespace MonoMac.Foundation
{
}

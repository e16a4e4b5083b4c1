// Stand-in: namespaces of the phone's frameworks that the project's files only import.
namespace CoreText { internal class Imported { } }
namespace CoreFoundation { internal class Imported { } }
namespace MediaPlayer { internal class Imported { } }
namespace ObjCRuntime { internal class Imported { } }

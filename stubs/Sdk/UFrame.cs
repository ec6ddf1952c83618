// Stands in for the UFrame library: src only imports the namespace (BuildingWindow.cs:2).
namespace UFrame {
    internal class UFrameNamespace { }
}

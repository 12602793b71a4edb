// Stand-in for the namespace Core (an outside library): src/BoosterLabel.cs has `using Core;` and
// uses nothing from it, so the namespace only needs to exist.
namespace Core
{
    public static class CoreNamespace
    {
    }
}

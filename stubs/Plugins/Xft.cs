// Stand-in for the Xffect effects library (namespace Xft): src/HutongGames/PlayMaker/Actions/
// GetLastColCharacter.cs has `using Xft;` and uses nothing from it, so the namespace only needs to exist.
namespace Xft
{
    public class XffectComponent : UnityEngine.MonoBehaviour
    {
    }
}

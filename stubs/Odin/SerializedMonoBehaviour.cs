// Stand-in for Sirenix Odin's SerializedMonoBehaviour (the asset cannot be had here): a MonoBehaviour whose dictionaries and
// polymorphic fields the engine stand-in's serializer also keeps.
namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }
}

// Stand-in for the Sirenix.Serialization namespace of Odin (the asset cannot be had here): src only imports it and uses none of
// its members, so it holds one placeholder type for the namespace to exist.
namespace Sirenix.Serialization
{
    public static class SirenixSerializationPlaceholder { }
}

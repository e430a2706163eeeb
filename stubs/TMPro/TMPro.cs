// Stand-in for TextMesh Pro's namespace (the asset cannot be had here): src only imports TMPro, so one placeholder type makes it exist.
namespace TMPro
{
    public static class TMProNamespacePlaceholder { }
}

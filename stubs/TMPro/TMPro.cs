// Stand-in for TextMesh Pro: the scripts only name the namespace TMPro, so it holds nothing they call.
namespace TMPro
{
    static class TextMeshProNamespace
    {
    }
}

// Stand-ins for two iOS frameworks that src/ imports but calls nothing of: Core Image and Security.
namespace CoreImage
{
    internal static class Framework
    {
    }
}

namespace Security
{
    internal static class Framework
    {
    }
}

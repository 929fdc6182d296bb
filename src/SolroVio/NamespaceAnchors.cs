// src/ imports these namespaces but uses nothing from them; a namespace exists only if it holds a type.
namespace CompleteProject
{
    internal static class __NamespaceAnchor
    {
    }
}

namespace SimpleEventSystem
{
    internal static class __NamespaceAnchor
    {
    }
}

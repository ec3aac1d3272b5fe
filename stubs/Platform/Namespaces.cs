// Stand-in for the host platform (not the real host): host namespaces that module files import
// without using any of their types here; each needs a type so that the import compiles.
namespace FendaVia.Influx.Extensibility
{
    internal static class NamespaceAnchor
    {
    }
}

namespace FendaVia.Influx.Resources
{
    internal static class NamespaceAnchor
    {
    }
}

namespace FendaVia.Em2s.Core.Common.Entities
{
    internal static class NamespaceAnchor
    {
    }
}

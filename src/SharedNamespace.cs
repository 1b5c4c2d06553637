// Three Spookypedia files import this namespace, but nothing they use lives in it: the shared
// helpers they need are global. It only has to exist.
namespace VelrevelShared
{
    static class NamespaceAnchor { }
}

// The EvleZa.Managers namespace, imported by TopicContentController; its managers (PoolMgr,
// LazyloadingMgr) are declared globally, so it holds no type of its own.
namespace EvleZa.Managers
{
}

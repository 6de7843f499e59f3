/*
 * Two door directions: one going down, one going up.
 */
namespace Agartha
{
    internal enum DoorKind { Descend, Ascend }
}

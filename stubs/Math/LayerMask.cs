// Stands in for UnityEngine.LayerMask.
namespace UnityEngine
{
    /// <summary>
    /// Only converts to and from int; Unity's LayerMask also has GetMask, NameToLayer and
    /// LayerToName.
    /// </summary>
    public struct LayerMask
    {
        int mask;

        public int value => mask;
        public override string ToString() => mask.ToString();
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
    }
}

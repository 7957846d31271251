/*
 * Declares a custom network message that carries a controller ID and a chosen prefab index. Its ID
 * sits just above the built-in message types.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MsgTypes
{
    /// <summary>
    /// One above MsgType.Highest, so the ID cannot collide with any built-in message type.
    /// </summary>
    public const short PlayerPrefab = MsgType.Highest + 1;

    public class PlayerPrefabMsg : MessageBase
    {
        public short controllerID;
        public short prefabIndex;

        /// <summary>
        /// Fields are written as packed unsigned integers in a fixed order, and Deserialize must
        /// read them back in the same order.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)controllerID);
            writer.WritePackedUInt32((uint)prefabIndex);
        }

        public override void Deserialize(NetworkReader reader)
        {
            // The cast back to short restores negative values. For example, -1 is sent as
            // 4294967295 and comes back as -1.
            controllerID = (short)reader.ReadPackedUInt32();
            prefabIndex = (short)reader.ReadPackedUInt32();
        }
    }   
}

/*
 * Checks that the player-prefab network message survives a write and a read at a fixed size, and
 * that a renderer's visibility follows the camera's view.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class EngineTests
{
    [Fact]
    public void J51_PlayerPrefabMsgRoundTripsPackedIds()
    {
        var writer = new NetworkWriter();
        new MsgTypes.PlayerPrefabMsg { controllerID = -1, prefabIndex = 300 }.Serialize(writer);
        byte[] bytes = writer.ToArray();
        var msg = new MsgTypes.PlayerPrefabMsg();
        msg.Deserialize(new NetworkReader(bytes));
        Assert.Equal(-1, msg.controllerID);
        Assert.Equal(300, msg.prefabIndex);
        // The length is pinned too, so a change in how either id is packed fails here even when
        // the round trip still holds.
        Assert.Equal(5 + 2, bytes.Length);
    }

    [Fact]
    public void J52_IsVisibleFromTestsTheCameraFrustum()
    {
        Camera cam = new GameObject("Eye").AddComponent<Camera>();
        Renderer box = new GameObject("Box").AddComponent<MeshRenderer>();
        box.transform.position = new Vector3(0, 0, 10);
        Assert.True(box.IsVisibleFrom(cam));
        // A new camera faces +z from the origin, so z = -10 lies behind it.
        box.transform.position = new Vector3(0, 0, -10);
        Assert.False(box.IsVisibleFrom(cam));
        Object.Destroy(cam.gameObject);
        Object.Destroy(box.gameObject);
    }
}

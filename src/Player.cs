/*
 * A test player that moves its rigidbody with WASD on the world axes and picks a random colour
 * when R is pressed.
 */
using UnityEngine;

public class Player : MonoBehaviour {

    /// <summary>
    /// Movement speed in units per second, scaled by the frame time.
    /// </summary>
    public float speed                              = 10.0f;
    
    void Awake () {
    }
 
    void Update () {
        InputMovement();
        InputColorChange();
    }

    void InputMovement()
    {
        // Each key adds its own step, so W and D together move diagonally. W and S cancel out.
        if (Input.GetKey(KeyCode.W))
        {
            GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + Vector3.forward * speed * Time.deltaTime);
        }
            
        if (Input.GetKey(KeyCode.S))
            GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position - Vector3.forward * speed * Time.deltaTime);

        if (Input.GetKey(KeyCode.D))
            GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + Vector3.right * speed * Time.deltaTime);

        if (Input.GetKey(KeyCode.A))
            GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position - Vector3.right * speed * Time.deltaTime);
    }

    void InputColorChange()
    {
        // GetKeyDown fires once per press, so holding R gives one colour change.
        if(Input.GetKeyDown(KeyCode.R))
        {
            ChangeColorTo(new Vector3(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f)));
        }
            
    }
    /// <summary>
    /// Sets the material colour from the vector's x, y and z as red, green and blue, with full
    /// alpha. Here it is only called locally.
    /// </summary>
    [RPC]
    void ChangeColorTo(Vector3 color)
    {
        GetComponent<Renderer>().material.color = new Color(color.x, color.y, color.z, 1);
    }
}

using UnityEngine;

/// <summary>
/// The spider ball's pretended height above the flat level: Jump starts a hop that gravity brings back
/// down, and this child object is raised by the height.
/// </summary>
public class HeightMovement : MonoBehaviour
{
    public float jumpSpeed = 5f;
    public float gravity = 20f;
    public bool isFalling;
    private float height;
    private float verticalSpeed;

    public void Jump()
    {
        verticalSpeed = jumpSpeed;
        isFalling = true;
    }
    void Update()
    {
        if (!isFalling)
            return;
        verticalSpeed -= gravity * Time.deltaTime;
        height += verticalSpeed * Time.deltaTime;
        if (height <= 0)
        {
            height = 0;
            isFalling = false;
        }
        transform.localPosition = new Vector3(transform.localPosition.x, height, transform.localPosition.z);
    }
}

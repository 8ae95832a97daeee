/*
 * Each frame, copies the followed transform's x and y, keeping z at zero.
 */
using UnityEngine;

public class FollowPanel : MonoBehaviour
{
    public Transform FollowedObject;

    void Update ()
    {
        transform.position = new Vector3(FollowedObject.transform.position.x, FollowedObject.position.y, 0);
    }
}

using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
    public Vector3 offset;
    Transform player;             // Reference to the player's transform.

    /// <summary>
    /// Requires an object tagged "Player" when this wakes; without one, this line throws.
    /// </summary>
    void Awake()
    {
        // Set up the reference.
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void Update()
    {
        // This object's position is the player's plus the offset.
        transform.position = player.position + offset;
    }
}

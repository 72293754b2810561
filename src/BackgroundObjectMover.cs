/*
 * Places the object at a random local position inside a configured rectangle, then moves it at a
 * random constant velocity. A coroutine applies each step every updateInterval seconds, and slow
 * objects are stepped less often.
 */
using UnityEngine;
using System.Collections;

// attach - moves a single associated object at a random constant velocity
public class BackgroundObjectMover : MonoBehaviour
{
    public Vector2 localStartPosRangeMax, localStartPosRangeMin;
    public Vector2 velocityRangeMax, velocityRangeMin;
    Vector2 velocity = Vector2.zero;
    float updateInterval = 0.05f;

    void Start()
    {
        Vector3 localStartPosition = new Vector2( Random.Range( localStartPosRangeMin.x, localStartPosRangeMax.x ), Random.Range( localStartPosRangeMin.y, localStartPosRangeMax.y ) );
        transform.localPosition = localStartPosition;

        velocity = new Vector2( Random.Range( velocityRangeMin.x, velocityRangeMax.x ), Random.Range( velocityRangeMin.y, velocityRangeMax.y ) );
        if( velocity.magnitude == 0.0f )
        {
            enabled = false;
        }
        
        // Below 0.4 units/s, the step interval doubles to 0.1 s without changing the speed. For
        // example, a velocity of 0.3 moves the object 0.03 units every 0.1 s.
        if( velocity.magnitude < 0.4f )
        {
            updateInterval = 0.1f;
        }
        StartCoroutine( UpdatePosition() );
    }

    IEnumerator UpdatePosition()
    {
        while( true )
        {
            // Moves in world space, although the start position was set locally. Each step moves
            // by velocity times the interval it waits, so speed stays in units per second.
            transform.position += (Vector3)velocity * updateInterval;
            yield return new WaitForSeconds( updateInterval );
        }
    }
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraFollow : MonoBehaviour
{
    //bound the camera to within a region
    public Vector2 maxXAndY;
    public Vector2 minXAndY;
    
    Transform player;
    Transform javelin;
    Transform trackedObject;
    public float xMargin = 1f;      // Distance in the x axis the player can move before the camera follows.
    public float yMargin = 1f;      // Distance in the y axis the player can move before the camera follows.
    public float xSmooth = 8f;      // How smoothly the camera catches up with its target movement in the x axis.
    public float ySmooth = 8f;      // How smoothly the camera catches up with its target movement in the y axis.
    
    void Start()
    {
        StartCoroutine( InitSelf() );
    }

    // if something to track, find it 
    public void UpdateTrackedObjects()
    {
        StartCoroutine( InitSelf() );
    }

    private IEnumerator InitSelf()
    {
        // Waits one frame at a time until an object named GameManager exists before the singleton
        // is read.
        while( GameObject.Find( "GameManager" ) == null ) 
        {
            yield return true;
        }

        GameManager gm = Singleton<GameManager>.Instance;
        PlayerControl playerControl = gm.player;
        // With no player, the existing references are kept and the camera keeps its last target.
        if( playerControl == null )
        {
            yield break;
        }

        // javelin is not cleared here, so a previous javelin stays tracked if the player now has
        // none.
        if( playerControl.GetJavelin() != null )
        {
            javelin = playerControl.GetJavelin().transform;
        }

        player = playerControl.transform;
    }

    // returns true if player is too far from camera center
    private bool CheckXMargin()
    {
        // Returns true if the distance between the camera and the player in the x axis is greater than the x margin.
        return Mathf.Abs(transform.position.x - trackedObject.position.x) > xMargin;
    }

    private bool CheckYMargin()
    {
        // Returns true if the distance between the camera and the player in the y axis is greater than the y margin.
        return Mathf.Abs(transform.position.y - trackedObject.position.y) > yMargin;
    }
    
    // move towards tracked object until it is still within margins
    void FixedUpdate()
    {
        // The javelin is followed only while it has no parent; otherwise the camera follows the
        // player.
        if( javelin != null && javelin.parent == null )
        {
            trackedObject = javelin;
        }
        else
        {
            trackedObject = player;
        }

        if( trackedObject == null )
        {
            return;
        }

        float xPos = transform.position.x;
        float yPos = transform.position.y;
                
        // Each axis moves only once the target is beyond its margin, leaving a dead zone around
        // the centre.
        if( CheckXMargin() )
        {
            // Each step covers a fraction of the gap; with xSmooth 8 and a 0.02 s step the camera
            // closes 16% of the distance.
            xPos = Mathf.Lerp(transform.position.x, trackedObject.position.x, xSmooth * Time.deltaTime);
        }
        
        // If the player has moved beyond the y margin...
        if( CheckYMargin() )
        {
            yPos = Mathf.Lerp(transform.position.y, trackedObject.position.y, ySmooth * Time.deltaTime);
        }
        
        // bind camera within min/max XY
        xPos = Mathf.Clamp( xPos, minXAndY.x, maxXAndY.x );
        // Clamping after the lerp keeps the camera inside the bounds even when the target is
        // outside them.
        yPos = Mathf.Clamp( yPos, minXAndY.y, maxXAndY.y );
        
        transform.position = new Vector3(xPos, yPos, transform.position.z);
    }
}

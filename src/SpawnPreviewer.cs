/*
 * Spawns sample obstacles and elements from key presses. Start hands the two container objects to
 * GameUtilities, and Update maps each of ten keys to a spawn helper with fixed or random
 * arguments. Each helper instantiates a prefab, fetches its script component, fills its sequence,
 * position, time and size fields, and calls the init method only after the fields are set. The
 * lane, size and time arithmetic lives in the helpers, so the same key can yield different track
 * positions.
 */
using System;
using UnityEngine;

public class SpawnPreviewer : MonoBehaviour {

    public KitPreviewer kitPreview;

    public GameObject obstacleSmallPrefab;
    public GameObject obstacleMovePrefab;
    public GameObject obstacleBigPrefab;
    public GameObject elementPrefab;
    public GameObject bigElementPrefab;

    public GameObject movingObstacleContainer;
    public GameObject fixedObstacleContainer;
    // Use this for initialization
    void Start () {
        // SpawnDouble and SpawnMoving parent to GameUtilities.movingObstacleContainer, so a key
        // press before Start has run would find it unset.
        GameUtilities.movingObstacleContainer = movingObstacleContainer;
        GameUtilities.fixedObstacleContainer = fixedObstacleContainer;
    }
	
	// Update is called once per frame
	void Update () {
		// The integer Random.Range excludes its upper bound, so lanes run 1 to 5; time 2 becomes
		// 0.002 after the helpers divide by 1000.
		if(Input.GetKeyDown(KeyCode.A)) {
            // a - Double Single Left
            // Big, Left, 1 size
            SpawnDouble(UnityEngine.Random.Range(1,6), 2, 1, Vector3.zero, 0, 1);
        }
        if(Input.GetKeyDown(KeyCode.Z)) {
            // z - Double Single Right
            // Big, Center, 2 lane - 2 size
            SpawnDouble(UnityEngine.Random.Range(1, 6), 2, 1, Vector3.zero, 0, 2);
        }
        if(Input.GetKeyDown(KeyCode.Q)) {
            // q - Single Left
            // Small , Left, 1 lane
            SpawnSimple(UnityEngine.Random.Range(1, 6), 2, 1, Vector3.zero);
        }
        if(Input.GetKeyDown(KeyCode.S)) {
            // s - Single Right
            // Small, Center, 1 lane
            SpawnSimple(UnityEngine.Random.Range(1, 6), 2, 1, Vector3.zero, 0, 2);
        }
        if(Input.GetKeyDown(KeyCode.D)) {
            // d - Single Big Both
            // Big, Center, 5 lane
            SpawnSimple(UnityEngine.Random.Range(1, 6), 2, 1, Vector3.zero, 0, 5);
        }

        // The lane argument 0 is discarded, because SpawnMoving derives the lane from goingUp.
        if(Input.GetKeyDown(KeyCode.W)) {
            // w - Moving Single
            // Moving, Center, 1 lane
            SpawnMoving(0, 2, UnityEngine.Random.Range(0, 2) == 0, 1, Vector3.zero);
        }

        if(Input.GetKeyDown(KeyCode.T)) {
            // t - Element Circle
            // Accept Double, Center, 1 lane specified
            SpawnElement(UnityEngine.Random.Range(1, 6), 2, 1, 0, Vector3.zero, ObstacleType.CIRCLE);
        }
        if(Input.GetKeyDown(KeyCode.Y)) {
            // y - Element Square
            // Accept Double, Center, 1 lane
            SpawnElement(UnityEngine.Random.Range(1, 6), 2, 1, 0, Vector3.zero, ObstacleType.SQUARE);
        }
        if(Input.GetKeyDown(KeyCode.U)) {
            // u - Element Moving
            // Accept Double, Center, 1 lane
            SpawnElement(UnityEngine.Random.Range(1, 6), 2, 1, 0, Vector3.zero, UnityEngine.Random.Range(0, 2) == 0 ? ObstacleType.TRIANGLE_DOWN : ObstacleType.TRIANGLE_UP);
        }
        // The giant element takes no lane; its track position is fixed inside the helper.
        if(Input.GetKeyDown(KeyCode.I)) {
            // i - Element Giant
            SpawnGiantElement(2, 1, 0, Vector3.zero);
        }
    }

    /// <summary>
    /// Ids of 9 or more spawn nothing. Size 5 forces lane 3, size 2 adds half a lane, and any other
    /// size is coerced to 1.
    /// </summary>
    private void SpawnSimple(float lane, float time, float scale, Vector3 offset, int id = 0, int size = 1) {
        if(id < 9) {
            float middleHelper = 0;
            switch(size) {
                case 5:
                    lane = 3f;
                    break;
                case 2:
                    middleHelper = 0.5f;
                    break;
                default:
                    size = 1;
                    break;
            }

            // Instantiating the gameObject
            GameObject obstacle = Instantiate(obstacleSmallPrefab);

            // The script
            ObstacleScript obsStr = obstacle.GetComponent<ObstacleScript>();
            obsStr.seqScale = scale;
            obsStr.seqOffset = offset;

            // Setting properties
            obsStr.type = ObstacleType.CIRCLE;
            obsStr.size = size;
            // Lane 3 gives 3 at size 2, 2.5 at size 1, and size 5 always gives 2.5 because the
            // lane was forced to 3.
            obsStr.trackPosition = lane - 0.5f + middleHelper;
            obsStr.objectTime = (time / 1000);
            // Half a unit per lane covered: size 1 gives 0.5, size 5 gives 2.5.
            obsStr.objectSize = 0.5f * size;
            obsStr.jumpable = true;
            obsStr.initId(id);
        }
    }

    private void SpawnDouble(float lane, float time, float scale, Vector3 offset, int id = 0, int size = 2) {
        // Instantiating the gameObject
        GameObject obstacle = Instantiate(obstacleBigPrefab);

        // Passing false keeps the prefab's local transform values, so it lands relative to the
        // container rather than keeping its world placement.
        obstacle.transform.SetParent(GameUtilities.movingObstacleContainer.transform, false);

        float middleHelper;
        // Only size 1 keeps a zero offset; every other size, including 5, becomes 2 with a
        // half-lane shift.
        switch(size) {
            case 1:
                middleHelper = 0;
                break;
            case 2:
            default:
                size = 2;
                middleHelper = 0.5f;
                break;
        }

        // The script
        ObstacleScript obsStr = obstacle.GetComponent<ObstacleScript>();
        obsStr.seqScale = scale;
        obsStr.seqOffset = offset;

        // Setting properties
        obsStr.type = ObstacleType.SQUARE;
        // Lane 2 gives (2 + 0.5) - 0.5 = 2 at size 2, and 2 - 0.5 = 1.5 at size 1.
        obsStr.trackPosition = (lane + middleHelper) - 0.5f;
        obsStr.objectTime = (time / 1000);
        // Size 2 gives 1 and size 1 gives 0.5.
        obsStr.objectSize = size / 2f;
        obsStr.size = size;
        obsStr.fadeWait = 0f;
        obsStr.fadeTime = 0.25f;
        obsStr.initId(id);
    }

    /// <summary>
    /// The lane argument is ignored: moving up places it on lane 2 and moving down places it on
    /// lane 4.
    /// </summary>
    private void SpawnMoving(float lane, float time, bool goingUp, float scale, Vector3 offset, int id = 0) {
        // Hard Set for lanes
        lane = goingUp ? 2 : 4;
        // Instantiating the gameObject
        GameObject obstacle = Instantiate(obstacleMovePrefab);

        obstacle.transform.SetParent(GameUtilities.movingObstacleContainer.transform, false);
        // This sets world position after parenting, placing the obstacle 20 units below the
        // origin.
        obstacle.transform.position = new Vector3(0, -20, 0);

        // The script
        MovingObstacle obsStr = obstacle.GetComponent<MovingObstacle>();
        obsStr.seqScale = scale;
        obsStr.seqOffset = offset;

        // Setting properties
        obsStr.type = goingUp ? ObstacleType.TRIANGLE_UP : ObstacleType.TRIANGLE_DOWN;
        obsStr.trackPosition = lane;
        obsStr.objectTime = (time / 1000);
        obsStr.objectSize = 1.5f;
        obsStr.travelTime = 1f;
        obsStr.movingUp = goingUp;
        obsStr.initId(id);
    }

    private void SpawnElement(float lane, float time, float scale, int id, Vector3 offset, ObstacleType type) {
        GameObject element = Instantiate(elementPrefab);

        // Setting the script
        ElementScript eleStr = element.GetComponent<ElementScript>();
        eleStr.seqScale = scale;
        eleStr.seqOffset = offset;
        
        // Setting properties
        switch(type) {
            case ObstacleType.SQUARE:
                eleStr.type = PropType.PropLarge;
                break;
            case ObstacleType.TRIANGLE_DOWN:
            case ObstacleType.TRIANGLE_UP:
                eleStr.type = PropType.PropMoving;
                break;
            case ObstacleType.CIRCLE:
            case ObstacleType.NO_OBSTACLE:
            default:
                eleStr.type = PropType.PropSmall;
                break;
        }

        // Unlike the obstacle helpers, the lane is used as given, with no half-lane shift.
        eleStr.trackPosition = lane;
        eleStr.objectTime = (time / 1000);
        eleStr.objectSize = 0.5f;
        eleStr.InitId(id);
    }

    private void SpawnGiantElement(float time, float scale, int index, Vector3 offset) {
        // Instantiating a new BigElement Gameobject
        GameObject bigElement = Instantiate(bigElementPrefab);

        // Setting the script
        ElementBigScript ebScr = bigElement.GetComponent<ElementBigScript>();
        // The track position is fixed at 2.5 whatever the caller passes.
        ebScr.trackPosition = 2.5f;
        ebScr.seqScale = scale;
        ebScr.seqOffset = offset;
        ebScr.objectTime = (time / 1000);

        // Init the object
        ebScr.InitId(index);
    }
}

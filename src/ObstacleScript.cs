/*
 * Defines the obstacle shapes, a small prefab pool, and the obstacle component that takes its kit
 * element from its shape and an id. ObstacleScript.initId maps the shape to a kit element family,
 * picks randomly for id 0 or by index id - 1 otherwise, then builds the graphic and metadata. If
 * no element is found, the object destroys itself instead. Collision checking starts on enable and
 * stops on disable, and the fallback overrides hand off to the GameUtilities handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using Kits;

public enum ObstacleType {NO_OBSTACLE, SQUARE, CIRCLE, TRIANGLE_UP, TRIANGLE_DOWN};

/// <summary>
/// InitPool must run before SpawnNew, since it creates the lists. totalCount counts every instance
/// created and is what maxSize caps; InitPool does not reset it.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public int initialSize;
    public bool limitSize;
    public int maxSize;

    public List<GameObject> inactivePool, activePool;
    public GameObject prefab;
    
    int totalCount;

    public void InitPool()
    {
        inactivePool = new List<GameObject>();
        activePool = new List<GameObject>();
        for (int i = 0; i < initialSize; i++)
            SpawnNew();
    }

    public bool SpawnNew()
    {
        // For example, with limitSize set, maxSize 10 and 10 already created, this returns false
        // without instantiating.
        if (limitSize && totalCount >= maxSize)
            return false;
        var go = Instantiate(prefab);
        go.SetActive(false);
        inactivePool.Add(go);
        totalCount++;
        return true;
    }
}

public class ObstacleScript : SpawnObject
{
    public ObstacleType type;
    public int obstacleId, size;

    void OnEnable()
    {
        StartCoroutine(CheckCollision(true));
    }

    
    void OnDisable()
    {
        StopAllCoroutines();
    }

    public override void FallbackCollision()
    {
        GameUtilities.ObstacleCollisionHandler(this);
    }

    public override void FallbackJump()
    {
        GameUtilities.ObstacleJumpHandler(objectSize);
    }

    public void initId(int id)
    {
        Vector3 pos = new Vector3();
        Vector3 scale = Vector3.one;
        obstacle = true;
        // SQUARE draws from back obstacles, CIRCLE from front obstacles, and both triangles from
        // moving obstacles. NO_OBSTACLE leaves elem unchanged.
        switch (type)
        {
            case ObstacleType.SQUARE:
                // Ids are 1-based, with 0 meaning random; for example, id 3 asks the kit for
                // element 2.
                if (id == 0)
                    elem = GameUtilities.engine.CurrentKit.RandomBigObstacle(size);
                else
                    elem = GameUtilities.engine.CurrentKit.SpecificBigObstacle(id - 1,size);
                break;
            case ObstacleType.CIRCLE:
                if (id == 0)
                    elem = GameUtilities.engine.CurrentKit.RandomSmallObstacle(size);
                else
                    elem = GameUtilities.engine.CurrentKit.SpecificSmallObstacle(id - 1, size);
                break;
            case ObstacleType.TRIANGLE_UP:
            case ObstacleType.TRIANGLE_DOWN:
                if (id == 0)
                    elem = GameUtilities.engine.CurrentKit.RandomMovingObstacle();
                else
                    elem = GameUtilities.engine.CurrentKit.SpecificMovingObstacle(id - 1);
                break;
        }
        if (elem != null)
        {
            InitGraphic();
            InitMetadata();
        }
        else
        {
            Debug.LogWarning("Invalid obstacle!");
            Destroy(gameObject);
        }
    }

}

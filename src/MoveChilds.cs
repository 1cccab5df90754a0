/*
 * Every frame, moves each direct child of this object along its own local z axis by speed units
 * per second.
 */
using UnityEngine;
using System.Collections;

public class MoveChilds : MonoBehaviour {

    public float speed = 2;

    void OnEnable()
    {
        StartCoroutine(MoveCoroutine());
    }

    public IEnumerator MoveCoroutine()
    {
        while (true)
        {
            foreach (Transform t in transform)
                t.Translate(new Vector3(0,0,speed*Time.deltaTime));
            yield return null;
        }
    }
}

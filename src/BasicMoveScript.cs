/*
 * Holds a public speed value, 5 by default, editable in the Inspector.
 */
using UnityEngine;

public class BasicMoveScript : MonoBehaviour
{
    public float speed = 5f;
    void Start()
    {
    }

    void Update()
    {
        
    }
}

/*
 * Empty component declaring no fields or methods.
 */
using UnityEngine;

public class testKitLoad : MonoBehaviour {

}

/*
 * Holds a public array of materials assigned in the Inspector and has no behavior.
 */
using UnityEngine;

public class MaterialList : MonoBehaviour
{
	public Material[] materialList;

}

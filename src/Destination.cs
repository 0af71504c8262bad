/*
 * Empty component type; it holds no data and runs no code.
 */
using UnityEngine;

public class Destination : MonoBehaviour {

 
}

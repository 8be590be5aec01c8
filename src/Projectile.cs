/*
 * Marks an object as a projectile, with collisionPriority defaulting to 10.
 */
using UnityEngine;
public class Projectile : MonoBehaviour {

    public int collisionPriority = 10;
}

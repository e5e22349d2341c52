using UnityEngine;

/// <summary>
/// Marks an object the ship crashes into (CollisionDetector tells obstacles by this component).
/// </summary>
public class Obstacle : MonoBehaviour
{
}

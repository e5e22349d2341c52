/*
 * Decides whether this object has hit an obstacle or picked up a coin. While the game runs,
 * OnTriggerEnter sends obstacle triggers to an exact test. That test rotates the obstacle mesh's
 * triangles by its z angle, scales them in 2D, and checks whether this object's x,y position lies
 * inside any of them. A hit stops flyby sounds, plays the death sound and tells GameController. A
 * miss plays a flyby sound. Coin triggers destroy the coin, credit the profile and raise
 * OnCoinPicked, which CollisionSoundManager turns into the coin sound.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CollisionDetector : MonoBehaviour
{
    public delegate void CoinPickupHandler();
    public static event CoinPickupHandler OnCoinPicked;

    CollisionSoundManager collisionSoundManager;

    void Start()
    {
        // Requires a child "SoundParent" carrying a CollisionSoundManager.
        collisionSoundManager = transform.Find("SoundParent").GetComponent<CollisionSoundManager>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (GameController.IsGameRunning())
        {
            // Obstacle is tested first, so a collider carrying both Obstacle and CoinHider is
            // treated as an obstacle.
            if (other.GetComponent<Obstacle>() != null)
            {
                ProcessObstacleCollision(other);
            }
            else if (other.GetComponent<CoinHider>() != null)
            {
                ProcessCoinCollision(other);
            }
        }
    }

    void ProcessObstacleCollision(Collider other)
    {
        // A false result here also covers a missing mesh or non-uniform scale, and those cases
        // play a flyby sound too.
        if (CollisionCheck(other.transform))
        {
            if (collisionSoundManager.gameObject.activeInHierarchy)
            {
                collisionSoundManager.StopAllFlybySounds();
                collisionSoundManager.PlayDeathSound();
            }

            GameController.instance.OnHitObstacle();
        }
        else if (collisionSoundManager.gameObject.activeInHierarchy)
        {
            // The trigger was entered but the mesh missed: the obstacle has flown by.
            collisionSoundManager.PlayFlybySound();
        }
    }

    void ProcessCoinCollision(Collider other)
    {
        Destroy(other.gameObject);
        UserProfile.CoinCollected();
        
        if (OnCoinPicked != null)
        {
            OnCoinPicked();
        }
    }

    bool CollisionCheck(Transform obstacle)
    {
        if (obstacle.GetComponent<MeshFilter>() == null)
        {
            Debug.LogError("There's no mesh attached to received transform!");
            return false;
        }

        Mesh mesh = obstacle.GetComponent<MeshFilter>().mesh;
        int[] tri = mesh.triangles;
        Vector3[] verts = mesh.vertices;

        // Only x and y scale are compared. z is irrelevant because vertices are flattened to x,y.
        if (obstacle.localScale.x != obstacle.localScale.y)
        {
            Debug.LogError("CollisionDetector.CollisionCheck(); obstacle has non-uniform scale!");
            return false;
        }

        Vector2[] verticies = RotateAndScaleTriangles(tri, verts, obstacle.eulerAngles.z, obstacle.localScale.x);

        // The array holds three points per triangle, in mesh.triangles order, hence the step of 3.
        for (int i = 0; i < verticies.Length; i += 3)
        {
            if (CheckTriangle(verticies[i], verticies[i + 1], verticies[i + 2], new Vector2(transform.position.x, transform.position.y)))
            {
                return true;
            }
        }
        return false;
    }

    Vector2[] RotateAndScaleTriangles(int[] meshT, Vector3[] meshV, float rotation, float scale)
    {
        // Each vertex is rotated about the mesh origin, then scaled. At 90 degrees, (1,0) becomes
        // (0,1).
        rotation *= Mathf.Deg2Rad;

        float sin = Mathf.Sin(rotation);
        float cos = Mathf.Cos(rotation);
        Vector2[] verticies = new Vector2[meshT.Length];

        for (int i = 0; i < meshT.Length; i++)
        {
            Vector2 v = new Vector2(meshV[meshT[i]].x, meshV[meshT[i]].y);

            v = new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
            v *= scale;

            verticies[i] = v;
        }
        return verticies;
    }

    /// <summary>
    /// Barycentric test of whether d lies in triangle a, b, c. With a=(0,0), b=(0,1), c=(1,0) and
    /// d=(0.25,0.25), u and v are both 0.25 and u+v is 0.5, so it returns true. Points on the edges
    /// where u or v is 0 count as inside, but points on the edge where u+v is 1 do not.
    /// </summary>
    bool CheckTriangle(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
    {
        Vector2 v0 = c - a;
        Vector2 v1 = b - a;
        Vector2 v2 = d - a;

        float dot00 = Vector2.Dot(v0, v0);
        float dot01 = Vector2.Dot(v0, v1);
        float dot02 = Vector2.Dot(v0, v2);
        float dot11 = Vector2.Dot(v1, v1);
        float dot12 = Vector2.Dot(v1, v2);

        float invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
        float u = (dot11 * dot02 - dot01 * dot12) * invDenom;
        float v = (dot00 * dot12 - dot01 * dot02) * invDenom;

        return (u >= 0) && (v >= 0) && (u + v < 1);
    }
}

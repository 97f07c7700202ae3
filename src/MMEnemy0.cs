/*
 * Drives a 2D enemy that wanders between random points, turning toward the current point and
 * thrusting along its local up axis each physics step. A repeating timer started in Start picks
 * the points. FixedUpdate steers and probes ahead with a short ray. When something other than the
 * player blocks it, the enemy pushes sideways and back toward the side with more room. ChoseDir
 * fixes that side, and a coroutine keeps it fixed for four seconds so the enemy does not flip back
 * and forth.
 */
using System.Collections;
using UnityEngine;

public class MMEnemy0 : MonoBehaviour
{
    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public Transform rayPos;

    private int avoidDir;
    private bool dirChosen;
    private int layerMask;
    private Vector3 target;
    private float targetUpdateRate;

    [Header("Enemy Settings")]
    public float moveForce = 1;
    public float maxVelocity = 5f;
    public float lookSpeed = 8f;

    #region Unity

    void Start()
    {
        // Builds a mask of every layer except 14, so all raycasts here pass through objects on
        // that layer.
        layerMask = 1 << 14;
        layerMask = ~layerMask;

        targetUpdateRate = Random.Range(1f, 3f);

        InvokeRepeating(nameof(ChangeTargetPos), 0, targetUpdateRate); 
    }

    public void ChangeTargetPos()
    {
        float xPos = Random.Range(-22f, 22f);
        float yPos = Random.Range(-4.5f, 4.5f);

        target = new Vector3(xPos, yPos, 0);

        targetUpdateRate = Random.Range(1f, 3f);
    }

    private void FixedUpdate()
    {
        Vector3 vectorToTarget = target - transform.position;
        float angleDegrees = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;

        // Subtracting 90 degrees points the local up axis at the target rather than the right
        // axis, matching the thrust along Vector2.up.
        Quaternion q = Quaternion.Euler(0, 0, angleDegrees - 90);

        transform.rotation = Quaternion.Lerp(transform.rotation, q, lookSpeed * Time.deltaTime);

        rb.AddRelativeForce(Vector2.up * moveForce);

        RaycastHit2D hitForward = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);


        if (hitForward && !hitForward.collider.CompareTag("Player"))
        {
            ChoseDir();

            // When avoidDir is 0 (more room on the right) the enemy pushes right and backward;
            // when it is 1 it pushes left and backward.
            if (avoidDir == 0)
            {
                rb.AddRelativeForce(new Vector2(moveForce, -moveForce));
            }
            else
            {
                rb.AddRelativeForce(new Vector2(-moveForce, -moveForce));
            }
        }

        if (rb.velocity.magnitude > maxVelocity)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }

    private void ChoseDir()
    {
        if (!dirChosen)
        {
            RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            Debug.DrawRay(rayPos.position, rayPos.right, Color.red);

            RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);
            Debug.DrawRay(rayPos.position, -rayPos.right, Color.blue);

            // A ray that hits nothing has all the room there is, not distance 0.
            if (!hitRight) hitRight.distance = Mathf.Infinity;
            if (!hitLeft) hitLeft.distance = Mathf.Infinity;

            // A tie, including both rays hitting nothing, leaves avoidDir as it was.
            if (hitRight.distance > hitLeft.distance)
            {
                avoidDir = 0;
            }

            if (hitLeft.distance > hitRight.distance)
            {
                avoidDir = 1;
            }

            StartCoroutine(CheckIfDirWorks());
        }
    }

    private IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;
        yield return new WaitForSeconds(4f);
        dirChosen = false;
    }

    #endregion
}

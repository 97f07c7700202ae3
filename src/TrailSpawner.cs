/*
 * Leaves trail objects behind the player's ship. Start finds the PlayerController's Rigidbody2D
 * once, and each frame the prefab is spawned at every spawn point when the countdown runs out,
 * after which the countdown restarts from startTimeBetweenSpawns.
 */
using UnityEngine;

public class TrailSpawner : MonoBehaviour
{
    public float startTimeBetweenSpawns;
    public float timeBetweenSpawns;
    public GameObject prefab;
    public Transform[] spawnpoints;

    private Rigidbody2D player;

    void Start()
    {
        player = FindObjectOfType<PlayerController>().gameObject.GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        // The countdown only runs above 0.25 units per second, so it pauses while the ship is
        // nearly still.
        if (player.velocity.magnitude > 0.25f)
        {
            if (timeBetweenSpawns <= 0)
            {
                for(int i = 0; i < spawnpoints.Length; i++)
                {
                    Instantiate(prefab, spawnpoints[i].position, spawnpoints[i].rotation);
                    timeBetweenSpawns = startTimeBetweenSpawns;
                }
                
            }
            else
            {
                timeBetweenSpawns -= Time.deltaTime;
            }
        }
    }
}
